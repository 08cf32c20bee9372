/*
 * Runs the slideshow HTTP service in two ways. In process, it calls the service's OnStart and
 * OnStop through reflection; as separate processes, it runs the service through mono and
 * mono-service. The tests check what the service serves, which port it takes and that it frees the
 * port on stop. The constructor points the service's temp-folder registry value at a fresh
 * directory, and Dispose restores the old value or deletes it. The service's address and port are
 * read from the registry after it starts, and polling helpers wait for the port to open or close.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using AllShareSlideShowService;
using Common.Util;
using Microsoft.Win32;
using Xunit;

namespace AllShareSlideShowService.Tests
{
    /// <summary>
    /// The slideshow service as mono-service runs it (OnStart/OnStop) and as a user runs its command line.
    /// Needs the adapter of netns.sh.
    /// </summary>
    public class SlideShowServiceTests : IDisposable
    {
        private const string DmsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\AllShare\DMS";
        /// <summary>
        /// Directory of the service assembly. Processes run from here so that the bare exe name
        /// resolves.
        /// </summary>
        private static readonly string Bin = Path.GetDirectoryName(typeof(SlideShowService).Assembly.Location);
        /// <summary>
        /// Null when the value did not exist, in which case Dispose deletes it.
        /// </summary>
        private readonly object oldTempFolder = Registry.GetValue(DmsKey, "SlideShowTempFolder", null);
        private readonly string folder = Path.Combine(Path.GetTempPath(), "slideshow-test-" + Guid.NewGuid().ToString("N"));

        public SlideShowServiceTests()
        {
            Directory.CreateDirectory(folder);
            RegistryManager.SlideShowTempFolder = folder;
        }

        public void Dispose()
        {
            if (oldTempFolder != null)
                Registry.SetValue(DmsKey, "SlideShowTempFolder", oldTempFolder);
            else
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quavilor\AllShare\DMS", true))
                    key.DeleteValue("SlideShowTempFolder", false);
            Directory.Delete(folder, true);
        }

        private static void Call(SlideShowService service, string method, params object[] args)
        {
            // OnStart and OnStop are protected members of ServiceBase. Reflection finds them
            // there, and Invoke dispatches to the service's override.
            typeof(ServiceBase).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        private static HttpWebResponse Get(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // No proxy, so the request goes straight to the service's address.
            request.Proxy = null;
            request.Timeout = 10000;
            // An error status such as 404 arrives as a WebException, so its response is returned
            // and the test can read the code. Errors that carry no response still propagate.
            try { return (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { return (HttpWebResponse)e.Response; }
        }

        private static bool Listening(string ip, int port)
        {
            // A successful connect means something is listening; a refused connect returns false.
            try { using (TcpClient c = new TcpClient()) { c.Connect(ip, port); return true; } }
            catch (SocketException) { return false; }
        }

        private static bool Within(int ms, Func<bool> condition)
        {
            // Checks the condition before the clock and polls every 100 ms, so 5000 ms gives about
            // 50 tries.
            for (DateTime end = DateTime.UtcNow.AddMilliseconds(ms); !condition(); Thread.Sleep(100))
                if (DateTime.UtcNow > end) return false;
            return true;
        }

        [Fact]
        public void OnStartServesAListFromTheTempFolderAnd404ForAMissingOne_OnStopFreesThePort()
        {
            // The URL names this list, and it is read from the temp folder set in the constructor.
            File.WriteAllText(Path.Combine(folder, "uuid-1.xml"), "<DIDL-Lite/>");
            SlideShowService service = new SlideShowService();
            Call(service, "OnStart", new object[] { new string[0] });
            string ip = RegistryManager.SlideShowIPAddress;
            int port = RegistryManager.SlideShowPortNumber;
            try
            {
                using (HttpWebResponse r = Get("http://" + ip + ":" + port + "/SlideShow/uuid-1.xml"))
                {
                    Assert.Equal(HttpStatusCode.OK, r.StatusCode);
                    Assert.Equal("text/xml", r.ContentType);
                    // The DLNA content-features header the service adds to a served list.
                    Assert.Equal("DLNA.ORG_PN=DIDL_S;SEC.COM_DIDLSIMAGE=1", r.Headers["contentFeatures.dlna.org"]);
                    using (StreamReader body = new StreamReader(r.GetResponseStream()))
                        Assert.Equal("<DIDL-Lite/>", body.ReadToEnd());
                }
                using (HttpWebResponse r = Get("http://" + ip + ":" + port + "/SlideShow/missing.xml"))
                    Assert.Equal(HttpStatusCode.NotFound, r.StatusCode);
            }
            finally
            {
                Call(service, "OnStop");
            }
            // Stopping is confirmed by polling, since the port may close a little after OnStop
            // returns.
            Assert.True(Within(5000, () => !Listening(ip, port)));
        }

        [Fact]
        public void APortThatAnotherProgramHoldsMovesTheServiceToTheNextOne()
        {
            // Holds 54010, the port the command-line test sees the service take, so this start has
            // to move on.
            TcpListener busy = new TcpListener(IPAddress.Any, 54010);
            busy.Start();
            SlideShowService service = new SlideShowService();
            try
            {
                Call(service, "OnStart", new object[] { new string[0] });
                // The port the service actually bound is written back to the registry.
                Assert.Equal(54011, RegistryManager.SlideShowPortNumber);
                Assert.True(Listening(RegistryManager.SlideShowIPAddress, 54011));
            }
            finally
            {
                Call(service, "OnStop");
                busy.Stop();
            }
            // the listener thread closes the (static) listener as it ends; the next start must come after that
            Assert.True(Within(5000, () => !Listening(RegistryManager.SlideShowIPAddress, 54011)));
        }

        private string Run(string file, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true, WorkingDirectory = Bin };
            info.EnvironmentVariables["TMPDIR"] = folder; // a lock file of our own, apart from other runs of the service
            using (Process p = Process.Start(info))
            {
                // Stderr is read to the end before waiting, so a full pipe cannot block the child
                // process.
                string err = p.StandardError.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                return err;
            }
        }

        [Fact]
        public void CommandLineHelpAndUninstallStopsTheServiceThatMonoServiceRuns()
        {
            // -h prints usage on stderr.
            Assert.Contains("AllShareSlideShowService.exe [-i/-u/-h]", Run("mono", "AllShareSlideShowService.exe -h"));

            string lockFile = Path.Combine(folder, "AllShareSlideShowService.exe.lock");
            // Run returns once mono-service exits while the service keeps running, so its start is
            // polled for below.
            Run("mono-service", "-l:" + lockFile + " -d:" + Bin + " AllShareSlideShowService.exe");
            try
            {
                // The service counts as started once the lock file exists and port 54010 accepts
                // connections; it has up to 20 s.
                Assert.True(Within(20000, () => File.Exists(lockFile) && Listening(RegistryManager.SlideShowIPAddress, 54010)));
                // -u, sent from a second process, stops the running service, which removes its
                // lock file and frees the port.
                Assert.Contains("SimpleSlideShowServer Stopped.", Run("mono", "AllShareSlideShowService.exe -u"));
                Assert.False(File.Exists(lockFile));
                Assert.False(Listening(RegistryManager.SlideShowIPAddress, 54010));
            }
            finally
            {
                // If the service is still up, its process id is read from the lock file and the
                // process is killed.
                if (File.Exists(lockFile))
                    Process.Start("kill", File.ReadAllText(lockFile).Trim()).WaitForExit();
            }
        }
    }
}
