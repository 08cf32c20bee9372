/*
 * Sets the thread and resource culture from a registry value when the application object is built.
 * On startup it fixes the working directory and makes sure only one copy runs. OnStartup calls
 * checkDuplicatedProcess, which tries a named mutex without waiting. If another process named
 * AllShare exists, its window is restored and brought forward and the new process exits. If the
 * mutex is held but no other AllShare process is found, leftover AllShare and AllShareUpdate
 * processes are killed and the mutex is tried again. Two helpers read and stop the players held in
 * PlayerMainModel.
 */
namespace AllShare
{
    using AllShareCore.Util;
    using AllShareCore.Models;
    using Common.Resources;
    using Common.Util;
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Win32 show command that restores a minimized or maximized window; it is passed to
        /// ShowWindow before the window is brought to the foreground.
        /// </summary>
        private const uint SW_RESTORE = 9;
        /// <summary>
        /// Set once in the constructor and read through the class, so other code can use the same
        /// culture the application started with.
        /// </summary>
        public static System.Globalization.CultureInfo currentCulture;
        private Mutex _mutex;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        //Show Window and Bring to front
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public App()
        {
            try
            {
                // An invalid or missing culture name makes the CultureInfo constructor throw,
                // which lands in the catch below.
                currentCulture = new System.Globalization.CultureInfo(RegistryManager.LanguageCulture);

                Thread.CurrentThread.CurrentCulture = currentCulture;
                Thread.CurrentThread.CurrentUICulture = currentCulture;

                // Res.Culture is set as well, so resource strings follow the registry language and
                // not only the thread culture.
                Res.Culture = currentCulture;
            }
            catch
            {
                // Any failure while setting the culture shows this message and requests shutdown.
                MessageBox.Show(Res.ASH_Popup_Init_Install, "AllShare", MessageBoxButton.OK);
                this.Shutdown();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // When no working folder is stored, the install path is used and saved back, so later
            // runs read it directly.
            string path = RegistryManager.WorkingFolder;
            if (string.IsNullOrEmpty(path))
            {
                path = RegistryManager.IntallPath;
                RegistryManager.WorkingFolder = path;
            }

            if (!string.IsNullOrEmpty(path))
            {
                // Relative file paths used later resolve against this folder; an empty path leaves
                // the current directory unchanged.
                Environment.CurrentDirectory = path;
            }

            bool result = checkDuplicatedProcess();
            if (result == false)
            {
                // Exit code -1 ends the process at once when another instance was found or the
                // check failed.
                Environment.Exit(-1);
            }
        }

        #region - checkDuplicatedProcess -
        public static string guid = "{1B062BC6-7926-44d9-ACBB-6ED056EC9259}";

        private static string mutexID = "Guid(" + guid + ")";


        /// <summary>
        /// Checks the duplicated process.
        /// </summary>
        /// <returns>returns false if Allshare[pc] process executed already</returns>
        private bool checkDuplicatedProcess()
        {
            // The mutex is not initially owned; the zero-timeout WaitOne below tries to take
            // ownership without blocking and reports whether it did.
            _mutex = new Mutex(false, mutexID);
            bool _isSingle = false;

            try
            {
                _isSingle = _mutex.WaitOne(0, false);
            }
            catch
            {
                // Any exception here, including an abandoned mutex, leaves _isSingle false, so the
                // case is handled as if another instance held the mutex.
                ;
            }

            try
            {
                if (_isSingle == false)
                {
                    _mutex.Close();

                    Process[] collections = Process.GetProcessesByName("AllShare");
                    if (collections.Length > 0)
                    {
                        foreach (Process processData in collections)
                        {
                            // The current process is skipped. The first other match has its main
                            // window restored and brought forward, and returning false makes
                            // OnStartup exit.
                            if ((processData.Id != Process.GetCurrentProcess().Id)
                                && (processData.ProcessName.ToUpper() == "ALLSHARE"))
                            {
                                //Get Process Handle
                                IntPtr swHandle = processData.MainWindowHandle;

                                ShowWindow(swHandle, SW_RESTORE);
                                SetForegroundWindow(swHandle);

                                return false;
                            }
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                // An exception while looking for the other instance is treated as a duplicate, so
                // startup exits.
                return false;
            }

            // Reached only when the mutex was held and no other process named AllShare was found.
            // Each other AllShare or AllShareUpdate process is then killed and waited for before
            // the mutex is tried again.
            Process[] proc = Process.GetProcesses();
            foreach (Process processData in proc)
            {
                if (processData.ProcessName.ToUpper() == "ALLSHAREUPDATE" || processData.ProcessName.ToUpper() == "ALLSHARE")
                {
                    if (processData.Id != Process.GetCurrentProcess().Id)
                    {
                        processData.Kill();
                        processData.WaitForExit();
                    }
                }
            }

            _mutex.Close();
            _newmutex = new Mutex(false, mutexID);
            bool owned;
            try
            {
                owned = _newmutex.WaitOne(0, false);
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex, such as one left by a killed holder, still gives this thread
                // ownership, so it counts as owned.
                owned = true;
            }

            return owned;
        }

        private Mutex _newmutex;
        #endregion

        private void CheckLiveUpdate()
        {
        }

        /// <summary>
        /// Returns true as soon as one player is PLAYING; an empty player list gives false.
        /// </summary>
        private bool IsOnPlaying()
        {
            foreach (PlayerElementModel player in PlayerMainModel.Instance.PlayerListM)
            {
                if (player.PlayControlValues.PlayState == Media.Player.PlayerState.PLAYING)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calls Stop only on players whose state is PLAYING and leaves the others alone.
        /// </summary>
        private void StopAll()
        {
            foreach (PlayerElementModel player in PlayerMainModel.Instance.PlayerListM)
            {
                if (player.PlayControlValues.PlayState == Media.Player.PlayerState.PLAYING)
                {
                    player.PlayControlValues.Stop();
                }
            }
        }
    }
}
