/*
 * A WebClient whose HTTP requests use a configurable timeout in milliseconds, 2000 unless the
 * constructor gives another, and which can check whether a URL answers with status 200.
 */
using System;
using System.Net;
namespace DLNA.Net
{
    public class ExtendedWebClient : WebClient
    {
        private int TimeOut = 2000;

        public ExtendedWebClient()
            : base()
        { }
        public ExtendedWebClient(int timeOut)
            : base()
        {
            this.TimeOut = timeOut;
        }
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest rqst = base.GetWebRequest(address);
            // Only HTTP requests get the timeout, and only when the type matches exactly; other
            // request types, such as file requests, are returned unchanged.
            if (rqst.GetType() == typeof(HttpWebRequest))
                ((HttpWebRequest)rqst).Timeout = this.TimeOut;
            
            return rqst;
        }
        /// <summary>
        /// Returns true only when the response status is 200 OK; any exception, such as a malformed
        /// URL or an HTTP error status, yields false.
        /// </summary>
        public bool IsWebFileExist(string url)
        {
            try
            {
                WebRequest webRequest = base.GetWebRequest(new Uri(url));
                using (WebResponse webResponse = webRequest.GetResponse())
                if (((HttpWebResponse)webResponse).StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
