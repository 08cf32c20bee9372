/*
 * Entry point that either runs the DMS service or acts as its command-line controller. With no
 * arguments it hands the service to the service control manager. With arguments it logs them, may
 * record an install path from a second -path: argument, and then dispatches on the first. -install
 * registers firewall rules and runs the assembly installer, -uninstall stops and removes the
 * service, -start and -stop drive it through ServiceController, and -help prints usage. Each
 * action first checks whether the service is installed. Any exception is logged as debug output
 * and sets exit code 1.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Net.Sockets;
using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;
using AllShareRemote.Util;

namespace AllShareDMS
{
    static class Program
    {
        /// <summary>
        /// This shell32 call is used only by MyDefaultVideos, to read a special folder path into a
        /// buffer the caller supplies.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderPath")]
        static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner,
                                                  StringBuilder lpszPath, int nFolder, bool fCreate);
        /// <summary>
        /// Parent install folder: set from a -path: argument, or filled in by RegisterFireWall when
        /// still empty.
        /// </summary>
        public static string InstallPath = "";
        public static string Root = @"HKEY_CURRENT_USER\Software\Quavilor\AllShare";
        /// <summary>
        /// Application entry point
        /// </summary>
        /// <param name="args">Application Arguments</param>
        static void Main(string[] args)
        {
            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : Main (ENTER)");
 
            try
            {
                // With no arguments the process was launched by the service control manager, so
                // the service goes to ServiceBase.Run, which blocks until the service stops.
                if (args.Length == 0)
                {
                    AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : without option");
                    ServiceBase[] ServicesToRun = new ServiceBase[] { new AllShareDMS() };
                    ServiceBase.Run(ServicesToRun);
                }
                else if (args.Length >= 1)
                {
                    AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : with option:Length=" + args.Length);
                    for (int i = 0; i < args.Length; i++)
                    {
                        AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS :" + "Arg[" + i + "]=" + args[i]);
                    }
                    // The -path: option is read only as the second of exactly two arguments. It is
                    // handled before the switch, so it takes effect for any action, including
                    // -start and -stop.
                    if (args.Length == 2)
                    {
                        if (!String.IsNullOrEmpty(args[1]))
                        {
                            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : with option[1]:" + args[1]);
                            String anotherArgs = args[1];

                            if (anotherArgs.StartsWith("-path:") == true)
                            {
                                // Quotes are removed first, and then Remove(0, 6) drops the
                                // 6-character -path: prefix, so -path:"C:\Apps\DMS" becomes
                                // C:\Apps\DMS.
                                InstallPath = anotherArgs.Replace("\"", "");
                                InstallPath = InstallPath.Remove(0, 6);
                                CreateConfigurationXML(InstallPath);
                                //@ case : -path:"c:\Program Files\Quavilor\AllShare"
                                //@ case : -path:"c:\Program Files (x86)\Samsung\AllShare"
                            }
                        }
                    }
                   
                    AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : with option[0]:" + args[0]);
                    // Matching is exact and case-sensitive, so -Install falls through to the
                    // default branch.
                    switch (args[0])
                    {
                        case "-install":
                            // Install Service
                            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : with Install option");
                            InstallService();
                            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : InstallService Done");
                            break;

                        case "-uninstall":
                            // Uninstall Service
                            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : with UnInstall option");
                            // The service is stopped before the installer removes it.
                            StopService();
                            UninstallService();
                            break;

                        case "-start":
                            // Start Service
                            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : with Start option");
                            StartService();
                            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : StartService Done");
                            break;

                        case "-stop":
                            // Stop Service
                            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : with Stop option");
                            StopService();
                            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : StopService Done");
                            break;

                        case "-help":
                        // -help and -h share one branch, which only prints usage.
                        case "-h":
                            // Help
                            Console.WriteLine("AllShareDMS.exe [-install/-uninstall-help]");
                            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS.exe [-install/-uninstall/-help]");
                            break;

                        default:
                            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : Not supported Option:" + args[0]);
                            // An unknown option is thrown here and caught below, so it shows up
                            // in the debug output and the process exits with an error code.
                            throw new NotImplementedException();
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure from any action ends up here and is logged as debug output.
                // The caller gets a non-zero exit code.
                AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : " + ex.ToString());
                Environment.ExitCode = 1;
            }

            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : Main (EXIT)");
        }

        private static bool IsInstalled()
        {            
            bool isInstalled = false;

            // Scans every installed service and compares names with ==, an exact, case-sensitive
            // match against the configured service name.
            ServiceController[] serviceControllers = ServiceController.GetServices();
            foreach (ServiceController service in serviceControllers)
            {
                if (service.ServiceName == AllShareDmsUtil.Configuration.ConfigurationManager.ServiceName)
                {
                    isInstalled = true;
                    break;
                }
            }

            if (isInstalled)
            {
                AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : Installation check is passed");
                return true;
            }
            else
            {
                AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : Installation check is failed");
                return false;
            }
        }

        private static bool IsRunning()
        {            
            // The controller is created before the check, but Status is read only after
            // IsInstalled succeeds, so a missing service returns false instead of throwing.
            using (ServiceController sc = new ServiceController(AllShareDmsUtil.Configuration.ConfigurationManager.ServiceName))
            {
                if (!IsInstalled())
                {
                    return false;
                }

                return (sc.Status == ServiceControllerStatus.Running);
            }
        }

        private static AssemblyInstaller GetInstaller()
        {
            // The installer wraps this assembly, so it runs the classes marked RunInstaller(true),
            // such as ProjectInstaller. The null argument passes no command-line options, and
            // UseNewContext gives the run its own install context.
            AssemblyInstaller installer = new
                AssemblyInstaller(typeof(AllShareDMS).Assembly, null);
            installer.UseNewContext = true;
            return installer;
        }

        private static void InstallService()
        {
            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : InstallService");

            // If the service is already installed, install does nothing, and the firewall rules
            // are not refreshed either.
            if (IsInstalled())
            {
                return;
            }

            // Firewall rules are registered before the service itself. Their netsh results are not
            // checked, so a refused rule does not stop the install.
            try
            {
                //@ register firewall
                RegisterFireWall();
                
                using (AssemblyInstaller installer = GetInstaller())
                {                    
                    // One state dictionary carries data from Install to Commit, and to Rollback if
                    // either of them fails.
                    IDictionary state = new Hashtable();

                    try
                    {                        
                        installer.Install(state);
                        installer.Commit(state);
                    }
                    catch
                    {
                        // A failure in Rollback is ignored, so the original install error is what
                        // gets rethrown to Main, which sets exit code 1.
                        try
                        {
                            installer.Rollback(state);
                        }
                        catch { }
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private static void RegisterFireWall()
        {
            // Each rule is first deleted and then added, so repeated installs do not pile up
            // duplicate rules. Paths are built under InstallPath, which falls back to the parent
            // of this executable's folder when -path: was not given.
            if (String.IsNullOrEmpty(InstallPath))
            {
                // Two GetDirectoryName calls climb from the executable to its folder's parent:
                // C:\Apps\DMS\AllShareDMS\AllShareDMS.exe gives C:\Apps\DMS, the same parent
                // folder that -path: supplies.
                InstallPath = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            }
            // The service executable sits in an AllShareDMS subfolder, while the player and agent
            // paths below sit directly under InstallPath.
            string AllShareServerExe = Path.Combine(InstallPath, @"AllShareDMS\AllShareDMS.exe");
            Firewall.RemoveFirewallRule("Quavilor AllShare Service", AllShareServerExe);
            Firewall.AuthorizeProgram("Quavilor AllShare Service", AllShareServerExe);
            AllShareRemote.Util.Logger.OutputDebugString("[FIREWALL] " + AllShareServerExe);

            string AllShareExe = Path.Combine(InstallPath, @"AllShare.exe");
            Firewall.RemoveFirewallRule("Quavilor AllShare Player", AllShareExe);
            Firewall.AuthorizeProgram("Quavilor AllShare Player", AllShareExe);
            AllShareRemote.Util.Logger.OutputDebugString("[FIREWALL] " + AllShareExe);

            string AgentExe = Path.Combine(InstallPath, @"AllShareAgent.exe");
            Firewall.RemoveFirewallRule("Quavilor AllShare Agent", AgentExe);
            Firewall.AuthorizeProgram("Quavilor AllShare Agent", AgentExe);
            AllShareRemote.Util.Logger.OutputDebugString("[FIREWALL] " + AgentExe);
        }

        private static void UninstallService()
        {
            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : UninstallService");

            // Uninstalling a service that is not installed is a no-op.
            if (!IsInstalled())
            {
                return;
            }

            try
            {
                using (AssemblyInstaller installer = GetInstaller())
                {                   
                    // Unlike install there is no Commit or Rollback here; a failing Uninstall
                    // propagates to Main.
                    IDictionary state = new Hashtable();

                    try
                    {
                        installer.Uninstall(state);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private static void StartService()
        {
            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : StartService");

            // Start does nothing when the service is missing, and nothing when it is already
            // Running.
            if (!IsInstalled())
            {
                return;
            }

            using (ServiceController sc = new ServiceController(AllShareDmsUtil.Configuration.ConfigurationManager.ServiceName))
            {
                try
                {
                    if (sc.Status != ServiceControllerStatus.Running)
                    {
                        sc.Start();
                        // Waits up to 300 seconds for Running, then WaitForStatus throws a timeout
                        // that is rethrown, so a service that fails to start does not hang this.
                        // Because OnStart returns quickly, this does not include the lazy start
                        // delay.
                        sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(300));
                        AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : " + AllShareDmsUtil.Configuration.ConfigurationManager.ServiceName + " Started.");
                    }
                }
                catch
                {
                    AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : Fail to start " + AllShareDmsUtil.Configuration.ConfigurationManager.ServiceName);
                    throw;
                }
            }
        }

        private static void StopService()
        {        
            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : StopService");

            if (!IsInstalled())
            {
                return;
            }

            using (ServiceController sc = new ServiceController(AllShareDmsUtil.Configuration.ConfigurationManager.ServiceName))
            {
                try
                {
                    // Any state other than Stopped leads to a Stop request and a wait with no
                    // timeout, so this call blocks until the service reports Stopped.
                    if (sc.Status != ServiceControllerStatus.Stopped)
                    {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped);
                        AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : " + AllShareDmsUtil.Configuration.ConfigurationManager.ServiceName + " Stopped.");
                    }
                    else if (sc.Status == ServiceControllerStatus.StopPending)
                    {
                        sc.WaitForStatus(ServiceControllerStatus.Stopped);
                        AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : " + AllShareDmsUtil.Configuration.ConfigurationManager.ServiceName + " Stopped.");
                    }
                }
                catch
                {
                    // Stop failures are logged and rethrown. Under -uninstall this means the
                    // uninstall step is skipped.
                    AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : Fail to stop " + AllShareDmsUtil.Configuration.ConfigurationManager.ServiceName);
                    throw;
                }
            }
        }

        private static string MyDefaultDocuments
        {
            get
            {
                // These folders are resolved for the user account running this process, that is,
                // whoever runs the command with -path:.
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

        }

        private static string MyDefaultAudios
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            }

        }
        private static string MyDefaultImages
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

        }
        private static string MyDefaultVideos
        {
            get
            {
                StringBuilder strPath = new StringBuilder(512);
                // Fills a 512-character buffer with the folder selected by the number passed,
                // without creating that folder (fCreate is false).
                SHGetSpecialFolderPath(IntPtr.Zero, strPath, 0x0e, false);                
                return strPath.ToString();
            }
        }
        /// <summary>
        /// Called from Main when -path: is given. It stores the user's default music, video and
        /// picture folders on ConfigurationManager, and writes InstallPath under DmsRoot as the
        /// given path plus \AllShareDMS, the folder the service changes into when it starts.
        /// </summary>
        public static void CreateConfigurationXML(string path)
        {
            AllShareRemote.Util.Logger.OutputDebugString("CreateConfigurationXML(ENTER)");
            if (string.IsNullOrEmpty(path))
                return;

            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : InstallPath: " + path);
            AllShareRemote.Util.Logger.OutputDebugString("AllShareDMS : FILE: " + Path.Combine(path, @"AllShareDMS\AllShareDmsConfiguration.xml").ToString());
            try
            {
                AllShareRemote.Util.Logger.OutputDebugString(">>> Set to Registry");
                AllShareDmsUtil.Configuration.ConfigurationManager.MyAudios = MyDefaultAudios;
                AllShareDmsUtil.Configuration.ConfigurationManager.MyVideos = MyDefaultVideos;
                AllShareDmsUtil.Configuration.ConfigurationManager.MyImages = MyDefaultImages;
                // For path C:\Apps\DMS the stored value is C:\Apps\DMS\AllShareDMS, the same
                // folder the firewall rule names for the service executable.
                Microsoft.Win32.Registry.SetValue(AllShareDmsUtil.Configuration.ConfigurationManager.DmsRoot,
                            "InstallPath",
                            path + @"\AllShareDMS",
                            RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the requested action still runs even if
                // these values were not saved.
                AllShareRemote.Util.Logger.OutputDebugString(ex.ToString());
            }

            AllShareRemote.Util.Logger.OutputDebugString("CreateConfigurationXML(EXIT)");
        }

    }        
}
