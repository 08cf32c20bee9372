/*
 * Runs the DMS as a Windows service whose start can be held back after boot. OnStart reads a delay
 * in milliseconds from the registry (default 30000) and compares it with the system uptime; if
 * enough time has passed it starts at once, otherwise a background thread waits and then starts.
 * DoStart first sets the working directory from the registry InstallPath, then sets the logger
 * debug flag and attaches a file logger, and only then starts the manager singleton. OnStop
 * forwards to the same singleton. Registry failures are swallowed, so defaults apply.
 */
using System.IO;
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Diagnostics;
using AllShareDmsUtil.Manager;
using Microsoft.Win32;
using AllShareRemote.Util;

namespace AllShareDMS
{
    /// <summary>
    /// AllShareDMSService
    /// </summary>
    public partial class AllShareDMS : ServiceBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AllShareDMS()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// OnStart
        /// </summary>
        /// <param name="args">Arguments</param>
        protected override void OnStart(string[] args)
        {
            ///////////////////////////////////////////////////////////////
            // AllShare DMS가 자동시작 될때 Registry에 있는 LazyStartTime 값만큼 딜레이를 준다
            int lazyStartTime = 30000;

            // GetValue returns null when the DmsRoot key is absent, and a null or non-DWORD value
            // fails the int cast; either way the catch leaves lazyStartTime at 30000.
            try
            {
                lazyStartTime = (int)Microsoft.Win32.Registry.GetValue(AllShareDmsUtil.Configuration.ConfigurationManager.DmsRoot, "LazyStartTime", 30000);
                Logger.OutputDebugString("LazyStartTime = " + lazyStartTime);
            }
            catch
            {
            }

            // Environment.TickCount counts milliseconds since boot: with the default, a service
            // started 45000 ms after boot starts now, while one started at 12000 ms waits about
            // 18000 ms more on the thread below.
            if (Environment.TickCount >= lazyStartTime)
            {
                // 이미 설정된 시간(Launch 계속 될 수 있는 시간)이 지난 경우는 바로 시작
                DoStart();
            }
            else
            {
                System.Threading.Thread threadStart =
                    new System.Threading.Thread(this.StartProc);

                // A background thread lets OnStart return at once, so the service control manager
                // sees the service as started, and it does not keep the process alive.
                threadStart.IsBackground = true;
                threadStart.Start();
            }
        }

        private void StartProc()
        {
            // Timer 대신 thread로 처리함
            // 정해진 시간까지 대기후 AllShare DMS 시작

            int lazyStartTime = 30000;

            // The delay is read again here rather than passed in, with the same 30000 fallback.
            try
            {
                lazyStartTime = (int)Microsoft.Win32.Registry.GetValue(AllShareDmsUtil.Configuration.ConfigurationManager.DmsRoot, "LazyStartTime", 30000);
                Logger.OutputDebugString("LazyStartTime = " + lazyStartTime);
            }
            catch
            {
            }

            while (true)
            {
                // Polling once a second means the start can lag the target by up to a second. The
                // uint cast turns a tick count that has wrapped negative into a large value, which
                // ends the wait.
                if ((uint)Environment.TickCount >= lazyStartTime)
                {
                    break;
                }

                System.Threading.Thread.Sleep(1000);
            }

            DoStart();
        }

        private void DoStart()
        {
            // The working directory is set before the logger is configured, and both happen before
            // the manager starts.
            SetCurrentDirectory();
            CheckDebugMode();
            AllShareDmsManager.Instance.DmsStart();
        }

        protected override void OnStop()
        {
            // Stop goes to the same manager singleton that DoStart started.
            AllShareDmsManager.Instance.DmsStop();
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless DEBUG_SERVICE is defined.
        /// </summary>
        [Conditional("DEBUG_SERVICE")]
        private static void DebugMode()
        {
            Debugger.Break();
        }

        private void SetCurrentDirectory()
        {
            try
            {
                // for service in win7
                string installPath = (string)Microsoft.Win32.Registry.GetValue(DmsRoot,
                    "InstallPath",
                    @"c:\");

                // The manager receives the path before the directory change, so it keeps the value
                // even if SetCurrentDirectory throws; a missing key gives null, which is stored
                // and then makes the change throw.
                AllShareDmsManager.InstallPath = installPath;

                System.IO.Directory.SetCurrentDirectory(installPath);
            }
            catch (Exception ex)
            {
                // The error only goes to the console, and start-up continues in the previous
                // directory.
                Console.WriteLine(ex.ToString());
            }
        }

        private void CheckDebugMode()
        {
            // Any failure here is swallowed, so the manager still starts, though possibly without
            // the file logger or debug flag.
            try
            {
                string logFile = "AllShareServer.log";
                string installPath = (string)Microsoft.Win32.Registry.GetValue(DmsRoot,
                    "InstallPath",
                    string.Empty);
                // A missing value gives the empty default and a missing key gives null; both fall
                // back to C:\AllShare for the log file.
                if (string.IsNullOrEmpty(installPath))
                    installPath = @"C:\AllShare";

                string debugMode = (string)Microsoft.Win32.Registry.GetValue(DmsRoot,
                    "DebugMode",
                    string.Empty);

                if (string.IsNullOrEmpty(debugMode))
                {
                    AllShareRemote.Util.Logger.DebugMode = false;
                }
                else
                {
                    bool dbgValue = false;
                    // Only text that Boolean.TryParse reads as true enables debug mode, such as
                    // "True" or "true"; "1" or "yes" leaves it false.
                    AllShareRemote.Util.Logger.DebugMode = Boolean.TryParse(debugMode, out dbgValue) && dbgValue;
                }

                // With InstallPath C:\Apps\DMS\AllShareDMS the log goes to
                // C:\Apps\DMS\AllShareDMS\AllShareServer.log.
                string outputPath = Path.Combine(installPath, logFile);
                FileLogger fileLogger = new FileLogger(outputPath);
                AllShareRemote.Util.Logger.Instance.RegisterObserver(fileLogger);
                AllShareRemote.Util.Logger.Instance.AddLogMessage("<<< DMS START >>>");
            }
            catch
            {
            }
        }
    }
}
