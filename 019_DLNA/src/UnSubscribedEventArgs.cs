/*
 * Empty event data raised by GenaNotifyListener after an unsubscribe request succeeds.
 */
using System;

namespace DLNA
{
    public class UnSubscribedEventArgs : EventArgs
    {
    }
}
