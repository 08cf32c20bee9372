/*
 * Connects .NET handlers to a COM object's events by registering one sink helper per handler at
 * the object's connection point. The constructor keeps only the connection point container. The
 * first add call runs Init, which finds the connection point and creates the helper list. Each add
 * advises a new helper that holds one delegate and its cookie. Each remove unadvises the first
 * helper whose matching delegate equals the handler, and when that helper was the only one it
 * releases the connection point so a later add starts over.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace QUADATO
{
    internal sealed partial class _IDSCDMPlayerEvents_EventProvider : _IDSCDMPlayerEvents_Event, IDisposable
    {
        /// <summary>
        /// Kept for the object's lifetime, because Init may run again after the last remove has
        /// released the connection point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per added handler in add order; it is null before the first add
        /// and after the last helper is removed, which is why remove checks for null.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means not connected, and each add method uses that to decide whether to call Init
        /// first.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point for the event interface whose ID is built from the 16-byte
        /// array, then starts an empty helper list; a failing lookup surfaces as an exception, so
        /// the add stops before any helper is advised.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pCP = null;
            Guid tmp = new Guid(new byte[]{0xBD, 0x50, 0xA5, 0x40, 0xDB, 0x0B, 0x70, 0x45, 0xAD, 0x7A, 0x1D, 0x98, 0x3C, 0x3A, 0xB6, 0x4C});
            m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            m_ConnectionPoint = (IConnectionPoint)pCP;
            m_aEventSinkHelpers = new ArrayList();
        }

        public void add_PlayStateChanged(_IDSCDMPlayerEvents_PlayStateChangedEventHandler handler)
        {
            // Locking on the instance serializes all adds and removes, and the finally block
            // releases the lock even when Init or Advise throws.
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                // Every handler gets its own helper and its own advise connection, so adding the
                // same handler twice creates two connections and needs two removes.
                _IDSCDMPlayerEvents_SinkHelper helper = new _IDSCDMPlayerEvents_SinkHelper();
                int cookie = 0;
                // The cookie names this advise connection and is stored on the helper because
                // Unadvise needs it later; if Advise throws, the helper never reaches the list.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only this delegate field is set here, and the remove method for this event
                // matches helpers on this field alone.
                helper.m_PlayStateChangedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes only the first helper whose delegate equals the handler; delegate equality
        /// compares target and method, so a separately created delegate for the same method and
        /// object still matches. An unknown handler or a null list changes nothing.
        /// </summary>
        public void remove_PlayStateChanged(_IDSCDMPlayerEvents_PlayStateChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    // limit is the count before removal, and the loop breaks right after RemoveAt,
                    // so shifted indexes are never read.
                    int limit = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < limit; i++)
                    {
                        _IDSCDMPlayerEvents_SinkHelper helper = (_IDSCDMPlayerEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_PlayStateChangedDelegate != null && helper.m_PlayStateChangedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            // After Unadvise the COM object no longer calls this helper.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            /* If this is the last sink, detach the connection point */
                            if (limit == 1)
                            {
                                // With one handler added, limit is 1, so after removing it the
                                // connection point is released and both fields become null; the
                                // next add then runs Init again against the kept container.
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Follows the same steps as add_PlayStateChanged but stores the handler in the helper's
        /// position-changed delegate field.
        /// </summary>
        public void add_PlayPositionChanged(_IDSCDMPlayerEvents_PlayPositionChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IDSCDMPlayerEvents_SinkHelper helper = new _IDSCDMPlayerEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_PlayPositionChangedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Follows the same steps as remove_PlayStateChanged, matching on the position-changed
        /// delegate field.
        /// </summary>
        public void remove_PlayPositionChanged(_IDSCDMPlayerEvents_PlayPositionChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int limit = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < limit; i++)
                    {
                        _IDSCDMPlayerEvents_SinkHelper helper = (_IDSCDMPlayerEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_PlayPositionChangedDelegate != null && helper.m_PlayPositionChangedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            /* If this is the last sink, detach the connection point */
                            if (limit == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Follows the same steps as add_PlayStateChanged but stores the handler in the helper's
        /// error delegate field.
        /// </summary>
        public void add_PlayError(_IDSCDMPlayerEvents_PlayErrorEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IDSCDMPlayerEvents_SinkHelper helper = new _IDSCDMPlayerEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_PlayErrorDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Follows the same steps as remove_PlayStateChanged, matching on the error delegate field.
        /// </summary>
        public void remove_PlayError(_IDSCDMPlayerEvents_PlayErrorEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int limit = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < limit; i++)
                    {
                        _IDSCDMPlayerEvents_SinkHelper helper = (_IDSCDMPlayerEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_PlayErrorDelegate != null && helper.m_PlayErrorDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            /* If this is the last sink, detach the connection point */
                            if (limit == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Follows the same steps as add_PlayStateChanged but stores the handler in the helper's
        /// full-screen delegate field.
        /// </summary>
        public void add_FullScreenChanged(_IDSCDMPlayerEvents_FullScreenChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IDSCDMPlayerEvents_SinkHelper helper = new _IDSCDMPlayerEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_FullScreenChangedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Follows the same steps as remove_PlayStateChanged, matching on the full-screen delegate
        /// field.
        /// </summary>
        public void remove_FullScreenChanged(_IDSCDMPlayerEvents_FullScreenChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int limit = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < limit; i++)
                    {
                        _IDSCDMPlayerEvents_SinkHelper helper = (_IDSCDMPlayerEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_FullScreenChangedDelegate != null && helper.m_FullScreenChangedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            /* If this is the last sink, detach the connection point */
                            if (limit == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// No connection is made here; the cast throws InvalidCastException when the object does
        /// not implement IConnectionPointContainer.
        /// </summary>
        public _IDSCDMPlayerEvents_EventProvider(Object theObject)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)theObject;
        }

        /// <summary>
        /// Runs Finalize for cleanup, then suppresses finalization so that cleanup does not run a
        /// second time.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }

    }
}
