/*
 * Slide player for local image files that only moves through player states and never decodes
 * anything itself. InjectMedia checks that the file exists before storing the media, and PlayMedia
 * checks again before moving to PLAYING. Display time and position come from the SlidePlayerBase
 * timer.
 */
using System;

using System.IO;
using System.Timers;
using DLNA.Media;
using AllShare.Media.Util;
using DLNA;

namespace AllShare.Media.Player
{
    public class ImagePlayer : SlidePlayerBase
    {
        /// <summary>
        /// Volume is only stored and read back, starting at 0; an image has no sound to apply it
        /// to.
        /// </summary>
        private double volume = 0;

        public override MediaType SupportMedia
        {
            get
            {
                return MediaType.IMAGE;
            }
        }

        public ImagePlayer(double playInterval)
            : base(playInterval)
        {
            Type = PlayerType.LOCAL;
        }

        protected override bool InjectMedia(DlnaMedia media)
        {
            if (media == null)
            {
                this.Error = ErrorCode.INVALID_MEDIA_INFO;
                return false;
            }

            if (!File.Exists(media.FilePath))
            {
                this.Error = ErrorCode.MEDIA_NOT_EXIST;
                return false;
            }

            MediaUri = media;

            // Tag carries the path to show; for local media it is the file path itself.
            MediaUri.Tag = media.FilePath;
            State = PlayerState.INJECTED;
            return true;
        }

        protected override bool PlayMedia()
        {
            if (File.Exists(MediaUri.FilePath))
            {
                State = PlayerState.PLAYING;
                return true;
            }
            else
            {
                Error = ErrorCode.MEDIA_NOT_EXIST;
                return false;
            }
        }

        protected override bool PauseMedia()
        {
            State = PlayerState.PAUSED;
            return true;
        }

        protected override bool StopMedia()
        {
            // The base call resets the slide tick count, so a later Play starts from the
            // beginning.
            base.StopMedia();
            State = PlayerState.STOPPED;
            return true;
        }

        /// <summary>
        /// Eject also resets the tick count through the base StopMedia before clearing the media
        /// state.
        /// </summary>
        protected override bool EjectMedia()
        {
            base.StopMedia();
            State = PlayerState.EJECTED;
            return true;
        }

        /// <summary>
        /// A local file is always reported as fully buffered.
        /// </summary>
        protected override double GetCurrentBufferring()
        {
            return 1;
        }

        /// <summary>
        /// Dispose ejects the current image and then forces a garbage collection.
        /// </summary>
        public override void Dispose()
        {
            Eject();
            GC.Collect();
        }

        protected override double GetVolume()
        {
            return volume;
        }

        protected override bool SetVolume(double value)
        {
            volume = value;
            return true;
        }
    }
}
