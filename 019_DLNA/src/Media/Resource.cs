/*
 * Describes one media resource. Mimetype and Transport are derived on demand from ProtocolInfo,
 * laid out as protocol:network:contenttype:additionalinfo, unless a MIME type was set explicitly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DLNA.Media
{
	// protocolInfo="[protocol]:[network]:[contenttype]:[additionalinfo]"
	// <!ATTLIST res
	public class Resource
    {
		public string Size { get; set; }
		public int Duration { get; set; }
		public string Bitrate { get; set; }
		public string ProtocolInfo { get; set; }
		public string SampleFrequenncy { get; set; }
		public string BitsPerSample { get; set; }
		public string AudioChannels { get; set; }
		public string Codec { get; set; }
		public string URL { get; set; }

        private string _MimeType { get; set; }
		public string Mimetype 
		{
			get
			{
				// Reads go through ExtractMimeType, so calling the getter can store a derived
				// value in _MimeType.
				return ExtractMimeType();
			}
			set
			{
				_MimeType = value;
			}
		}

		public string AudioCodec { get; set; }
		public string VideoCodec { get; set; }
		public string Resolution { get; set; }

		public string Transport
		{
			get
			{
				if (string.IsNullOrEmpty(ProtocolInfo) ||
					ProtocolInfo.Contains(":") == false)
				{
					return string.Empty;
				}

				// For "http-get:*:audio/mpeg:*" this yields "http-get".
				return ProtocolInfo.Split(':')[0];
			}
		}

		public ObjectType Type;

		// **************************************************

		public Resource()
		{
		}

		/// <summary>
		/// An explicitly set non-empty value wins. Otherwise ProtocolInfo needs at least four
		/// colon-separated fields, and the third is cut at its first ';', so
		/// "http-get:*:video/mp4;x=1:*" gives "video/mp4". That result is cached, so a later
		/// ProtocolInfo change is not reflected. With fewer fields an empty string is returned and
		/// nothing is cached.
		/// </summary>
		private string ExtractMimeType()
		{
			if (string.IsNullOrEmpty(_MimeType) == false)
				return _MimeType;

			if (this.ProtocolInfo != null && this.ProtocolInfo != "")
			{
				string[] arrOfProtocolInfo = this.ProtocolInfo.Split(':');

				if (arrOfProtocolInfo.Length > 3)
				{
					if (arrOfProtocolInfo[2].Contains(";"))
						_MimeType = arrOfProtocolInfo[2].Remove(arrOfProtocolInfo[2].IndexOf(';'));
					else
						_MimeType = arrOfProtocolInfo[2];

					return _MimeType;
				}
			}

			return string.Empty;
		}
	}
}
