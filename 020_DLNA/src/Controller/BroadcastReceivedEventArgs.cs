using System;
using System.Net;

namespace DLNA.Controller
{
    /// <summary>
    /// One SSDP message received on the multicast group (NOTIFY alive/byebye, or another control
    /// point's M-SEARCH) with the endpoint it came from.
    /// </summary>
    public class BroadcastReceivedEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public EndPoint Sender { get; private set; }

        public BroadcastReceivedEventArgs(EndPoint sender, string message)
        {
            Sender = sender;
            Message = message;
        }
    }
}
