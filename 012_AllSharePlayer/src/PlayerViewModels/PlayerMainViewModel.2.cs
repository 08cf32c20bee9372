/*
 * Lazily created singleton root view model that builds the device list, play controller, local
 * player, play list and bottom tool area child view models, handing itself to those that take a
 * parent. It binds to the PlayerMainModel singleton and forwards property names raised by the
 * photo slide model and the settings model as its own notifications, so OnSlideShow and
 * IsPlayerScreenAnimationCheck refresh. SetIsAvailablePlayer recomputes whether more than one
 * player exists and pushes that flag down into four child view models.
 */
using AllSharePlayer.View;
using Common.Util;
using Common.Resources;

using AllShareCore.XML;
using AllShareCore.Models.Event;
using AllShareCore.Models;
using AllShareCore.Models.Setting;

using QuavilorMediaPlatform;
using AllShare;
using AllShareUI;
using System.Windows;

namespace AllSharePlayer.PlayerViewModels
{
    public class PlayerMainViewModel : ViewModelBase
    {
        private PlayerMainModel _playerMainModel;
        // Screen에서 Play 되어지는 모든 PlayAV들을 관리하는 Model
        
        private static PlayerMainViewModel instance = null;
        public static PlayerMainViewModel Instance
        {
            get
            {
                // The lock makes the null check and the creation atomic, so concurrent first calls
                // share one instance.
                lock (typeof(PlayerMainViewModel))
                {
                    if (instance == null)
                    {
                        instance = new PlayerMainViewModel();
                    }
                    return instance;
                }
            }
        }

        public bool IsPlayerScreenAnimationCheck
        {
            get
            {
                // Reads the singleton directly. A refresh relies on the settings model raising
                // "IsPlayerScreenAnimationCheck", which the constructor's subscription forwards.
                return PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck;
            }
        }

        public bool OnSlideShow 
        {
            get
            {
                return PlayerMainModel.Instance.PhotoSlideM.OnSlideShow;
            }
        }

        //AvailableWhenMoreThanOnePlayer
        private bool isAvailablePlayer = false;
        public bool IsAvailablePlayer
        {
            get
            {
                return this.isAvailablePlayer;
            }
        }

        public void SetIsAvailablePlayer()
        {
            // True only with two or more players: a count of 1 gives false, and a count of 2 gives
            // true.
            if (PlayerMainModel.Instance.PlayerListM.Count > 1)
                this.isAvailablePlayer = true;
            else
                this.isAvailablePlayer = false;

            // No notification is raised for this view model's own IsAvailablePlayer; the flag
            // reaches views only through these four child setters. Every child must already exist,
            // so call this only after construction.
            this.PlayerBottomToolAreaVM.IsAvailablePlayer = this.isAvailablePlayer;
            this.PlayListVM.IsAvailablePlayer = this.isAvailablePlayer;
            this.LocalPlayerVM.LocalPlayerInfoVM.IsAvailablePlayer = this.isAvailablePlayer;
            this.PlayControllerVM.CurrentPlayItemInfoVM.IsAvailablePlayer = this.isAvailablePlayer;
        }

        private DeviceListViewModel deviceListrVM = null;
        public DeviceListViewModel DeviceListrVM
        {
            get
            {
                return deviceListrVM;
            }
            set
            {
                deviceListrVM = value;
                OnPropertyChanged("DeviceListrVM");
            }
        }

        private PlayControllerViewModel playControllerVM = null;
        public PlayControllerViewModel PlayControllerVM
        {
            get
            {
                return playControllerVM;
            }
            set
            {
                playControllerVM = value;
                OnPropertyChanged("PlayControllerVM");
            }
        }

        private LocalPlayerViewModel localPlayerVM = null;
        public LocalPlayerViewModel LocalPlayerVM
        {
            get
            {
                return localPlayerVM;
            }
        }

        private PlayListViewModel playListVM = null;
        public PlayListViewModel PlayListVM
        {
            get
            {
                return playListVM;
            }
            set
            {
                playListVM = value;
                OnPropertyChanged("PlayListVM");
            }
        }

        private PlayerBottomToolAreaViewModel _playerBottomToolAreaVM = null;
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
            // setModel must run first, because the event subscriptions at the end of the
            // constructor dereference _playerMainModel.
            this.setModel();
            
            // Children receive this instance as their parent. PlayerBottomToolAreaVM is set
            // through its property and raises a notification; the others are assigned straight to
            // fields.
            this.deviceListrVM = new DeviceListViewModel(this);
            this.playControllerVM = new PlayControllerViewModel(this);
            this.localPlayerVM = new LocalPlayerViewModel();
            this.playListVM = new PlayListViewModel(this);
            this.PlayerBottomToolAreaVM = new PlayerBottomToolAreaViewModel(this);
            
            //PlayerMianModel에서 OnSlideShow 변경되었을 때 처리
            this._playerMainModel.PhotoSlideM.PlayerMainPropertyChanged += new OnPropertyChanged(OnPropertyChanged);

            //PlayerMainModel에서 Setting 변경되었을 때 처리
            this._playerMainModel.SettingInfo.SettingPropertyChanged += new OnPropertyChanged(OnPropertyChanged);
        }

        private void Dispose()
        {
            //PlayerMainModel에서 Setting 변경되었을 때 처리
            this._playerMainModel.SettingInfo.SettingPropertyChanged -= new OnPropertyChanged(OnPropertyChanged);
        }

        public void setModel()
        {
            this._playerMainModel = PlayerMainModel.Instance;
            // Removes this instance's handler from the slide model's event. The constructor adds
            // it back afterwards, which leaves one subscription once construction is done.
            this._playerMainModel.PhotoSlideM.PlayerMainPropertyChanged -= new OnPropertyChanged(OnPropertyChanged);
        }

        public PlayerMainModel getModel()
        {
            return this._playerMainModel;
        }

        /// <summary>
        /// Shared handler for both model events. Names are re-raised unchanged, so they must match
        /// properties here to refresh bindings.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
