/*
 * Wraps a DLNA media element in the AVPlayerBase player contract, turning the element's events
 * into player state, position, buffering progress, error and caption updates. Control calls such
 * as inject, play, seek, stop and eject touch the element directly when the caller is on the
 * element's dispatcher thread or the application's main thread, and otherwise go through
 * Dispatcher.Invoke, which blocks the caller until the UI thread has run the work. A
 * VideoCaptionPlayer tracks the video: it receives the element and the caption file when media
 * opens, and play, pause, stop and seek calls are passed on to it. prevState holds the state from
 * before buffering began, so that a pause survives a buffering spell. DmrVideoPlayer switches on
 * DMR mode, in which seeks show as buffering until the next position report, and it reports every
 * state change to the DMR stack as a transport state.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using Common.Util;

using AllShare;
using AllShare.Media.DirectShow;
using AllShare.Media.DirectShow.Controls;
using AllShare.Media.DirectShow.MediaPlayers;
using AllShare.DLNADmrStack;

using DLNA.Media;
using System.IO;

namespace AllShare.Media.Player
{
	/// <summary>
	/// A video player built on a single DLNAMediaUriElement. It can be shared through GetInstance
	/// or created per use through CreateInstance.
	/// </summary>
	public class VideoPlayer : AVPlayerBase
	{
        /// <summary>
        /// Shared player returned by GetInstance. CreateInstance does not store its players here.
        /// </summary>
        static VideoPlayer instance;

        AllShare.Media.DirectShow.Controls.DLNAMediaUriElement m_VideoView;
        VideoCaptionPlayer m_CaptionPlayer;
        /// <summary>
        /// Set by EjectMedia and cleared when media closes, opens or fails, or when new media is
        /// injected. Its only use is to log a second eject that arrives while one is still running.
        /// </summary>
        bool ejecting = false;
        /// <summary>
        /// State saved on entering BUFFERING, so that leaving BUFFERING can return to PAUSED rather
        /// than always to PLAYING.
        /// </summary>
        PlayerState prevState = PlayerState.EJECTED;

        /// <summary>
        /// Set by the seek methods, but only in DMR mode. The next position report reads it and
        /// resets it.
        /// </summary>
        bool seeking = false;
        public bool IsDMRMode = false;

        public override MediaType SupportMedia { get { return MediaType.VIDEO; } }
        
        public event BufferingStateChanged OnBufferingStateChanged;

        /// <summary>
        /// The element may be null. In that case no handlers are attached, and the methods guarded
        /// by a null check return false or 0. The caption player is created either way, and its
        /// text is forwarded to the base caption event.
        /// </summary>
        protected VideoPlayer(AllShare.Media.DirectShow.Controls.DLNAMediaUriElement element)
        {
            if (m_VideoView != null)
            {
                this.RemoveEventHandler();
            }

            if (element != null)
            {
                m_VideoView = element;
                this.AddEventHandler();
            }

            m_CaptionPlayer = new VideoCaptionPlayer();
            m_CaptionPlayer.OnCaptionTextChanged += m_CaptionPlayer_OnCaptionTextChanged;
        }

        protected VideoPlayer()
        {
        }

        /// <summary>
        /// Only the first call creates the player, with the element passed to it. Later calls
        /// ignore their argument and return the same object.
        /// </summary>
        public static VideoPlayer GetInstance(AllShare.Media.DirectShow.Controls.DLNAMediaUriElement element)
        {
            if (instance == null)
            {
                instance = new VideoPlayer(element);
                instance.AutoPlay = true;
            }

            return instance;
        }

        /// <summary>
        /// Applies the same buffering logic as m_VideoView_OnBufferingStateChanged, but to the
        /// shared static instance instead of this object.
        /// </summary>
        static void instance_OnBufferingStateChanged(bool isBuffering)
        {
            if (instance.State == PlayerState.STOPPED || instance.State == PlayerState.EJECTED)
                return;

            if (isBuffering)
            {
                if(instance != null)
                {
                    if (instance.State != PlayerState.BUFFERING)
                    {
                        instance.prevState = instance.State;
                    }
                    instance.State = PlayerState.BUFFERING;
                }
            }
            else
            {
                if (instance != null)
                {
                    if (instance.prevState == PlayerState.PAUSED)
                    {
                        instance.State = PlayerState.PAUSED;
                    }
                    else if (instance.State != PlayerState.PAUSED)
                    {
                        instance.State = PlayerState.PLAYING;
                    }
                }
            }
        }

        /// <summary>
        /// Each call returns a new, independent player that is not kept in the shared instance,
        /// with AutoPlay enabled as in GetInstance.
        /// </summary>
        public static VideoPlayer CreateInstance(AllShare.Media.DirectShow.Controls.DLNAMediaUriElement element)
        {
            VideoPlayer player = new VideoPlayer(element);
            player.AutoPlay = true;

            return player;
        }

        /// <summary>
        /// Passes each caption line from the caption player to the base player's caption display
        /// event.
        /// </summary>
        private void m_CaptionPlayer_OnCaptionTextChanged(object sender, string caption)
        {
            OnDisplayCaptionTextEventRaise(caption);
        }

        /// <summary>
        /// Subscribes to the element events that drive state, position, progress and buffering.
        /// Call it only once per element, or the handlers will run twice.
        /// </summary>
        void AddEventHandler()
        {
            if (m_VideoView != null)
            {
                m_VideoView.MediaFailed += new EventHandler<MediaFailedEventArgs>(m_VideoView_MediaFailed);
                m_VideoView.MediaEnded += new RoutedEventHandler(m_VideoView_MediaEnded);
                m_VideoView.MediaOpened += new RoutedEventHandler(m_VideoView_MediaOpened);
                m_VideoView.MediaClosed += new RoutedEventHandler(m_VideoView_MediaClosed);
                m_VideoView.OnChangedMediaPosition += new ChangedMediaPosition(m_VideoView_OnChangedMediaPosition);
                m_VideoView.OnProgressChanged += new ProgressChanged(m_VideoView_OnProgressChanged);
                m_VideoView.OnBufferingStateChanged += new BufferingStateChanged(m_VideoView_OnBufferingStateChanged);
                
            }
        }

        /// <summary>
        /// Unsubscribing with newly built delegates works because delegate equality compares the
        /// target and the method, not the delegate instance.
        /// </summary>
        void RemoveEventHandler()
        {
            if (m_VideoView != null)
            {
                m_VideoView.MediaFailed -= new EventHandler<MediaFailedEventArgs>(m_VideoView_MediaFailed);
                m_VideoView.MediaEnded -= new RoutedEventHandler(m_VideoView_MediaEnded);
                m_VideoView.MediaOpened -= new RoutedEventHandler(m_VideoView_MediaOpened);
                m_VideoView.MediaClosed -= new RoutedEventHandler(m_VideoView_MediaClosed);
                m_VideoView.OnChangedMediaPosition -= new ChangedMediaPosition(m_VideoView_OnChangedMediaPosition);
                m_VideoView.OnProgressChanged -= new ProgressChanged(m_VideoView_OnProgressChanged);
                m_VideoView.OnBufferingStateChanged -= new BufferingStateChanged(m_VideoView_OnBufferingStateChanged);
            }
        }

        /// <summary>
        /// Raises this player's own buffering event. The element's buffering signal does not raise
        /// it. Only media open and a play with zero media duration raise it with true, and only a
        /// media failure raises it with false.
        /// </summary>
        void OnBufferingStateChangedEventRaise(bool bBuffering)
        {
            if (this.OnBufferingStateChanged != null)
            {
                this.OnBufferingStateChanged(bBuffering);
            }
        }
        /// <summary>
        /// Ignored while STOPPED or EJECTED. Example: PAUSED, then buffering true, gives prevState
        /// PAUSED and State BUFFERING, and then buffering false restores PAUSED. From PLAYING, the
        /// same sequence ends in PLAYING. A repeated true signal does not overwrite prevState with
        /// BUFFERING.
        /// </summary>
        void m_VideoView_OnBufferingStateChanged(bool isBuffering)
        {
            if (State == PlayerState.STOPPED || State == PlayerState.EJECTED)
                return;

            if (isBuffering)
            {
                if (State != PlayerState.BUFFERING)
                {
                    prevState = State;
                }
                State = PlayerState.BUFFERING;
            }
            else
            {
                if (prevState == PlayerState.PAUSED)
                {
                    State = PlayerState.PAUSED;
                }
                else if (State != PlayerState.PAUSED)
                {
                    State = PlayerState.PLAYING;
                }
            }
        }

        /// <summary>
        /// Stores the element's progress value in the base Buffering property, which
        /// GetCurrentBufferring returns.
        /// </summary>
        void m_VideoView_OnProgressChanged(double value)
        {
            Buffering = value;
        }

        /// <summary>
        /// Turns the raw position into a fraction of the duration. For example, 300,000,000 out of
        /// 1,200,000,000 gives 0.25. In DMR mode, the first report after a seek marks BUFFERING,
        /// and the report after that returns the player to PLAYING.
        /// </summary>
        void m_VideoView_OnChangedMediaPosition(long position)
        {
            double Rate = (double)position / (double)m_VideoView.MediaDuration;

            if (this.IsDMRMode)
            {
                if (seeking)
                {
                    State = PlayerState.BUFFERING;
                    seeking = false;
                }
                else if (State == PlayerState.BUFFERING)
                {
                    State = PlayerState.PLAYING;
                }
            }

            Position = Rate;

            if (m_CaptionPlayer != null)
            {
                // Keeps captions aligned with the raw position on every report.
                m_CaptionPlayer.SetPostion(position);
            }
        }

        /// <summary>
        /// The element has closed, so the player is EJECTED and any eject in progress is complete.
        /// </summary>
        void m_VideoView_MediaClosed(object sender, RoutedEventArgs e)
        {
            State = PlayerState.EJECTED;

            ejecting = false;
        }

        /// <summary>
        /// Raises buffering true before the caption player gets the element, so that listeners see
        /// buffering before INJECTED. Captions are downloaded only when MediaUri is still set.
        /// EjectMedia clears it.
        /// </summary>
        void m_VideoView_MediaOpened(object sender, RoutedEventArgs e)
        {
            OnBufferingStateChangedEventRaise(true);
            m_CaptionPlayer.SetVideoView(m_VideoView); 
            if (MediaUri != null)
            {
                m_CaptionPlayer.DownloadCaptionFile(MediaUri);
            }
            State = PlayerState.INJECTED;

            ejecting = false;
        }

        /// <summary>
        /// Eject runs before the play-over event, so listeners handling that event see the media
        /// already ejected.
        /// </summary>
        void m_VideoView_MediaEnded(object sender, RoutedEventArgs e)
        {
            Eject();
            OnPlayOveredEventRaise();
        }

        /// <summary>
        /// Maps the element's error code to an ErrorCode. Two codes share INCORRECTFORMAT, three
        /// share NOT_SUPPORTED_MEDIA, and any code not listed becomes UNKNOWN.
        /// </summary>
        void m_VideoView_MediaFailed(object sender, MediaFailedEventArgs e)
        {
            uint errCode = e.ErrorCode;

            switch (errCode)
            {
                case 0x80000001:
                    Error = ErrorCode.USERCANCEL;
                    break;

                case 0x80000002:
                    Error = ErrorCode.NULL_FILENAME;
                    break;

                case 0x80000003:
                    Error = ErrorCode.DELETE_LOCALFILE_ERROR;
                    break;

                case 0x80000004:
                    Error = ErrorCode.INITBUFFERING_ERROR;
                    break;

                case 0x80000005:
                case 0x8000000C:
                    Error = ErrorCode.INCORRECTFORMAT;
                    break;

                case 0x80040256:
                    Error = ErrorCode.NONE_SPEAKER;
                    break;

                case 0x8004025C:
                case 0x8004025D:
                case 0x80040265:
                    Error = ErrorCode.NOT_SUPPORTED_MEDIA;
                    break;

                default:
                    Error = ErrorCode.UNKNOWN;
                    break;
            }

            // Listeners receive the error before buffering false. State becomes EJECTED only after
            // both events.
            OnErrorOccuredEventRaise(Error);
            OnBufferingStateChangedEventRaise(false);

            // A user cancel leaves the element open. Every other error closes it.
            if (Error != ErrorCode.USERCANCEL)
                m_VideoView.Close();

            State = PlayerState.EJECTED;

            ejecting = false;
        }

        /// <summary>
        /// Reads the element's volume on the UI thread. Any exception, or a missing element, gives
        /// 0.
        /// </summary>
        protected override double GetVolume()
        {
            if (m_VideoView != null)
            {
                try
                {
                    double volume = 0;
                    bool isUIThread = IsUIThread();
                    if (isUIThread)
                    {
                        volume = this.m_VideoView.Volume;
                    }
                    else
                    {
                        // Invoke is synchronous, so the captured local is assigned before the
                        // method returns it.
                        this.m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                        {
                            volume = this.m_VideoView.Volume;
                        }));
                    }
                    return volume;
                }
                catch
                {
                    return 0;
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads the current volume first and returns true without writing when it already equals
        /// value. Otherwise it writes the element and then the base Volume. It also returns true
        /// when there is no element, in which case nothing changes.
        /// </summary>
        protected override bool SetVolume(double value)
        {
            if(m_VideoView != null)
            {
                bool isUIThread = IsUIThread();
                double currentVolume = 0;
                if(isUIThread)
                {
                    currentVolume = m_VideoView.Volume;
                }
                else
                    m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                        {
                            currentVolume = m_VideoView.Volume;
                        }));
                if (currentVolume == value)
                    return true;

                if (isUIThread)
                {
                    m_VideoView.Volume = value;
                }
                else
                {
                    m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                    {
                        m_VideoView.Volume = value;
                    }));
                }

                Volume = value;
            }

            return true;
             
        }

        /// <summary>
        /// Whole seconds, truncated. The element counts ten million units per second, which matches
        /// the conversion in SeekMediaByTime. For example, 1,234,567,890 units gives 123. Without
        /// an element, the result is 0.
        /// </summary>
        public override long Duration
        {
            get
            {
                long duration = 0;

                if (m_VideoView != null)
                {
                    bool isUIThread = IsUIThread();
                    if (!isUIThread)
                        this.m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                        {
                            duration = m_VideoView.MediaDuration/10000000;
                        }));
                    else
                        duration = m_VideoView.MediaDuration / 10000000;
                }
                else
                    duration = 0;

                return duration;
            }
        }

        /// <summary>
        /// Needs an element and media with OriginalMedia. A non-empty FilePath that does not exist
        /// sets MEDIA_NOT_EXIST and returns false. A true result only means the source was
        /// assigned: opening finishes later, in the MediaOpened or MediaFailed handlers.
        /// </summary>
        protected override bool InjectMedia(DlnaMedia media)
        {
            bool isUIThread;
            if (m_VideoView == null)
                return false;

            if (media != null && media.OriginalMedia != null)
            {
                // BUFFERING is set before the file check and before the source is assigned.
                State = PlayerState.BUFFERING;

                ejecting = false;
                if (!String.IsNullOrEmpty(media.FilePath) && !File.Exists(media.FilePath))
                {
                    Error = ErrorCode.MEDIA_NOT_EXIST;
                    return false;
                }

                isUIThread = IsUIThread();

                if (isUIThread)
                {
                    MediaUri = media;
                    // The media's Duration is multiplied by a million before it is handed to the
                    // element.
                    m_VideoView.Duration = MediaUri.Duration * 1000 * 1000;
                    // An empty FilePath means the media is opened from its original URL. Otherwise
                    // the local file is opened.
                    if (String.IsNullOrEmpty(MediaUri.FilePath))
                    {
                        m_VideoView.Source = new Uri(MediaUri.OriginalMedia.URL);
                    }
                    else
                    {
                        m_VideoView.Source = new Uri(MediaUri.FilePath);
                    }
                    
                }
                else
                    m_VideoView.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        MediaUri = media;
                        m_VideoView.Duration = MediaUri.Duration * 1000 * 1000;
                        if (String.IsNullOrEmpty(MediaUri.FilePath))
                        {
                            m_VideoView.Source = new Uri(MediaUri.OriginalMedia.URL);
                        }
                        else
                        {
                            m_VideoView.Source = new Uri(MediaUri.FilePath);
                        }
                        
                    }));
               
               
                return true;
            }

            return false;
        }

        /// <summary>
        /// Plays only once a Source has been assigned, and returns false otherwise. Zero media
        /// duration means the element has no length yet, so buffering true is raised before Play.
        /// State is set to PLAYING on the caller's thread, after the dispatched work returns.
        /// </summary>
        protected override bool PlayMedia()
        {
            bool isUIThread;
            if (m_VideoView == null)
                return false;

            Uri source = null;

            isUIThread = IsUIThread();
            if (isUIThread)
                source = m_VideoView.Source;
            else
                m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    source = m_VideoView.Source;
                }));

            if (source != null)
            {
                if (isUIThread)
                {
                    if (m_VideoView.MediaDuration == 0)
                    {
                        OnBufferingStateChangedEventRaise(true);                        
                    }
                    m_VideoView.Play();
                    m_CaptionPlayer.CaptionPlay();
                }
                else
                    m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                    {
                        if (m_VideoView.MediaDuration == 0)
                        {
                            OnBufferingStateChangedEventRaise(true);                            
                        }
                        m_VideoView.Play();
                        m_CaptionPlayer.CaptionPlay();
                    }));

                State = PlayerState.PLAYING;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pauses only from PLAYING. In any other state it returns false and leaves the element and
        /// captions untouched.
        /// </summary>
        protected override bool PauseMedia()
        {
            if (m_VideoView == null)
                return false;

            if (State == PlayerState.PLAYING)
            {
                m_VideoView.Pause();
                m_CaptionPlayer.CaptionPause();
                State = PlayerState.PAUSED;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops video and captions, then rewinds to the start, so that the next play begins from
        /// position 0. Only the position write goes through the dispatcher.
        /// </summary>
        protected override bool StopMedia()
        {
            if (m_VideoView == null)
                return false;

            this.m_VideoView.Stop();
            this.m_CaptionPlayer.CaptionStop();
            if (IsUIThread())
                m_VideoView.MediaPosition = 0;
            else
                m_VideoView.Dispatcher.Invoke((Action)(() =>
                {
                    m_VideoView.MediaPosition = 0;
                }));
            State = PlayerState.STOPPED;

            return true;
        }

        /// <summary>
        /// A second call while an eject is in progress only writes a debug message and then
        /// proceeds. The teardown order is the same in both modes: captions stop, the caption file
        /// closes, the caption player is disposed, the element closes and its surface is cleared,
        /// and MediaUri is cleared. DMR mode always runs this through the dispatcher.
        /// </summary>
        protected override bool EjectMedia()
        {
            if (ejecting)
            {
                Win32.OutputDebugString("##### EjectMedia called twice even in ejecting #####");
            }

            ejecting = true;

            if (this.IsDMRMode == false)
            {
                if (m_VideoView == null)
                    return false;

                m_CaptionPlayer.CaptionStop();
                m_CaptionPlayer.closeCaptionFile();
                m_CaptionPlayer.Dispose();
                m_VideoView.Close();
                m_VideoView.ClearSurface();
                MediaUri = null;

                return true;
            }
            else
            {
                bool function_result = false;
                if (m_VideoView == null)
                    return false;
                m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    m_CaptionPlayer.CaptionStop();
                    m_CaptionPlayer.closeCaptionFile();
                    m_CaptionPlayer.Dispose();
                    m_VideoView.Close();
                    m_VideoView.ClearSurface();
                    MediaUri = null;
                    function_result = true;
                }));
                return function_result;
            }
        }

        /// <summary>
        /// Clamps the request to the range 0 to Duration−1 seconds. For example, with Duration 120,
        /// a request of 150 becomes 119 and a request of −5 becomes 0. Seconds are multiplied by
        /// ten million to get element units, so 119 becomes 1,190,000,000. The DMR seeking flag is
        /// set even when there is no element.
        /// </summary>
        protected override bool SeekMediaByTime(long second)
        {
            if (second < 0)
                second = 0;

            if (second >= Duration)
                second = Duration - 1;

            if (IsDMRMode)
                seeking = true;

            if (m_VideoView == null)
                return false;

            if (IsUIThread())
            {
                m_VideoView.Seek(second * 1000 * 1000 * 10);
                m_CaptionPlayer.SetPostion(second * 1000 * 1000 * 10);
                return true;
            }
            else
            {
                bool result = false;
                m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    // Rechecked on the UI thread because the element field is read again inside
                    // the dispatched work.
                    if (m_VideoView == null)
                    {
                        result = false;
                        return;
                    }
                    m_VideoView.Seek(second * 1000 * 1000 * 10);
                    m_CaptionPlayer.SetPostion(second * 1000 * 1000 * 10);
                    result = true;
                }));
                return result;
            }
        }

        /// <summary>
        /// position is a fraction of MediaDuration and is not clamped. For example, 0.5 of
        /// 1,200,000,000 seeks to 600,000,000. Captions are moved to the same raw position.
        /// </summary>
        protected override bool SeekMediaByRate(double position)
        {
            if (IsDMRMode)
                seeking = true;

            if (m_VideoView == null)
                return false;

            if (IsUIThread())
            {
                long seekPosition = (long)(m_VideoView.MediaDuration * position);
                m_VideoView.Seek(seekPosition);
                m_CaptionPlayer.SetPostion(seekPosition);
                return true;
            }
            else
            {
                bool result = false;
                m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    if (m_VideoView == null)
                    {
                        result = false;
                        return;
                    }
                    long seekPosition = (long)(m_VideoView.MediaDuration * position);
                    m_VideoView.Seek(seekPosition);
                    m_CaptionPlayer.SetPostion(seekPosition);
                    result = true;
                }));

                return result;
            }
        }

        /// <summary>
        /// Returns playback progress as a fraction from position over duration, in the same form as
        /// the Position set by the position handler.
        /// </summary>
        protected override double GetCurrentPosition()
        {
            if (m_VideoView == null)
                return 0;

            if (IsUIThread())
            {
                return (double)m_VideoView.MediaPosition / m_VideoView.MediaDuration;
            }
            else
            {
                double position = 0;
                m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    if (m_VideoView == null)
                    {
                        position = 0;
                        return;
                    }
                    position = (double)m_VideoView.MediaPosition / m_VideoView.MediaDuration;
                }));
                return position;
            }
        }

        /// <summary>
        /// Returns the last value stored by m_VideoView_OnProgressChanged.
        /// </summary>
        protected override double GetCurrentBufferring()
        {
            return Buffering;
        }

        public override void Dispose()
        {
            //* Mini Player 에서는 Event 를 삭제하지 않는다.
            if (RegistryManager.IsMiniPlayerMode == false)
            {
                this.RemoveEventHandler();
            }
            
            // Ejects only when media is still loaded, which avoids a second teardown of an already
            // ejected element.
            if (State != PlayerState.EJECTED)
            {
                Eject();
            }
        }

        /// <summary>
        /// Elapsed whole seconds, truncated, using the same ten-million-per-second scale as
        /// Duration.
        /// </summary>
        public override long GetCurrentPlayingTime()
        {
            long playingTime = 0;
            if (m_VideoView == null)
                return 0;
            if (IsUIThread())
            {
                playingTime = m_VideoView.MediaPosition / 10000000;
            }
            else
                m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    playingTime = m_VideoView.MediaPosition / 10000000;
                }));

            return playingTime;            
        }

        /// <summary>
        /// True when the current thread is the element's dispatcher thread or the application's
        /// main dispatcher thread. Callers then touch the element inline instead of blocking on
        /// Invoke. Without an element, it returns false.
        /// </summary>
        bool IsUIThread()
        {
            if (m_VideoView == null)
                return false;
            if ((m_VideoView.Dispatcher.Thread == Thread.CurrentThread) || (Thread.CurrentThread == Application.Current.Dispatcher.Thread))
                return true;
            else
                return false;            
        }
        /// <summary>
        /// Passes the current raw position along with the new offset, so that the caption player
        /// can realign from where playback is now.
        /// </summary>
        public void ChangeSubtitleSync(long subtitleSync)
        {
            m_CaptionPlayer.ChangeSubtitleSync(subtitleSync, m_VideoView.MediaPosition);
        }

        /// <summary>
        /// Always goes through Invoke, even when called from the UI thread.
        /// </summary>
        public void SetScreenRatio(int screenRatio)
        {
            m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
            {
                m_VideoView.ScreenRatio = screenRatio;
            }));
        }

        /// <summary>
        /// Clearing Width and Height leaves only MaxWidth and MaxHeight to limit the view. Any enum
        /// value not handled here leaves the zoom at 0, which sets both maximums to 0.
        /// </summary>
        public void AdjustSize(EAdjustScreen adjustValue)
        {
            bool isUIThread;
            double zoomFactor = 0.0;

            isUIThread = IsUIThread();

            if (isUIThread)
            {
                m_VideoView.Width = double.NaN;
                m_VideoView.Height = double.NaN;
            }
            else
                m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    m_VideoView.Width = double.NaN;
                    m_VideoView.Height = double.NaN;
                }));

            switch (adjustValue)
            {
                case EAdjustScreen.ADJUST_ASPECT_50:
                    zoomFactor = 0.5;
                    break;
                case EAdjustScreen.ADJUST_ASPECT_100:
                    zoomFactor = 1;
                    break;
                case EAdjustScreen.FIT_TO_SCREEN:
                    // This factor is not used, because FIT_TO_SCREEN removes the size limits
                    // instead.
                    zoomFactor = 0;
                    break;
            }

            if (isUIThread)
            {
                if (adjustValue == EAdjustScreen.FIT_TO_SCREEN)
                {
                    m_VideoView.MaxWidth = double.PositiveInfinity;
                    m_VideoView.MaxHeight = double.PositiveInfinity;
                }
                else
                {
                    // The natural video size is scaled by the zoom. For example, 1280x720 at ADJUST_ASPECT_50
                    // gives 640x360.
                    m_VideoView.MaxWidth = m_VideoView.NaturalVideoWidth * zoomFactor;
                    m_VideoView.MaxHeight = m_VideoView.NaturalVideoHeight * zoomFactor;
                }
            }
            else
                m_VideoView.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    if (adjustValue == EAdjustScreen.FIT_TO_SCREEN)
                    {
                        m_VideoView.MaxWidth = double.PositiveInfinity;
                        m_VideoView.MaxHeight = double.PositiveInfinity;
                    }
                    else
                    {
                        m_VideoView.MaxWidth = m_VideoView.NaturalVideoWidth * zoomFactor;
                        m_VideoView.MaxHeight = m_VideoView.NaturalVideoHeight * zoomFactor;
                    }
                }));
        }
	}

    /// <summary>
    /// Player used in DMR mode: seeks report buffering, and state changes are pushed to the DMR
    /// stack.
    /// </summary>
    public class DmrVideoPlayer : VideoPlayer
    {
        public DmrVideoPlayer(AllShare.Media.DirectShow.Controls.DLNAMediaUriElement element)
            : base(element)
        {
            this.IsDMRMode = true;
        }

        /// <summary>
        /// Runs the base notification first, then reports the matching transport state. EJECTED and
        /// STOPPED both report stopped, and INJECTED, TRANSITIONING and BUFFERING all report
        /// transitioning. Any other state reports nothing.
        /// </summary>
        protected override void OnStateChangedEventRaise()
        {
            base.OnStateChangedEventRaise();

            switch (this.State)
            {
                case PlayerState.EJECTED: DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_STOPPED); break;
                case PlayerState.STOPPED: DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_STOPPED); break;
                case PlayerState.PAUSED: DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_PAUSED_PLAYBACK); break;
                case PlayerState.PLAYING: DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_PLAYING); break;
                case PlayerState.INJECTED: DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_TRANSITIONING); break;
                case PlayerState.TRANSITIONING: DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_TRANSITIONING); break;
                case PlayerState.BUFFERING: DmrAPIWrapper.UpdateAVTSSate(0, dmr_avts_tstate_t.TS_TRANSITIONING); break;
                default:
                    break;
            }
        }
    }
}
