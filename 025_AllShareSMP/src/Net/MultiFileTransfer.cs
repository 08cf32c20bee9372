/*
 * Provides a lock-guarded list used as a queue, and a transfer class that picks a concrete
 * transfer by whether each URI is a local file. MultiFileTransfer creates one inner transfer per
 * TransferAsync call, forwards that transfer's started, progress and completed events as its own,
 * and passes Cancel and Dispose on to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Util;

namespace AllShare.SMP.Net
{
    /// <summary>
    /// List that adds and removes under a private lock; Enqueue appends to the end and Dequeue
    /// takes the first item.
    /// </summary>
    public class TaskQueue<T> : List<T>
    {
        private Object LockObject = new Object();

        public T Dequeue()
        {
            T first;
            lock (LockObject)
            {
                // First() throws InvalidOperationException when the list is empty.
                first = this.First();
                // Removes the first item equal to first, which is index 0 itself because First
                // returned that item.
                base.Remove(first);
            }
            return first;
        }

        public void Enqueue(T task)
        {
            lock (LockObject)
            {
                base.Add(task);
            }
        }

        /// <summary>
        /// Hides List.Add behind a private member that takes the lock; calls made through a
        /// List&lt;T&gt; reference still reach the base method without the lock.
        /// </summary>
        new private void Add(T task)
        {
            Enqueue(task);
        }

        new private bool Remove(T task)
        {
            bool ret;

            lock (LockObject)
            {
                ret = base.Remove(task);
            }
            return ret;
        }
    }

    /// <summary>
    /// Picks the file transfer object that matches the kinds of source and destination
    /// </summary>
    public class MultiFileTransfer : FileTransferBase
    {
        FileTransferBase TransferModule;

        public override bool IsBusy
        {
            get
            {
                if (TransferModule != null && TransferModule.IsBusy)
                    return true;

                return false;
            }
        }

        override public void TransferAsync(Uri sourceURI, Uri destURI, int workID)
        {
            WorkID = workID;

            // The previous transfer is disposed before it is replaced, so only one transfer runs
            // per instance. Its handlers are detached first so it cannot raise events here again.
            if (TransferModule != null)
            {
                TransferModule.TransferCompleted -= Transfer_TransferCompleted;
                TransferModule.TransferProgressChanged -= Transfer_TransferProgressChanged;
                TransferModule.TransferStarted -= Transfer_TransferStarted;
                TransferModule.Dispose();
            }

            // A new module is made on every call, even when the URI kinds match the previous
            // transfer's.
            TransferModule = TransferFactory(sourceURI, destURI);

            if (TransferModule != null)
            {


                TransferModule.TransferCompleted += new EventHandler<TransferCompletedEventArgs>(Transfer_TransferCompleted);
                TransferModule.TransferProgressChanged += new EventHandler<TransferProgressChangedEventArgs>(Transfer_TransferProgressChanged);
                TransferModule.TransferStarted += new EventHandler<TransferStartedEventArgs>(Transfer_TransferStarted);
                // Handlers are attached before starting, so a started event raised inside
                // TransferAsync is forwarded.
                TransferModule.TransferAsync(sourceURI, destURI, workID);
            }
        }

        void Transfer_TransferStarted(object sender, TransferStartedEventArgs e)
        {
            OnTransferStarted(e);
        }

        void Transfer_TransferProgressChanged(object sender, TransferProgressChangedEventArgs e)
        {
            OnTransferProgressChanged(e);
        }

        void Transfer_TransferCompleted(object sender, TransferCompletedEventArgs e)
        {
            // The sender is preferred so handlers come off the module that actually finished;
            // TransferModule is the fallback when the sender is not a FileTransferBase.
            FileTransferBase module = sender as FileTransferBase ?? TransferModule;
            if (module != null)
            {
                module.TransferCompleted -= Transfer_TransferCompleted;
                module.TransferProgressChanged -= Transfer_TransferProgressChanged;
                module.TransferStarted -= Transfer_TransferStarted;
            }
            OnTransferCompleted(e);
        }

        public override bool Cancel()
        {
            if (TransferModule != null)
                return TransferModule.Cancel();

            // False means no transfer has been started on this instance.
            return false;
        }

        private FileTransferBase TransferFactory(Uri source, Uri dest)
        {
            if (source.IsFile && !dest.IsFile)
            {//Local file -> External Buffer file
                return new LocalFileUploader();
            }
            else if (!source.IsFile && dest.IsFile)
            { //External Buffer file ->Local file
                return new ExternFileDownloader();
            }
            else if (!source.IsFile && !dest.IsFile)
            {//External Buffer file -> External Buffer file
                return new ThreeBoxFileTransfer();
            }
            else
            {//Local file -> Local file
                return new LocalFileCopyToLocal();
            }
        }

        public override void Dispose()
        {
           
            if (TransferModule != null)
            {
                // Cancels before disposing, and clears the field so IsBusy and Cancel report no
                // transfer afterwards.
                TransferModule.Cancel();
                TransferModule.Dispose();
                TransferModule = null;
            }
            
           
        }
    }
}
