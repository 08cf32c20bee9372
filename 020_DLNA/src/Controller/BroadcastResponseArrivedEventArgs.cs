/*
 * Carries one broadcast reply to event handlers: the sender's endpoint and the text received, both
 * fixed by the constructor.
 */
namespace DLNA.Controller
{
    using System;
    using System.Net;

    internal class BroadcastResponseArrivedEventArgs : EventArgs
    {
        #region Properties (2)

        public string Data { get; protected set; }

        public IPEndPoint IPAddress { get; protected set; }

        #endregion
        #region Initialization

        public BroadcastResponseArrivedEventArgs(IPEndPoint ip, string data)
        {
            IPAddress = ip;
            Data = data;
        }

        #endregion
    }
}
