/*
 * Downloads a media URI to a local file asynchronously, optionally starting from a byte offset.
 * The constructors capture the URI, the destination path and the offset. DownloadAsync starts the
 * transfer through WebClient. The overridden GetWebRequest then applies the timeout, user agent,
 * disabled keep-alive and range header to the HTTP request.
 */
using System;
using System.Net;

namespace AllShare.SMP
{
    class Downloader : WebClient
    {
        public int TimeOut { get; set; }
		/// <summary>
		/// Byte offset to start the download from. A value of 0 or less fetches the whole resource,
		/// because GetWebRequest only adds a Range header when it is positive.
		/// </summary>
		public int Range { get; private set; }

		internal String MediaUri { get; private set; }
        internal String DestFilePath { get; private set; }

        public Downloader(String mediaUri, String destFilePath)
        {
            MediaUri = mediaUri;
            DestFilePath = destFilePath;

            TimeOut = 10000; // Timeout is 10 seconds by default
			Range = 0;
        }

		public Downloader(String mediaUri, int range, String destFilePath)
		{
			MediaUri = mediaUri;
			DestFilePath = destFilePath;

			TimeOut = 10000; // Timeout is 10 seconds by default
			Range = range;
		}

        /// <summary>
        /// Reads the URI from media.OriginalMedia.URL, so both media and OriginalMedia must be
        /// non-null here.
        /// </summary>
        public Downloader(SMPMedia media, String destFilePath)
        {
            MediaUri = media.OriginalMedia.URL;
            DestFilePath = destFilePath;

            TimeOut = 10000; // Timeout is 10 seconds by default
			Range = 0;

        }
		public Downloader(SMPMedia media, int range, String destFilePath)
		{
			MediaUri = media.OriginalMedia.URL;
			DestFilePath = destFilePath;

			TimeOut = 10000; // Timeout is 10 seconds by default
			Range = range;

		}

        /// <summary>
        /// new Uri throws if MediaUri is not a well-formed absolute URI.
        /// </summary>
        public void DownloadAsync()
        {
            // Just a convenience wrapper...
            DownloadFileAsync(new Uri(MediaUri), DestFilePath);
        }

        /// <summary>
        /// Only requests whose runtime type is exactly HttpWebRequest get these settings; any other
        /// request is returned unchanged.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);

            if (request.GetType() == typeof(HttpWebRequest))
            {
                (request as HttpWebRequest).Timeout = TimeOut;
                (request as HttpWebRequest).UserAgent = "Quavilor AllShare";
                (request as HttpWebRequest).KeepAlive = false;

				// For example, Range 500 asks the server for bytes 500 through the end.
				if (Range > 0)
				{
					(request as HttpWebRequest).AddRange(Range);		// a partial transfer of a Web resource from Range to the end
				}
            }

            return request;
        }
    }
}
