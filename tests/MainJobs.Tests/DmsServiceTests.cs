using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using AllShareCore.Remote;
using AllShareCore.Util;
using AllShareRemote;
using Common.Util;
using Microsoft.Win32;
using Xunit;

namespace MainJobs.Tests
{
    /// <summary>
    /// The main program's control of the media-server service through MyDMSServiceHelper and its
    /// RemoteClient. The service is started as MainFrame starts it (StartService, then UpdateUDN), under
    /// mono-service through the ServiceController stand-in, installed in a test folder with a machine
    /// registry of its own; this process is told its install folder and published port, and the old
    /// values are put back.
    /// </summary>
    public class DmsServiceTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "mainjobs-dms-" + Guid.NewGuid().ToString("N"));
        readonly object oldPort = Registry.GetValue(RemoteClient.DmsRoot, "DMSRemoteAgentPortNumber", null);
        readonly object oldInstall = Registry.GetValue(RemoteClient.DmsRoot, "InstallPath", null);

        public void Dispose()
        {
            MyDMSServiceHelper.Instance.StopService(30000);
            Restore("DMSRemoteAgentPortNumber", oldPort);
            Restore("InstallPath", oldInstall);
            using (Process rm = Process.Start("rm", "-rf \"" + root + "\"")) rm.WaitForExit();
        }

        static void Restore(string name, object value)
        {
            if (value != null) { Registry.SetValue(RemoteClient.DmsRoot, name, value); return; }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quavilor\AllShare\DMS", true))
                if (key != null) key.DeleteValue(name, false);
        }

        static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++) Thread.Sleep(200);
            return condition();
        }

        void StartDms()
        {
            // where -install puts it, before MyDMSServiceHelper reads the UDN from its device description
            Registry.SetValue(RemoteClient.DmsRoot, "InstallPath", root + @"\AllShareDMS", RegistryValueKind.String);
            TestDms.Start(root, install =>
            {
                // a TV that reached the server before, denied
                string config = Path.Combine(install, "AllShareDmsConfiguration.xml");
                XDocument configuration = XDocument.Load(config);
                configuration.Root.Element("DeviceList").Add(new XElement("Device", new XAttribute("IP", "10.77.0.5"), new XAttribute("UserAgent", "TV/1.0"),
                    new XAttribute("MAC", "aa-aa-aa-aa-aa-01"), new XAttribute("Accessible", "False")));
                configuration.Save(config);
            });
        }

        [Fact]
        public void SharedFoldersRescanNameAndAccessReachTheRunningMediaServer()
        {
            StartDms();
            MyDMSServiceHelper dms = MyDMSServiceHelper.Instance;
            dms.UpdateUDN();
            Assert.True(dms.IsDMSServiceRunning());
            Assert.True(dms.IsRemoteClientConnected());
            Assert.StartsWith("uuid:", dms.GetUDN());
            Assert.Equal(dms.GetDeviceID(), dms.GetUDN());

            // a shared folder is added and scanned, as SettingInformation.StartScan does after the share tab
            string media = Directory.CreateDirectory(Path.Combine(root, "media")).FullName;
            File.WriteAllText(Path.Combine(media, "a.mp3"), "");
            Assert.True(dms.AddSharingFolder(media));
            Assert.Equal(new object[] { media }, dms.GetSharingFolderList().ToArray());
            dms.ScanAllFolders(EScanEventType.RefreshAll_ByFolderAdd);
            Assert.True(Wait(() => dms.GetLocalFilePath("http://pc/content/1") == Path.Combine(media, "a.mp3")));

            // a file that arrives later is found by the folder's rescan (the folder monitor's), under the next IDs
            int updateID = dms.GetSystemUpdateID();
            File.WriteAllText(Path.Combine(media, "b.mp3"), "");
            Assert.True(dms.ScanSharingFolder(media, EScanEventType.RefreshSelectedFolder));
            Assert.True(Wait(() => dms.GetLocalPathByObjectID("0/2") == Path.Combine(media, "b.mp3")));
            Assert.True(dms.GetSystemUpdateID() > updateID);

            // the server is renamed
            Assert.True(dms.SetServerName("Living room"));
            Assert.Equal("Living room", dms.GetServerName());

            // the device the server lists is allowed, then denied again
            Func<DeviceInformation> tv = () => dms.GetDeviceList().Cast<DeviceInformation>().Single(d => d.MacAddr == "aa-aa-aa-aa-aa-01");
            Assert.False(tv().IsAllowed);
            Assert.True(dms.AllowDevice(tv()));
            Assert.True(tv().IsAllowed);
            Assert.True(dms.DenyDevice(tv()));
            Assert.False(tv().IsAllowed);

            // the folder is removed, and its files leave the content directory
            Assert.True(dms.RemoveSharingFolder(media));
            Assert.Empty(dms.GetSharingFolderList());
            Assert.True(Wait(() => dms.GetLocalPathByObjectID("0/2") == ""));
        }
    }
}
