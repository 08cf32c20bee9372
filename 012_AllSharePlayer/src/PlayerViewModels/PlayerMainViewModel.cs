/*
 * Root view model of the player window, shared through a lazily created Instance guarded by a lock
 * on its type. The constructor first binds to the PlayerMainModel singleton, then builds the child
 * view models, passing itself to those that read the model back through getModel. It turns the
 * model's selected-player changes into slide-show change notifications and re-raises setting
 * changes under their own names. SetIsAvailablePlayer works out whether more than one player
 * exists and pushes that flag into four child view models.
 */
using Common.Util;
using AllShareCore.Models;
using AllShareCore.Models.Setting;
using AllShareCore.Models.Event;



namespace AllSharePlayer.PlayerViewModels
{
    public class PlayerMainViewModel : ViewModelBase
    {
        
        /// <summary>
        /// Set by setModel to the PlayerMainModel singleton. It must be set before the child view
        /// models are created, because PlayListViewModel's constructor reads it through getModel.
        /// </summary>
        private PlayerMainModel _playerMainModel;
        private static PlayerMainViewModel instance = null ;
        /// <summary>
        /// The player whose slide-show manager events are subscribed; null until the first
        /// selected-player change.
        /// </summary>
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
                // The lock makes concurrent first reads through this getter create only one
                // instance.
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

        public bool OnSlideShow
        {
            get
            {
                // Reads the selected player from the model singleton on each call and reports
                // false when none is selected.
                PlayerElementModel playerM = PlayerMainModel.Instance.SelectedPlayer;
                if (playerM != null)
                {
                    return playerM.PlayControlValues.PhotoSlideMgr.OnSlideShow;
                }
                return false;
            }
        }

        //AvailableWhenMoreThanOnePlayer
        private bool isAvailablePlayer = false;
        /// <summary>
        /// No change notification is raised for this property here; its value is pushed to the
        /// children in SetIsAvailablePlayer.
        /// </summary>
        public bool IsAvailablePlayer
        {
            get
            {
                return this.isAvailablePlayer;
            }
        }

        public void SetIsAvailablePlayer()
        {
            // Two or more players give true; one or none gives false.
            if (PlayerMainModel.Instance.PlayerListM.Count > 1)
                this.isAvailablePlayer = true;
            else
                this.isAvailablePlayer = false;

            // All four child view models must already exist, so this works only after the
            // constructor has finished.
            this.PlayerBottomToolAreaVM.IsAvailablePlayer = this.isAvailablePlayer;
            this.PlayListVM.IsAvailablePlayer = this.isAvailablePlayer;
            this.LocalPlayerVM.LocalPlayerInfoVM.IsAvailablePlayer = this.isAvailablePlayer;
            this.PlayControllerVM.CurrentPlayItemInfoVM.IsAvailablePlayer = this.isAvailablePlayer;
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

            // Must come first, since the child constructors below read the model back through
            // getModel.
            setModel();

            deviceListrVM = new DeviceListViewModel(this);
            playControllerVM = new PlayControllerViewModel(this);
            // LocalPlayerViewModel receives no reference to this instance, unlike the other
            // children.
            localPlayerVM = new LocalPlayerViewModel();
            playListVM = new PlayListViewModel(this);
            PlayerBottomToolAreaVM = new PlayerBottomToolAreaViewModel(this);

            _playerMainModel.SelectedPlayerChangedInit += OnSelectedPlayerChanged;

            SettingInformation settingInfo = _playerMainModel.SettingInfo;
            // Setting change names are re-raised as this view model's own, so bindings such as
            // IsPlayerScreenAnimationCheck refresh when the raised name matches.
            settingInfo.SettingPropertyChanged += OnPropertyChanged;

        }

        private void Dispose()
        {
            SettingInformation settingInfo = _playerMainModel.SettingInfo;
            // Detaches the same two handlers that the constructor attached.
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
        private void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            if (_selectedPlayerM != null)
            {
                // Moves the slide-show subscription from the previously selected player to the new
                // one, so only the selected player's slide show drives OnSlideShow.
                _selectedPlayerM.PlayControlValues.PhotoSlideMgr.SlideShowPropertyChanged -= OnSlideShowPropertyChanged;
            }

            _selectedPlayerM = selectedPlayer;
            _selectedPlayerM.PlayControlValues.PhotoSlideMgr.SlideShowPropertyChanged += OnSlideShowPropertyChanged;

            OnPropertyChanged("OnSlideShow");
        }

        #region IPropertyChanged Interface

        public void OnSlideShowPropertyChanged(object sender, string propertyName)
        {
            // Every slide-show property change becomes an OnSlideShow notification, whatever name
            // was raised.
            OnPropertyChanged("OnSlideShow");
        }

        public void OnPropertyChanged(object sender, string propertyName)
        {
            // Adapter with the (sender, name) settings event signature that re-raises the name
            // unchanged.
            OnPropertyChanged(propertyName);
        }

        #endregion

    }
}
