/*
 * Event data carrying one received message as a string; GenaNotifyListener forwards it as a
 * service event.
 */
using System;

namespace DLNA
{
    public class NetDataReceivedEventArgs : EventArgs
    {
        public string Data
        {
            get;

            private set;
        }

        public NetDataReceivedEventArgs(string rowData)
        {
            Data = rowData;
        }
    }
}
