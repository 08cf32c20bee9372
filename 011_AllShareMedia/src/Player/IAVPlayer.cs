/*
 * Extends the basic player contract with audio and video controls: volume and mute, duration,
 * seeking by time or by rate, and position and buffering queries, plus events for volume,
 * position, buffering, caption text, errors and the end of playback.
 */
using System;

namespace AllShare.Media.Player
{
    public delegate void VolumeChanged(object sender, double volume);

    public interface IAVPlayer : IPlayer
    {
        double Volume { get; set; }

        long Duration { get; }

        bool IsMute { get; set; }

        event VolumeChanged OnVolumeChanged;

        event PositionChanged OnPositionChanged;

        event BufferringChanged OnBufferringChanged;

        event EventHandler<PlayOveredEventArgs> OnPlayOvered;

        event CaptionTextChanged OnDisplayCaptionText;

        event ErrorOccured OnErrorOccured;

        bool SeekByTime(long second);

        bool SeekByRate(double position);

        double GetPosition();

        long GetCurrentPlayingTime();

        double GetBufferring();

        bool Mute(bool flag);
    }
}
