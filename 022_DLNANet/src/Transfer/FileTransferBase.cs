/*
 * Defines the event data, interfaces and abstract base shared by the transfer classes. A subclass
 * implements Transfer, Cancel and Dispose and reports its work by calling OnTransferStarted,
 * OnTransferProgressChanged and OnTransferCompleted, which raise the matching events to any
 * subscribers. Each event carries the work ID passed to Transfer, so a listener handling several
 * transfers can tell them apart.
 */
using System;
namespace DLNA.Net.Transfer
{
    /// <summary>
    /// Event data raised when a transfer begins, holding only its work ID.
    /// </summary>
    public class TransferStartedEventArgs : EventArgs
    {
        /// <summary>
        /// 传输的ID号
        /// </summary>
        public int UID { get; private set; }
        public TransferStartedEventArgs(int uid)
        {
            UID = uid;
        }
    }
    /// <summary>
    /// Values are set once by the constructor; a sender may pass 0 for both byte counts when it
    /// does not track sizes, as the local copy does.
    /// </summary>
    public class TransferProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 传输进度（100分比）
        /// </summary>
        public int ProgressPercentage { get; private set; }
        /// <summary>
        /// 已传Bytes
        /// </summary>
        public long BytesTransfered { get; private set; }
        /// <summary>
        /// 总共传送的Bytes
        /// </summary>
        public long TotalBytesToTranslate { get; private set; }
        /// <summary>
        /// 传送的ID号
        /// </summary>
        public int UID { get; private set; }
        public TransferProgressChangedEventArgs(int percentage, long bytesTransfered, long totalBytesToTranslate, int uid)
        {
            ProgressPercentage = percentage;
            BytesTransfered = bytesTransfered;
            TotalBytesToTranslate = totalBytesToTranslate;
            UID = uid;
        }
    }
    /// <summary>
    /// Canceled and Error are independent values, and a successful transfer is reported with
    /// Canceled false and Error null.
    /// </summary>
    public class TransferCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 是否取消操作
        /// </summary>
        public bool Canceled { get; private set; }
        /// <summary>
        /// 传输出错
        /// </summary>
        public Exception Error { get; private set; }
        /// <summary>
        /// 传输的ID号
        /// </summary>
        public int UID { get; private set; }
        public TransferCompletedEventArgs(bool canceled, Exception error, int uid)
        {
            Canceled = canceled;
            Error = error;
            UID = uid;
        }
    }
    /// <summary>
    /// Hooks a transfer calls to report its stages, implemented by FileTransferBase.
    /// </summary>
    public interface ITransferAction
    {
        void OnTransferStarted(TransferStartedEventArgs e);
        void OnTransferProgressChanged(TransferProgressChangedEventArgs e);
        void OnTransferCompleted(TransferCompletedEventArgs e);
    }
    /// <summary>
    /// 文件传输
    /// </summary>
    public interface IFileTransfer : IDisposable
    {
        /// <summary>
        /// 文件传输超时时间
        /// </summary>
        int TimeOut { get; set; }
        /// <summary>
        /// 传输文件
        /// </summary>
        /// <param name="sourceURI">sourceURI</param>
        /// <param name="destURI">destURI</param>
        void Transfer(Uri sourceURI, Uri destURI, int workID);
        /// <summary>
        /// 取消文件传输
        /// </summary>
        bool Cancel();
    }
    /// <summary>
    /// 文件传输基类
    /// </summary>
    public abstract class FileTransferBase : IFileTransfer, ITransferAction
    {
        public abstract void Transfer(Uri sourceURI, Uri destURI, int workID);
        public abstract bool Cancel();
        public abstract void Dispose();
        /// <summary>
        /// Timeout in milliseconds, given a default by several subclass constructors.
        /// </summary>
        public int TimeOut { get; set; }
        /// <summary>
        /// A plain stored flag here; subclasses either set it around their work or override the
        /// getter to compute it from their own state.
        /// </summary>
        public virtual bool IsBusy { get; set; }
        /// <summary>
        /// 文件传输操作UID
        /// </summary>
        public int WorkID { get; set; }
        /// <summary>
        /// 开始传输文件
        /// </summary>
        public event EventHandler<TransferStartedEventArgs> TransferStarted;
        /// <summary>
        /// 文件传输进度改变时
        /// </summary>
        public event EventHandler<TransferProgressChangedEventArgs> TransferProgressChanged;
        /// <summary>
        /// 文件传输完成
        /// </summary>
        public event EventHandler<TransferCompletedEventArgs> TransferCompleted;
        /// <summary>
        /// Each On method raises its event only when a handler is attached, on the thread that
        /// called it, with this object as the sender.
        /// </summary>
        public virtual void OnTransferStarted(TransferStartedEventArgs e)
        {
            if (TransferStarted != null) 
                TransferStarted(this, e);
        }
        public virtual void OnTransferProgressChanged(TransferProgressChangedEventArgs e)
        {
            if (TransferProgressChanged != null) 
                TransferProgressChanged(this, e);
        }
        public virtual void OnTransferCompleted(TransferCompletedEventArgs e)
        {
            if (TransferCompleted != null) 
                TransferCompleted(this, e);
        }
    }
}
