/*
 * Holds the state of one media download: the source URL, the local file path, a per-extension
 * start threshold and encoding kind, and the sizes and positions that the downloaders update while
 * writing. The constructor works out the extension, OffSet and Type from the path once. The
 * downloaders then set OriginFileSize, CurrentDownloadPosition, MetaDataSize and AllDownloaded,
 * and the player reads them back through ReceivedPercent and the progress events.
 */
using System;
using System.IO;

namespace AllShare.Media.Net
{
    internal class DownloadElement
    {
        public string URL { get; private set; }
        public string FilePath { get; private set; }
        public string Extention { get; private set; }
        /// <summary>
        /// ASFDownloader compares this threshold with its count of reads after the header, not with
        /// a byte count.
        /// </summary>
        public int OffSet { get; private set; }
        public EncodeType Type { get; private set; }
        public int MetaDataSize { get; set; }
        public int Bitrate { get; set; }
        public bool AllDownloaded { get; set; }
        public bool NeverSeeked { get; set; }

        public long OriginFileSize { get; set; }
        public long CurrentDownloadPosition { get; set; }

        private double _receivedPrecent;
        /// <summary>
        /// Gives a fraction from 0 to 1. A value set here is taken as a percent, so 40 reads back
        /// as 0.4. With none set, 2,500,000 of 10,000,000 bytes gives 0.25, and with neither it
        /// gives 0.
        /// </summary>
        public double ReceivedPercent
        {
            get
            {
                if (_receivedPrecent > 0)
                {
                    return _receivedPrecent / 100.0;
                }
                if (OriginFileSize > 0 && CurrentDownloadPosition > 0)
                {
                    return (double)CurrentDownloadPosition / OriginFileSize;
                }

                return 0;
            }
            set { _receivedPrecent = value; }
        }

        public enum EncodeType
        {
            MPEG,
            ASF,
            IMG,
            VDO,
            UNKNOWN
        };

        public DownloadElement(string url, string filePath, MediaType mediaType)
        {
            this.AllDownloaded = false;
            this.NeverSeeked = true;

            URL = url;
            FilePath = filePath;
            // Paths longer than 260 characters are cut to 259, but the extension and type below
            // are still taken from the path as given.
            int maxPath = 260;
            if (filePath.Length > maxPath)
            {
                FilePath = filePath.Substring(0, maxPath - 1);
            }
            CurrentDownloadPosition = 0;
            Extention = Path.GetExtension(filePath).ToLower();

            // Images get no threshold and no encoding kind.
            if (mediaType == MediaType.IMAGE)
            {
                OffSet = 0;
                Type = EncodeType.UNKNOWN;
            }
            else
            {
                OffSet = GetOffsetCount(filePath);
                Type = GetFileType(filePath);
            }

            OriginFileSize = 0;
            CurrentDownloadPosition = 0;
        }

        /// <summary>
        /// Returns 150 for .wma and .asf, and 80 for every other extension, including .mp3, .mpeg
        /// and .aac.
        /// </summary>
        private int GetOffsetCount(string filePath)
        {
            int _offset = 80;

            string ext = Path.GetExtension(filePath).ToLower();

            if (ext.Equals(".mp3") || ext.Equals(".mpeg") || ext.Equals(".aac"))
            {
                _offset = 80;
            }
            else if (ext.Equals(".wma") || ext.Equals(".asf"))
            {
                _offset = 150;
            }

            return _offset;
        }

        private EncodeType GetFileType(string strPath)
        {
            EncodeType tmpType = EncodeType.UNKNOWN;

            if (strPath.Length > 0)
            {
                if (Path.GetExtension(strPath).ToLower().Equals(".mp3") ||
                    Path.GetExtension(strPath).ToLower().Equals(".mpeg") ||
                    Path.GetExtension(strPath).ToLower().Equals(".aac"))
                {
                    tmpType = EncodeType.MPEG;
                }
                else if (Path.GetExtension(strPath).ToLower().Equals(".wma") ||
                    Path.GetExtension(strPath).ToLower().Equals(".asf"))
                {
                    tmpType = EncodeType.ASF;
                }
            }

            return tmpType;
        }
    }

    
}
