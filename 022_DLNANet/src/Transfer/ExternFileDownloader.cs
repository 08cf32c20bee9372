/*
 * Downloads a remote resource into a local file with an ExtendedWebClient and turns the client's
 * asynchronous progress and completion callbacks into the base class transfer events. Transfer
 * blocks the calling thread on a ManualResetEvent until the completion handler sets it, so each
 * call behaves synchronously while the client works asynchronously. A cancelled download removes
 * the partly written file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
namespace DLNA.Net.Transfer
{
    internal class ExternFileDownloader : FileTransferBase
    {
        private ExtendedWebClient client = null;
        public override bool IsBusy
        {
            get { return client != null && client.IsBusy; }
        }
        public ExternFileDownloader()
        {
            // Default of ten seconds, read when each new client is created in Transfer.
            TimeOut = 10000;
        }
        string FilePath = string.Empty;
        ManualResetEvent SyncLock = new ManualResetEvent(false);
        public override void Transfer(Uri sourceURI, Uri destURI, int workID)
        {
            WorkID = workID;
            // An earlier client is cancelled and released before a new one is made.
            if (client != null)
                Dispose();

            client = new ExtendedWebClient(TimeOut);
            // Kept in a local so that this transfer's client is disposed after the wait, even if
            // the field has since been replaced or set to null.
            ExtendedWebClient current = client;
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileCompleted += client_DownloadFileCompleted;
            FilePath = destURI.LocalPath;
            OnTransferStarted(new TransferStartedEventArgs(WorkID));

            // Reset comes before the download starts so a Set left over from the previous transfer
            // cannot release this one early.
            SyncLock.Reset();
            client.DownloadFileAsync(sourceURI, destURI.LocalPath);
            SyncLock.WaitOne();
            current.Dispose();
        }
        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (client != null)
            {
                client.DownloadProgressChanged -= client_DownloadProgressChanged;
                client.DownloadFileCompleted -= client_DownloadFileCompleted;
            }
            // A cancelled download deletes the partial file, and a failed delete is ignored.
            if (e.Cancelled)
            {
                try
                {
                    File.Delete(FilePath);
                }
                catch { }
            }
            OnTransferCompleted(new TransferCompletedEventArgs(e.Cancelled, e.Error, WorkID));
            SyncLock.Set();
        }
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            OnTransferProgressChanged(new TransferProgressChangedEventArgs(e.ProgressPercentage, e.BytesReceived, e.TotalBytesToReceive, WorkID));
        }

        public override bool Cancel()
        {
            if (client != null)
                client.CancelAsync();
            return true;
        }

        public override void Dispose()
        {
            //无论是否操作，都需要Cancel操作
            if (client != null)
            {
                Cancel();
                client.Dispose();
                client = null;
            }
        }
    }
}
