/*
 * View model for a popup that asks the user whether a remote device may connect. It shows the
 * device's IP address and friendly name and exposes allow and deny commands. These commands act
 * only while the DMS service is running and its file scan is complete. They send the device's IP,
 * MAC and name as UTF-8 bytes to the DMS client and record the choice on the model. Construction
 * drops the device's MAC from the previous-remote-device list and subscribes to the remote
 * settings' change event, and OnDispose removes that subscription.
 */
using System;
using System.Text;
using System.Windows.Input;

using Common.Util;

using AllShareCore.Models;

using Common.Resources;
using AllShareCore.Models.Setting;
using AllshareDmsVD;

using AllShareCore.Util;
using System.ServiceProcess;

using AllShareCore.Models.Event;

namespace AllShare.ViewModel
{
    public class RemoteRequestPopupViewModel : ViewModelBase
    {
        # region Private members

        /// <summary>
        /// The device this popup was created for; both commands read its IP, MAC and friendly name.
        /// </summary>
        private RemoteDeviceModel Model { get; set; }

        # endregion Private members

        # region Constructors

        public RemoteRequestPopupViewModel(RemoteDeviceModel model)
        {
            Model = model;

            NotifyContents = Res.ASH_Common_IpAddress + ": " + Model.IPAddr + "\n" + Model.FriendlyName;
            
            PlayerMainModel.Instance.SettingInfo.Remote.RemoveFromPrevRemoteDeviceList(Model.MACAddr);

            PlayerMainModel.Instance.SettingInfo.Remote.PropertyChanged += new OnPropertyChanged(OnPropertyChanged);
        }  

        # endregion Constructors

        # region Destructor

        protected override void OnDispose()
        {
            // A new delegate for the same method and target compares equal to the one added in the
            // constructor, so this removes it.
            PlayerMainModel.Instance.SettingInfo.Remote.PropertyChanged -= new OnPropertyChanged(OnPropertyChanged);
        }

        # endregion Destructor

        #region DmsStatus
        /// <summary>
        /// Both conditions must hold; while files are still being added, the commands do nothing.
        /// </summary>
        public bool IsServerRunning()
        {
            if (MyDMSServiceHelper.Instance.IsDMSServiceRunning() &&
                MyDMSServiceHelper.Instance.IsFileScanCompleted) //IsFileScanCompleted : DB에 File이 추가되는 중
            {
                return true;
            }

            return false;
        }
        #endregion DmsStatus
        # region Fields

        private string notifyContents = "";

        #endregion Fields

        # region Properties

        public string NotifyContents
        {
            get
            {
                return notifyContents;
            }
            set
            {
                notifyContents = value;
                OnPropertyChanged("NotifyContents");
            }
        }

        #endregion Properties

        # region Commands

        // Allow device command
        private RelayCommand cmd_AllowDevice;
        public ICommand CMD_AllowDevice
        {
            get
            {
                // Created lazily once and then reused; the command parameter is ignored.
                if (cmd_AllowDevice == null)
                    cmd_AllowDevice = new RelayCommand((param) => this.COMMAND_AllowDevice());
                return cmd_AllowDevice;
            }
        }

        public void COMMAND_AllowDevice()
        {
            try
            {
                // When the check fails, nothing is sent or recorded, and IsAllow keeps its
                // previous value.
                if (IsServerRunning())
                {
                    VdDmsClient.Instance.send_DMS_MSG_CMD_ACCP_DEV(Encoding.UTF8.GetBytes(Model.IPAddr), Encoding.UTF8.GetBytes(Model.MACAddr), Encoding.UTF8.GetBytes(Model.FriendlyName));
                    // Set only after the send returns. If sending throws, the exception is logged
                    // and IsAllow is unchanged.
                    Model.IsAllow = true;
                }
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        // Deny device command
        private RelayCommand cmd_DenyDevice;
        public ICommand CMD_DenyDevice
        {
            get
            {
                if (cmd_DenyDevice == null)
                    cmd_DenyDevice = new RelayCommand((param) => this.COMMAND_DenyDevice());
                return cmd_DenyDevice;
            }
        }

        public void COMMAND_DenyDevice()
        {
            try
            {
                if (IsServerRunning())
                {
                    VdDmsClient.Instance.send_DMS_MSG_CMD_DENY_DEV(Encoding.UTF8.GetBytes(Model.IPAddr), Encoding.UTF8.GetBytes(Model.MACAddr), Encoding.UTF8.GetBytes(Model.FriendlyName));
                    // Mirrors the allow path with the deny message and records false.
                    Model.IsAllow = false;
                }
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        # endregion Commands

        public void OnPropertyChanged(object sender, string propertyName)
        {

        }
    }

}
