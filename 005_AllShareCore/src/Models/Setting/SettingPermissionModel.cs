/*
 * Holds the sharing-permission settings and the list of remote devices known to the local DLNA
 * media server, and keeps them in step with the server through MyDMSServiceHelper.
 * RefreshRemoteDeviceList pulls the device list from the server, rebuilds RemoteDeviceList and
 * marks new or renamed devices, then snapshots the result into PreviousRemoteDeviceList. UI edits
 * change the list and the flags, and UpdateRemoteDevice later pushes allow, deny and removal
 * decisions back to the server, comparing against that snapshot. Listeners hear about changes
 * through the delegate fields, which are left out of serialization, so Clone reattaches two of
 * them by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;

using AllShare;
using Common.Util;
using Common.Resources;
using AllShareCore.Util;
using AllShareCore;
using AllShareCore.Models.Event;
using AllShareRemote;

namespace AllShareCore.Models.Setting
{
    [Serializable]
    public class SettingPermissionModel : ICloneable
    {
        #region private field
        /// <summary>
        /// Static, so it is shared by every instance and clone and is not carried through
        /// serialization. It stays true until the first refresh that finds the server running.
        /// </summary>
        private static bool isFirstRefresh = true;
        /// <summary>
        /// Static counter used to number devices that have no usable name. UpdateRemoteDevice
        /// resets it to 1 when the list is empty.
        /// </summary>
        private static int deviceIdx = 1;

        private bool isChanged;
        private bool refreshNeeded;
        private bool isServerOn;
        private bool isAllowRemotePlay = true;
        private bool isAskSlidePopupChecked = true;
        private bool isDefalutAccessAllow;
        /// <summary>
        /// MAC strings of devices removed since the last UpdateRemoteDevice. That method sends them
        /// to the server and then clears the list.
        /// </summary>
        private ArrayList removedDeviceList = new ArrayList();
        private ArrayList remoteDeviceList = new ArrayList();
        /// <summary>
        /// Snapshot of RemoteDeviceList taken after each refresh. It decides which devices count as
        /// new and which ones UpdateRemoteDevice must resend. The list itself is used as the lock
        /// for its own access.
        /// </summary>
        private ArrayList PreviousRemoteDeviceList = new ArrayList();
        /// <summary>
        /// One-shot requests for UpdateRemoteDevice to allow or deny every device. They are reset
        /// to false after each update while the server is running.
        /// </summary>
        public bool AllowAll;
        public bool DenyAll;
        
        [NonSerialized]
        public RemoteDeviceAdded RemoteDeviceAdded;
        [NonSerialized]
        public RemoteDeviceRemoved RemoteDeviceRemoved; 
        [NonSerialized]
        public AllRemoteDevicesRemoved AllRemoteDevicesRemoved;
        [NonSerialized]
        public OnPropertyChanged PropertyChanged;
        #endregion

        #region property
        public bool IsChanged
        {
            get { return isChanged; }
            set
            {
                isChanged = value;
                OnPropertyChanged("IsChanged");
            }
        }

        public bool RefreshNeeded
        {
            get { return refreshNeeded; }
            set { refreshNeeded = value; }
        }

        public bool IsServerOn
        {
            get { return isServerOn; }
            set
            {
                isServerOn = value;
                OnPropertyChanged("IsServerOn");
            }
        }

        public bool IsAllowRemotePlay
        {
            get { return isAllowRemotePlay; }
            set
            {
                isAllowRemotePlay = value;
                // Going through the IsChanged property also raises PropertyChanged for
                // "IsChanged".
                this.IsChanged = true;
            }
        }

        public bool IsAskSlidePopupChecked
        {
            get { return isAskSlidePopupChecked; }
            set
            {
                isAskSlidePopupChecked = value;
                this.IsChanged = true;
            }
        }

        public bool IsDefalutAccessAllow
        {
            get
            {
                // Reads the live value from the server service every time, so the backing field
                // written by the setter is never returned here.
                return MyDMSServiceHelper.Instance.GetDefaultAccessRight();
            }
            set
            {
                isDefalutAccessAllow = value;
                this.IsChanged = true;
                MyDMSServiceHelper.Instance.SetDefaultAccessRight(value);

                OnPropertyChanged("IsDefalutAccessAllow");
            }
        }

        /// <summary>The two flags above as one choice: play always, ask first, or never play.</summary>
        public WhenPlayRequestedToAllShare AllowPlay
        {
            get
            {
                if (!isAllowRemotePlay) return WhenPlayRequestedToAllShare.NeverPlay;
                return isAskSlidePopupChecked ? WhenPlayRequestedToAllShare.AskMe : WhenPlayRequestedToAllShare.PlayAlways;
            }
            set
            {
                // The field is set directly, so only the IsAllowRemotePlay assignment below marks
                // the model changed. Setting NeverPlay clears both flags, so the getter returns
                // NeverPlay. Setting AskMe sets both, so it returns AskMe.
                isAskSlidePopupChecked = value == WhenPlayRequestedToAllShare.AskMe;
                IsAllowRemotePlay = value != WhenPlayRequestedToAllShare.NeverPlay;
            }
        }

        public ArrayList RemoteDeviceList
        {
            get { return remoteDeviceList; }
            set { remoteDeviceList = value; }
        }
        #endregion


        public SettingPermissionModel()
        {
            // Starts from the values stored by RegistryManager, and isChanged starts false so
            // loading does not look like an edit.
            isAllowRemotePlay = RegistryManager.IsAllowRemotePlay;
            isAskSlidePopupChecked = RegistryManager.IsAskPopupChecked;
            isDefalutAccessAllow = RegistryManager.IsDefalutAccessAllow;
            isChanged = false;

            AllowAll = false;
            DenyAll = false;
        }

        public Object Clone()
        {
            try
            {
                Object copy;
                using (MemoryStream ms = new MemoryStream())
                {
                    // A deep copy through binary serialization. Device lists are copied as new
                    // objects, static fields are not part of the stream, and every NonSerialized
                    // delegate comes back null on the copy.
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bf.Serialize(ms, this);
                    ms.Position = 0;
                    copy = bf.Deserialize(ms);
                }

                ((SettingPermissionModel)copy).RemoteDeviceAdded = this.RemoteDeviceAdded;
                ((SettingPermissionModel)copy).RemoteDeviceRemoved = this.RemoteDeviceRemoved;
                return copy;
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
                // Callers get null instead of an exception when the copy fails, for example when
                // something in the device lists cannot be serialized.
                return null;
            }
        }

        public void RemoveFromPrevRemoteDeviceList(string macAddr)
        {
            lock (PreviousRemoteDeviceList)
            {
                foreach (RemoteDeviceModel device in PreviousRemoteDeviceList)
                {
                    if (device.MACAddr.Equals(macAddr))
                    {
                        PreviousRemoteDeviceList.Remove(device);
                        // Returning right after Remove ends the foreach before the enumerator
                        // would see the changed collection. Only the first match is removed.
                        return;
                    }
                }
            }
        }

        internal void RefreshPreviousRemoteDeviceList()
        {
            lock (PreviousRemoteDeviceList)
            {
                PreviousRemoteDeviceList.Clear();

                // Copies references, not devices, so later edits to a device's fields also show in
                // the snapshot. Code that reads PrevIsAllow has to rely on that field, not on the
                // snapshot.
                foreach (RemoteDeviceModel device in RemoteDeviceList)
                {
                    PreviousRemoteDeviceList.Add(device);
                }
            }
        }

        internal int ExistsAtPrevRemoteDeviceList(string mac) 
        {
            lock (PreviousRemoteDeviceList)
            {
                for (int i = 0; i < PreviousRemoteDeviceList.Count; i++)
                {
                    RemoteDeviceModel remoteDevice = PreviousRemoteDeviceList[i] as RemoteDeviceModel;
                    // Uses the first match and returns its position, or -1 below when the MAC is
                    // absent.
                    if (remoteDevice.MACAddr.Equals(mac))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public bool IsServerRunning()
        {
            // The server counts as on only when the service runs and is not scanning. Each call
            // sets IsServerOn, which raises PropertyChanged even when the value has not changed.
            if (MyDMSServiceHelper.Instance.IsDMSServiceRunning()
                && !MyDMSServiceHelper.Instance.IsOnScanning())
            {                
                IsServerOn = true;
            }
            else
            {
                IsServerOn = false;
            }

            return IsServerOn;
        }

        public void ResetRemoteDeviceList()
        {
            lock (RemoteDeviceList)
            {
                RemoteDeviceList.Clear();
                PreviousRemoteDeviceList.Clear();
            }
        }

        /// <summary>
        /// Catches and logs any exception, so callers get no failure signal beyond the log.
        /// </summary>
        public void RefreshRemoteDeviceList()
        {
            try
            {
                if (IsServerRunning())
                {
                    ArrayList deviceLog = new ArrayList();

                    lock (RemoteDeviceList)
                    {
                        ArrayList deviceList = MyDMSServiceHelper.Instance.GetDeviceList();
                        foreach (DeviceInformation device in deviceList)
                        {
                            RemoteDeviceModel remoteDevice = null;
                            // A device already in the list keeps its object, so settings and names
                            // stay as they are. Only unknown devices are built here from the
                            // service data and given a fallback name.
                            int index = this.ExistsAtRemoteDeviceList(device.MacAddr);
                            if (index >= 0)
                            {
                                remoteDevice = RemoteDeviceList[index] as RemoteDeviceModel;
                            }
                            else
                            {
                                remoteDevice = new RemoteDeviceModel();

                                remoteDevice.IPAddr = device.IP;
                                remoteDevice.FriendlyName = device.Name;
                                remoteDevice.MACAddr = device.MacAddr;
                                remoteDevice.UserAgent = device.UserAgent;

                                CheckFriendlyName(remoteDevice);
                            }
                            remoteDevice.IsNew = false;
                            remoteDevice.IsAllow = device.IsAllowed;
                            remoteDevice.DeviceUDN = device.UDN;

                            int idx = ExistsAtPrevRemoteDeviceList(device.MacAddr);

                            // IsNew examples: on the very first refresh with an empty snapshot,
                            // nothing is new. On a later refresh with an empty snapshot, every
                            // device is new. When the snapshot has entries, a MAC missing from it
                            // is new. A device present in both lists is new only if its name
                            // differs from the snapshot's.
                            if (!isFirstRefresh && PreviousRemoteDeviceList.Count == 0)
                            {
                                remoteDevice.IsNew = true;
                            }
                            else if (PreviousRemoteDeviceList.Count > 0 && idx < 0 )
                            {
                                remoteDevice.IsNew = true;
                            }
                            else if(index >= 0 && idx >= 0) 
                            {
                                String prevName = (PreviousRemoteDeviceList[idx] as RemoteDeviceModel).FriendlyName;
                                if (!remoteDevice.FriendlyName.Equals(prevName))
                                {
                                    remoteDevice.IsNew = true;
                                }
                            }

                            deviceLog.Add(remoteDevice);
                        }

                        // The list is rebuilt in the server's order, so RemoteDeviceAdded fires
                        // for every device on every refresh. Devices the server no longer reports
                        // drop out without RemoteDeviceRemoved firing.
                        RemoteDeviceList.Clear();
                        foreach (RemoteDeviceModel remoteDevice in deviceLog)
                        {
                            AddRemoteDevice(remoteDevice);
                        }
                        deviceLog.Clear();
                    }

                    isFirstRefresh = false;
                    // Taken after the lock on RemoteDeviceList is released, so the next refresh
                    // compares against the list just built.
                    RefreshPreviousRemoteDeviceList();
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
            
        }

        public int ExistsAtRemoteDeviceList(string mac)
        {
            lock (RemoteDeviceList)
            {
                for (int i = 0; i < RemoteDeviceList.Count; i++)
                {
                    RemoteDeviceModel remoteDevice = RemoteDeviceList[i] as RemoteDeviceModel;
                    // A non-RemoteDeviceModel entry ends the search with -1, even if a match lies
                    // after it.
                    if (remoteDevice == null)
                    {
                        return -1;
                    }

                    if (remoteDevice.MACAddr.Equals(mac))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public RemoteDeviceModel GetRemoteDevice(int index)
        {
            lock (RemoteDeviceList)
            {
                // An index at or beyond Count gives null instead of an exception.
                if (index < RemoteDeviceList.Count)
                {
                    RemoteDeviceModel remoteDevice = RemoteDeviceList[index] as RemoteDeviceModel;
                    return remoteDevice;
                }
            }
            return null;
        }

        // protect friendlyname NULL to view
        public void CheckFriendlyName(RemoteDeviceModel remoteDevice)
        {
            // The check ignores case, so "Unknown" also triggers it. With deviceIdx at 3, the
            // device gets the resource text followed by "3", and the next unnamed device gets "4".
            if (String.IsNullOrEmpty(remoteDevice.FriendlyName) || remoteDevice.FriendlyName.ToLower().Contains("unknown"))
            {
                remoteDevice.FriendlyName = Res.ASH_Common_Device + deviceIdx.ToString();
                deviceIdx++;
            }
        }

        public void AddRemoteDevice(RemoteDeviceModel remoteDevice)
        {
            lock (RemoteDeviceList)
            {
                RemoteDeviceList.Add(remoteDevice);
                // The handler runs while the list lock is held.
                if (RemoteDeviceAdded != null)
                    RemoteDeviceAdded(this, remoteDevice);
            }
        }

        public void RemoveRemoteDevice(RemoteDeviceModel remoteDevice)
        {
            lock (RemoteDeviceList)
            {
                RemoteDeviceList.Remove(remoteDevice);
                // Recording the MAC lets the next UpdateRemoteDevice take the device off the
                // server's access list.
                removedDeviceList.Add(remoteDevice.MACAddr);
                if (RemoteDeviceRemoved != null)
                    RemoteDeviceRemoved(this, remoteDevice);

                this.IsChanged = true;
            }
        }

        public void UpdateRemoteDevice()
        {
            if (IsServerRunning())
            {
                lock (RemoteDeviceList)
                {
                    // An empty list clears the whole server access list and restarts fallback
                    // numbering at 1.
                    if (RemoteDeviceList.Count == 0)
                    {
                        MyDMSServiceHelper.Instance.ClearAccessList();
                        deviceIdx = 1;
                    }                    
                    else
                    {
                        MyDMSServiceHelper.Instance.RemoveDeviceFromAccessList(removedDeviceList);

                        #region Allow/Deny:All
                        // Both flags start true, and any allowed device clears isDenyAll while any
                        // denied device clears isAllowAll. Example: with AllowAll set and three
                        // devices all allowed, AllowAllDevice is sent. If one of them is denied,
                        // the code falls through to the per-device branch.
                        bool isAllowAll = true, isDenyAll = true;
                        if (AllowAll || DenyAll)
                        {
                            foreach (RemoteDeviceModel device in RemoteDeviceList)
                            {
                                if (device.IsAllow)
                                {
                                    isDenyAll = false;
                                }
                                else
                                {
                                    isAllowAll = false;
                                }
                            }
                        }

                        if (AllowAll && isAllowAll != false)
                        {
                            MyDMSServiceHelper.Instance.AllowAllDevice();
                        }
                        else if (DenyAll && isDenyAll != false)
                        {
                            MyDMSServiceHelper.Instance.DenyAllDevice();

                            foreach (RemoteDeviceModel device in RemoteDeviceList)
                            {
                                if (IsChanged)
                                    MyDMSServiceHelper.Instance.SendDeny(device.MACAddr);
                            }
                        }
                        #endregion
                        else
                        {
                            foreach (RemoteDeviceModel device in RemoteDeviceList)
                            {
                                // Only devices missing from the snapshot, or whose PrevIsAllow
                                // differs from IsAllow, are sent again, so unchanged devices cause
                                // no server calls.
                                if ((ExistsAtPrevRemoteDeviceList(device.MACAddr) == -1) ||
                                    (device.PrevIsAllow != device.IsAllow))
                                {
                                    DeviceInformation deviceInfo = new DeviceInformation(
                                        device.FriendlyName, device.IPAddr,
                                        device.MACAddr, device.UserAgent, "UDN", device.IsAllow);
                                    if (device.IsAllow)
                                    {
                                        MyDMSServiceHelper.Instance.AllowDevice(deviceInfo);
                                    }
                                    else
                                    {
                                        MyDMSServiceHelper.Instance.DenyDevice(deviceInfo);

                                        if (IsChanged)
                                            MyDMSServiceHelper.Instance.SendDeny(deviceInfo.MacAddr);
                                    }
                                }
                            }
                        }
                    }

                    // The all-requests are consumed here whether or not they were applied, so a
                    // later update will not repeat them.
                    AllowAll = false;
                    DenyAll = false;
                    if (PlayerMainModel.Instance.SettingInfo.Share != null)
                    {
                        // IsChanged is read here but not reset, so it stays true until something
                        // else clears it.
                        if (IsChanged)
                            MyDMSServiceHelper.Instance.SendAlive();
                    }                    
                }
            }
            // Cleared even when the server is not running, so removals made while it was off are
            // not sent later.
            removedDeviceList.Clear();
        }

        public void RemoveAllRemoteDevice()
        {
            lock (RemoteDeviceList)
            {
                foreach (RemoteDeviceModel device in RemoteDeviceList)
                {
                    removedDeviceList.Add(device.MACAddr);
                }

                // Clears the list without firing RemoteDeviceRemoved for each device. Listeners
                // get the single AllRemoteDevicesRemoved notice instead.
                RemoteDeviceList.RemoveRange(0, RemoteDeviceList.Count);

                if (AllRemoteDevicesRemoved != null)
                    AllRemoteDevicesRemoved(this);

                IsChanged = true;
            }
        }

        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, propertyName);
        }
    }
}
