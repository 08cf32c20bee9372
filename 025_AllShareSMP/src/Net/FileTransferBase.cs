namespace AllShare.SMP.Net
{
	using System;
	using System.Linq;

	/// <summary>
	/// File Transfer Base class
	/// </summary>
	public abstract class FileTransferBase : IFileTransfer, IDisposable, ITransferAction
	{
		/// <summary>
		/// TransferStarted event
		/// </summary>
		private event EventHandler<TransferStartedEventArgs> transferStarted;

		/// <summary>
		/// TransferProgressChanged event
		/// </summary>
		private event EventHandler<TransferProgressChangedEventArgs> transferProgressChanged;
		
		/// <summary>
		/// TransferCompleted event
		/// </summary>
		private event EventHandler<TransferCompletedEventArgs> transferCompleted;

		/// <summary>
		/// Gets or sets the time-out value in milliseconds, -1 is infinite.
		/// Operation that exceed this value will be aborted.
		/// </summary>
		public int TimeOut { get; set; }

		/// <summary>
		/// Gets or sets the 'Busy' status of this Transfer instance.
		/// </summary>
		public virtual bool IsBusy { get; set; }

		/// <summary>
		/// Identity of this job
		/// </summary>
		public int WorkID { get; set; }

		/// <summary>
		/// Raise when transfer started
		/// </summary>
		public event EventHandler<TransferStartedEventArgs> TransferStarted
		{
			// Subscription is serialized on this instance; the same lock is taken by all three
			// events, so adding and removing handlers from different threads cannot lose a
			// handler.
			add
			{
				lock (this)
				{
					this.transferStarted += value;
				}
			}

			remove
			{
				lock (this)
				{
					this.transferStarted -= value;
				}
			}
		}

		/// <summary>
		/// Raise when transfer progress changes
		/// </summary>
		public event EventHandler<TransferProgressChangedEventArgs> TransferProgressChanged
		{
			add
			{
				lock (this)
				{
					this.transferProgressChanged += value;
				}
			}

			remove
			{
				lock (this)
				{
					this.transferProgressChanged -= value;
				}
			}
		}

		/// <summary>
		/// Raise when transfer completed
		/// </summary>
		public event EventHandler<TransferCompletedEventArgs> TransferCompleted
		{
			add
			{
				lock (this)
				{
					this.transferCompleted += value;
				}
			}

			remove
			{
				lock (this)
				{
					this.transferCompleted -= value;
				}
			}
		}

		/// <summary>
		/// Transfer File Start Asynchronous
		/// </summary>
		/// <param name="sourceURI">(from PC) Video file URI</param>
		/// <param name="destURI">(To TV) Device file URI</param>
		/// <param name="workID">To identify upload job</param>
		public abstract void TransferAsync(Uri sourceURI, Uri destURI, int workID);
		
		/// <summary>
		/// Cancel file transfer
		/// </summary>
		public abstract bool Cancel();

		/// <summary>
		/// Release used resource
		/// </summary>
		public abstract void Dispose();

		/// <summary>
		/// Called when transfer start. 
		/// Raise transfer started event
		/// </summary>
		/// <param name="e">Notified events</param>
		public virtual void OnTransferStarted(TransferStartedEventArgs e)
		{
			// Raising is not under the lock; a handler removed on another thread between the null
			// check and the call may still be invoked once.
			if (this.transferStarted != null)
			{
				// Handlers run on the calling thread, which for LocalFileUploader is its upload
				// thread, so handlers that touch UI must marshal themselves.
				this.transferStarted(this, e);
			}
		}

		/// <summary>
		/// Raise transfer progress changed event
		/// </summary>
		/// <param name="e">Notified events</param>
		public virtual void OnTransferProgressChanged(TransferProgressChangedEventArgs e)
		{
			// Called once per buffer written, so a handler here runs many times per file and its
			// cost directly slows the transfer.
			if (this.transferProgressChanged != null)
			{
				this.transferProgressChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raise when tranfer complete
		/// </summary>
		/// <param name="e">Notified events</param>
		public virtual void OnTransferCompleted(TransferCompletedEventArgs e)
		{	
			// Both uploaders raise this exactly once per transfer, on success, on failure and on
			// cancel, so it is the place to clear per-job state.
			if (this.transferCompleted != null)
			{
				this.transferCompleted(this, e);
			}
		}
	}
}
