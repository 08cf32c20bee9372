/*
 * Downloads an ASF stream from the element's URL into a local file that is sized up front to the
 * reported length, in two phases. First it reads 4096-byte chunks and writes each one, until each
 * of four 16-byte patterns has turned up inside some chunk. The bytes read by then become
 * MetaDataSize, and DownloadStarted is raised. It then copies the rest, raising progress after
 * every chunk and ReadyToPlay once more than OffSet chunks have arrived, or at the end for short
 * files. A thread abort is only logged, any other exception raises DownloadingFail, and the
 * finally block closes the file, the network stream and the client.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Runtime.InteropServices;

namespace AllShare.Media.Net.Streaming
{
    internal class ASFDownloader : StreamDownloaderBase
    {
        private static readonly byte[] asf_header = new byte[] { 
            0x30, 0x26, 0xB2, 0x75, 0x8E, 0x66, 0xCF, 0x11, 
            0xA6, 0xD9, 0x00, 0xAA, 0x00, 0x62, 0xCE, 0x6C
        };
        private static readonly byte[] file_header = new byte[] { 
            0xA1, 0xDC, 0xAB, 0x8C, 0x47, 0xA9, 0xCF, 0x11, 
            0x8E, 0xE4, 0x00, 0xC0, 0x0C, 0x20, 0x53, 0x65
        };
        private static readonly byte[] stream_bitrate_property = new byte[] { 
            0xCE, 0x75, 0xF8, 0x7B, 0x8D, 0x46, 0xD1, 0x11, 
            0x8D, 0x82, 0x00, 0x60, 0x97, 0xC9, 0xA2, 0xB2
        };
        private static readonly byte[] data_header = new byte[] { 
            0x36, 0x26, 0xB2, 0x75, 0x8E, 0x66, 0xCF, 0x11, 
            0xA6, 0xD9, 0x00, 0xAA, 0x00, 0x62, 0xCE, 0x6C 
        };
        private static readonly Guid simple_index_header = new Guid(0x33000890u, 0xe5b1, 0x11cf, 0x89, 0xf4, 0x00, 0xa0, 0xc9, 0x03, 0x49, 0xcb);
        private static readonly Guid index_header = new Guid(0xd6e229d3, 0x35da, 0x11d1, 0x90, 0x34, 0x00, 0xa0, 0xc9, 0x03, 0x49, 0xbe);
        private static readonly Guid stream_header = new Guid(0xb7dc0791, 0xa9b7, 0x11cf, 0x8e, 0xe6, 0x00, 0xc0, 0x0c, 0x20, 0x53, 0x65);

        /// <summary>
        /// This is memcmp from the C runtime, given the two arrays' data and a byte count. A zero
        /// result means the first count bytes are equal.
        /// </summary>
        [DllImport("msvcrt.dll")]
        private static extern IntPtr memcmp(byte[] b1, byte[] b2, IntPtr count);

        protected override void StreamDownload()
        {
            WebClient downClient = null;
            Stream downStream = null;
            Stream localStream = null;

            // Starts from zero because this path writes the file in order from its first byte.
            Element.CurrentDownloadPosition = 0;

            try
            {
                downClient = new DLNAWebClient();
                Console.WriteLine("[DOWN] 연결시도 (Download Socket 생성)");
                downStream = downClient.OpenRead(new Uri(Element.URL));
                Console.WriteLine("[DOWN] 연결완료 (Read Stream 생성)");

                Element.OriginFileSize = GetFileSize(Element);

                // When space is short, only the lack-of-space event is raised and the local file
                // is never opened.
                if (!CheckFreeSpace(Element.FilePath, Element.OriginFileSize))
                {
                    RaiseLackOfSpace(Element);
                    return;
                }

                byte[] byteBuffer = new byte[BUFFSIZE];

                int readed;
                bool isAsfHeader = false,
                    isSimpleIndexHeader = false,
                    isStreamBitRateHeader = false,
                    isDataHeader = false;

                localStream = new FileStream(Element.FilePath,
                    FileMode.OpenOrCreate,
                    FileAccess.ReadWrite,
                    FileShare.ReadWrite);
                // Sizing the file to its full length lets a later seek write at any offset before
                // the bytes in between exist.
                localStream.SetLength(Element.OriginFileSize);

                Console.WriteLine("[DOWN] 파일 생성 (Write Stream 생성)");
                // The non-short-circuit & ends the loop only when all four flags are set, and if
                // the stream runs out first the media is reported invalid. Each flag is tested
                // against one chunk, so a pattern is found only when it lies wholly inside a
                // single read.
                while (!(isAsfHeader & isSimpleIndexHeader & isStreamBitRateHeader & isDataHeader))
                {
                    if ((readed = downStream.Read(byteBuffer, 0, byteBuffer.Length)) <= 0)
                    {
                        RaiseInvalidMedia(Element);
                        return;
                    }

                    localStream.Write(byteBuffer, 0, readed);
                    Element.CurrentDownloadPosition += readed;

                    // Once a flag is true, its pattern is not searched for again.
                    if (!isAsfHeader) isAsfHeader = MemCmp(byteBuffer, asf_header);
                    if (!isSimpleIndexHeader) isSimpleIndexHeader = MemCmp(byteBuffer, file_header);
                    if (!isStreamBitRateHeader) isStreamBitRateHeader = MemCmp(byteBuffer, stream_bitrate_property);
                    if (!isDataHeader) isDataHeader = MemCmp(byteBuffer, data_header);
                }

                // Counts the bytes read up to and including the chunk where the last pattern was
                // found, for example 12288 when that was the third full 4096-byte read.
                Element.MetaDataSize = (int)Element.CurrentDownloadPosition;
                Console.WriteLine("[DOWN] 헤더와 태그를 모두 읽음 : " + Element.MetaDataSize);

                RaiseDownloadStarted(Element);

                int received;
                int receviedCnt = 0;
                bool readyPlay = false;

                while ((received = downStream.Read(byteBuffer, 0, byteBuffer.Length)) > 0)
                {
                    localStream.Write(byteBuffer, 0, received);
                    Element.CurrentDownloadPosition += received;

                    RaiseProgressChangedEvent(Element);

                    // The count is checked before it is incremented, so with OffSet 150 the event
                    // fires on the 152nd read after the header.
                    if (!readyPlay && receviedCnt > Element.OffSet)
                    {
                        readyPlay = true;
                        RaiseReadyToPlayEvent(Element);
                    }

                    receviedCnt++;
                }

                Element.AllDownloaded = true;
                // A file that ends before the threshold is still reported ready once, before
                // completion.
                if (!readyPlay)
                {
                    RaiseReadyToPlayEvent(Element);
                    readyPlay = true;
                }

                RaiseCompletedEvent(Element);
            }
            catch (ThreadAbortException)
            {
                // An aborted thread is only logged, and no failure event follows.
                Console.WriteLine("[DOWN] 사용자가 다운로드 중단");
            }
            catch (Exception e)
            {
                Console.WriteLine("[DOWN] [ERROR] " + e.Message);
                RaiseDownloadingFail(Element);
            }
            finally
            {
                if (localStream != null)
                {
                    localStream.Close();
                    localStream.Dispose();
                    localStream = null;
                    Console.WriteLine("[DOWN] Write Stream 종료");
                }
                if (downStream != null)
                {
                    downStream.Close();
                    downStream.Dispose();
                    downStream = null;
                    Console.WriteLine("[DOWN] Read Stream 종료");
                }
                if (downClient != null)
                {
                    downClient.Dispose();
                    Console.WriteLine("[DOWN] Download Socket 종료");
                }
            }
        }

        private byte _checkByte;
        /// <summary>
        /// Returns true if b2 occurs anywhere in b1. Each position holding b2's first byte is
        /// copied out to b2's length and compared. The first candidate too close to the end to fit
        /// returns false, since later ones fit even less. Exceptions are logged and count as no
        /// match.
        /// </summary>
        private bool MemCmp(byte[] b1, byte[] b2)
        {
            try
            {
                _checkByte = b2[0];

                int i = 0;
                foreach (byte b in b1)
                {
                    if (b.Equals(_checkByte))
                    {
                        byte[] tempByte = new byte[b2.Length];
                        for (int j = 0; j < b2.Length; j++)
                        {

                            if (b1.Length > i + j)
                            {
                                tempByte[j] = b1[i + j];
                            }
                            else
                            {
                                return false;
                            }
                        }

                        IntPtr result = memcmp(tempByte, b2, new IntPtr(b2.Length));

                        if (result == IntPtr.Zero)
                        {
                            return true;
                        }
                    }

                    i++;
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            return false;
        }


        private bool CheckASFHeader()
        {
            Console.WriteLine("[DOWN] ASF 파일");
            return true;
        }

        public ASFDownloader()
        {
        }
    }

}
