/*
 * Downloads a remote URI to a local file with an SMPWebClient and turns the client's events into
 * the FileTransferBase started, progress and completed events tagged with a work ID. TransferAsync
 * replaces any earlier client, raises TransferStarted, then starts the asynchronous download. The
 * completion handler detaches itself, deletes the partial file when the download was cancelled,
 * reports the result and disposes that client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace AllShare.SMP.Net
{
    /// <summary>
    /// This class helps you download a file, which uploaded on DLNA Buffer
    /// </summary>
    internal class ExternFileDownloader : FileTransferBase
    {
        /// <summary>
        /// Check status of Downloader. True if downloader busy to download
        /// </summary>
        public override bool IsBusy
        {
            get
            {
                // Busy only while a client exists and that client reports a download in progress.
                if (client != null && client.IsBusy)
                    return true;

                return false;
            }
        }

        SMPWebClient client;

        private string FilePath = string.Empty;


        public ExternFileDownloader()
            :base()
        {
            // Copied into every client that TransferAsync creates.
            TimeOut = 10000;
        }


        /// <summary>
        /// Download a file which uploaded on DLNA. 
        /// </summary>
        public override void TransferAsync(Uri sourceURI, Uri destURI, int workID)
        {
            WorkID = workID;

            // Dispose cancels and drops the earlier client before a new one is made, so one
            // instance runs at most one download.
            if (client != null) Dispose();
            client = new SMPWebClient();

            client.TimeOut = TimeOut;

            client.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);
            FilePath = destURI.LocalPath;
            OnTransferStarted(new TransferStartedEventArgs(WorkID));
            // The user state pairs the local path with the work ID, so the completion handler can
            // find the file to delete and the ID to report even if WorkID has changed since.
            client.DownloadFileAsync(sourceURI, destURI.LocalPath, new KeyValuePair<string, int>(destURI.LocalPath, WorkID));
            // The client is disposed when its asynchronous download completes.
        }

        void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // The sender is used rather than the client field, because the field may already hold
            // a newer client or be null by the time this runs.
            WebClient finished = (WebClient)sender;
            finished.DownloadProgressChanged -= client_DownloadProgressChanged;
            finished.DownloadFileCompleted -= client_DownloadFileCompleted;
            KeyValuePair<string, int> transfer = (KeyValuePair<string, int>)e.UserState;
            if (e.Cancelled)
            {//when download is cancelled... remove the fragments(not completed file)
                try
                {
                    File.Delete(transfer.Key);
                }
                catch 
                { 
                }
            }

            OnTransferCompleted(new TransferCompletedEventArgs(e.Cancelled, e.Error,  transfer.Value));
            finished.Dispose();
        }

        void client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // Uses the current WorkID field, whereas completion reports the ID saved with the
            // download.
            OnTransferProgressChanged(new TransferProgressChangedEventArgs(e.ProgressPercentage, e.BytesReceived, e.TotalBytesToReceive, WorkID));
        }

        public override bool Cancel()
        {
            if (client != null)
            {
                client.CancelAsync();
            }
            // Returns true even when there is no client to cancel.
            return true;
        }

        public override void Dispose()
        {
            if (client != null)
            {
                Cancel();
                client.Dispose();
                client = null;
            }
        }
    }
}
