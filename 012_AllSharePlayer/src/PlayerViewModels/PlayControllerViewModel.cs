/*
 * Backs the player's control area. It builds the child view models for the control panel, device
 * info, current item info and thumbnail. It also exposes whether the photo slideshow button is
 * enabled. It follows the currently selected player's controller through the main model's
 * selection-change event. It listens to that controller's loading and slideshow events, so it can
 * re-raise IsEnabledPhotoSlide and copy the slideshow flag into the shared PhotoSlideM. OnDispose
 * disposes the child view models and detaches from the controller field as it stands at that
 * moment.
 */
using AllShare;
using AllShare.Media.Player;
using AllShareCore.Commands;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using AllSharePlayer.PlayerViewModels.Controller;
using UI.Dialogs;
using UI.ViewUtil;
using Common.Util;
using AllShareSetting.View.Popup;
using System.Windows.Input;

namespace AllSharePlayer.PlayerViewModels
{
    public class PlayControllerViewModel : ViewModelBase
    {
        private PlayerMainViewModel mainVM = null;
        private PlayerMainModel _mainModel = null;
        private PlayerControllerModel _playerControllerM = null;
        private PlayControllerPanelViewModel playControllerPanelVM = null;
        private ItemThumbnailViewModel itemThumbNailVM = null;
        private CurrentDeviceInfoViewModel currentDeviceInfoVM = null;
        private CurrentPlayItemInfoViewModel currentPlayItemInfoVM = null;

        /// <summary>
        /// Reads and writes the enablement flag on the selected player's PhotoSlideMgr. No value is
        /// stored here, so every read reflects that player's current state.
        /// </summary>
        public bool IsEnabledPhotoSlide
        {
            get
            {
                PlayerElementModel selectedPlayer = PlayerMainModel.Instance.SelectedPlayer;
                if (selectedPlayer != null)
                {
                    // A buffering player always reports the slideshow as unavailable, whatever
                    // PhotoSlideMgr holds. OnMediaLoading re-raises this property so the binding
                    // refreshes when loading changes.
                    if (selectedPlayer.PlayControlValues.PlayState == PlayerState.BUFFERING)
                    {
                        return false;
                    }
                    return selectedPlayer.PlayControlValues.PhotoSlideMgr.IsEnabledPhotoSlide;
                }

                return false;
            }
            set
            {
                PlayerElementModel selectedPlayer = PlayerMainModel.Instance.SelectedPlayer;
                // With no selected player the value is dropped and no change notification is
                // raised.
                if (selectedPlayer != null)
                {
                    selectedPlayer.PlayControlValues.PhotoSlideMgr.IsEnabledPhotoSlide = value;
                    OnPropertyChanged("IsEnabledPhotoSlide");
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification, so bindings do not see later
        /// assignments.
        /// </summary>
        public MediaElementModel DisplayItem
        {
            get;
            set;
        }

        public PlayControllerPanelViewModel PlayControllerPanelVM
        {
            get { return playControllerPanelVM; }
            set { playControllerPanelVM = value; OnPropertyChanged("PlayControllerPanelVM"); }
        }

        public ItemThumbnailViewModel ItemThumbNailVM
        {
            get { return itemThumbNailVM; }
            set { itemThumbNailVM = value; OnPropertyChanged("ItemThumbNailVM"); }
        }

        public CurrentDeviceInfoViewModel CurrentDeviceInfoVM
        {
            get { return currentDeviceInfoVM; }
            set { currentDeviceInfoVM = value; OnPropertyChanged("CurrentDeviceInfoVM"); }
        }

        public CurrentPlayItemInfoViewModel CurrentPlayItemInfoVM
        {
            get { return currentPlayItemInfoVM; }
            set { currentPlayItemInfoVM = value; OnPropertyChanged("CurrentPlayItemInfoVM"); }
        }

        public PlayControllerViewModel(PlayerMainViewModel mVM)
        {
            this.mainVM = mVM;
            // The panel view model receives the main model and the PLAYER page type. The other
            // three children receive this view model as their owner.
            PlayControllerPanelVM = new PlayControllerPanelViewModel(mVM.getModel(), PAGETYPE.PLAYER);
            CurrentDeviceInfoVM = new CurrentDeviceInfoViewModel(this);
            CurrentPlayItemInfoVM = new CurrentPlayItemInfoViewModel(this);
            ItemThumbNailVM = new ItemThumbnailViewModel(this);

            _mainModel = mVM.getModel();
            // SelectedPlayer is dereferenced here, so a player must already be selected when this
            // view model is constructed.
            _playerControllerM = _mainModel.SelectedPlayer.PlayControlValues;

            //init time...
            _mainModel.SelectedPlayerChangedInit += new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            _playerControllerM.OnMediaLoading += new OnPropertyChanged(OnMediaLoading);
            _playerControllerM.PhotoSlideMgr.SlideShowPropertyChanged += new OnPropertyChanged(OnSlideShowPropertyChanged);
        }

        protected override void OnDispose()
        {
            PlayControllerPanelVM.Dispose();
            CurrentDeviceInfoVM.Dispose();
            CurrentPlayItemInfoVM.Dispose();
            ItemThumbNailVM.Dispose();

            // Removing a newly created delegate works because delegate removal matches on target
            // and method, not on the instance.
            _mainModel.SelectedPlayerChangedInit -= new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            _playerControllerM.OnMediaLoading -= new OnPropertyChanged(OnMediaLoading);
            _playerControllerM.PhotoSlideMgr.SlideShowPropertyChanged -= new OnPropertyChanged(OnSlideShowPropertyChanged);
        }

        public PlayerMainViewModel getMainViewModel()
        {
            return this.mainVM;
        }

        private void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            if (selectedPlayer == null)
                return;

            // The cached controller switches to the new player before the handlers are attached,
            // so later events and OnDispose use this controller.
            _playerControllerM = selectedPlayer.PlayControlValues;
            // Removing before adding keeps each handler attached once when the same player is
            // selected again.
            _playerControllerM.OnMediaLoading -= new OnPropertyChanged(OnMediaLoading);
            _playerControllerM.OnMediaLoading += new OnPropertyChanged(OnMediaLoading);
            _playerControllerM.PhotoSlideMgr.SlideShowPropertyChanged -= new OnPropertyChanged(OnSlideShowPropertyChanged);
            _playerControllerM.PhotoSlideMgr.SlideShowPropertyChanged += new OnPropertyChanged(OnSlideShowPropertyChanged);
            // Syncs the shared slideshow flag immediately, so views reflect the new player without
            // waiting for a slideshow event.
            PlayerMainModel.Instance.PhotoSlideM.OnSlideShow = _playerControllerM.PhotoSlideMgr.OnSlideShow;
        }

        private void OnMediaLoading(object sender, string propertyName)
        {
            // Only the IsLoading change matters, because IsEnabledPhotoSlide depends on the
            // buffering state.
            if (propertyName.Equals("IsLoading"))
                OnPropertyChanged("IsEnabledPhotoSlide");
        }

        public void OnSlideShowPropertyChanged(object sender, string propertyName)
        {
            if (propertyName.Equals("OnSlideShow"))
            {
                if (_playerControllerM != null)
                {
                    // While a slideshow runs, the start button is disabled. The setter writes this
                    // back into the same PhotoSlideMgr and raises the change notification.
                    IsEnabledPhotoSlide = !_playerControllerM.PhotoSlideMgr.OnSlideShow;
                    // The views read the slideshow state from PhotoSlideM.
                    PlayerMainModel.Instance.PhotoSlideM.OnSlideShow = _playerControllerM.PhotoSlideMgr.OnSlideShow;
                }
            }
        }

        #region -- Command from button in PlayControllerView ---
        private RelayCommand cmd_SlideShowStart;

        public ICommand CMD_SlideShowStart
        {
            get
            {
                // The command is created lazily on first access and then reused.
                if (this.cmd_SlideShowStart == null)
                {
                    this.cmd_SlideShowStart = new RelayCommand(param => COMMAND_SlideShowStart());
                }
                return this.cmd_SlideShowStart;
            }
        }

        /// <summary>
        /// Opens the slideshow settings as a modal dialog; ShowDialog blocks until it closes, and
        /// its start button (OK) starts the slideshow.
        /// </summary>
        private void COMMAND_SlideShowStart()
        {
            PhotoSlideShowViewModel viewModel = new PhotoSlideShowViewModel();
            ModalWindowFrame modalWindow = new ModalWindowFrame(POPUPTYPE.PHOTO_SLIDE,
                                    viewModel, new PhotoSlideSettingPopup());
            modalWindow.ShowDialog();
            if (modalWindow.ReturnPopupResult == System.Windows.MessageBoxResult.OK)
            {
                viewModel.COMMAND_StartSlideShow();
            }
            // The popup view model is disposed whether the dialog was confirmed or cancelled.
            viewModel.Dispose();
        }
        #endregion
    }
}
