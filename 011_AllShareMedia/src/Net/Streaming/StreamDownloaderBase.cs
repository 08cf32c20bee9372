/*
 * Adds seeking to the stream downloaders. A seek either plays from bytes already in the local file
 * or restarts the download from the target byte on a background thread. SetPosition and StreamJump
 * share StartPos, the offset where the latest jump began, while the element's
 * CurrentDownloadPosition marks how far the file has been filled since then. StreamJump writes
 * into the same file at its own offset and reports the seek ready after about BUFFTIME seconds of
 * data at the element's bitrate.
 */
using System;
using System.IO;
using System.Threading;

namespace AllShare.Media.Net.Streaming
{
    internal abstract class StreamDownloaderBase : DownloaderBase
    {
        /// <summary>
        /// Seconds of data to gather before a seek plays. AudioStreamPlayer also waits for this
        /// lead when resuming.
        /// </summary>
        public static int BUFFTIME = 5;
        protected const int BUFFSIZE = 4096;
        private Thread streamThread;
        /// <summary>
        /// The offset where the latest jump started. It is zero until the first jump, so the first
        /// download's range counts from the start of the file.
        /// </summary>
        private long StartPos;

        protected abstract override void StreamDownload();

        public override void SetPosition(double position)
        {
            // Serializes seeks on LockObject, so the range check and the thread restart happen
            // together.
            lock (LockObject)
            {
                try
                {
                    // The rate times the size, rounded up: 0.25 of 1,000,000 bytes is byte 250000.
                    long startPos = (long)(System.Math.Ceiling(Element.OriginFileSize * position));

                    // If the target lies inside the range already downloaded since the last
                    // restart, and that download still runs or reached the end, the player seeks
                    // into the file without downloading again. After a cancel (a Stop) the
                    // download starts again from the target.
                    if (this.StartPos <= startPos && startPos <= Element.CurrentDownloadPosition &&
                        (IsDownloading || Element.CurrentDownloadPosition >= Element.OriginFileSize))
                    {
                        RaiseReadyToPlayForSeek(Element, position);
                    }
                    else
                    {
                        Element.NeverSeeked = false;

                        ElementDownloadAsync(Element, startPos);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        private void ElementDownloadAsync(DownloadElement arg, long position)
        {
            // Only one download thread may write the file, so the first download and any running
            // jump are aborted first.
            CancelAsync();

            streamThread = new Thread(StreamJump);
            streamThread.IsBackground = true;
            streamThread.Name = "StreamJumpThread";
            // The start byte is passed as the thread argument and becomes StartPos.
            streamThread.Start(position);
        }

        protected override void StopDownloadAsync()
        {
            try
            {
                if (this.streamThread != null)
                {
                    Console.WriteLine("[DOWN] " + this.streamThread.Name + " Thread 종료");
                    // The abort lands in the thread's ThreadAbortException handler, which only
                    // logs, and its finally block still closes the streams.
                    this.streamThread.Abort();
                    streamThread = null;
                    // Canceled is raised only when a jump thread existed. The reference is cleared
                    // first, so a second stop does nothing.
                    RaiseCanceledEvent(Element);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /**
         * 스트리밍 방식을 위한 함수
         * */
        private void StreamJump(Object position)
        {
            StartPos = (long)position;
            IsDownloading = true;

            DLNAWebClient downClient = null;
            Stream downStream = null;
            Stream fileStream = null;

            long totalDownloaded = 0;
            // The number of bytes to gather before the seek plays: at 128000 bits per second and
            // BUFFTIME 5, this is 80000.
            long bytesToBuffer = BUFFTIME * Element.Bitrate / 8;
            if (bytesToBuffer == 0)
            {      //비트레이트를 읽을 수 없는 경우 256kbps 로 고정
                bytesToBuffer = BUFFTIME * 256000 / 8;
            }

            long position_long = (long)position;
            try
            {
                Console.WriteLine("[DOWN] SetPosition 시작");
                // The client is given the start offset, and the file is written from that same
                // offset, so downloaded bytes land at their own place in the file.
                downClient = new DLNAWebClient(position_long);
                downStream = downClient.OpenRead(new Uri(Element.URL));

                fileStream = new FileStream(Element.FilePath,
                    FileMode.OpenOrCreate,
                    FileAccess.ReadWrite,
                    FileShare.ReadWrite);

                fileStream.Seek(position_long, SeekOrigin.Begin);

                byte[] byteBuffer = new byte[BUFFSIZE];

                int readed;
                bool isReadyPlay = false;

                // Progress now counts from the jump target, which moves the right end of the range
                // that SetPosition checks.
                Element.CurrentDownloadPosition = position_long;

                while ((readed = downStream.Read(byteBuffer, 0, byteBuffer.Length)) > 0)
                {
                    fileStream.Write(byteBuffer, 0, readed);
                    totalDownloaded += readed;

                    Element.CurrentDownloadPosition += readed;
                    RaiseProgressChangedEvent(Element);

                    // The seek is reported ready once, after the buffer amount has arrived. If the
                    // stream ends first, it is reported ready at its end.
                    if (!isReadyPlay && totalDownloaded > bytesToBuffer)
                    {
                        // The ready position is the start byte over the file size. It can differ
                        // slightly from the requested rate because that byte was rounded up.
                        RaiseReadyToPlayForSeek(Element, (double)position_long / Element.OriginFileSize);
                        isReadyPlay = true;
                    }
                }
                if (!isReadyPlay)
                {
                    RaiseReadyToPlayForSeek(Element, (double)position_long / Element.OriginFileSize);
                }
                Console.WriteLine("[DOWN] SetPosition 완료");

                // Completion is raised even though this run fetched only the part from the target
                // onward.
                RaiseCompletedEvent(Element);
            }
            catch (ThreadAbortException)
            {
                Console.WriteLine("[DOWN] 다운로드 중단");
            }
            catch (Exception e)
            {
                Console.WriteLine("[DOWN] SetPosition 오류발생" + e.Message);
                RaiseDownloadingFail(Element);
            }
            finally
            {
                if (downStream != null)
                {
                    downStream.Close();
                    downStream.Dispose();
                    downStream = null;
                    Console.WriteLine("[DOWN][POS] Read Stream 종료");
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                    fileStream = null;
                    Console.WriteLine("[DOWN][POS] Write Stream 종료");
                }
                if (downClient != null)
                {
                    downClient.Dispose();
                    downClient = null;
                    Console.WriteLine("[DOWN][POS] Download Socket 종료");
                }
            }
        }

    }
}
