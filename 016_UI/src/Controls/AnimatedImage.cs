/*
 * Plays a multi-frame GIF inside a WPF Image by swapping Source to each decoded frame on a timer.
 * Setting Source to a new value stops playback, decodes that URI with GifBitmapDecoder, then
 * starts the timer again. Each tick hands the frame change to the UI thread.
 */
using System;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace UI.Controls
{
    public class AnimatedImage : Image
    {
        private GifBitmapDecoder decoder;
        /// <summary>
        /// Index of the frame currently shown, wrapping back to zero after the last frame.
        /// </summary>
        private int Count;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so each tick is passed to
        /// the Dispatcher before touching the control.
        /// </summary>
        private System.Timers.Timer Timer = new System.Timers.Timer();
        /// <summary>
        /// Held by Start and Stop so that IsPlaying and the timer's running state change together.
        /// </summary>
        private Object TimerLock = new Object();

        public double Interval
        {
            get { return Timer.Interval; }
            set { Timer.Interval = value; }
        }

        public bool IsPlaying
        {
            get;
            set;
        }

        public AnimatedImage()
        {
            IsPlaying = false;
            // Milliseconds between frames, so 100 gives ten frames per second.
            Interval = 100;

            Timer.Elapsed += Timer_Elapsed;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name == "Source")
            {
                // Start animation when the new source is set.
                if (e.NewValue != null &&
                    (e.OldValue == null || e.NewValue.ToString() != e.OldValue.ToString()))
                {
                    // Clears IsPlaying so the Start call below passes its check and the new
                    // decoder's frames play.
                    Stop();

                    try
                    {
                        // Any exception while decoding is swallowed, and the property change still
                        // reaches the base Image below.
                        decoder = new GifBitmapDecoder(new Uri(e.NewValue.ToString()),
                            BitmapCreateOptions.None, BitmapCacheOption.None);
                    }
                    catch
                    {
                        // Ignore.
                    }

                    Start();
                }
            }

            base.OnPropertyChanged(e);
        }

        private void Start()
        {
            lock (TimerLock)
            {
                // A single-frame image never starts the timer, and a second Start while already
                // playing does nothing.
                if (decoder != null && decoder.Frames.Count > 1 && IsPlaying == false)
                {
                    IsPlaying = true;

                    Timer.Start();
                }
            }
        }

        /// <summary> 
        /// Stop the animation 
        /// </summary> 
        private void Stop()
        {
            lock (TimerLock)
            {
                IsPlaying = false;

                Timer.Stop();
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(
                new Action(() => 
                {
                    // Advances and wraps: with 3 frames, Count 2 becomes 3 % 3 = 0.
                    Count = ++Count % decoder.Frames.Count;
                    Source = decoder.Frames[Count];
                    InvalidateArrange();
                }), null);
        }
    }
}
