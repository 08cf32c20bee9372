namespace AllShare.SMP.Net
{
	using System;
	using System.IO;
	using System.Net;

	/// <summary>
	/// File Transfer that uses HttpWebRequest (supplied with .NET framework).
	/// </summary>
	internal class ThreeBoxFileTransfer : FileTransferBase
	{
		/// <summary>
		/// Initializes a new instance of the ThreeBoxFileTransfer class.
		/// </summary>
		public ThreeBoxFileTransfer()
		{
			this.TimeOut = 5000;
		}

		/// <summary>
		/// Using WebRequest's POST method, sends the file specified by SourceURI to DestURI asynchronously.
		/// </summary>
		/// <param name="sourceURI">File name for sending</param>
		/// <param name="destURI">URI for reciever</param>
		/// <param name="workID">Identifies this upload job</param>
		public override void TransferAsync(Uri sourceURI, Uri destURI, int workID)
		{
			// This call runs synchronously on the caller's thread despite its name, and returns
			// only after Completed is raised.
			this.WorkID = workID;
			this.IsBusy = true;

			Stream rs = null;
			WebResponse wr = null;
			Stream wrs = null;

			try
			{
				// The source is fetched over HTTP, so sourceURI must be an HTTP address rather
				// than a local file path.
				HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(sourceURI);
				httpReq.Timeout = this.TimeOut;
				wr = httpReq.GetResponse();

				rs = wr.GetResponseStream();
				HttpWebRequest httpPostReq = (HttpWebRequest)WebRequest.Create(destURI);
				httpPostReq.Timeout = this.TimeOut;
				httpPostReq.Method = "POST";
				httpPostReq.Accept = "*/*";
				httpPostReq.UserAgent = "DLNADOC/1.50";
				httpPostReq.Headers.Add("transferMode.dlna.org", "Background");
				// Content length is copied from the source response; when the source sends no
				// length, the upload is sent chunked.
				if (wr.ContentLength >= 0)
					httpPostReq.ContentLength = wr.ContentLength;
				else
					httpPostReq.SendChunked = true;

				wrs = httpPostReq.GetRequestStream();
				byte[] buf = new byte[1024];
				int readLength = 0;
				long length = wr.ContentLength;
				long sentLength = 0;
				// Unlike LocalFileUploader, Started is raised only after both connections open, so
				// a connection failure yields Completed without Started.
				this.OnTransferStarted(new TransferStartedEventArgs(workID));

				while ((readLength = rs.Read(buf, 0, buf.Length)) > 0)
				{
					wrs.Write(buf, 0, readLength);
					sentLength += readLength;
					this.OnTransferProgressChanged(new TransferProgressChangedEventArgs((int)((double)sentLength / length * 100), sentLength, length, workID));
				}

				wrs.Close();
				httpPostReq.GetResponse().Close();

				this.OnTransferCompleted(new TransferCompletedEventArgs(false, null, workID));
			}
			catch (Exception ex)
			{
				// Errors are always reported with cancelled false, since this type cannot be
				// cancelled.
				this.OnTransferCompleted(new TransferCompletedEventArgs(false, ex, workID));
			}
			finally
			{
				if (rs != null)
				{
					rs.Close();
				}

				if (wr != null)
				{
					wr.Close();
				}

				if (wrs != null)
				{
					try
					{
						wrs.Close();
					}
					catch
					{
					}
				}

				this.IsBusy = false;
			}
		}

		/// <summary>
		/// Aborts Tranfer. 3BoxFileTransfer does not abort.
		/// </summary>
		/// <returns>False for non-support</returns>
		public override bool Cancel()
		{
			return false;
		}

		/// <summary>
		/// Releases the resources used by the ThreeBoxFileTransfer.
		/// 3BoxFileTransfer does not dispose.
		/// </summary>
		public override void Dispose()
		{
		}
	}
}
