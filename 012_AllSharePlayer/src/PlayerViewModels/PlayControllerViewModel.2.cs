/*
 * Backs the play controller view. The constructor builds four child view models and exposes each
 * one through a property that raises change notification for binding. Disposing this view model
 * disposes all four children together. getMainViewModel returns the parent main view model to any
 * code holding this instance. The slide-show command opens a blocking settings dialog and disposes
 * that dialog's view model once the dialog closes.
 */
using AllShareCore.Models;
using Common.Util;
using System.Windows.Input;
using UI.Dialogs;
using UI.ViewUtil;
using AllSharePlayer.PlayerViewModels.Controller;
using AllShareSetting.View.Popup;

namespace AllSharePlayer.PlayerViewModels
{
    public class PlayControllerViewModel : ViewModelBase
    {
        private PlayerMainViewModel mainVM;
        private PlayControllerPanelViewModel playControllerPanelVM;
        private ItemThumbnailViewModel itemThumbNailVM;
        private CurrentDeviceInfoViewModel currentDeviceInfoVM;
        private CurrentPlayItemInfoViewModel currentPlayItemInfoVM;

        /// <summary>
        /// Reads and writes the photo-slide model on the PlayerMainModel singleton, so any other
        /// code using that singleton sees the same value; the setter raises notification even when
        /// the value does not change.
        /// </summary>
        public bool IsEnabledPhotoSlide
        {
            get
            {
                return PlayerMainModel.Instance.PhotoSlideM.IsEnabledPhotoSlide;
            }

            set
            {
                PlayerMainModel.Instance.PhotoSlideM.IsEnabledPhotoSlide = value;
                OnPropertyChanged("IsEnabledPhotoSlide");
            }
        }       

        #region Property

        /// <summary>
        /// Plain auto-property: assigning it raises no property-changed notification, so bound
        /// views see only the value present when they read it.
        /// </summary>
        public MediaElementModel DisplayItem { get; set; }

        public PlayControllerPanelViewModel PlayControllerPanelVM
        {
            get
            {
                return playControllerPanelVM;
            }
            set
            {
                playControllerPanelVM = value;
                OnPropertyChanged("PlayControllerPanelVM");

            }
        }

        public ItemThumbnailViewModel ItemThumbNailVM
        {
            get
            {
                return itemThumbNailVM;
            }
            set
            {
                itemThumbNailVM = value;
                OnPropertyChanged("ItemThumbNailVM");
            }
        }

        public CurrentDeviceInfoViewModel CurrentDeviceInfoVM
        {
            get
            {
                return currentDeviceInfoVM;
            }
            set
            {
                currentDeviceInfoVM = value;
                OnPropertyChanged("CurrentDeviceInfoVM");
            }
        }

        public CurrentPlayItemInfoViewModel CurrentPlayItemInfoVM
        {
            get
            {
                return currentPlayItemInfoVM;
            }
            set
            {
                currentPlayItemInfoVM = value;
                OnPropertyChanged("CurrentPlayItemInfoVM");
            }
        }

        #endregion // Property

        #region Constructor

        public PlayControllerViewModel(PlayerMainViewModel mVM)
        {
            mainVM = mVM;

            //initialize evey viewmodel
            PlayControllerPanelVM = new PlayControllerPanelViewModel(mVM.getModel(), PAGETYPE.CONTROL);
            // These three children receive this instance, while the panel above is built from the
            // main view model's model with the CONTROL page type.
            CurrentDeviceInfoVM = new CurrentDeviceInfoViewModel(this);
            CurrentPlayItemInfoVM = new CurrentPlayItemInfoViewModel(this);
            ItemThumbNailVM = new ItemThumbnailViewModel(this);
        }

        #endregion

        #region OnDispose
        /// <summary>
        /// Disposes whichever child instances the properties hold now, so a child replaced through
        /// a setter is not disposed here, and a null property would throw.
        /// </summary>
        protected override void OnDispose()
        {
            this.PlayControllerPanelVM.Dispose();
            this.CurrentDeviceInfoVM.Dispose();
            this.CurrentPlayItemInfoVM.Dispose();
            this.ItemThumbNailVM.Dispose();
        }
        #endregion OnDispose

        public PlayerMainViewModel getMainViewModel()
        {
            return mainVM;
        }

        #region COMMAND

                /*********************
         * COMMAND
         *********************/
        RelayCommand cmd_SlideShowStart;
        public ICommand CMD_SlideShowStart
        {
            get
            {
                // The command is created on first read and cached, so every binding gets the same
                // instance; the command parameter is ignored.
                return cmd_SlideShowStart ?? (cmd_SlideShowStart = new RelayCommand(
                    param =>
                    {
                        COMMAND_SlideShowStart();
                    }));
            }
        }
        private void COMMAND_SlideShowStart()
        {
            PhotoSlideShowViewModel slideShowVM = new PhotoSlideShowViewModel();
            // ShowDialog blocks until the popup closes, so the view model is disposed only after
            // the user has finished with the slide-show settings.
            ModalWindowFrame slideShowDialog = new ModalWindowFrame(POPUPTYPE.SLIDESETTING, slideShowVM, new PhotoSlideSettingPopup());
            slideShowDialog.ShowDialog();
            slideShowVM.Dispose();
        }
        #endregion
    }
}
