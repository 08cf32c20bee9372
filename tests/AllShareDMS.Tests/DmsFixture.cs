/*
 * Runs the media server inside the test process, with RecordingUI as the UI endpoint that collects
 * the events the server sends. RecordingUI keeps every event as a "Kind:detail" string in one
 * static list. Add appends to it and pulses waiters, and WaitFor and Count search it under the
 * same lock. DmsFixture builds an install folder and points InstallPath at it. It registers
 * RecordingUI and publishes that port, and only then calls DmsStart, so the service finds both
 * settings when it starts. Dispose stops the service, unregisters both channels, restores the
 * saved settings and deletes the test root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Threading;
using AllShareDmsUtil.Configuration;
using AllShareDmsUtil.Manager;
using AllShareRemote;
using AllShareRemote.Message;
using AllShareRemote.Remote;
using Common.Util;
using Microsoft.Win32;

namespace AllShareDMS.Tests
{
    /// <summary>
    /// The receiving end the main window registers (AllShare.UIRemoteAgent): records what arrives.
    /// </summary>
    public class RecordingUI : AllShareUIRemoteObject
    {
        /// <summary>
        /// The list is shared by every test that uses the fixture and is never cleared, so callers
        /// search by prefix or compare counts taken before and after an action.
        /// </summary>
        public static readonly List<string> Received = new List<string>();

        static void Add(string what)
        {
            // PulseAll wakes every WaitFor waiter so each one searches the list again.
            lock (Received) { Received.Add(what); Monitor.PulseAll(Received); }
        }

        /// <summary>Waits until an entry starting with prefix arrives, and gives it (null on timeout).</summary>
        public static string WaitFor(string prefix)
        {
            DateTime deadline = DateTime.Now.AddSeconds(20);
            lock (Received)
            {
                while (true)
                {
                    // Find gives the earliest matching entry, so a repeated event still returns
                    // its first arrival.
                    string hit = Received.Find(r => r.StartsWith(prefix));
                    // The deadline is checked only after a search, so one last search always runs;
                    // a miss at that point returns null.
                    if (hit != null || DateTime.Now > deadline) return hit;
                    // Wait releases the lock until a pulse arrives or 200 ms pass, so the deadline
                    // is still checked when nothing arrives.
                    Monitor.Wait(Received, 200);
                }
            }
        }

        public static int Count(string prefix)
        {
            // Counts every matching entry recorded since the process started, not just those from
            // the current test.
            lock (Received) return Received.FindAll(r => r.StartsWith(prefix)).Count;
        }

        public override void OnScanStarted(string arg) { Add("ScanStarted:" + arg); }
        public override void OnScanCompleted(string arg) { Add("ScanCompleted:" + arg); }
        public override void OnScanCanceled(string arg) { Add("ScanCanceled:" + arg); }
        public override void OnScanProgressChanged() { Add("ScanProgress"); }
        /// <summary>
        /// The MAC comes first so a test can wait for one client by its MAC, IP and user agent in
        /// that order.
        /// </summary>
        public override void OnClientAccess(string ip, string userAgent, string mac) { Add("ClientAccess:" + mac + "," + ip + "," + userAgent); }
        public override void OnBackupStarted(AutoBackupStartedEvent e) { Add("BackupStarted:" + e.IP); }
        public override void OnBackupCompleted(AutoBackupCompletedEvent e) { Add("BackupCompleted:" + e.IP); }
        public override void OnBackupProgressChanged(AutoBackupHttpPostEvent e) { Add("BackupProgress:" + e.FilePath); }
        public override void OnBackupCreateObject(AutoBackupCreateObjectEvent e) { }
        public override void OnWakeUpStarted(WakeUpStartedEvent e) { }
        public override void OnDownloadCompleted(DownloadCompletedEvent e) { }
        public override void OnDownloadStarted(DownloadStartedEvent e) { }
        public override void OnHttpGetRequestReceived(HttpGetRequestReceivedEvent e) { }
        public override void OnHttpGetResponsed(HttpGetResponsedEvent e) { }
        public override void OnUpnpActionReceived(UpnpActionReceivedEvent e) { }
        public override void OnUpnpActionResponsed(UpnpActionResponsedEvent e) { }
        public override void OnSystemOffStarted(SystemOffStartedEvent e) { }
        public override void OnBackupCompletedByOtherApp(AutoBackupCompletedByOtherAppEvent e) { }
    }

    /// <summary>
    /// The service's start (DoStart: InstallPath from the registry, working folder, DmsStart) in this
    /// process, with a UI endpoint that publishes its port where the service
    /// reads it, and a client that reaches ServerRemoteObject over TCP as the main program does.
    /// </summary>
    public class DmsFixture : IDisposable
    {
        /// <summary>
        /// Static, so tests build media folders under the same root that Dispose removes. The Guid
        /// keeps concurrent runs apart.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "dms-test-" + Guid.NewGuid().ToString("N"));
        public static string Install { get { return Path.Combine(Root, "AllShareDMS"); } }
        public readonly AllShareDmsMessage Dms;
        readonly string oldDirectory = Directory.GetCurrentDirectory();
        readonly string oldUIPort = RegistryManager.UIRemoteAgentPortNumber;
        /// <summary>
        /// Saved before the fixture overwrites it, so Dispose can put it back; this is null when no
        /// value existed.
        /// </summary>
        readonly object oldInstallPath = Registry.GetValue(ConfigurationManager.DmsRoot, "InstallPath", null);

        public DmsFixture()
        {
            string bin = DmsClient.Bin;
            Directory.CreateDirectory(Install);
            // The service reads both data files from InstallPath, so they are copied there from
            // the build output.
            File.Copy(Path.Combine(bin, "ExtList.xml"), Path.Combine(Install, "ExtList.xml"));
            File.Copy(Path.Combine(bin, "AllShareDmsConfiguration.xml"), Path.Combine(Install, "AllShareDmsConfiguration.xml"));

            Registry.SetValue(ConfigurationManager.DmsRoot, "InstallPath", Install, RegistryValueKind.String);

            // Initialize returns the port it actually bound, starting from 41110; the remoting
            // test expects a busy port to move on to the next one.
            string uiPort = new AllShareRemoteServer().Initialize(typeof(RecordingUI), "UIRemoteAgent", "AllShare.UIRemoteAgent", "41110");
            RegistryManager.UIRemoteAgentPortNumber = uiPort;

            Directory.SetCurrentDirectory(Install);
            // Runs only after InstallPath, the UI port and the working folder are all in place.
            AllShareDmsManager.Instance.DmsStart();
            // The client uses the port the service published during DmsStart; 40010 is used only
            // when no value is present.
            Dms = DmsClient.Connect((string)Registry.GetValue(ConfigurationManager.DmsRoot, "DMSRemoteAgentPortNumber", "40010"));
        }

        public void Dispose()
        {
            AllShareDmsManager.Instance.DmsStop();
            // Both channels are unregistered by name so a later fixture in the same process can
            // register them again.
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
                if (channel.ChannelName == "UIRemoteAgent" || channel.ChannelName == "DMSRemoteAgent") ChannelServices.UnregisterChannel(channel);
            if (oldInstallPath != null) Registry.SetValue(ConfigurationManager.DmsRoot, "InstallPath", oldInstallPath);
            RegistryManager.UIRemoteAgentPortNumber = oldUIPort;
            Directory.SetCurrentDirectory(oldDirectory);
            // The folder is removed last, after the service has stopped.
            DmsClient.Remove(Root);
        }

        /// <summary>A folder under the test root holding the named empty files.</summary>
        public static string MediaFolder(string name, params string[] files)
        {
            string folder = Path.Combine(Root, name);
            Directory.CreateDirectory(folder);
            // The files are left empty, because the tests depend only on the names and extensions.
            foreach (string file in files) File.WriteAllText(Path.Combine(folder, file), "");
            return folder;
        }
    }
}
