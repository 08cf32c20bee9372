/*
 * Receives events from the remote side through its AllShareUIRemoteObject base and turns
 * auto-backup events into tray balloon notices, while the other events only write a debug string.
 * Each balloon is raised on a new background thread that calls
 * TrayContext.Instance.ShowBalloonTip, which then posts it to the tray's UI thread. The flag
 * mStartedBalloonShown is read and written only through Interlocked.Exchange. OnBackupStarted
 * always sets it, progress and object-creation events show a 'started' balloon only when it was
 * still 0, and a completed event clears it for the next backup.
 */
using System;
using AllShareRemote;
using Message = AllShareRemote.Message;
using System.Windows.Forms;
using System.Threading;

namespace AllShareAgent.Remote
{
    public class AllShareAgentEventMessage : AllShareUIRemoteObject
    {
        // 1 once the 'started' balloon has been shown for the current backup, 0 after completion.
        private int mStartedBalloonShown;

        #region event

        #region pair of event handler.
        public override void OnScanCompleted(String arg)
        {
            Win32.OutputDebugString("[AllShareAgent] OnScanCompleted");
        }

        /// <summary>
        /// The ScanCompleted delegate is copied to a local before the null check, so a handler
        /// removed on another thread between the check and the call can't cause a null invoke. arg
        /// is turned into text with ToString, so a null arg throws here.
        /// </summary>
        private void OnScanCompletedThreadProc(object arg)
        {
            ScanCompletedDelegate e = this.ScanCompleted;
            if (e != null)
            {
                e(arg.ToString());
            }
        }

        public override void OnScanStarted(String arg)
        {
            Win32.OutputDebugString("[AllShareAgent] OnScanStarted");
        }

        /// <summary>
        /// Uses the same local-copy pattern as OnScanCompletedThreadProc, here for ScanStarted.
        /// </summary>
        private void OnScanStartedThreadProc(object arg)
        {
            ScanStartedDelegate e = this.ScanStarted;
            if (e != null)
            {
                e(arg.ToString());
            }
        }

        public override void OnClientAccess(String ip, String userAgent, String mac)
        {
            // Only the IP and the user agent are logged; mac is received but not written out.
            Win32.OutputDebugString("[AllShareAgent] IP/UAgent:" + ip + "/" + userAgent);
        }

        public override void OnScanCanceled(String arg) { Win32.OutputDebugString("[AllShareAgent] OnScanCanceled"); }
        public override void OnScanProgressChanged() { Win32.OutputDebugString("[AllShareAgent] OnScanProgressChanged"); }
        public override void OnWakeUpStarted(Message.WakeUpStartedEvent e) { Win32.OutputDebugString("[AllShareAgent] OnWakeUpStarted"); }
        public override void OnDownloadCompleted(Message.DownloadCompletedEvent e) { Win32.OutputDebugString("[AllShareAgent] OnDownloadCompleted"); }
        public override void OnDownloadStarted(Message.DownloadStartedEvent e) { Win32.OutputDebugString("[AllShareAgent] OnDownloadStarted"); }
        public override void OnHttpGetRequestReceived(Message.HttpGetRequestReceivedEvent e) { Win32.OutputDebugString("[AllShareAgent] OnHttpGetRequestReceived"); }
        public override void OnHttpGetResponsed(Message.HttpGetResponsedEvent e) { Win32.OutputDebugString("[AllShareAgent] OnHttpGetResponsed"); }
        public override void OnUpnpActionReceived(Message.UpnpActionReceivedEvent e) { Win32.OutputDebugString("[AllShareAgent] OnUpnpActionReceived"); }
        public override void OnUpnpActionResponsed(Message.UpnpActionResponsedEvent e) { Win32.OutputDebugString("[AllShareAgent] OnUpnpActionResponsed"); }
        public override void OnSystemOffStarted(Message.SystemOffStartedEvent e) { Win32.OutputDebugString("[AllShareAgent] OnSystemOffStarted"); }
        public override void OnBackupCompletedByOtherApp(Message.AutoBackupCompletedByOtherAppEvent e) { Win32.OutputDebugString("[AllShareAgent] OnBackupCompletedByOtherApp"); }

        #region autobackup event
        public override void OnBackupStarted(Message.AutoBackupStartedEvent e)
        {
            Win32.OutputDebugString("AutoBackup OnBackupStarted");
            // Sets the flag to 1 whatever its old value, so later progress or create-object events
            // of this backup won't raise a second 'started' balloon.
            Interlocked.Exchange(ref mStartedBalloonShown, 1);
            Thread messageThread = new Thread(OnBackupStartedThreadProc);
            // The balloon is raised on a background thread so this handler returns at once and the
            // thread can't keep the process alive at exit.
            messageThread.IsBackground = true;
            messageThread.Start(e);
		}

        private void OnBackupStartedThreadProc(Object arg)
        {
            AllShareTrayAgent.TrayContext.Instance.ShowBalloonTip(100, "AutoBackup", "AutoBackup이 시작되었습니다", ToolTipIcon.Info);
        }

        public override void OnBackupCompleted(Message.AutoBackupCompletedEvent e)
        {
            Win32.OutputDebugString("AutoBackup Completed");
            // Clearing the flag rearms it, so the first event of the next backup can show the
            // 'started' balloon again.
            Interlocked.Exchange(ref mStartedBalloonShown, 0);
   
            Thread messageThread = new Thread(OnBackupCompletedThreadProc);
            messageThread.IsBackground = true;
            messageThread.Start(e);
        }

        private void OnBackupCompletedThreadProc(Object arg)
        {
            AllShareTrayAgent.TrayContext.Instance.ShowBalloonTip(100, "AutoBackup", "AutoBackup이 종료되었습니다.", ToolTipIcon.Info);
        }

        public override void OnBackupProgressChanged(Message.AutoBackupHttpPostEvent e)
        {
            try
            {
                // Exchange stores 1 and returns the old value in one atomic step, so only a caller
                // that sees 0 starts a balloon thread. Example: after a completed event the flag
                // is 0, so the first progress event gets 0 and shows the balloon, and the next
                // gets 1 and shows nothing. Two racing events can't both see 0.
                if (Interlocked.Exchange(ref mStartedBalloonShown, 1) == 0)
                {
                    Thread messageThread = new Thread(OnBackupStartedThreadProc);
                    messageThread.IsBackground = true;
                    messageThread.Start(e);
                }

                // This is called directly, not on a new thread, so its debug line is written on
                // the thread that delivered the event.
                OnBackupProgressChangedThreadProc(e);
            }
            catch (Exception ex)
            {
                // Any failure, such as a thread that fails to start, is only logged and does not
                // propagate out of this override.
                Win32.OutputDebugString(ex.ToString());
            }
        }

        private void OnBackupProgressChangedThreadProc(Object arg)
        {
            try
            {
                // The as cast yields null for any other argument type, and then nothing is
                // written.
                Message.AutoBackupHttpPostEvent e = arg as Message.AutoBackupHttpPostEvent;
                if (e != null)
                {
                    Win32.OutputDebugString("<< AutoBackup Progress Changed >>");
                }
            }
            catch (Exception ex)
            {
                Win32.OutputDebugString(ex.ToString());
			}
        }

        public override void OnBackupCreateObject(Message.AutoBackupCreateObjectEvent e)
        {
            try
            {
                // Uses the same once-per-backup rule as OnBackupProgressChanged, so either event
                // can be the one that shows the 'started' balloon.
                if (Interlocked.Exchange(ref mStartedBalloonShown, 1) == 0)
                {
                    Thread messageThread = new Thread(OnBackupStartedThreadProc);
                    messageThread.IsBackground = true;
                    messageThread.Start(e);
                }

                OnBackupreateObjectThreadProc(e);
            }
            catch (Exception ex)
            {
                Win32.OutputDebugString(ex.ToString());
            }
        }

        private void OnBackupreateObjectThreadProc(Object arg)
        {
            try
            {
                // A null or non-matching argument writes nothing.
                Message.AutoBackupCreateObjectEvent e = arg as Message.AutoBackupCreateObjectEvent;
                if (e != null)
                {
                    Win32.OutputDebugString("<< AutoBackup CreateObject >>");
                }
            }
            catch (Exception ex)
            {
                Win32.OutputDebugString(ex.ToString());
            }
        }

		#endregion autobackup event
		#endregion pair of event handler

#endregion event
	}
}
