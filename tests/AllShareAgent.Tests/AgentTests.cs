/*
 * Tests the tray agent in two ways: starting, stopping and querying a real service through
 * ServiceManager, and reaching the tray's remoting endpoint. For the endpoint test, StartXvfb
 * first sets DISPLAY to a private X server. Only then is TrayContext built, on a dedicated STA
 * thread that runs its message loop. The test waits until that thread has built the tray and
 * captured its SynchronizationContext. It then dials the port the tray publishes, sends a
 * backup-started event and waits for the balloon. Cleanup runs on the UI thread through that
 * context, and the X server is killed only after the loop ends.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using AllShareRemote;
using AllShareRemote.Message;
using AllShareRemote.RemoteClients;
using AllShareTrayAgent;
using Common.Util;
using Xunit;

namespace AllShareAgent.Tests
{
    /// <summary>
    /// The tray agent's service control (through the service-manager stand-in and mono-service) and its
    /// remoting endpoint. Needs the adapter of netns.sh and Xvfb.
    /// </summary>
    public class AgentTests
    {
        // a service exe that is built beside the agent (bin/)
        private const string Service = "SimpleSlideShowServer";

        [Fact]
        public void StartServiceRunsTheServiceUnderMonoServiceAndStopServiceEndsIt()
        {
            // The finally stops the service even when an assertion fails, so a later run does not
            // start against a service left running.
            try
            {
                Assert.True(ServiceManager.startService(Service, 30000));
                Assert.Equal(ServiceControllerStatus.Running, ServiceManager.getServiceStatus(Service));
                Assert.True(ServiceManager.stopService(Service, 30000));
                Assert.Equal(ServiceControllerStatus.Stopped, ServiceManager.getServiceStatus(Service));
                // already stopped counts as stopped
                Assert.True(ServiceManager.stopService(Service, 1000));
            }
            finally
            {
                ServiceManager.stopService(Service, 30000);
            }
        }

        [Fact]
        public void AnUnknownServiceReadsAsStoppedAndCannotBeStartedOrStopped()
        {
            // An unknown name reads as Stopped rather than throwing, so status alone cannot tell a
            // missing service from a stopped one.
            Assert.Equal(ServiceControllerStatus.Stopped, ServiceManager.getServiceStatus("NoSuchService"));
            Assert.False(ServiceManager.startService("NoSuchService", 1000));
            Assert.False(ServiceManager.stopService("NoSuchService", 1000));
        }

        [Fact]
        public void ABackupEventSentToThePublishedPortShowsTheTrayBalloon()
        {
            using (Process xvfb = StartXvfb())
            {
                TrayContext tray = null;
                SynchronizationContext ui = null;
                // ready is set once the UI thread has built the tray and read its context; shown
                // is set from BalloonTipShown, which fires on the UI thread.
                ManualResetEvent ready = new ManualResetEvent(false);
                ManualResetEvent shown = new ManualResetEvent(false);
                Thread thread = new Thread(() =>
                {
                    tray = new TrayContext();
                    tray.mNotifyIcon.BalloonTipShown += delegate { shown.Set(); };
                    // Read on the thread that will run the loop, after the tray is built; the
                    // finally uses it to run cleanup on that thread.
                    ui = SynchronizationContext.Current;
                    ready.Set();
                    Application.Run(tray);
                });
                // WinForms needs a single-threaded apartment for its message loop and controls.
                thread.SetApartmentState(ApartmentState.STA);
                // A background thread cannot keep the test process alive if the loop never exits.
                thread.IsBackground = true;
                thread.Start();
                // The client dials only after the tray's constructor has run on the UI thread.
                Assert.True(ready.WaitOne(30000));
                try
                {
                    // as the media server dials the tray (008 AllShareAgentEventHandler)
                    AllShareRemoteClient client = new AllShareRemoteClient();
                    // The address is built from the port the tray publishes, so the test follows
                    // whatever port the tray actually took.
                    Assert.True(client.GetOjbect(typeof(AllShareUIRemoteObject), "tcp://localhost:" + RegistryManager.TrayRemoteAgentPortNumber + "/AllShare.TrayRemoteAgent"));
                    ((AllShareUIRemoteObject)client.msg).OnBackupStarted(new AutoBackupStartedEvent());
                    // The balloon is shown on the UI thread after the remote call returns, so the
                    // test waits for the event instead of checking right away.
                    Assert.True(shown.WaitOne(10000));
                }
                finally
                {
                    // Send runs the delegate on the UI thread and blocks until it finishes. Hiding
                    // the icon first removes it from the tray, and ExitThread ends Application.Run
                    // so that Join can return.
                    ui.Send(delegate { tray.mNotifyIcon.Visible = false; tray.ExitThread(); }, null);
                    thread.Join(10000);
                    // Xvfb is killed only after the tray has left its loop, so the tray never
                    // loses its display while it is running.
                    xvfb.Kill();
                }
            }
        }

        /// <summary>
        /// A private X server for the tray icon.
        /// </summary>
        private static Process StartXvfb()
        {
            // With -displayfd 1, Xvfb picks a free display number itself and writes it to its
            // standard output, so parallel runs do not collide.
            ProcessStartInfo info = new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 640x480x24");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process xvfb = Process.Start(info);
            // ReadLine blocks until Xvfb reports its number; a reply of "5" becomes DISPLAY=":5".
            // The third argument 1 replaces any DISPLAY already set.
            setenv("DISPLAY", ":" + xvfb.StandardOutput.ReadLine().Trim(), 1);
            return xvfb;
        }

        // the X library reads the process environment, which Environment.SetEnvironmentVariable leaves as it is under Mono
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);
    }
}
