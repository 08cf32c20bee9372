/*
 * Describes one transfer: source media, destination and UID, plus a local file path that the
 * shorter constructor sets to an empty string rather than null.
 */
namespace AllShare.SMP.Net
{
	internal class TransferTask
	{
		public SMPMedia SourceMedia { get; set; }
		public string Destination { get; set; }
		public string LocalFilePath { get; set; }
		public int UID { get; set; }

		public TransferTask(SMPMedia source, string dest, int uid)
		{
			SourceMedia = source;
			Destination = dest;
			UID = uid;
			LocalFilePath = string.Empty;
		}

		public TransferTask(SMPMedia source, string dest, string localFilePath, int uid)
		{
			SourceMedia = source;
			Destination = dest;
			UID = uid;
			LocalFilePath = localFilePath;
		}
	}

}
