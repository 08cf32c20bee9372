/*
 * Sets up each HTTP request this WebClient makes: a 10-second timeout, a fixed user agent, no
 * keep-alive, and an optional Range header so that a fetch can start at a byte offset.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;

namespace AllShare.Media.Net
{
    class DLNAWebClient : WebClient
    {
        public int TimeOut { get; private set; }
        public long Range { get; private set; } //for Range Header
        public DLNAWebClient()
        {
            this.TimeOut = 10000;
            this.Range = 0;
        }
        public DLNAWebClient(long range)
        {
            this.TimeOut = 10000;
            this.Range = range;
        }
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request.GetType() == typeof(HttpWebRequest))
            {
                ((HttpWebRequest)request).Timeout = this.TimeOut;
                (request as HttpWebRequest).UserAgent = "Quavilor AllShare";
                (request as HttpWebRequest).KeepAlive = false;
                // AddRange with a positive offset asks for that byte through to the end, e.g.
                // Range 1024 gives bytes=1024-; zero, the default constructor's value, adds no
                // header.
                if (this.Range > 0)
                    (request as HttpWebRequest).AddRange(this.Range);
            }
            return request;
        }
    }
}
