/*
 * Describes one media resource of an item: size, duration, codecs, URL, type and a colon-separated
 * protocol info string. Mimetype and Transport are read from fields of that protocol info when
 * they are not set directly.
 */
using System;
using AllShare.SMP.Native;
using System.Xml.Linq;
using System.Collections.Generic;
using Common.Util;

namespace AllShare.SMP
{
    public class Resource
    {        
        public string Size;
        public int Duration;
        public string Bitrate;
        public string ProtocolInfo;
        public string SampleFrequenncy;
        public string BitsPerSample;
        public string AudioChannels;
        public string Codec;
        public string URL;
        public ObjectType Type;
        /// <summary>
        /// Holds an explicitly set MIME type, and also caches the value ExtractMimeType derives
        /// from ProtocolInfo.
        /// </summary>
        private string _MimeType;
      
        public string AudioCodec;
        public string VideoCodec;
        public string Resolution;

        /// <summary>
        /// If the mime type is not explicitely defined extract mime type from protocol info might return.
        /// </summary>
        public string Mimetype 
        {
            get
            {
                return ExtractMimeType();
            }
            set
            {
                _MimeType = value;
            }
        }

        public string Transport
        {
            get
            {
                // Transport is the text before the first colon; for example
                // "http-get:*:video/mp4:*" gives "http-get".
                if (!string.IsNullOrEmpty(this.ProtocolInfo) && this.ProtocolInfo.Contains(":"))
                {
                    // Get Transport from protocolinfo.
                    return this.ProtocolInfo.Split(':')[0];
                }
                return string.Empty;
            }
        }

        public Resource() { }

        private string ExtractMimeType()
        {
            // A set or cached value takes precedence over parsing.
            if (!string.IsNullOrEmpty(_MimeType)) return _MimeType;

            if (!string.IsNullOrEmpty(this.ProtocolInfo))
            {
                string[] splitPInfo = ProtocolInfo.Split(':');
                // Needs at least four fields; the third is the MIME type with anything from the
                // first ';' cut off, so "http-get:*:audio/mpeg;x=1:*" yields "audio/mpeg".
                if (splitPInfo.Length > 3)
                {
                    if (splitPInfo[2].Contains(";"))
                    {
                        _MimeType = splitPInfo[2].Remove(splitPInfo[2].IndexOf(';'));
                    }
                    else
                    {
                        _MimeType = splitPInfo[2];
                    }
                    return _MimeType;
                }
            }
            // The empty result is not cached, so parsing is tried again on every read.
            return string.Empty;
        }
    }
}
