/*
 * WebClient subclass that applies a timeout in milliseconds, a fixed User-Agent, no keep-alive and
 * an optional method override to each HTTP request it builds, and adds a status check for a URL.
 */
using System;
using System.Net;

namespace AllShare.SMP.Net
{
    /// <summary>
    /// HttpWebRequest에 Timeout, User-Agent, KeepAlive 를 설정하기 위함.
    /// </summary>
    internal class SMPWebClient : WebClient
    {
        public int TimeOut { get; set; }
        public string Method { get; set; }

        public SMPWebClient()
        {
            TimeOut = 10000; // 10초
        }


        protected override WebRequest GetWebRequest(Uri address)
        {           
            WebRequest request = base.GetWebRequest(address);
            // The exact type test means only HttpWebRequest instances get these settings; other
            // request types are returned as created.
            if (request.GetType() == typeof(HttpWebRequest))
            {
                ((HttpWebRequest)request).Timeout = TimeOut;
                (request as HttpWebRequest).UserAgent = "Quavilor AllShare";
                (request as HttpWebRequest).KeepAlive = false;
                // A null or empty Method keeps the method WebClient chose.
                if (!string.IsNullOrEmpty(Method))
                    (request as HttpWebRequest).Method = Method;
            }
            return request;
        }


        public bool IsWebFileExist(string url)
        {
            try
            {                                                           
                // Calls base.GetWebRequest directly, so none of the settings above apply here; any
                // failure returns false, including the WebException that GetResponse raises for
                // error statuses.
                WebRequest request = base.GetWebRequest(new Uri(url));
                using (WebResponse response = request.GetResponse())
                {
                    if (((HttpWebResponse)response).StatusCode == System.Net.HttpStatusCode.OK)
                        return true;
                    else
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }            
        }
    }
}
