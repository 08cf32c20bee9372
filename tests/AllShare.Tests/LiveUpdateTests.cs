using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AllShare.LiveUpdate;
using Common.Util;
using Microsoft.Win32;
using Xunit;

namespace AllShare.Tests
{
    /// <summary>
    /// The update check (AllShareUpdateAgent, started by the window and by Help > Check for Updates)
    /// fetches the version XML from its fixed address, or the test one when LiveUpdateTestMode is set.
    /// Here the machine's proxy setting (http_proxy, which Mono reads) points it at a server on loopback.
    /// Its completion handler, which reads AllShareVersion/major, minor and UpdateDate and compares them
    /// with LocalVer, also shows the answer through System.Windows.Application (PresentationFramework), so
    /// Mono cannot compile it: the test takes the completion from the agent's synchronization context
    /// and stops there.
    /// </summary>
    public class LiveUpdateTests : IDisposable
    {
        const string Xml = "<AllShareLiveUpdate><AllShareVersion><major>2</major><minor>1.0.0.0</minor></AllShareVersion><UpdateDate>2026/12/01</UpdateDate></AllShareLiveUpdate>";
        static readonly string VersionFile = AllShareConfigurationData.GetAllShareDataPath() + @"\AllShareLiveUpdateVersion.xml";

        readonly object savedTestMode = Registry.GetValue(RegistryManager.Root, "LiveUpdateTestMode", null);
        readonly TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);

        public LiveUpdateTests()
        {
            proxy.Start();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
        }

        public void Dispose()
        {
            proxy.Stop();
            if (savedTestMode != null) Registry.SetValue(RegistryManager.Root, "LiveUpdateTestMode", savedTestMode);
            else using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Quavilor\AllShare", true)) key.DeleteValue("LiveUpdateTestMode", false);
            File.Delete(VersionFile);
        }

        /// <summary>
        /// Runs what the download posts to it on the thread pool, but keeps the completion, whose
        /// handler Mono cannot compile, and tells when it has been posted.
        /// </summary>
        class PostedCompletions : SynchronizationContext
        {
            public readonly ManualResetEvent Completed = new ManualResetEvent(false);
            public AsyncCompletedEventArgs Result;

            public override void Post(SendOrPostCallback d, object state)
            {
                if (state is AsyncCompletedEventArgs) Result = (AsyncCompletedEventArgs)state;
                else ThreadPool.QueueUserWorkItem(s => d(s), state);
            }

            public override void OperationCompleted()
            {
                Completed.Set();
            }
        }

        /// <summary>Answers one request as the proxy would, and gives its head.</summary>
        string ServeOne()
        {
            Assert.True(proxy.Server.Poll(30000000, SelectMode.SelectRead));
            using (TcpClient client = proxy.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                StringBuilder head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)stream.ReadByte());
                byte[] body = Encoding.UTF8.GetBytes(Xml);
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(answer, 0, answer.Length);
                stream.Write(body, 0, body.Length);
                return head.ToString();
            }
        }

        string Check(bool testMode)
        {
            Registry.SetValue(RegistryManager.Root, "LiveUpdateTestMode", testMode.ToString());
            File.Delete(VersionFile);
            PostedCompletions context = new PostedCompletions();
            SynchronizationContext old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                new AllShareUpdateAgent(false);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }
            string head = ServeOne();
            Assert.True(context.Completed.WaitOne(30000));
            Assert.Null(context.Result.Error);
            Assert.Equal(Xml, File.ReadAllText(VersionFile));
            return head;
        }

        [Fact]
        public void VersionXmlIsFetchedFromItsAddressThroughTheProxyIntoTheDataFolder()
        {
            string head = Check(false);
            Assert.StartsWith("GET http://www.vendor.example/global/allshare/pcsw/download/AllShareLiveUpdateVersion.xml HTTP/1.1\r\n", head);
            Assert.Contains("User-Agent: Quavilor AllShare\r\n", head);

            Assert.StartsWith("GET http://www.vendor.example/global/allshare/pcsw/download/AllShareLiveUpdateVersionTest.xml HTTP/1.1\r\n", Check(true));
        }
    }
}
