/*
 * Defines a serializable record for a networked audio/video device and the abstract remote
 * interface a media server exposes to other processes. DeviceInformation holds a name, an IP
 * address, a hardware address, a user agent, a unique device name and an allow/deny flag.
 * AllShareDmsMessage derives from MarshalByRefObject, so once AllShareRemoteServer publishes an
 * implementation, clients call these methods through a proxy on the server's instance.
 * Serializable results such as DeviceInformation and AutobackupStateInfo travel to the caller by
 * value. The abstract members cover server identity and on/off state, per-device access control,
 * shared media folders with scanning, and backup and file lookups.
 */
using System;
using System.Collections;
using AllShareRemote.RemoteObjects;

namespace AllShareRemote
{
    /// <summary>
    /// Device Information for each Audio/Video Device thru Remote  
    /// </summary>
    [Serializable]
    public class DeviceInformation
    {
        public string Name { get; set; }
        public string IP { get; set; }
        public string MacAddr { get; set; }
        /// <summary>
        /// Only the six-argument constructor sets UserAgent; every other constructor leaves it
        /// null.
        /// </summary>
        public string UserAgent { get; set; }
        public string UDN { get; set; }
        public bool IsAllowed {get; set;}

        /// <summary>
        /// Default Constructor 
        /// </summary>
        public DeviceInformation()
        {
            // These placeholders mark a device that has not been identified, and such a device
            // starts out denied.
            Name = "Unknown";
            IP = "0.0.0.0";
            MacAddr = "0-0-0-0";
            UDN = "0";
            IsAllowed = false;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="name">Device Name</param>
        /// <param name="ip">Device IP</param>
        /// <param name="udn">UDN of Device</param>
        /// <param name="flag">Access Right,  true=Allow/false=Deny</param>
        public DeviceInformation(string name, string ip, string udn, bool flag)
        {
            Name = name;
            IP = ip;
            // This overload takes no MAC, so it keeps the same placeholder as the default
            // constructor.
            MacAddr = "0-0-0-0";
            UDN = udn;
            IsAllowed = flag;
        }

        public DeviceInformation(string name, string ip, string mac, string udn, bool flag)
        {
            Name = name;
            IP = ip;
            MacAddr = mac;
            UDN = udn;
            IsAllowed = flag;
        }

        public DeviceInformation(string name, string ip, string mac, string userAgent,  string udn, bool flag)
        {
            Name = name;
            IP = ip;
            MacAddr = mac;
            UserAgent = userAgent;
            UDN = udn;
            IsAllowed = flag;
        }
    }

    public abstract class AllShareDmsMessage : MarshalByRefObject
    {
        // Server
        public abstract string GetServerName();
        public abstract bool   SetServerName(string s);
        public abstract string GetUDN();
        public abstract int    GetState();  // Check if allshare is ON or OFF

        // Device , Access-Deny or Access-Allow
        public abstract string GetDeviceID();
        /// <summary>
        /// The list is a non-generic ArrayList, so this contract does not fix the element type and
        /// callers must cast each item.
        /// </summary>
        public abstract ArrayList GetDeviceList();
        /// <summary>
        /// AllowDevice, DenyDevice and RemoveDevice take object, so the implementation decides what
        /// it accepts as a device.
        /// </summary>
        public abstract bool AllowDevice(object device);
        public abstract bool AllowAllDevice();
        public abstract bool DenyDevice(object device);
        public abstract bool DenyAllDevice();
        public abstract bool ClearAccessList();
        public abstract void SetDefaultAccessRight(bool right);
        public abstract bool GetDefaultAccessRight();
        public abstract bool RemoveDeviceFromAccessList(ArrayList deviceMAC);
        public abstract bool RemoveDevice(object device);
        public abstract void SendAlive();
        public abstract void SendDeny(string macAddress);
        public abstract void SendByeBye();

        // Folder Sharing
        public abstract string GetAudioFolder();
        public abstract string GetVideoFolder();
        public abstract string GetImageFolder();
        public abstract void SetAudioFolder(string folder);
        public abstract void SetVideoFolder(string folder);
        public abstract void SetImageFolder(string folder);
        public abstract ArrayList GetSharingFolderList();
        public abstract bool AddSharingFolder(string path);
        public abstract bool RemoveSharingFolder(string path);
        public abstract bool StopScanning();
        public abstract bool IsOnScanning();
        public abstract bool ScanSharingFolder(string folder);
        public abstract bool ScanAllFolders();

        /// <summary>
        /// AutobackupStateInfo is Serializable and not MarshalByRefObject, so a remote caller gets
        /// a copy, and changing that copy does not change the server's state.
        /// </summary>
        public abstract AutobackupStateInfo GetAutobackupState();
        public abstract string GetLocalFilePath(int resourceID);
        public abstract string GetLocalFilePathByObjID(string objectID);
        public abstract int    GetSUID();
        public abstract void RemoveContentsByUpdateID(int updateID);

        public abstract void CancelSystemOff();
    }
}
