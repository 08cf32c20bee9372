/*
 * Drives playback for one renderer. It wraps an IAVPlayer built with either the network player
 * factory or the local player factory, and forwards user commands such as inject, play, pause,
 * stop, seek and volume to it. It also turns the player's events back into change notifications
 * for the UI. Inject prepares a MediaElementModel (thumbnail, local file path, server name) before
 * passing its SMPMedia to the player, which calls the chosen factory to build a concrete player
 * for that media. Event handlers keep currentMedia's play state, the loading flag, bookmarks and
 * power-saving requests in step. When an item finishes, a background thread waits on EjectedEvent
 * and then plays the next item on the UI dispatcher. IsDMRMode changes which players the local
 * factory builds and turns off automatic advance.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Common.Util;

using DLNA;
using DLNA.Media;

using AllShare.Media;
using AllShare.Media.DirectShow.Controls;
using AllShare.Media.Player;

using AllShareCore.Util;
using AllShareCore.Models.Event;
using AllShareCore.Module;

using UI;
using UI.Dialogs;

using PreventType = Common.Util.PowerSaver.PreventType;

namespace AllShareCore.Models
{
    public class PlayerControllerModel : IDisposable, INotifyPropertyChanged
    {
        public LocalPlayerValues LocalPlayerValues { get { return localPlayerValues; } }
        /// <summary>
        /// A separate notifier for the CaptionString and PlayTime changes, which are raised through
        /// it rather than through this class's PropertyChanged. It is created with the model and
        /// never replaced.
        /// </summary>
        LocalPlayerValues localPlayerValues = new LocalPlayerValues();

        #region Event

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<PlayListItemValueChangedEventArgs> CurrentMediaChanged;
        public event EventHandler<PlayListItemValueChangedEventArgs> SelectedItemChanged;
        /// <summary>
        /// Re-raised at the end of MediaPlayer_OnErrorOccured, with the player's original sender,
        /// after this model has already marked the media, ejected or shown a popup.
        /// </summary>
        public event ErrorOccured OnErrorOccured;
        /// <summary>
        /// Raised by SetPageMode on every call, even when the page mode has not changed.
        /// </summary>
        public event OnPlayerModeChanged PlayerModeChanged;
        /// <summary>
        /// Re-raised from the player only when IsMiniPlayer is true. A full player handles the end
        /// of an item itself through PlayNextProc.
        /// </summary>
        public event EventHandler<PlayOveredEventArgs> OnPlayOvered;

        #endregion

        #region Property

        /// <summary>
        /// Key used to find this model's PlayerElementModel in PlayerListM. When no element
        /// matches, PlayerFactory returns null, PlayNextProc does nothing, and
        /// GetImagePlayerInterval falls back to the configured interval.
        /// </summary>
        public string DeviceUDN { get; set; }

        /// <summary>
        /// The item the UI shows as selected. Outside DMR mode, NotifyCurrentMediaChanged and
        /// NotifySelectedMediaChanged overwrite it. Setting it through the property raises no
        /// notification.
        /// </summary>
        MediaElementModel selectedMedia = null;
        public MediaElementModel SelectedMedia
        {
            get { return this.selectedMedia; }
            set { this.selectedMedia = value; }
        }

        /// <summary>
        /// Written by Inject and SetThumbnailInLocalPlayer and cleared by Dispose and
        /// ResetCurrentMedia. The player event handlers write play state into it and read its type
        /// and bookmark, so most handlers assume it is set while media plays.
        /// </summary>
        MediaElementModel currentMedia = null;
        public MediaElementModel CurrentMedia
        {
            get
            {
                return currentMedia;
            }
        }

        /// <summary>
        /// Handed to the video players that LocalPlayerFactory creates. The view assigned at the
        /// moment the factory runs is the one the new player receives.
        /// </summary>
        DLNAMediaUriElement m_VideoView = null;
        public DLNAMediaUriElement VideoPlayerView
        {
            get { return m_VideoView; }
            set { m_VideoView = value; }
        }

        bool _isChangedByExternal = false;
        public bool IsChangedByExternal
        {
            get { return _isChangedByExternal; }
            set { this._isChangedByExternal = value; }
        }

        int timeValue = 0;
        public int TimeValue
        {
            get
            {
                return timeValue;
            }
            set
            {
                timeValue = value;
                OnPropertyChanged("TimeValue");
            }
        }

        bool _volume_IsEnabled = true;
        public bool VolumeIsEnabled
        {
            get { return _volume_IsEnabled; }
            set { _volume_IsEnabled = value; OnPropertyChanged("VolumeIsEnabled"); }
        }

        string _volume_ToolTip = "";
        public string VolumeToolTip
        {
            get { return _volume_ToolTip; }
            set { _volume_ToolTip = value; OnPropertyChanged("VolumeToolTip"); }
        }

        bool _ShufflePlayIndex = false;
        public bool ShufflePlayIndex
        {
            get { return _ShufflePlayIndex; }
            set { _ShufflePlayIndex = value; OnPropertyChanged("ShufflePlayIndex"); }
        }

        /// <summary>
        /// Read by GetImagePlayerInterval. With any mode other than RepeatNone, the last image of a
        /// playlist still gets the full interval instead of 0.
        /// </summary>
        ERepeatMode _RepeatMode = ERepeatMode.RepeatNone;
        public ERepeatMode RepeatMode
        {
            get { return _RepeatMode; }
            set { _RepeatMode = value; OnPropertyChanged("RepeatMode"); }
        }

        bool _fullScreen = false;
        public bool FullScreen
        {
            get { return _fullScreen; }
            set { _fullScreen = value; }
        }

        string _itemTitle = "";
        public string ItemTitle
        {
            get { return _itemTitle; }
            set { _itemTitle = value; OnPropertyChanged("ItemTitle"); }
        }

        string fileName = "";
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; OnPropertyChanged("FileName"); }
        }
        bool isCaptionOn = true;
        public bool IsCaptionOn
        {
            get
            {
                return isCaptionOn;
            }
            set
            {
                isCaptionOn = value;
            }
        }

        /// <summary>
        /// Fed by MediaPlayer_OnDisplayCaptionText. The change is announced through
        /// LocalPlayerValues, so bindings must watch that object rather than this model's
        /// PropertyChanged.
        /// </summary>
        string captionString = string.Empty;
        public string CaptionString
        {
            get
            {
                return captionString;
            }
            set
            {
                captionString = value;
                LocalPlayerValues.NotifyLocalPlayerPropertyChanged("CaptionString");
            }
        }


        /// <summary>
        /// The image lives on currentMedia.MediaImageSource, not in this model. With no current
        /// media, the getter returns null and the setter discards the value. Changes are raised
        /// through CurrentImageSourceChanged rather than PropertyChanged.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource CurrentItemImage
        {
            get
            {
                if (currentMedia == null)
                {
                    return null;
                }

                return currentMedia.MediaImageSource;
            }

            set
            {
                if (currentMedia == null)
                {
                    return;
                }
                
                currentMedia.MediaImageSource = value;
                NotifyCurrentImageSourceChanged("CurrentItemImage");
            }
        }

        /// <summary>
        /// Swaps the current media without calling Inject or touching the player. currentMedia is
        /// assigned first, so the CurrentItemImage setter stores the thumbnail on the new item. The
        /// argument must be non-null, because its Thumbnail is read straight away.
        /// </summary>
        public void SetThumbnailInLocalPlayer(MediaElementModel media)
        {
            this.currentMedia = media;
            this.CurrentItemImage = this.currentMedia.Thumbnail;

            this.NotifyCurrentMediaChanged();
        }

        /// <summary>
        /// Notifies through OnMediaLoading, and only when the text actually changes. OnStateChanged
        /// sets it to the ready text while loading and empties it otherwise. OnPlayStarted sets the
        /// slide-show text, and the error handler empties it.
        /// </summary>
        string message = string.Empty;
        public string Message
        {
            get { return message; }
            set
            {
                if (message != value)
                {
                    message = value;
                    NotifyOnLoading("Message");
                }
            }
        }

        /// <summary>
        /// Mirrors IsDMRMode through that property's setter, and notifies through
        /// RemoteRequestPropertyChanged rather than PropertyChanged.
        /// </summary>
        bool isOtherDeviceRequest = false;
        public bool IsOtherDeviceRequest
        {
            get { return isOtherDeviceRequest; }
            set
            {
                isOtherDeviceRequest = value;
                NotifyRemoteRequestPropertyChanged("IsOtherDeviceRequest");
            }
        }

        System.Windows.Media.Imaging.BitmapSource otherDeviceImage = null;
        /// <summary>
        /// Filled from the content server's icon in the normal and mini-player paths. In DMR mode
        /// it is loaded from SMPMedia.DeviceIconUri on the dispatcher.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource OtherDeviceImage
        {
            get { return this.otherDeviceImage; }
            set
            {
                this.otherDeviceImage = value;
                NotifyRemoteRequestPropertyChanged("OtherDeviceImage");
            }
        }

        string otherDeviceName = "";
        public string OtherDeviceName
        {
            get { return otherDeviceName; }
            set
            {
                otherDeviceName = value;
                NotifyRemoteRequestPropertyChanged("OtherDeviceName");
            }
        }
        
        bool isLoading = false;
        /// <summary>
        /// Set true when the player reports BUFFERING, FAST_FORWARDING or SEEKING. It is cleared at
        /// once or after the delay in EnableCtrlButtonProc. The equality test means repeated
        /// loading states raise only one OnMediaLoading call.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading != value)
                {
                    isLoading = value;
                    NotifyOnLoading("IsLoading");
                }
            }
        }

        /// <summary>
        /// Changed only through SetPageMode. The getter has no matching setter.
        /// </summary>
        UI.ViewUtil.PAGETYPE pageMode;
        public UI.ViewUtil.PAGETYPE PageMode
        {
            get { return this.pageMode; }
        }

        public void SetPageMode(UI.ViewUtil.PAGETYPE pageMode, MediaType mediaType)
        {
            this.pageMode = pageMode;
            NotifyOnPlayerModeChanged(this.pageMode, mediaType);

        }

        /// <summary>
        /// Created once in a constructor and never replaced. The playback properties below have no
        /// backing fields and read it live. They only refresh in the UI when a player event handler
        /// raises their names.
        /// </summary>
        IAVPlayer MediaPlayer;
        /// <summary>
        /// Casts to the concrete MediaPlayer to reach the module the factory built for the current
        /// media. The type checks against DLNAPlayer and PhotoSlidePlayer, and the Duration used
        /// for position throttling, read it.
        /// </summary>
        public AVPlayerBase CurrentMediaPlayer { get { return ((MediaPlayer)MediaPlayer).GetPlayerModule; } }

        /// <summary>
        /// Rate-based position. Assigning it seeks with SeekByRate, the same call Seek uses.
        /// </summary>
        public double MediaPosition
        {
            get
            {
                return MediaPlayer.GetPosition();
            }
            set
            {
                MediaPlayer.SeekByRate(value);
            }
        }

        /// <summary>
        /// Time-based counterpart of MediaPosition. Its setter seeks with SeekByTime.
        /// </summary>
        public long MediaPositionByTime
        {
            get
            {
                return MediaPlayer.GetCurrentPlayingTime();
            }
            set
            {
                MediaPlayer.SeekByTime((long)value);
            }
        }

        public bool IsLocalPlayer
        {
            get
            {
                return MediaPlayer.Type == PlayerType.LOCAL;
            }
        }

        bool playListFinished;
        public bool PlayListFinished
        {
            get { return playListFinished; }
            set
            {
                playListFinished = value;
                OnPropertyChanged("PlayListFinished");
            }
        }

        public PlayerState PlayState
        {
            get
            {
                return MediaPlayer.State;
            }
        }

        /// <summary>
        /// The setter unmutes first, so a newly chosen volume is audible. The IsMute setter also
        /// raises its own change notification.
        /// </summary>
        public double VolumeValue
        {
            get
            {
                return MediaPlayer.Volume;
            }
            set
            {
                if (IsMute)
                {
                    IsMute = false;
                }
                this.MediaPlayer.Volume = value;
            }
        }

        /// <summary>
        /// Holds the DurationString of the current or selected media, or "00:00" when neither is
        /// set. It is re-announced when the player reaches PLAYING.
        /// </summary>
        string stringDuration = "00:00";
        public string StringDuration
        {
            get
            {
                return stringDuration;
            }
            set
            {
                stringDuration = value;
                OnPropertyChanged("StringDuration");
            }
        }

        /// <summary>
        /// Computed by the player on every read. MediaPlayer_OnPositionChanged throttles how often
        /// the UI is told to re-read it.
        /// </summary>
        public string StringPosition
        {
            get
            {
                return MediaPlayer.GetPositionToString();
            }
        }

        public double BufferingPosition
        {
            get
            {
                return MediaPlayer.GetBufferring();
            }
        }

        public bool IsMute
        {
            get
            {
                return MediaPlayer.IsMute;
            }
            set
            {
                MediaPlayer.Mute(value);
                OnPropertyChanged("IsMute");
            }
        }

        public long CurrentPlayTime
        {
            get { return MediaPlayer.GetCurrentPlayingTime(); }
        }

        public long Duration
        {
            get { return MediaPlayer.Duration; }
        }

        public ErrorCode Error { get { return MediaPlayer.Error; } }
        #endregion Property

        #region Local Control Valiable

        /// <summary>
        /// Slide-show state shared with Inject, PlayerFactory, OnPlayOvered, OnPlayStarted and
        /// OnEjected. While a slide show runs, the end of an item does not start PlayNextProc.
        /// </summary>
        public AllShareCore.Module.PhotoSlideManager PhotoSlideMgr = new PhotoSlideManager();

        #endregion Local Control Valiable

        /// <summary>
        /// Auto-reset signal for the end of an eject. Inject resets it, MediaPlayer_OnEjected sets
        /// it, and WaitEjectedState consumes it with a timeout.
        /// </summary>
        System.Threading.AutoResetEvent EjectedEvent = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Guards the replacement of IsLoadingSetThread, so concurrent state changes cannot both
        /// start a reset thread.
        /// </summary>
        object xlock = new object();


        /// <summary>
        /// Builds the player with PlayerFactory, which plays through the renderer of the
        /// PlayerElementModel found by DeviceUDN. The handlers subscribed here are the same set as
        /// in the other constructor, and Dispose removes them.
        /// </summary>
        public PlayerControllerModel()
        {
            MediaPlayer = new MediaPlayer(new PlayerCreator(this.PlayerFactory));


            MediaPlayer.OnBufferringChanged += new BufferringChanged(MediaPlayer_OnBufferringChanged);
            MediaPlayer.OnEjected += new Ejected(MediaPlayer_OnEjected);
            MediaPlayer.OnMediaChanged += new MediaChanged(MediaPlayer_OnMediaChanged);
            MediaPlayer.OnInjected += new Injected(MediaPlayer_OnInjected);
            MediaPlayer.OnPaused += new Paused(MediaPlayer_OnPaused);
            MediaPlayer.OnPlayStarted += new PlayStarted(MediaPlayer_OnPlayStarted);
            MediaPlayer.OnPositionChanged += new PositionChanged(MediaPlayer_OnPositionChanged);
            MediaPlayer.OnStateChanged += new StateChanged(MediaPlayer_OnStateChanged);
            MediaPlayer.OnStoped += new Stoped(MediaPlayer_OnStoped);
            MediaPlayer.OnVolumeChanged += new VolumeChanged(MediaPlayer_OnVolumeChanged);
            MediaPlayer.OnPlayOvered += new EventHandler<PlayOveredEventArgs>(MediaPlayer_OnPlayOvered);
            MediaPlayer.OnDisplayCaptionText += new CaptionTextChanged(MediaPlayer_OnDisplayCaptionText);
            MediaPlayer.OnErrorOccured += new ErrorOccured(MediaPlayer_OnErrorOccured);

        }

        /// <summary>
        /// The argument's value is never read. Choosing this overload alone selects
        /// LocalPlayerFactory, which plays on this machine. The subscriptions are identical to the
        /// other constructor.
        /// </summary>
        public PlayerControllerModel(bool IsLocalPlayer)
        {
            MediaPlayer = new MediaPlayer(new PlayerCreator(this.LocalPlayerFactory));


            MediaPlayer.OnBufferringChanged += new BufferringChanged(MediaPlayer_OnBufferringChanged);
            MediaPlayer.OnEjected += new Ejected(MediaPlayer_OnEjected);
            MediaPlayer.OnMediaChanged += new MediaChanged(MediaPlayer_OnMediaChanged);
            MediaPlayer.OnInjected += new Injected(MediaPlayer_OnInjected);
            MediaPlayer.OnPaused += new Paused(MediaPlayer_OnPaused);
            MediaPlayer.OnPlayStarted += new PlayStarted(MediaPlayer_OnPlayStarted);
            MediaPlayer.OnPositionChanged += new PositionChanged(MediaPlayer_OnPositionChanged);
            MediaPlayer.OnStateChanged += new StateChanged(MediaPlayer_OnStateChanged);
            MediaPlayer.OnStoped += new Stoped(MediaPlayer_OnStoped);
            MediaPlayer.OnVolumeChanged += new VolumeChanged(MediaPlayer_OnVolumeChanged);
            MediaPlayer.OnPlayOvered += new EventHandler<PlayOveredEventArgs>(MediaPlayer_OnPlayOvered);
            MediaPlayer.OnDisplayCaptionText += new CaptionTextChanged(MediaPlayer_OnDisplayCaptionText);
            MediaPlayer.OnErrorOccured += new ErrorOccured(MediaPlayer_OnErrorOccured);
        }

        /// <summary>
        /// Removing a newly created delegate detaches the original handler, because delegate
        /// equality compares target and method. The player is disposed only after all handlers are
        /// gone, and then both media references are dropped.
        /// </summary>
        public void Dispose()
        {
            /* 이벤트 핸들러를 지워줌 */
            MediaPlayer.OnBufferringChanged -= new BufferringChanged(MediaPlayer_OnBufferringChanged);
            MediaPlayer.OnEjected -= new Ejected(MediaPlayer_OnEjected);
            MediaPlayer.OnMediaChanged -= new MediaChanged(MediaPlayer_OnMediaChanged);
            MediaPlayer.OnInjected -= new Injected(MediaPlayer_OnInjected);
            MediaPlayer.OnPaused -= new Paused(MediaPlayer_OnPaused);
            MediaPlayer.OnPlayStarted -= new PlayStarted(MediaPlayer_OnPlayStarted);
            MediaPlayer.OnPositionChanged -= new PositionChanged(MediaPlayer_OnPositionChanged);
            MediaPlayer.OnStateChanged -= new StateChanged(MediaPlayer_OnStateChanged);
            MediaPlayer.OnStoped -= new Stoped(MediaPlayer_OnStoped);
            MediaPlayer.OnVolumeChanged -= new VolumeChanged(MediaPlayer_OnVolumeChanged);
            MediaPlayer.OnPlayOvered -= new EventHandler<PlayOveredEventArgs>(MediaPlayer_OnPlayOvered);
            MediaPlayer.OnErrorOccured -= new ErrorOccured(MediaPlayer_OnErrorOccured);
            MediaPlayer.OnDisplayCaptionText -= new CaptionTextChanged(MediaPlayer_OnDisplayCaptionText);
            MediaPlayer.Dispose();

            currentMedia = null;
            selectedMedia = null;
        }

        /// <summary>
        /// Cleared at the start of every Inject. It is set by the error handler for errors that end
        /// playback, and while it is set, MediaPlayer_OnPlayOvered does not advance to the next
        /// item.
        /// </summary>
        bool errorOccurred = false;

        /// <summary>
        /// Changes error marking, how the end of an item is handled, whether bookmark seeking is
        /// delayed, and whether server info is shown in NotifyCurrentMediaChanged.
        /// </summary>
        public bool IsMiniPlayer;

        #region Control Service

        /// <summary>
        /// Prepares an item and hands its SMPMedia to the player, which builds a concrete player
        /// through the factory. The return value is the player's Inject result. The exceptions are
        /// false for an empty ContentUri, and true when a local file is missing, in which case a
        /// popup is shown instead of playing.
        /// </summary>
        public bool Inject(MediaElementModel item)
        {
            errorOccurred = false;
            // Images, videos, and anything in DMR mode switch the UI to the player page, but only
            // when the selected player is the local one.
            if (item.MediaElementType == MediaType.IMAGE || item.MediaElementType == MediaType.VIDEO
                || IsDMRMode)
            {
                if (PlayerMainModel.Instance.SelectedPlayer.IsLocalPlayer)
                {
                    SetPageMode(UI.ViewUtil.PAGETYPE.PLAYER, item.MediaElementType);
                }
            }

            // The outgoing item is marked STOPPED before it is replaced. A running slide show is
            // stopped unless the new item belongs to a photo list.
            if (this.currentMedia != null)
            {
                this.currentMedia.PlayState = PlayerState.STOPPED;

                /* Slide Show */
                if (PhotoSlideMgr.OnSlideShow && !item.IsPhotoList)
                {
                    PhotoSlideMgr.StopPhotoSlide(this.DeviceUDN);
                }
            }

            // This check runs before currentMedia is replaced. On failure the previous item stays
            // current, already marked STOPPED.
            if (string.IsNullOrEmpty(item.ContentUri))
            {
                AllShare.Media.Win32.LogException("[PLAYER] Item ContentURL is NULL!");
                return false;
            }

            item.GetResourceList();
            currentMedia = item;

            // DMR audio with a ThumbnailUri tries the cached thumbnail first. If that yields
            // nothing, the image is loaded from the URI on the dispatcher, and load errors are
            // only logged. DMR audio without a URI clears the image. Every other case uses the
            // item's Thumbnail.
            if (currentMedia.MediaElementType == MediaType.AUDIO)
            {
                if (IsDMRMode)
                {
                    if (!string.IsNullOrEmpty(((MediaElementModel)currentMedia).ThumbnailUri))
                    {
                        currentMedia.LoadThumbnail(false);
                        if (currentMedia.Thumbnail == null)
                        {
                            // The lambda reads this.currentMedia when it runs, not when it is
                            // queued. If another Inject replaces the item first, the image is
                            // built from the newer item's URI.
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                                    () =>
                                    {
                                        try
                                        {
                                            CurrentItemImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(this.currentMedia.ThumbnailUri));
                                        }
                                        catch (Exception err)
                                        {
                                            AllShareLogger.OutputDebugString(string.Format("{0} thumbnail loding error from Net.: {1}", this.currentMedia.Title, err.ToString()));
                                        }
                                    }));
                        }
                        else
                        {
                            this.CurrentItemImage = currentMedia.Thumbnail;
                        }
                    }
                    else
                    {
                        CurrentItemImage = null;
                    }
                }
                else
                {
                    this.CurrentItemImage = currentMedia.Thumbnail;
                }
            }
            else
            {
                this.CurrentItemImage = currentMedia.Thumbnail;
            }

            // Clears any signal left by an earlier eject, so WaitEjectedState cannot return early
            // for this item.
            EjectedEvent.Reset();

            // LocalPlayerFactory picks file players when FilePath is set and stream players when
            // it is empty. A local path is resolved when the item comes from this machine's own
            // server (IsMyDMS), or in DMR mode when ContentUri contains this machine's IP address.
            // In all other cases FilePath is set to null.
            if (!IsDMRMode)
            {
                DMSElementModel dms = ContentsMainModel.Instance.GetDMSElementByUDN(this.currentMedia.DeviceUDN);
                if (dms != null && dms.IsMyDMS)
                {
                    item.SMPMedia.FilePath = MyDMSServiceHelper.Instance.GetLocalFilePath(currentMedia.ContentUri);
                }
                else
                {
                    item.SMPMedia.FilePath = null;
                }
            }
            else
            {
                string IpAddr = NetworkManager.getLocalIPAddress();
                if (!string.IsNullOrEmpty(IpAddr) && this.currentMedia.ContentUri.Contains(IpAddr))
                {
                    item.SMPMedia.FilePath = MyDMSServiceHelper.Instance.GetLocalFilePath(currentMedia.ContentUri);
                }
                else
                {
                    item.SMPMedia.FilePath = null;
                }
            }

            // For a full player playing from this machine's own server UDN, the original media URL
            // must map to a file on disk. An empty path shows the remove-file popup and returns
            // true without injecting.
            if (!this.IsMiniPlayer && item != null && item.DeviceUDN.Equals(MyDMSServiceHelper.Instance.GetUDN()) && item.SMPMedia != null && item.SMPMedia.OriginalMedia != null)
            {
                string physicalpath = MyDMSServiceHelper.Instance.GetLocalFilePath(item.SMPMedia.OriginalMedia.URL);

                AllShareLogger.OutputDebugString("-----------------------------------------------------------");
                AllShareLogger.OutputDebugString("Try To Play LocalMedia [" + item.Title + "]");
                AllShareLogger.OutputDebugString("ObjectID: " + item.ObjectID);
                AllShareLogger.OutputDebugString("URL: " + item.SMPMedia.OriginalMedia.URL);
                AllShareLogger.OutputDebugString("PhysicalPath: " + physicalpath);

                if (string.IsNullOrEmpty(physicalpath))
                {
                    NotifyOnFileNotFound();
                    return true;
                }
            }

            // Fills the server's friendly name and icons when only the UDN is known.
            // NotifyCurrentMediaChanged later shows ServerFriendlyName in DMR mode.
            if (string.IsNullOrEmpty(item.SMPMedia.ServerFriendlyName) && !string.IsNullOrEmpty(item.SMPMedia.DeviceUDN))
            {
                DMSElementModel dms = ContentsMainModel.Instance.GetDMSElementByUDN(item.SMPMedia.DeviceUDN);
                if (dms != null)
                {
                    item.SMPMedia.ServerFriendlyName = dms.GetServer().FriendlyName;

                    if (dms.GetServer().IconList != null)
                    {
                        item.SMPMedia.DeviceIConList = dms.GetServer().IconList.ToList<Icon>();
                    }
                }
            }

            return MediaPlayer.Inject(item.SMPMedia);
        }

        /// <summary>
        /// Resumes or restarts depending on the player state. If the player is BUFFERING, PAUSED or
        /// SEEKING and the item's SMPMedia is the one already loaded, it resumes with
        /// MediaPlayer.Play. Any other item, or any other state such as PLAYING or STOPPED, goes
        /// through Inject and starts from the beginning. For example, if item A is paused, Play(A)
        /// resumes and Play(B) injects B.
        /// </summary>
        public bool Play(MediaElementModel item)
        {
            PlayerElementModel player = null;

            player = PlayerMainModel.Instance.SelectedPlayer;

            // The page switch is queued on the dispatcher, so it may happen after this method has
            // already returned.
            if (IsDMRMode && PageMode != UI.ViewUtil.PAGETYPE.PLAYER)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                        () =>
                        {
                            SetPageMode(UI.ViewUtil.PAGETYPE.PLAYER, item.MediaElementType);
                        }));
            }

            // Fires before the null-player check, so listeners hear it even when nothing is
            // played.
            this.LocalPlayerValues.NotifyLocalPlayerPropertyChanged("PlayTime");

            if (player == null)
            {
                return false;
            }

            if (player.IsLocalPlayer)
            {
                // Pauses a playing mini player before the local player starts audio or video.
                if (item.MediaElementType == MediaType.AUDIO || item.MediaElementType == MediaType.VIDEO)
                {
                    if (PlayerMainModel.Instance.MiniPlayerControllerM != null && PlayerMainModel.Instance.MiniPlayerControllerM.PlayState == PlayerState.PLAYING)
                    {
                        PlayerMainModel.Instance.MiniPlayerControllerM.Pause();
                    }
                }
            }

            if (MediaPlayer.State == PlayerState.BUFFERING || MediaPlayer.State == PlayerState.PAUSED || MediaPlayer.State == PlayerState.SEEKING)
            {
                if (this.CurrentMedia.SMPMedia == item.SMPMedia)
                {
                    return MediaPlayer.Play();
                }
                else
                {
                    return this.Inject(item);
                }
            }

            return this.Inject(item);
        }

        /// <summary>
        /// The path PlayNextProc uses to play the next item. It refuses DMR mode and pauses a
        /// playing mini player for audio and video. It returns Inject's result.
        /// </summary>
        public bool PlayIt(MediaElementModel item)
        {
            if (IsDMRMode)
            {
                return false;
            }

            if (item.MediaElementType == MediaType.AUDIO || item.MediaElementType == MediaType.VIDEO)
            {
                if (PlayerMainModel.Instance.MiniPlayerControllerM != null && PlayerMainModel.Instance.MiniPlayerControllerM.PlayState == PlayerState.PLAYING)
                {
                    PlayerMainModel.Instance.MiniPlayerControllerM.Pause();
                }
            }

            if (item != null)
            {
                if (Inject(item))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs on the background thread started by MediaPlayer_OnPlayOvered. It asks the player
        /// element for the next item, then blocks for up to 5 seconds until the eject completes.
        /// Finally it marshals PlayIt onto the UI thread. When there is no next item, nothing
        /// happens.
        /// </summary>
        private void PlayNextProc()
        {
            PlayerElementModel player = null;

            player = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(DeviceUDN);
            if (player == null) return;

            MediaElementModel item = player.GetNextItemByPlayOver();
            if (item != null)
            {
                WaitEjectedState();

                System.Windows.Application.Current.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                {
                    PlayIt(item);
                }));
            }
        }

        /// <summary>
        /// Blocks the calling thread for up to 5000 ms unless the player is already EJECTED. The
        /// timeout result is ignored, so the caller continues after 5 seconds even if no eject was
        /// signalled.
        /// </summary>
        public void WaitEjectedState()
        {
            if (MediaPlayer.State != PlayerState.EJECTED)
            {
                EjectedEvent.WaitOne(5000);
            }
        }

        public bool Pause()
        {
            return MediaPlayer.Pause();
        }

        /// <summary>
        /// Stop with save bookmark
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            return this.Stop(true);
        }

        /// <summary>
        /// Stop without save bookmark
        /// </summary>
        /// <returns></returns>
        public bool StopWithoutSavingBookMark()
        {
            return this.Stop(false);
        }

        /// <summary>
        /// Leaving DMR mode goes through the property, so stopFromRemoteRequest becomes true and
        /// IsOtherDeviceRequest turns false. The bookmark is saved before Eject, because saving
        /// needs the current playing time and a PLAYING or PAUSED state.
        /// </summary>
        private bool Stop(bool saveBookMark)
        {
            if (this.isDMRMode)
            {
                this.IsDMRMode = false;
            }


            if (saveBookMark)
            {
                this.SetBookmarkToCurrentDevice();
            }

            return MediaPlayer.Eject();
        }

        /// <summary>
        /// Saves the resume point for video only. It skips the save when the position equals the
        /// stored bookmark, when the position is 0, or when the media is neither PLAYING nor
        /// PAUSED. The value always goes to the local DB, and is also sent with X_SetBookmarkAsync
        /// when the server is a Quavilor DMS. For example, a paused video at 125000 with bookmark 0
        /// stores 125000, sent as uint.
        /// </summary>
        internal void SetBookmarkToCurrentDevice()
        {
            if (this.CurrentMedia != null)
            {
                // Video 아니면 return
                if (CurrentMedia.MediaElementType != MediaType.VIDEO)
                {
                    return;
                }

                long pos = MediaPlayer.GetCurrentPlayingTime();

                if (currentMedia.BookMark == pos)
                {
                    return;
                }

                if (this.currentMedia != null && pos > 0)
                {
                    if (this.currentMedia.PlayState == PlayerState.PLAYING || this.currentMedia.PlayState == PlayerState.PAUSED)
                    {
                        DMSElementModel dms = ContentsMainModel.Instance.GetDMSElementByUDN(this.currentMedia.DeviceUDN);
                        if (dms != null && dms.IsQuavilorDMS)
                        {
                            DMS server = dms.GetServer();
                            DLNA.Controller.Server.ExtensionActions.X_SetBookmarkAsync(server, 0, 0, this.currentMedia.ObjectID, (uint)pos);
                        }

                        this.currentMedia.SetBookMarkToDB(pos);
                    }
                }
            }
        }

        /// <summary>
        /// Clears a used bookmark both on a Quavilor DMS and in the DB. It returns early when the
        /// bookmark is already 0, and expects currentMedia to be set.
        /// </summary>
        private void ResetBookmarkToCurrentDevice()
        {
            if (this.currentMedia.BookMark == 0)
            {
                return;
            }

            DMSElementModel dms = ContentsMainModel.Instance.GetDMSElementByUDN(this.currentMedia.DeviceUDN);
            if (dms != null && dms.IsQuavilorDMS)
            {
                DMS server = dms.GetServer();
                DLNA.Controller.Server.ExtensionActions.X_SetBookmarkAsync(server, 0, 0, this.currentMedia.ObjectID, 0);
            }

            this.currentMedia.SetBookMarkToDB(0);
        }

        /// <summary>
        /// Goes through VolumeValue, so a muted player is unmuted first.
        /// </summary>
        public bool SetVolume(double volume)
        {
            VolumeValue = volume;
            return true;
        }

        /// <summary>
        /// Toggles the mute state. The IsMute setter raises the change notification.
        /// </summary>
        public bool Mute()
        {
            IsMute = !IsMute;
            return true;
        }

        public bool Seek(double pos)
        {
            return MediaPlayer.SeekByRate(pos);
        }

        public bool SeekByTime(int pos)
        {
            return MediaPlayer.SeekByTime(pos);
        }

        #endregion Control Service

        #region Player Factory

        /// <summary>
        /// Called by the player with the media about to play. It returns null when no
        /// PlayerElementModel matches DeviceUDN, and otherwise stamps the renderer's user agent
        /// first. The checks run in order. A running slide show whose current item is a photo list
        /// gets a PhotoSlidePlayer. An image gets a DLNAImagePlayer with the interval from
        /// GetImagePlayerInterval. Anything else gets a DLNAPlayer. Each player is set to AutoPlay.
        /// </summary>
        public AVPlayerBase PlayerFactory(DLNA.Media.DlnaMedia media)
        {
            #region Init
            PlayerElementModel player = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(DeviceUDN);
            if (player == null)
            {
                return null;
            }

            player.renderer.UserAgent = PlayerMainModel.Instance.GetUserAgent();
            #endregion Init

            #region PhotoList
            if (PhotoSlideMgr.OnSlideShow)
            {
                if (this.CurrentMedia != null)
                {
                    if (this.CurrentMedia.IsPhotoList)
                    {
                        PhotoSlidePlayer ppl = new PhotoSlidePlayer(player.renderer);
                        ppl.AutoPlay = true;
                        return ppl;
                    }
                }
            }
            #endregion PhotoList

            #region Image
            if (media != null && media.Type == ObjectType.Image)
            {
                DLNAImagePlayer player2 = new DLNAImagePlayer(player.renderer, GetImagePlayerInterval());
                player2.AutoPlay = true;
                return player2;
            }
            #endregion Image

            #region Video or Audio
            DLNAPlayer p = new DLNAPlayer(player.renderer);
            p.AutoPlay = true;
            return p;
            #endregion Video or Audio
        }

        /// <summary>
        /// Returns the configured image interval, or 0 for the last playlist item when RepeatMode
        /// is RepeatNone. For example, with 5 items, index 2 gives the interval, while index 4
        /// fails 4 &lt; 4 and gives 0. A media not found gives index -1, which still returns the
        /// interval unless the list is empty. The index comes from the element's
        /// PlayControlValues.CurrentMedia, not from this model's currentMedia.
        /// </summary>
        private double GetImagePlayerInterval()
        {
            PlayerElementModel player = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(DeviceUDN);

            if (player == null)
            {
                return PlayerMainModel.Instance.SettingInfo.General.ImagePlayInterval;
            }

            int index = player.PlayList.IndexOf(player.PlayControlValues.CurrentMedia) ;

            if (index < player.PlayList.Count - 1 || RepeatMode != ERepeatMode.RepeatNone)
            {
                return PlayerMainModel.Instance.SettingInfo.General.ImagePlayInterval;
            }

            return 0;
        }

        #region For DMR

        /// <summary>
        /// Switching from on to off sets stopFromRemoteRequest through the field, which sends no
        /// notification for that write. When the value is unchanged, the setter stops there.
        /// Turning the mode on records ContentsMainModel's IsContentsMode so it can be read back
        /// through PrevIsContentsMode. Every real change is mirrored to IsOtherDeviceRequest and
        /// re-announces ExistPlayListItems.
        /// </summary>
        public bool IsDMRMode
        {
            get { return this.isDMRMode; }
            set
            {
                if (IsDMRMode == true && value == false)
                {
                    this.stopFromRemoteRequest = true;
                }

                if (this.isDMRMode == value)
                {
                    return;
                }

                this.isDMRMode = value;

                if (this.isDMRMode)
                {
                    this.prevIsContentsMode = ContentsMainModel.Instance.IsContentsMode;
                }

                IsOtherDeviceRequest = this.isDMRMode;
                OnPropertyChanged("ExistPlayListItems");
            }
        }

        bool isDMRMode = false;

        bool prevIsContentsMode = false;
        public bool PrevIsContentsMode
        {
            get { return this.prevIsContentsMode; }
        }

        /// <summary>
        /// While true, a full player does not advance after an item ends. The setter notifies
        /// ExistPlayListItems only on an actual change.
        /// </summary>
        public bool StopFromRemoteRequest
        {
            get { return this.stopFromRemoteRequest; }
            set
            {
                if (this.stopFromRemoteRequest == value)
                {
                    return;
                }

                this.stopFromRemoteRequest = value;
                OnPropertyChanged("ExistPlayListItems");
            }
        }

        bool stopFromRemoteRequest = false;

        #endregion For DMR

        /// <summary>
        /// 로컬에서 사용되는 플레이어 Factory
        /// </summary>
        /// <param name="media"></param>
        public AVPlayerBase LocalPlayerFactory(DLNA.Media.DlnaMedia media)
        {
            // Picks a local player by media type. Audio and images use file players when FilePath
            // is set and stream players, which buffer into PlayerTempPath, when it is empty. In
            // DMR mode each is replaced by its Dmr variant. Video uses DmrVideoPlayer in DMR mode
            // and otherwise a VideoPlayer bound to m_VideoView. Video players from VideoPlayer are
            // returned without setting AutoPlay here.
            if (media.Type == ObjectType.Audio)
            {
                if (!string.IsNullOrEmpty(media.FilePath))
                {
                    if (IsDMRMode)
                    {
                        DmrAudioPlayer p = new DmrAudioPlayer();
                        p.AutoPlay = true;
                        return p;
                    }
                    else
                    {
                        AudioPlayer p = new AudioPlayer();
                        p.AutoPlay = true;
                        return p;
                    }
                }
                else
                {
                    if (IsDMRMode)
                    {
                        DmrAudioStreamPlayer p = new DmrAudioStreamPlayer(AllShareConfigurationData.PlayerTempPath);
                        p.AutoPlay = true;
                        return p;
                    }
                    else
                    {
                        AudioStreamPlayer p = new AudioStreamPlayer(AllShareConfigurationData.PlayerTempPath);
                        p.AutoPlay = true;
                        return p;
                    }
                }
            }
            else if (media.Type == ObjectType.Image)
            {
                if (!string.IsNullOrEmpty(media.FilePath))
                {
                    if (IsDMRMode)
                    {
                        DmrImagePlayer p = new DmrImagePlayer(this.GetImagePlayerInterval());
                        p.AutoPlay = true;
                        return p;
                    }
                    else
                    {
                        ImagePlayer p = new ImagePlayer(this.GetImagePlayerInterval());
                        p.AutoPlay = true;
                        return p;
                    }
                }
                else
                {
                    if (IsDMRMode)
                    {
                        DmrImageStreamPlayer p = new DmrImageStreamPlayer(AllShareConfigurationData.PlayerTempPath, this.GetImagePlayerInterval());
                        p.AutoPlay = true;
                        return p;
                    }
                    else
                    {
                        ImageStreamPlayer p = new ImageStreamPlayer(AllShareConfigurationData.PlayerTempPath, this.GetImagePlayerInterval());
                        p.AutoPlay = true;
                        return p;
                    }
                }
            }
            else if (media.Type == ObjectType.Video)
            {
                if (IsDMRMode)
                {
                    DmrVideoPlayer p = new DmrVideoPlayer(m_VideoView);
                    p.AutoPlay = true;
                    return p;
                }
                else
                {
                    // In mini-player registry mode outside contents mode, GetInstance is used
                    // instead of CreateInstance. Every other non-DMR case creates a new instance.
                    if (RegistryManager.IsMiniPlayerMode)
                    {
                        if (ContentsMainModel.Instance.IsContentsMode)
                        {
                            return VideoPlayer.CreateInstance(m_VideoView);
                        }
                        else
                        {
                            return VideoPlayer.GetInstance(m_VideoView);
                        }
                    }
                    else
                    {
                        return VideoPlayer.CreateInstance(m_VideoView);
                    }
                }
            }
            else // Play "Unknown Type"
            {
                // Uses the configured interval directly, so the last-item rule in
                // GetImagePlayerInterval does not apply to unknown types.
                ImagePlayer p = new ImagePlayer(PlayerMainModel.Instance.SettingInfo.General.ImagePlayInterval);
                p.AutoPlay = true;
                return p;
            }
        }

        #endregion Player Factory

        #region PropertyChanged

        /// <summary>
        /// Carries the Message and IsLoading changes, separately from PropertyChanged.
        /// </summary>
        public event OnPropertyChanged OnMediaLoading;

        private void NotifyOnLoading(string propertyName)
        {
            if (OnMediaLoading != null)
            {
                OnMediaLoading(this, propertyName);
            }
        }

        public event OnPropertyChanged RemoteRequestPropertyChanged;

        private void NotifyRemoteRequestPropertyChanged(string propertyName)
        {
            if (this.RemoteRequestPropertyChanged != null)
            {
                this.RemoteRequestPropertyChanged(this, propertyName);
            }
        }

        public event OnPropertyChanged CurrentImageSourceChanged;

        private void NotifyCurrentImageSourceChanged(string propertyName)
        {
            if (CurrentImageSourceChanged != null)
            {
                CurrentImageSourceChanged(this, propertyName);
            }
        }

        private void NotifyOnPlayerModeChanged(UI.ViewUtil.PAGETYPE pageMode, MediaType mediaType)
        {
            if (this.PlayerModeChanged != null)
            {
                PlayerModeChanged(this, pageMode, mediaType);
            }
        }
        #endregion

        /// <summary>
        /// The extra PlayerPlayState notice on the matching player element is nested inside the
        /// subscriber check. It is sent only when this model's PropertyChanged has at least one
        /// listener.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                if (propertyName.Equals("PlayState"))
                {
                    // mini player의 play 버튼 이미지 연속으로 bind 됨으로 mini player 전용 property name 추가함.
                    PlayerElementModel pem = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(DeviceUDN);

                    if (pem != null)
                    {
                        pem.NotifyPropertyChanged("PlayerPlayState");
                    }
                }
            }
        }

        /// <summary>
        /// A volume change can also change the mute state, so both properties are re-announced.
        /// </summary>
        private void MediaPlayer_OnVolumeChanged(object sender, double volume)
        {
            OnPropertyChanged("VolumeValue");
            OnPropertyChanged("IsMute");
        }

        /// <summary>
        /// Copies the player state into currentMedia and refreshes the position, buffering and, on
        /// PLAYING, duration bindings. BUFFERING, FAST_FORWARDING and SEEKING show the ready text
        /// and set IsLoading. Any other state clears the text. If loading was on, images, audio and
        /// no media end it at once. Other media start a background thread, and any earlier reset
        /// thread is aborted.
        /// </summary>
        private void MediaPlayer_OnStateChanged(object sender, PlayerState state)
        {
            if (currentMedia != null)
                currentMedia.PlayState = state;
            else
                AllShareLogger.OutputDebugString("Current Media is Null when share is '" + state.ToString() + "'");
            OnPropertyChanged("PlayState");

            OnPropertyChanged("MediaPosition");
            OnPropertyChanged("StringPosition");

            if (state == PlayerState.PLAYING)
            {
                OnPropertyChanged("StringDuration");
            }

            OnPropertyChanged("BufferingPosition");

            if (state == PlayerState.BUFFERING || state == PlayerState.FAST_FORWARDING || state == PlayerState.SEEKING)
            {
                Message = Common.Resources.Res.ASH_Player_ReadyForPlaying;
                IsLoading = true;
            }
            else
            {
                Message = string.Empty;

                if (IsLoading)
                {
                    // Image and audio, or no media after a reset, clear the loading state at once;
                    // the other types go through the delayed reset.
                    if (currentMedia == null || currentMedia.MediaElementType == MediaType.IMAGE || currentMedia.MediaElementType == MediaType.AUDIO)
                    { 
                        IsLoading = false;
                        return;
                    }

                    // Under the lock, only the most recent reset thread survives, so an older one
                    // cannot clear IsLoading on its own timer.
                    lock (xlock)
                    {
                        if (IsLoadingSetThread != null)
                        {
                            IsLoadingSetThread.Abort();
                        }

                        IsLoadingSetThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(EnableCtrlButtonProc)) { IsBackground = true };
                        IsLoadingSetThread.Start();
                    }
                }
            }
        }

        System.Threading.Thread IsLoadingSetThread = null;

        /// <summary>
        /// Waits 2000 ms for DLNAPlayer and PhotoSlidePlayer, or 1000 ms for other players. It then
        /// clears IsLoading unless the player has gone back into a loading state. The clear, and
        /// the OnMediaLoading it raises, happen on this background thread.
        /// </summary>
        void EnableCtrlButtonProc(object obj)
        {
            if (CurrentMediaPlayer is DLNAPlayer || CurrentMediaPlayer is PhotoSlidePlayer)
            {
                System.Threading.Thread.Sleep(2000);
            }
            else
            {
                System.Threading.Thread.Sleep(1000);
            }
            
            if (PlayState == PlayerState.BUFFERING || PlayState == PlayerState.FAST_FORWARDING || PlayState == PlayerState.SEEKING)
            {
                return;
            }

            IsLoading = false;
        }

        /// <summary>
        /// These two fields throttle StringPosition. It is re-announced only when the position has
        /// moved by at least deltaPosition, which is 1 / Duration, from the last announced value.
        /// For example, with Duration 200 the step is 0.005. From prev 0.100, a position of 0.103
        /// is ignored, while 0.105 announces and becomes the new prev. With Duration 0, the double
        /// division gives infinity, and no refresh passes until OnPlayStarted resets the step for a
        /// video.
        /// </summary>
        double prevPosition = 0;
        double deltaPosition = 0;
        private void MediaPlayer_OnPositionChanged(object sender, double position)
        {
            if (deltaPosition == 0)
            {
                deltaPosition = (double) 1 / CurrentMediaPlayer.Duration;
            }

            OnPropertyChanged("MediaPosition");

            if (position >= prevPosition + deltaPosition || position <= prevPosition - deltaPosition)
            {
                prevPosition = position;
                OnPropertyChanged("StringPosition");
            }
        }

        /// <summary>
        /// Null media is ignored. Otherwise listeners and the duration display are refreshed.
        /// </summary>
        private void MediaPlayer_OnMediaChanged(object sender, DlnaMedia uri)
        {
            if (uri != null)
            {
                NotifyCurrentMediaChanged();
            }
        }

        private void MediaPlayer_OnBufferringChanged(object sender, double bufferring)
        {
            OnPropertyChanged("BufferingPosition");
        }

        /// <summary>
        /// A SEEK_FAILED error shows a popup and re-announces MediaPosition so the slider returns
        /// to the real position. In contents mode, a missing file only marks the item as not
        /// shared. Otherwise, missing-file, server, timeout, type and audio-loading errors mark it
        /// unplayable, though a mini player marks only missing files. The switch then decides
        /// between eject, popup and the errorOccurred flag. For example, PLAY_TIMEOUT in a full
        /// player is marked unplayable, then ejected with a popup, and is not advanced past.
        /// </summary>
        private void MediaPlayer_OnErrorOccured(object sender, ErrorCode code)
        {
            if (code == ErrorCode.SEEK_FAILED)
            {
                PlayerErrors.DisplayErrorPopup(code, CurrentMedia.Title);

                OnPropertyChanged("MediaPosition");
            }

            if (ContentsMainModel.Instance.IsContentsMode
                && (code == ErrorCode.NOT_FOUND || code == ErrorCode.FILE_NOT_EXIST))
            {
                if (CurrentMedia != null)
                {
                    CurrentMedia.IsSharedMedia = false;
                }
            }
            else
            {
                // 2010.12.16 : 파일이 EMPTY일때, remove가 되도록 수정
                bool isFileNotFound = false;

                if (code == ErrorCode.NOT_FOUND || code == ErrorCode.FILE_NOT_EXIST)
                {
                    isFileNotFound = true;
                }

                if (isFileNotFound || code == ErrorCode.INTERNAL_SERVER_ERROR
                    || code == ErrorCode.PLAY_TIMEOUT
                    || code == ErrorCode.UNSUPPORTED_TYPE
                    || code == ErrorCode.AUDIO_LOADING_ERROR)
                {
                    if (!this.IsMiniPlayer || isFileNotFound)
                    {
                        if (this.CurrentMedia != null)
                        {
                            CurrentMedia.IsPlayable = false;
                        }
                    }

                }
            }

            Message = string.Empty;

            switch (code)
            {
                case ErrorCode.INTERNAL_SERVER_ERROR:
                case ErrorCode.FILE_NOT_EXIST:
                case ErrorCode.NOT_FOUND:
                case ErrorCode.SERVER_BUSY:
                    {
                        errorOccurred = true;
                        MediaPlayer.Eject();

                        PlayerErrors.DisplayErrorPopup(code, CurrentMedia.Title);
                        break;
                    }
                // Codes not listed here are ignored. The listed ones end playback like the server
                // errors above.
                default:
                    {
                        if (code != ErrorCode.PTHREAD_NULL
                            && code != ErrorCode.UNSUPPORTED_TYPE
                            && code != ErrorCode.UNSUPPORTED_QUALITY
                            && code != ErrorCode.MEDIA_TRANSFER_CANCELED
                            && code != ErrorCode.HOST_INTERNAL_ERROR
                            && code != ErrorCode.NOT_FOUND
                            && code != ErrorCode.INTERNAL_SERVER_ERROR
                            && code != ErrorCode.FILE_NOT_EXIST
                            && code != ErrorCode.PLAY_TIMEOUT
                            && code != ErrorCode.GENERAL_AV_ERROR && code != ErrorCode.AUDIO_LOADING_ERROR)
                        {
                            break;
                        }
                        else
                        {
                            errorOccurred = true;
                            MediaPlayer.Eject();
                            PlayerErrors.DisplayErrorPopup(code, CurrentMedia.Title);
                            break;
                        }
                    }
                // Ejects without setting errorOccurred and without a popup, so the end-of-item
                // logic can still advance.
                case ErrorCode.ITKCONTROLLER_NOT_OPENED:
                    {
                        MediaPlayer.Eject();
                        break;
                    }
                // Shows the popup and blocks advancing, but leaves the player loaded.
                case ErrorCode.ALREADY_DOWNLOADING:
                    {
                        errorOccurred = true;
                        PlayerErrors.DisplayErrorPopup(code, CurrentMedia.Title);

                        break;
                    }

            }

            if (OnErrorOccured != null)
            {
                OnErrorOccured(sender, code);
            }
        }

        /// <summary>
        /// Queues a modal notice on the dispatcher. After the user closes it, every playlist item
        /// of the selected player whose ObjectID and ContentUri match the current media is marked
        /// unplayable. The playlist is locked while scanning. CurrentMedia is read when the lambda
        /// runs, and any exception is only logged.
        /// </summary>
        private void NotifyOnFileNotFound()
        {
            if (this.CurrentMedia == null)
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
            {
                try
                {
                    ModalWindowFrame err = new ModalWindowFrame(UI.ViewUtil.POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice,
                            this.CurrentMedia.Title + "\n" + Common.Resources.Res.ASH_Popup_CannotPlayRemoveFile, UI.ViewUtil.POPUPOPTION.NONE, true, new UI.Dialogs.DefaultPopupContent());
                    err.ShowDialog();

                    if (PlayerMainModel.Instance.SelectedPlayer != null)
                    {
                        lock (PlayerMainModel.Instance.SelectedPlayer.PlayList)
                        {
                            foreach (MediaElementModel playListItemModel in
                                PlayerMainModel.Instance.SelectedPlayer.PlayList)
                            {
                                if (playListItemModel.ObjectID.Equals(this.CurrentMedia.ObjectID) &&
                                    playListItemModel.ContentUri.Equals(this.CurrentMedia.ContentUri))
                                {
                                    playListItemModel.IsPlayable = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    AllShareLogger.OutputDebugString("[DisplayErrorPopup Error] " + err.Message);

                }
            }), null);
        }

        /// <summary>
        /// Decides what happens when an item ends. DMR mode, an error for this item, or a running
        /// slide show stop here. A mini player forwards the event to its listeners. A full player
        /// starts PlayNextProc on a background thread, unless the stop came from a remote request,
        /// so the wait for the eject does not block this thread.
        /// </summary>
        private void MediaPlayer_OnPlayOvered(object sender, PlayOveredEventArgs e)
        {
            bool isPhotoList = PhotoSlideMgr.OnSlideShow;

            if (IsDMRMode)
            {
                return;
            }

            if (errorOccurred)
            {
                return;
            }

            if (isPhotoList)
            {
                return;
            }
            else
            {
                if (IsMiniPlayer)
                {
                    if (OnPlayOvered != null)
                    {
                        OnPlayOvered(sender, e);
                    }
                }
                else
                {
                    if (stopFromRemoteRequest)
                    {
                        return;
                    }

                    System.Threading.Thread thread = new System.Threading.Thread(PlayNextProc);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// Keeps the system awake during playback, and for anything other than audio keeps the
        /// display on too. It updates the play index on the player element. An image is loaded from
        /// the path in uri.Tag on the dispatcher. A video refreshes the media info and resets the
        /// position throttle.
        /// </summary>
        private void MediaPlayer_OnPlayStarted(object sender, DlnaMedia uri)
        {
            if (CurrentMedia.MediaElementType == MediaType.AUDIO)
            {
                PowerSavorManager.Prevent(PreventType.ES_CONTINUOUS | PreventType.ES_SYSTEM_REQUIRED, ActionType.Player);
            }
            else
            {
                PowerSavorManager.Prevent(PreventType.ES_CONTINUOUS | PreventType.ES_SYSTEM_REQUIRED | PreventType.ES_DISPLAY_REQUIRED, ActionType.Player);
            }

            if (PhotoSlideMgr.OnSlideShow)
            {
                Message = Common.Resources.Res.ASH_Player_SlideShowing;
            }

            string deviceID = null;

            var playerElement = PlayerMainModel.Instance.PlayerListM.
                GetPlayerElementByUDN(this.DeviceUDN);
            
            if (playerElement != null)
            {
                deviceID = playerElement.renderer.DeviceID;
                playerElement.SetPlayIndex();
            }

            if (currentMedia.MediaElementType == MediaType.IMAGE)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                {
                    try
                    {
                        if (uri.Tag != null && uri != null)
                        {
                            this.CurrentItemImage = AllShareCore.Util.Media.LoadImage(uri.Tag as string);
                        }
                    }
                    catch (Exception err)
                    {
                        Console.WriteLine("Thumbnail Set Error: " + err.ToString());
                    }
                }));

                
            }
            else if (currentMedia.MediaElementType == MediaType.VIDEO)
            {
                NotifyCurrentMediaChanged();

                prevPosition = 0;
                if (CurrentMediaPlayer.Duration != 0)
                {
                    deltaPosition = (double)1 / CurrentMediaPlayer.Duration;
                }
                else
                {
                    deltaPosition = 0;
                }                
            }

            // For video on a renderer with an empty DeviceID, playback resumes from the stored
            // bookmark. A mini player seeks right away, while a full player seeks on a pool thread
            // with a short delay. When a DeviceID is present, the bookmark is cleared instead.
            if (currentMedia.MediaElementType == MediaType.VIDEO)
            {
                if (string.IsNullOrEmpty(deviceID))
                {
                    if (this.IsMiniPlayer)
                    {
                        this.SeekByBookmark(bool.FalseString);
                    }
                    else
                    {
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.SeekByBookmark), bool.TrueString);
                    }
                }                                    
                else
                {
                    this.ResetBookmarkToCurrentDevice();
                }
            }
        }

        /// <summary>
        /// The argument is bool.TrueString or bool.FalseString, because WaitCallback passes an
        /// object. It acts only when the bookmark is positive and the play-continuously setting is
        /// on. It seeks to one before the bookmark and then clears the bookmark, so it is used
        /// once. For example, bookmark 125000 seeks to 124999 and resets the bookmark to 0.
        /// </summary>
        private void SeekByBookmark(object obj)
        {
            string useDelay = obj as string;

            if (this.currentMedia != null)
            {
                if (this.currentMedia.BookMark > 0 && PlayerMainModel.Instance.SettingInfo.General.IsPlayContinously)
                {
                    if (bool.TrueString.Equals(useDelay))
                    {
                        System.Threading.Thread.Sleep(200);
                    }

                    MediaPlayer.SeekByTime(this.currentMedia.BookMark - 1);
                    this.ResetBookmarkToCurrentDevice();
                }
            }
        }

        private void MediaPlayer_OnPaused(object sender, DlnaMedia uri)
        {
        }

        /// <summary>
        /// Requests only ES_CONTINUOUS, without the SYSTEM_REQUIRED and DISPLAY_REQUIRED flags that
        /// OnPlayStarted passed.
        /// </summary>
        private void MediaPlayer_OnStoped(object sender, DlnaMedia uri)
        {
            PowerSavorManager.Prevent(PreventType.ES_CONTINUOUS, ActionType.Player);
        }

        /// <summary>
        /// Counts a play each time the player loads media for the current item.
        /// </summary>
        private void MediaPlayer_OnInjected(object sender, DlnaMedia uri)
        {
            currentMedia.IncreasePlayCount();
        }

        /// <summary>
        /// For network playback, the resume point is saved at eject time. A running slide show is
        /// stopped. The event is set last, so a waiting PlayNextProc only resumes after this
        /// cleanup.
        /// </summary>
        private void MediaPlayer_OnEjected(object sender, DlnaMedia uri)
        {
            if (CurrentMediaPlayer is DLNAPlayer)
            {
                SetBookmarkToCurrentDevice();
            }

            if (stopFromRemoteRequest)
            {
                StopFromRemoteRequest = true;
            }

            if (PhotoSlideMgr.OnSlideShow)
            {
                PhotoSlideMgr.StopPhotoSlide(this.DeviceUDN);
            }

            // 중지된 후에 Time Set 할 수 있도록
            EjectedEvent.Set();
        }

        private void MediaPlayer_OnDisplayCaptionText(object sender, String caption)
        {
            CaptionString = caption;
        }

        /// <summary>
        /// Outside DMR mode, the selection follows the current media. The duration text falls back
        /// to "00:00" with no media. A mini player that is not in mini-player registry mode shows
        /// the content server's icon and name. DMR mode shows the sender's icon, loaded on the
        /// dispatcher, and SMPMedia's server name. CurrentMediaChanged is raised even when the
        /// current media is null.
        /// </summary>
        public void NotifyCurrentMediaChanged()
        {
            if (!IsDMRMode)
            {
                selectedMedia = currentMedia;
            }

            if (currentMedia != null)
            {
                StringDuration = currentMedia.DurationString;
            }
            else
            {
                StringDuration = "00:00";
            }

            if (!IsDMRMode && !RegistryManager.IsMiniPlayerMode && IsMiniPlayer)
            {
                if (currentMedia != null)
                {
                    DMSElementModel dms = ContentsMainModel.Instance.GetDMSElementByUDN(
                            this.currentMedia.DeviceUDN);
                    if (dms != null)
                    {
                        OtherDeviceImage = dms.DeviceIcon;
                        OtherDeviceName = dms.FriendlyName;
                    }
                }
            }

            if (IsDMRMode && currentMedia != null)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Delegate)new System.Action(
                        () =>
                        {
                            if (!string.IsNullOrEmpty(this.currentMedia.SMPMedia.DeviceIconUri))
                            {
                                OtherDeviceImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(this.currentMedia.SMPMedia.DeviceIconUri));
                            }
                            else
                            {
                                OtherDeviceImage = null;
                            }
                        }));

                OtherDeviceName = currentMedia.SMPMedia.ServerFriendlyName;
            }

            if (CurrentMediaChanged != null)
            {
                CurrentMediaChanged(this, new PlayListItemValueChangedEventArgs(this.currentMedia));
            }
        }

        /// <summary>
        /// Same pattern as NotifyCurrentMediaChanged, but for the UI selection. In DMR mode the
        /// stored selection is kept, yet the event and the duration still use sMedia. The server
        /// info is updated after listeners have been told.
        /// </summary>
        public void NotifySelectedMediaChanged(MediaElementModel sMedia)
        {
            if (!IsDMRMode)
            {
                selectedMedia = sMedia;
            }

            if (sMedia != null)
            {
                StringDuration = sMedia.DurationString;
            }
            else
            {
                StringDuration = "00:00";
            }

            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, new PlayListItemValueChangedEventArgs(sMedia));
            }

            if (sMedia != null)
            {
                DMSElementModel dms = ContentsMainModel.Instance.GetDMSElementByUDN(sMedia.DeviceUDN);
                if (dms != null)
                {
                    OtherDeviceImage = dms.DeviceIcon;
                    OtherDeviceName = dms.FriendlyName;
                }
            }
        }

        /// <summary>
        /// Clearing before notifying makes the duration read "00:00" and sends listeners a null
        /// media.
        /// </summary>
        public void ResetCurrentMedia()
        {
            currentMedia = null;
            NotifyCurrentMediaChanged();
        }

        /// <summary>
        /// Re-announces the stored selection, so the UI can show it again after the current media
        /// changed.
        /// </summary>
        public void DisplayLastSelectedMedia()
        {
            this.NotifySelectedMediaChanged(this.selectedMedia);
        }
    }
}
