/*
 * Event data with no payload; raising the event is the only information.
 */
using System;

namespace DLNA
{
    public class SubscribedEventArgs : EventArgs
    {
        public SubscribedEventArgs()
        {
        }
    }
}
