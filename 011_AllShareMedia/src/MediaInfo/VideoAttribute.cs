/*
 * Extends the file metadata with video and audio stream details, all zero or empty until code in
 * the assembly fills them, and marks the instance as MediaType.VIDEO. Resolution is computed from
 * Width and Height on each read rather than stored. Cover owns its bitmap: storing a new one
 * disposes the previous one.
 */
using System.Drawing;

namespace AllShare.Media.MediaInfo
{
    public class VideoAttribute : AttributeBase
    {
        private Bitmap _Cover = null;

        /// <summary>
        /// Only code inside the assembly can create instances.
        /// </summary>
        internal VideoAttribute()
        {
            Duration = 0;
            DurationString = string.Empty;
            Width = 0;
            Height = 0;
            OverallBitRate = 0;
            Codec = string.Empty;
            CodecHint = string.Empty;
            CodecFamily = string.Empty;
            BitRate = 0;
            FrameRate = 0;
            // This goes through the Cover setter, which finds no earlier bitmap and disposes
            // nothing.
            Cover = null;

            AudioChannel = 0;
            AudioCodec = string.Empty;
            AudioDelay = 0;
            AudioDuration = 0;
            AudioDurationString = string.Empty;
            AudioFormat = string.Empty;
            AudioSamplingCount = 0;
            AudioSamplingRate = 0;
            AudioStreamSize = 0;

            MediaType = MediaType.VIDEO;
        }

        public int Duration { get; internal set; }

        public string DurationString { get; internal set; }

        public int Width { get; internal set; }

        public int Height { get; internal set; }

        /// <summary>
        /// A 1920 by 1080 frame gives 2073600. The product is int arithmetic, so very large sizes
        /// wrap to a negative value in an unchecked context. The empty private setter discards any
        /// assignment.
        /// </summary>
        public int Resolution { get { return Width * Height; } private set { } }

        public int OverallBitRate { get; internal set; }

        public string Codec { get; internal set; }

        public string CodecHint { get; internal set; }

        public string CodecFamily { get; internal set; }

        public int BitRate { get; internal set; }

        public int FrameRate { get; internal set; }

        public Bitmap Cover 
        {
            get
            {             
                return _Cover;            
            }
            
            internal set
            {
                // Any reference a caller kept to the old Cover becomes a disposed Bitmap.
                // Assigning the same instance again disposes it and then stores it.
                if (_Cover != null)
                {
                    _Cover.Dispose();
                }

                _Cover = value;
            }
        }
        #region Audio

        public int AudioChannel { get; internal set; }
        
        public string AudioCodec { get; internal set; }
        
        public int AudioDelay { get; internal set; }

        public int AudioDuration { get; internal set; }

        public string AudioDurationString { get; internal set; }

        public string AudioFormat { get; internal set; }

        public int AudioSamplingCount { get; internal set; }

        public int AudioSamplingRate { get; internal set; }
        
        public int AudioStreamSize { get; internal set; }

        #endregion

    }
}
