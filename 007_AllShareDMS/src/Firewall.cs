/*
 * Adds or removes Windows Firewall allow rules for a program by running netsh. On OS major version
 * 6 or later the advfirewall syntax is used, and on older versions the legacy netsh firewall
 * syntax. Each public method fills one command template with string.Format and passes the result
 * to ExecuteShellCommand. That helper strips the leading netsh word, runs netsh.exe hidden with
 * its output captured, and turns the exit code into a bool, so callers learn only whether the
 * command succeeded.
 */
using System;
using System.Diagnostics;

namespace AllShareDMS
{
    public static class Firewall
    {
        /// <summary>
        /// In the templates, {0} is the rule name and {1} is the program path or port. Each starts
        /// with "netsh ", which ExecuteShellCommand depends on.
        /// </summary>
        private static readonly string FirewallCmd = @"netsh firewall add allowedprogram name=""{0}"" program=""{1}"" mode=ENABLE";
        private static readonly string FirewallAddTCPPortCmd = @"netsh firewall add portopening name=""{0}"" protocol=TCP port=""{1}"" mode=ENABLE";
        private static readonly string AdvanceFirewallCmdIn = @"netsh advfirewall firewall add rule name=""{0}"" dir=in action=allow program=""{1}"" enable=yes";
        private static readonly string AdvFirewallAddTCPPortCmd = @"netsh advfirewall firewall add rule name=""{0}"" dir=in action=allow protocol=TCP localport=""{1}"" enable=yes";

        private static readonly string FirewallRemoveCmd = @"netsh firewall delete allowedprogram program=""{0}"" profile=all";
        private static readonly string FirewallRemoveTCPPortCmd = @"netsh firewall delete portopening protocol=TCP port=""{0}""";
        private static readonly string AdvanceFirewallRemoveCmd = @"netsh advfirewall firewall delete rule name=""{0}""";

        /// <summary>
        /// Any Windows version whose major number is 6 or above gets the advfirewall commands.
        /// </summary>
        private static readonly int VistaMajorVersion = 6;
        
        public static bool AuthorizeProgram(string name, string programFullPath)
        {
            // For example, version 6.1 takes this branch and builds: netsh advfirewall firewall
            // add rule name="X" dir=in action=allow program="C:\a.exe" enable=yes.
            if (Environment.OSVersion.Version.Major >= VistaMajorVersion)
            {
                string param = AdvanceFirewallCmdIn;

                bool retVal = false;
                string cmdParam = string.Format(param, name, programFullPath);
                retVal = ExecuteShellCommand(cmdParam);
                return retVal;
            }
            else
            {
                // The legacy command also takes a name and a path, so both branches format the
                // same two arguments.
                string param = FirewallCmd;
                string cmdParam = string.Format(param, name, programFullPath);
                return ExecuteShellCommand(cmdParam);
            }
        }

        public static bool RemoveFirewallRule(string name, string programFullPath)
        {
            string cmdParam = string.Empty;
            // The advfirewall delete matches by rule name and the legacy delete by program path,
            // so each branch uses one argument and ignores the other.
            if (Environment.OSVersion.Version.Major >= VistaMajorVersion)
            {
                cmdParam = string.Format(AdvanceFirewallRemoveCmd, name);
            }
            else
            {
                cmdParam = string.Format(FirewallRemoveCmd, programFullPath);
            }

            return ExecuteShellCommand(cmdParam);
        }

        private static bool ExecuteShellCommand(string param)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.CreateNoWindow = true;
                psi.FileName = "netsh.exe";
                // Every template starts with the 6 characters "netsh ", so removing them leaves
                // only the arguments for netsh.exe.
                psi.Arguments = param.Substring("netsh ".Length);
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                Process p = new Process();
                p.EnableRaisingEvents = false;
                p.StartInfo = psi;
                p.Start();
                // Both redirected streams are read to the end and discarded; their text is never
                // inspected, only the exit code.
                p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                int exitCode = p.ExitCode;
                p.Close();

                // A true result means that netsh ran and returned a zero exit code, so a
                // rejected rule returns false.
                return exitCode == 0;
            }
            catch
            {
                // A failure to start or follow the process, such as netsh.exe not being found, is
                // reported as false rather than thrown.
                return false;
            }
        }
    }
}
