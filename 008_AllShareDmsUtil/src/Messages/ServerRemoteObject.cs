/*
 * Exposes the DMS server's settings and operations to remote callers. RemoteServer registers this
 * type with AllShareRemoteServer, and each override forwards its call to the AllShareDmsManager
 * singleton, mostly to its ConfigManager; ScanSharingFolder goes to CDManager instead. No state is
 * kept here, and each call reads Instance afresh. Many overrides first test Instance for null and
 * then return a fixed fallback (null, false, String.Empty or -1) without forwarding. Others, such
 * as the access-list and Send methods, use Instance without that check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AllShareRemote.Util;
using AllShareDmsUtil.Manager;
using AllShareRemote;
using AllShareRemote.RemoteObjects;
using AllShareDmsUtil.Configuration;

namespace AllShareDmsUtil.Messages
{
    /// <summary>
    /// Overrides of AllShareDmsMessage; the signatures, including the loosely typed object and
    /// ArrayList parameters, come from that base class.
    /// </summary>
    public class ServerRemoteObject : AllShareDmsMessage
    {
        public override string GetServerName()
        {
            Logger.Instance.AddLogMessage("[RemoteObject]GetServerName");
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            return dmsManager.ConfigManager.GetServerName();
        }

        /// <summary>
        /// Returns true unconditionally after forwarding, so the result tells the caller nothing
        /// about whether the name was stored.
        /// </summary>
        public override bool SetServerName(String s)
        {
            Logger.Instance.AddLogMessage("[RemoteObject]SetServerName:" + s);
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            dmsManager.ConfigManager.SetServerName(s);
            return true;
        }

        public override string GetDeviceID()
        {
            Logger.Instance.AddLogMessage("[RemoteObject]GetDeviceID");
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            return dmsManager.ConfigManager.GetDeviceID();
        }

        public override AutobackupStateInfo GetAutobackupState()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            return dmsManager.GetAutobackupState();
        }

        /// <summary>
        /// Returns null rather than an empty list when the singleton is unavailable, so callers
        /// must test for null before reading Count.
        /// </summary>
        public override ArrayList GetDeviceList()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return null;

            return dmsManager.ConfigManager.GetAccessDeviceInfo();
        }

        /// <summary>
        /// The argument arrives as object and is cast with as; anything that is not a
        /// DeviceInformation, including null, skips the update, yet the method still returns true.
        /// </summary>
        public override bool AllowDevice(object device)
        {
            DeviceInformation deviceInfo = device as DeviceInformation;
            if (deviceInfo != null)
            {
                // IP, user agent and MAC address are passed in that order and must stay in step
                // with ConfigManager.AllowAccess.
                AllShareDmsManager.Instance.ConfigManager.AllowAccess(deviceInfo.IP, deviceInfo.UserAgent, deviceInfo.MacAddr);
                Logger.Instance.AddLogMessage("[RemoteObject] AllowDevice & SendAlive");
                // Only this allow path sends an alive notification right after the access change;
                // DenyDevice sends nothing.
                AllShareDmsManager.Instance.ConfigManager.SendAlive();
            }
            return true;
        }

        public override bool AllowAllDevice()
        {
            return AllShareDmsManager.Instance.ConfigManager.AllowAccessAll();
        }

        public override bool DenyDevice(object device)
        {
            // As in AllowDevice, a non-DeviceInformation argument is ignored, and true is still
            // returned.
            DeviceInformation deviceInfo = device as DeviceInformation;
            if (deviceInfo != null)
            {
                AllShareDmsManager.Instance.ConfigManager.DenyAccess(deviceInfo.IP, deviceInfo.UserAgent, deviceInfo.MacAddr);
            }
            return true;
        }

        public override bool DenyAllDevice()
        {
            return AllShareDmsManager.Instance.ConfigManager.DenyAccessAll();
        }

        public override bool ClearAccessList()
        {
            return AllShareDmsManager.Instance.ConfigManager.ClearAccessList();
        }

        public override void SendAlive()
        {
            AllShareDmsManager.Instance.ConfigManager.SendAlive();
        }

        /// <summary>
        /// The MAC address is forwarded unchanged, with no null or format check here.
        /// </summary>
        public override void SendDeny(string macAddress)
        {
            AllShareDmsManager.Instance.ConfigManager.SendDeny(macAddress);
        }

        public override void SendByeBye()
        {
            AllShareDmsManager.Instance.ConfigManager.SendByeBye();
        }

        /// <summary>
        /// Copies the untyped ArrayList into the List&lt;string&gt; that ConfigManager takes. Each
        /// element is cast with (string), so a non-string element throws InvalidCastException
        /// before anything is removed, while null elements pass through as null entries. The
        /// boolean result comes straight from ConfigManager.
        /// </summary>
        public override bool RemoveDeviceFromAccessList(ArrayList deviceMAC)
        {
            List<string> removeList = new List<string>();
            for (int i = 0; i < deviceMAC.Count; i++)
            {
                removeList.Add((string)deviceMAC[i]);
            }

            return AllShareDmsManager.Instance.ConfigManager.RemoveDeviceFromAccessList(removeList);
        }

        public override ArrayList GetSharingFolderList()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return null;

            return dmsManager.ConfigManager.GetSharingFolderList();
        }

        /// <summary>
        /// Logs the path, then forwards it without checks and returns true; only a missing manager
        /// gives false.
        /// </summary>
        public override bool AddSharingFolder(String path)
        {
            Logger.Instance.AddLogMessage("[RemoteObject]AddSharingFolder:" + path);
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return false;
            dmsManager.ConfigManager.AddFolder(path);
            return true;
        }


        public override bool RemoveSharingFolder(String path)
        {
            Logger.Instance.AddLogMessage("[RemoteObject]RemoveSharingFolder");
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return false;
            dmsManager.ConfigManager.RemoveFolder(path);
            return true;
        }

        public override bool IsOnScanning()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return false;

            return dmsManager.ConfigManager.IsOnScanning();
        }

        public override bool StopScanning()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return false;

            return dmsManager.ConfigManager.StopScan();
        }

        /// <summary>
        /// Returns true after calling StartScan without looking at any result from it, so whether a
        /// scan is running has to be read through IsOnScanning.
        /// </summary>
        public override bool ScanAllFolders()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return false;
            dmsManager.ConfigManager.StartScan();
            return true;
        }

        /// <summary>
        /// Scans a single folder through CDManager rather than ConfigManager, passing the path as
        /// given.
        /// </summary>
        public override bool ScanSharingFolder(String sharingFolder)
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return false;
            dmsManager.CDManager.ScanSharingFolder(sharingFolder);
            return true;
        }

        /// <summary>
        /// A missing manager yields String.Empty rather than null, the same fallback that
        /// GetLocalFilePathByObjID and the folder getters use.
        /// </summary>
        public override string GetLocalFilePath(int resourceID)
        {
            Logger.Instance.AddLogMessage("[RemoteObject]GetLocalFilePath");

            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return String.Empty;
            return dmsManager.GetLocalFilePath(resourceID);
        }

        public override string GetLocalFilePathByObjID(string objectID)
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return String.Empty;
            return dmsManager.GetLocalFilePathByObjID(objectID);
        }

        public override bool RemoveDevice(object device)
        {
            return true;
        }

        /// <summary>
        /// Does nothing when the manager is missing, so the setting is dropped without any error
        /// reaching the caller.
        /// </summary>
        public override void SetDefaultAccessRight(bool right)
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return;
            dmsManager.ConfigManager.SetDefaultAccessRight(right);
        }

        /// <summary>
        /// false is both the fallback for a missing manager and a real setting value, so callers
        /// cannot tell the two apart.
        /// </summary>
        public override bool GetDefaultAccessRight()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return false;

            return dmsManager.ConfigManager.GetDefaultAccessRight();
        }

        public override string GetUDN()
        {
            return String.Empty;
        }

        public override int GetState()
        {
            return 0;
        }

        /// <summary>
        /// The three folder getters and three setters share one pattern: check the manager, then
        /// forward to the matching ConfigManager method.
        /// </summary>
        public override string GetAudioFolder()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return String.Empty;

            return dmsManager.ConfigManager.GetAudioFolder();
        }

        public override string GetVideoFolder()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return String.Empty;

            return dmsManager.ConfigManager.GetVideoFolder();
        }

        public override string GetImageFolder()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return String.Empty;

            return dmsManager.ConfigManager.GetImageFolder();
        }

        public override void SetAudioFolder(String folder)
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return;
            dmsManager.ConfigManager.SetAudioFolder(folder);
            return;
        }

        public override void SetVideoFolder(String folder)
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return;
            dmsManager.ConfigManager.SetVideoFolder(folder);
            return;
        }

        public override void SetImageFolder(String folder)
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return;
            dmsManager.ConfigManager.SetImageFolder(folder);
            return;
        }

        /// <summary>
        /// -1 marks a missing manager; any other value comes from AllShareDmsManager.GetSUID.
        /// </summary>
        public override int GetSUID()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return -1;
            return dmsManager.GetSUID();
        }

        /// <summary>
        /// The update ID is forwarded to the manager, which selects the contents to remove; nothing
        /// happens here when the manager is missing.
        /// </summary>
        public override void RemoveContentsByUpdateID(int updateID)
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return;
            dmsManager.RemoveContentsByUpdateID(updateID);
        }

        /// <summary>
        /// Like the other void methods, returns without notice when the manager is missing.
        /// </summary>
        public override void CancelSystemOff()
        {
            AllShareDmsManager dmsManager = AllShareDmsManager.Instance;
            if (dmsManager == null)
                return;
            dmsManager.CancelSystemOff();
        }
    }
}
