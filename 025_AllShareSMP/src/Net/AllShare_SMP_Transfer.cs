/*
 * Declares the transfer contracts. An IFileTransfer starts an asynchronous copy from a source URI
 * to a destination URI, tagged with a work ID. An ITransferAction receives the start, progress and
 * completion events.
 */
using System;

namespace AllShare.SMP.Net
{
    internal enum DestType
    {
        Local,
        UDN,
        URL,
        Unknown,
    }

    public interface ITransferAction
    {
        void OnTransferStarted(TransferStartedEventArgs e);
        void OnTransferProgressChanged(TransferProgressChangedEventArgs e);
        void OnTransferCompleted(TransferCompletedEventArgs e);
    }

    public interface IFileTransfer : IDisposable
    {
        int TimeOut { get; set; }
        void TransferAsync(Uri sourceURI, Uri destURI, int workID);
        bool Cancel();
    }
}
