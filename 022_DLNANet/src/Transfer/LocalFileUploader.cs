/*
 * Uploads a local file as a chunked HTTP POST, streaming it in 4096-byte blocks and reporting
 * progress after each block. Transfer runs on the calling thread and records that thread, so
 * IsBusy reads true while it works. Whatever happens, the finally block closes the streams, asks
 * for the server response and raises the completed event, counting a thread abort as cancellation
 * and any other exception as the error.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Net.Cache;
namespace DLNA.Net.Transfer
{
    /// <summary>
    /// 定义文件上传单位
    /// </summary>
    internal class UploadTask
    {
        public Uri SourceURI { get; private set; }
        public Uri DestURI { get; private set; }
        public int WorkID { get; private set; }
        public UploadTask(Uri source, Uri dest, int workID)
        {
            SourceURI = source;
            DestURI = dest;
            WorkID = workID;
        }
    }
    internal class LocalFileUploader : FileTransferBase
    {
        //实现文件传输过程
        Thread UploadThread = null;
        public override bool IsBusy
        {
            get { return (UploadThread != null && UploadThread.IsAlive); }
        }
        public LocalFileUploader()
        {
            TimeOut = 30000;
        }
        public override void Transfer(Uri sourceURI, Uri destURI, int workID)
        {
            WorkID = workID;
            UploadThread = Thread.CurrentThread;
            Dispose();
            bool canceled = false;
            Exception error = null;
            OnTransferStarted(new TransferStartedEventArgs(workID));
            Stream uploadStream = null;
            FileStream localFileStream = null;
            HttpWebRequest uploadRequest = null;
            try
            {
                uploadRequest = WebRequest.Create(destURI) as HttpWebRequest;
                uploadRequest.Method = "POST";
                uploadRequest.Accept = "*/*";
                uploadRequest.UserAgent = "DLNADOC/1.50";
                // A value of -1 means no timeout, so a long upload is not cut off by the request
                // timeout.
                uploadRequest.Timeout = -1;
                uploadRequest.KeepAlive = false;
                // Chunked sending lets the body go out without a Content-Length known in advance.
                uploadRequest.SendChunked = true;
                uploadRequest.ContentType = "application/x-www-form-urlencoded";
                uploadRequest.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                //这是传输大文件时，进度为零的根本原因，默认是true
                uploadRequest.AllowWriteStreamBuffering = false;
                uploadStream = uploadRequest.GetRequestStream();
                //上传文件操作  
                long totalLength = new FileInfo(sourceURI.LocalPath).Length;
                long currentPosition = 0;
                byte[] bt = new byte[4096];
                // Opened read-only with FileShare.Read, so other readers may keep the file open
                // during the upload.
                localFileStream = new FileStream(sourceURI.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                int readCount = 0;
                while ((readCount = localFileStream.Read(bt, 0, bt.Length)) > 0)
                {
                    uploadStream.Write(bt, 0, readCount);
                    currentPosition += readCount;
                    // The percentage truncates toward zero: 8192 of 10000 bytes gives 81.92,
                    // reported as 81. An empty file skips the loop and reports no progress.
                    OnTransferProgressChanged(new TransferProgressChangedEventArgs((int)((double)currentPosition / (double)totalLength * 100.0), currentPosition, totalLength, workID));
                }
            }
            catch (ThreadAbortException)
            {
                //线程终止(正常情况)
                canceled = true;
                // A thread abort is reported as a cancellation with no error.
                error = null;
            }
            catch (Exception exp)
            {
                //逻辑错误时Throw, 并抛给客户端现实错误信息
                canceled = false;
                error = exp;
            }
            finally
            {
                if (localFileStream != null)
                {
                    try
                    {
                        localFileStream.Close();
                        localFileStream.Dispose();
                    }
                    catch { }
                }
                if (uploadStream != null)
                {
                    try
                    {
                        uploadStream.Close();
                        uploadStream.Dispose();
                    }
                    catch { }
                }
                if (uploadRequest != null)
                {
                    try
                    {
                        //通知服务器本次文件回传完成
                        WebResponse respons = uploadRequest.GetResponse();
                        respons.Close();
                    }
                    catch (Exception exp)
                    {
                        // A failure while getting the response is kept only when nothing earlier
                        // failed and the upload was not cancelled, so the first cause wins.
                        if (error == null && !canceled)
                        {
                            error = exp;
                        }
                    }
                }
                // Cleared before the completed event, so IsBusy already reads false inside its
                // handlers.
                UploadThread = null;
                OnTransferCompleted(new TransferCompletedEventArgs(canceled, error, workID));
            }
        }

        public override bool Cancel()
        {
            // Returns true without acting on the upload.
            return true;
        }
        public override void Dispose()
        {
        }
    }
}
