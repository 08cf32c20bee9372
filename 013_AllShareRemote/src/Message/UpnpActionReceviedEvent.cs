/*
 * Serializable event message that tags itself with E_EventType.UpnpActionReceived when
 * constructed.
 */
using System;

namespace AllShareRemote.Message
{
    [Serializable]
    public class UpnpActionReceviedEvent : IDMSEventMessage
    {
        public UpnpActionReceviedEvent()
        {
            EventType = E_EventType.UpnpActionReceived;
        }
    }
}
