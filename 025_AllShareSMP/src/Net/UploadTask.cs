namespace AllShare.SMP.Net
{
	using System;
	using System.Linq;

	/// <summary>
	/// Contains file path to upload and workID
	/// </summary>
	internal class UploadTask
	{
		/// <summary>
		/// URI for source
		/// </summary>
		public Uri SourceURI { get; private set; }

		/// <summary>
		/// URI for destination
		/// </summary>
		public Uri DestURI { get; private set; }

		/// <summary>
		/// Identity of this job
		/// </summary>
		public int WorkID { get; private set; }

		/// <summary>
		/// Create task instnace
		/// </summary>
		/// <param name="source">send from this URI</param>
		/// <param name="dest">recieve to this URI</param>
		/// <param name="workID">transfer identify ID</param>
		public UploadTask(Uri source, Uri dest, int workID)
		{
			// Stores the values as given with no null check; LocalFileUploader reads DestURI for
			// the POST target and SourceURI.LocalPath for the file to send.
			this.SourceURI = source;
			this.DestURI = dest;
			this.WorkID = workID;
		}
	}
}
