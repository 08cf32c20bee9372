/*
 * Declares the shared player contract. A player takes a DlnaMedia through Inject and is driven by
 * Play, Pause, Stop and Eject, each returning a bool. It exposes its PlayerState, type, supported
 * media type and error code, and it raises events for state changes, media changes and each
 * transport step. Players are IDisposable, so they can be released with Dispose.
 */
using System;
using DLNA.Media;

namespace AllShare.Media.Player
{
    public delegate void PositionChanged(object sender, double position);
    public delegate void StateChanged(object sender, PlayerState state);
    public delegate void MediaChanged(object sender, DlnaMedia uri);
    /// <summary>
    /// A factory delegate that builds an AVPlayerBase for a given media item.
    /// </summary>
    public delegate AVPlayerBase PlayerCreator(DlnaMedia model);
    public delegate void PlayingFinishCallBack();

    public enum PlayerState
    {
        PLAYING,
        PAUSED,
        STOPPED,
        EJECTED,
        BUFFERING,
        TRANSITIONING,
        INJECTED,
        SEEKING,
        FAST_FORWARDING
    }

    public enum PlayerType
    {
        LOCAL,
        STREAM,
        REMOTE
    }

    public interface IPlayer : IDisposable
    {
        DlnaMedia MediaUri { get; }

        PlayerState State { get; }

        PlayerType Type { get; }

        MediaType SupportMedia { get; }

        ErrorCode Error { get; }

        event StateChanged OnStateChanged;

        event MediaChanged OnMediaChanged;

        event PlayStarted OnPlayStarted;

        event Paused OnPaused;

        event Stoped OnStoped;

        event Injected OnInjected;

        event Ejected OnEjected;

        bool Inject(DlnaMedia media);

        bool Play();

        bool Pause();

        bool Stop();

        bool Eject();
    }
}
