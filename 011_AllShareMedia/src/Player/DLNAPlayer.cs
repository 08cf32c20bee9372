using System;
using System.Timers;
using DLNA;
using DLNA.Media;
using AllShare.Media.Player.Commands;

namespace AllShare.Media.Player
{
    /// <summary>
    /// Plays audio or video on a DLNA renderer: SetAVTransportURI with metadata, then Play; pause,
    /// stop, seek, volume and mute are queued to the renderer one by one, and a 1 s timer polls its
    /// transport state and position. A renderer that stops by itself after playing has played over.
    /// </summary>
    public class DLNAPlayer : AVPlayerBase
    {
        private DMR Renderer;
        private RendererCommandQueue CommandQueue;
        private Timer updater;
        private object TimerLock = new object();
        private long duration;
        private long playingTime;
        private double volume = 1.0;
        private bool exceptionAtPolling;

        public String UDN { get; private set; }

        public DLNAPlayer(DMR renderer)
        {
            Renderer = renderer;
            UDN = renderer.UDN;
            Type = PlayerType.REMOTE;
            CommandQueue = new RendererCommandQueue("DLNAPlayer MessageQueue", CommandDone, CommandFailed);
        }

        public override long Duration
        {
            get { return duration; }
        }

        public override MediaType SupportMedia
        {
            get { return MediaUri != null && MediaUri.Type == ObjectType.Audio ? MediaType.AUDIO : MediaType.VIDEO; }
        }

        public override long GetCurrentPlayingTime()
        {
            return playingTime;
        }

        public override void Dispose()
        {
            StopTimer();
            CommandQueue.Clear();
            if (State != PlayerState.EJECTED && State != PlayerState.STOPPED)
            {
                CommandQueue.Enqueue(new Commands.Stop(Renderer));
            }
        }

        protected override bool InjectMedia(DlnaMedia media)
        {
            if (media == null || media.OriginalMedia == null || string.IsNullOrEmpty(media.OriginalMedia.URL))
            {
                Error = ErrorCode.INVALID_MEDIA_INFO;
                return false;
            }

            CommandQueue.Clear();
            duration = 0;
            playingTime = 0;
            exceptionAtPolling = false;
            MediaUri = media;
            CommandQueue.Enqueue(new SetAVTransportURI(Renderer, media));
            return true;
        }

        protected override bool PlayMedia()
        {
            if (State == PlayerState.TRANSITIONING)
            {
                Error = ErrorCode.DMR_BUSY;
                return false;
            }

            if (State != PlayerState.PAUSED)
            {
                State = PlayerState.TRANSITIONING;
            }
            CommandQueue.Enqueue(new Commands.Play(Renderer));
            StartTimer();
            return true;
        }

        protected override bool PauseMedia()
        {
            CommandQueue.Enqueue(new Commands.Pause(Renderer));
            return true;
        }

        protected override bool StopMedia()
        {
            CommandQueue.Clear();
            CommandQueue.Enqueue(new Commands.Stop(Renderer));
            return true;
        }

        protected override bool EjectMedia()
        {
            StopTimer();
            State = PlayerState.EJECTED;
            Position = 0;
            return true;
        }

        protected override bool SeekMediaByTime(long second)
        {
            CommandQueue.Enqueue(new Seek(Renderer, Math.Max(0, second)));
            return true;
        }

        protected override bool SeekMediaByRate(double position)
        {
            return SeekMediaByTime((long)(position * duration));
        }

        protected override double GetCurrentPosition()
        {
            return Position;
        }

        protected override double GetCurrentBufferring()
        {
            return Buffering;
        }

        protected override double GetVolume()
        {
            return volume;
        }

        /// <summary>
        /// The renderer takes the volume in 0..100.
        /// </summary>
        protected override bool SetVolume(double value)
        {
            volume = value;
            CommandQueue.Enqueue(new SetVolume(Renderer, (int)(value * 100)));
            return true;
        }

        public override bool Mute(bool flag)
        {
            CommandQueue.Enqueue(new SetMute(Renderer, flag));
            IsMute = flag;
            return true;
        }

        private void StartTimer()
        {
            lock (TimerLock)
            {
                if (updater == null)
                {
                    updater = new Timer(1000);
                    updater.Elapsed += updater_Elapsed;
                    updater.Start();
                }
            }
        }

        private void StopTimer()
        {
            lock (TimerLock)
            {
                if (updater != null)
                {
                    updater.Elapsed -= updater_Elapsed;
                    updater.Stop();
                    updater.Dispose();
                    updater = null;
                }
            }
        }

        /// <summary>
        /// Polls only while fewer than 3 commands are queued, so slow replies cannot pile up.
        /// </summary>
        private void updater_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (CommandQueue.Count < 3)
            {
                CommandQueue.Enqueue(new GetTransportInfo(Renderer));
                CommandQueue.Enqueue(new Commands.GetPositionInfo(Renderer));
            }
        }

        private void CommandDone(ICommand command, DLNA.Action result)
        {
            switch (command.Command)
            {
                case RendererCommand.SetAVTransportURI:
                    State = PlayerState.INJECTED;
                    break;
                case RendererCommand.Pause:
                    State = PlayerState.PAUSED;
                    break;
                case RendererCommand.Stop:
                    if (State != PlayerState.EJECTED)
                    {
                        State = PlayerState.STOPPED;
                        Position = 0;
                        playingTime = 0;
                    }
                    break;
                case RendererCommand.GetTransportInfo:
                    UpdateState(result["CurrentTransportState"].Value);
                    break;
                case RendererCommand.GetPositionInfo:
                    duration = DLNA.SOAP.Util.DurationToInt(result["TrackDuration"].Value);
                    playingTime = DLNA.SOAP.Util.DurationToInt(result["RelTime"].Value);
                    if (duration > 0)
                    {
                        Position = (double)playingTime / duration;
                    }
                    break;
            }
        }

        private void UpdateState(string transportState)
        {
            switch (transportState.ToUpper())
            {
                case "PLAYING":
                    State = PlayerState.PLAYING;
                    break;
                case "PAUSED_PLAYBACK":
                    State = PlayerState.PAUSED;
                    break;
                case "TRANSITIONING":
                    State = PlayerState.TRANSITIONING;
                    break;
                case "STOPPED":
                    if (State == PlayerState.PLAYING)
                    {
                        State = PlayerState.STOPPED;
                        StopTimer();
                        OnPlayOveredEventRaise();
                    }
                    break;
                case "NO_MEDIA_PRESENT":
                    if (State == PlayerState.PLAYING || State == PlayerState.PAUSED)
                    {
                        StopTimer();
                        State = PlayerState.EJECTED;
                        Position = 0;
                    }
                    break;
            }
        }

        private void CommandFailed(ICommand command, UPnPException e)
        {
            if (command.Command == RendererCommand.GetTransportInfo || command.Command == RendererCommand.GetPositionInfo)
            {
                // An unreachable renderer (connect failure 2, timeout 14) ejects once; other
                // polling errors are ignored.
                if ((e.Code == 2 || e.Code == 14) && !exceptionAtPolling)
                {
                    exceptionAtPolling = true;
                    StopTimer();
                    CommandQueue.Clear();
                    State = PlayerState.EJECTED;
                    RaiseError(ErrorCode.UNKNOWN);
                }
                return;
            }

            if (command.Command == RendererCommand.SetAVTransportURI || command.Command == RendererCommand.Play)
            {
                StopTimer();
                State = PlayerState.EJECTED;
            }
            RaiseError(RendererCommandQueue.ToErrorCode(command.Command, e.Code));
        }

        private void RaiseError(ErrorCode code)
        {
            Error = code;
            OnErrorOccuredEventRaise(code);
        }
    }

    /// <summary>
    /// Shows an image on a DLNA renderer for the slide interval: SetAVTransportURI with metadata,
    /// then Play; the slide timer ends it with Stop and PlayOvered.
    /// </summary>
    public class DLNAImagePlayer : SlidePlayerBase
    {
        private DMR Renderer;
        private RendererCommandQueue CommandQueue;

        public String UDN { get; private set; }

        public DLNAImagePlayer(DMR renderer, double interval)
            : base(interval)
        {
            Renderer = renderer;
            UDN = renderer.UDN;
            Type = PlayerType.REMOTE;
            CommandQueue = new RendererCommandQueue("DLNAImagePlayer MessageQueue", CommandDone, CommandFailed);
        }

        public override MediaType SupportMedia
        {
            get { return MediaType.IMAGE; }
        }

        public override void Dispose()
        {
            CommandQueue.Clear();
            Eject();
        }

        protected override bool InjectMedia(DlnaMedia media)
        {
            if (media == null || media.OriginalMedia == null || string.IsNullOrEmpty(media.OriginalMedia.URL))
            {
                Error = ErrorCode.INVALID_MEDIA_INFO;
                return false;
            }

            CommandQueue.Clear();
            MediaUri = media;
            CommandQueue.Enqueue(new SetAVTransportURI(Renderer, media));
            return true;
        }

        protected override bool PlayMedia()
        {
            CommandQueue.Enqueue(new Commands.Play(Renderer));
            return true;
        }

        protected override bool PauseMedia()
        {
            CommandQueue.Enqueue(new Commands.Pause(Renderer));
            return true;
        }

        protected override bool StopMedia()
        {
            base.StopMedia();
            CommandQueue.Clear();
            CommandQueue.Enqueue(new Commands.Stop(Renderer));
            State = PlayerState.STOPPED;
            return true;
        }

        protected override bool EjectMedia()
        {
            State = PlayerState.EJECTED;
            return true;
        }

        protected override double GetCurrentBufferring()
        {
            return 1;
        }

        protected override double GetVolume()
        {
            return 0;
        }

        protected override bool SetVolume(double value)
        {
            return true;
        }

        private void CommandDone(ICommand command, DLNA.Action result)
        {
            switch (command.Command)
            {
                case RendererCommand.SetAVTransportURI:
                    State = PlayerState.INJECTED;
                    break;
                case RendererCommand.Play:
                    State = PlayerState.PLAYING;
                    break;
                case RendererCommand.Pause:
                    State = PlayerState.PAUSED;
                    break;
            }
        }

        private void CommandFailed(ICommand command, UPnPException e)
        {
            if (command.Command == RendererCommand.SetAVTransportURI || command.Command == RendererCommand.Play)
            {
                State = PlayerState.EJECTED;
            }
            Error = RendererCommandQueue.ToErrorCode(command.Command, e.Code);
            OnErrorOccuredEventRaise(Error);
        }
    }
}
