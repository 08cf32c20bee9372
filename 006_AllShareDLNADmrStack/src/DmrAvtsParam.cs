/*
 * Groups a media item's URI, metadata, MIME type and descriptive tags as strings in one value.
 */
namespace AllShare.DLNADmrStack
{
    public struct DmrAvtsParam {		
		public string uri;
		public string meta;
		public string mime;
		public string title;
		public string subtitle_uri;
		public string album;
		public string date;
		public string creator;
		public string genre;
		public string duration;
		public string size;
		public string protocol;
	}
}
