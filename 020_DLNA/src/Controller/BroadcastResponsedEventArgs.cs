/*
 * Event data that carries one description URL string, given when the object is built.
 */
using System;

namespace DLNA.Controller
{
    internal class BroadcastResponsedEventArgs : EventArgs
    {
        public string DescriptionURL { get; set; }

        public BroadcastResponsedEventArgs(string descUrl)
        {
            DescriptionURL = descUrl;
        }
    }
}
