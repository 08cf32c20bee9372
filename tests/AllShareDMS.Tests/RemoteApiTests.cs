/*
 * Exercises the media server's remote API through the fixture's TCP proxy. Because of the "dms"
 * collection, every test shares one in-process service and one RecordingUI list. Each test checks
 * the results the calls return and the settings they leave in the configuration XML or the
 * registry. Where events are involved, it also waits for them to reach RecordingUI. Access
 * simulates a control point by invoking the wrapper's private native callback through reflection.
 * Device polls the device list until a given MAC appears. Since state carries over between tests,
 * each test removes its folders or clears the access list when it finishes.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using AllShareDMSWrap;
using AllShareDmsUtil.Configuration;
using AllShareDmsUtil.Remote;
using AllShareRemote;
using AllShareRemote.Message;
using AllShareRemote.RemoteObjects;
using Microsoft.Win32;
using Xunit;

namespace AllShareDMS.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another and gives them a single DmsFixture
    /// instance.
    /// </summary>
    [CollectionDefinition("dms")]
    public class DmsCollection : ICollectionFixture<DmsFixture> { }

    /// <summary>
    /// The media server's remote API through ServerRemoteObject over remoting, as the main program calls it.
    /// </summary>
    [Collection("dms")]
    public class RemoteApiTests
    {
        readonly AllShareDmsMessage dms;
        static string ConfigFile { get { return Path.Combine(DmsFixture.Install, "AllShareDmsConfiguration.xml"); } }

        public RemoteApiTests(DmsFixture fixture)
        {
            dms = fixture.Dms;
        }

        static XElement Config()
        {
            // The file is reloaded on every call so each check sees what the service has written
            // to disk.
            return XElement.Load(ConfigFile);
        }

        [Fact]
        public void SharedFolderIsKeptScannedForTheListedExtensionsAndTheScanEventsReachTheUI()
        {
            // Of the four files, three have media extensions. Per the assertions, "photo.JPG"
            // counts despite the capital letters, and "notes.txt" is skipped.
            string folder = DmsFixture.MediaFolder("scan", "song.mp3", "photo.JPG", "notes.txt", "clip.mp4");
            Assert.True(dms.AddSharingFolder(folder));
            Assert.Contains(folder, dms.GetSharingFolderList().Cast<string>());
            Assert.Contains(folder, Config().Descendants("SharingFolder").Select(f => (string)f.Attribute("Path")));

            int suid = dms.GetSUID();
            // A baseline is taken because progress entries from earlier scans stay in the shared
            // list.
            int progress = RecordingUI.Count("ScanProgress");
            Assert.True(dms.ScanSharingFolder(folder));
            // WaitFor searches the whole list, so waiting for completion first and then for the
            // start still finds the earlier start entry.
            Assert.NotNull(RecordingUI.WaitFor("ScanCompleted:" + folder));
            Assert.NotNull(RecordingUI.WaitFor("ScanStarted:" + folder));
            // One progress event per media file: 3 for song.mp3, photo.JPG and clip.mp4.
            Assert.Equal(3, RecordingUI.Count("ScanProgress") - progress);
            Assert.False(dms.IsOnScanning());
            // The SUID grows by one per served item; from 10 before the scan it reaches 13.
            Assert.Equal(suid + 3, dms.GetSUID());
            // Resolves every id from 1 to the current SUID into its local path, covering items
            // from earlier tests as well.
            string[] served = Enumerable.Range(1, dms.GetSUID()).Select(id => dms.GetLocalFilePath(id)).ToArray();
            Assert.Contains(Path.Combine(folder, "song.mp3"), served);
            Assert.DoesNotContain(Path.Combine(folder, "notes.txt"), served);

            Assert.True(dms.RemoveSharingFolder(folder));
            Assert.DoesNotContain(folder, dms.GetSharingFolderList().Cast<string>());
            Assert.DoesNotContain(folder, Config().Descendants("SharingFolder").Select(f => (string)f.Attribute("Path")));
        }

        [Fact]
        public void ScanAllFoldersScansEverySharedFolder()
        {
            string first = DmsFixture.MediaFolder("all1", "a.mp3");
            string second = DmsFixture.MediaFolder("all2", "b.png");
            dms.AddSharingFolder(first);
            dms.AddSharingFolder(second);
            // Both completions are awaited because the scan of each folder reports separately.
            Assert.True(dms.ScanAllFolders());
            Assert.NotNull(RecordingUI.WaitFor("ScanCompleted:" + first));
            Assert.NotNull(RecordingUI.WaitFor("ScanCompleted:" + second));
            dms.RemoveSharingFolder(first);
            dms.RemoveSharingFolder(second);
        }

        [Fact]
        public void ServerNameDeviceIDAndUploadFoldersAreServed()
        {
            Assert.True(dms.SetServerName("Living room PC"));
            Assert.Equal("Living room PC", dms.GetServerName());
            // The name is persisted in the configuration file's Server/Name element.
            Assert.Equal("Living room PC", (string)Config().Element("Server").Element("Name"));

            // the main program reads the server's UDN from its device description
            XNamespace ns = "urn:schemas-upnp-org:device-1-0";
            string description = Path.Combine(DmsFixture.Install, "xml", "DMS", "DeviceDescription.xml");
            // The device ID must match the UDN in the device description the service writes under
            // InstallPath.
            Assert.Equal((string)XElement.Load(description).Descendants(ns + "UDN").Single(), dms.GetDeviceID());

            string audio = Path.Combine(DmsFixture.Root, "upload-audio");
            dms.SetAudioFolder(audio);
            Assert.Equal(audio, dms.GetAudioFolder());
            // The upload folder goes to the registry value UploadAudio, not to the configuration
            // file.
            Assert.Equal(audio, Registry.GetValue(ConfigurationManager.DmsRoot, "UploadAudio", null));

            // The calls from here on are only checked to complete over remoting without throwing.
            AutobackupStateInfo state = dms.GetAutobackupState();
            Assert.False(state.IsBusy);
            dms.SendAlive();
            dms.SendByeBye();
            dms.SendDeny("00-11-22-33-44-55");
            dms.CancelSystemOff();
            dms.RemoveContentsByUpdateID(1);
        }

        /// <summary>A control point reaching the server, as the engine reports it.</summary>
        static bool Access(string ip, string userAgent, string mac)
        {
            // The engine's client-access callback is private to the wrapper, so reflection calls
            // it directly; its result tells whether the client is let in.
            MethodInfo request = typeof(AllShareDMSAgent).Assembly.GetType("AllShareDMSWrap.NativeMethods")
                .GetMethod("ClientAccessManager_onRequest", BindingFlags.NonPublic | BindingFlags.Static);
            return (bool)request.Invoke(null, new object[] { ip, userAgent, mac });
        }

        DeviceInformation Device(string mac)
        {
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (true)
            {
                // The list is polled for up to 10 seconds, because the tests allow for the entry
                // arriving after Access returns; null means it never appeared.
                DeviceInformation device = dms.GetDeviceList().Cast<DeviceInformation>().FirstOrDefault(d => d.MacAddr == mac);
                if (device != null || DateTime.Now > deadline) return device;
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void AccessingClientIsEnlistedByTheDefaultRightAndTheListIsManaged()
        {
            // Clears entries and the default left by other tests, since the service is shared.
            dms.ClearAccessList();
            dms.SetDefaultAccessRight(false);
            Assert.False(dms.GetDefaultAccessRight());

            // With the default right false, a new client is refused yet still enlisted, marked as
            // not allowed.
            Assert.False(Access("10.77.0.5", "TV/1.0", "aa-aa-aa-aa-aa-01"));
            Assert.NotNull(RecordingUI.WaitFor("ClientAccess:aa-aa-aa-aa-aa-01,10.77.0.5,TV/1.0"));
            DeviceInformation tv = Device("aa-aa-aa-aa-aa-01");
            Assert.False(tv.IsAllowed);
            Assert.Equal("10.77.0.5", tv.IP);
            // Single holds because the list was cleared; the persisted Accessible attribute reads
            // "False".
            Assert.Equal("False", (string)Config().Descendants("Device").Single().Attribute("Accessible"));

            Assert.True(dms.AllowDevice(new DeviceInformation("TV/1.0", "10.77.0.5", "aa-aa-aa-aa-aa-01", "TV/1.0", "", false)));
            Assert.True(Device("aa-aa-aa-aa-aa-01").IsAllowed);
            Assert.True(Access("10.77.0.5", "TV/1.0", "aa-aa-aa-aa-aa-01"));

            // Changing the default affects only clients enlisted afterward; the earlier TV entry
            // keeps its own right.
            dms.SetDefaultAccessRight(true);
            Assert.True(dms.GetDefaultAccessRight());
            Assert.True(Access("10.77.0.6", "Phone/2.0", "aa-aa-aa-aa-aa-02"));
            Assert.True(Device("aa-aa-aa-aa-aa-02").IsAllowed);

            Assert.True(dms.DenyDevice(new DeviceInformation("Phone/2.0", "10.77.0.6", "aa-aa-aa-aa-aa-02", "Phone/2.0", "", true)));
            Assert.False(Device("aa-aa-aa-aa-aa-02").IsAllowed);
            Assert.False(Access("10.77.0.6", "Phone/2.0", "aa-aa-aa-aa-aa-02"));

            Assert.True(dms.DenyAllDevice());
            // DenyAllDevice and AllowAllDevice change every enlisted entry at once.
            Assert.All(dms.GetDeviceList().Cast<DeviceInformation>(), d => Assert.False(d.IsAllowed));
            Assert.True(dms.AllowAllDevice());
            Assert.All(dms.GetDeviceList().Cast<DeviceInformation>(), d => Assert.True(d.IsAllowed));

            // Entries are removed by MAC, given in an ArrayList.
            Assert.True(dms.RemoveDeviceFromAccessList(new ArrayList { "aa-aa-aa-aa-aa-01" }));
            Assert.Equal(new[] { "aa-aa-aa-aa-aa-02" }, dms.GetDeviceList().Cast<DeviceInformation>().Select(d => d.MacAddr));
            Assert.True(dms.ClearAccessList());
            Assert.Empty(dms.GetDeviceList());
            Assert.Empty(Config().Descendants("Device"));
            // Restores the default right to false so later tests start from the same state.
            dms.SetDefaultAccessRight(false);
        }

        [Fact]
        public void ClientWhoseAddressChangesKeepsOneEntryWithTheNewAddress()
        {
            dms.ClearAccessList();
            // The same MAC returns with a new IP and a different user agent.
            Access("10.77.0.7", "SEC_HHP_Phone", "aa-aa-aa-aa-aa-03");
            Assert.NotNull(Device("aa-aa-aa-aa-aa-03"));
            Access("10.77.0.8", "Browser", "aa-aa-aa-aa-aa-03");
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (Device("aa-aa-aa-aa-aa-03").IP != "10.77.0.8" && DateTime.Now < deadline) Thread.Sleep(100);
            DeviceInformation phone = Device("aa-aa-aa-aa-aa-03");
            Assert.Equal("10.77.0.8", phone.IP);
            // a phone's own user agent is kept when a plain one arrives from the same MAC
            Assert.Equal("SEC_HHP_Phone", phone.Name);
            // The address change updates the existing entry instead of adding a second one.
            Assert.Single(dms.GetDeviceList());
            dms.ClearAccessList();
        }

        [Fact]
        public void BackupEventsReachTheMainWindow()
        {
            // Each event is marked for the main UI, so the event agent delivers it to the endpoint
            // the fixture registered, RecordingUI.
            DmsEventAgent.Instance.AddMessage(new AutoBackupStartedEvent { IP = "10.77.0.9", DestinationType = E_DestinationType.AllShareMainUI });
            DmsEventAgent.Instance.AddMessage(new AutoBackupHttpPostEvent { FilePath = "photo.jpg", DestinationType = E_DestinationType.AllShareMainUI });
            DmsEventAgent.Instance.AddMessage(new AutoBackupCompletedEvent { IP = "10.77.0.9", DestinationType = E_DestinationType.AllShareMainUI });
            Assert.NotNull(RecordingUI.WaitFor("BackupStarted:10.77.0.9"));
            Assert.NotNull(RecordingUI.WaitFor("BackupProgress:photo.jpg"));
            Assert.NotNull(RecordingUI.WaitFor("BackupCompleted:10.77.0.9"));
        }
    }
}
