/*
 * Controls one Windows service named by ServiceName, which only subclasses can set: it reads the
 * service status, starts, stops and restarts it, and reads or changes its startup mode. When UAC
 * is enabled (EnableLUA is 1) and the process is not an administrator, commands go through
 * AdminCmdAgent as "net" or "sc" command lines, and only after the name passes IsSafeServiceName.
 * Otherwise ServiceController and WMI are called directly. Failures are turned into return values
 * such as false, Stopped or an empty string, and some are logged.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ServiceProcess;
using Common.Util;
using System.Management;
using CmdAgentLib;
using System.Security.Principal;
using System.Security.Cryptography;

namespace AllShareCore
{
    public class ServiceManager
    {
        /// <summary>
        /// EnableLUA is read again on every call. A missing value reads as the default 0, which is
        /// treated as UAC off.
        /// </summary>
        protected const string REG_KEY_ENABLELUA = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\policies\System";
        protected const string REG_VALUE_ENABLELUA = @"EnableLUA";
        protected const string RegistryRoot = @"HKEY_CURRENT_USER\Software\Quavilor\AllShare";

        string serviceName = string.Empty;

        public string ServiceName
        {
            get 
            {
                return serviceName;
            }
            protected set 
            {
                serviceName = value;
            }
        }

        /// <summary>
        /// Accepts only letters, digits, space, underscore, hyphen and period. For example "My
        /// Service_1" passes and "a\"b" fails, so a name cannot close the quotes around it in a
        /// command line. Null fails, while an empty string passes because the loop never runs.
        /// </summary>
        private static bool IsSafeServiceName(string name)
        {
            if (name == null)
            {
                return false;
            }

            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != ' ' && c != '_' && c != '-' && c != '.')
                {
                    return false;
                }
            }

            return true;
        }

        #region Service Control Functions
        /// <summary>
        /// A missing service throws when Status is read, so callers see Stopped for both a stopped
        /// and an unknown service.
        /// </summary>
        public ServiceControllerStatus getServiceStatus()
        {
            try
            {
                ServiceController sc = new ServiceController(serviceName);
                if (sc != null)
                {
                    return sc.Status;
                }

                return ServiceControllerStatus.Stopped;
            }
            catch (Exception e)
            {
                return ServiceControllerStatus.Stopped;
            }

        }
        public bool startService(int timeoutMilliseconds)
        {
            try
            {
                ServiceController service = new ServiceController(serviceName);

                if (service == null)
                {
                    return false;
                }

                TimeSpan timeout;

                // Waiting out StopPending lets the later Start call act on a fully stopped
                // service; a timeout throws and ends in the catch, returning false.
                if (service.Status.ToString() == ServiceControllerStatus.StopPending.ToString())
                {
                    timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }

                // A service that is already running or starting returns true without waiting.
                if ((service.Status.ToString() != ServiceControllerStatus.Running.ToString()) && (service.Status.ToString() != ServiceControllerStatus.StartPending.ToString()))
                {
                    int iEnableLUA = (int)Registry.GetValue(REG_KEY_ENABLELUA, REG_VALUE_ENABLELUA, 0);

                    if ((iEnableLUA == 1) && (UACManager.IsAdministrator() == false))
                    {
                        if (!IsSafeServiceName(serviceName))
                        {
                            return false;
                        }

                        AdminCmdAgent adminCmdAgent = new AdminCmdAgent();
                        // A null result from the agent counts as success, and the wait below then
                        // decides the outcome.
                        RunExitInfo info = adminCmdAgent.Run("net start \"" + serviceName + "\"");

                        if (info != null)
                        {
                            if (info.ExitCode != 0 || info.Exception != null)
                            {
                                return false;
                            }
                        }

                        timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                        // If Running is not reached within the timeout, WaitForStatus throws and
                        // the method returns false through the catch.
                        service.WaitForStatus(ServiceControllerStatus.Running, timeout);

                        return true;
                    }

                    timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }

                return true;
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
                return false;
            }
        }

        public bool stopService(int timeoutMilliseconds)
        {
            try
            {
                ServiceController sc = new ServiceController(serviceName);

                if (sc == null)
                {
                    return false;
                }

                // A service that is already stopped or stopping returns true without waiting for
                // it to finish.
                if (sc != null && sc.Status.ToString() != "Stopped" && sc.Status.ToString() != "StopPending")
                {
                    int iEnableLUA = (int)Registry.GetValue(REG_KEY_ENABLELUA, REG_VALUE_ENABLELUA, 0);

                    if ((iEnableLUA == 1) && (UACManager.IsAdministrator() == false))
                    {
                        if (!IsSafeServiceName(serviceName))
                        {
                            return false;
                        }

                        AdminCmdAgent adminCmdAgent = new AdminCmdAgent();
                        RunExitInfo info = adminCmdAgent.Run("net stop \"" + serviceName + "\"");

                        if (info != null)
                        {
                            if (info.ExitCode != 0 || info.Exception != null)
                            {
                                return false;
                            }
                        }

                        TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                        return true;
                    }

                    TimeSpan timeout2 = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout2);
                }

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool restartService(int timeoutMilliseconds)
        {
            try
            {
                ServiceController sc = new ServiceController(serviceName);

                if (sc == null)
                {
                    return false;
                }

                if (sc != null)
                {
                    int iEnableLUA = (int)Registry.GetValue(REG_KEY_ENABLELUA, REG_VALUE_ENABLELUA, 0);

                    // On the elevated path nothing waits for status changes; success depends only
                    // on the exit codes, and the agent's Exception field is not checked here.
                    if ((iEnableLUA == 1) && (UACManager.IsAdministrator() == false))
                    {
                        if (!IsSafeServiceName(serviceName))
                        {
                            return false;
                        }

                        AdminCmdAgent adminCmdAgent = new AdminCmdAgent();

                        RunExitInfo info = null;
                        // Stop is skipped for an already stopped service, which leaves info null
                        // and passes the check below.
                        if (sc.Status != ServiceControllerStatus.Stopped)
                        {
                            info = adminCmdAgent.Run("net stop \"" + serviceName + "\"");
                        }
                        if (info != null && info.ExitCode != 0)
                        {
                            return false;
                        }

                        info = adminCmdAgent.Run("net start \"" + serviceName + "\"");
                        if (info != null && info.ExitCode != 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                        // WaitForStatus returns at once when the service is already stopped; each
                        // wait gets its own full timeout.
                        if (sc.Status != ServiceControllerStatus.Stopped)
                        {
                            sc.Stop();
                        }
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                        timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                        sc.Start();
                        sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Startup type Control Functions
        /// <summary>
        /// Get service startup type.
        /// </summary>
        /// <returns>Startup type</returns>
        private string GetStartupType()
        {
            try
            {
                if (this.ServiceName != null)
                {
                    // Uses a WMI object path for Win32_Service. StartMode comes back as text such
                    // as "Auto", "Manual" or "Disabled".
                    string serviceObjStr = "Win32_Service.Name='" + this.ServiceName + "'";
                    ManagementPath serviceObjPath = new ManagementPath(serviceObjStr);
                    ManagementObject serviceObj = new ManagementObject(serviceObjPath);
                    return serviceObj["StartMode"].ToString();
                }
                else
                    return string.Empty;
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Set service starup type.
        /// </summary>
        /// <param name="value">value for changing startup type(Automatic,Disabled,Manual)</param>
        private void SetStartupType(string value)
        {
            try
            {
                // With a non-null ServiceName the block always runs, whatever value is passed.
                if (ServiceName != null ||
                    (value != "Automatic" && value != "Manual" && value != "Disabled"))
                {
                    int iEnableLUA = (int)Registry.GetValue(REG_KEY_ENABLELUA, REG_VALUE_ENABLELUA, 0);

                    if ((iEnableLUA == 1) && (UACManager.IsAdministrator() == false) && IsSafeServiceName(serviceName))
                    {
                        AdminCmdAgent adminCmdAgent = new AdminCmdAgent();
                        // The elevated command always requests auto start, regardless of value,
                        // and its result is not checked. WMI ChangeStartMode below is still
                        // attempted afterwards.
                        RunExitInfo info = adminCmdAgent.Run("sc config " + serviceName + " start= auto");
                    }

                    string serviceObjStr = "Win32_Service.Name='" + this.ServiceName + "'";
                    ManagementPath serviceObjPath = new ManagementPath(serviceObjStr);
                    ManagementObject serviceObj = new ManagementObject(serviceObjPath);
                    object[] methodArgs = { value };
                    // ChangeStartMode's return code is ignored; only exceptions are noticed, and
                    // they are only logged.
                    serviceObj.InvokeMethod("ChangeStartMode", methodArgs);
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        /// <summary>
        /// Check startup type of service is disabled.
        /// </summary>
        /// <returns>The result of checking</returns>
        public bool IsDisabled()
        {
            // A failed lookup returns an empty string, so errors read as not disabled.
            if (this.GetStartupType().Equals("Disabled"))
            {
                return true;
            }
            else
                return false;
        }

        public void EnableService()
        {
            this.SetStartupType("Automatic");
        }
        #endregion
    }
}
