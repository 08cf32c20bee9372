/*
 * Copies a local file to another local path synchronously, overwriting any existing target, and
 * reports the copy as a single step at 100 percent.
 */
using System;
using System.IO;
namespace DLNA.Net.Transfer
{
    internal class LocalFileCopyToLocal : FileTransferBase
    {
        public LocalFileCopyToLocal()
        {
            IsBusy = false;
        }
        public override void Transfer(Uri sourceURI, Uri destURI, int workID)
        {
            WorkID = workID;
            IsBusy = true;
            OnTransferStarted(new TransferStartedEventArgs(workID));
            // If the copy throws, the exception leaves Transfer and no completed event is raised.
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
        }
    }
}
