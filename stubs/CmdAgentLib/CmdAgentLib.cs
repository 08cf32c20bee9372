// Stand-in for CmdAgentLib, an outside DLL that is not in the repo: on Windows it ran a command line
// elevated and checked for an administrator. Here AdminCmdAgent.Run really runs the command it is given
// (cmd.exe /c on Windows, /bin/sh -c elsewhere) without elevation and reports its exit code.
using System;
using System.Diagnostics;
using System.Security.Principal;

namespace CmdAgentLib
{
    public class RunExitInfo
    {
        public int ExitCode;
        public Exception Exception;
    }

    public class AdminCmdAgent
    {
        public RunExitInfo Run(string commandLine)
        {
            RunExitInfo info = new RunExitInfo();
            try
            {
                bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
                ProcessStartInfo psi = windows
                    ? new ProcessStartInfo("cmd.exe", "/c " + commandLine)
                    : new ProcessStartInfo("/bin/sh", "-c '" + commandLine.Replace("'", "'\\''") + "'");
                psi.UseShellExecute = false;
                using (Process p = Process.Start(psi))
                {
                    p.WaitForExit();
                    info.ExitCode = p.ExitCode;
                }
            }
            catch (Exception ex)
            {
                info.ExitCode = -1;
                info.Exception = ex;
            }
            return info;
        }
    }

    public static class UACManager
    {
        public static bool IsAdministrator()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
