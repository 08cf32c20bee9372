/*
 * Specialises the server model for the local computer's own media server. The constructor
 * registers its UDN with MyDMSServiceHelper, sets IsMyDMS, and replaces the name and icons with
 * local resources. The class also records the index of the last selected top-level folder, finds
 * folder models by local path, and removes a shared folder from both the folder list and the
 * sharing settings, then starts a rescan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AllShareCore.Util;
using Common.Resources;
using Common.Util;
using System.Windows.Media.Imaging;

namespace AllShareCore.Models
{
    public class MyPCDMSElementModel : DMSElementModel
    {
        private int lastSelectedFolderIndex = 0;

        public MyPCDMSElementModel(DLNA.DMS dms)
            : base(dms)
        {
            // Runs after the base constructor, which has already compared the helper's previous
            // UDN with this server's.
            MyDMSServiceHelper.Instance.UpdateUDN();

            IsMyDMS = true;
            FriendlyName = Res.ASH_Common_MyComputer;
            DeviceIconUri = AllShareConfigurationData.LocalDMSUri;
            DeviceIconUri_Large = AllShareConfigurationData.LocalDMSUri_Large;
            // IsAddedToLibrary is still false here, so the DeviceIcon setter does not push the
            // icon to the library.
            DeviceIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri(AllShareConfigurationData.LocalDMSUri));
            DeviceIcon_Large = new System.Windows.Media.Imaging.BitmapImage(new Uri(AllShareConfigurationData.LocalDMSUri_Large));
            // Replaces the detail model built by the base constructor.
            DeviceDetail = new DeviceDetailInfoModel(this);
        }

        public String LastSelectedFolderID
        {
            get
            {
                return lastSelectedFolderID;
            }
            set
            {
                // Records the index of the last top-level folder whose FolderID matches. If none
                // matches, the index keeps its previous value.
                lastSelectedFolderID = value;
                lock (FolderLock)
                {
                    foreach (FolderElementModel item in Folders)
                    {
                        if (item.FolderID.Equals(this.lastSelectedFolderID))
                        {
                            this.lastSelectedFolderIndex = Folders.IndexOf(item);
                        }
                    }
                }
            }
        }

        public int LastSelectedFolderIndex
        {
            get
            {
                return this.lastSelectedFolderIndex;
            }
        }

        public void RemoveSharedFolder(string currentFolder)
        {
            // Only an exact match with a folder's LocalFolderPath is removed.
            if (String.IsNullOrEmpty(currentFolder)) return;

            lock (FolderLock)
            {
                foreach (FolderElementModel item in Folders)
                {
                    if (item.LocalFolderPath.Equals(currentFolder))
                    {
                        item.Dispose();
                        Folders.Remove(item);
                        if (SelectedFolder != null)
                        {
                            if (item.FolderID.Equals(SelectedFolder.FolderID))
                            {
                                SelectedFolder = null;
                            }
                        }
                        // Only the first match is removed. Leaving the loop right away is needed,
                        // because the collection was changed during foreach.
                        break;
                    }
                }
            }

            // The settings update and rescan run outside FolderLock, even when no folder in the
            // list matched.
            PlayerMainModel.Instance.SettingInfo.Share.RemoveSharedFolder(currentFolder);
            PlayerMainModel.Instance.SettingInfo.Share.UpdateSharedFolder();
            PlayerMainModel.Instance.SettingInfo.StartScan();     
        }

        private string lastSelectedFolderID = String.Empty;

        internal void Disconnected()
        {
            Dispose();
        }

        /// <summary>
        /// Finds a folder by path. A folder whose path appears inside the given path is searched
        /// recursively. The loop runs while holding FolderLock.
        /// </summary>
        public FolderElementModel GetFolderByPath(string path)
        {
            if (this.Folders.Count == 0)
            {
                return null;
            }

            lock (FolderLock)
            {
                foreach (FolderElementModel item in this.Folders)
                {
                    // Containment is a plain substring test. Example: a folder at C:\Music matches
                    // C:\Music\Rock\a.mp3, and its subfolders are then searched.
                    if (path.Equals(item.LocalFolderPath))
                    {
                        return item;
                    }
                    else if (path.Contains(item.LocalFolderPath))
                    {
                        FolderElementModel result = item.GetFolderByPath(path);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }
            return null;
        }
    }
}
