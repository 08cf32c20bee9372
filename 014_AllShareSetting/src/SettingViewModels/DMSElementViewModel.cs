/*
 * Holds WPF view models for the settings screens: a media server wrapper, a device detail popup, a
 * holder of copied setting sections, a player edit popup and a share-folder update popup. The
 * wrappers read straight through to their model and relay the model's property-change events to
 * the view, dropping some names. The player edit popup collects edits in a temporary
 * PlayerElementModel and copies them to the real one only when Confirm runs. The share update
 * popup cancels a scan through MyDMSServiceHelper and can poll scan status every five seconds.
 */
using System;
using AllShareCore.Models;
using Event = AllShareCore.Models.Event;
using DLNA;
using AllShareCore.Util;
using Common.Util;
using AllShareCore.Models.Setting;

namespace AllShareSetting.SettingViewModels
{
    /// <summary>
    /// Wraps one DMSElementModel. Only FriendlyName writes back and raises its own notification;
    /// every other property reads the model directly.
    /// </summary>
    public class DMSElementViewModel : ViewModelBase
    {
        public DMS GetServer()
        {
            return this._dmsElementM.GetServer();
        }

        private DMSElementModel _dmsElementM;

        public DMSElementModel GetModel
        {
            get
            {
                return this._dmsElementM;
            }
        }

        public string FriendlyName
        {
            get
            {
                return _dmsElementM.FriendlyName;
            }
            set
            {
                 _dmsElementM.FriendlyName = value;
            OnPropertyChanged("FriendlyName");
            }
        }

        public bool IsChangedByUser
        {
            get
            {
                return _dmsElementM.IsChangedByUser;
            }
        }

          public bool HasDetailInfo
        {
            get
            {
                if(_dmsElementM.DeviceDetail == null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The setter raises no notification itself. The view sees the change only when the model
        /// raises PropertyChanged for IsChecked, which the handler below forwards.
        /// </summary>
        public bool IsChecked 
        {
                get
                {
                    return _dmsElementM.IsChecked;
                }
                set
                {
                    _dmsElementM.IsChecked = value;
                }
        }

        public bool IsConnected
        {
                get{ return _dmsElementM.IsConnected ;}
        }

        public string DeviceUDN
        {
                get{ return _dmsElementM.DeviceUDN ;}
        }

        public string IPAddress
        {
                get{ return _dmsElementM.IPAddress ;}
        }

       

         public string StrToolTip
        {
            get
            {
                return _dmsElementM.StrToolTip;
            }
        }

        public System.Windows.Media.Imaging.BitmapSource DeviceIcon
        {
            get
            {
                return _dmsElementM.DeviceIcon;
            }
        }

        public System.Windows.Media.Imaging.BitmapSource DeviceIcon_Large
        {
            get
            {
                return _dmsElementM.DeviceIcon_Large;
            }
        }

        
        /// <summary>
        /// Subscribes to the model's change event so the view hears about model updates. OnDispose
        /// removes the same handler.
        /// </summary>
        public DMSElementViewModel(DMSElementModel _dmsElementM)
        {
            this._dmsElementM = _dmsElementM;
            _dmsElementM.PropertyChanged += new Event.OnPropertyChanged(OnPropertyChanged);
        }

        protected override void OnDispose()
        {
            // Removing a freshly built delegate works because delegates compare equal by target
            // and method. This detaches the handler added in the constructor.
            _dmsElementM.PropertyChanged -= new Event.OnPropertyChanged(OnPropertyChanged);
        }

        /// <summary>
        /// Re-raises a model change under the same name. DeviceBrowseStatus and DeviceIcon_Large
        /// are swallowed, so bindings to DeviceIcon_Large do not refresh from model events.
        /// </summary>
        public void OnPropertyChanged(object sender, String propertyName)
        {
            if (!propertyName.Equals("DeviceBrowseStatus") && !propertyName.Equals("DeviceIcon_Large"))
            {
                OnPropertyChanged(propertyName);
            }
        }
    }


    /// <summary>
    /// Read-only projection of a DeviceDetailInfoModel for a popup. It does not subscribe to model
    /// changes, so values are read when bindings first evaluate.
    /// </summary>
    public class DeviceInfoPopupViewModel : ViewModelBase
    {
        private DeviceDetailInfoModel _deviceInfoM;
        public DeviceDetailInfoModel GetModel
        {
            get
            {
                return this._deviceInfoM;
            }
        }
        
        /// <summary>
        /// True only when the model's DevType is EDeviceType.DMS.
        /// </summary>
        public bool IsDMS
        {
            get
            {
                if (_deviceInfoM.DevType == EDeviceType.DMS)
                {
                    return true;
                }

                return false;
            }
        }

        public string DeviceName
        {
            get
            {
                return this._deviceInfoM.DeviceName;
            }

        }

        public string DeviceType
        {
            get
            {
                return this._deviceInfoM.DeviceType;
            }
        }

        public string DeviceNickName
        {
            get
            {
                return this._deviceInfoM.DeviceNickName;
            }
        }

        public System.Windows.Media.Imaging.BitmapSource DeviceIcon
        {
            get
            {
                return this._deviceInfoM.DeviceIcon;
            }
        }

        public string ModelName
        {
            get
            {
                return this._deviceInfoM.ModelName;
            }
        }

        public string ModelWebsite
        {
            get
            {
                return this._deviceInfoM.ModelWebsite;
            }
        }

        public string Manufacturer
        {
            get
            {
                return this._deviceInfoM.Manufacturer;
            }
        }

        public string ManufacturerWebsite
        {
            get
            {
                return this._deviceInfoM.ManufacturerWebsite;
            }
        }

        public string SpeakerChannelCount
        {
            get
            {
                return this._deviceInfoM.SpeakerChannelCount;
            }
        }

        public string ScreenSize
        {
            get
            {
                return this._deviceInfoM.ScreenSize;
            }
        }

        public string Resolution
        {
            get
            {
                return this._deviceInfoM.Resolution;
            }
        }

        public string IPAddress
        {
            get
            {
                return this._deviceInfoM.IPAddress;
            }
        }
      
        public DeviceInfoPopupViewModel(DeviceDetailInfoModel _deviceInfoM)
        {
            // A null argument is replaced by a model built from "N/A", so every getter below still
            // has an object to read.
            if(_deviceInfoM == null)
            {
                this._deviceInfoM = new DeviceDetailInfoModel("N/A");
                return;
            }

            this._deviceInfoM = _deviceInfoM;
        } 
    }


    /// <summary>
    /// Takes copies of the General, Share and Remote setting sections from
    /// PlayerMainModel.Instance.SettingInfo. Each Clone result is cast back to its section type.
    /// Unlike the other classes here, it does not derive from ViewModelBase.
    /// </summary>
    public class SettingMainViewModel
    {
        private SettingGeneralModel settingGeneralTemp;
        private SettingShareModel settingShareTemp;
        private SettingPermissionModel settingRemoteTemp;

        public SettingGeneralModel SettingGeneralTemp
        {
            get { return this.settingGeneralTemp; }
        }

        public SettingShareModel SettingShareTemp
        {
            get { return this.settingShareTemp; }
        }

        public SettingPermissionModel SettingRemoteTemp
        {
            get { return this.settingRemoteTemp; }
        }

        public SettingMainViewModel()
        {
            settingGeneralTemp = (SettingGeneralModel)PlayerMainModel.Instance.SettingInfo.General.Clone();
            settingShareTemp = (SettingShareModel)PlayerMainModel.Instance.SettingInfo.Share.Clone();
            settingRemoteTemp = (SettingPermissionModel)PlayerMainModel.Instance.SettingInfo.Remote.Clone();

            // IsChanged is cleared on each copy, so they start out flagged unchanged whatever the
            // live sections' flags were.
            settingGeneralTemp.IsChanged = false;
            settingShareTemp.IsChanged = false;
            settingRemoteTemp.IsChanged = false;
        }
    }

    /// <summary>
    /// Edits a player's name, IP address and icon on a temporary PlayerElementModel. The selected
    /// player's model is changed only by COMMAND_Confirm.
    /// </summary>
    public class PlayerSettingEditPopupViewModel : ViewModelBase
    {
        private PlayerElementModel selectedPlayerElement;
        private PlayerElementModel tempPlayerElement;
        private RelayCommand cmd_Confirm;
        private RelayCommand cmd_Cancel;

        public String FriendlyName
        {
            get { return tempPlayerElement.FriendlyName; }
            set { tempPlayerElement.FriendlyName = value; OnPropertyChanged("FriendlyName"); }
        }
        public String IPAddress
        {
            get { return tempPlayerElement.IPAddress; }
            set { tempPlayerElement.IPAddress = value; OnPropertyChanged("IPAddress"); }
        }

        /// <summary>
        /// Filled in the same order as AllShareConfigurationData.DefaultPlayerIconUri.
        /// COMMAND_Confirm relies on that order to find the large icon.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<String> defaultIconList = new System.Collections.ObjectModel.ObservableCollection<String>();

        public System.Collections.ObjectModel.ObservableCollection<String> DefaultIconList
        {
            get { return defaultIconList; }
        }

        /// <summary>
        /// The temporary model starts from the selected player's name and UDN. IP and name are then
        /// assigned through the properties, which raise notifications.
        /// </summary>
        public PlayerSettingEditPopupViewModel(SettingPlayerElementViewModel selectedPlayer)
        {
            tempPlayerElement = new PlayerElementModel(selectedPlayer.NAME, selectedPlayer.UDN);
            this.IPAddress = selectedPlayer.IPAddress;
            this.FriendlyName = selectedPlayer.NAME;

            this.selectedPlayerElement = selectedPlayer.GetModel;
            foreach (String tmpString in AllShareConfigurationData.DefaultPlayerIconUri)
            {
                this.defaultIconList.Add(tmpString);
            }
        }

        public System.Windows.Input.ICommand CMD_Confirm
        {
            get
            {
                if (cmd_Confirm == null)
                {
                    cmd_Confirm = new RelayCommand((param) => this.COMMAND_Confirm(param));
                }
                return cmd_Confirm;
            }
        }

        /// <summary>
        /// Copies name and IP to the selected model and builds the tooltip as the name, a newline,
        /// then the IP in parentheses. The command parameter is the chosen small icon URI.
        /// </summary>
        public void COMMAND_Confirm(Object param)
        {
            String selectedIcon = param as String;
            selectedPlayerElement.FriendlyName = tempPlayerElement.FriendlyName;
            selectedPlayerElement.IPAddress = tempPlayerElement.IPAddress;
            selectedPlayerElement.StrToolTip = tempPlayerElement.FriendlyName + "\n(" + tempPlayerElement.IPAddress + ")";
            

            // A null or non-string parameter stops here, after the text fields are copied. The
            // icons and both references are then left unchanged.
            if (selectedIcon == null)
            {
                return;
            }
            // The icon's position in DefaultIconList picks the large icon at the same index.
            // DefaultPlayerIconUri and DefaultPlayerIconUri_Large therefore must line up entry for
            // entry.
            int idx = defaultIconList.IndexOf(selectedIcon);
            selectedPlayerElement.DeviceIconUri = selectedIcon;
            selectedPlayerElement.DeviceIconUri_Large = AllShareConfigurationData.DefaultPlayerIconUri_Large[idx];
            // The BitmapImage objects are built on the application dispatcher, queued at Normal
            // priority, rather than on the calling thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                (System.Action)(() =>
                {                    
                        selectedPlayerElement.DeviceIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri(selectedIcon));
                        selectedPlayerElement.DeviceIcon_Large = new System.Windows.Media.Imaging.BitmapImage(new Uri(selectedPlayerElement.DeviceIconUri_Large));
                }));

            tempPlayerElement = null;
            selectedPlayerElement = null;
        }

        public System.Windows.Input.ICommand CMD_Cancel
        {
            get
            {
                if (cmd_Cancel == null)
                {
                    cmd_Cancel = new RelayCommand((param) => this.COMMAND_Cancel());
                }
                return cmd_Cancel;
            }
        }

        /// <summary>
        /// Does nothing. Edits held in the temporary model never reach the selected player, because
        /// only COMMAND_Confirm copies them.
        /// </summary>
        public void COMMAND_Cancel()
        {

        }
    }

    /// <summary>
    /// Popup shown while shared folders are rescanned. Cancel stops the scan, and a polling timer
    /// can mark the scan complete.
    /// </summary>
    public class ShareFolderUpdatePopupViewModel : ViewModelBase
    {
        private System.Timers.Timer fileScanStatusCheckTimer;
        private RelayCommand cmd_Cancel;

        public ShareFolderUpdatePopupViewModel()
        {

        }

        protected override void OnDispose()
        {
        }

        public System.Windows.Input.ICommand CMD_Cancel
        {
            get
            {
                if (cmd_Cancel == null)
                {
                    cmd_Cancel = new RelayCommand((param) => this.COMMAND_Cancel());
                }
                return cmd_Cancel;
            }
        }

        /// <summary>
        /// Asks the service helper to cancel the scan, then clears the share setting's
        /// IsShareFolderChanged flag.
        /// </summary>
        public void COMMAND_Cancel()
        {
            MyDMSServiceHelper.Instance.CancelScan();
            PlayerMainModel.Instance.SettingInfo.Share.IsShareFolderChanged = false;
        }



        /// <summary>
        /// Creates the timer only when the field is null. With AutoReset set, it raises Elapsed
        /// every 5000 ms until stopped. It always returns true.
        /// </summary>
        private Boolean StartFileScanStatusCheckTimer()
        {
            if (fileScanStatusCheckTimer == null)
            {
                fileScanStatusCheckTimer = new System.Timers.Timer(5 * 1000);
                fileScanStatusCheckTimer.Elapsed += new System.Timers.ElapsedEventHandler(fileScanStatusCheckTimer_Elapsed);
                fileScanStatusCheckTimer.AutoReset = true;
                fileScanStatusCheckTimer.Start();
            }
            return true;
        }

        /// <summary>
        /// Stops and disposes the timer if one exists. It always returns true.
        /// </summary>
        private Boolean StopFileScanStatusCheckTimer()
        {
            if (fileScanStatusCheckTimer != null)
            {
                fileScanStatusCheckTimer.Stop();
                fileScanStatusCheckTimer.Dispose();
            }
            return true;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread. While
        /// IsOnScanning reports true, nothing happens and the next tick checks again. Once it
        /// reports false, the helper is told the scan completed and polling stops.
        /// </summary>
        private void fileScanStatusCheckTimer_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            Boolean bResult = MyDMSServiceHelper.Instance.IsOnScanning();

            if (bResult == false)
            {
                MyDMSServiceHelper.Instance.IsFileScanCompleted = true;
                StopFileScanStatusCheckTimer();
                return;
            }
        }
    }
}
