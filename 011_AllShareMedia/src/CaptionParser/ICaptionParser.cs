using System;
using System.Threading;

namespace AllShare.Media.CaptionParser
{
    /// <summary>
    /// A caption file kept in step with the video. Positions are media times in 100 ns units, as
    /// the video element reports them; the text to show goes to the handler given at creation.
    /// </summary>
    interface ICaptionParser
    {
        bool IsSubtitleFile();
        void CaptionPlay();
        void CaptionPause();
        void CaptionStop();
        void CaptionClose();
        void SetPosition(long position);
        void GetPosition(out long current, out long stop);
    }

    /// <summary>
    /// The clock the parsers share: while playing, the position advances with real time and every
    /// 100 ms the caption for it is looked up; the handler hears each change of text.
    /// </summary>
    abstract class CaptionParserBase : ICaptionParser
    {
        private const long TicksPerMillisecond = 10000;
        private readonly CaptionTextChanged handler;
        private readonly object clockLock = new object();
        private Timer timer;
        private long basePosition;
        private DateTime playStarted;
        private bool playing;
        private string shownText = "";

        protected CaptionParserBase(CaptionTextChanged handler)
        {
            this.handler = handler;
        }

        /// <summary>The caption at the given time in milliseconds, or "" when none is shown.</summary>
        protected abstract string FindCaption(long milliseconds);

        /// <summary>The end of the last caption in milliseconds.</summary>
        protected abstract long LastTime { get; }

        public abstract bool IsSubtitleFile();

        public void CaptionPlay()
        {
            lock (clockLock)
            {
                if (playing) return;
                playStarted = DateTime.UtcNow;
                playing = true;
                if (timer == null) timer = new Timer(Tick, null, 0, 100);
            }
        }

        public void CaptionPause()
        {
            lock (clockLock)
            {
                basePosition = CurrentPosition();
                playing = false;
                StopTimer();
            }
        }

        public void CaptionStop()
        {
            lock (clockLock)
            {
                playing = false;
                basePosition = 0;
                StopTimer();
            }
            Show("");
        }

        public void CaptionClose()
        {
            CaptionStop();
        }

        public void SetPosition(long position)
        {
            lock (clockLock)
            {
                basePosition = position;
                playStarted = DateTime.UtcNow;
            }
            Tick(null);
        }

        public void GetPosition(out long current, out long stop)
        {
            lock (clockLock)
            {
                current = CurrentPosition();
            }
            stop = LastTime * TicksPerMillisecond;
        }

        private long CurrentPosition()
        {
            if (!playing) return basePosition;
            return basePosition + (DateTime.UtcNow - playStarted).Ticks;
        }

        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void Tick(object state)
        {
            long position;
            lock (clockLock)
            {
                position = CurrentPosition();
            }
            Show(FindCaption(position / TicksPerMillisecond));
        }

        private void Show(string text)
        {
            lock (clockLock)
            {
                if (text == shownText) return;
                shownText = text;
            }
            if (handler != null) handler(this, text);
        }

        /// <summary>Reads a caption file as UTF-8, or as the system code page when it has no BOM and is not valid UTF-8.</summary>
        protected static string ReadCaptionFile(string fileName)
        {
            byte[] bytes = System.IO.File.ReadAllBytes(fileName);
            try
            {
                return new System.Text.UTF8Encoding(false, true).GetString(bytes).TrimStart('\uFEFF');
            }
            catch (System.Text.DecoderFallbackException)
            {
                return System.Text.Encoding.Default.GetString(bytes);
            }
        }
    }
}
