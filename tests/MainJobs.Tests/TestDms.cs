using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using AllShareCore.Remote;
using AllShareCore.Util;
using Microsoft.Win32;
using Xunit;

namespace MainJobs.Tests
{
    /// <summary>
    /// The media-server service installed under a test folder with a machine registry of its own, started as
    /// the main program starts it (MyDMSServiceHelper.StartService, through the ServiceController stand-in and
    /// mono-service); this process is told the port it published. Also linked into AllShareSetting.Tests.
    /// </summary>
    static class TestDms
    {
        static readonly string Bin = Path.GetDirectoryName(typeof(TestDms).Assembly.Location);

        /// <summary>A value the service wrote to its own machine registry (null until it has).</summary>
        public static string ServiceRegistryValue(string root, string name)
        {
            try
            {
                XElement value = XElement.Load(Path.Combine(root, "registry", "LocalMachine", "software", "quavilor", "allshare", "dms", "values.xml"))
                    .Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == name);
                return value == null ? null : value.Value;
            }
            catch (Exception) { return null; }
        }

        /// <summary>Installs and starts the service; beforeStart gets the install folder once -install has run.</summary>
        public static void Start(string root, Action<string> beforeStart)
        {
            string install = Directory.CreateDirectory(Path.Combine(root, "AllShareDMS")).FullName;
            File.Copy(Path.Combine(Bin, "ExtList.xml"), Path.Combine(install, "ExtList.xml"));
            File.Copy(Path.Combine(Bin, "AllShareDmsConfiguration.xml"), Path.Combine(install, "AllShareDmsConfiguration.xml"));

            // this process keeps the machine registry it already reads; the service's children get their own
            string oldRegistry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            try
            {
                using (Process p = Process.Start(new ProcessStartInfo("mono", "AllShareDMS.exe -install -path:" + root) { UseShellExecute = false, WorkingDirectory = Bin }))
                    Assert.True(p.WaitForExit(60000));
                if (beforeStart != null) beforeStart(install);
                Assert.True(MyDMSServiceHelper.Instance.StartService(60000));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", oldRegistry);
            }

            // the port is published once the remote server is up, the description once DmsStart ran
            string description = Path.Combine(install, "xml", "DMS", "DeviceDescription.xml");
            DateTime deadline = DateTime.Now.AddSeconds(60);
            while (!(ServiceRegistryValue(root, "DMSRemoteAgentPortNumber") != null && File.Exists(description)))
            {
                if (DateTime.Now > deadline) throw new TimeoutException("the media server did not start");
                Thread.Sleep(200);
            }
            Registry.SetValue(RemoteClient.DmsRoot, "DMSRemoteAgentPortNumber", ServiceRegistryValue(root, "DMSRemoteAgentPortNumber"), RegistryValueKind.String);
        }
    }
}
