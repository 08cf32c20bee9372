/*
 * View model for the remote-device settings page. It passes allow-play and default-access changes
 * to a SettingPermissionModel and shows that model's remote devices as DeviceViewModel wrappers.
 * The constructor builds the wrapper list through Initialize and then subscribes to the model's
 * add, remove and clear events, so later model changes reach RemoteDeviceList. It also forwards
 * the model's property notifications under the same names. Commands remove one or all devices
 * through the model, or set IsAllow on every device at once and mark the model as changed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AllShareCore.Models.Setting;
using Common.Util;
using System.Windows.Input;

namespace AllShareSetting.SettingViewModels
{
    /// <summary>
    /// Wraps SettingPermissionModel for the remote-device page; edits go straight to the model, and
    /// RemoteDeviceList mirrors the model's list through its events.
    /// </summary>
    public class SettingRemoteViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the model reference passed to the constructor; every property and command reads or
        /// writes this same instance.
        /// </summary>
        private SettingPermissionModel settingM;

        public SettingPermissionModel SettingRemoteTemp
        {
            get { return settingM; }
        }

        /// <summary>
        /// Read-only here; a binding sees a new value only when the model raises a PropertyChanged
        /// that the forwarding handler passes on.
        /// </summary>
        public bool IsChanged
        {
            get { return settingM.IsChanged; }
        }

        public WhenPlayRequestedToAllShare AllowPlay
        {
            get
            {
                return settingM.AllowPlay;
            }
            set
            {
                settingM.AllowPlay = value;
                OnPropertyChanged("AllowPlay");
            }
        }

        public bool IsDefalutAccessAllow
        {
            get
            {
                return settingM.IsDefalutAccessAllow;
            }
            set
            {
                settingM.IsDefalutAccessAllow = value;
                OnPropertyChanged("IsDefalutAccessAllow");
            }
        }

        public bool IsServerOn
        {
            get { return settingM.IsServerOn; }
        }

        /// <summary>
        /// Created with the object, so Initialize can Clear and Add without a null check. The
        /// handlers go through the property, so a collection assigned through the setter becomes
        /// the one they edit.
        /// </summary>
        private ObservableCollection<DeviceViewModel> remoteDeviceList = new ObservableCollection<DeviceViewModel>();
        public ObservableCollection<DeviceViewModel> RemoteDeviceList
        {
            get
            {
                return remoteDeviceList;
            }
            set
            {
                remoteDeviceList = value;
                OnPropertyChanged("RemoteDeviceList");
            }

        }

        public SettingRemoteViewModel(SettingPermissionModel settingRemoteModelTemp)
        {
            settingM = settingRemoteModelTemp;
            // Initialize runs before the model events are subscribed, so any events raised by the
            // first refresh cannot add duplicate wrappers to the list being built.
            Initialize();
            settingM.RemoteDeviceAdded += OnRemoteDeviceAdded;
            settingM.RemoteDeviceRemoved += OnRemoteDeviceRemoved;
            settingM.AllRemoteDevicesRemoved += OnAllRemoteDevicesRemoved;
            settingM.PropertyChanged += OnPropertyChanged;
        }


        public void Initialize()
        {
            settingM.RefreshRemoteDeviceList();

            // The clear comes after the model refresh, so wrappers added by event handlers during
            // a later call are discarded before the list is rebuilt from the model.
            RemoteDeviceList.Clear();
            foreach (RemoteDeviceModel remote in settingM.RemoteDeviceList)
            {
                RemoteDeviceList.Add(new DeviceViewModel(remote));
            }
            // Resets the flag so that a freshly loaded list reads as unchanged.
            settingM.IsChanged = false;
        }

        public void OnRemoteDeviceAdded(object sender, RemoteDeviceModel remoteDevice)
        {
            RemoteDeviceList.Add(new DeviceViewModel(remoteDevice));
        }

        /// <summary>
        /// Scans from the end and stops after one removal. If the same model is wrapped twice, only
        /// the later entry goes; if nothing matches, the list is unchanged.
        /// </summary>
        public void OnRemoteDeviceRemoved(object sender, RemoteDeviceModel remoteDevice)
        {
            // The entry removed is the one whose wrapped model is the model passed in.
            for (int i = RemoteDeviceList.Count - 1; i >= 0; i--)
            {
                if (RemoteDeviceList[i].GetModel == remoteDevice)
                {
                    RemoteDeviceList.RemoveAt(i);
                    break;
                }
            }
        }

        public void OnAllRemoteDevicesRemoved(object sender)
        {
            RemoteDeviceList.Clear();
        }

        /// <summary>
        /// Re-raises the model's notification under the same name, so it updates only bindings to a
        /// property of that name on this class, such as IsServerOn or IsChanged.
        /// </summary>
        private void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        private RelayCommand cmd_RemoveAllRemoteDevice;

        public System.Windows.Input.ICommand CMD_RemoveAllRemoteDevice
        {
            get
            {
                if (cmd_RemoveAllRemoteDevice == null)
                {
                    // Created on first access and then reused; the command parameter is ignored.
                    cmd_RemoveAllRemoteDevice = new RelayCommand(param => COMMAND_RemoveAllRemoteDevice());
                }

                return cmd_RemoveAllRemoteDevice;
            }
        }

        public void COMMAND_RemoveAllRemoteDevice()
        {
            settingM.RemoveAllRemoteDevice();
        }

        /// <summary>
        /// Called by the page's delete handler. A null argument or one that is not a
        /// RemoteDeviceModel is ignored. The list entry goes away only if the model then raises
        /// RemoteDeviceRemoved.
        /// </summary>
        public void COMMAND_RemoveRemoteDevice(object obj)
        {
            RemoteDeviceModel tempS = obj as RemoteDeviceModel;
            if (tempS != null)
            {
                settingM.RemoveRemoteDevice(tempS);
            }

        }


        private RelayCommand cmd_AllowAllRemoteDevice;

        public ICommand CMD_AllowAllRemoteDevice
        {
            get
            {
                if (cmd_AllowAllRemoteDevice == null)
                {
                    cmd_AllowAllRemoteDevice = new RelayCommand(param => COMMAND_AllowAllRemoteDevice());
                }

                return cmd_AllowAllRemoteDevice;
            }
        }

        public void COMMAND_AllowAllRemoteDevice()
        {
            // Iterates the model's devices, not the wrappers, and sets IsChanged even when the
            // list is empty.
            foreach (RemoteDeviceModel remote in settingM.RemoteDeviceList)
            {
                remote.IsAllow = true;
            }
            settingM.IsChanged = true;
        }

        private RelayCommand cmd_DenyAllRemoteDevice;

        public ICommand CMD_DenyAllRemoteDevice
        {
            get
            {
                if (cmd_DenyAllRemoteDevice == null)
                {
                    cmd_DenyAllRemoteDevice = new RelayCommand(param => COMMAND_DenyAllRemoteDevice());
                }

                return cmd_DenyAllRemoteDevice;
            }
        }

        public void COMMAND_DenyAllRemoteDevice()
        {
            foreach (RemoteDeviceModel remote in settingM.RemoteDeviceList)
            {
                remote.IsAllow = false;
            }
            settingM.IsChanged = true;
        }

    }
}
