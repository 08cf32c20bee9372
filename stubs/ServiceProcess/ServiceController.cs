// Stand-in for the Windows service manager (System.ServiceProcess.ServiceController), whose Status, Start, Stop,
// WaitForStatus and GetServices throw under Mono. It sits in the global namespace, so callers that write
// `using System.ServiceProcess;` at file level get it without edits. A service is known by the ServiceInstaller
// that a service exe beside this assembly declares ([RunInstaller(true)] installers); it runs under mono-service,
// is Running while the pid in its mono-service lock file <temp>/<exe>.lock is alive (with TMPDIR unset that is
// /tmp/<exe>.lock, mono-service's default), is started with `mono-service -l:<lock> -d:<dir> <exe>` and is stopped
// by SIGTERM to that pid (mono-service then calls OnStop). A lock whose pid has ended is removed, as Windows keeps
// no state of a stopped service.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;

public class ServiceController : IDisposable
{
    private static Dictionary<string, string> services; // service name -> exe path

    private readonly string exePath;

    public ServiceController(string name)
    {
        ServiceName = name;
        Services().TryGetValue(name ?? "", out exePath);
    }

    public string ServiceName { get; private set; }

    public ServiceControllerStatus Status
    {
        get { return Pid() > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
    }

    public static ServiceController[] GetServices()
    {
        List<ServiceController> list = new List<ServiceController>();
        foreach (string name in Services().Keys)
            list.Add(new ServiceController(name));
        return list.ToArray();
    }

    public void Start()
    {
        if (Pid() > 0)
            throw new InvalidOperationException("An instance of the service " + ServiceName + " is already running.");
        File.Delete(LockFile); // a lock left by a killed run would stop mono-service
        ProcessStartInfo info = new ProcessStartInfo("mono-service",
            "-l:\"" + LockFile + "\" -d:\"" + Path.GetDirectoryName(exePath) + "\" \"" + Path.GetFileName(exePath) + "\"");
        info.UseShellExecute = false;
        using (Process p = Process.Start(info))
            p.WaitForExit(); // the mono-service script puts the service in the background and returns
    }

    public void Stop()
    {
        int pid = Pid();
        if (pid <= 0 || kill(pid, 15) != 0)
            throw new InvalidOperationException("Cannot stop service " + ServiceName + ": it is not running.");
    }

    public void WaitForStatus(ServiceControllerStatus desiredStatus)
    {
        WaitForStatus(desiredStatus, TimeSpan.MaxValue);
    }

    public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
    {
        DateTime start = DateTime.UtcNow;
        while (Status != desiredStatus)
        {
            if (timeout != TimeSpan.MaxValue && DateTime.UtcNow - start > timeout)
                throw new System.ServiceProcess.TimeoutException("Time out has expired and the operation has not been completed.");
            Thread.Sleep(250);
        }
    }

    public void Dispose()
    {
    }

    private string LockFile
    {
        get { return Path.Combine(Path.GetTempPath(), Path.GetFileName(exePath) + ".lock"); }
    }

    /// <summary>The pid of the running service, 0 when stopped; throws like the framework for an unknown service.</summary>
    private int Pid()
    {
        if (exePath == null)
            throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
        int pid;
        try
        {
            if (!int.TryParse(File.ReadAllText(LockFile).Trim(), out pid))
                return 0;
        }
        catch (IOException)
        {
            return 0;
        }
        try
        {
            string stat = File.ReadAllText("/proc/" + pid + "/stat");
            if (stat.Substring(stat.LastIndexOf(')') + 2, 1) != "Z")
                return pid;
        }
        catch (IOException)
        {
        }
        File.Delete(LockFile); // the service has ended: its lock goes with it, or mono-service would not start it again
        return 0;
    }

    private static Dictionary<string, string> Services()
    {
        lock (typeof(ServiceController))
        {
            if (services != null)
                return services;
            services = new Dictionary<string, string>();
            string dir = Path.GetDirectoryName(typeof(ServiceController).Assembly.Location);
            foreach (string exe in Directory.GetFiles(dir, "*.exe"))
            {
                try
                {
                    Assembly a = Assembly.LoadFrom(exe);
                    if (!Array.Exists(a.GetReferencedAssemblies(), r => r.Name == "System.Configuration.Install"))
                        continue;
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; } // types that need what is missing here
                    foreach (Type t in types)
                    {
                        if (t == null)
                            continue;
                        RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(t, typeof(RunInstallerAttribute));
                        if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(t) || t.IsAbstract)
                            continue;
                        foreach (Installer i in ((Installer)Activator.CreateInstance(t)).Installers)
                        {
                            ServiceInstaller si = i as ServiceInstaller;
                            if (si != null && !string.IsNullOrEmpty(si.ServiceName))
                                services[si.ServiceName] = exe;
                        }
                    }
                }
                catch (Exception)
                {
                    // not a service exe, or one that cannot load here
                }
            }
            return services;
        }
    }

    [DllImport("libc")]
    private static extern int kill(int pid, int sig);
}
