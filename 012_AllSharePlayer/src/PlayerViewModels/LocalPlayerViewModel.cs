/*
 * Backs the local player view: it follows the selected player's controller and a current media
 * item, and turns their changes into property notifications for the title, position text, media
 * type, image and its pixel size, loading and remote-request state, and previous/next
 * availability. The constructor stores the selected player's controller and item but attaches
 * handlers only when SelectedPlayerChangedInit fires, at which point they move to the new player's
 * controller. A current-item change switches between the video and image layers and refreshes
 * every item property. For the local player it also clears the chapter list and, when a video is
 * playing, reloads it on a pool thread. OnDispose detaches all handlers and disposes both child
 * view models.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AllShare.Media.Player;
using AllShare;
using AllShareCore;
using AllShareCore.Models;
using AllShareCore.Util;
using AllShareCore.Util.XMLDataConverter;
using System.Windows;
using System.Windows.Media.Animation;
using AllShareCore.Models.Event;
using System.Windows.Threading;
using System.Windows.Input;
using Common;
using Common.Util;
using System.Threading;
using AllSharePlayer.PlayerViewModels.LocalPlayerViewModels;
using System.Windows.Media.Imaging;
using UI.ViewUtil;
using AllShare.Media;

namespace AllSharePlayer.PlayerViewModels
{
    public class LocalPlayerViewModel : ViewModelBase
    {
        private PlayerMainModel _mainModelM;
        private PlayerControllerModel _playerControllerM;
        /// <summary>
        /// Every Current* property reads this item; it is replaced only by OnPlayListValueChanged,
        /// not by a player switch.
        /// </summary>
        private MediaElementModel _playItemM;

        /// <summary>
        /// Filled and cleared only on the UI thread through the dispatcher.
        /// </summary>
        private ObservableCollection<ChapterItemViewModel> chapterList = new ObservableCollection<ChapterItemViewModel>();
        private LocalPlayerInfoViewModel localPlayerInfoVM;
        private PlayControllerPanelViewModel playControllerPanelVM;

        public MediaElementModel CurrentMedia { get { return this._playItemM; } }

        public LocalPlayerInfoViewModel LocalPlayerInfoVM
        {
            get
            {
                return localPlayerInfoVM;
            }

            set
            {
                localPlayerInfoVM = value;
                OnPropertyChanged("LocalPlayerInfoVM");
            }
        }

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

        public ObservableCollection<ChapterItemViewModel> ChapterItemList
        {
            get { return this.chapterList; }
        }

        public Boolean IsPlayable
        {
            get
            {
                return CurrentMedia != null && CurrentMedia.CanPlay;
            }
        }

        private bool isImageChanged;
        /// <summary>
        /// The setter ignores equal values, so OnLoadingStateChanged resets the flag to false when
        /// loading starts; this lets the next image update raise the notification again.
        /// </summary>
        public bool IsImageChanged
        {
            get
            {
                return this.isImageChanged;
            }
            set
            {
                if (isImageChanged == value) return;
                isImageChanged = value;
                OnPropertyChanged("IsImageChanged");
            }
        }

        private bool isItemChanged;
        /// <summary>
        /// Set to true on each item change; because equal values are ignored, only a change from
        /// false notifies, and OnSelectedPlayerChanged raises the name directly.
        /// </summary>
        public bool IsItemChanged
        {
            get
            {
                return this.isItemChanged;
            }
            set
            {
                if (isItemChanged == value) return;
                isItemChanged = value;
                OnPropertyChanged("IsItemChanged");
            }
        }

        public String CurrentItemTitle
        {
            get
            {
                // Null while there is no current item.
                return (CurrentMedia == null) ? null : CurrentMedia.Title;
            }
        }


        /// <summary>
        /// In DMR mode only the title is shown; otherwise the one-based position is appended. For
        /// example, title "Song" with PlayIndex 2 and 5 items gives "Song [3/5]".
        /// </summary>
        public String CurrentItemPlayingFileInfo
        {
            get
            {
                PlayerElementModel current = PlayerMainModel.Instance.SelectedPlayer;
                if (CurrentMedia != null && current != null)
                {
                    return (current.PlayControlValues.IsDMRMode) ?
                        CurrentMedia.Title :
                        CurrentMedia.Title + " [" + (current.PlayIndex + 1) + "/" + current.PlayList.Count + "]";
                }
                else
                    return null;
            }
        }

        public MediaType CurrentItemMediaType
        {
            get
            {
                return (CurrentMedia == null) ? MediaType.UNKNOWN : CurrentMedia.MediaElementType;
            }
        }

        public Boolean CurrentItemOnSlideShow
        {
            get
            {
                return PlayerMainModel.Instance.PhotoSlideM.OnSlideShow;
            }
        }

        public BitmapSource CurrentItemImage
        {
            get
            {
                return (CurrentMedia == null) ? null : CurrentMedia.MediaImageSource;
            }
        }

        /// <summary>
        /// Pixel size of the current image, or NaN when there is no image.
        /// </summary>
        public Double CurrentItemImageWidth
        {
            get
            {
                return (CurrentItemImage == null) ? Double.NaN : CurrentItemImage.PixelWidth;
            }
        }

        public Double CurrentItemImageHeight
        {
            get
            {
                return (CurrentItemImage == null) ? Double.NaN : CurrentItemImage.PixelHeight;
            }
        }

        /// <summary>
        /// These four read through the stored controller, which the constructor takes from the
        /// selected player.
        /// </summary>
        public Boolean IsOtherDeviceRequest
        {
            get
            {
                return _playerControllerM.IsOtherDeviceRequest;
            }
        }

        public BitmapSource OtherDeviceImage
        {
            get
            {
                return _playerControllerM.OtherDeviceImage;
            }
        }

        public String OtherDeviceName
        {
            get
            {
                return _playerControllerM.OtherDeviceName;
            }
        }

        public Boolean IsLoading
        {
            get
            {
                return _playerControllerM.IsLoading;
            }
        }

        /// <summary>
        /// False when no player is selected; otherwise the selected player decides.
        /// </summary>
        public Boolean IsPrevEnabled
        {
            get
            {
                if (PlayerMainModel.Instance.SelectedPlayer == null) return false;

                return PlayerMainModel.Instance.SelectedPlayer.IsPrevEnabled();
            }
        }

        public Boolean IsNextEnabled
        {
            get {
                if (PlayerMainModel.Instance.SelectedPlayer == null) return false;

                return PlayerMainModel.Instance.SelectedPlayer.IsNextEnabled();
            }
        }

        private Visibility imageVisibility = Visibility.Collapsed;
        public Visibility ImageVisibility
        {
            get
            {
                return imageVisibility;
            }
            set
            {
                if (imageVisibility == value) return;
                imageVisibility = value;
                OnPropertyChanged("ImageVisibility");
            }
        }

        private Visibility videoVisibility = Visibility.Collapsed;
        public Visibility VideoVisibility
        {
            get
            {
                return videoVisibility;
            }
            set
            {
                if (videoVisibility == value) return;
                videoVisibility = value;
                OnPropertyChanged("VideoVisibility");
            }
        }

        public LocalPlayerViewModel()
        {
            _mainModelM = PlayerMainModel.Instance;


            // Both child view models are disposed in OnDispose.
            this.PlayControllerPanelVM = new PlayControllerPanelViewModel(_mainModelM, PAGETYPE.PLAYER);
            this.LocalPlayerInfoVM = new LocalPlayerInfoViewModel(_mainModelM);
			
			// The selected player is dereferenced here, so one must exist before construction; its
			// controller is stored, but handlers are attached only in OnSelectedPlayerChanged.
			this._playerControllerM = _mainModelM.SelectedPlayer.PlayControlValues;
            this._mainModelM.SelectedPlayerChangedInit += new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            // Without a current media item a placeholder of type UNKNOWN is used, so the Current*
            // getters have an object to read.
            if (_mainModelM.SelectedPlayer.PlayControlValues.CurrentMedia == null)
            {
                this._playItemM = new MediaElementModel();
                this._playItemM.MediaElementType = MediaType.UNKNOWN;
            }
            else
            {
                this._playItemM = _mainModelM.SelectedPlayer.PlayControlValues.CurrentMedia;
            }
        }

        protected override void OnDispose()
        {
            // Removes the selected-player subscription and the handlers on _playerControllerM.
            this._mainModelM.SelectedPlayerChangedInit -= new OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            _playerControllerM.CurrentMediaChanged -= OnPlayListValueChanged;
            _playerControllerM.RemoteRequestPropertyChanged -= OnPropertyChanged;
            _playerControllerM.CurrentImageSourceChanged -= OnPropertyChanged;
            _playerControllerM.OnMediaLoading -= OnLoadingStateChanged;
            this.PlayControllerPanelVM.Dispose();
            this.LocalPlayerInfoVM.Dispose();
        }

        /// <summary>
        /// Shared handler for remote-request and image-source changes. An image change refreshes
        /// the image, its size and IsImageChanged together; any other name is forwarded unchanged
        /// to the view.
        /// </summary>
        private void OnPropertyChanged(Object sender, string propertyName)
        {
            if (propertyName.Equals("CurrentItemImage"))
            {
                UpdateCurrentImageSource();
            }
            else
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Does nothing without a current item; IsImageChanged is set only after the image
        /// properties have been raised.
        /// </summary>
        private void UpdateCurrentImageSource()
        {
            if (CurrentMedia == null)
                return;

            OnPropertyChanged("CurrentItemImage");
            OnPropertyChanged("CurrentItemImageWidth");
            OnPropertyChanged("CurrentItemImageHeight");
            IsImageChanged = true;
        }

        private void OnLoadingStateChanged(Object sender, string propertyName)
        {
            // Only IsLoading is forwarded; when loading begins, IsImageChanged goes back to false.
            if (propertyName.Equals("IsLoading"))
            {
                OnPropertyChanged(propertyName);
                if (_playerControllerM.IsLoading) IsImageChanged = false;
            }
        }

        /// <summary>
        /// Detaches from the controller held so far and attaches to the new player's controller.
        /// The guard tests the model's selected player, not the stored controller, and
        /// selectedPlayer must not be null.
        /// </summary>
        private void OnSelectedPlayerChanged(Object sender, PlayerElementModel selectedPlayer)
        {
            if (this._mainModelM.SelectedPlayer != null)
            {
                _playerControllerM.CurrentMediaChanged -= OnPlayListValueChanged;
                _playerControllerM.RemoteRequestPropertyChanged -= OnPropertyChanged;
                _playerControllerM.CurrentImageSourceChanged -= OnPropertyChanged;
                _playerControllerM.OnMediaLoading -= OnLoadingStateChanged;
            }

            this._playerControllerM = selectedPlayer.PlayControlValues;
            _playerControllerM.CurrentMediaChanged += OnPlayListValueChanged;
            _playerControllerM.RemoteRequestPropertyChanged += OnPropertyChanged;
            _playerControllerM.CurrentImageSourceChanged += OnPropertyChanged;
            _playerControllerM.OnMediaLoading += OnLoadingStateChanged;

            // The notifications below describe _playItemM, which a player switch does not replace.
            if (CurrentMedia == null)
            {
                return;
            }

            OnPropertyChanged("CurrentItemTitle");
            OnPropertyChanged("CurrentItemMediaType");
            OnPropertyChanged("CurrentItemPlayingFileInfo");
            OnPropertyChanged("CurrentItemOnSlideShow");
            UpdateCurrentImageSource();

            OnPropertyChanged("IsItemChanged");
            OnPropertyChanged("IsPlayable");

            // Device image and name are refreshed only while another device's request is active.
            if(IsOtherDeviceRequest)
            {
                OnPropertyChanged("OtherDeviceImage");
                OnPropertyChanged("OtherDeviceName");
            }
        }

        /// <summary>
        /// Handles a new current item from the controller. It ignores null, stores the item, shows
        /// the video layer for VIDEO and the image layer otherwise, and refreshes every item
        /// property.
        /// </summary>
        private void OnPlayListValueChanged(Object sender, PlayListItemValueChangedEventArgs e)
        {
            MediaElementModel item = e.changedMediaElement;
            if (item == null) return;

            this._playItemM = item;
            if (item.MediaElementType == MediaType.VIDEO)
            {
                VideoVisibility = System.Windows.Visibility.Visible;
                ImageVisibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                VideoVisibility = System.Windows.Visibility.Hidden;
                ImageVisibility = System.Windows.Visibility.Visible;
            }

            OnPropertyChanged("CurrentItemTitle");
            OnPropertyChanged("CurrentItemMediaType");
            OnPropertyChanged("CurrentItemPlayingFileInfo");
            OnPropertyChanged("CurrentItemOnSlideShow");
            UpdateCurrentImageSource();
            IsItemChanged = true;
            OnPropertyChanged("IsPlayable");

            // Chapter handling is limited to the player whose UDN matches the local player's
            // identifier.
            if (!PlayerMainModel.Instance.SelectedPlayer.DeviceUDN.Equals("udn:localplayer")) return;
            if (_playItemM == null) return;

            // Invoke waits until the old chapter view models are disposed and the list cleared, so
            // the loader queued below cannot add entries before the clear has run.
            if (ChapterItemList.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    foreach (ChapterItemViewModel chaptVM in ChapterItemList)
                    {
                        chaptVM.Dispose();
                    }

                    ChapterItemList.Clear();
                }), DispatcherPriority.Background, null);
            }

            // Chapters are loaded only for a video that is playing, on a pool thread so that
            // parsing does not run on the caller's thread.
            if (_playItemM.MediaElementType == MediaType.VIDEO && _playItemM.PlayState == PlayerState.PLAYING)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadChapteringData), (Object)this);
            }
        }

        /// <summary>
        /// One converter instance is shared by all view models.
        /// </summary>
        private static MTAMetaInfoXMLConverter chapteringInfoLoader = new MTAMetaInfoXMLConverter();
        private static void LoadChapteringData(Object obj)
        {
            // Runs on a pool thread with the view model passed as state.
            LocalPlayerViewModel localPlayerControllerVM = obj as LocalPlayerViewModel;
            if (localPlayerControllerVM == null) return;

            MediaElementModel playItem = localPlayerControllerVM.CurrentMedia;
            // State is read again at run time because playback, or the current item, may have
            // changed since the work was queued.
            if (playItem.PlayState != PlayerState.PLAYING) return;

            IList chapteringList = null;
            // An empty or null metadata string leaves the list null, and nothing is added.
            if (!string.IsNullOrEmpty(playItem.MTAMetaInfo))
            {
                chapteringList = chapteringInfoLoader.LoadChapteringInfo(playItem.MTAMetaInfo);
            }

            if (chapteringList != null)
            {
                // View models are built and added on the UI thread, asynchronously; each chapter's
                // position is formatted as a duration string for display.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
                {
                    for(int i = 0; i< chapteringList.Count; i++)
                    {
                        ChapterItem chapterItem = chapteringList[i] as ChapterItem;

                        string chaptDurationStr = AllShareCore.Util.DurationConverter.SetDurationStringFromDuration(chapterItem.PositionValue);
                        ChapterItemViewModel chaptVM = new ChapterItemViewModel(chapterItem.ChapterThumbnail, chaptDurationStr, chapterItem.PositionValue);

                        localPlayerControllerVM.ChapterItemList.Add(chaptVM);
                    }
                }));
            }
        }

        #region CancelRefreshPlayList
        private RelayCommand cmd_CancelRefreshPlayList;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand CMD_CancelRefreshPlayList
        {
            get { return cmd_CancelRefreshPlayList ?? (cmd_CancelRefreshPlayList = new RelayCommand((param) => COMMAND_CancelRefreshPlayList())); }
        }

        public void COMMAND_CancelRefreshPlayList()
        {
        }
        #endregion
    }
}
