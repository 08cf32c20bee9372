/*
 * Checks that edits in the settings popup's General and Share tabs reach the registry once OK is
 * applied, and for sharing, that they also reach a running media server. The constructor records
 * every registry value the tests may touch. Dispose writes each one back or deletes it, and stops
 * the media server if a test started one. The helpers repeat the popup's own steps: OpenShareTab
 * copies and loads the live share settings, the tests edit that copy, and Ok assigns only changed
 * copies and then starts the scan. The share tests reach the server through a .NET Remoting TCP
 * proxy whose port is read from the registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using AllShareCore.Models.Setting;
using AllShareCore.Remote;
using AllShareCore.Util;
using AllShareRemote;
using AllShareSetting.SettingViewModels;
using Common.Util;
using Microsoft.Win32;
using Xunit;

namespace AllShareSetting.Tests
{
    /// <summary>
    /// The settings popup's tabs edit copies of the live settings through their view models; OK assigns
    /// a copy that changed to SettingInformation (SettingPopup.ui_buttonConfirm_Click) and starts the
    /// scan. The popup itself is WPF, so the tests take the same steps on its models and view models.
    /// </summary>
    public class SettingSaveTests : IDisposable
    {
        /// <summary>
        /// Full path including the hive name, as Registry.GetValue and Registry.SetValue expect.
        /// </summary>
        static readonly string SettingKey = RegistryManager.Root + RegistryManager.SettingKey;
        /// <summary>
        /// Names under SettingKey that the tests may change. Each is saved in the constructor and
        /// restored in Dispose.
        /// </summary>
        static readonly string[] SettingValues =
        {
            "PlayingTime", "IsPlayContinously", "UseScreenSavorOnPlaying", "IsAutoUpdateCheck", "IsPlayerScreenAnimationCheck",
            "IsShareMyContents", "IsSaveFolderShared", "VideoSaveFolder", "PhotoSaveFolder", "AudioSaveFolder", "IsFirstAllShareExecution"
        };

        /// <summary>
        /// A fresh directory for each test instance. It holds the server's files and the folders
        /// the share tests create, and Dispose deletes it.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "setting-test-" + Guid.NewGuid().ToString("N"));
        readonly Dictionary<string, object> saved = new Dictionary<string, object>();
        /// <summary>
        /// Language and the remote agent port live outside SettingKey, so they are saved
        /// separately. A null here means the value did not exist.
        /// </summary>
        readonly object savedLanguage = Registry.GetValue(RegistryManager.Root, "Language", null);
        readonly object savedPort = Registry.GetValue(RemoteClient.DmsRoot, "DMSRemoteAgentPortNumber", null);
        /// <summary>
        /// Set by StartDms, so that Dispose stops only a server this test started.
        /// </summary>
        bool dmsStarted;

        public SettingSaveTests()
        {
            // the user's own settings are put back afterwards
            foreach (string name in SettingValues) saved[name] = Registry.GetValue(SettingKey, name, null);
            Directory.CreateDirectory(root);
            // This value is written after the originals were read, so Dispose undoes it like the
            // rest.
            RegistryManager.IsFirstAllShareExecution = false;
        }

        public void Dispose()
        {
            // The server is stopped before the registry is restored, with a wait of up to 30000
            // ms.
            if (dmsStarted) MyDMSServiceHelper.Instance.StopService(30000);
            foreach (var value in saved) Restore(SettingKey, value.Key, value.Value);
            Restore(RegistryManager.Root, "Language", savedLanguage);
            Restore(RemoteClient.DmsRoot, "DMSRemoteAgentPortNumber", savedPort);
            // A failed delete is ignored, because the registry has already been restored by this
            // point.
            try { Directory.Delete(root, true); } catch (Exception) { }
        }

        /// <summary>
        /// Puts a saved value back. A null saved value means the value did not exist, so it is
        /// deleted instead of set.
        /// </summary>
        static void Restore(string key, string name, object value)
        {
            if (value != null)
            {
                Registry.SetValue(key, name, value);
                return;
            }
            // The key is split only at the first backslash: "HKEY_CURRENT_USER\Software\X" gives
            // the hive name and "Software\X". Any hive name other than HKEY_CURRENT_USER is
            // treated as HKEY_LOCAL_MACHINE.
            string[] parts = key.Split(new[] { '\\' }, 2);
            RegistryKey hive = parts[0] == "HKEY_CURRENT_USER" ? Registry.CurrentUser : Registry.LocalMachine;
            using (RegistryKey sub = hive.OpenSubKey(parts[1], true))
            {
                // A missing subkey is skipped, and DeleteValue with false does not throw when the
                // value is missing.
                if (sub != null) sub.DeleteValue(name, false);
            }
        }

        /// <summary>What OK does with each tab's copy.</summary>
        static void Ok(SettingInformation info, SettingGeneralModel general, SettingShareModel share)
        {
            // A copy replaces the live settings only if it changed. Its flag is then cleared, so a
            // second Ok does not assign it again.
            if (general != null && general.IsChanged) { info.General = general; general.IsChanged = false; }
            if (share != null && share.IsChanged) { info.Share = share; share.IsChanged = false; }
            // The scan starts after both assignments, whether or not anything changed.
            info.StartScan();
        }

        [Fact]
        public void GeneralTabEditsReachTheRegistryOnOk()
        {
            // Known values are written first, because SettingInformation picks them up when it is
            // constructed, as the ko-KR check below shows.
            RegistryManager.PlayingTime = 5;
            RegistryManager.IsPlayContinously = true;
            RegistryManager.UseScreenSavorOnPlaying = false;
            RegistryManager.IsAutoUpdateCheck = true;
            RegistryManager.IsPlayerScreenAnimationCheck = true;
            RegistryManager.LanguageCulture = "ko-KR";

            SettingInformation info = new SettingInformation();
            SettingGeneralModel temp = (SettingGeneralModel)info.General.Clone();
            // Cleared so that the copy starts out as unchanged.
            temp.IsChanged = false;
            SettingGeneralViewModel page = new SettingGeneralViewModel(temp);
            Assert.False(page.IsChanged);
            Assert.Equal("ko-KR", page.SelectedLanguage);
            // The view model offers 43 languages.
            Assert.Equal(43, page.LanguageList.Count);

            page.PlayingTime = 9;
            page.IsPlayContinously = false;
            page.UseScreenSavorOnPlaying = true;
            page.IsAutoUpdateCheck = false;
            page.IsPlayerScreenAnimationCheck = false;
            page.SelectedLanguage = "sr-Latn-RS";
            Assert.True(page.IsChanged);
            // Edits on the view model change only the copy; the registry still holds 5 until Ok.
            Assert.Equal(5, RegistryManager.PlayingTime);

            // Only the General copy is passed; null leaves the share settings alone.
            Ok(info, temp, null);
            Assert.Equal(9, RegistryManager.PlayingTime);
            Assert.False(RegistryManager.IsPlayContinously);
            Assert.True(RegistryManager.UseScreenSavorOnPlaying);
            Assert.False(RegistryManager.IsAutoUpdateCheck);
            Assert.False(RegistryManager.IsPlayerScreenAnimationCheck);
            Assert.Equal("sr-Latn-RS", RegistryManager.LanguageCulture);
            // The live settings now hold the very object the tab edited.
            Assert.Same(temp, info.General);
        }

        [Fact]
        public void GeneralTabShowsEnglishForAStoredLanguageItDoesNotOffer()
        {
            // Stored in lower case. The view model shows en-US instead and does not count that as
            // an edit.
            RegistryManager.LanguageCulture = "en-us";
            SettingGeneralModel temp = (SettingGeneralModel)new SettingInformation().General.Clone();
            SettingGeneralViewModel page = new SettingGeneralViewModel(temp);
            Assert.Equal("en-US", page.SelectedLanguage);
            Assert.False(page.IsChanged);
        }

        /// <summary>
        /// Starts the media server service as the main program does (MainJobs.Tests' TestDms) and connects to
        /// the remote object it published.
        /// </summary>
        AllShareDmsMessage StartDms()
        {
            // Set before the start, so Dispose stops the service even if Start throws.
            dmsStarted = true;
            MainJobs.Tests.TestDms.Start(root, null);
            // Registering a second TcpChannel in the same process throws, which happens when
            // several tests start the server. That exception is ignored.
            try { ChannelServices.RegisterChannel(new TcpChannel(), false); } catch (Exception) { }
            // The port is read from the registry after the start. If the value is missing, the
            // concatenation leaves the port empty.
            return (AllShareDmsMessage)Activator.GetObject(typeof(AllShareDmsMessage),
                "tcp://localhost:" + Registry.GetValue(RemoteClient.DmsRoot, "DMSRemoteAgentPortNumber", null) + "/AllShare.DMSRemoteAgent");
        }

        /// <summary>
        /// What the popup (SettingPopup.ui_tabControlSetting_SelectionChanged, which points the live settings
        /// at the tab's copy) and the share tab's view model (SettingMyPCShareViewModel.Initialize,
        /// SettingFolderViewModel) do when the tab opens. The view model itself also looks up this PC's address,
        /// and NetworkManager does that through ContentsMainModel and DMSElementModel, whose WPF fields
        /// Mono cannot load; so the test takes the same steps on the model.
        /// </summary>
        static SettingShareModel OpenShareTab(SettingInformation info)
        {
            // Works on a clone and makes it the live Share object, so reads during the visit see
            // the copy.
            SettingShareModel temp = (SettingShareModel)info.Share.Clone();
            temp.IsChanged = false;
            info.Share = temp;
            temp.FocusedFolderName = string.Empty;
            temp.MyDeviceName = temp.GetServerName();
            temp.RefreshSharedFolderList();
            // When a server is running, the save folders come from it rather than from what was
            // cloned.
            if (temp.IsServerRunning())
            {
                temp.AudioSaveFolder = MyDMSServiceHelper.Instance.GetAudioFolder();
                temp.PhotoSaveFolder = MyDMSServiceHelper.Instance.GetImageFolder();
                temp.VideoSaveFolder = MyDMSServiceHelper.Instance.GetVideoFolder();
            }
            // Cleared again so that the values loaded above do not count as edits.
            temp.IsChanged = false;
            return temp;
        }

        [Fact]
        public void ShareTabEditsReachTheRegistryAndTheRunningMediaServerOnOk()
        {
            AllShareDmsMessage dms = StartDms();
            string media = Directory.CreateDirectory(Path.Combine(root, "media")).FullName;
            string video = Directory.CreateDirectory(Path.Combine(root, "video")).FullName;
            SettingInformation info = new SettingInformation();

            SettingShareModel temp = OpenShareTab(info);
            // The copy shows the server's own name and video folder.
            Assert.Equal(dms.GetServerName(), temp.MyDeviceName);
            Assert.Equal(dms.GetVideoFolder(), temp.VideoSaveFolder);

            temp.MyDeviceName = "Living room";     // the server name box
            temp.AddSharedFolder(media);            // the folder control's add
            temp.VideoSaveFolder = video;           // the video save-folder button, which also shares it
            temp.AddSharedFolder(video);
            Ok(info, null, temp);

            // Both folders reach the server, in the order they were added.
            Assert.Equal(new object[] { media, video }, dms.GetSharingFolderList().ToArray());
            Assert.Equal(video, dms.GetVideoFolder());
            // The new video folder is also written to the registry.
            Assert.Equal(video, RegistryManager.VideoSaveFolder);
            Assert.Equal("Living room", dms.GetServerName());

            // the next time the popup opens, a folder is removed
            SettingShareModel temp2 = OpenShareTab(info);
            // The second visit starts from what the server now shares.
            Assert.Equal(new object[] { media, video }, temp2.ShareFolderList.ToArray());
            temp2.RemoveSharedFolder(media);
            Ok(info, null, temp2);
            // Removing one folder leaves only the other on the server.
            Assert.Equal(new object[] { video }, dms.GetSharingFolderList().ToArray());
        }

        [Fact]
        public void TwoFoldersAddedInOneVisitOfTheFolderTabAreBothSharedOnOk()
        {
            AllShareDmsMessage dms = StartDms();
            SettingInformation info = new SettingInformation();
            SettingShareModel temp = OpenShareTab(info);
            string first = Directory.CreateDirectory(Path.Combine(root, "first")).FullName;
            string second = Directory.CreateDirectory(Path.Combine(root, "second")).FullName;

            temp.UpdateReplacableFolder(first);     // the folder control's add (PageSettingFolder)
            temp.UpdateReplacableFolder(second);
            Ok(info, null, temp);
            // The second call adds to the first rather than replacing it, so both folders are
            // shared.
            Assert.Equal(new object[] { first, second }, dms.GetSharingFolderList().ToArray());
        }

        [Fact]
        public void OpeningTheShareTabWithoutAChangeLeavesTheServersSaveFolders()
        {
            AllShareDmsMessage dms = StartDms();
            string[] before = { dms.GetVideoFolder(), dms.GetImageFolder(), dms.GetAudioFolder() };
            // The registry's save folders now differ from the server's, so any push from merely
            // opening the tab would show up.
            RegistryManager.VideoSaveFolder = RegistryManager.PhotoSaveFolder = RegistryManager.AudioSaveFolder = root;
            SettingInformation info = new SettingInformation();

            OpenShareTab(info);
            // Opening the tab without Ok leaves all three of the server's folders as they were.
            Assert.Equal(before, new[] { dms.GetVideoFolder(), dms.GetImageFolder(), dms.GetAudioFolder() });
        }
    }
}
