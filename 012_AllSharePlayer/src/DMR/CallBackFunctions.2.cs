using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using AllShare;
using AllShare.SMP;
using AllShare.DLNADmrStack;
using AllShare.Media;
using AllShareCore.Models;
using AllShareCore.Models.Setting;
using AllSharePlayer.DMR.Behavior;
using AllShareCore.Util;
using UI.Dialogs;

namespace AllSharePlayer.DMR
{
    /// <summary>
    /// Receives renderer callbacks from the native DLNA stack and turns most into DmrMessage
    /// commands run in order on one background thread.
    /// </summary>
    public class CallBackFunctions : IDmrMessageCallBack, IDisposable
    {
        AllShareCore.Models.PlayerControllerModel LocalPlayer;
        private Thread MessageExeThread;
        /// <summary>
        /// IPs answered in this session; they are never cleared, so a device is asked at most once
        /// per instance.
        /// </summary>
        private ArrayList DeniedDMCList = new ArrayList();
        private ArrayList AllowedDMCList = new ArrayList();
        /// <summary>
        /// Static and shared by every instance; DmrPlayMsgExe reads the items to play from it.
        /// </summary>
        public static List<AllShare.SMP.SMPMedia> PlayItems = new List<AllShare.SMP.SMPMedia>();

        /// <summary>
        /// Queue is not thread-safe; callbacks enqueue while the worker thread dequeues, under a
        /// lock on the queue.
        /// </summary>
        Queue MessageQueue = new Queue();   // ClassLibrary내 Behavior Class를 Call하는 모든 명령들을 queueing한다.

        public CallBackFunctions()
        {
            MessageExeThread = new Thread(new ThreadStart(ExecuteCallbackRun));
            MessageExeThread.IsBackground = true;
            MessageExeThread.Priority = ThreadPriority.AboveNormal;
            LocalPlayer = AllShareCore.Models.PlayerMainModel.Instance.LocalPlayerM.PlayControlValues;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// 지속 시간과 재생 위치 획득
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackGetPosInfo(IntPtr data)
        {
            track_info_t track_info = (track_info_t)Marshal.PtrToStructure(data, typeof(track_info_t));
            int pos = 0;
            int dur = 0;

            // Synchronous Invoke blocks the native callback thread until the UI thread has read
            // the position, so a busy UI thread delays the reply.
            System.Windows.Application.Current.Dispatcher.Invoke(
            System.Windows.Threading.DispatcherPriority.Normal,
                         new Action(
                         delegate()
                         {
                             // Seconds to milliseconds; 12.345 s gives 12345, with the fraction
                             // truncated by the cast.
                             pos = (int)(LocalPlayer.CurrentPlayTime * 1000);
                             dur = (int)(LocalPlayer.Duration * 1000);
                         }
                     )
             );

            track_info.currentPosition = pos;
            track_info.MediaDuration = dur;

            // true releases any memory the old structure held in its reference fields before the
            // new values are written back.
            Marshal.StructureToPtr(track_info, data, true);

            return 0;
        }

        /// <summary>
        /// 다음 곡 재생
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackNext(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrNextMsgExe()));
            return 0;
        }

        /// <summary>
        /// Pause 명령 통보
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackPause(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrPauseMsgExe()));
            return 0;
        }

        /// <summary>
        /// Play 명령 통보
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackPlay(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrPlayMsgExe()));
            return 0;
        }

        /// <summary>
        /// 이전 곡 재생 명령 통보
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackPrev(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrPrevMsgExe()));
            return 0;
        }

        /// <summary>
        /// 컨텐츠에 대한 재생 위체 변경 명령 통보
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackSeek(IntPtr data)
        {
            dmr_avts_param_t param = (dmr_avts_param_t)Marshal.PtrToStructure(data, typeof(dmr_avts_param_t));

            EnqueueMessage(new DmrMessage(new DmrSeekMsgExe(param)));
            return 0;
        }

        /// <summary>
        /// 미디어 Uri 통보
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackSetAvtUri(IntPtr data)
        {
            dmr_avts_param_t param = (dmr_avts_param_t)Marshal.PtrToStructure(data, typeof(dmr_avts_param_t));

            List<SMPMedia> medias = DmrSetAvtUriMsgExe.ExtractMediaInfo(param.meta);
            if (medias == null || medias.Count <= 0)
            {
                // 801 is the value returned for every refusal here; 0 means accepted.
                return 801;
            }

            switch (PlayerMainModel.Instance.SettingInfo.Remote.AllowPlay)
            {
                case WhenPlayRequestedToAllShare.Yes:
                    {
                        EnqueueMessage(new DmrMessage(new DmrSetAvtUriMsgExe(medias)));
                        return 0;
                    }
                case WhenPlayRequestedToAllShare.AskEveryTime:
                    {
                        // Devices are told apart by client IP only, so one answer applies to
                        // everything sending from that address.
                        string ip = Marshal.PtrToStringAnsi(param.cip);
                        if (AllowedDMCList.Contains(ip))
                        {
                            EnqueueMessage(new DmrMessage(new DmrSetAvtUriMsgExe(medias)));
                            return 0;
                        }
                        else if (DeniedDMCList.Contains(ip))
                        {
                            return 801;
                        }
                        else
                        {
                            string caption = Common.Resources.Res.ASH_Popup_PlayRequirement;
                            bool accept = false;
                            string msg = string.Format(Common.Resources.Res.ASH_Popup_AskPlayAccept + '\n' + Common.Resources.Res.ASH_Popup_AskPlayAcceptConfirm, DeviceNameExtractor.GetDeviceNameFromUserAgent(Marshal.PtrToStringAnsi(param.uagent)));
                            // The dialog must run on the UI thread; Invoke blocks until the user
                            // answers, so the native callback waits for the answer too.
                            System.Windows.Application.Current.Dispatcher.Invoke(
                                    new System.Action(
                                            delegate()
                                            {
                                                ModalWindowFrame popup = new ModalWindowFrame(UI.ViewUtil.POPUPTYPE.CUSTOM_CONFIRM, caption, msg, UI.ViewUtil.POPUPOPTION.CHECK, false, Common.Resources.Res.ASH_Popup_PlayNeverAskAgain, new DefaultPopupContent());
                                                popup.ShowDialog();
                                                if (popup.ReturnPopupResult == System.Windows.MessageBoxResult.Yes)
                                                {
                                                    AllowedDMCList.Add(ip);
                                                    accept = true;

                                                    // Ticking the check box turns on allow-play for all
                                                    // devices, so later requests skip the lists and the
                                                    // dialog.
                                                    if (popup.ReturnCheckValue == true)
                                                    {
                                                        AllShareCore.Models.PlayerMainModel.Instance.SettingInfo
                                                                      .Remote.AllowPlay =
                                                                  WhenPlayRequestedToAllShare.Yes;
                                                    }
                                                }
                                                else
                                                {
                                                    // Any answer other than Yes, including closing the
                                                    // dialog, denies this IP for the rest of the
                                                    // session.
                                                    DeniedDMCList.Add(ip);
                                                }

                                            }
                                            ));
                            if (accept)
                            {
                                EnqueueMessage(new DmrMessage(new DmrSetAvtUriMsgExe(medias)));
                                return 0;
                            }
                            else
                            {
                                return 801;
                            }
                        }
                    }
                case WhenPlayRequestedToAllShare.No:
                    return 801;
                default:
                    return 801;
            }
        }


        /// <summary>
        /// 반복 설정 명령 전송
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackSetPlayMode(IntPtr data)
        {
            return 0;
        }

        /// <summary>
        /// Stop 명령 통보
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackStop(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrStopMsgExe()));
            return 0;
        }

        /// <summary>
        /// MSEARCH 메시지 전송
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackMessage(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrMessageMsgExe()));
            return 0;
        }

        /// <summary>
        /// ERH
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackHand(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrHandMsgExe()));
            return 0;
        }

        /// <summary>
        /// 볼륨 음소거 설정 정보 얻기
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackMute(IntPtr data)
        {
            try
            {
                /*
                typedef struct _dmr_rparam
                {
                  UINT1 *cip;		//DMC IP
                  UINT1 *cuuid;		//DMC UUID
                  UINT1 *uagent;	//UserAgent
                  int radio;		//0:All, 1:Audio, 2:Video, 3:Image
                  UINT1 *muuid;		//media uuid
                  UINT1 *vuuid;		//video uuid
                  UINT1 *auuid;		//audio uuid
                  UINT1 *iuuid;		//image uuid
                  int cmd;			//GET or SET
                  int dir;			//MUTE:In or Out, VOLUME:Up or Down
                  int vflag;		//Channel left, right, or master
                  int value;
                } dmr_rparam_t;
                 */
                dmr_rparam_t param = (dmr_rparam_t)Marshal.PtrToStructure(data, typeof(dmr_rparam_t));

                // 22 is the only command accepted here; every other value returns -1.
                if (param.cmd != 22) return -1;   // 잘못된 명령

                // Only dir 1 with vflag 2 enqueues a mute; the values are not checked beyond that.
                if (param.dir == 1 && param.vflag == 2)
                {
                    // set mute
                    EnqueueMessage(new DmrMessage(new DmrMuteMsgExe()));
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception)
            {
            }
            // Reached only when reading the structure throws; the exception is swallowed and 0
            // reported.
            return 0;
        }

        /// <summary>
        /// Presets 얻기
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackPresets(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrPresetsMsgExe()));
            return 0;
        }

        /// <summary>
        /// 볼륨 조절 명령 통보
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int CallbackVolume(IntPtr data)
        {
            try
            {
                /*
                typedef struct _dmr_rparam
                {
                  UINT1 *cip;		//DMC IP
                  UINT1 *cuuid;		//DMC UUID
                  UINT1 *uagent;	//UserAgent
                  int radio;		//0:All, 1:Audio, 2:Video, 3:Image
                  UINT1 *muuid;		//media uuid
                  UINT1 *vuuid;		//video uuid
                  UINT1 *auuid;		//audio uuid
                  UINT1 *iuuid;		//image uuid
                  int cmd;			//GET or SET
                  int dir;			//MUTE:In or Out, VOLUME:Up or Down
                  int vflag;		//Channel left, right, or master
                  int value;
                } dmr_rparam_t;
                 */
                dmr_rparam_t param = (dmr_rparam_t)Marshal.PtrToStructure(data, typeof(dmr_rparam_t));

                // 23 is the only command accepted here; other values return -1.
                if (param.cmd != 23) return -1;   // 잘못된 명령

                // dir 0 and 1 are the only directions passed on; the parameters are copied into
                // the message.
                if (param.dir == 1 || param.dir == 0)
                {
                    // Up / Down
                    EnqueueMessage(new DmrMessage(new DmrVolumeMsgExe(param)));
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public int CallbackZoom(IntPtr data)
        {
            EnqueueMessage(new DmrMessage(new DmrZoomMsgExe()));
            return 0;
        }

        public void print_dmr_rparam_t(dmr_rparam_t param)
        {
        }

        public void print_dmr_avts_param_t(dmr_avts_param_t param, string state)
        {
        }

        /// <summary>
        /// 명령 큐 관리
        /// </summary>
        /// <param name="msg"></param>
        private void EnqueueMessage(DmrMessage msg)
        {
            lock (MessageQueue)
            {
                MessageQueue.Enqueue(msg);
                StartMessageExecution();
            }
        }

        private void StartMessageExecution()
        {
            // A new thread is started only when none is running. The worker clears
            // MessageExeThread under the lock as it exits, so no message is left waiting.
            if (MessageExeThread == null || MessageExeThread.IsAlive == false)
            {
                MessageExeThread = null;
                MessageExeThread = new Thread(new ThreadStart(ExecuteCallbackRun));
                MessageExeThread.IsBackground = true;
                MessageExeThread.Priority = ThreadPriority.AboveNormal;
                MessageExeThread.IsBackground = true;
                MessageExeThread.Start();
            }
        }

        /// <summary>
        /// 명령 수행
        /// </summary>
        private void ExecuteCallbackRun()
        {
            try
            {
                // The worker runs until the queue is empty and then exits; StartMessageExecution
                // makes a new one.
                while (true)
                {
                    DmrMessage msg;
                    lock (MessageQueue)
                    {
                        if (MessageQueue.Count == 0)
                        {
                            MessageExeThread = null;
                            return;
                        }
                        msg = MessageQueue.Dequeue() as DmrMessage;
                    }
                    if (msg != null)
                    {
                        msg.Execute();
                    }
                }
            }
            catch (Exception e) 
            {
                lock (MessageQueue)
                {
                    MessageExeThread = null;
                }
                Win32.LogException("Command 수행중 오류가 발생하였습니다.", e.Message, e.InnerException);
            }
        }
    }
}
