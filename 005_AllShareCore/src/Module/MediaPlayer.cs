using System;
using DLNA.Media;
using AllShare.Media;
using AllShare.Media.Player;

namespace AllShareCore.Module
{
    /// <summary>
    /// The player of a PlayerControllerModel: each injected media gets the concrete player that the
    /// controller's factory picks for it (local, streaming, renderer), and that player's events are
    /// passed on as this player's. Volume and mute carry over to the next player.
    /// </summary>
    public class MediaPlayer : IAVPlayer
    {
        private readonly PlayerCreator creator;
        private AVPlayerBase player;
        /// <summary>
        /// -1 means no volume has been set. Inject only pushes a volume of 0 or more, so until then
        /// each new player keeps its own volume.
        /// </summary>
        private double volume = -1;
        private bool isMute;

        public MediaPlayer(PlayerCreator creator)
        {
            this.creator = creator;
        }

        /// <summary>The player of the media injected last; null before the first.</summary>
        public AVPlayerBase GetPlayerModule
        {
            get { return player; }
        }

        public DlnaMedia MediaUri { get { return player == null ? null : player.MediaUri; } }
        public PlayerState State { get { return player == null ? PlayerState.EJECTED : player.State; } }
        public PlayerType Type { get { return player == null ? PlayerType.LOCAL : player.Type; } }
        public MediaType SupportMedia { get { return player == null ? MediaType.UNKNOWN : player.SupportMedia; } }
        public ErrorCode Error { get { return player == null ? default(ErrorCode) : player.Error; } }
        public long Duration { get { return player == null ? 0 : player.Duration; } }

        public double Volume
        {
            // With no player this returns the remembered value, which is -1 if Volume was never
            // set.
            get { return player == null ? volume : player.Volume; }
            set
            {
                // The value is remembered even while a player exists, so the next injected player
                // starts at the same volume.
                volume = value;
                if (player != null) player.Volume = value;
            }
        }

        public bool IsMute
        {
            get { return player == null ? isMute : player.IsMute; }
            set
            {
                // Remembered like the volume, so a mute set with no player or on an old player
                // carries over to the next one.
                isMute = value;
                if (player != null) player.IsMute = value;
            }
        }

        public event StateChanged OnStateChanged;
        public event MediaChanged OnMediaChanged;
        public event PlayStarted OnPlayStarted;
        public event Paused OnPaused;
        public event Stoped OnStoped;
        public event Injected OnInjected;
        public event Ejected OnEjected;
        public event VolumeChanged OnVolumeChanged;
        public event PositionChanged OnPositionChanged;
        public event BufferringChanged OnBufferringChanged;
        public event EventHandler<PlayOveredEventArgs> OnPlayOvered;
        public event CaptionTextChanged OnDisplayCaptionText;
        public event ErrorOccured OnErrorOccured;

        /// <summary>The previous player is let go, and the factory's player for this media loads it.</summary>
        public bool Inject(DlnaMedia media)
        {
            // The next player is made before the old one is released. If the factory returns null,
            // the old player is still released, this player is left empty (State EJECTED) and
            // false is returned.
            AVPlayerBase next = creator(media);
            Release();
            if (next == null) return false;

            player = next;
            // Handlers are attached before the new player's Inject, so events it raises while
            // loading already reach this player's subscribers.
            player.OnStateChanged += Player_OnStateChanged;
            player.OnMediaChanged += Player_OnMediaChanged;
            player.OnPlayStarted += Player_OnPlayStarted;
            player.OnPaused += Player_OnPaused;
            player.OnStoped += Player_OnStoped;
            player.OnInjected += Player_OnInjected;
            player.OnEjected += Player_OnEjected;
            player.OnVolumeChanged += Player_OnVolumeChanged;
            player.OnPositionChanged += Player_OnPositionChanged;
            player.OnBufferringChanged += Player_OnBufferringChanged;
            player.OnPlayOvered += Player_OnPlayOvered;
            player.OnDisplayCaptionText += Player_OnDisplayCaptionText;
            player.OnErrorOccured += Player_OnErrorOccured;
            bool injected = player.Inject(media);
            // These settings are applied after Inject, whether or not it succeeded. Mute is pushed
            // only when on, so an unmuted state leaves the new player's own setting.
            if (volume >= 0) player.Volume = volume;
            if (isMute) player.Mute(true);
            return injected;
        }

        /// <summary>
        /// With no player, every control returns false and every reader returns 0.
        /// </summary>
        public bool Play() { return player != null && player.Play(); }
        public bool Pause() { return player != null && player.Pause(); }
        public bool Stop() { return player != null && player.Stop(); }
        public bool Eject() { return player != null && player.Eject(); }
        public bool SeekByTime(long second) { return player != null && player.SeekByTime(second); }
        public bool SeekByRate(double position) { return player != null && player.SeekByRate(position); }
        public double GetPosition() { return player == null ? 0 : player.GetPosition(); }
        public long GetCurrentPlayingTime() { return player == null ? 0 : player.GetCurrentPlayingTime(); }
        public double GetBufferring() { return player == null ? 0 : player.GetBufferring(); }

        public bool Mute(bool flag)
        {
            // The flag is kept even with no player, so the next Inject applies it. With no player
            // this returns false.
            isMute = flag;
            return player != null && player.Mute(flag);
        }

        public void Dispose()
        {
            Release();
        }

        private void Release()
        {
            // Without a player this does nothing, so calling Dispose again is harmless.
            if (player == null) return;

            // Handlers are detached before Dispose, so events raised while the old player shuts
            // down are not passed on as this player's.
            player.OnStateChanged -= Player_OnStateChanged;
            player.OnMediaChanged -= Player_OnMediaChanged;
            player.OnPlayStarted -= Player_OnPlayStarted;
            player.OnPaused -= Player_OnPaused;
            player.OnStoped -= Player_OnStoped;
            player.OnInjected -= Player_OnInjected;
            player.OnEjected -= Player_OnEjected;
            player.OnVolumeChanged -= Player_OnVolumeChanged;
            player.OnPositionChanged -= Player_OnPositionChanged;
            player.OnBufferringChanged -= Player_OnBufferringChanged;
            player.OnPlayOvered -= Player_OnPlayOvered;
            player.OnDisplayCaptionText -= Player_OnDisplayCaptionText;
            player.OnErrorOccured -= Player_OnErrorOccured;
            player.Dispose();
            player = null;
        }

        /// <summary>
        /// Each forwarder passes this as the sender, so subscribers see this MediaPlayer and not
        /// the concrete player behind it.
        /// </summary>
        private void Player_OnStateChanged(object sender, PlayerState state) { if (OnStateChanged != null) OnStateChanged(this, state); }
        private void Player_OnMediaChanged(object sender, DlnaMedia uri) { if (OnMediaChanged != null) OnMediaChanged(this, uri); }
        private void Player_OnPlayStarted(object sender, DlnaMedia media) { if (OnPlayStarted != null) OnPlayStarted(this, media); }
        private void Player_OnPaused(object sender, DlnaMedia media) { if (OnPaused != null) OnPaused(this, media); }
        private void Player_OnStoped(object sender, DlnaMedia media) { if (OnStoped != null) OnStoped(this, media); }
        private void Player_OnInjected(object sender, DlnaMedia media) { if (OnInjected != null) OnInjected(this, media); }
        private void Player_OnEjected(object sender, DlnaMedia media) { if (OnEjected != null) OnEjected(this, media); }
        private void Player_OnVolumeChanged(object sender, double value) { if (OnVolumeChanged != null) OnVolumeChanged(this, value); }
        private void Player_OnPositionChanged(object sender, double position) { if (OnPositionChanged != null) OnPositionChanged(this, position); }
        private void Player_OnBufferringChanged(object sender, double buffering) { if (OnBufferringChanged != null) OnBufferringChanged(this, buffering); }
        private void Player_OnPlayOvered(object sender, PlayOveredEventArgs e) { if (OnPlayOvered != null) OnPlayOvered(this, e); }
        private void Player_OnDisplayCaptionText(object sender, string caption) { if (OnDisplayCaptionText != null) OnDisplayCaptionText(this, caption); }
        private void Player_OnErrorOccured(object sender, ErrorCode code) { if (OnErrorOccured != null) OnErrorOccured(this, code); }
    }
}
