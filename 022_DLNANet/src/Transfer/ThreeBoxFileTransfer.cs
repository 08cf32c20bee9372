/*
 * Relays a remote resource to another remote endpoint through this machine: it opens a GET on the
 * source, opens a POST to the destination and copies the body between them in 4096-byte blocks.
 * Completion is reported with the exception when any step fails, and Canceled is always false.
 */
using System;
using System.IO;
using System.Net;
namespace DLNA.Net.Transfer
{
    /// <summary>
    /// 作为中间文件服务器存在（先下载，后上传）
    /// </summary>
    internal class ThreeBoxFileTransfer : FileTransferBase
    {
        public ThreeBoxFileTransfer()
        {
            TimeOut = 5 * 1000;
        }
        public override void Transfer(Uri sourceURI, Uri destURI, int workID)
        {
            WorkID = workID;

            IsBusy = true;
            Stream downloadStream = null;
            WebResponse rspns = null;
            Stream uploadStream = null;
            try
            {
                HttpWebRequest DonwloadWebRequest = (HttpWebRequest)WebRequest.Create(sourceURI);
                // Both requests use TimeOut, which defaults to five seconds.
                DonwloadWebRequest.Timeout = TimeOut;
                rspns = DonwloadWebRequest.GetResponse();
                downloadStream = rspns.GetResponseStream();

                HttpWebRequest UploadWebRequest = (HttpWebRequest)WebRequest.Create(destURI);
                UploadWebRequest.Timeout =TimeOut;
                UploadWebRequest.Method = "POST";
                UploadWebRequest.Accept = "*/*";
                UploadWebRequest.UserAgent = "DLNADOC/1.50";
                // A DLNA header asking the receiver to treat the upload as a background transfer.
                UploadWebRequest.Headers.Add("transferMode.dlna.org", "Background");
                // The upload length is taken from the source response; if the source sends no
                // length, the upload is sent chunked.
                if (rspns.ContentLength >= 0)
                    UploadWebRequest.ContentLength = rspns.ContentLength;
                else
                    UploadWebRequest.SendChunked = true;
                uploadStream = UploadWebRequest.GetRequestStream();
                //启用下载任务  
                byte[] bt = new byte[4096];
                int readCount = 0;
                long totalLen = rspns.ContentLength;
                long currentPosition = 0;
                // Raised only after both connections are open, so a failure while connecting
                // yields a completed event with no started event before it.
                OnTransferStarted(new TransferStartedEventArgs(workID));
                while ((readCount = downloadStream.Read(bt, 0, bt.Length)) > 0)
                {
                    uploadStream.Write(bt, 0, readCount);
                    currentPosition += readCount;
                    // totalLen comes from the source response, so 2048 of 4096 bytes reports 50;
                    // when the length is unknown (-1), the value comes out negative.
                    OnTransferProgressChanged(new TransferProgressChangedEventArgs((int)(((double)currentPosition / (double)totalLen) * 100d), currentPosition, totalLen, workID));
                }
                uploadStream.Close();
                // Set to null after closing so the finally block does not close it a second time.
                uploadStream = null;
                // Getting the response finishes the POST; its body is not read.
                using (WebResponse uploadResponse = UploadWebRequest.GetResponse())
                {
                }
                OnTransferCompleted(new TransferCompletedEventArgs(false, null, workID));
            }
            catch (Exception exp)
            {
                OnTransferCompleted(new TransferCompletedEventArgs(false, exp, workID));
            }
            finally
            {
                if (downloadStream != null)
                    downloadStream.Close();

                if (rspns != null)
                    rspns.Close();

                if (uploadStream != null)
                {
                    try
                    {
                        uploadStream.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                // Cleared in finally, so it reads false after both success and failure.
                IsBusy = false;
            }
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
