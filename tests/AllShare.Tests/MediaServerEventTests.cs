using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using AllShare.LiveUpdate;
using AllShareCore.Remote;
using AllShareCore.Util;
using AllShareCore.Util.XMLDataConverter;
using AllShareRemote.Remote;
using Common.Util;
using Microsoft.Win32;
using Xunit;

namespace AllShare.Tests
{
    /// <summary>
    /// The media server's events reach the main window's AllShareUIEventMessage. The window
    /// (MainFrame.StartRemoteServer) registers it as AllShare.UIRemoteAgent from port 41010 on and
    /// writes the port it got to the port file, where the service reads it. Every handler of
    /// AllShareUIEventMessage calls System.Windows.Application (PresentationFramework) and the
    /// models it updates hold PresentationCore fields, so under Mono the handler cannot be compiled
    /// and the call returns that error to the service: the test sees the call arrive at the
    /// endpoint through a remoting dynamic sink.
    /// </summary>
    public class MediaServerEventTests : IDisposable
    {
        /// <summary>Records the calls that this process serves over remoting, by object URI and method.</summary>
        class ServedCalls : IDynamicProperty, IContributeDynamicSink, IDynamicMessageSink
        {
            public readonly List<string> Calls = new List<string>();

            public string Name { get { return "AllShare.Tests.ServedCalls"; } }

            public IDynamicMessageSink GetDynamicSink() { return this; }

            public void ProcessMessageStart(IMessage msg, bool clientSide, bool async)
            {
                IMethodCallMessage call = msg as IMethodCallMessage;
                if (!clientSide && call != null)
                    lock (Calls) { Calls.Add(call.Uri + " " + call.MethodName); Monitor.PulseAll(Calls); }
            }

            public void ProcessMessageFinish(IMessage msg, bool clientSide, bool async) { }

            public bool WaitFor(string call, int seconds)
            {
                DateTime deadline = DateTime.Now.AddSeconds(seconds);
                lock (Calls)
                {
                    while (!Calls.Contains(call))
                    {
                        if (DateTime.Now > deadline) return false;
                        Monitor.Wait(Calls, 200);
                    }
                    return true;
                }
            }
        }

        static readonly string Bin = Path.GetDirectoryName(typeof(MediaServerEventTests).Assembly.Location);
        static readonly string PortFile = AllShareConfigurationData.RemoteServerPortPath + "UIRAPort";

        readonly string root = Path.Combine(Path.GetTempPath(), "allshare-test-" + Guid.NewGuid().ToString("N"));
        readonly byte[] savedPortFile = File.Exists(PortFile) ? File.ReadAllBytes(PortFile) : null;
        readonly object savedPort = Registry.GetValue(RemoteClient.DmsRoot, "DMSRemoteAgentPortNumber", null);
        readonly ServedCalls served = new ServedCalls();
        bool dmsStarted;

        public MediaServerEventTests()
        {
            Directory.CreateDirectory(root);
            Context.RegisterDynamicProperty(served, null, null);
        }

        public void Dispose()
        {
            Context.UnregisterDynamicProperty(served.Name, null, null);
            // closed before the service stops: a scan canceled by the stop would start a handler thread
            // that Mono cannot compile, and that would end this process
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
                if (channel.ChannelName == "UIRemoteAgent") ChannelServices.UnregisterChannel(channel);
            if (dmsStarted) MyDMSServiceHelper.Instance.StopService(30000);
            if (savedPortFile != null) File.WriteAllBytes(PortFile, savedPortFile);
            else File.Delete(PortFile);
            if (savedPort != null) Registry.SetValue(RemoteClient.DmsRoot, "DMSRemoteAgentPortNumber", savedPort);
            try { Directory.Delete(root, true); } catch (Exception) { }
        }

        /// <summary>
        /// Installs the media server under the test folder with a machine registry of its own, starts it
        /// as the main window does (MyDMSServiceHelper.StartService: the ServiceController stand-in and
        /// mono-service) and tells this process the port it published.
        /// </summary>
        void StartDms()
        {
            string registry = Path.Combine(root, "registry");
            string install = Path.Combine(root, "AllShareDMS");
            Directory.CreateDirectory(install);
            File.Copy(Path.Combine(Bin, "ExtList.xml"), Path.Combine(install, "ExtList.xml"));
            File.Copy(Path.Combine(Bin, "AllShareDmsConfiguration.xml"), Path.Combine(install, "AllShareDmsConfiguration.xml"));

            string oldRegistry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("mono", "AllShareDMS.exe -install -path:" + root) { UseShellExecute = false, WorkingDirectory = Bin };
                using (Process p = Process.Start(info)) Assert.True(p.WaitForExit(60000));
                dmsStarted = true;
                Assert.True(MyDMSServiceHelper.Instance.StartService(60000));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", oldRegistry);
            }

            string values = Path.Combine(registry, "LocalMachine", "software", "quavilor", "allshare", "dms", "values.xml");
            string description = Path.Combine(install, "xml", "DMS", "DeviceDescription.xml");
            DateTime deadline = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < deadline)
            {
                string port = null;
                try
                {
                    XElement value = XElement.Load(values).Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == "DMSRemoteAgentPortNumber");
                    if (value != null) port = value.Value;
                }
                catch (Exception) { }
                if (port != null && File.Exists(description))
                {
                    Registry.SetValue(RemoteClient.DmsRoot, "DMSRemoteAgentPortNumber", port, RegistryValueKind.String);
                    return;
                }
                Thread.Sleep(200);
            }
            throw new TimeoutException("the media server did not start");
        }

        [Fact]
        public void ScanCompletedSentByTheRunningMediaServerReachesTheUIEventMessageAtThePortItPublished()
        {
            // 41010 is taken, so the window's endpoint moves on and only the port file can tell the service
            TcpListener taken = new TcpListener(IPAddress.Any, 41010);
            taken.Start();
            try
            {
                // MainFrame.StartRemoteServer
                Type uiEventMessage = typeof(AllShareUpdateAgent).Assembly.GetType("AllShare.Remote.AllShareUIEventMessage");
                string portNumber = new AllShareRemoteServer().Initialize(uiEventMessage, "UIRemoteAgent", "AllShare.UIRemoteAgent", "41010");
                Assert.Equal("41011", portNumber);
                RegistryManager.UIRemoteAgentPortNumber = portNumber;

                StartDms();
                string folder = Directory.CreateDirectory(Path.Combine(root, "media")).FullName;
                Assert.True(MyDMSServiceHelper.Instance.AddSharingFolder(folder));
                // the contents screen's refresh of the folder on screen (ContentsViewCommandHandler)
                Assert.True(MyDMSServiceHelper.Instance.ScanSharingFolder(folder, EScanEventType.RefreshSelectedFolder));
                Assert.True(served.WaitFor("/AllShare.UIRemoteAgent OnScanStarted", 30));
                // each call that fails here ends the service's delivery thread and leaves the rest queued
                // until the next event starts it again: so the refresh is repeated until the completion arrives
                bool completed = false;
                for (int i = 0; i < 30 && !completed; i++)
                {
                    Assert.True(MyDMSServiceHelper.Instance.ScanSharingFolder(folder, EScanEventType.RefreshSelectedFolder));
                    completed = served.WaitFor("/AllShare.UIRemoteAgent OnScanCompleted", 1);
                }
                Assert.True(completed);
            }
            finally
            {
                taken.Stop();
            }
        }

        /// <summary>
        /// OnBackupStarted parses the HTML-encoded DIDL-Lite list of the backup-started event with
        /// AutoBackupListXMLConverter into the entries of the auto-backup list (BackupElementModel,
        /// whose type Mono cannot load: DMSElementModel.deviceIcon is PresentationCore's).
        /// </summary>
        [Fact]
        public void BackupStartedListIsParsedIntoItsEntries()
        {
            string didl = "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\""
                + " xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\" xmlns:sec=\"http://www.sec.co.kr/\">"
                + "<item><dc:title>IMG_0001.jpg</dc:title><upnp:class>object.item.imageItem.photo</upnp:class>"
                + "<sec:uploadItemID>17</sec:uploadItemID><sec:uploadDeviceName>Phone</sec:uploadDeviceName></item>"
                + "<item><dc:title>Trip\u0012.mp4</dc:title><upnp:class>object.item.videoItem</upnp:class><sec:uploadItemID>18</sec:uploadItemID></item>"
                + "</DIDL-Lite>";
            string element = HttpUtility.HtmlEncode(didl);

            ArrayList list = AutoBackupListXMLConverter.LoadAutoBackupList(HttpUtility.HtmlDecode(element));

            BackupElement[] entries = list.Cast<BackupElement>().ToArray();
            Assert.Equal(2, entries.Length);
            Assert.Equal(new[] { "IMG_0001.jpg", "17", "Phone", "object.item.imageItem.photo" },
                new[] { entries[0].Title, entries[0].UploadItemID, entries[0].UploadDeviceName, entries[0].UpnpClass });
            // a control character that XML refuses is read as a space; a missing device name is empty
            Assert.Equal("Trip .mp4", entries[1].Title);
            Assert.Equal("", entries[1].UploadDeviceName);
            Assert.Empty(AutoBackupListXMLConverter.LoadAutoBackupList("<list/>"));
        }
    }
}
