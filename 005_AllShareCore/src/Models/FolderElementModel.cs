/*
 * Models one server folder as a node of a tree that is built as folders are browsed. RefreshFolder
 * starts an asynchronous browse. OnBrowseCompleted, called when the browse finishes, rebuilds
 * SubFolders from the folder entries and passes the other entries to ContentsMainModel as the
 * contents list, but only while IsCurrentFolder is set. A folder of the local server also resolves
 * to a disk path, so files can be copied, moved or deleted there. Each such change sets
 * IsScanRequired, so the following RefreshFolder rescans that disk folder before browsing.
 * SubFolders is locked on itself while it is rebuilt, searched or disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DLNA;
using DLNA.Media;
using AllShareCore.Util;

namespace AllShareCore.Models
{
    /// <summary>
    /// One folder (container) of a media server, as the device tree and the contents list show it.
    /// Browsing it fills SubFolders and, when it is the folder on screen, the contents list.
    /// </summary>
    public class FolderElementModel : BrowsableBase, IDisposable
    {
        private readonly ObservableCollection<FolderElementModel> subFolders = new ObservableCollection<FolderElementModel>();
        private bool isCurrentFolder;
        private EDeviceBrowseStatus deviceBrowseStatus;
        private string localFolderPath;
        /// <summary>
        /// Text form of the server's address, or null when the server has none; it is passed to
        /// every MediaElementModel this folder creates.
        /// </summary>
        private string serverIP;

        public FolderElementModel(DlnaMedia item, DMS server)
            : this(item, server, null)
        {
        }

        /// <summary>
        /// Parent is null for a root folder; the children made in OnBrowseCompleted pass this
        /// folder as their parent.
        /// </summary>
        public FolderElementModel(DlnaMedia item, DMS server, FolderElementModel parent)
            : base(server)
        {
            FolderID = item.ObjectId;
            FolderName = item.Title;
            DeviceUDN = server.UDN;
            ParentFolderModel = parent;
            MediaFolderType = EFolderType.CONTAINER;
            serverIP = server.IPAddress == null ? null : server.IPAddress.ToString();
        }

        public string FolderID { get; private set; }
        public string FolderName { get; private set; }
        public string DeviceUDN { get; private set; }
        public FolderElementModel ParentFolderModel { get; private set; }
        public EFolderType MediaFolderType { get; set; }

        /// <summary>Set when files were saved into this folder; the next browse of it rescans.</summary>
        public bool IsScanRequired { get; set; }

        public ObservableCollection<FolderElementModel> SubFolders
        {
            get { return subFolders; }
        }

        /// <summary>
        /// The folder on disk: only the local computer's server knows it, by object ID.
        /// </summary>
        public string LocalFolderPath
        {
            get
            {
                // The path is looked up on first read and then cached. A folder of any other
                // server, or one with a null DeviceUDN, is never looked up and yields an empty
                // string. A null lookup result is not cached, so the lookup runs again on the next
                // read.
                if (localFolderPath == null && DeviceUDN != null && DeviceUDN.Equals(MyDMSServiceHelper.Instance.GetUDN()))
                {
                    localFolderPath = MyDMSServiceHelper.Instance.GetLocalPathByObjectID(FolderID);
                }
                return localFolderPath ?? string.Empty;
            }
        }

        public bool IsCurrentFolder
        {
            get { return isCurrentFolder; }
            set
            {
                isCurrentFolder = value;
                NotifyPropertyChanged("IsCurrentFolder");
            }
        }

        public EDeviceBrowseStatus DeviceBrowseStatus
        {
            get { return deviceBrowseStatus; }
            set
            {
                deviceBrowseStatus = value;
                NotifyPropertyChanged("DeviceBrowseStatus");
            }
        }

        public event Event.OnPropertyChanged PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }

        /// <summary>Selected in the device tree: becomes the device's folder on screen.</summary>
        public void UpdateContentsFromDeviceLibrary()
        {
            DMSElementModel device = ContentsMainModel.Instance.GetDMSElementByUDN(DeviceUDN);
            ContentsMainModel.Instance.ResetIsCurrentFolder();
            if (device != null)
            {
                device.SelectedFolder = this;
            }
            // IsCurrentFolder must be true before RefreshFolder runs, because OnBrowseCompleted
            // replaces the contents list only for the current folder.
            IsCurrentFolder = true;
            RefreshFolder();
        }

        /// <summary>Opened from the contents list: the same as a selection in the tree.</summary>
        public void UpdateContentsFromContentsList()
        {
            UpdateContentsFromDeviceLibrary();
        }

        /// <summary>Browses the folder again; a folder that files were saved into is rescanned first.</summary>
        public void RefreshFolder()
        {
            ContentsMainModel.Instance.AbortLoadThumbnailThread();
            ContentsMainModel.Instance.LockClearWithThumbnail();
            ContentsMainModel.Instance.RefreshContents(true);

            // Only local-server folders have a path, so remote folders never rescan. The flag is
            // cleared before the scan, so later refreshes browse without rescanning until files
            // are saved here again.
            if (IsScanRequired && !string.IsNullOrEmpty(LocalFolderPath))
            {
                IsScanRequired = false;
                MyDMSServiceHelper.Instance.ScanSharingFolder(LocalFolderPath, EScanEventType.RefreshSelectedFolder);
            }

            DeviceBrowseStatus = EDeviceBrowseStatus.LOADING;
            BrowseAsync(FolderID);
        }

        protected override void OnBrowseCompleted(Exception error, List<DlnaMedia> list)
        {
            MediaElementListModel items = new MediaElementListModel();
            // Old children are disposed, which recursively clears their own subtrees, before the
            // list is rebuilt. The lock keeps FindTargetFolder and Dispose from walking a
            // half-built list.
            lock (subFolders)
            {
                foreach (FolderElementModel folder in subFolders)
                {
                    folder.Dispose();
                }
                subFolders.Clear();

                foreach (DlnaMedia media in list)
                {
                    // Entries are split by type: folders become child nodes with this folder as
                    // parent, and everything else becomes a media item that carries the server
                    // address. For example, a browse that returns two folders and five files gives
                    // two SubFolders and a five-item list.
                    if (media.Type == ObjectType.FOLDER)
                    {
                        subFolders.Add(new FolderElementModel(media, Server, this));
                    }
                    else
                    {
                        items.Add(new MediaElementModel(media, serverIP));
                    }
                }
            }

            // Only the folder on screen replaces the contents list.
            if (IsCurrentFolder)
            {
                ContentsMainModel.Instance.SetSelectedContentsList(items, subFolders);
            }
            DeviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
        }

        /// <summary>
        /// Searches depth first through the subtree browsed so far, not counting this folder
        /// itself. Returns null when no node has the ID, which includes a subtree that was never
        /// browsed.
        /// </summary>
        public FolderElementModel FindTargetFolder(string objectID)
        {
            lock (subFolders)
            {
                foreach (FolderElementModel folder in subFolders)
                {
                    if (objectID.Equals(folder.FolderID))
                    {
                        return folder;
                    }
                    FolderElementModel found = folder.FindTargetFolder(objectID);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Descends into the first child whose disk path equals the given path or is contained in
        /// it. For example, looking for C:\Share\A\B from a node whose child has C:\Share\A
        /// recurses into that child. Children with no local path are skipped, and null is returned
        /// when no child matches.
        /// </summary>
        public FolderElementModel GetFolderByPath(string path)
        {
            foreach (FolderElementModel folder in subFolders)
            {
                if (path.Equals(folder.LocalFolderPath))
                {
                    return folder;
                }
                else if (folder.LocalFolderPath.Length > 0 && path.Contains(folder.LocalFolderPath))
                {
                    return folder.GetFolderByPath(path);
                }
            }
            return null;
        }

        public void CopyFilesToCurrenFolder(string[] files)
        {
            TransferFiles(files, OperationType.COPY);
        }

        public void MoveFilesToCurrenFolder(string[] files)
        {
            TransferFiles(files, OperationType.MOVE);
        }

        /// <summary>Deletes the given files of this folder and rescans it.</summary>
        public void RemoveSelectedFilesFromCurrenFolder(string[] files)
        {
            foreach (string file in files)
            {
                FileCopyUtil.DeleteFile(file);
            }
            IsScanRequired = true;
            RefreshFolder();
        }

        private void TransferFiles(string[] files, OperationType opType)
        {
            // Files are copied into the disk folder only for local-server folders; otherwise
            // nothing happens. IsScanRequired is then set, so RefreshFolder rescans the disk
            // before browsing.
            if (string.IsNullOrEmpty(LocalFolderPath)) return;

            foreach (string file in files)
            {
                FileCopyUtil.CopyFiles(file, LocalFolderPath, opType);
            }
            IsScanRequired = true;
            RefreshFolder();
        }

        /// <summary>
        /// Releases only the subtree: the children are disposed depth first and the list is
        /// emptied.
        /// </summary>
        public void Dispose()
        {
            lock (subFolders)
            {
                foreach (FolderElementModel folder in subFolders)
                {
                    folder.Dispose();
                }
                subFolders.Clear();
            }
        }
    }
}
