/*
 * Queries, starts, stops and restarts a Windows service by name. Start and stop read the EnableLUA
 * registry value: when it is 1 and UACManager reports no administrator rights, they run "net
 * start" or "net stop" through AdminCmdAgent, after first rejecting names with command-line
 * metacharacters. Otherwise they call ServiceController directly and wait up to the given timeout
 * for the target status. Exceptions are caught rather than thrown: the status query reports
 * Stopped, start and stop return false, and restart returns nothing.
 */
using System;
using System.ServiceProcess;
using CmdAgentLib;
using Microsoft.Win32;

namespace AllShareTrayAgent
{
    public class ServiceManager
    {
        /// <summary>
        /// Full key path including the hive name, the form Registry.GetValue takes; a value of 1
        /// here sends start and stop through the elevated command.
        /// </summary>
        private const string REG_KEY_ENABLELUA = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\policies\System";
        private const string REG_VALUE_ENABLELUA = "EnableLUA";

        // characters that could break out of the quoted service name in the elevated command line
        private static readonly char[] UnsafeCommandChars = new char[] { '"', '&', '|', '<', '>', '^', '%', '\r', '\n' };

        private static bool isSafeServiceName(string serviceName)
        {
            // Null is rejected, and IndexOfAny returns -1 only when none of the listed characters
            // occur.
            return serviceName != null && serviceName.IndexOfAny(UnsafeCommandChars) < 0;
        }

        public static ServiceControllerStatus getServiceStatus(string serviceName)
        {
            // Any exception from building the controller or reading Status is reported as Stopped,
            // so a missing service looks the same as a stopped one.
            try
            {
                ServiceController allshareService = new ServiceController(serviceName);
                if (allshareService != null)
                {
                    return allshareService.Status;
                }
                return ServiceControllerStatus.Stopped;
            }
            catch (Exception)
            {
                return ServiceControllerStatus.Stopped;
            }
        }

        public static bool startService(string serviceName, int timeoutMilliseconds)
        {
            bool result = true;
            try
            {
                ServiceController allshareService = new ServiceController(serviceName);
                if (allshareService == null)
                {
                    return false;
                }
                // An already running service is left alone and the method returns true.
                if (allshareService.Status != ServiceControllerStatus.Running)
                {
                    // A missing key or value reads as 0 and takes the direct ServiceController path; a
                    // value of another type makes the cast throw, which the catch turns into
                    // false.
                    int ret = (int)(Registry.GetValue(REG_KEY_ENABLELUA, REG_VALUE_ENABLELUA, 0) ?? 0);
                    if (ret == 1)
                    {
                        // The elevated command is used only when UAC is on and the process lacks
                        // administrator rights; otherwise the direct path below runs.
                        if (!UACManager.IsAdministrator())
                        {
                            if (!isSafeServiceName(serviceName))
                            {
                                return false;
                            }
                            AdminCmdAgent adminCmdAgent = new AdminCmdAgent();
                            // The exit code of net alone decides the result, and
                            // timeoutMilliseconds plays no part on this path.
                            RunExitInfo ei = adminCmdAgent.Run("net start \"" + serviceName + "\"");
                            // A null exit info counts as success.
                            if (ei != null && ei.ExitCode != 0)
                            {
                                return false;
                            }
                            return true;
                        }
                    }
                    TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                    allshareService.Start();
                    // If Running is not reached in time, WaitForStatus throws and the catch
                    // returns false, even though the start request was already sent.
                    allshareService.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        public static bool stopService(string serviceName, int timeoutMilliseconds)
        {
            try
            {
                ServiceController allshareService = new ServiceController(serviceName);
                if (allshareService != null)
                {
                    // A service that is stopped or already stopping is not touched, and the method
                    // still returns true without waiting.
                    if ((allshareService.Status != ServiceControllerStatus.Stopped) && (allshareService.Status != ServiceControllerStatus.StopPending))
                    {
                        int ret = (int)(Registry.GetValue(REG_KEY_ENABLELUA, REG_VALUE_ENABLELUA, 0) ?? 0);
                        if (ret == 1)
                        {
                            if (!UACManager.IsAdministrator())
                            {
                                if (!isSafeServiceName(serviceName))
                                {
                                    return false;
                                }
                                AdminCmdAgent adminCmdAgent = new AdminCmdAgent();
                                RunExitInfo ei = adminCmdAgent.Run("net stop \"" + serviceName + "\"");
                                if (ei != null && ei.ExitCode != 0)
                                {
                                    return false;
                                }
                                return true;
                            }
                        }
                        TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                        allshareService.Stop();
                        allshareService.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }
                }
                // True covers both a completed stop and the case where no action was needed.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // this simply does a stop and a start, only using a single timeout value
        public static void restartService(string serviceName, int timeoutMilliseconds)
        {
            try
            {
                ServiceController allshareService = new ServiceController(serviceName);
                if (allshareService != null)
                {
                    // Unlike start and stop, restart never checks EnableLUA or uses the elevated
                    // command. If Stop throws, for example because the service is not running, the
                    // catch ends the method and no start is attempted.
                    int tickCountBeforeStop = Environment.TickCount;
                    TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                    allshareService.Stop();
                    allshareService.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    int tickCountAfterStop = Environment.TickCount;

                    // count the rest of the timeout
                    timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (tickCountAfterStop - tickCountBeforeStop));
                    allshareService.Start();
                    allshareService.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
            }
            catch
            {
            }
        }
    }
}
