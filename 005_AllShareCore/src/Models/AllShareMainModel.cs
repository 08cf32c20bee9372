/*
 * Keeps one shared model holding the local DMS and player elements, and runs a background thread
 * that starts the DMS Windows service and then waits on it. StartDmsMonitoringThread replaces any
 * monitor thread with a new background thread. That thread stops the service first when restart is
 * set, starts it, and, if the helper reports the service as starting, waits until it reaches
 * Stopped. It then posts a notice popup to the WPF dispatcher. After the popup closes, the
 * dispatcher callback starts a new monitor with restart false, so monitoring repeats for the life
 * of the process.
 */
using System;
using AllShareCore.Util;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Threading;

namespace AllShareCore.Models
{
    public class AllShareMainModel
    {
        // Thread for check DMS 
        Thread dmsMonitoringThread = null;


        #region Singleton
        private static AllShareMainModel instance = null;

        /// <summary>
        /// Created lazily on first read; the lock on the type object makes concurrent first reads
        /// get the same instance.
        /// </summary>
        public static AllShareMainModel Instance
        {
            get
            {
                lock (typeof(AllShareMainModel))
                {
                    if (instance == null)
                    {
                        instance = new AllShareMainModel();
                    }
                    return instance;
                }
            }
        }
        #endregion Singleton

        private DMSElementModel myDMS;
        public bool IsFirstAllShareExecution;

        public DMSElementModel MyDMS
        {
            get { return myDMS; }
            set { myDMS = value; }
        }

        PlayerElementModel myPlayer;

        public PlayerElementModel MyPlayer
        {
            get { return myPlayer; }
            set { myPlayer = value; }
        }

        /// <summary>
        /// Any existing monitor thread is aborted and dropped before the new one is created, so
        /// dmsMonitoringThread only ever refers to the latest monitor. The flag travels as its
        /// string form: true becomes "True", which the thread procedure lowercases and compares
        /// with "true".
        /// </summary>
        public void StartDmsMonitoringThread(bool restart)
        {
            if (dmsMonitoringThread != null)
            {
                dmsMonitoringThread.Abort();
                dmsMonitoringThread = null;
            }

            dmsMonitoringThread = new Thread(DMSMonitoringThreadProc) { IsBackground = true };
            dmsMonitoringThread.Start(restart.ToString());
        }

        /// <summary>
        /// DMS 서비스 시작 및 상태 체크 후 메시지 팝업
        /// </summary>
        /// <param name="arg"></param>
        private void DMSMonitoringThreadProc(object arg)
        {
            string restartStr = arg as string;
            bool restart = false;

            if (!string.IsNullOrEmpty(restartStr) && restartStr.ToLower().Equals("true"))
            {
                restart = true;
            }

            // 1. Restart 일 때는 Stop명령 1회 실시
            if (restart)
            {
                MyDMSServiceHelper.Instance.StopService(10000);
            }

            // 2. DMS 서비스 Start
            MyDMSServiceHelper.Instance.StartService(10000);

            // 3. DMS 서비스 상태 체크
            bool isCheck=false;
          
            // The loop body runs once. When the helper reports the service as starting,
            // WaitForStatus blocks this thread with no timeout until the service reaches Stopped;
            // otherwise control goes straight on to the popup.
            do
            {
                if (MyDMSServiceHelper.Instance.IsDMSServiceStarting())
                {
                    ServiceController myController = new ServiceController(MyDMSServiceHelper.Instance.GetServiceName());
                    myController.WaitForStatus(ServiceControllerStatus.Stopped);
                  
                }
                isCheck = true;
            } while (isCheck == false);
        
               // The popup is created on the UI thread through the application dispatcher, because
               // WPF windows must be created there. BeginInvoke returns at once, so this worker
               // thread ends without waiting for the dialog.
               System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    UI.Dialogs.ModalWindowFrame dialogInstance;
                    // A disabled service gets the startup-type notice and is enabled after the
                    // user closes the dialog. Both branches then call StartDmsMonitoringThread,
                    // which replaces the finished thread reference and starts the service again.
                    if (MyDMSServiceHelper.Instance.IsDMSDisabled())
                    {
                        dialogInstance = new UI.Dialogs.ModalWindowFrame(UI.ViewUtil.POPUPTYPE.DEFAULT_POPUP,
                                                                                      Common.Resources.Res.ASH_Popup_Notice,
                                                                                       Common.Resources.Res.ASH_POPUP_NotiChangeStartupType,
                                                                                      UI.ViewUtil.POPUPOPTION.NONE,
                                                                                      new UI.Dialogs.DefaultPopupContent());
                        dialogInstance.ShowDialog();
                        MyDMSServiceHelper.Instance.EnableDMS();
                        StartDmsMonitoringThread(false);
                        return;
                    }
                    else
                    {
                        dialogInstance = new UI.Dialogs.ModalWindowFrame(UI.ViewUtil.POPUPTYPE.DEFAULT_POPUP,
                                                                                      Common.Resources.Res.ASH_Popup_Notice,
                                                                                       Common.Resources.Res.ASH_Popup_ShareServerRestart3,
                                                                                      UI.ViewUtil.POPUPOPTION.NONE,
                                                                                      new UI.Dialogs.DefaultPopupContent());
                        dialogInstance.ShowDialog();
                        StartDmsMonitoringThread(false);
                        return;
                    }

                }));


        }
    }
}
