/*
 * Exposes the four player events of _IDSCDMPlayerEvents_Event by forwarding each add and remove to
 * the provider's matching add_ or remove_ method. Finalize tears down the sink helpers and the
 * connection point while holding a lock on the provider object.
 */
using System.Runtime.InteropServices;
using System.Threading;

namespace QUADATO
{
    /// <summary>
    /// The events of _IDSCDMPlayerEvents_Event, each handed to its add_/remove_ method, and the
    /// cleanup that Dispose runs.
    /// </summary>
    internal sealed partial class _IDSCDMPlayerEvents_EventProvider
    {
        event _IDSCDMPlayerEvents_PlayStateChangedEventHandler _IDSCDMPlayerEvents_Event.PlayStateChanged
        {
            add { add_PlayStateChanged(value); }
            remove { remove_PlayStateChanged(value); }
        }

        event _IDSCDMPlayerEvents_PlayPositionChangedEventHandler _IDSCDMPlayerEvents_Event.PlayPositionChanged
        {
            add { add_PlayPositionChanged(value); }
            remove { remove_PlayPositionChanged(value); }
        }

        event _IDSCDMPlayerEvents_PlayErrorEventHandler _IDSCDMPlayerEvents_Event.PlayError
        {
            add { add_PlayError(value); }
            remove { remove_PlayError(value); }
        }

        event _IDSCDMPlayerEvents_FullScreenChangedEventHandler _IDSCDMPlayerEvents_Event.FullScreenChanged
        {
            add { add_FullScreenChanged(value); }
            remove { remove_FullScreenChanged(value); }
        }

        /// <summary>
        /// Unadvises every sink still attached and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            // The lock is on the provider itself, so this cleanup cannot interleave with any other
            // code that locks the same object.
            Monitor.Enter(this);
            try
            {
                // This is null when nothing was ever connected or cleanup has already run, so a
                // second call does nothing.
                if (m_ConnectionPoint != null)
                {
                    foreach (_IDSCDMPlayerEvents_SinkHelper helper in m_aEventSinkHelpers)
                    {
                        // Each helper's cookie ends that sink's subscription, and this has to
                        // happen while the connection point is still held, before it is released
                        // below.
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
