/*
 * Image player for remote media: it downloads the image to a local .jpg under DownloadPath and
 * then plays it like a local image. InjectMedia starts an asynchronous download and sets
 * BUFFERING; progress events move Buffering from 0 to 1, and the completion event stores the local
 * path in Tag and sets INJECTED. PlayMedia reports success while still buffering without starting
 * playback. Stop cancels the download, and Eject queues the downloaded file for deletion.
 */
using System;
using AllShare.Media.Net;
using System.ComponentModel;
using System.IO;
using System.Net;
using DLNA.Media;
using AllShare.Media.MediaUtils;
using DLNA;

namespace AllShare.Media.Player
{
    public class ImageStreamPlayer : ImagePlayer
    {
        /// <summary>
        /// Replaced on every InjectMedia; only the latest client keeps handlers attached.
        /// </summary>
        private DLNAWebClient downloader = null;
        private String filePath;

        private String DownloadPath;

        public ImageStreamPlayer(String downloadPath, double playInterval)
            : base(playInterval)
        {
            this.Volume = 1;
            this.State = PlayerState.EJECTED;
            Type = PlayerType.STREAM;
            DownloadPath = downloadPath;
        }

        protected override bool InjectMedia(DlnaMedia media)
        {
            Buffering = 0;
            // Handlers are detached before disposal so events from the old download cannot change
            // the state or Tag of the newly injected media.
            if (downloader != null)
            {
                downloader.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(downloader_DownloadProgressChanged);
                downloader.DownloadFileCompleted -= new AsyncCompletedEventHandler(downloader_DownloadFileCompleted);
                downloader.Dispose();
            }

            // The local name is the cleaned title plus .jpg, so two media whose cleaned titles
            // match share one file path.
            String strippedFileName = Utils.RemvInvldCharForFileName(media.Title);

            filePath = Path.Combine(DownloadPath, strippedFileName + ".jpg");

            // A failure to create the directory is only logged, and the download is still started.
            if (!Directory.Exists(DownloadPath))
            {
                try
                {
                    Directory.CreateDirectory(DownloadPath);
                }
                catch
                {
                    Win32.OutputDebugString("Can not create download directory!");
                }
            }

            MediaUri = media;
            downloader = new DLNAWebClient();
            downloader.DownloadProgressChanged += new DownloadProgressChangedEventHandler(downloader_DownloadProgressChanged);
            downloader.DownloadFileCompleted += new AsyncCompletedEventHandler(downloader_DownloadFileCompleted);
            // The Uri constructor throws UriFormatException when the original URL is not a valid
            // absolute URI.
            downloader.DownloadFileAsync(new Uri(media.OriginalMedia.URL), filePath);

            Console.WriteLine("[DOWN] 이미지 다운로드 시작");
            State = PlayerState.BUFFERING;
            return true;
        }

        protected override bool PlayMedia()
        {
            // While the download is running, Play succeeds but leaves the state at BUFFERING.
            if (State == PlayerState.BUFFERING) return true;

            if (File.Exists(filePath))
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

        protected override bool StopMedia()
        {
            // This needs a prior InjectMedia, because downloader is null until then.
            downloader.CancelAsync();
            return base.StopMedia();
        }

        protected override bool EjectMedia()
        {
            bool result = base.EjectMedia();
            Utils.RemoveFileAsync(filePath, 3);
            return result;
        }

        private void downloader_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, so 45 becomes 0.45.
            Buffering = e.ProgressPercentage / 100.0;
            Console.WriteLine("[DOWN] 버퍼링 : " + Buffering);
        }

        private void downloader_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A cancelled download leaves the state and Tag unchanged.
            if (e.Cancelled)
            {
                return;
            }

            // On failure the state stays BUFFERING, and the error is reported through Error and
            // the error event.
            if (e.Error != null)
            {
                String errorMsg = e.Error.ToString();
                if (e.Error.InnerException != null)
                {
                    String innerErrorMsg = e.Error.InnerException.ToString();
                }
                this.Error = ErrorCode.DOWNLOAD_FAIL;
                OnErrorOccuredEventRaise(Error);

                return;
            }

            // Tag points at the local file only after a successful download.
            MediaUri.Tag = filePath;

            State = PlayerState.INJECTED;
            Console.WriteLine("[DOWN] 완료");
        }

        /// <summary>
        /// Because this hides rather than overrides, it runs only when called through an
        /// ImageStreamPlayer reference; a call through an ImagePlayer reference does not release
        /// the downloader.
        /// </summary>
        new public void Dispose()
        {
            base.Dispose();
            if (downloader != null)
            {
                downloader.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(downloader_DownloadProgressChanged);
                downloader.DownloadFileCompleted -= new AsyncCompletedEventHandler(downloader_DownloadFileCompleted);
                downloader.Dispose();
                downloader = null;
            }
        }
    }
}
