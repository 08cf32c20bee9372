/*
 * Copies a local file to another local path on the caller's thread, raising a started event, a
 * single 100 percent progress event, and a completed event, in that order.
 */
using System;
using System.IO;
using AllShare;

namespace AllShare.SMP.Net
{
    internal class LocalFileCopyToLocal : FileTransferBase
    {
        public LocalFileCopyToLocal()
        {
            IsBusy = false;
        }

        public override void TransferAsync(System.Uri sourceURI, System.Uri destURI, int workID)
        {
            WorkID = workID;
            IsBusy = true;

            OnTransferStarted(new TransferStartedEventArgs(workID));
            // Overwrites an existing target; if File.Copy throws, the exception escapes, IsBusy
            // stays true and no completed event is raised.
            File.Copy(sourceURI.LocalPath, destURI.LocalPath, true);
            OnTransferProgressChanged(new TransferProgressChangedEventArgs(100, 0, 0, workID));
            IsBusy = false;
            OnTransferCompleted(new TransferCompletedEventArgs(false, null, workID));
        }

        public override bool Cancel()
        {
            return false;
        }

        public override void Dispose()
        {
            return;
        }
    }
}
