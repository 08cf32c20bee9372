namespace AllShare.SMP.Net
{
	using System;
	using System.IO;
	using System.Net;
	using System.Threading;

	/// <summary>
	/// Send Local File to device
	/// </summary>
	internal class LocalFileUploader : FileTransferBase
	{
		/// <summary>
		/// Upload IO Process for sending file to inside a separate thread
		/// </summary>
		private Thread UploadThread;

		/// <summary>
		/// Gets the 'Busy' status of this Transfer instance.
		/// </summary>
		public override bool IsBusy
		{
			// Busy is derived from the worker thread; the setter in the base class is ignored for
			// this type because the override has no setter.
			get { return this.UploadThread != null ? this.UploadThread.IsAlive : false; }
		}

		/// <summary>
		/// Initializes a new instance of the LocalFileUploader class.
		/// </summary>
		public LocalFileUploader()
		{
			this.TimeOut = 30000; // 30 seconds
		}
	
		/// <summary>
		/// Start working thread for UPnP Mulit-step action (FilePreTransfer)
		/// </summary>
		/// <param name="sourceURI">URI of source file on uploader(This device)'s local storage.</param>
		/// <param name="destURI">Upload KEY of destination file.</param>
		/// <param name="workID">Upload file's unique WORK ID</param>
		public override void TransferAsync(Uri sourceURI, Uri destURI, int workID)
		{
			UploadTask task = new UploadTask(sourceURI, destURI, workID);
			// Each call replaces UploadThread without checking IsBusy, so starting a second
			// transfer makes Cancel and IsBusy refer only to the newest one.
			this.UploadThread = new Thread(new ParameterizedThreadStart(this.TransferAsyncThreadProc));
			this.UploadThread.Name = "LocalFileUploader.TransferAsyncThreadProc [WorkID=" + workID + "]";
			this.UploadThread.Start(task);
		}

		/// <summary>
		/// Send local file to device
		/// </summary>
		/// <param name="arg">a UploadTask instance type argument</param>
		protected virtual void TransferAsyncThreadProc(object arg)
		{
			UploadTask task = arg as UploadTask;

			if (task == null)
			{
				return;
			}

			bool cancelled = false;
			Exception transferEx = null;
		
			// Started is raised before the request is opened, so a failure to connect still
			// produces Started followed by Completed with the exception.
			this.OnTransferStarted(new TransferStartedEventArgs(task.WorkID));

			Stream wrs = null;
			FileStream fs = null;
			HttpWebRequest httpReq = null;

			try
			{
				httpReq = WebRequest.Create(task.DestURI) as HttpWebRequest;
				httpReq.Method = "POST";
				httpReq.Accept = "*/*";
				httpReq.UserAgent = "DLNADOC/1.50";
				// The configured TimeOut of 30 seconds is not applied here; the request waits
				// indefinitely for the device.
				httpReq.Timeout = -1;										// infinite time-out
				httpReq.KeepAlive = true;
				// Chunked sending with write buffering off streams the file in 1024-byte pieces
				// instead of holding the whole file in memory.
				httpReq.SendChunked = true;
				httpReq.ContentType = "application/x-www-form-urlencoded";
				httpReq.AllowWriteStreamBuffering = false;					// memory using by stream upload is fully controlled by client

				wrs = httpReq.GetRequestStream();
				long totalLength = new FileInfo(task.SourceURI.LocalPath).Length;
				long sentLength = 0;
				byte[] buf = new byte[1024];

				fs = new FileStream(task.SourceURI.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
				int readLength = 0;
				while ((readLength = fs.Read(buf, 0, buf.Length)) > 0)
				{
					wrs.Write(buf, 0, readLength);
					sentLength += readLength;

					// Percent is sent over total scaled to 0..100; for example 512000 of 2048000
					// bytes gives 25. An empty file never enters the loop, so no progress is
					// reported.
					this.OnTransferProgressChanged(new TransferProgressChangedEventArgs((int)((double)sentLength / totalLength * 100), sentLength, totalLength, task.WorkID));
				}
			}
			catch (ThreadAbortException)
			{
				// Thread.Abort from Cancel surfaces here; it is reported as cancelled with no
				// error, and the abort is rethrown after finally.
				cancelled = true;
				transferEx = null;
			}
			catch (Exception ex)
			{
				cancelled = false;
				transferEx = ex;
			}
			finally
			{
				if (fs != null)
				{
					try
					{
						fs.Close();
						fs.Dispose();
					}
					catch
					{
					}
				}
				if (wrs != null)
				{
					try
					{
						wrs.Close();
						wrs.Dispose();
					}
					catch
					{ 
					}
				}
				if (httpReq != null)
				{
					try
					{
						// Closing the request stream ends the chunked body; the response is then
						// read so the connection is released, and an HTTP error is reported
						// when no earlier error occurred.
						WebResponse wr = httpReq.GetResponse();
						wr.Close();
					}
					catch (Exception ex)
					{
						if (!cancelled && transferEx == null)
						{
							transferEx = ex;
						}
					}
				}

				this.OnTransferCompleted(new TransferCompletedEventArgs(cancelled, transferEx, task.WorkID));
			}
		}

		/// <summary>
		/// Aborts the Server thread.
		/// </summary>
		/// <returns>Result of Abort</returns>
		public override bool Cancel()
		{
			// Always reports true, even when no transfer is running or the abort throws.
			if (this.UploadThread != null)
			{
				if (this.UploadThread.IsAlive)
				{
					try
					{
						this.UploadThread.Abort();
					}
					catch (Exception)
					{ 
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Releases the resources used by the LocalFileUploader.
		/// </summary>
		public override void Dispose()
		{
			if (this.UploadThread != null)
			{
				if (this.UploadThread.IsAlive)
				{
					this.Cancel();
				}
				this.UploadThread = null;
			}
		}	
	}
}
