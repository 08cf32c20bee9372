using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Common.Util;
using AllShareCore.Util;
using AllShareCore.Models.Event;

namespace AllShareCore.Models.Setting
{
    /// <summary>
    /// The share settings of this PC's media server: the shared folders, the server name, the save
    /// folders. Pages edit a copy (Clone); SettingInformation.Share applies an accepted copy to the
    /// registry and, through MyDMSServiceHelper, to the media server.
    /// </summary>
    [Serializable]
    public class SettingShareModel : ICloneable
    {
        private bool isChanged;
        private bool isServerOn;
        private bool onMyDMSStateChanging;
        /// <summary>
        /// Empty until it is set. While it is empty, Save leaves the server name as it is.
        /// </summary>
        private string myDeviceName = string.Empty;
        private string ipAddress = string.Empty;
        /// <summary>
        /// Read from the registry when the model is constructed. Clone does not run these
        /// initializers.
        /// </summary>
        private bool isShareMyContents = RegistryManager.IsShareMyContents;
        private bool isFirstAllShareExecution = RegistryManager.IsFirstAllShareExecution;
        private bool isSaveFolderShared = RegistryManager.IsSaveFolderShared;
        private string videoSaveFolder = RegistryManager.VideoSaveFolder;
        private string photoSaveFolder = RegistryManager.PhotoSaveFolder;
        private string audioSaveFolder = RegistryManager.AudioSaveFolder;
        /// <summary>
        /// Empty until RefreshSharedFolderList reads the server's list.
        /// </summary>
        private ArrayList shareFolderList = new ArrayList();

        [NonSerialized]
        public OnPropertyChanged PropertyChanged;
        /// <summary>
        /// field: puts the attribute on the event's delegate field. Without it, Clone would try to
        /// serialize the subscribers.
        /// </summary>
        [field: NonSerialized]
        public event OnSettingFolderAdded SettingFolderAdded;
        [field: NonSerialized]
        public event OnSettingFolderRemoved SettingFolderRemoved;
        [field: NonSerialized]
        public event OnServerNameChanged UIServerNameChanged;
        /// <summary>Raised for every model when this PC's server gets a new name.</summary>
        public static event OnServerNameChanged ServerNameChanged;

        /// <summary>The folders shared now, as the media server reports them.</summary>
        public ArrayList ShareFolderList
        {
            get { return shareFolderList; }
        }

        /// <summary>Set by UpdateSharedFolder: folders the server got, and folders it lost.</summary>
        public ArrayList NewlyAddedFolderList = new ArrayList();
        /// <summary>
        /// Both fields are replaced by each UpdateSharedFolder call, so a list taken earlier keeps
        /// the old contents.
        /// </summary>
        public ArrayList NewlyDeletedFolderList = new ArrayList();

        /// <summary>True from a folder change until the scan that follows it completes.</summary>
        public bool IsShareFolderChanged { get; set; }
        public bool IsServiceStateChanged { get; set; }
        public string FocusedFolderName { get; set; }

        public bool IsChanged
        {
            get { return isChanged; }
            set
            {
                isChanged = value;
                OnPropertyChanged("IsChanged");
            }
        }

        public bool IsSharedFolderExists
        {
            get { return shareFolderList.Count > 0; }
        }

        public bool IsServerOn
        {
            get { return isServerOn; }
            set
            {
                // IsServiceStateChanged is only set here, never cleared.
                if (isServerOn != value)
                {
                    IsServiceStateChanged = true;
                }
                isServerOn = value;
                OnPropertyChanged("IsServerOn");
            }
        }

        public bool OnMyDMSStateChanging
        {
            get { return onMyDMSStateChanging; }
            set
            {
                onMyDMSStateChanging = value;
                OnPropertyChanged("OnMyDMSStateChanging");
            }
        }

        public string MyDeviceName
        {
            get { return myDeviceName; }
            set
            {
                myDeviceName = value;
                Changed("MyDeviceName");
            }
        }

        public string IPAddress
        {
            get { return ipAddress; }
            set
            {
                ipAddress = value;
                OnPropertyChanged("IPAddress");
            }
        }

        public bool IsKiesInstalled
        {
            get { return RegistryManager.IsKiesInstalled(); }
        }

        public bool IsShareMyContents
        {
            get { return isShareMyContents; }
            set { isShareMyContents = value; Changed("IsShareMyContents"); }
        }

        public bool IsFirstAllShareExecution
        {
            get { return isFirstAllShareExecution; }
            set
            {
                isFirstAllShareExecution = value;
                // Written to the registry at once rather than by Save, and it does not mark the
                // model as changed.
                RegistryManager.IsFirstAllShareExecution = value;
            }
        }

        public bool IsSaveFolderShared
        {
            get { return isSaveFolderShared; }
            set { isSaveFolderShared = value; Changed("IsSaveFolderShared"); }
        }

        public string VideoSaveFolder
        {
            get { return videoSaveFolder; }
            set { videoSaveFolder = value; Changed("VideoSaveFolder"); }
        }

        public string PhotoSaveFolder
        {
            get { return photoSaveFolder; }
            set { photoSaveFolder = value; Changed("PhotoSaveFolder"); }
        }

        public string AudioSaveFolder
        {
            get { return audioSaveFolder; }
            set { audioSaveFolder = value; Changed("AudioSaveFolder"); }
        }

        public bool IsServerRunning()
        {
            // The server counts as on only while the service runs and no scan is in progress.
            IsServerOn = MyDMSServiceHelper.Instance.IsDMSServiceRunning() && !MyDMSServiceHelper.Instance.IsOnScanning();
            return IsServerOn;
        }

        /// <summary>Called when the scan state changes: the server is usable again only after a scan.</summary>
        public void CheckSharedFolderUpdated()
        {
            IsServerRunning();
        }

        public void AddSharedFolder(string path)
        {
            // Empty paths and paths already in the list are ignored. The comparison is exact
            // string equality, so a path that differs in case or in a trailing separator counts as
            // another folder.
            if (string.IsNullOrEmpty(path) || shareFolderList.Contains(path)) return;

            shareFolderList.Add(path);
            IsShareFolderChanged = true;
            Changed("ShareFolderList");
            if (SettingFolderAdded != null)
            {
                SettingFolderAdded(this, path);
            }
        }

        public void RemoveSharedFolder(string path)
        {
            // A path that is not in the list changes nothing and raises no event.
            if (!shareFolderList.Contains(path)) return;

            shareFolderList.Remove(path);
            IsShareFolderChanged = true;
            Changed("ShareFolderList");
            if (SettingFolderRemoved != null)
            {
                SettingFolderRemoved(this, path);
            }
        }

        /// <summary>A folder picked in place of the focused one replaces it.</summary>
        public void UpdateReplacableFolder(string path)
        {
            // Without a focused folder the path is only added. If the path is already shared, the
            // focused folder is still removed.
            if (!string.IsNullOrEmpty(FocusedFolderName))
            {
                RemoveSharedFolder(FocusedFolderName);
            }
            AddSharedFolder(path);
        }

        /// <summary>Reads the shared folders from the media server.</summary>
        public void RefreshSharedFolderList()
        {
            // Replaces the list object, so anyone holding the old ArrayList keeps the old
            // contents.
            shareFolderList = new ArrayList(MyDMSServiceHelper.Instance.GetSharingFolderList());
            OnPropertyChanged("ShareFolderList");
        }

        /// <summary>
        /// Hands the folder list to the media server: what it lacks is added, what it has beyond
        /// the list is removed, and both are kept in the Newly lists for the scan and its cancel.
        /// </summary>
        public void UpdateSharedFolder()
        {
            // Example: the list {A, B} against the server's {B, C} adds A and removes C, giving
            // NewlyAdded {A} and NewlyDeleted {C}.
            ArrayList serverFolders = MyDMSServiceHelper.Instance.GetSharingFolderList();
            // The lists are new on each call, so StartScan sees only the differences found by the
            // last update.
            NewlyAddedFolderList = new ArrayList();
            NewlyDeletedFolderList = new ArrayList();

            foreach (string folder in shareFolderList)
            {
                if (!serverFolders.Contains(folder))
                {
                    NewlyAddedFolderList.Add(folder);
                    MyDMSServiceHelper.Instance.AddSharingFolder(folder);
                }
            }
            foreach (string folder in serverFolders)
            {
                if (!shareFolderList.Contains(folder))
                {
                    NewlyDeletedFolderList.Add(folder);
                    MyDMSServiceHelper.Instance.RemoveSharingFolder(folder);
                }
            }
        }

        /// <summary>Shared folders that are gone from the disk stop being shared.</summary>
        public void CheckRemovedFolders()
        {
            // Missing folders are collected first, because RemoveSharedFolder changes
            // shareFolderList, which cannot happen while it is being enumerated.
            ArrayList removed = new ArrayList();
            foreach (string folder in shareFolderList)
            {
                if (!Directory.Exists(folder))
                {
                    removed.Add(folder);
                }
            }
            foreach (string folder in removed)
            {
                RemoveSharedFolder(folder);
            }
            // The server is updated only when a folder was removed.
            if (removed.Count > 0)
            {
                UpdateSharedFolder();
            }
        }

        public string GetServerName()
        {
            return MyDMSServiceHelper.Instance.GetServerName();
        }

        public void SetServerName(string name)
        {
            // The events are raised only when the server accepted the name.
            if (MyDMSServiceHelper.Instance.SetServerName(name))
            {
                if (UIServerNameChanged != null)
                {
                    UIServerNameChanged(this, name);
                }
                if (ServerNameChanged != null)
                {
                    ServerNameChanged(this, name);
                }
            }
        }

        public void UpdateServerName()
        {
            SetServerName(MyDeviceName);
        }

        /// <summary>Writes the values that live in the registry and on the media server.</summary>
        public void Save()
        {
            RegistryManager.IsShareMyContents = isShareMyContents;
            RegistryManager.IsSaveFolderShared = isSaveFolderShared;
            RegistryManager.VideoSaveFolder = videoSaveFolder;
            RegistryManager.PhotoSaveFolder = photoSaveFolder;
            RegistryManager.AudioSaveFolder = audioSaveFolder;
            MyDMSServiceHelper.Instance.SetVideoFolder(videoSaveFolder);
            MyDMSServiceHelper.Instance.SetImageFolder(photoSaveFolder);
            MyDMSServiceHelper.Instance.SetAudioFolder(audioSaveFolder);
            // The name is sent only when it is set and differs from the server's current name.
            if (!string.IsNullOrEmpty(myDeviceName) && myDeviceName != GetServerName())
            {
                SetServerName(myDeviceName);
            }
            // The folder list is handed to the server on every Save, even when it did not change.
            UpdateSharedFolder();
        }

        public object Clone()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, this);
                ms.Position = 0;
                return bf.Deserialize(ms);
            }
        }

        private void Changed(string propertyName)
        {
            // IsChanged is announced before the property's own name.
            IsChanged = true;
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }
    }
}
