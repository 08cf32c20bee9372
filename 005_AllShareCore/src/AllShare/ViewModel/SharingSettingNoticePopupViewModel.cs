/*
 * Backs a popup that tells the user a remote device wants to share and shows its IP address and
 * friendly name, with allow and deny commands. The constructor builds the display text and
 * subscribes to the remote-sharing settings' change event, and OnDispose removes that
 * subscription. Both commands reach the media server only through the MyDMSServiceHelper singleton
 * and do nothing while its service is not running. Allowing sets the device's IsAllow flag, and
 * that flag turns a later deny into a no-op.
 */
using System;
using System.Windows;
using AllShareCore;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using AllShareCore.Models.Setting;
using Common.Resources;
using Common.Util;
using AllShareCore.Util;
using AllShareRemote;

namespace AllShare.ViewModel
{
    public class SharingSettingNoticePopupViewModel : ViewModelBase
    {
        #region Private Members

        /// <summary>
        /// Device shown by this popup; both commands read its name and addresses and write its
        /// IsAllow flag.
        /// </summary>
        private RemoteDeviceModel Model { get; set; }
        private string notifyContents = "";

        #endregion

        #region Public Members

        public string NotifyContents
        {
            get { return this.notifyContents; }
            set
            {
                notifyContents = value;
                OnPropertyChanged("NotifyContents");
            }
        }

        public SharingSettingNoticePopupViewModel(RemoteDeviceModel model)
        {
            this.Model = model;

            this.NotifyContents = Res.ASH_Common_IpAddress+": "+this.Model.IPAddr + "\n" + this.Model.FriendlyName;
            
            PlayerMainModel.Instance.SettingInfo.Remote.PropertyChanged += new OnPropertyChanged(OnPropertyChanged);
        }

        protected override void OnDispose()
        {
            // Detaches the handler added in the constructor; a new delegate over the same target
            // and method compares equal, so this removal finds it.
            PlayerMainModel.Instance.SettingInfo.Remote.PropertyChanged -= new OnPropertyChanged(OnPropertyChanged);
        }

        #endregion

        #region Command

        private RelayCommand cmd_AllowDevice;
        public System.Windows.Input.ICommand CMD_AllowDevice
        {
            get
            {
                if (cmd_AllowDevice == null)
                    cmd_AllowDevice = new RelayCommand((param) => { COMMAND_AllowDevice(); });
                return cmd_AllowDevice;
            }
        }
        public void COMMAND_AllowDevice()
        {            
            try
            {
				if (MyDMSServiceHelper.Instance.IsDMSServiceRunning())
				{

					DeviceInformation device = new DeviceInformation(Model.FriendlyName, Model.IPAddr, Model.MACAddr, Model.UserAgent, "UDN", false);
					Common.Util.AllShareLogger.OutputDebugString("AllShare.ViewModel.SharingSettingNoticePopupViewModel COMMAND_AllowDevice FriendlyName: "+ Model.FriendlyName + ", IP: " +Model.IPAddr + ", MAC: " + Model.MACAddr + ", UserAgent: "+Model.UserAgent);
					MyDMSServiceHelper.Instance.AllowDevice(device);
					// Set once the helper call returns, without checking its bool result; this is
					// what makes a later deny on the same model return early.
					Model.IsAllow = true;
				}
            }
            catch (Exception e)
            {
                Common.Util.AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        private RelayCommand cmd_DenyDevice;
        public System.Windows.Input.ICommand CMD_DenyDevice
        {
            get
            {
                if (cmd_DenyDevice == null)
                    cmd_DenyDevice = new RelayCommand((param) => { COMMAND_DenyDevice(); });
                return cmd_DenyDevice;
            }
        }
        public void COMMAND_DenyDevice()
        {
            try
            {
                // A device already allowed through this popup cannot be denied from it.
                if (Model.IsAllow == true)
                    return;
				if (MyDMSServiceHelper.Instance.IsDMSServiceRunning())
				{
					DeviceInformation device = new DeviceInformation(Model.FriendlyName, Model.IPAddr, Model.MACAddr, "UDN", false);

					Common.Util.AllShareLogger.OutputDebugString("AllShare.ViewModel.SharingSettingNoticePopupViewModel COMMAND_DenyDevice FriendlyName: " + Model.FriendlyName + ", IP: " + Model.IPAddr + ", MAC: " + Model.MACAddr);

					// The deny is recorded on the access list first, then SendDeny passes the MAC
					// to the server; each helper call checks the service and connection again and
					// logs its own errors.
					MyDMSServiceHelper.Instance.DenyDevice(device);

					MyDMSServiceHelper.Instance.SendDeny(Model.MACAddr);
					Model.IsAllow = false;
				}
            }
            catch (Exception e)
            {
                Common.Util.AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        #endregion   

     

        #region Event Handler

        public void OnPropertyChanged(object sender, string propertyName)
        {
        }

        #endregion
    }
}
