/*
 * DownloadAsync stores the element, sets IsDownloading and runs the subclass's StreamDownload on a
 * background thread. The subclass reports progress through the protected Raise helpers. The
 * helpers for completion, failure, invalid media, lack of space and cancel clear IsDownloading
 * before raising their event, so handlers already see false. CancelAsync ends the thread and then
 * lets the subclass stop its own work. GetFileSize and CheckFreeSpace are shared helpers for
 * subclasses.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using AllShare.Media.Net.Streaming;

namespace AllShare.Media.Net
{
    /// <summary>
    /// Downloads one element on a background thread into its local file and raises the progress,
    /// ready-to-play and end events; Create picks the downloader for the encoding.
    /// </summary>
    internal abstract class DownloaderBase : IDisposable
    {
        public delegate void DownloadinProgressChanged(DownloadElement arg);
        public delegate void DownloadReadyToPlay(DownloadElement arg);
        public delegate void DownloadCompleted(DownloadElement arg);
        public delegate void DownloadFail(DownloadElement arg);
        public delegate void InvalidMediaDele(DownloadElement arg);
        public delegate void DownloadReadyToPalyForSeek(DownloadElement arg, double position);

        public event DownloadinProgressChanged ProgressChanged;
        public event DownloadReadyToPlay ReadyToPlay;
        public event DownloadCompleted Completed;
        public event DownloadFail DownloadingFail;
        public event InvalidMediaDele InvalidMedia;
        public event DownloadReadyToPalyForSeek ReadyToPlayForSeek;
        public event DownloadinProgressChanged DownloadStarted;
        public event DownloadFail LackOfSpace;
        public event DownloadFail Canceled;

        /// <summary>
        /// A lock object shared with subclasses. This base class never takes it.
        /// </summary>
        protected object LockObject = new object();
        protected DownloadElement Element;
        private Thread downloadThread;

        public bool IsDownloading { get; protected set; }

        /// <summary>
        /// MPEG gets the MP3 downloader and ASF the ASF one. Every other encoding, including ones
        /// added later, falls to the video downloader.
        /// </summary>
        public static DownloaderBase Create(DownloadElement.EncodeType type)
        {
            switch (type)
            {
                case DownloadElement.EncodeType.MPEG: return new MP3Downloader();
                case DownloadElement.EncodeType.ASF: return new ASFDownloader();
                default: return new VideoDownloader();
            }
        }

        protected abstract void StreamDownload();

        public abstract void SetPosition(double position);

        protected abstract void StopDownloadAsync();

        public void DownloadAsync(DownloadElement element)
        {
            // Element and the flag are set before the thread starts, so StreamDownload and callers
            // polling IsDownloading see them right away.
            Element = element;
            IsDownloading = true;
            // The flag is cleared when StreamDownload returns, even if no Raise helper ran.
            downloadThread = new Thread(() => { StreamDownload(); IsDownloading = false; });
            downloadThread.IsBackground = true;
            downloadThread.Name = "DownloadThread";
            downloadThread.Start();
        }

        public void CancelAsync()
        {
            // The field is cleared before the thread is stopped, so a second call during cancel
            // finds no thread and goes straight to StopDownloadAsync.
            Thread thread = downloadThread;
            downloadThread = null;
            if (thread != null && thread.IsAlive)
            {
                thread.Abort();
                // The wait for the thread to end is capped at one second before the subclass is
                // stopped.
                thread.Join(1000);
            }
            StopDownloadAsync();
            IsDownloading = false;
        }

        public virtual void Dispose()
        {
            // Disposing is the same as cancelling, so it also calls StopDownloadAsync.
            CancelAsync();
        }

        /// <summary>
        /// The size the server reports for the element's URL, from a HEAD request.
        /// </summary>
        protected long GetFileSize(DownloadElement element)
        {
            // A HEAD request, 10 s timeout and no keep-alive, so no body is fetched. Network
            // errors from GetResponse reach the caller, and a server that sends no length gives
            // ContentLength -1.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(element.URL);
            request.Method = "HEAD";
            request.Timeout = 10000;
            request.KeepAlive = false;
            using (WebResponse response = request.GetResponse())
            {
                return response.ContentLength;
            }
        }

        protected bool CheckFreeSpace(string filePath, long size)
        {
            // The check uses the drive root of the full path. For example, "C:\\media\\a.mp4"
            // checks C:\\, and free space equal to the size counts as enough.
            string root = Path.GetPathRoot(Path.GetFullPath(filePath));
            return new DriveInfo(root).AvailableFreeSpace >= size;
        }

        protected void RaiseProgressChangedEvent(DownloadElement arg) { if (ProgressChanged != null) ProgressChanged(arg); }
        protected void RaiseReadyToPlayEvent(DownloadElement arg) { if (ReadyToPlay != null) ReadyToPlay(arg); }
        /// <summary>
        /// This and the other terminal helpers clear IsDownloading before raising the event. The
        /// progress, ready and started helpers leave it unchanged.
        /// </summary>
        protected void RaiseCompletedEvent(DownloadElement arg) { IsDownloading = false; if (Completed != null) Completed(arg); }
        protected void RaiseDownloadingFail(DownloadElement arg) { IsDownloading = false; if (DownloadingFail != null) DownloadingFail(arg); }
        protected void RaiseInvalidMedia(DownloadElement arg) { IsDownloading = false; if (InvalidMedia != null) InvalidMedia(arg); }
        protected void RaiseReadyToPlayForSeek(DownloadElement arg, double position) { if (ReadyToPlayForSeek != null) ReadyToPlayForSeek(arg, position); }
        protected void RaiseDownloadStarted(DownloadElement arg) { if (DownloadStarted != null) DownloadStarted(arg); }
        protected void RaiseLackOfSpace(DownloadElement arg) { IsDownloading = false; if (LackOfSpace != null) LackOfSpace(arg); }
        protected void RaiseCanceledEvent(DownloadElement arg) { IsDownloading = false; if (Canceled != null) Canceled(arg); }
    }
}
