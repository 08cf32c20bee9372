/*
 * A WebClient whose requests each get a timeout, taken from RegistryManager.WebRequestTimeout
 * unless the constructor supplies one.
 */
using System;
using System.Net;

namespace Common.Util
{
    public class ExtendedWebClient : WebClient
    {
        private int TimeOut = RegistryManager.WebRequestTimeout;

        public ExtendedWebClient()
        {
        }

        public ExtendedWebClient(int timeOut)
        {
            TimeOut = timeOut;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            // WebRequest.Timeout reads this value as milliseconds.
            request.Timeout = TimeOut;

            return request;
        }
    }
}
