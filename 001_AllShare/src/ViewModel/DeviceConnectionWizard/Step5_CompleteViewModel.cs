/*
 * Backs the completion step of the connection wizard, showing the connected device and two
 * preference flags. DeviceName and DeviceIP read from a device model set through
 * SetConnectedDeviceViewModel and return empty strings until it is set. IsAllowAlways and
 * IsExecuteWizardAutomatically start from registry values in the constructor; their setters only
 * update the field and raise a change notification and do not write back to the registry. The
 * allow-all command asks the DMS helper to allow every device and then sends an alive message.
 */
using System;
using System.Windows.Input;

using Common.Util;
using AllShare;
using AllShareCore.Util;
using AllShareCore.Models;
using AllShareCore.Models.Setting;

namespace AllShare.ViewModel.DeviceConnectionWizard
{
    public class Step5_CompleteViewModel : ViewModelBase
    {
        #region member
        RemoteDeviceModel connectedDevice;
        public String DeviceName
        {
            get
            {
                if (null != connectedDevice)
                    return connectedDevice.FriendlyName;
                return String.Empty;
            }
        }

        public String DeviceIP
        {
            get
            {
                if (null != connectedDevice)
                    return connectedDevice.IPAddr;
                return String.Empty;
            }
        }

        bool isAllowAlways = false;
        public bool IsAllowAlways
        {
            get
            {
                return this.isAllowAlways;
            }
            set
            {
                this.isAllowAlways = value;
                this.OnPropertyChanged("IsAllowAlways");
            }
        }

        bool isExecuteWizardAutomatically = true;
        public bool IsExecuteWizardAutomatically
        {
            get
            {
                return this.isExecuteWizardAutomatically;
            }
            set
            {
                this.isExecuteWizardAutomatically = value;
                this.OnPropertyChanged("IsExecuteWizardAutomatically");
            }
        }
        #endregion

        #region constructor
        public Step5_CompleteViewModel()
        {
            // Assigns the fields instead of the properties, so construction raises no change
            // notifications.
            this.isAllowAlways = RegistryManager.IsDefalutAccessAllow;
            this.isExecuteWizardAutomatically = RegistryManager.IsExecuteWizardAutomatically;
        }

        /// <summary>
        /// A null argument is ignored and keeps the previous device. Otherwise both display
        /// properties are re-announced, because they are computed from the model and are not
        /// notified anywhere else.
        /// </summary>
        public void SetConnectedDeviceViewModel(ConnectedDeviceViewModel connectedDeviceVM)
        {
            if (null != connectedDeviceVM)
            {
                this.connectedDevice = connectedDeviceVM.GetModel();
                this.OnPropertyChanged("DeviceName");
                this.OnPropertyChanged("DeviceIP");
            }
        }
        #endregion

        #region Command

        RelayCommand cmd_AllowAll = null;
        public ICommand CMD_AllowAll
        {
            get
            {
                if (null == this.cmd_AllowAll)
                {
                    this.cmd_AllowAll = new RelayCommand((param) => COMMAND_AllowAll());
                }

                return this.cmd_AllowAll;
            }
        }

        /// <summary>
        /// The command parameter is ignored; the alive message is sent after the allow-all call
        /// returns.
        /// </summary>
        public void COMMAND_AllowAll()
        {
            MyDMSServiceHelper.Instance.AllowAllDevice();
            MyDMSServiceHelper.Instance.SendAlive();
        }
        #endregion

    }
}
