/*
 * Event payloads for the start, progress and completion of a transfer. Each payload carries the
 * UID that links it to one transfer, and the completion payload also reports cancellation or an
 * error.
 */
using System;

namespace AllShare.SMP.Net
{
	public class TransferStartedEventArgs : EventArgs
	{
		public int UID { get; private set; }

		public TransferStartedEventArgs(int uid)
		{
			UID = uid;
		}
	}

	public class TransferProgressChangedEventArgs : EventArgs
	{
		public int ProgressPercentage { get; private set; }
		public long BytesTransfered { get; private set; }
		public long TotalBytesToTranslate { get; private set; }
		public int UID { get; private set; }

		/// <summary>
		/// The values are stored as passed; nothing checks the percentage against the byte counts.
		/// </summary>
		public TransferProgressChangedEventArgs(int percentage, long bytesTransfered, long totalBytesToTranslate, int uid)
		{
			ProgressPercentage = percentage;
			BytesTransfered = bytesTransfered;
			TotalBytesToTranslate = totalBytesToTranslate;
			UID = uid;
		}
	}

	public class TransferCompletedEventArgs : EventArgs
	{
		public bool Canceled { get; private set; }
		public Exception Error { get; private set; }
		public int UID { get; private set; }

		public TransferCompletedEventArgs(bool canceled, Exception error, int uid)
		{
			Canceled = canceled;
			Error = error;
			UID = uid;
		}
	}


}
