using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Database.Object
{
	public class ItemObject
	{
		/// <summary>
		/// Backing fields for the properties whose setters strip the host prefix; each starts as ""
		/// so a getter never returns null before its first assignment.
		/// </summary>
		private string thumbnailURI = "";
		private string contentUri = "";
		private string mtaMetaInfo = "";
		private string captionURL = "";
		private string cpationSubURL = "";
		/// <summary>
		/// Receives the unstripped value whenever ThumbnailURI is set, so the full address stays
		/// available.
		/// </summary>
		public string ThumbnailDownloadURI;
		public ItemResourceList resourceList = new ItemResourceList();

		public ItemObject(string objectID, string uuid, string parentID, string date, string title, int type,
						 string genre, string album , string artist , string thumbnailURI, string friendlyName, string dmcInfo,
						 string metaInfo, long bookmark, string fvalue, string exposureTime, string isoValue,
						 string cameraModel, string longitude, string latitude, string modificationDate,
						 string lastPlayedDate, string captionURL, string captionSubURL, string captionExt)
		{
			ObjectID = objectID;
			UUID = uuid;
			ParentID = parentID;
			Date = date;
			if (!string.IsNullOrEmpty(title))
			{
				// Single quotes are doubled, the escape used inside single-quoted SQL literals:
				// "Rock 'n' Roll" becomes "Rock ''n'' Roll". Null or empty input leaves the
				// property null, and the normalisation further down sets it to "".
				Title = title.Replace("'", "''");				
			}
			this.Class = type;
			if (!string.IsNullOrEmpty(genre))
			{
				Genre = genre.Replace("'", "''");				
			}
			if (!string.IsNullOrEmpty(album))
			{
				Album = album.Replace("'", "''");				
			}
			if (!string.IsNullOrEmpty(artist))
			{
				Artist = artist.Replace("'", "''");				
			}
			this.ThumbnailURI = thumbnailURI;
			if (!string.IsNullOrEmpty(friendlyName))
			{
				this.FriendlyName = friendlyName.Replace("'", "''");				
			}
			// These playback fields stay at placeholders until SetDefaultResource fills them from
			// a resource.
			ContentUri = "";
			Duration = 0;
			Size = 0;
			// "0x0" is the placeholder resolution before any resource is applied.
			Resolution = "0x0";
			Format = "";
			VideoCodec = "";
			AudioCodec = "";
			BitRate = "";
			PlayCount = 0;
			Rating = 0;
			ProcotolInfo = "";
			TransportInfo = "";
			if (!string.IsNullOrEmpty(dmcInfo))
			{
				DMCInfo = dmcInfo.Replace("'", "''");				
			}
			MTAMetaInfo = metaInfo;
			// The bookmark is stored as decimal text, so 1500 becomes "1500".
			BookMark = bookmark.ToString();
			Mimetype = "";

			// These camera and GPS values are stored unchanged. They are not in the null checks
			// below, so they can stay null.
			FValue = fvalue;
			ExposureTime = exposureTime;
			ISOValue = isoValue;
			CameraModel = cameraModel;
			GPSLongitude = longitude;
			GPSLatitude = latitude;
			ModifiationDate = modificationDate;
			LastPlayedDate = lastPlayedDate;
			CaptionURL = captionURL;
			CaptionSubURL = captionSubURL;
			CaptionExt = captionExt;

			// Turns null into "" for the listed fields. Fields left out of the list keep whatever
			// the constructor assigned.
			if (string.IsNullOrEmpty(ObjectID))
			{
				ObjectID = "";
			}

			if (string.IsNullOrEmpty(UUID))
			{
				UUID = "";
			}

			if (string.IsNullOrEmpty(ParentID))
			{
				ParentID = "";
			}

			if (string.IsNullOrEmpty(Date))
			{
				Date = "";
			}

			if (string.IsNullOrEmpty(Title))
			{
				Title = "";
			}

			if (string.IsNullOrEmpty(Genre))
			{
				Genre = "";
			}

			if (string.IsNullOrEmpty(Album))
			{
				Album = "";
			}

			if (string.IsNullOrEmpty(Artist))
			{
				Artist = "";
			}

			if (string.IsNullOrEmpty(ThumbnailURI))
			{
				ThumbnailURI = "";
			}

			if (string.IsNullOrEmpty(ContentUri))
			{
				ContentUri = "";
			}

			if (string.IsNullOrEmpty(Resolution))
			{
				Resolution = "";
			}

			if (string.IsNullOrEmpty(Format))
			{
				Format = "";
			}

			if (string.IsNullOrEmpty(VideoCodec))
			{
				VideoCodec = "";
			}

			if (string.IsNullOrEmpty(LastPlayedDate))
			{
				LastPlayedDate = "";
			}

			if (string.IsNullOrEmpty(CaptionURL))
			{
				CaptionURL = "";
			}

			if (string.IsNullOrEmpty(CaptionSubURL))
			{
				CaptionSubURL = "";
			}

			if (string.IsNullOrEmpty(CaptionExt))
			{
				CaptionExt = "";
			}
		}

		public string ObjectID { get; set; }
		public string UUID { get; set; }
		public string ParentID { get; set; }
		public string Date { get; set; }
		public string Title { get; set; }
		public int Class { get; set; }
		public string Genre { get; set; }
		public string Album { get; set; }
		public string Artist { get; set; }
		public string ThumbnailURI 
		{ 
			get
			{
				return thumbnailURI;
			}

			set 
			{
				// The raw value goes to ThumbnailDownloadURI first, then only the stripped form is
				// kept here.
				this.ThumbnailDownloadURI = value;
				this.thumbnailURI = StripIPURL(value); 
			}

		}
		
		public string FriendlyName { get; set; }

		public string ContentUri
		{
			get { return contentUri; }
			set { contentUri = StripIPURL(value); }
		}

		public long Duration { get; set; }
		public long Size { get; set; }
		public string Resolution { get; set; }
		public string ProcotolInfo { get; set; }
		public string TransportInfo { get; set; }
		public string DMCInfo { get; set; }
		public string MTAMetaInfo 
		{
			get
			{
				return mtaMetaInfo;
			}

			set
			{
				mtaMetaInfo = StripIPURL(value);
			}
		}
		public string BookMark { get; set; }
		public string Mimetype { get; set; }
		public string Format { get; set; }
		public string VideoCodec { get; set; }
		public string AudioCodec { get; set; }
		public string BitRate { get; set; }
		public string FValue { get; set; }
		public string ExposureTime { get; set; }
		public string ISOValue { get; set; }
		public string CameraModel { get; set; }
		public string GPSLongitude { get; set; }
		public string GPSLatitude { get; set; }
		public string ModifiationDate { get; set; }

		public string CaptionURL 
		{
			get
			{
				return captionURL;
			}
			set
			{
				captionURL = StripIPURL(value);
			}
		}
		public string CaptionSubURL 
		{
			get
			{
				return cpationSubURL;
			}
			set
			{
				cpationSubURL = StripIPURL(value);
			}
		}
		public string CaptionExt { get; set; }
		public int PlayCount { get; set; }
		public string LastPlayedDate { get; set; }
		public int Rating { get; set; }

		/// <summary>
		/// ContentUri is copied only when it is still empty, so an address set earlier wins. Every
		/// other playback field is overwritten from the resource and the format and codec
		/// arguments.
		/// </summary>
		public void SetDefaultResource(ItemResource resourceItem, string format, string videoCodec, string audioCodec
										, string bitRate)
		{
			if (string.IsNullOrEmpty(ContentUri))
			{
				ContentUri = resourceItem.ContentUri;
			}

			Duration = resourceItem.Duration;
			Size = resourceItem.Size;
			Resolution = resourceItem.Resolution;
			Format = format;
			VideoCodec = videoCodec;
			AudioCodec = audioCodec;
			BitRate = bitRate;
			ProcotolInfo = resourceItem.ProtocolInfo;
			TransportInfo = resourceItem.TransportInfo;
			Mimetype = resourceItem.MimeType;
		}

		public static string StripIPURL(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return url;
			}

			Regex rex = new Regex("http://[^/:]*:(?<path>.*)", RegexOptions.IgnoreCase);
			Match match = rex.Match(url);
			if (match.Success)
			{
				return match.Groups["path"].Value;
			}
			else
			{
				return url;
			}
		}
	}

	public class ItemObjectList : List<ItemObject>
	{

	}
}
