namespace AllShareCore.Module
{
    using System.Collections.Generic;
    using System.Threading;

    using DLNA.Net.Transfer;

    /// <summary>
    /// The worker half of DlnaMediaTransfer: the queue and the thread that drains it, and the
    /// cancel of the running task.
    /// </summary>
    public partial class DlnaMediaTransfer
    {
        private DlnaMediaTransfer()
        {
            this.TaskQueue = new TaskQueue<TransferTask>();
            this.QueueLockObject = new object();
            this.CreateObjectDictionary = new Dictionary<int, TransferTask>();
            this.TransferLockObj = new object();
            this.QueueManual = new ManualResetEvent(false);
            this.Transfer = new MultiFileTransfer();
            this.Transfer.TransferProgressChanged += Transfer_TransferProgressChanged;
            this.Transfer.TransferCompleted += Transfer_TransferCompleted;
            this.StartTransferThread();
        }

        private void StartTransferThread()
        {
            this.TransferThread = new Thread(this.StartDequeueTaskAndDownload);
            this.TransferThread.IsBackground = true;
            this.TransferThread.Start();
        }

        /// <summary>
        /// Stops the task being transferred: its worker is aborted (it reports the task as
        /// cancelled), the transfer module lets go of its connection, and a new worker takes the
        /// tasks still queued.
        /// </summary>
        public bool CancelCurrentTask()
        {
            lock (this.TransferLockObj)
            {
                this.TransferThread.Abort();
                bool result = this.Transfer.Cancel();
                this.CurrentTask = null;
                this.StartTransferThread();
                return result;
            }
        }
    }
}
