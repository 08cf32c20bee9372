/*
 * Subclasses a Win32 window through NativeWindow so callers can hook its messages. Each message is
 * offered to the hooks in the order they were added until one sets handled, and only messages that
 * no hook handled reach the default window procedure.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows.Forms;

namespace AllShare.Media.DirectShow.MediaPlayers
{
	public class HiddenWindow : System.Windows.Forms.NativeWindow
	{
		public delegate IntPtr WndProcHookDelegate (IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

		readonly List<WndProcHookDelegate> m_handlerlist = new List<WndProcHookDelegate> ();

		public void AddHook (WndProcHookDelegate method)
		{
		    lock(m_handlerlist)
		    {
			    m_handlerlist.Add (method);
		    }
		}

		public void RemoveHook (WndProcHookDelegate method)
		{
            lock(m_handlerlist)
		    {
			    m_handlerlist.Remove (method);
		    }
		}

		protected override void WndProc (ref Message m)
		{
			bool handled = false;

            // The lock keeps AddHook and RemoveHook on other threads from changing the list
            // mid-loop. A hook that adds or removes hooks on the same thread changes the list
            // during the foreach, which throws InvalidOperationException.
            lock(m_handlerlist)
		    {
                foreach (WndProcHookDelegate callback in m_handlerlist)
                {
                    // The IntPtr a hook returns is discarded; only the handled flag decides what
                    // happens next.
                    callback(m.HWnd, m.Msg, m.WParam, m.LParam, ref handled);

                    if (handled)
                        break;
                }
            }
            
			if (!handled)
				base.WndProc (ref m);
		}
	}
}
