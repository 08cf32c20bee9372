/*
 * Plays audio while it is still downloading: injecting a medium starts a download into a file
 * under the download folder, and the downloader's events drive playback. ReadyToPlay hands the
 * file to the BASS manager and starts playback if Play was requested while buffering. Each
 * progress event turns the downloaded share into a playable time, then pauses or resumes to keep a
 * lead. A seek pauses, asks the downloader for the byte range and resumes in the seek callback.
 * State, PausedByBufferring and the reserved volume are shared between the player calls and these
 * callbacks.
 */
using System;
using System.IO;
using System.Threading;
using AllShare.Media.Net;
using AllShare.Media.MediaUtils;
using DLNA.Media;

namespace AllShare.Media.Player
{
    public class AudioStreamPlayer : AudioPlayer
    {
        private DownloaderBase downloader;
        private DownloadElement element;
        private string filePath;
        private string DownloadPath;
        /// <summary>
        /// Set when a volume change fails during a download, and applied once the source is set.
        /// </summary>
        private bool IsVolumeReserved;
        private double ReservedVolume;
        /// <summary>
        /// True while Play has been requested but must wait for data. The ready and buffering
        /// checks then start playback.
        /// </summary>
        private bool PausedByBufferring;

        public AudioStreamPlayer(string downloadPath)
        {
            this.Volume = 1.0;
            this.State = PlayerState.EJECTED;
            this.Type = PlayerType.STREAM;

            this.DownloadPath = downloadPath;
        }

        protected override bool InjectMedia(DlnaMedia media)
        {
            this.MediaUri = media;

            // The player starts in BUFFERING with nothing buffered until ReadyToPlay arrives.
            this.Buffering = 0.0;
            this.State = PlayerState.BUFFERING;
            this.PausedByBufferring = false;

            // The previous downloader's handlers are removed before it is disposed, so a re-inject
            // gets no events from the old download.
            if (downloader != null)
            {
                downloader.ProgressChanged -= new DownloaderBase.DownloadinProgressChanged(downloader_ProgressChanged);
                downloader.ReadyToPlay -= new DownloaderBase.DownloadReadyToPlay(downloader_ReadyToPlay);
                downloader.Completed -= new DownloaderBase.DownloadCompleted(downloader_Completed);
                downloader.DownloadingFail -= new DownloaderBase.DownloadFail(downloader_DownloadingFail);
                downloader.ReadyToPlayForSeek -= new DownloaderBase.DownloadReadyToPalyForSeek(downloader_ReadyToPlayForSeek);
                downloader.Dispose();
            }

            string tmpStr = Utils.RemvInvldCharForFileName(media.Title);
            // The file always gets the .mp3 name and is fetched with the MPEG downloader, whatever
            // the source format.
            filePath = Path.Combine(this.DownloadPath, tmpStr + ".mp3");

            if (!Directory.Exists(DownloadPath))
            {
                // A failure to create the folder is only logged.
                try
                {
                    Directory.CreateDirectory(DownloadPath);
                }
                catch
                {
                    Win32.OutputDebugString("Can not create download directory!");
                }
            }

            downloader = DownloaderBase.Create(DownloadElement.EncodeType.MPEG);
            downloader.ProgressChanged += new DownloaderBase.DownloadinProgressChanged(downloader_ProgressChanged);
            downloader.ReadyToPlay += new DownloaderBase.DownloadReadyToPlay(downloader_ReadyToPlay);
            downloader.Completed += new DownloaderBase.DownloadCompleted(downloader_Completed);
            downloader.DownloadingFail += new DownloaderBase.DownloadFail(downloader_DownloadingFail);
            downloader.InvalidMedia += new DownloaderBase.InvalidMediaDele(downloader_InvalidMedia);
            downloader.ReadyToPlayForSeek += new DownloaderBase.DownloadReadyToPalyForSeek(downloader_ReadyToPlayForSeek);
            
            element = new DownloadElement(MediaUri.OriginalMedia.URL, filePath, MediaType.AUDIO);
            downloader.DownloadAsync(element);

            return true;
        }

        private void downloader_DownloadingFail(DownloadElement arg)
        {
            short err = (short)ErrorCode.NETWORK_ERR;
            // The error is raised from a pool thread. It is passed as the code's text and parsed
            // back in EventRaiseProc.
            ThreadPool.QueueUserWorkItem(new WaitCallback(EventRaiseProc), err.ToString());
        }

        void downloader_Completed(DownloadElement arg)
        {
            
        }

        void downloader_InvalidMedia(DownloadElement arg)
        {
            short err = (short)ErrorCode.NOT_SUPPORTED_MEDIA;
            ThreadPool.QueueUserWorkItem(new WaitCallback(EventRaiseProc), err.ToString());
        }

        private void EventRaiseProc(Object arg)
        {
            String errCode = arg as String;

            ErrorCode err = (ErrorCode)Convert.ToInt16(errCode);
            base.OnErrorOccuredEventRaise(err);
        }



        /// <summary>
        /// While buffering, Play is accepted but does nothing; CheckOverBuffering or the seek
        /// callback starts playback once enough data exists. Stop cancels the download, so Play
        /// after a Stop that left the file incomplete downloads it again as Inject does and
        /// buffers first.
        /// </summary>
        protected override bool PlayMedia()
        {
            if (this.State == PlayerState.STOPPED && !this.element.AllDownloaded)
            {
                InjectMedia(this.MediaUri);
            }
            // The inject above leaves the state at BUFFERING, so after a re-inject this branch
            // only records the request.
            if (this.State == PlayerState.BUFFERING)
            {
                PausedByBufferring = true;
                return true;
            }
            if (string.IsNullOrEmpty(this.filePath))
            {
                return false;
            }
            // If BASS can't start, the medium is ejected and reported as unsupported.
            if (!this.bassManager.Play())
            {
                Eject();
                Error = ErrorCode.NOT_SUPPORTED_MEDIA;
                return false;
            }

            this.State = PlayerState.PLAYING;
            return true;
        }

        protected override bool EjectMedia()
        {
            if (bassManager.Eject())
            {
                this.downloader.Dispose();

                State = PlayerState.EJECTED;
                this.MediaUri = null;
                this.Buffering = 1.0;

                // The downloaded file is removed whether or not the eject succeeds.
                Utils.RemoveFileAsync(filePath, 3);
                
                return true;
            }
            else
            {
                this.Error = ErrorCode.UNKNOWN;
                Utils.RemoveFileAsync(filePath, 3);
                return false;
            }
        }

        protected override bool StopMedia()
        {
            this.downloader.CancelAsync();

            return base.StopMedia();
        }

        public void Dispose()
        {
            base.Dispose();
            if (this.downloader != null)
            {
                this.downloader.Dispose();
            }
        }

        protected override double GetVolume()
        {
            return _volume;
        }

        protected override bool SetVolume(double value)
        {
            // The base call fails until ReadyToPlay sets a source. During a download the value is
            // kept and reported as an error; otherwise the failure is ignored and true is
            // returned.
            if (!base.SetVolume(value))
            {
                if (downloader != null && downloader.IsDownloading)
                {
                    this.IsVolumeReserved = true;
                    this.ReservedVolume = value;
                    this.Error = ErrorCode.UNKNOWN;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Seeking only pauses and hands the byte position to the downloader. Playback resumes in
        /// downloader_ReadyToPlayForSeek. A seek to the very end ends the track at once, as in the
        /// local player, since there is nothing left to download or play.
        /// </summary>
        protected override bool SeekMediaByRate(double position)
        {
            if (position >= 1.0)
            {
                return base.SeekMediaByRate(position);
            }

            base.PauseMedia();

            // BUFFERING makes PlayMedia only record a play request until the seek callback resumes
            // playback.
            this.State = PlayerState.BUFFERING;
            this.Position = position;
            downloader.SetPosition(position);

            return true;
        }

        void downloader_ReadyToPlayForSeek(DownloadElement arg, double position)
        {
            // Calls the base methods directly, so the seek isn't sent to the downloader again and
            // the BUFFERING check in this class's PlayMedia is skipped.
            base.SeekMediaByRate(position);
            base.PlayMedia();
        }

        void downloader_ReadyToPlay(DownloadElement arg)
        {
            this.filePath = arg.FilePath;

            if (!bassManager.SetSource(filePath))
            {
                // When BASS rejects the source, the player is ejected, the BASS error is mapped to
                // a player error and reported, and the download is stopped.
                State = PlayerState.EJECTED;

                switch (bassManager.LastError)
                {
                    case Un4seen.Bass.BASSError.BASS_ERROR_INIT:
                        this.Error = ErrorCode.NONE_SPEAKER;
                        break;
                    case Un4seen.Bass.BASSError.BASS_ERROR_FILEFORM:
                        this.Error = ErrorCode.NOT_SUPPORTED_MEDIA;
                        break;

                    default:
                        this.Error = ErrorCode.UNKNOWN;
                        break;
                }

                OnErrorOccuredEventRaise(Error);


                downloader.CancelAsync();
                return;
            }

            // Leaving BUFFERING here is what lets the Play call below reach the BASS manager.
            State = PlayerState.INJECTED;

            if (this.IsVolumeReserved)
            {
                base.SetVolume(this.ReservedVolume);
                this.IsVolumeReserved = false;

                if (this.IsMute)
                {
                    this.IsMute = false;
                    this.Mute(true);
                }
            }

            if (PausedByBufferring)
            {
                PausedByBufferring = false;
                Play();
            }
        }

        void downloader_ProgressChanged(DownloadElement arg)
        {
            Buffering = arg.ReceivedPercent;

            // The playable length in Duration's units, scaled by the share of audio bytes after
            // the header. Duration 200, MetaDataSize 1000, size 101000 and position 51000 give 200
            // × 50000 / 100000 = 100.
            long cDuration = (long)(base.Duration * ((arg.CurrentDownloadPosition - (double)arg.MetaDataSize) / (double)(arg.OriginFileSize - (long)arg.MetaDataSize)));
            long bTime = base.GetCurrentPlayingTime();

            this.CheckOverBuffering(Duration, bTime, cDuration, 5);

        }

        /// <summary>
        /// Pauses when the downloaded time no longer runs ahead of the play time and the track
        /// isn't fully downloaded. Resumes once the lead reaches BUFFTIME or everything is
        /// downloaded.
        /// </summary>
        private void CheckOverBuffering(long duration, long playtime, long bufftime, long buffsec)
        {
            if (Duration <= 0)
            {
                return;
            }
            if (this.State == PlayerState.PLAYING)
            {

                if (bufftime - playtime <= 0 && bufftime < Duration)
                {
                    Pause();
                    State = PlayerState.BUFFERING;
                    PausedByBufferring = true;
                    Console.WriteLine("버퍼링이 5초 미만이라서 일시중지(버퍼링중)");
                }
            }
            else if (this.State == PlayerState.BUFFERING)
            {
                if (PausedByBufferring)
                {
                    if (bufftime - playtime >= Net.Streaming.StreamDownloaderBase.BUFFTIME || bufftime >= Duration)
                    {
                        // The state leaves BUFFERING first, because in that state PlayMedia only
                        // records the request.
                        State = PlayerState.PAUSED;
                        Play();
                        PausedByBufferring = false;
                        Console.WriteLine("버퍼링이 5초 이상이므로 재생");
                    }
                }
            }
        }
    }
}
