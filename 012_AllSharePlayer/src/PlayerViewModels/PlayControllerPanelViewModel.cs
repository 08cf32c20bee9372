/*
 * Connects the selected player's control model to a player control panel view. Bindable properties
 * read through to PlayerControllerModel, and model events are raised again as property
 * notifications, filtered by the page this instance serves and by contents mode. When the selected
 * player changes, the handlers move from the old player's models to the new ones and the bound
 * properties are announced again. OnDispose removes the current set of handlers, so each instance
 * must be disposed to stop receiving events. Player mode changes switch panels and image or video
 * surfaces on the UI thread, and the two COMMAND methods send seek and volume requests to
 * whichever player is selected when they run.
 */
using System;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;
using UI.ViewUtil;
using System.Windows;

namespace AllSharePlayer.PlayerViewModels
{
    public class PlayControllerPanelViewModel : ViewModelBase
    {
        private PlayerMainModel _mainModel;
        private PlayerControllerModel _playerControllerM;
        private MediaElementListModel playList;
        private PlayerElementModel _playerElementM;
        /// <summary>
        /// Set only by OnPlayListValueChanged. Until the first current-media or selected-item event
        /// it is null, so IsPlayable is false and ExistPlayListItems is true only in DMR mode.
        /// </summary>
        private MediaElementModel CurrentDisplayMedia;
        /// <summary>
        /// The page this instance serves. It is compared with the controller's PageMode and with
        /// mode-change events to decide which notifications reach this view.
        /// </summary>
        private PAGETYPE PageTypeForCurrentVM;

        /// <summary>
        /// Backing value for CurrentItemOnSlideShow. The getter overwrites it from PhotoSlideM on
        /// every read, so a value assigned through the setter lasts only until the next get.
        /// </summary>
        private bool isSlideShow = false;
        public bool IsLoading
        {
            get { return _playerControllerM.IsLoading; }
        }

        public bool IsLocalPlayer
        {
            get { return _playerControllerM.IsLocalPlayer; }
        }

        public bool IsPlayable
        {
            get
            {
                if (CurrentDisplayMedia == null)
                {
                    return false;
                }
                else
                {
                    return CurrentDisplayMedia.CanPlay;
                }
            }
        }

        public bool ExistPlayListItems
        {
            // Checks run in order. DMR mode returns true even with no current media, and a stop
            // requested remotely returns false. Otherwise a non-empty play list and a current
            // media with Title and DeviceUDN set are both needed. The play list and mode are read
            // from the singleton's selected player, not from the cached fields.
            get
            {
                bool isContents = false;
                if (CurrentDisplayMedia != null && CurrentDisplayMedia.Title != null && CurrentDisplayMedia.DeviceUDN != null)
                {
                    isContents = true;
                }

                var currentController = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues;
                if (currentController.IsDMRMode == true)
                {
                    return true;
                }

                if (currentController.StopFromRemoteRequest)
                {
                    return false;
                }

                if (PlayerMainModel.Instance.SelectedPlayer.PlayList.Count > 0
                    && isContents == true)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Set from outside. While it is true, MediaPosition writes are held in SliderPosition, and
        /// StringPosition shows the time at that slider point instead of the playback position.
        /// </summary>
        public bool IsSliderDragStarted;

        public bool CurrentItemOnSlideShow
        {
            get 
            {
                this.isSlideShow = PlayerMainModel.Instance.PhotoSlideM.OnSlideShow;
                return this.isSlideShow;
            }
            set 
            {
                this.isSlideShow = value;
                OnPropertyChanged("CurrentItemOnSlideShow");
            }
        }

        /// <summary>
        /// The setter does nothing, so the value always comes from the controller model. The same
        /// holds for IsMute, RepeatMode and CaptionString.
        /// </summary>
        public AllShare.Media.Player.PlayerState PlayState
        {
            get { return _playerControllerM.PlayState; }
            set
            {
            }
        }

        public bool PlayListFinished
        {
            get { return _playerControllerM.PlayListFinished; }
        }

        public int TimeValue
        {
            get { return _playerControllerM.TimeValue; }
            set
            {
                // Equal values return early, so assigning the current value raises no
                // notification. VolumeValue, ShufflePlayIndex and MediaPosition follow the same
                // pattern.
                if (value == _playerControllerM.TimeValue)
                    return;
                _playerControllerM.TimeValue = value;

                OnPropertyChanged("TimeValue");
            }
        }

        public double VolumeValue
        {
            get { return _playerControllerM.VolumeValue; }
            set
            {
                if (value == _playerControllerM.VolumeValue)
                    return;
                _playerControllerM.VolumeValue = value;

                OnPropertyChanged("VolumeValue");
            }
        }

        public bool IsMute
        {
            get { return _playerControllerM.IsMute; }
            set
            {
            }
        }

        public string StringDuration
        {
            get { return _playerControllerM.StringDuration; }
        }

        public string StringPosition
        {
            get
            {
                // During a drag the text comes from Duration times SliderPosition, truncated by
                // the cast: Duration 200 with SliderPosition 0.25 gives SecondToTimeString(50). A
                // Duration of 0 or less falls back to the model's own string.
                if (IsSliderDragStarted && _playerControllerM.Duration > 0)
                    return AllShare.Media.MediaUtils.Utils.SecondToTimeString((long)(_playerControllerM.Duration * SliderPosition));
                else
                    return _playerControllerM.StringPosition;
            }
        }

        public double BufferingPosition
        {
            get { return _playerControllerM.BufferingPosition; }
        }

        /// <summary>
        /// Last slider value received during a drag. Only StringPosition reads it.
        /// </summary>
        private double SliderPosition;
        public double MediaPosition
        {
            get { return _playerControllerM.MediaPosition; }
            set
            {
                if (value == _playerControllerM.MediaPosition)
                    return;

                // During a drag the model is not updated and no MediaPosition notification is
                // raised, so the getter keeps returning the model's position.
                if (IsSliderDragStarted)
                {
                    SliderPosition = value;
                    return;
                }

                _playerControllerM.MediaPosition = value;

                OnPropertyChanged("MediaPosition");

            }
        }

        public bool ShufflePlayIndex
        {
            get { return _playerControllerM.ShufflePlayIndex; }
            set
            {
                if (value == _playerControllerM.ShufflePlayIndex)
                    return;
                _playerControllerM.ShufflePlayIndex = value;

                OnPropertyChanged("ShufflePlayIndex");
            }
        }

        public ERepeatMode RepeatMode
        {
            get { return _playerControllerM.RepeatMode; }
            set
            {
            }
        }

        public string CaptionString
        {
            get { return _playerControllerM.CaptionString; }
            set
            {

            }
        }

        /// <summary>
        /// Caches the selected player, its controller and its play list at construction, and
        /// subscribes to their events. OnSelectedPlayerChanged later moves these subscriptions and
        /// OnDispose removes them, so both must stay in step with this list.
        /// </summary>
        public PlayControllerPanelViewModel(PlayerMainModel mainModel, PAGETYPE pageType)
        {
            PageTypeForCurrentVM = pageType;

            _mainModel = mainModel;

            _playerControllerM = _mainModel.SelectedPlayer.PlayControlValues;
            playList = _mainModel.SelectedPlayer.PlayList;
            _playerElementM = _mainModel.SelectedPlayer;
            _playerControllerM.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnControlValueChanged);

            // This event belongs to the main model, not to a player, so it is the one subscription
            // that stays put when the player changes.
            _mainModel.SelectedPlayerChangedInit += new AllShareCore.Models.Event.OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            _playerControllerM.PlayerModeChanged += new OnPlayerModeChanged(OnPlayerModeChanged);
            _playerControllerM.OnMediaLoading += new AllShareCore.Models.Event.OnPropertyChanged(OnMediaLoading);

            _mainModel.SelectedPlayer.PlayItemAdded += new AllShareCore.Models.Event.OnMediaElementAdded(OnPlayListAdded);
            _mainModel.SelectedPlayer.PlayItemRemoved += new AllShareCore.Models.Event.OnMediaElementRemoved(OnPlayListRemoved);

            // Both events share one handler, which stores the changed element as
            // CurrentDisplayMedia.
            _playerControllerM.CurrentMediaChanged += OnPlayListValueChanged;
            _playerControllerM.SelectedItemChanged += OnPlayListValueChanged;

            _mainModel.PhotoSlideM.PlayerMainPropertyChanged += OnSlideShowPropertyChanged;
        }

        protected override void OnDispose()
        {
            // These removals act on the player this view model is currently subscribed to; handlers
            // on a player selected earlier were removed when the selection changed.
            _mainModel.SelectedPlayerChangedInit -= new AllShareCore.Models.Event.OnSelectedPlayerChanged(OnSelectedPlayerChanged);
            _playerControllerM.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnControlValueChanged);
            _playerControllerM.PlayerModeChanged -= new OnPlayerModeChanged(OnPlayerModeChanged);
            _playerControllerM.OnMediaLoading -= new AllShareCore.Models.Event.OnPropertyChanged(OnMediaLoading);

            _playerElementM.PlayItemAdded -= new AllShareCore.Models.Event.OnMediaElementAdded(OnPlayListAdded);
            _playerElementM.PlayItemRemoved -= new AllShareCore.Models.Event.OnMediaElementRemoved(OnPlayListRemoved);

            _playerControllerM.CurrentMediaChanged -= OnPlayListValueChanged;
            _playerControllerM.SelectedItemChanged -= OnPlayListValueChanged;

            _mainModel.PhotoSlideM.PlayerMainPropertyChanged -= OnSlideShowPropertyChanged;
        }
        

        /// <summary>
        /// Raising the notification again makes bindings reread CurrentItemOnSlideShow, whose
        /// getter pulls the fresh value from PhotoSlideM. Other property names are ignored.
        /// </summary>
        public void OnSlideShowPropertyChanged(object sender, string propertyName)
        {
            if (propertyName.Equals("OnSlideShow"))
            {
                OnPropertyChanged("CurrentItemOnSlideShow");
            }
        }
        /// <summary>
        /// Only IsLoading is forwarded. OnControlValueChanged drops that name, so this is the path
        /// by which loading changes reach the view.
        /// </summary>
        void OnMediaLoading(object sender, string propertyName)
        {
            if (propertyName.Equals("IsLoading"))
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Adding or removing a play list item only affects ExistPlayListItems, which is recomputed
        /// on the next read.
        /// </summary>
        void OnPlayListAdded(object sender, MediaElementModel playItem)
        {
            OnPropertyChanged("ExistPlayListItems");
        }

        void OnPlayListRemoved(object sender, MediaElementModel playItem)
        {
            OnPropertyChanged("ExistPlayListItems");
        }

        void OnPlayerModeChanged(object sender, PAGETYPE pageMode, AllShare.Media.MediaType mediaType)
        {
            // Acts on the singleton's selected player at the time of the event. With no selected
            // player nothing happens, and in contents mode only a player in DMR mode passes this
            // check.
            PlayerElementModel model = PlayerMainModel.Instance.SelectedPlayer;

            if (model == null)
            {
                return;
            }
            else
            {
                if (ContentsMainModel.Instance.IsContentsMode)
                {
                    if (!(model.PlayControlValues.IsDMRMode))
                        return;
                }
            }

            //변경가능한 모드가 아니면 현재 VM의 뷰에서 바인딩을 소스를 변경하지 않는다.(이벤트)
            if ((PageTypeForCurrentVM != pageMode) && pageMode != PAGETYPE.CONTENTSMANAGER)
            {
                // Reached only when the event's page differs from this instance's page and is not
                // CONTENTSMANAGER, which every instance handles.
                return;
            }

            //뷰에 바인딩 되어있는 데이터가 변경되는 시점이기때문에, UI 쓰레드로 이벤트 발생
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate
                {
                    // The model and mediaType used here are the values captured when the event
                    // fired, even though the work runs later on the dispatcher.
                    if (pageMode == PAGETYPE.PLAYER)
                    {
                        if (model.PlayControlValues.IsDMRMode == true)
                        {
                            // Leaving contents mode matters here because OnControlValueChanged
                            // drops every notification while IsContentsMode is true.
                            ContentsMainModel.Instance.IsContentsMode = false;
                        }
                        // Shows the player panel and collapses the main view. Either step is
                        // skipped if FindName finds no UIElement of that name on the main window.
                        System.Windows.UIElement pPlayerPanel =
                        System.Windows.Application.Current.MainWindow.FindName("uc_player") as System.Windows.UIElement;

                        if (pPlayerPanel != null)
                            pPlayerPanel.Visibility = System.Windows.Visibility.Visible;

                        System.Windows.UIElement pMainViewPanel =
                        System.Windows.Application.Current.MainWindow.FindName("uc_playerMainView") as System.Windows.UIElement;

                        if (pMainViewPanel != null)
                            pMainViewPanel.Visibility = System.Windows.Visibility.Collapsed;


                        // Image and audio both show the image surface and hide the video one, and
                        // video does the opposite. Any other media type leaves both surfaces as
                        // they were.
                        if (mediaType == AllShare.Media.MediaType.IMAGE)
                        {
                            PlayerMainViewModel.Instance.LocalPlayerVM.ImageVisibility = System.Windows.Visibility.Visible;
                            PlayerMainViewModel.Instance.LocalPlayerVM.VideoVisibility = System.Windows.Visibility.Hidden;
                        }
                        else if (mediaType == AllShare.Media.MediaType.VIDEO)
                        {
                            PlayerMainViewModel.Instance.LocalPlayerVM.ImageVisibility = System.Windows.Visibility.Hidden;
                            PlayerMainViewModel.Instance.LocalPlayerVM.VideoVisibility = System.Windows.Visibility.Visible;
                        }
                        else if (mediaType == AllShare.Media.MediaType.AUDIO)
                        {
                            PlayerMainViewModel.Instance.LocalPlayerVM.ImageVisibility = System.Windows.Visibility.Visible;
                            PlayerMainViewModel.Instance.LocalPlayerVM.VideoVisibility = System.Windows.Visibility.Hidden;
                        }
                    }
                    else if (pageMode == PAGETYPE.PLAYER_MAIN_VIEW)
                    {
                        // Here audio collapses the video surface instead of hiding it. Other media
                        // types leave the surfaces unchanged before the main view's controls are
                        // switched.
                        if (mediaType == AllShare.Media.MediaType.AUDIO)
                        {
                            PlayerMainViewModel.Instance.LocalPlayerVM.ImageVisibility = System.Windows.Visibility.Visible;
                            PlayerMainViewModel.Instance.LocalPlayerVM.VideoVisibility = System.Windows.Visibility.Collapsed;
                        }
                        UI.ViewUtil.Helper.ChangedVisibleControlFromMainView(PAGETYPE.PLAYER_MAIN_VIEW);
                    }
                    else if (pageMode == PAGETYPE.CONTENTSMANAGER)
                    {
                        // While contents mode stays set, OnControlValueChanged stops forwarding
                        // controller changes, and mode events pass only for a player in DMR mode.
                        ContentsMainModel.Instance.IsContentsMode = true;
                        UI.ViewUtil.Helper.ChangedVisibleControlFromMainView(PAGETYPE.CONTENTSMANAGER);
                    }

                }
              ));

        }

        //DataContext가 보는 Model 을 초기화해주기 때문에 at 로컬이든 at 컨텐츠든  해당 리스너가 호출됨.
        void OnControlValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //Contents모드 일때는 얘가 안불려야한다... 
            //왜? DMR모드 interface 및 소스가 적용되서.. 보였다...안보였다..됨...
            if (ContentsMainModel.Instance.IsContentsMode == true)
            {
                return;
            }

            // These four names are never forwarded from here. IsLoading still reaches the view
            // through OnMediaLoading.
            if (e.PropertyName.Equals("CurrentItemImage") == true
                || e.PropertyName.Equals("IsCaptionOn") == true
                || e.PropertyName.Equals("IsLoading") == true
                || e.PropertyName.Equals("FullScreen") == true)
                return;

            if (_playerControllerM == null)
            {
                return;
            }

            //변경된 값이 Pagetype에 의해 보이는 데이터 일 때만 OnPropertyChanged호출 
            if (PageTypeForCurrentVM == _playerControllerM.PageMode)
            {
                // On the matching page, position changes are dropped only during a slider drag, so
                // playback updates do not overwrite the dragged value.
                if (e.PropertyName.Equals("MediaPosition") && IsSliderDragStarted) return;

                OnPropertyChanged(e.PropertyName);
            }
            else
            {
                // On any other page the three playback position names are dropped, and every other
                // name is forwarded.
                if (e.PropertyName.Equals("StringPosition") || e.PropertyName.Equals("BufferingPosition") || e.PropertyName.Equals("MediaPosition"))
                {
                    return;
                }
                OnPropertyChanged(e.PropertyName);
            }
        }
        void OnPlayListValueChanged(object sender, PlayListItemValueChangedEventArgs e)
        {
            // The element from either event becomes the media from which IsPlayable and
            // ExistPlayListItems are computed.
            CurrentDisplayMedia = e.changedMediaElement;
            OnPropertyChanged("IsPlayable");
            OnPropertyChanged("ExistPlayListItems");
        }
        void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            // A null player is ignored, so the handlers stay on the current player.
            if (selectedPlayer == null)
                return;

            // Handlers on the previously selected player are removed first.
            _playerControllerM.CurrentMediaChanged -= OnPlayListValueChanged;
            _playerControllerM.SelectedItemChanged -= OnPlayListValueChanged;
            _playerControllerM.PropertyChanged -= OnControlValueChanged;
            _playerControllerM.PlayerModeChanged -= new OnPlayerModeChanged(OnPlayerModeChanged);
            _playerControllerM.OnMediaLoading -= new AllShareCore.Models.Event.OnPropertyChanged(OnMediaLoading);
            _playerElementM.PlayItemAdded -= new AllShareCore.Models.Event.OnMediaElementAdded(OnPlayListAdded);
            _playerElementM.PlayItemRemoved -= new AllShareCore.Models.Event.OnMediaElementRemoved(OnPlayListRemoved);

            _playerControllerM = selectedPlayer.PlayControlValues;
            // Each handler is removed before it is added, so a handler this player already holds
            // once is not attached a second time.
            _playerControllerM.CurrentMediaChanged -= OnPlayListValueChanged;
            _playerControllerM.CurrentMediaChanged += OnPlayListValueChanged;
            _playerControllerM.SelectedItemChanged -= OnPlayListValueChanged;
            _playerControllerM.SelectedItemChanged += OnPlayListValueChanged;

            _playerControllerM.PropertyChanged -= OnControlValueChanged;
            _playerControllerM.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnControlValueChanged);
          

            _playerControllerM.PlayerModeChanged -= new OnPlayerModeChanged(OnPlayerModeChanged);
            _playerControllerM.PlayerModeChanged += new OnPlayerModeChanged(OnPlayerModeChanged);

            _playerControllerM.OnMediaLoading -= new AllShareCore.Models.Event.OnPropertyChanged(OnMediaLoading);
            _playerControllerM.OnMediaLoading += new AllShareCore.Models.Event.OnPropertyChanged(OnMediaLoading);

            // The selected player is kept so its handlers can be removed later.
            _playerElementM = selectedPlayer;
            _playerElementM.PlayItemAdded -= new AllShareCore.Models.Event.OnMediaElementAdded(OnPlayListAdded);
            _playerElementM.PlayItemRemoved -= new AllShareCore.Models.Event.OnMediaElementRemoved(OnPlayListRemoved);

            _playerElementM.PlayItemAdded += new AllShareCore.Models.Event.OnMediaElementAdded(OnPlayListAdded);
            _playerElementM.PlayItemRemoved += new AllShareCore.Models.Event.OnMediaElementRemoved(OnPlayListRemoved);

            // The controller-backed properties are announced again so the view reads the new
            // player's values. IsLoading, IsLocalPlayer, PlayListFinished and CaptionString are
            // not in this list.
            OnPropertyChanged("PlayState");
            OnPropertyChanged("StringPosition");
            OnPropertyChanged("StringDuration");
            OnPropertyChanged("RepeatMode");
            OnPropertyChanged("ShufflePlayIndex");
            OnPropertyChanged("BufferingPosition");
            OnPropertyChanged("MediaPosition");
            OnPropertyChanged("TimeValue");
            OnPropertyChanged("IsMute");
            OnPropertyChanged("VolumeValue");
            OnPropertyChanged("ExistPlayListItems");
            OnPropertyChanged("IsPlayable");
        }

        /// <summary>
        /// Seeks the player selected at call time through the singleton, not through the cached
        /// controller, passing the position through unchanged.
        /// </summary>
        public void COMMAND_POSITION_VALUE_CHANGED(double position)
        {

            PlayerElementModel player = PlayerMainModel.Instance.SelectedPlayer;
            player.PlayControlValues.Seek(position);
        }

        /// <summary>
        /// When muted, mute is cleared and the volume is set to 0 before the requested level is
        /// applied: muted with volume 40 gives IsMute false, then SetVolume(0), then SetVolume(40).
        /// When not muted, only SetVolume(volume) runs.
        /// </summary>
        public void COMMAND_VOLUME_VALUE_CHANGED(double volume)
        {
            PlayerElementModel player = PlayerMainModel.Instance.SelectedPlayer;

            if (player.PlayControlValues.IsMute)
            {
                player.PlayControlValues.IsMute = false;
                player.PlayControlValues.SetVolume(0);
            }

            player.PlayControlValues.SetVolume(volume);
        }

      
    }
}
