/*
 * Routes a transfer to one of four transfer classes, chosen by which URIs are file URIs, runs it
 * and re-raises its events as its own. Only one inner module is kept at a time, and starting a new
 * transfer releases the previous one first. IsBusy, Cancel and Dispose all delegate to the current
 * module.
 */
using System;
namespace DLNA.Net.Transfer
{
    /// <summary>
    /// Picks a transfer class from whether each URI is a file URI and forwards its events.
    /// </summary>
    public class MultiFileTransfer : FileTransferBase
    {
        FileTransferBase TransferModule = null;
        public override bool IsBusy
        {
            get
            {
                if (TransferModule != null && TransferModule.IsBusy)
                    return true;
                else
                    return false;
            }
        }
        public override void Transfer(Uri sourceURI, Uri destURI, int workID)
        {
            WorkID = workID;
           
            if (TransferModule != null)
                TransferModule.Dispose();

            TransferModule = TransferFactory(sourceURI, destURI);
            if (TransferModule != null)
            {
                // Started, progress and completed events from the inner module are forwarded
                // as this object's own.
                TransferModule.TransferStarted += Transfer_TransferStarted;
                TransferModule.TransferProgressChanged += Transfer_TransferProgressChanged;
                TransferModule.TransferCompleted += Transfer_TransferCompleted;
                // Runs on the caller's thread and returns when the module's Transfer returns; with
                // the modules in this document, that happens after the transfer has finished.
                TransferModule.Transfer(sourceURI, destURI, workID);
            }
        }
        private void Transfer_TransferStarted(object sender, TransferStartedEventArgs e)
        {
            OnTransferStarted(e);
        }
        private void Transfer_TransferProgressChanged(object sender, TransferProgressChangedEventArgs e)
        {
            OnTransferProgressChanged(e);
        }
        private void Transfer_TransferCompleted(object sender, TransferCompletedEventArgs e)
        {
            // Detaches from the module that raised the event, which may already be replaced or released.
            ((FileTransferBase)sender).TransferProgressChanged -= Transfer_TransferProgressChanged;
            OnTransferCompleted(e);
        }

        public override bool Cancel()
        {
            // Returns false when no module exists; otherwise returns the module's answer, which is
            // false for the local copy and relay modules.
            if (TransferModule != null)
                return TransferModule.Cancel();
            else
                return false;
        }
        /// <summary>
        /// For example, a file source with an http destination uploads, an http source with a file
        /// destination downloads, two non-file URIs relay through this machine, and two file URIs
        /// copy locally.
        /// </summary>
        private FileTransferBase TransferFactory(Uri source, Uri dest)
        {
            //上传
            if(source.IsFile && !dest.IsFile)
            {
                return new LocalFileUploader();
            }
            //下载
            else if(!source.IsFile && dest.IsFile)
            {
                return new ExternFileDownloader();
            }
            //共享
            else if (!source.IsFile && !dest.IsFile)
            {
                return new ThreeBoxFileTransfer();
            }
            else
            {
                return new LocalFileCopyToLocal();
            }
        }

        public override void Dispose()
        {
            if (TransferModule != null)
            {
                // Cancel runs first, so even modules whose Dispose does nothing still get a cancel
                // request.
                TransferModule.Cancel();
                TransferModule.Dispose();
                TransferModule = null;
            }
        }
    }
}
