/*
 * Manages a GENA event subscription for one service: it runs a local listener for incoming
 * notifications and sends SUBSCRIBE and UNSUBSCRIBE requests to the service's event URL. Subscribe
 * must start the listener first so its callback URL can go in the request, and UnSubscribe stops
 * the listener before cancelling with the stored SID. Both hold one lock and check IsSubscribed,
 * so a repeated call returns true without sending anything. Notifications from the listener are
 * re-raised as EventReceived, and the async variants report success through SubscribedToEvents and
 * UnSubscribedToEvents.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace DLNA.Web
{
    public class GenaNotifyListener : IGenaNotifyListener, IDisposable
    {
        public event EventHandler<SubscribedEventArgs> SubscribedToEvents;

        public event EventHandler<UnSubscribedEventArgs> UnSubscribedToEvents;

        public event EventHandler<ServiceEventReceivedEventArgs> EventReceived;

        /// <summary>
        /// Local receiver for event notifications; Subscribe sends its CallBackURL to the service,
        /// and its MessageReceived is forwarded to EventReceived.
        /// </summary>
        private GenaListener Listener;

        public bool IsSubscribed { get; private set; }

        public string SubscribeURL { get; private set; }

        /// <summary>
        /// Subscription ID returned by the service; empty until a subscribe succeeds, and sent back
        /// in UNSUBSCRIBE.
        /// </summary>
        private string SID = string.Empty;

        /// <summary>
        /// Serializes Subscribe and UnSubscribe so the flag, the listener and SID change together.
        /// </summary>
        private object SubscribeLockObj = new object();

        /// <summary>
        /// Path the listener serves notifications on, passed to Listener.Start.
        /// </summary>
        private string NotifyPath = string.Empty;

        public GenaNotifyListener(string subscribeURL, string notifyPath)
        {
            SubscribeURL = subscribeURL;
            NotifyPath = notifyPath;
            IsSubscribed = false;

            Listener = new GenaListener();
            Listener.MessageReceived += new EventHandler<NetDataReceivedEventArgs>(Listener_MessageReceived);
        }

        /// <summary>
        /// Re-raises with this object as sender and a fresh args object carrying the same data.
        /// </summary>
        private void Listener_MessageReceived(object sender, NetDataReceivedEventArgs e)
        {
            OnEventReceived(this, new NetDataReceivedEventArgs(e.Data));
        }

        /// <summary>
        /// 이벤팅 서비스에 비동기 구독을 요청 합니다, 구독 신청 결과는 SubscribedToEvents 이벤트를 통해 이루어 집니다.
        /// </summary>
        public bool SubscribeAsync()
        {
            // Returns true as soon as the thread starts; a subscribe that returns false raises no
            // event at all, and an exception is only logged.
            var threadPoc = new Thread(SubscribeAsyncThreadProc);
            threadPoc.IsBackground = true;
            threadPoc.Name = "Subscribe";
            threadPoc.Start();

            return true;
        }

        private void SubscribeAsyncThreadProc()
        {
            try
            {
                if (Subscribe())
                {
                    OnSubscribed(this, new SubscribedEventArgs());
                }
            }
            catch (Exception ex)
            {
                Win32.LogMessage("[GenaNotifyListener : Interrupted(SubscribeAsyncThreadProc())" + ex.Message);
            }
        }

        public bool Subscribe()
        {
            // Returns true at once when already subscribed; otherwise a listener that fails to
            // start means false and no request is sent.
            lock (SubscribeLockObj)
            {
                // 이미 구독 완료 됨
                if (IsSubscribed)
                {
                    return true;
                }

                if (Listener.Start(NotifyPath))
                {
                    return SendSubscribeMessage(Listener.CallBackURL);
                }

                return false;
            }
        }

        private bool SendSubscribeMessage(string callBackURL)
        {
            // 이미 구독 완료 됨
            if (IsSubscribed)
            {
                return true;
            }

            SID = string.Empty;

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(SubscribeURL);
            // SUBSCRIBE asks for a 300-second subscription and gives the listener's address in
            // angle brackets as the callback.
            request.Method = "SUBSCRIBE";
            request.Headers.Add("NT: upnp:event");
            request.Headers.Add("TIMEOUT: Second-300");
            request.Headers.Add(string.Format("CALLBACK: <{0}>", callBackURL));

            Stream requestStream = null;

            try
            {
                requestStream = request.GetRequestStream();
                // Writes an empty body so the request goes out with no content.
                requestStream.Write(new byte[] { }, 0, 0);
                requestStream.Close();

                var response = request.GetResponse();
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    reader.ReadToEnd();
                    if (response != null)
                    {
                        response.Close();
                    }
                }

                // The SID header is kept for the later UNSUBSCRIBE request; if the service sends
                // none, the indexer returns null and SID ends up null.
                SID = response.Headers["SID"];
            }
            catch
            {
                // Any failure, including an error status from the service, leaves IsSubscribed
                // false.
                return false;
            }
            finally
            {
                if (requestStream != null)
                {
                    requestStream.Close();
                }
            }

            // ----------------------------------
            // 구독 성공
            // ----------------------------------
            IsSubscribed = true;
            Console.WriteLine("Subscribe - " + callBackURL);
            return true;
        }

        /// <summary>
        /// 이벤팅 서비스에 비동기 구독을 취소 요청 합니다, 구독 신청 결과는 UnSubscribedToEvents 이벤트를 통해 이루어 집니다.
        /// </summary>
        public bool UnSubscribeAsync()
        {
            // Like SubscribeAsync, it returns true once the thread starts and raises
            // UnSubscribedToEvents only on success.
            var threadPoc = new Thread(UnSubscribeAsyncThreadProc);
            threadPoc.IsBackground = true;
            threadPoc.Name = "UnSubscribe";
            threadPoc.Start();

            return true;
        }

        private void UnSubscribeAsyncThreadProc()
        {
            try
            {
                if (UnSubscribe())
                {
                    OnUnSubscribed(this, new UnSubscribedEventArgs());
                }
            }
            catch (Exception ex)
            {
                Win32.LogMessage("[GenaNotifyListener : Interrupted(UnSubscribeAsyncThreadProc())" + ex.Message);
            }
        }

        public bool UnSubscribe()
        {
            // Returns true at once when not subscribed; the listener is stopped before the request
            // is sent, and if it will not stop the subscription stays in place and false is
            // returned.
            lock (SubscribeLockObj)
            {
                // 이미 구독 취소 완료 됨
                if (!IsSubscribed)
                {
                    return true;
                }

                if (Listener.Stop())
                {
                    return SendUnSubscribeMessage();
                }
                else
                {
                    return false;
                }
            }
        }

        private bool SendUnSubscribeMessage()
        {
            // 이미 구독 취소 완료 됨
            if (!IsSubscribed)
            {
                return true;
            }

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(SubscribeURL);
            request.Method = "UNSUBSCRIBE";
            // Identifies the subscription with the SID saved by the last successful subscribe.
            request.Headers.Add("SID: " + SID);

            Stream requestStream = null;

            try
            {
                requestStream = request.GetRequestStream();
                requestStream.Write(new byte[] { }, 0, 0);
                requestStream.Close();

                var response = request.GetResponse();
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    reader.ReadToEnd();

                    if (response != null)
                    {
                        response.Close();
                    }
                }
            }
            catch
            {
                // A failed request still clears the subscribed flag, so the next UnSubscribe
                // returns true without retrying; SID keeps its old value.
                IsSubscribed = false;
                return false;
            }
            finally
            {
                if (requestStream != null)
                {
                    requestStream.Close();
                }
            }

            // ----------------------------------
            // 구독 취소 성공
            // ----------------------------------
            SID = string.Empty;
            IsSubscribed = false;
            Console.WriteLine("UnSubscribe - ");
            return true;
        }

        protected virtual void OnSubscribed(object sender, SubscribedEventArgs e)
        {
            if (SubscribedToEvents != null)
            {
                SubscribedToEvents(sender, e);
            }
        }
        protected virtual void OnUnSubscribed(object sender, UnSubscribedEventArgs e)
        {
            if (UnSubscribedToEvents != null)
            {
                UnSubscribedToEvents(sender, e);
            }
        }

        protected virtual void OnEventReceived(object sender, NetDataReceivedEventArgs e)
        {
            if (EventReceived != null)
            {
                EventReceived(sender, new ServiceEventReceivedEventArgs(e.Data));
            }
        }

        /// <summary>
        /// Unsubscribes, stops the listener again to cover it running while IsSubscribed is false,
        /// then removes the forwarding handler and every subscriber from all three events so none
        /// of them is called afterwards.
        /// </summary>
        public void Dispose()
        {
            UnSubscribe();
            Listener.Stop();

            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in the constructor.
            Listener.MessageReceived -= new EventHandler<NetDataReceivedEventArgs>(Listener_MessageReceived);

            if (EventReceived != null)
            {
                foreach (EventHandler<ServiceEventReceivedEventArgs> handler in EventReceived.GetInvocationList())
                {
                    EventReceived -= handler;
                }
            }

            if (SubscribedToEvents != null)
            {
                foreach (EventHandler<SubscribedEventArgs> handler in SubscribedToEvents.GetInvocationList())
                {
                    SubscribedToEvents -= handler;
                }
            }

            if (UnSubscribedToEvents != null)
            {
                foreach (EventHandler<UnSubscribedEventArgs> handler in UnSubscribedToEvents.GetInvocationList())
                {
                    UnSubscribedToEvents -= handler;
                }
            }
        }
    }
}
