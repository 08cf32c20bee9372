/*
 * Downloads a video over HTTP into a local file that is sized to the full length first, so a
 * player can start on it before the download ends. StreamDownload first writes the last 5% at its
 * own offset, then fills the file from byte 0, raising ready-to-play at 5% received and progress
 * events after that. SetPosition either reports a seek as playable at once, or starts StreamJump
 * on a new thread that writes into the same file from the chosen byte. StartPos, IsDownloading and
 * Element.CurrentDownloadPosition are shared between the calling thread and the download threads,
 * and SetPosition reads them under LockObject. MemCmp searches one byte array for another.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using AllShare.Media.CaptionParser;
using AllShare.Media.Util;

namespace AllShare.Media.Net.Streaming
{
    /// <summary>
    /// 비디오 스트림 다운로더
    /// </summary>
    internal class VideoDownloader : StreamDownloaderBase
    {
        /// <summary>
        /// 비디오 스트림 다운로더 처리 Thread
        /// </summary>
        Thread streamThread;

        /// <summary>
        /// 이동하고 있는 offset
        /// </summary>
        private long StartPos;

        /// <summary>
        /// First byte of the pattern during MemCmp; because it is an instance field, concurrent
        /// MemCmp calls on one instance share it.
        /// </summary>
        byte _checkByte;

        // http://msdn.microsoft.com/en-us/library/8zdecwwf.aspx
        [DllImport("msvcrt.dll", EntryPoint = "memcmp")]
        private static extern IntPtr memcmp(byte[] b1, byte[] b2, IntPtr count);

        #region IStreamDownloader Member
        /// <summary>
        /// 다운로드 진행 처리
        /// </summary>
        protected override void StreamDownload()
        {
            // Declared outside the try so the finally block can close whatever was opened before
            // an error or an abort.
            System.Net.WebClient webClient = null;
            Stream webStream = null;
            Stream writeStream = null;

            Element.CurrentDownloadPosition = 0;

            try
            {
                // 전체 파일 크기를 알아낸다.
                Element.OriginFileSize = GetFileSize(Element);

                // 파일 용량 체크
                if (!CheckFreeSpace(Element.FilePath, Element.OriginFileSize))
                {
                    // Nothing is opened yet, so the finally block finds all three references null.
                    RaiseLackOfSpace(Element);
                    return;
                }

                // Counts bytes from both passes together, and the main pass stops on this total.
                long totalLength = 0;

                #region 선 다운로드 진행
                /* = 선 다운로드 시작 ======================================= */
                // 선 다운로드 지점
                long preDownPoint = (long)(Element.OriginFileSize * 0.95);

                Console.WriteLine("[DOWN] 준비단계 시작");
                // The pre-pass covers the last 5%: for 1,000,000 bytes, preDownPoint is 950,000
                // and the client is created with that offset.
                webClient = new DLNAWebClient(preDownPoint);
                webStream = webClient.OpenRead(new Uri(Element.URL));
                writeStream = new FileStream(Element.FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                // The file gets its final length up front so the tail can be written at its real
                // offset before the head exists.
                writeStream.SetLength(Element.OriginFileSize);

                Console.WriteLine("[DOWN] 파일 생성 (Write Stream 생성)");

                writeStream.Seek(preDownPoint, SeekOrigin.Begin);

                byte[] bufferTmp = new byte[BUFFSIZE];

                int readLength = 0;
                while ((readLength = webStream.Read(bufferTmp, 0, bufferTmp.Length)) > 0)
                {
                    writeStream.Write(bufferTmp, 0, readLength);
                    totalLength += readLength;
                }

                Console.WriteLine("[DOWN] 준비단계 완료");
                // The tail pass is closed before a second connection and file stream are opened
                // for the main pass.
                writeStream.Flush();
                writeStream.Close();
                writeStream.Dispose();
                webStream.Close();
                webStream.Dispose();

                webClient.Dispose();

                /* = 선 다운로드 끝 ========================================== */
                #endregion

                webClient = new DLNAWebClient();

                Console.WriteLine("[DOWN] 연결시도 (Download Socket 생성)");
                webStream = webClient.OpenRead(new Uri(Element.URL));
                Console.WriteLine("[DOWN] 연결완료 (Read Stream 생성)");
                byte[] buffer = new byte[BUFFSIZE];

                writeStream = new FileStream(Element.FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                // The main pass writes from byte 0 over the preallocated area.
                writeStream.Seek(0, SeekOrigin.Begin);

                readLength = 0;

                RaiseDownloadStarted(Element);

                bool isReadyRaised = false;

                while ((readLength = webStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    writeStream.Write(buffer, 0, readLength);
                    // Flushing each chunk lets a reader that opens the file with shared access see
                    // the bytes written so far.
                    writeStream.Flush();
                    totalLength += readLength;


                    Element.CurrentDownloadPosition += readLength;

                    // Ready-to-play is raised once, when ReceivedPercent first reaches 0.05;
                    // progress events are held back until then.
                    if (!isReadyRaised && Element.ReceivedPercent >= 0.05)
                    {
                        isReadyRaised = true;
                        RaiseReadyToPlayEvent(Element);
                    }

                    if (isReadyRaised)
                    {
                        RaiseProgressChangedEvent(Element);
                    }

                    // totalLength includes the tail pass, so for 1,000,000 bytes the loop stops
                    // after 950,000 main-pass bytes, where the tail already written begins.
                    if (totalLength >= Element.OriginFileSize)
                    {
                        Element.CurrentDownloadPosition = Element.OriginFileSize;
                        RaiseProgressChangedEvent(Element);

                        break;
                    }
                }

                Element.AllDownloaded = true;

                // A stream that ends before reaching 5% still gets one ready event before
                // completion.
                if (!isReadyRaised)
                {
                    RaiseReadyToPlayEvent(Element);
                    isReadyRaised = true;
                }

                RaiseCompletedEvent(Element);
            }
            catch (ThreadAbortException)
            {
                // Raised by Abort in StopDownloadAsync; no fail event is sent, and the finally
                // block still closes the streams.
                Console.WriteLine("[DOWN] 사용자가 다운로드 중단");
            }
            catch (Exception ex)
            {
                Console.WriteLine("[DOWN] [ERROR] " + ex.Message);
                RaiseDownloadingFail(Element);
            }
            finally
            {
                if (writeStream != null)
                {
                    writeStream.Close();
                    writeStream.Dispose();
                    writeStream = null;
                    Console.WriteLine("[DOWN] Write Stream 종료");
                }
                if (webStream != null)
                {
                    webStream.Close();
                    webStream.Dispose();
                    webStream = null;
                    Console.WriteLine("[DOWN] Read Stream 종료");
                }
                if (webClient != null)
                {
                    webClient.Dispose();
                    Console.WriteLine("[DOWN] Download Socket 종료");
                }
            }
        }

        /// <summary>
        /// position is a fraction of the file from 0 to 1. The lock keeps a range check and the
        /// restart that may follow it from overlapping with another seek.
        /// </summary>
        public override void SetPosition(double position)
        {
            lock (LockObject)
            {
                try
                {

                    // 플레이 위치를 조정한다.

                    // if position에 해당하는 byte가 다운로드 되어 있으면.
                    long seekPos = (long)Math.Ceiling(Element.OriginFileSize * position);
                    // position is a 0..1 fraction of the file size, rounded up to a byte. For
                    // example, 0.4 of 1,000,000 gives 400,000. If that byte lies between StartPos
                    // and the downloaded position, and that download still runs or reached the
                    // end, playback seeks at once. Otherwise the download restarts from that byte.
                    if (StartPos <= seekPos && seekPos <= (Element.CurrentDownloadPosition) &&
                        (IsDownloading || Element.CurrentDownloadPosition >= Element.OriginFileSize))
                    {
                        // The bytes are already on disk, so only the seek event is raised and no
                        // new connection is made.
                        RaiseReadyToPlayForSeek(Element, position);
                    }
                    else
                    {
                        Element.NeverSeeked = false;
                        // 현재 다운로드 중인 스레드를 종료하고 해당되는 시점부터 다시 다운로드 시작.
                        ElementDownloadAsync(Element, seekPos);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Aborting the thread throws ThreadAbortException inside StreamJump, whose finally block
        /// closes its file and connection; the canceled event is raised after that.
        /// </summary>
        protected override void StopDownloadAsync()
        {
            try
            {
                if (streamThread != null)
                {
                    Console.WriteLine("[DOWN] " + streamThread.Name + " Thread 종료");
                    streamThread.Abort();
                    streamThread = null;
                    RaiseCanceledEvent(Element);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }
        #endregion

        private void ElementDownloadAsync(DownloadElement arg, long position)
        {
            // Only one thread writes the file at a time; the first download and any running jump
            // thread are stopped before a new one starts.
            CancelAsync();

            // A background thread does not keep the process alive; its Name appears in the stop
            // log.
            streamThread = new Thread(new ParameterizedThreadStart(StreamJump));
            streamThread.IsBackground = true;
            streamThread.Name = "StreamJumpThread";

            streamThread.Start(position);
        }

        /// <summary>
        /// StartPos is set first so that SetPosition's range check uses this run's lower bound.
        /// </summary>
        private void StreamJump(object position)
        {
            StartPos = (long)position;
            IsDownloading = true;

            DLNAWebClient webClient = null;
            Stream webStream = null;
            Stream writeStream = null;

            long start = (long)position;

            try
            {
                Console.WriteLine("[DOWN] SetPosition 시작");
                // The client is created with the start offset, and the file is written from the
                // same offset.
                webClient = new DLNAWebClient(start);

                webStream = webClient.OpenRead(new Uri(Element.URL));
                writeStream = new FileStream(Element.FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                writeStream.Seek(start, SeekOrigin.Begin);

                byte[] bufferTmp = new byte[BUFFSIZE];
                int readLength = 0;

                bool isReadyRaised = false;
                // CurrentDownloadPosition now marks the upper end of the range written from
                // StartPos, not bytes counted from 0.
                Element.CurrentDownloadPosition = start;

                // Starting fraction of the file. Starting at 400,000 of 1,000,000 gives 0.4, so
                // the seek becomes playable once ReceivedPercent exceeds 0.45.
                double prePosition = ((double)Element.CurrentDownloadPosition / (double)Element.OriginFileSize);
                while ((readLength = webStream.Read(bufferTmp, 0, bufferTmp.Length)) > 0)
                {
                    writeStream.Write(bufferTmp, 0, readLength);
                    Element.CurrentDownloadPosition += readLength;
                    // Unlike the main pass, progress is raised for every chunk, even before ready.
                    RaiseProgressChangedEvent(Element);
                    if (!isReadyRaised && Element.ReceivedPercent > prePosition + 0.05)
                    {
                        RaiseReadyToPlayForSeek(Element, (double)start / (double)Element.OriginFileSize);
                        isReadyRaised = true;
                    }
                }
                // A remainder shorter than the 5% margin still gets its seek event before
                // completion.
                if (!isReadyRaised)
                {
                    RaiseReadyToPlayForSeek(Element, (double)start / (double)Element.OriginFileSize);
                    isReadyRaised = true;
                }
                Console.WriteLine("[DOWN] SetPosition 완료");
                // Completion follows the end of the server stream; the byte count is not checked
                // against the file size.
                RaiseCompletedEvent(Element);
            }
            catch (ThreadAbortException)
            {
                Console.WriteLine("[DOWN] 다운로드 중단");
            }
            catch (Exception ex)
            {
                Console.WriteLine("[DOWN] SetPosition 오류발생" + ex.Message);
                RaiseDownloadingFail(Element);
            }
            finally
            {
                if (webStream != null)
                {
                    webStream.Close();
                    webStream.Dispose();
                    webStream = null;
                    Console.WriteLine("[DOWN][POS] Read Stream 종료");
                }
                if (writeStream != null)
                {
                    writeStream.Close();
                    writeStream.Dispose();
                    writeStream = null;
                    Console.WriteLine("[DOWN][POS] Write Stream 종료");
                }
                if (webClient != null)
                {
                    webClient.Dispose();
                    webClient = null;
                    Console.WriteLine("[DOWN][POS] Download Socket 종료");
                }
            }
        }

        /// <summary>
        /// 인수로 입력받은 Byte[]과 또 다른 Byte[]을 비교
        /// </summary>
        /// <param name="b1">원본 Byte[]</param>
        /// <param name="b2">비교할 Byte[]</param>
        /// <returns></returns>
        public bool MemCmp(byte[] b1, byte[] b2)
        {
            // Each byte of b1 equal to b2[0] starts a candidate. b2.Length bytes are copied from
            // there and compared with memcmp. For b1 {1,2,3,2,4} and b2 {2,4}, the candidate at 1
            // gives {2,3} and fails, and the one at 3 gives {2,4} and returns true.
            try
            {
                // An empty or null b2 throws here, which the catch turns into false.
                _checkByte = b2[0];
                int gap = 0;
                byte[] tmpbyte;

                foreach (byte bt in b1)
                {
                    if (bt.Equals(_checkByte))
                    {
                        tmpbyte = new byte[b2.Length];
                        for (int i = 0; i < b2.Length; i++)
                        {
                            if (b1.Length > gap + i)
                            {
                                tmpbyte[i] = b1[gap + i];
                            }
                            else
                            {
                                // A candidate that runs past the end of b1 ends the search, since
                                // every later candidate would run past as well.
                                return false;
                            }
                        }

                        if (memcmp(tmpbyte, b2, new IntPtr(b2.Length)) == IntPtr.Zero)
                        {
                            return true;
                        }
                    }
                    // gap is the index in b1 of the current byte.
                    gap++;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return false;
        }
    }
}
