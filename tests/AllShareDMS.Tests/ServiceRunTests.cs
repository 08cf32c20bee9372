/*
 * Runs the media server as its own process under mono-service. A private registry folder and its
 * own temp root isolate each test. Run launches a program with MONO_IOMAP and MONO_REGISTRY_PATH
 * set, returns its stdout and stores its exit code. RegistryValue reads Mono's file-backed
 * registry directly. Start launches the service and polls until its published port answers with a
 * device ID. Stop kills the process named in the lock file and waits for the file to go away.
 * Dispose always stops the service before deleting the root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using AllShareRemote;
using Xunit;

namespace AllShareDMS.Tests
{
    /// <summary>
    /// The service as the README starts it (mono-service, InstallPath from -install -path:), with a
    /// registry of its own (MONO_REGISTRY_PATH) so no other program's settings are touched.
    /// </summary>
    public class ServiceRunTests : IDisposable
    {
        static readonly string Bin = DmsClient.Bin;
        readonly string root = Path.Combine(Path.GetTempPath(), "dms-run-" + Guid.NewGuid().ToString("N"));
        string Install { get { return Path.Combine(root, "AllShareDMS"); } }
        string Registry { get { return Path.Combine(root, "registry"); } }
        string LockFile { get { return Path.Combine(root, "dms.lock"); } }
        int exitCode;

        public ServiceRunTests()
        {
            Directory.CreateDirectory(Install);
            File.Copy(Path.Combine(Bin, "ExtList.xml"), Path.Combine(Install, "ExtList.xml"));
            File.Copy(Path.Combine(Bin, "AllShareDmsConfiguration.xml"), Path.Combine(Install, "AllShareDmsConfiguration.xml"));
        }

        public void Dispose()
        {
            Stop();
            DmsClient.Remove(root);
        }

        string Run(string file, string args)
        {
            // The working folder is the build output so that the relative "AllShareDMS.exe"
            // resolves.
            ProcessStartInfo info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Bin };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry;
            using (Process p = Process.Start(info))
            {
                // Stderr is drained asynchronously and discarded, so a full stderr pipe cannot
                // stall the child while ReadToEnd reads stdout.
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                // Kept in a field for the test that checks the code of the last command.
                exitCode = p.ExitCode;
                return output;
            }
        }

        string RegistryValue(string name)
        {
            // Mono stores each registry key as a folder, with lowercase names, holding a
            // values.xml file.
            string file = Path.Combine(Registry, "LocalMachine", "software", "quavilor", "allshare", "dms", "values.xml");
            // There is no file until the install command or the service writes a value.
            if (!File.Exists(file)) return null;
            try
            {
                XElement value = XElement.Load(file).Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == name);
                return value == null ? null : value.Value;
            }
            catch (Exception) { return null; }
        }

        AllShareDmsMessage Start()
        {
            // -l names the lock file that holds the service's pid, which Stop reads; -d sets its
            // working folder.
            Run("mono-service", "-l:" + LockFile + " -d:" + Bin + " AllShareDMS.exe");
            DateTime deadline = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < deadline)
            {
                // Read on every round, because the service publishes its port only once it starts.
                string port = RegistryValue("DMSRemoteAgentPortNumber");
                try
                {
                    // the device ID comes from the engine, so it answers once DmsStart has run
                    AllShareDmsMessage dms = port == null ? null : DmsClient.Connect(port);
                    // A non-empty device ID is the readiness signal; a proxy alone connects lazily
                    // and proves nothing.
                    if (dms != null && !string.IsNullOrEmpty(dms.GetDeviceID())) return dms;
                }
                catch (Exception) { }
                Thread.Sleep(300);
            }
            // After 60 seconds without an answer, the test fails with a timeout.
            throw new TimeoutException("the service did not start");
        }

        void Stop()
        {
            // No lock file means no service is running, so Dispose can call this unconditionally.
            if (!File.Exists(LockFile)) return;
            // kill sends the default termination signal to the pid the lock file holds; the loop
            // below then waits up to 30 seconds for the file to disappear.
            Process.Start("kill", File.ReadAllText(LockFile).Trim()).WaitForExit();
            DateTime deadline = DateTime.Now.AddSeconds(30);
            while (File.Exists(LockFile) && DateTime.Now < deadline) Thread.Sleep(200);
        }

        [Fact]
        public void CommandLineInstallsAndTheServiceServesAndKeepsItsFoldersAcrossARestart()
        {
            Assert.Contains("AllShareDMS.exe [-install", Run("mono", "AllShareDMS.exe -help"));
            Run("mono", "AllShareDMS.exe -install -path:" + root);
            // The path is stored with a backslash separator: a root of "/tmp/dms-run-x" gives
            // "/tmp/dms-run-x\AllShareDMS".
            Assert.Equal(root + @"\AllShareDMS", RegistryValue("InstallPath"));

            string media = Path.Combine(root, "media");
            Directory.CreateDirectory(media);
            AllShareDmsMessage dms = Start();
            // The default name comes from the copied configuration file.
            Assert.Equal("[PC]AllShare", dms.GetServerName());
            string udn = dms.GetDeviceID();
            Assert.StartsWith("uuid:", udn);
            Assert.True(dms.AddSharingFolder(media));
            Stop();
            // The lock file disappears once mono-service has stopped the service.
            Assert.False(File.Exists(LockFile));

            dms = Start();
            // The shared folder persisted to disk is served again after the restart.
            Assert.Equal(new object[] { media }, dms.GetSharingFolderList().ToArray());
            Assert.Equal(udn, dms.GetDeviceID());
            XNamespace ns = "urn:schemas-upnp-org:device-1-0";
            // The device ID stays the same across the restart and is the one written to the device
            // description.
            Assert.Equal(udn, (string)XElement.Load(Path.Combine(Install, "xml", "DMS", "DeviceDescription.xml")).Descendants(ns + "UDN").Single());
        }

        [Fact]
        public void AFailedCommandEndsWithAnErrorCode()
        {
            Run("mono", "AllShareDMS.exe -nosuchoption");
            Assert.NotEqual(0, exitCode);
        }

        [Fact]
        public void AnUnreadableSettingsFileGivesDefaultsAndTheServiceStillServes()
        {
            // Truncated XML that cannot be parsed.
            File.WriteAllText(Path.Combine(Install, "AllShareDmsConfiguration.xml"), "<Configurations><Server>");
            Run("mono", "AllShareDMS.exe -install -path:" + root);
            AllShareDmsMessage dms = Start();
            // Adding a folder still succeeds on top of the defaults.
            Assert.True(dms.AddSharingFolder(root));
            Assert.Equal(new object[] { root }, dms.GetSharingFolderList().ToArray());
        }
    }
}
