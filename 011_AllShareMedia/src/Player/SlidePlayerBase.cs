/*
 * Times how long a slide stays on screen with a one-second timer. Starting playback resets the
 * tick count and starts the timer. Each tick advances the count, updates Position and raises a
 * state change, and once the count passes Duration the player stops and raises play-over. Pausing
 * stops the timer but keeps the count, while stopping also resets it to zero. TimerLock serialises
 * creating and disposing the timer.
 */
using System;
using System.Timers;
using AllShare.Media.MediaUtils;
using AllShare.Media.Util;
using System.Threading;
using DLNA.Media;
using System.Windows;
using System.Windows.Media.Animation;
using DLNA;

namespace AllShare.Media.Player
{
    public abstract class SlidePlayerBase : AVPlayerBase
    {
        private System.Timers.Timer PlayTimer = null;
        private object TimerLock = new object();
        /// <summary>
        /// Seconds elapsed on the current slide, set directly by seeks.
        /// </summary>
        private long TickCount;
        private long _Duration;

        public double PlayInterval { get; set; }
        public override Int64 Duration
        {
            get { return _Duration; }
        }

        public SlidePlayerBase(double interval)
            : base()
        {
            PlayInterval = interval;
            // PlayInterval is in milliseconds and Duration in whole seconds, truncated: 5000 gives
            // 5 and 1500 gives 1.
            _Duration = (long)(interval / 1000);
            TickCount = 0;
        }

        protected virtual void StartPlayTimer()
        {
            lock (TimerLock)
            {
                if (PlayTimer != null)
                {
                    // Monitor locks are re-entrant, so StopPlayTimer can take TimerLock again on
                    // this thread.
                    StopPlayTimer();
                }

                // With a non-positive interval no timer runs, and the slide stays until stopped.
                if (PlayInterval <= 0) return;

                // The timer always ticks each second whatever PlayInterval is; the interval only
                // sets Duration.
                PlayTimer = new System.Timers.Timer(1000);
                PlayTimer.Elapsed += new ElapsedEventHandler(PlayTimer_Elapsed);
                PlayTimer.AutoReset = true;
                PlayTimer.Start();
            }
        }

        private void PlayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            TickCount++;
            // With Duration 5, the third tick gives Position 0.6; with Duration 0, double division
            // yields infinity instead of throwing.
            Position = ((double)TickCount) / Duration;
            OnStateChangedEventRaise();
            // The stop fires on tick Duration + 1, so with Duration 5 it fires on the sixth tick.
            if (TickCount > Duration)
            {
                // Play-over is raised only if Stop succeeds.
                if (Stop())
                {
                    OnPlayOveredEventRaise();
                }
            }
        }

        protected virtual void StopPlayTimer()
        {
            lock (TimerLock)
            {
                if (PlayTimer == null) return;
                PlayTimer.Elapsed -= new ElapsedEventHandler(PlayTimer_Elapsed);
                PlayTimer.Stop();
                PlayTimer.Dispose();
                PlayTimer = null;
            }
        }

        public override long GetCurrentPlayingTime()
        {
            return (long)(Position * Duration);
        }

        protected override bool StopMedia()
        {
            TickCount = 0;
            return true;
        }

        protected override double GetCurrentPosition()
        {
            return ((double)TickCount) / Duration;
        }

        protected override bool SeekMediaByTime(long second)
        {
            // Seeking to exactly Duration is allowed; only larger values are rejected.
            if (second > Duration) return false;

            TickCount = second;
            OnStateChangedEventRaise();
            return true;
        }

        protected override bool SeekMediaByRate(double position)
        {
            // A rate is converted to whole seconds, truncated: 0.5 with Duration 5 gives 2.
            TickCount = (long)(position * Duration);
            OnStateChangedEventRaise();
            return true;
        }

        protected override void OnPlayStartedEventRaise()
        {
            base.OnPlayStartedEventRaise();
            TickCount = 0;
            Position = 0;
            StartPlayTimer();
        }

        protected override void OnPausedEventRaise()
        {
            base.OnPausedEventRaise();
            StopPlayTimer();
        }

        protected override void OnStopedEventRaise()
        {
            base.OnStopedEventRaise();
            // Resetting both the count and Position makes the next play start from zero.
            TickCount = 0;
            Position = 0;
            StopPlayTimer();
        }
    }
}
