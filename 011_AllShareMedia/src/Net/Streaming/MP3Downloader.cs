/*
 * Streams an MP3 from the element's URL into a preallocated local file and reports progress
 * through the base class's raise methods. StreamDownload runs the whole job. It reads a 10-byte
 * block and checks it for an ID3v2 header, copies any tag, then reads four more bytes and gets a
 * bitrate from the first frame header using the bit-field helpers below. That bitrate decides how
 * many audio bytes must arrive before the ready-to-play event. Element is the shared state: its
 * download position, metadata size, bitrate and completion flag change as bytes are written, and
 * every exit path closes the streams and the client.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace AllShare.Media.Net.Streaming
{
    /// <summary>
    /// Adds MP3 header handling to StreamDownloaderBase; StreamDownload is the only override, and
    /// the private helpers below only parse byte arrays it hands them.
    /// </summary>
    class MP3Downloader : StreamDownloaderBase
    {
        #region Virtual Functions

        /// <summary>
        /// Runs start to finish on the calling thread, and the order is fixed because each step
        /// needs the bytes before it: header block, tag, frame header, then the bulk copy. The
        /// early returns for invalid media or lack of space still go through finally, so whatever
        /// was opened by then gets closed.
        /// </summary>
        protected override void StreamDownload()
        {
            // Declared outside try so that finally can close whatever was created before a failure
            // or an early return.
            WebClient    client = null;
            Stream writeStream = null;
            Stream  readStream = null;

            try
            {
                // Web Client 생성.
                client = new DLNAWebClient();
                System.Console.WriteLine("[DOWN] 연결시도 (Download Socket 생성)");

                // Stream 생성
                readStream = client.OpenRead(new Uri(this.Element.URL));
                System.Console.WriteLine("[DOWN] 연결완료 (Read Stream 생성)");

                // Ten bytes is the size of an ID3v2 header. When there is no tag, the same bytes
                // are the start of the first audio frame, and the bitrate is read from them
                // instead.
                byte[] sHeader = new byte[10];

                // The block is filled by repeated reads, so only a stream shorter than 10 bytes is
                // treated as invalid media.
                if (this.ReadFull(readStream, sHeader, sHeader.Length) < 10)
                {
                    RaiseInvalidMedia(this.Element);
                    return;
                }

                // Stays 0 when there is no ID3 header, so the tag copy below reads nothing.
                int sID3TagSize = 0;

                // ID3 Header 정보 체크. (Check Sync Word & ID3 Version : Max-Min, ID3 Header Flags : Max-Min)
                bool hasID3Header = this.CheckID3Header(sHeader);
                if (hasID3Header)
                {
                    // The size leaves out the 10 header bytes already read, so the tag copy reads
                    // exactly this many more bytes and stops at the first audio frame.
                    sID3TagSize = this.GetID3TagLength(sHeader);
                    System.Console.WriteLine("[DOWN] ID3 Header 크기 : " + sID3TagSize);
                }

                // The size is needed before the file is opened, both for the free-space check and
                // to preallocate the file.
                this.Element.OriginFileSize = this.GetFileSize(this.Element);

                //  파일용량 체크
                if (false == CheckFreeSpace(this.Element.FilePath, this.Element.OriginFileSize))
                {
                    RaiseLackOfSpace(this.Element);
                    return;
                }
                System.Console.WriteLine("[DOWN] 저장공간 체크 완료");

                // Stream 생성.
                writeStream = new FileStream(this.Element.FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

                // 파일용량 할당.
                writeStream.SetLength(this.Element.OriginFileSize);
                System.Console.WriteLine("[DOWN] 파일 생성 (Write Stream 생성)");

                // 처음 10바이트는 써서 생성을 한다
                writeStream.Write(sHeader, 0, sHeader.Length);
                this.Element.CurrentDownloadPosition += sHeader.Length;

                int sReadLen = 0;

                // ID3 Tag Size에 해당하는 데이터는 모두 가져와서 Write 해준다.
                byte[] data = new byte[BUFFSIZE];
                // Splits the tag into whole buffers plus a tail. For a 10000-byte tag and a
                // 4096-byte buffer, quarter is 2 and remainder is 1808. Reading exactly the tag
                // size leaves the next read aligned on the first frame header.
                int quarter = sID3TagSize / BUFFSIZE;
                int remainder = sID3TagSize - (quarter * BUFFSIZE);

                for (int i = 0; i < quarter; i++)
                {
                    sReadLen = this.ReadFull(readStream, data, data.Length);
                    // Each buffer is filled by repeated reads, so only an early end of stream
                    // copies fewer bytes than the tag size.
                    writeStream.Write(data, 0, sReadLen);
                    this.Element.CurrentDownloadPosition += sReadLen;
                }

                // With no tag, remainder is 0 and ReadFull returns 0 without touching the stream.
                sReadLen = this.ReadFull(readStream, data, remainder);
                writeStream.Write(data, 0, sReadLen);
                this.Element.CurrentDownloadPosition += remainder;

                // With an ID3 tag, MetaDataSize covers the 10-byte header plus the tag size;
                // without one it is 0. The first audio frame starts at this offset.
                this.Element.MetaDataSize = hasID3Header ? (int)this.Element.CurrentDownloadPosition : 0;
                // Example: a tag size of 257 gives a position and MetaDataSize of 10 + 257 = 267.
                System.Console.WriteLine("[DOWN] 헤더와 태그를 모두 읽음 : " + this.Element.MetaDataSize);

                // 첫 프레임 정보를 읽어온다
                sReadLen = this.ReadFull(readStream, data, 4);
                writeStream.Write(data, 0, sReadLen);
                this.Element.CurrentDownloadPosition += sReadLen;

                // Bitrate를 구한다 
                byte[] sFrame = hasID3Header ? data : sHeader;
                // Example: for header bytes FF FB 90, byte 1 gives version 3 and layer 1, and the
                // top nibble 9 of byte 2 gives 128000 bits per second.
                this.Element.Bitrate = this.GetBitRate(sFrame, this.GetMPEGVersionID(sFrame), this.GetLayerID(sFrame));

                long binfilePos;

                // Bytes to buffer before playback: BUFFTIME times the bytes per second, which is
                // bitrate / 8. At 128000 bits per second that is 16000 bytes for each unit of
                // BUFFTIME.
                binfilePos = (long)(StreamDownloaderBase.BUFFTIME * this.Element.Bitrate / 8);

                // A bitrate code of 0 yields 0 here. The threshold then becomes the whole file
                // size, so ready-to-play waits until the copy loop ends.
                if (binfilePos == 0)
                {
                    binfilePos = (long)(this.Element.OriginFileSize);
                }

                // 다운로드 시작 이벤트 발생
                RaiseDownloadStarted(this.Element);

                // temppos counts only the bytes copied in this loop, not the header, tag or frame
                // header already written.
                long temppos = 0;
                bool bReadyToPlayEvent = false;

                // 헤더로부터 MP3 Data 부분 Read & Write
                while ((sReadLen = readStream.Read(data, 0, data.Length)) > 0)
                {
                    writeStream.Write(data, 0, sReadLen);
                    this.Element.CurrentDownloadPosition += sReadLen;
                    // Raised once for every chunk, so handlers are called as often as Read returns
                    // data.
                    RaiseProgressChangedEvent(this.Element);

                    if (bReadyToPlayEvent == false)
                    {
                        // 버퍼링 크기를 넘으면 재생 준비 이벤트 발생
                        if (temppos > binfilePos)
                        {
                            bReadyToPlayEvent = true;
                            RaiseReadyToPlayEvent(this.Element);
                        }
                    }

                    temppos = temppos + sReadLen;
                }

                // Set before the final events, so handlers of ready-to-play and completed see the
                // download as finished.
                this.Element.AllDownloaded = true;

                // A short file that never crossed the threshold still gets exactly one
                // ready-to-play event, and it comes before completion.
                if(false == bReadyToPlayEvent)
                {
                    RaiseReadyToPlayEvent(Element);
                    bReadyToPlayEvent = true;
                }

                RaiseCompletedEvent(this.Element);
                System.Console.WriteLine("[DOWN] 다운로드 완료");

            }
            catch (ThreadAbortException ex)
            {
                System.Console.WriteLine("[DOWN] 다운로드 중단." + ex.Message);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("[DOWN] [ERROR] " + ex.Message);

                RaiseDownloadingFail(this.Element);
            }
            finally
            {
                // Disposing
                if (writeStream != null)
                {
                    writeStream.Close();
                    writeStream.Dispose();
                    writeStream = null;
                    System.Console.WriteLine("[DOWN] Write Stream 종료");
                }

                if (readStream != null)
                {
                    readStream.Close();
                    readStream.Dispose();
                    readStream = null;
                    System.Console.WriteLine("[DOWN] Read Stream 종료");
                }

                if (client != null)
                {
                    client.Dispose();
                    System.Console.WriteLine("[DOWN] Download Socket 종료");
                }
            }
        }

        #endregion

        #region ID3 헤더 정보 구하기

        /// <summary>
        /// Accepts the block as an ID3v2 header when it starts with the ASCII letters ID3, neither
        /// version byte is 0xFF, and each of the four size bytes has its top bit clear, as the
        /// synchsafe size encoding requires. The flags byte 5 is not checked.
        /// </summary>
        private bool CheckID3Header(byte[] ID3header)
        {
            return ((ID3header[0] == 'I' &&
                    ID3header[1] == 'D' &&
                    ID3header[2] == '3' &&
                    ID3header[3] < 0xFF &&
                    ID3header[4] < 0xFF &&
                    (ID3header[6] & 0x80) < 0x80 &&
                    (ID3header[7] & 0x80) < 0x80 &&
                    (ID3header[8] & 0x80) < 0x80 &&
                    (ID3header[9] & 0x80) < 0x80));
        }

        /// <summary>
        /// Decodes the synchsafe size from seven bits of each of bytes 6 to 9, most significant
        /// first. For bytes 00 00 02 01 the result is (2 &lt;&lt; 7) | 1 = 257. The value does not
        /// include the 10-byte header.
        /// </summary>
        private int GetID3TagLength(byte[] ID3header)
        {
            return ((ID3header[6] & 0x7F) << 21) |
                    ((ID3header[7] & 0x7F) << 14) |
                    ((ID3header[8] & 0x7F) << 7) |
                    ((ID3header[9] & 0x7F) << 0);
        }

        /// <summary>
        /// Extracts bits 4 and 3 of header byte 1. Shifting left by 27 puts them at the top of 32
        /// bits, and the unsigned shift right by 30 brings them back down. For 0xFB the result is
        /// 3; the standard codes are 3 for MPEG-1, 2 for MPEG-2 and 0 for MPEG-2.5.
        /// </summary>
        private uint GetMPEGVersionID(byte[] AAUHeader)
        {
            return ((uint)(AAUHeader[1] << 27) >> 30);
        }

        /// <summary>
        /// Uses the same shifts for bits 2 and 1 of byte 1. For 0xFB the result is 1; in the
        /// standard, 3 is Layer I, 2 is Layer II and 1 is Layer III.
        /// </summary>
        private uint GetLayerID(byte[] AAUHeader)
        {
            return ((uint)(AAUHeader[1] << 29) >> 30);
        }

        /// <summary>
        /// Looks up bits per second from the top nibble of byte 2 together with the version and
        /// layer codes. Code 0 returns 0 and code 15 returns -1. For codes 2 to 14, any version and
        /// layer pair without a branch, such as version 0, keeps the initial 0. Code 1 is the only
        /// code that gives a nonzero value for versions other than 2 and 3.
        /// </summary>
        private int GetBitRate(byte[] AAUHeader, uint MPEGVersionID, uint LayerID)
        {
            int sBitRateCode = AAUHeader[2] >> 4;
            int retBitRate = 0;

            if (sBitRateCode == 0x00)
            {
                retBitRate = 0;
            }
            else if (sBitRateCode == 0x01)
            {
                if (MPEGVersionID == 0x02 && LayerID != 0x03)
                {
                    retBitRate = 8000;
                }
                else
                {
                    retBitRate = 32000;
                }
            }
            else if (sBitRateCode == 0x02)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 64000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 48000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 40000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 48000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 16000;
                }
            }
            else if (sBitRateCode == 0x03)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 96000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 56000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 48000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 56000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 24000;
                }
            }
            else if (sBitRateCode == 0x04)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 128000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 64000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 56000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 64000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 32000;
                }
            }
            else if (sBitRateCode == 0x05)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 160000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 80000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 64000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 80000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 40000;
                }
            }
            else if (sBitRateCode == 0x06)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 192000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 96000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 80000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 96000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 48000;
                }
            }
            else if (sBitRateCode == 0x07)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 224000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 112000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 96000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 112000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 56000;
                }
            }
            else if (sBitRateCode == 0x08)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 256000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 128000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 112000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 128000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 64000;
                }
            }
            else if (sBitRateCode == 0x09)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 228000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 160000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 128000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 144000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 80000;
                }
            }
            else if (sBitRateCode == 0x0A)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 320000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 192000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 176000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 112000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 384000;
                }
            }
            else if (sBitRateCode == 0x0b)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 352000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 224000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 192000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 176000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 112000;
                }
            }
            else if (sBitRateCode == 0x0c)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 384000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 256000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 224000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 192000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 128000;
                }
            }
            else if (sBitRateCode == 0x0D)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 416000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 320000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 256000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 224000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 114000;
                }
            }
            else if (sBitRateCode == 0x0e)
            {
                if (MPEGVersionID == 0x03 && LayerID == 0x03)
                {
                    retBitRate = 448000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x02)
                {
                    retBitRate = 384000;
                }
                else if (MPEGVersionID == 0x03 && LayerID == 0x01)
                {
                    retBitRate = 320000;
                }
                else if (MPEGVersionID == 0x02 && LayerID == 0x03)
                {
                    retBitRate = 256000;
                }
                else if (MPEGVersionID == 0x02 && (LayerID == 0x02 || LayerID == 0x01))
                {
                    retBitRate = 160000;
                }
            }
            else
            {
                retBitRate = -1;
            }

            return retBitRate;
        }

        /// <summary>
        /// Takes bits 3 and 2 of byte 2 with the same shift technique and maps them by version.
        /// Byte 0x90 gives index 0, which is 44100 for version 3. Index 3 returns -1, and version 1
        /// returns 0 for every other index.
        /// </summary>
        private int GetSamplingFreq(byte[] AAUHeader, uint MPEGVersionID)
        {
            int sSamplingFreqIndex = (int)((uint)AAUHeader[2] << 28 >> 30);
            int retBitRate = 0;

            if (sSamplingFreqIndex == 0x00)
            {
                if (MPEGVersionID == 0x03)
                {
                    retBitRate = 44100;
                }
                else if (MPEGVersionID == 0x02)
                {
                    retBitRate = 22050;
                }
                else if (MPEGVersionID == 0x00)
                {
                    retBitRate = 11025;
                }
            }
            else if (sSamplingFreqIndex == 1)
            {
                if (MPEGVersionID == 0x03)
                {
                    retBitRate = 48000;
                }
                else if (MPEGVersionID == 0x02)
                {
                    retBitRate = 24000;
                }
                else if (MPEGVersionID == 0x00)
                {
                    retBitRate = 12000;
                }
            }
            else if (sSamplingFreqIndex == 2)
            {
                if (MPEGVersionID == 0x03)
                {
                    retBitRate = 32000;
                }
                else if (MPEGVersionID == 0x02)
                {
                    retBitRate = 16000;
                }
                else if (MPEGVersionID == 0x00)
                {
                    retBitRate = 8000;
                }
            }
            else if (sSamplingFreqIndex == 3)
            {
                retBitRate = -1;
            }

            return retBitRate;
        }

        /// <summary>
        /// Calls Read repeatedly until count bytes are in buffer, starting at offset 0, or until
        /// the stream ends. It returns the number actually read, which falls below count only at
        /// end of stream. A count of 0 returns 0 without reading.
        /// </summary>
        private int ReadFull(Stream stream, byte[] buffer, int count)
        {
            int total = 0;
            int n;
            while (total < count && (n = stream.Read(buffer, total, count - total)) > 0)
            {
                total += n;
            }
            return total;
        }

        /// <summary>
        /// Bit 1 of byte 2, returned as 0 or 1.
        /// </summary>
        private int GetPaddingSize(byte[] AAUHeader)
        {
            return (AAUHeader[2] & 0x02) >> 1;
        }

        /// <summary>
        /// The top two bits of byte 3, giving a value from 0 to 3.
        /// </summary>
        private int GetChanelID(byte[] AAUHeader)
        {
            return AAUHeader[3] >> 6;
        }

        #endregion
    }
}
