/*
 * Wraps one UPnP service of a device: it holds the URLs from the device description, parses the
 * service description on first use, and posts SOAP action requests to the control URL.
 * InvokeAction runs a request on the calling thread and returns the parsed reply, while
 * InvokeActionAsync runs the same request on a background thread and reports the outcome through
 * ActionResponseReceived. All requests of one instance go through SendMessage, which holds a lock,
 * so they run one at a time. Event subscription comes from the GenaNotifyListener base, built with
 * the event URL and a notify path made from the UDN and service ID.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.IO;

using System.Xml.Linq;
using DLNA.Web;
using DLNA.SOAP;

namespace DLNA
{
    public class Service : GenaNotifyListener, IService
    {
        // 서비스 정보.
        private ActionDetailInfo _ActionInfo;

        public uint Methods
        {
            get;

            private set;
        }

        public string ParentPresentationURL
        {
            get;

            private set;
        }

        public string ParentUDN
        {
            get;

            private set;
        }

        public uint StateVariables
        {
            get;

            private set;
        }

        public string Version
        {
            get;

            private set;
        }

        public string BaseURL
        {
            get;

            private set;
        }
        
        public ActionDetailInfo ActionInfo
        {
            // The first read downloads and parses the description from ServiceURL on the calling
            // thread, and the result is kept for later reads; a load failure throws to the caller
            // and leaves the cache empty.
            get
            {
                if (_ActionInfo == null)
                {
                    _ActionInfo = ServiceParser.ParseServiceXML(XDocument.Load(ServiceURL));
                }

                return _ActionInfo;
            }
        }

        public string ServiceType
        {
            get;

            private set;
        }

        public string ServiceID
        {
            get;

            private set;
        }

        public string SCPDURL
        {
            get;

            private set;
        }

        public string ControlURL
        {
            get;

            private set;
        }

        public string EventSubURL
        {
            get;

            private set;
        }
        
        /// <summary>
        /// Same as SCPDURL; it is the address ActionInfo loads from.
        /// </summary>
        public string ServiceURL
        {
            get
            {
                return SCPDURL;
            }
        }
        
        public ServiceIdName ServiceIdName
        {
            get;

            private set;
        }

        public event EventHandler<ActionResponseReceivedEventArgs> ActionResponseReceived;

        /// <summary>
        /// Shared by every SendMessage call on this instance, so synchronous and background
        /// requests never overlap.
        /// </summary>
        private object SendMessageLock = new object();

        /// <summary>
        /// Passes the event URL and a notify path of the UDN, a slash and the service ID to the
        /// base, so udn "U" and id "I" give "U/I"; the service ID is also matched against
        /// ServiceIdName.
        /// </summary>
        internal Service(string type, string id, string scpdURL, string controlURL, string eventSubURL, string baseURL, string udn)
            : base(eventSubURL, udn + @"/" + id)
        {
            ServiceType = type;
            ServiceID = id;
            SCPDURL = scpdURL;
            ControlURL = controlURL;
            EventSubURL = eventSubURL;
            BaseURL = baseURL;

            this.ServiceIdName = ConvertToServiceIdName(ServiceID);
        }

        /// <summary>
        /// 서비스에 비동기 엑션 요청 합니다, 엑션 요청 결과는 ActionResponseReceived 이벤트를 통해 이루어 집니다.
        /// </summary>
        public bool InvokeActionAsync(IAction action, string userAgent, bool expect100Continue)
        {
            // Always returns true once the thread starts; errors reach callers only through the
            // event, and the handler runs on this background thread, not the caller's.
            var threadPoc = new Thread(SendMessageThreadProc);
            threadPoc.IsBackground = true;
            threadPoc.Name = "InvokeAction";

            // The three values are packed in this order, which SendMessageThreadProc checks before
            // using them.
            object[] param = new object[] { action, userAgent, expect100Continue };

            threadPoc.Start(param);

            return true;
        }

        /// <summary>
        /// Synchronous path: builds the envelope in the ServiceType namespace, sends it and parses
        /// the reply; a SOAP fault or network error is thrown to the caller.
        /// </summary>
        public Action InvokeAction(IAction action, string userAgent, bool expect100Continue)
        {
            XDocument envelope = Generator.Create(action, XNamespace.Get(this.ServiceType));
            string response = SendMessage(envelope, userAgent, expect100Continue);
            return ResponseParser.ExtractAction(response);
        }

        private void SendMessageThreadProc(object param)
        {
            // A parameter of the wrong shape ends the thread without raising
            // ActionResponseReceived.
            if (!(param is object[]) || (param as object[]).Length != 3)
            {
                return;
            }

            object[] paramArr = param as object[];

            if (!(paramArr[0] is IAction) || !(paramArr[1] is string) || !(paramArr[2] is bool))
            {
                return;
            }

            IAction actionRequested = paramArr[0] as IAction;
            XDocument envelope = Generator.Create(actionRequested, XNamespace.Get(this.ServiceType));

            string actionName = ExtractActionName(envelope);
            string response = string.Empty;
            Exception error = null;
            // Errors are caught and handed to the event instead of being thrown, so a failed call
            // still raises ActionResponseReceived with an empty response and the exception.
            try
            {
                response = SendMessage(envelope, paramArr[1].ToString(), (bool)paramArr[2]);
            }
            catch (Exception ex)
            {
                error = ex;
            }

            // 이벤트를 통해 결과를 반환합니다.
            if (ActionResponseReceived != null)
            {
                ActionResponseReceived(this, new ActionResponseReceivedEventArgs(actionName, actionRequested, response, error, false));
            }
        }


        private string SendMessage(XDocument envelope, string userAgent, bool expect100Continue)
        {
            lock (SendMessageLock)
            {
                // XDocument.ToString leaves out the XML declaration, so it is added in front by
                // hand.
                var request = envelope.Declaration.ToString() + envelope.ToString();

                string actionName = ExtractActionName(envelope);

                string response = string.Empty;

                var webRequest = (HttpWebRequest)HttpWebRequest.Create(this.ControlURL);
                webRequest.Method = "POST";

                try
                {
                    // The user agent is UTF-8 encoded and each byte widened to one char, so
                    // non-ASCII text turns into several chars, e.g. é becomes U+00C3 U+00A9; a
                    // failure here is logged and the request goes on without a user agent.
                    byte[] buffer = Encoding.UTF8.GetBytes(userAgent);
                    var s = ConvertString.GetString(buffer, 0, buffer.Length);
                    webRequest.UserAgent = s;
                }
                catch (Exception ex)
                {
                    Win32.LogException("[DLNA]", ex.Message, ex.InnerException);
                }

                webRequest.ContentType = "text/xml; charset=\"utf-8\"";
                // The SOAPACTION header is the service type, a hash and the action name inside
                // double quotes, e.g. "T#Browse" for type T and action Browse.
                webRequest.Headers.Add("SOAPACTION", "\"" + this.ServiceType + "#" + actionName + "\"");

                // Exact, case-sensitive names: Search and CreateObject get 30 seconds, every other
                // action 5 seconds.
                if (actionName.Equals("Search") || actionName.Equals("CreateObject"))
                {
                    webRequest.Timeout = 30000;
                }
                else
                {
                    webRequest.Timeout = 5000;
                }

                webRequest.ServicePoint.Expect100Continue = expect100Continue;
                webRequest.Accept = "*/*";

                Stream requestStream = null;

                try
                {
                    requestStream = webRequest.GetRequestStream();
                    {
                        byte[] requestBytes = Encoding.UTF8.GetBytes(request);
                        requestStream.Write(requestBytes, 0, requestBytes.Length);
                    }
                    requestStream.Close();

                    System.Net.WebResponse webResponse = null;
                    StreamReader reader = null;

                    try
                    {
                        // GetResponse throws a WebException for an HTTP error status, which the
                        // catch below turns into a parsed SOAP error.
                        webResponse = webRequest.GetResponse();
                        Stream responseStream = webResponse.GetResponseStream();
                        reader = new StreamReader(responseStream, System.Text.Encoding.UTF8);

                        response = reader.ReadToEnd();
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                        }

                        if (webResponse != null)
                        {
                            webResponse.Close();
                        }
                    }
                }
                catch (WebException ex)
                {
                    // The fault body in the response is parsed into an exception whose description
                    // and code are logged before it is thrown to the caller.
                    var soapEx = ErrorParser.ParseErrorResponse(ex);
                    Win32.LogMessage("[UPnPException] " + actionName + " : " + soapEx.Description + " (" + soapEx.Code + ")");
                    throw soapEx;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (requestStream != null)
                    {
                        requestStream.Close();
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Returns the local name of the first element under the SOAP Body, which is the action
        /// element, or an empty string if there is no Body or it has no children.
        /// </summary>
        public static string ExtractActionName(XDocument envelope)
        {
            try
            {
                var body = envelope.Descendants(Namespace.s + "Body");

                foreach (XElement item in body.Descendants())
                {
                    return item.Name.LocalName;
                }
            }
            catch { }

            return string.Empty;
        }

        /// <summary>
        /// This hides rather than overrides the base Dispose, so it only runs when called through a
        /// Service reference; it unsubscribes via the base and then detaches every action response
        /// handler.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            if (ActionResponseReceived != null)
            {
                foreach (EventHandler<ActionResponseReceivedEventArgs> handler in ActionResponseReceived.GetInvocationList())
                {
                    ActionResponseReceived -= handler;
                }
            }
        }

        /// <summary>
        /// Upper-cases the ID and returns the first ServiceIdName whose name appears anywhere in
        /// it, trying names in the order Enum.GetNames returns them; with no match it returns
        /// Unknown.
        /// </summary>
        private static ServiceIdName ConvertToServiceIdName(string serviceId)
        {
            var id = serviceId.ToUpper();

            foreach (var item in Enum.GetNames(typeof(ServiceIdName)))
            {
                if (id.Contains(item.ToUpper()))
                {
                    return (ServiceIdName)Enum.Parse(typeof(ServiceIdName), item);
                }
            }

            return ServiceIdName.Unknown;
        }
    }
}
