/*
 * Runs the notification-area icon that shows whether the Windows service named by DMSServcieName
 * is running. It lets the user start or stop that service, open or bring forward the desktop
 * process, or quit. The constructor builds the icon and menu, starts a remote server hosting
 * AllShareAgentEventMessage so remote events can reach the tray, starts a background thread that
 * watches the service, and only then publishes itself in Instance. Left clicks are sorted by a 100
 * ms timer into single clicks, which open the menu, and double clicks, which bring the process
 * forward. The displayed service state lives in the Enabled flags of the start and stop menu
 * items.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Drawing;
using Microsoft.Win32;
using AllShareRemote.Remote;
using Message = AllShareRemote.Message;
using AllShareTrayAgent.Resources;

namespace AllShareTrayAgent
{
    public class TrayContext : ApplicationContext
    {
        /// <summary>
        /// Click-sorting state shared by mNotifyIcon_MouseDown and doubleClickTimer; the timer
        /// resets all three after each decision.
        /// </summary>
        private bool isDoubleClick = false;
        private int timerElapsed = 0;
        private Point lastMousePoint;

		/// <summary>
		/// AllShareAgentEventMessage reaches the tray through this field to show balloons.
		/// </summary>
		public static TrayContext Instance = null;

        const uint SW_RESTORE = 9;

        private const string agentTitle = "Quavilor AllShare Agent";

        private const string AllShareProcessName = "AllShare";

        private const int TIMER_INTERVAL = 100;

        public String serviceOn = "";
        public String serviceOff = "";
        private Object xlock = new Object();

        private bool isFirstClick = true;

        private static string installPath = (string)Registry.GetValue(RegistryRoot, "InstallPath", "");
        private static string exePath = (string)Registry.GetValue(RegistryRoot, "InstallPath", "") + @"\AllShare.exe";
        private System.Windows.Forms.Timer showContextMenuTimer = new System.Windows.Forms.Timer();

        private const string RegistryRoot = @"HKEY_CURRENT_USER\Software\Quavilor\AllShare";
        private static string AllShareSettingPath = RegistryRoot + @"\Setting";
        /// <summary>
        /// Read once when the type is first used. A missing value gives "False" and a missing key
        /// gives null, and both leave the service alone in Initialize.
        /// </summary>
        private static string IsShareMyContents = (string)Registry.GetValue(AllShareSettingPath, "IsShareMyContents", "False");

        [DllImport("user32.dll", SetLastError = true)]
		static extern IntPtr FindWindow(
		   string lpClassName,
		   string lpWindowName
		);

		[DllImport("user32.dll", SetLastError = true)]
		static extern IntPtr SendMessage(
		   IntPtr hWnd,
		   uint Msg,
		   IntPtr wParam,
		   IntPtr lParam
		);

		[DllImport("user32.dll", SetLastError = true)]
		static extern bool ShowWindow(
			IntPtr hWnd,
			uint nCmdShow
		);

		[DllImport("user32.dll", SetLastError = true)]
		static extern bool SetForegroundWindow(
			IntPtr hWnd
		);

		/// <summary>
		/// Only an initial value; Initialize replaces it from the registry.
		/// </summary>
		private String DMSServcieName = @"QuavilorAllShare";
      
		public bool IsBackupFinished = true;
		public Thread monitoringThread;
        public bool IsSytemOffAfterBackup = false;

        public TrayContext()
        {
			// Instance is assigned after Initialize has started the remote server and the
			// monitoring thread has started.
			Initialize();
            StartMonitoringThread();     
            Instance = this;
        }

        private void Initialize()
        {
            serviceOn = Res.ATA_CTX_ServerStart;
            serviceOff = Res.ATA_CTX_ServerStop;
            
            // A missing key yields null and the value may be empty, so both cases fall back to the
            // same default name.
            DMSServcieName = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Quavilor\AllShareDMS", "ServiceName", "QuavilorAllShareV2.0");
            if (String.IsNullOrEmpty(DMSServcieName))
            {
                DMSServcieName = "QuavilorAllShareV2.0";
            }

            // The "true" check ignores case. The service is started and given the 5000 limit that
            // ServiceManager uses for its wait.
            if (IsShareMyContents != null && IsShareMyContents.ToLower().Equals("true"))
            {
                ServiceManager.startService(DMSServcieName, 5000);
            }

            mComponents = new System.ComponentModel.Container();
            mContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            // The first control installs the context of the thread that runs the tray.
            uiContext = SynchronizationContext.Current;

            // tray image
            CheckIcon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("AllShareTrayAgent.Images.AllShare_TrayCheckIcon.png"));
            ActiveIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("AllShareTrayAgent.Images.AllShare_TrayActiveIcon.ico"));
            DeactiveIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("AllShareTrayAgent.Images.AllShare_TrayDimmedIcon.ico"));

            mNotifyIcon = new System.Windows.Forms.NotifyIcon(mComponents);
            mNotifyIcon.ContextMenuStrip = mContextMenuStrip;
            mNotifyIcon.Visible = true;

            // tray handler
			mNotifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mNotifyIcon_MouseMove);
			mNotifyIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mNotifyIcon_MouseDown);
			mNotifyIcon.BalloonTipClicked += new System.EventHandler(this.mNotifyIcon_BalloonTipClicked);
        
			ToolStripMenuItem RunAllShareItem = new ToolStripMenuItem();
            RunAllShareItem.Name = "RunAllShare";
            RunAllShareItem.Text = Res.ATA_CTX_RunAllShare;
            RunAllShareItem.Image = ActiveIcon.ToBitmap();
            RunAllShareItem.Click += new System.EventHandler(this.RunAllShare_Click);
            mContextMenuStrip.Items.Add(RunAllShareItem);

            StartServiceItem = new ToolStripMenuItem();
            StartServiceItem.Name = "StartService";
            StartServiceItem.Text = Res.ATA_CTX_ServerStart;
            StartServiceItem.Click += new System.EventHandler(this.StartService_Click);
            mContextMenuStrip.Items.Add(StartServiceItem);

            StopServiceItem = new ToolStripMenuItem();
            StopServiceItem.Name = "StopService";
            StopServiceItem.Text = Res.ATA_CTX_ServerStop;
            StopServiceItem.Click += new System.EventHandler(this.StopService_Click);
            mContextMenuStrip.Items.Add(StopServiceItem);

            SystemOffItem = new ToolStripMenuItem();
            SystemOffItem.Name = "SystemOff";
            SystemOffItem.Text = Res.ATA_CTX_SystemOff;

			ToolStripSeparator sep = new ToolStripSeparator();
			sep.Name = "Separator1";
			mContextMenuStrip.Items.Add(sep);

			ToolStripMenuItem exitItem = new ToolStripMenuItem();
            exitItem.Name = "AgentOff";
            exitItem.Text = Res.ATA_CTX_AgentOff;
            exitItem.Click += new System.EventHandler(this.Exit_Click);
            mContextMenuStrip.Items.Add(exitItem);

            // The initial icon and menu state come from the current status; later changes come
            // from mouse moves and the monitoring thread.
            ServiceControllerStatus curServiceStatus = ServiceControllerStatus.Stopped;
            curServiceStatus = ServiceManager.getServiceStatus(this.DMSServcieName);
            
			if (curServiceStatus == ServiceControllerStatus.Running)
            {
                showOnService();
            }
            else
            {
                showOffService();
            }

			// Each tick adds TIMER_INTERVAL to timerElapsed; the timer runs only between a first
			// click and its decision.
			showContextMenuTimer.Interval = TIMER_INTERVAL;
            showContextMenuTimer.Tick += new System.EventHandler(this.doubleClickTimer);
            StartRemoteServer();
        }

        /// <summary>
        /// Shows a balloon from any thread. Mono builds the balloon as a window of the calling
        /// thread, which needs that thread's message loop, so it is shown on the tray's thread.
        /// </summary>
        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon)
        {
            // Post queues the call on the tray thread and returns at once, so worker threads never
            // wait for the UI. The arguments are captured by the anonymous delegate.
            uiContext.Post(delegate { mNotifyIcon.ShowBalloonTip(timeout, tipTitle, tipText, tipIcon); }, null);
        }

        public void StartRemoteServer()
        {
            try
            {
                this.rServer = new AllShareRemoteServer();
                // Hosts AllShareAgentEventMessage for remote callers. The returned port is
                // published only when it is non-empty, so an empty result leaves the stored value
                // unchanged.
                string portNumber = this.rServer.Initialize(typeof(AllShareAgent.Remote.AllShareAgentEventMessage), "TrayRemoteAgent", "AllShare.TrayRemoteAgent", "50010");
                // The media server dials the port published here.
                if (!string.IsNullOrEmpty(portNumber))
                {
                    Common.Util.RegistryManager.TrayRemoteAgentPortNumber = portNumber;
                }
            }
            catch (Exception ex)                            
            {                   
                AllShareAgent.Win32API.Win32.OutputDebugString("[AllShareAgent] Fail to initialize the remote agent: " + ex.ToString());
                // If setup throws, the failure is logged and the context is asked to exit.
                this.ExitThreadCore();    
            }
        }

        private void StartMonitoringThread()
        {
            // monitoring AllShare server
            monitoringThread = new Thread(monitoringDMSService);
            monitoringThread.Name = "AllShareMonitoringThread";
            // This is a background thread, so it doesn't keep the process alive after the message
            // loop ends.
            monitoringThread.IsBackground = true;
            monitoringThread.Start();
        }

        private void mNotifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
        }

        private void Setting_Click(object sender, EventArgs e)
        {
            activateAllShareProcess();
            SendKeys.Send("^O");
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            // The menu is disabled while the question box is open and re-enabled afterwards,
            // whichever answer is given.
            mNotifyIcon.ContextMenuStrip.Enabled = false;

			DialogResult dr = DialogResult.Yes;

			dr = MessageBox.Show(Res.ATA_MSG_AgentOffQuestion + " \n" + Res.ATA_MSG_AgentOffInfo, agentTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        
			if (dr == System.Windows.Forms.DialogResult.Yes)
			{
			// The click timer and the watcher are stopped before the icon is hidden. The service
			// is stopped before ExitThreadCore ends Application.Run in Program.Main.
			showContextMenuTimer.Stop();
			monitoringThread.Abort();
			mNotifyIcon.Visible = false;
			StopService_Click(this, null);
			  
			this.ExitThreadCore();
			}
			mNotifyIcon.ContextMenuStrip.Enabled = true;
        }

        private void RunAllShare_Click(object sender, EventArgs e)
        {
            activateAllShareProcess();
        }

        private void StartService_Click(object sender, EventArgs e)
        {
            // The balloon and the icon change happen only if the status reads Running once
            // startService returns.
            ServiceManager.startService(DMSServcieName, 5000);

            if (ServiceManager.getServiceStatus(DMSServcieName) == ServiceControllerStatus.Running)
            {
                mNotifyIcon.ShowBalloonTip(TIMER_INTERVAL, "Info", serviceOn, ToolTipIcon.Info);
                showOnService();
            }
        }

        private void StopService_Click(object sender, EventArgs e)
        {
            ServiceManager.stopService(DMSServcieName, 5000);

            ServiceControllerStatus curServiceStatus = ServiceManager.getServiceStatus(DMSServcieName);
            // StopPending also counts as stopped, so the menu flips even if the service is still
            // shutting down when the wait ends.
            if ((curServiceStatus == ServiceControllerStatus.Stopped) || (curServiceStatus == ServiceControllerStatus.StopPending))
            {
                showOffService();
            }
        }

        private void SystemOff_Click(object sender, EventArgs e)
        {
            // Toggles allowSystemOff and shows CheckIcon as the item's image while it is on.
            if (this.allowSystemOff == false)
            {
                this.allowSystemOff = true;
                SystemOffItem.Image = CheckIcon;
            }
            else
            {
                this.allowSystemOff = false;
                SystemOffItem.Image = null;
            }
        }

        private void TrayContextMenu_Opening(object sender, CancelEventArgs e)
        {
            return;
        }
        private void mNotifyIcon_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button counts. The first press records the cursor and starts the
            // timer. Another press while timerElapsed is still below DoubleClickTime marks a
            // double click. Because isFirstClick is reset only when the timer decides, a press
            // that comes later starts a new round.
            if (e.Button == MouseButtons.Left)
            {
                if (isFirstClick)
                {                   
                    isFirstClick = false;
                    lastMousePoint = Control.MousePosition;
                    showContextMenuTimer.Start();
                }
                else if (this.timerElapsed < System.Windows.Forms.SystemInformation.DoubleClickTime)
                {
                    isDoubleClick = true;
                }
            }
        }
        private void mNotifyIcon_MouseMove(object sender, MouseEventArgs e)
        {
            // update service state.
            ServiceControllerStatus curServiceStatus = ServiceManager.getServiceStatus(DMSServcieName);
            if (curServiceStatus == ServiceControllerStatus.Running)
            {
                showOnService();
            }
            else
            {
                showOffService();
            }
        }

        private void showOnService()
        {
            // StartServiceItem.Enabled acts as the "shown as off" marker, so repeated calls, such
            // as one per mouse move, change nothing once the on state is shown. Both items start
            // enabled, so the first call of either method takes effect.
            if (StartServiceItem.Enabled == true)
            {
                StartServiceItem.Enabled = false;
                StartServiceItem.Visible = false;
                StopServiceItem.Enabled = true;
                StopServiceItem.Visible = true;

                mNotifyIcon.Text = AllShareProcessName;
                mNotifyIcon.Icon = ActiveIcon;
            }
        }

        private void showOffService()
        {
            // Mirror of showOnService: StopServiceItem.Enabled marks the on state, and only a
            // switch from on changes anything.
            if (StopServiceItem.Enabled == true)
            {
                StartServiceItem.Enabled = true;
                StartServiceItem.Visible = true;

                StopServiceItem.Enabled = false;
                StopServiceItem.Visible = false;

                mNotifyIcon.Text = AllShareProcessName;
                mNotifyIcon.Icon = DeactiveIcon;
            }
        }

        private void activateAllShareProcess()
        {
            // Processes are matched by name without extension. When none runs, the executable is
            // started from the registry's InstallPath; otherwise the first match's main window is
            // restored and brought to the front.
            Process[] AllShareProcessArr = Process.GetProcessesByName(AllShareProcessName);
            string proccessPath = string.Empty;
            if (AllShareProcessArr.Length == 0)
            {
                proccessPath = ((string)Registry.GetValue(RegistryRoot, "InstallPath", "")) + "\\AllShare.exe";
                AllShareAgent.Win32API.Win32.OutputDebugString("[Process] " + proccessPath);
                Process.Start(proccessPath);
            }
			else
			{
				IntPtr allShareHandle = AllShareProcessArr[0].MainWindowHandle;
				ShowWindow(allShareHandle, SW_RESTORE);
				SetForegroundWindow(allShareHandle);
			}
			
        }

        private void deActivateAllShareProcess()
        {
            Process[] AllShareProcessArr = Process.GetProcessesByName(AllShareProcessName);
            if (AllShareProcessArr.Length == 0)
            {
                return;
            }
            // Only the first matching process is killed.
            AllShareProcessArr[0].Kill();
        }

        /// <summary>
        /// Check service running state
        /// </summary>
        private void monitoringDMSService()
        {
            // Alternates between two phases: polling while the service is stopped, and blocking
            // while it runs.
            while (true)
            {
                ServiceControllerStatus curServiceStatus = ServiceManager.getServiceStatus(DMSServcieName);
                if (curServiceStatus == ServiceControllerStatus.Stopped)
                {
                    lock (xlock)
                    {
                        // While the service is stopped, waits up to 5000 ms on xlock, which serves
                        // as the poll interval unless something pulses xlock.
                        System.Threading.Monitor.Wait(xlock, 5000);
                    }
                        continue;
                    
                }
                // Any status other than Stopped, including pending or paused states, is shown as
                // on.
                showOnService();

                // monitoring
                ServiceController dmsServcieCtroller = new ServiceController(DMSServcieName);
                // WaitForStatus without a timeout blocks this thread until the service reaches
                // Stopped. The thread then warns, shows the off state and goes back to polling.
                dmsServcieCtroller.WaitForStatus(ServiceControllerStatus.Stopped);

                this.ShowBalloonTip(TIMER_INTERVAL, "Warning", serviceOff, ToolTipIcon.Warning);
                showOffService();
            }
        }

        private void doubleClickTimer(object sender, EventArgs e)
        {
            // Elapsed time is counted in ticks rather than read from a clock. Example: with a
            // DoubleClickTime of 500, the decision comes on the fifth tick, when timerElapsed
            // reaches 500.
            this.timerElapsed += TIMER_INTERVAL;

            if (this.timerElapsed >=
                SystemInformation.DoubleClickTime)
            {

                showContextMenuTimer.Stop();
                if (isDoubleClick)
                {
                    activateAllShareProcess();
                }
                else
                {
                    // Display context menu.
                    MethodInfo mi = typeof(NotifyIcon).GetMethod("ShowContextMenu", BindingFlags.Instance | BindingFlags.NonPublic);
                    // Mono's NotifyIcon has no such method: the menu is shown directly there.
                    if (mi != null)
                    {
                        mi.Invoke(mNotifyIcon, null);
                    }
                    else
                    {
                        mNotifyIcon.ContextMenuStrip.Show(lastMousePoint);
                    }
                    // Moves the menu so its bottom-right corner sits at the click point. For a
                    // click at (1900, 1050) and a 200×120 menu, Left becomes 1700 and Top 930.
                    mNotifyIcon.ContextMenuStrip.Left = lastMousePoint.X - mNotifyIcon.ContextMenuStrip.Width;
                    mNotifyIcon.ContextMenuStrip.Top = lastMousePoint.Y - mNotifyIcon.ContextMenuStrip.Height;
                }

                // Resets the click state so the next press starts a new round.
                isFirstClick = true;
                this.isDoubleClick = false;
                this.timerElapsed = 0;
            }
        }

        private IContainer mComponents;
        public NotifyIcon mNotifyIcon;
        /// <summary>
        /// Captured in Initialize on the tray thread; ShowBalloonTip posts every balloon through
        /// it.
        /// </summary>
        private SynchronizationContext uiContext;
        private ContextMenuStrip mContextMenuStrip;
		private ToolStripMenuItem StartServiceItem;
        private ToolStripMenuItem StopServiceItem;
        private ToolStripMenuItem SystemOffItem;

        private Icon ActiveIcon;
        private Icon DeactiveIcon;
        private Bitmap CheckIcon;

        private AllShareRemote.Remote.AllShareRemoteServer rServer;

        /// <summary>
        /// Changed only by SystemOff_Click.
        /// </summary>
        private bool allowSystemOff = false;
    }
}
