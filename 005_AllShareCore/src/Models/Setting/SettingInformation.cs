/*
 * Holds the three settings sections and keeps the index of the shared folders in step with the
 * disk. Assigning General, Share or Remote replaces that section, saves it if its IsChanged flag
 * is set and raises SettingPropertyChanged. StartFolderMonitoringThread puts a FileSystemWatcher
 * on each existing shared folder, and its events queue that root folder in changedFolders. A
 * single background thread drains the queue, asking MyDMSServiceHelper to rescan one folder at a
 * time while no other scan runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Common.Util;
using AllShareCore.Util;
using AllShareCore.Models.Event;

namespace AllShareCore.Models.Setting
{
    /// <summary>
    /// All settings of the main program (PlayerMainModel.SettingInfo). An edited copy of a section
    /// is accepted by assigning it here, which saves it when it changed; StartScan then rescans
    /// the shared folders when they changed.
    /// </summary>
    public class SettingInformation
    {
        /// <summary>
        /// Every general property name is raised after General is assigned, because the whole
        /// object is replaced and any of them may differ.
        /// </summary>
        private static readonly string[] generalProperties =
        {
            "PlayingTime", "IsPlayContinously", "UseScreenSavorOnPlaying", "IsAutoUpdateCheck",
            "IsPlayerScreenAnimationCheck", "SelectedLanguage"
        };

        private SettingGeneralModel general = new SettingGeneralModel();
        private SettingShareModel share = new SettingShareModel();
        private SettingPermissionModel remote = new SettingPermissionModel();

        /// <summary>Shared folders changed on disk since the last look; the updating thread rescans them.</summary>
        private readonly List<string> changedFolders = new List<string>();
        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
        private Thread folderUpdatingThread;

        public event OnPropertyChanged SettingPropertyChanged;

        public bool RefreshNeeded { get; set; }
        public bool MyDMSisReady { get; set; }

        public SettingGeneralModel General
        {
            get { return general; }
            set
            {
                general = value;
                // Saved only when the copy was edited; the notifications below go out either way.
                if (general.IsChanged) general.Save();
                foreach (string name in generalProperties)
                {
                    NotifySettingPropertyChanged(name);
                }
            }
        }

        public SettingShareModel Share
        {
            get { return share; }
            set
            {
                share = value;
                if (share.IsChanged) share.Save();
                NotifySettingPropertyChanged("Share");
            }
        }

        public SettingPermissionModel Remote
        {
            get { return remote; }
            set
            {
                remote = value;
                // The registry values and the device list are written only for an edited copy;
                // listeners are told in both cases.
                if (remote.IsChanged)
                {
                    RegistryManager.IsAllowRemotePlay = remote.IsAllowRemotePlay;
                    RegistryManager.IsAskPopupChecked = remote.IsAskSlidePopupChecked;
                    RegistryManager.IsDefalutAccessAllow = remote.IsDefalutAccessAllow;
                    remote.UpdateRemoteDevice();
                }
                NotifySettingPropertyChanged("Remote");
            }
        }

        /// <summary>
        /// After a change of the shared folders, rescans them all: the scan type says whether
        /// folders were added, removed or both.
        /// </summary>
        public void StartScan()
        {
            if (!share.IsShareFolderChanged) return;

            EScanEventType scanType = EScanEventType.RefreshAll_ByFolderUpdate;
            // If nothing was deleted the type is ByFolderAdd, also when both lists are empty.
            // Otherwise, if nothing was added it is ByFolderRemove. When both lists have entries
            // it stays ByFolderUpdate, so one added and two deleted folders give ByFolderUpdate.
            if (share.NewlyDeletedFolderList.Count == 0)
            {
                scanType = EScanEventType.RefreshAll_ByFolderAdd;
            }
            else if (share.NewlyAddedFolderList.Count == 0)
            {
                scanType = EScanEventType.RefreshAll_ByFolderRemove;
            }
            MyDMSServiceHelper.Instance.ScanAllFolders(scanType);
        }

        /// <summary>Devices denied access are taken off the server's access list.</summary>
        public void RemoveDeniedDeviceFromAccessList()
        {
            // Denied devices are gathered first and removed after the loop, because removing from
            // RemoteDeviceList while enumerating it would throw.
            ArrayList denied = new ArrayList();
            lock (remote.RemoteDeviceList)
            {
                foreach (RemoteDeviceModel device in remote.RemoteDeviceList)
                {
                    if (!device.IsAllow)
                    {
                        denied.Add(device);
                    }
                }
            }
            foreach (RemoteDeviceModel device in denied)
            {
                remote.RemoveRemoteDevice(device);
            }
            remote.UpdateRemoteDevice();
        }

        /// <summary>Watches the shared folders; a change there queues the folder for a rescan.</summary>
        public void StartFolderMonitoringThread()
        {
            lock (watchers)
            {
                // Old watchers are disposed first, so a call after the shared folders change
                // leaves no watchers on removed folders and no duplicate events.
                foreach (FileSystemWatcher watcher in watchers)
                {
                    watcher.Dispose();
                }
                watchers.Clear();

                foreach (string folder in share.ShareFolderList)
                {
                    if (!Directory.Exists(folder)) continue;

                    string sharedFolder = folder;
                    FileSystemWatcher watcher = new FileSystemWatcher(folder);
                    watcher.IncludeSubdirectories = true;
                    // Every event queues the shared root, not the changed path, so the whole root
                    // is rescanned. Renamed needs its own handler because it uses a different
                    // delegate type.
                    FileSystemEventHandler onChange = (s, e) => QueueChangedFolder(sharedFolder);
                    watcher.Created += onChange;
                    watcher.Deleted += onChange;
                    watcher.Changed += onChange;
                    watcher.Renamed += (s, e) => QueueChangedFolder(sharedFolder);
                    watcher.EnableRaisingEvents = true;
                    watchers.Add(watcher);
                }
            }
            StartFolderUpdatingThread();
        }

        /// <summary>Rescans the queued folders, one at a time, whenever no scan is running.</summary>
        public void StartFolderUpdatingThread()
        {
            lock (changedFolders)
            {
                // This check and the start happen under the same lock that the thread holds when
                // it clears its reference before exiting. So a folder queued at any time is either
                // seen by the running thread or starts a new one.
                if (folderUpdatingThread != null && folderUpdatingThread.IsAlive) return;

                folderUpdatingThread = new Thread(FolderUpdatingThreadProc);
                folderUpdatingThread.IsBackground = true;
                folderUpdatingThread.Start();
            }
        }

        private void QueueChangedFolder(string folder)
        {
            lock (changedFolders)
            {
                // Duplicates are collapsed: a burst of events under one root yields one queued
                // entry until the thread takes that entry.
                if (!changedFolders.Contains(folder))
                {
                    changedFolders.Add(folder);
                }
            }
            StartFolderUpdatingThread();
        }

        private void FolderUpdatingThreadProc()
        {
            while (true)
            {
                // Polls once a second and waits while a scan is reported running, so a queued
                // folder does not start a scan on top of it.
                Thread.Sleep(1000);
                if (MyDMSServiceHelper.Instance.IsOnScanning()) continue;

                string folder;
                lock (changedFolders)
                {
                    if (changedFolders.Count == 0)
                    {
                        folderUpdatingThread = null;
                        return;
                    }
                    // Folders are taken first in, first out. The scan runs outside the lock, so
                    // watcher events can keep queueing during it.
                    folder = changedFolders[0];
                    changedFolders.RemoveAt(0);
                }
                MyDMSServiceHelper.Instance.ScanSharingFolder(folder, EScanEventType.RefreshSelectedFolder);
            }
        }

        private void NotifySettingPropertyChanged(string propertyName)
        {
            if (SettingPropertyChanged != null)
            {
                SettingPropertyChanged(this, propertyName);
            }
        }
    }
}
