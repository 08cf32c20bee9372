using Common.Util;
using AllShareCore.Models;
using AllShareCore.Models.Setting;
using AllShareCore.Models.Event;



namespace AllSharePlayer.PlayerViewModels
{
    public class PlayerMainViewModel : ViewModelBase
    {
        
        private PlayerMainModel _playerMainModel;
        private static PlayerMainViewModel instance = null ;
        PlayerElementModel _selectedPlayerM;

        DeviceListViewModel deviceListrVM;
        PlayControllerViewModel playControllerVM;
        LocalPlayerViewModel localPlayerVM;
        PlayListViewModel playListVM;
        PlayerBottomToolAreaViewModel _playerBottomToolAreaVM;

        public static PlayerMainViewModel Instance
        {
            get
            {
                // Creation is serialized so that concurrent first calls share one instance.
                lock (typeof(PlayerMainViewModel))
                {
                    if (instance== null)
                    {
                        instance = new PlayerMainViewModel();
                    }
                }
                return instance;
            }
        }

        public bool IsPlayerScreenAnimationCheck
        {
            get
            {
                return PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck;
            }
        }

        /// <summary>
        /// False when no player is selected.
        /// </summary>
        public bool OnSlideShow
        {
            get
            {
                PlayerElementModel playerM = PlayerMainModel.Instance.SelectedPlayer;
                if (playerM != null)
                {
                    return playerM.PlayControlValues.PhotoSlideMgr.OnSlideShow;
                }
                return false;
            }
        }

        public DeviceListViewModel DeviceListrVM
        {
            set { deviceListrVM = value; OnPropertyChanged("DeviceListrVM"); }
            get { return deviceListrVM; }
        }

        public PlayControllerViewModel PlayControllerVM
        {
            set { playControllerVM = value; OnPropertyChanged("PlayControllerVM"); }
            get { return playControllerVM; }
        }

        public LocalPlayerViewModel LocalPlayerVM
        {
            get
            {
                return localPlayerVM;
            }
        }

        public PlayListViewModel PlayListVM
        {
            set { playListVM = value; OnPropertyChanged("PlayListVM"); }
            get { return playListVM; }
        }

        public PlayerBottomToolAreaViewModel PlayerBottomToolAreaVM
        {
            get
            {
                return _playerBottomToolAreaVM;
            }
            set
            {
                _playerBottomToolAreaVM = value;
                OnPropertyChanged("PlayerBottomToolAreaVM");
            }
        }

        public PlayerMainViewModel()
        {

            // setModel must run first, because the child view models call getModel() in their
            // constructors.
            setModel();

            deviceListrVM = new DeviceListViewModel(this);
            playControllerVM = new PlayControllerViewModel(this);
            localPlayerVM = new LocalPlayerViewModel();
            playListVM = new PlayListViewModel(this);
            // Assigned last. SetSendToDeviceButtonStatus reaches it through Instance, which is set
            // only after this constructor returns.
            PlayerBottomToolAreaVM = new PlayerBottomToolAreaViewModel(this);

            _playerMainModel.SelectedPlayerChangedInit += OnSelectedPlayerChanged;

            SettingInformation settingInfo = _playerMainModel.SettingInfo;
            // Setting change names are raised as this view model's own property names. Bindings
            // such as IsPlayerScreenAnimationCheck refresh only when the names match.
            settingInfo.SettingPropertyChanged += OnPropertyChanged;

        }

        /// <summary>
        /// Detaches the handlers added in the constructor.
        /// </summary>
        private void Dispose()
        {
            SettingInformation settingInfo = _playerMainModel.SettingInfo;
            settingInfo.SettingPropertyChanged -= OnPropertyChanged;

            _playerMainModel.SelectedPlayerChangedInit -= OnSelectedPlayerChanged;
        }


        public void setModel()
        {
            _playerMainModel = PlayerMainModel.Instance;
        }

        public PlayerMainModel getModel()
        {
            return _playerMainModel;
        }
        /// <summary>
        /// Moves the slideshow subscription to the newly selected player, so the old player no
        /// longer raises OnSlideShow. selectedPlayer must not be null here.
        /// </summary>
        private void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            if (_selectedPlayerM != null)
            {
                _selectedPlayerM.PlayControlValues.PhotoSlideMgr.SlideShowPropertyChanged -= OnSlideShowPropertyChanged;
            }

            _selectedPlayerM = selectedPlayer;
            _selectedPlayerM.PlayControlValues.PhotoSlideMgr.SlideShowPropertyChanged += OnSlideShowPropertyChanged;

            OnPropertyChanged("OnSlideShow");
        }

        #region IPropertyChanged Interface

        /// <summary>
        /// Any slideshow property change re-raises OnSlideShow, which is read live from the
        /// selected player.
        /// </summary>
        public void OnSlideShowPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged("OnSlideShow");
        }

        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        #endregion

    }
}
