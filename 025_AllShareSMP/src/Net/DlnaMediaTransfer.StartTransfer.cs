using System.Threading;

namespace AllShare.SMP.Net
{
    public partial class DlnaMediaTransfer
    {
        /// <summary>
        /// Hands the next queued task to TransferThread when no task is running.
        /// </summary>
        private void StartTransfer()
        {
            lock (QueueLockObject)
            {
                if (IsBusy || TaskQueue.Count == 0)
                {
                    return;
                }
                TransferThread = new Thread(StartDequeueTaskAndDownload) { IsBackground = true };
                TransferThread.Start();
            }
        }
    }
}
