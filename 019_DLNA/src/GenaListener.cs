/*
 * Receives GENA event notifications over HTTP and passes each request body to subscribers. Start
 * builds a callback URL from the local IP, a TCP port and the given path. It then starts a
 * background thread that serves requests in a loop, reads each body as text and raises
 * MessageReceived with it. Stop aborts the HTTP listener first, which unblocks the waiting thread,
 * and then aborts the thread itself.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using DLNA.Web;

namespace DLNA
{
    /// <summary>
    /// GENA事件发布
    /// </summary>
    internal class GenaListener
    {
        /// <summary>
        /// 回调URL
        /// </summary>
        public string CallBackURL { get; private set; }

        /// <summary>
        /// 监听线程
        /// </summary>
        private Thread ListenThread;

        /// <summary>
        /// GENA通知包接收事件
        /// </summary>
        public event EventHandler<NetDataReceivedEventArgs> MessageReceived;

        // 监听器
        private HttpListener listener;

        /// <summary>
        /// 构造函数
        /// </summary>
        public GenaListener()
        {
            // Stays empty until Start succeeds, so code that reads it earlier gets an empty
            // string, not null.
            CallBackURL = string.Empty;
        }

        /// <summary>
        /// Returns false only if building the URL or starting the thread throws. Errors inside the
        /// listener thread are only logged, so true does not prove the port was bound.
        /// </summary>
        public bool Start(string notifyPath)
        {
            try
            {
                var ipaddress = NetworkUtility.GetLocalIPAddress().ToString();
                var port = NetworkUtility.GetIdleTCPPort(5790).ToString();

                this.CallBackURL = string.Format("http://{0}:{1}/{2}", ipaddress, port, notifyPath);
                this.ListenThread = new Thread(this.ListenStartThreadProc) { IsBackground = true, Name = "GenaEventListener" };
                ListenThread.Start();

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// HTTP监听线程函数
        /// </summary>
        private void ListenStartThreadProc()
        {
            try
            {
                try
                {

                    listener = new HttpListener();

                    // The prefix holds only host and port, so requests to any path on that port
                    // reach this loop, not just notifyPath.
                    listener.Prefixes.Add(
                        string.Format(@"http://{0}/",
                            new Uri(this.CallBackURL).Authority));

                    while (true)
                    {
                        listener.Start();
                        HttpListenerContext context = listener.GetContext();

                        Stream inputStream = null;
                        HttpListenerResponse response = null;
                        try
                        {
                            HttpListenerRequest request = context.Request;
                            inputStream = request.InputStream;
                            string xml = new StreamReader(inputStream).ReadToEnd();

                            // Handlers run on this listener thread before the response is closed,
                            // so a slow handler delays the reply to the sender.
                            this.OnMessageReceived(this, new NetDataReceivedEventArgs(xml));

                            response = context.Response;
                        }
                        catch (Exception ex)
                        {
                            Win32.LogException("[DLNA]", ex.Message, ex.InnerException);
                        }
                        finally
                        {
                            if (inputStream != null) inputStream.Close();
                            // Closing the response sends a reply with no body written.
                            if (response != null) response.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached when setup or GetContext throws, for example after Stop aborts the
                    // listener; the loop then ends.
                    Win32.LogException("[DLNA]", ex.Message, ex.InnerException);
                }
            }
            finally
            {
                if (listener != null)
                {
                    if (listener.IsListening)
                    {
                        listener.Stop();
                        listener.Abort();
                        listener = null;
                    }
                }
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public bool Stop()
        {
            if (ListenThread != null)
            {
                // Aborting the listener first makes the blocked GetContext call throw, so the
                // thread can leave its loop.
                if (listener != null) listener.Abort();
                ListenThread.Abort();

                ListenThread = null;
            }
            return true;
        }

        protected virtual void OnMessageReceived(object sender, NetDataReceivedEventArgs e)
        {
            if (MessageReceived != null)
                MessageReceived(sender, e);
        }


    }
}
