/*
 * Wraps one discovered DLNA media server for the UI. The constructor reads the server's name,
 * address and ContentDirectory actions, sets its icons and subscribes to its action responses.
 * BrowseRootPath starts BrowseAsync("0"), and the result returns through OnBrowseCompleted to
 * BrowseCompleted, which fills Folders under FolderLock and passes them to ContentsMainModel when
 * this device is the selected one. GetSystemUpdateID responses come back through
 * server_ActionResponseReceived and can trigger a rebuild of the matching library entry.
 * SearchContents runs a ContentDirectory search on a background thread and shows its results the
 * same way, with DeviceBrowseStatus switching between LOADING and COMPLETED.
 */
using DLNA;
using DLNA.Controller;
using DLNA.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using DLNA.SOAP;
using System.Windows;
using System.Windows.Media.Imaging;
using AllShareCore.Util;
using Common.Resources;
using Common.Util;
using System.Drawing;
using System.Windows.Threading;
using System.Threading;

namespace AllShareCore.Models
{
    public class DMSElementModel : BrowsableBase, IDisposable
    {
        private bool isChecked = true;
        private FolderElementModel selectedFolder;
        private bool isMyDMS;
        private bool isQuavilorDMS;
        private bool isConnected = true;
        private bool isUploadSupport;
        private bool isDocumentSupport;
        private bool isChangedByUser;
        /// <summary>
        /// The constructor replaces this default with the friendly name and, on a second line, the
        /// IP address in parentheses.
        /// </summary>
        private String strToolTip = "DMS";

        private String friendlyName = "DMS";
        private String userAgent = String.Empty;
        /// <summary>
        /// The same collection instance is passed to ContentsMainModel, so it is cleared and
        /// refilled in place rather than replaced; code that changes it takes FolderLock.
        /// </summary>
        private readonly ObservableCollection<FolderElementModel> _folder = new ObservableCollection<FolderElementModel>();
        /// <summary>
        /// Holds this value until the constructor copies the server's address.
        /// </summary>
        private String ipAddr = "0.0.0.0";

        private BitmapSource deviceIcon;
        private BitmapSource deviceIcon_Large;
        private String deviceIconUri;
        private String deviceIconUri_Large;

        public DMS GetServer()
        {
            return Server;
        }

        /// <summary>
        /// Only the list is forwarded to BrowseCompleted.
        /// </summary>
        protected override void OnBrowseCompleted(Exception ex,  List<DlnaMedia> list)
        {            
            BrowseCompleted(list);
        }

        private EDeviceBrowseStatus deviceBrowseStatus;
        private DeviceDetailInfoModel detailInfo;
        private bool isAddedToLibrary;

        public DMSElementModel(DMS dms)
            : base(dms)
        {
            // Any exception here is written to the console and the object is kept partly
            // initialised. For example, if it fails before the subscription below, this model
            // never receives action responses.
            try
            {
                FriendlyName = dms.FriendlyName;
                DeviceUDN = dms.UDN;
                // Stores the device name extracted from the server's user agent string, not the
                // raw header.
                this.UserAgent = Common.Util.DeviceNameExtractor.GetDeviceNameFromUserAgent(dms.UserAgent);
                IPAddress = dms.IPAddress.ToString();
                strToolTip = dms.FriendlyName + Environment.NewLine + "(" + dms.IPAddress + ")";

                // A server that offers X_GetFeatureList is treated as Quavilor before any browse
                // happens. BrowseCompleted can also set this flag later from the root listing.
                if (this.Server[ServiceIdName.ContentDirectory].ActionInfo.Support("X_GetFeatureList"))
                {
                    IsQuavilorDMS = true;
                }

                // Uploading is offered only when the ContentDirectory service lists the
                // CreateObject action.
                if (this.Server[ServiceIdName.ContentDirectory].ActionInfo.Support("CreateObject"))
                {
                    IsUploadSupport = true;
                }

                //Search
                if (this.Server[ServiceIdName.ContentDirectory].ActionInfo.Support("Search"))
                {
                    IsSearchSupport = true;
                }

                // Default icons are set first so a picture is shown until GetExtraInformation
                // loads the server's own icons, or if it never does.
                DeviceIcon = new BitmapImage(new Uri(AllShareConfigurationData.DMSDefaultUri));
                DeviceIcon_Large = new BitmapImage(new Uri(AllShareConfigurationData.DMSDefaultUri_Large));

                // Must exist before GetExtraInformation, whose queued callback also writes the
                // small icon into DeviceDetail.
                DeviceDetail = new DeviceDetailInfoModel(this);

                // The server whose UDN matches the helper's UDN is the local computer's own
                // server, so its remote icons are not fetched. A null UDN means no local server is
                // known, and every server fetches icons.
                String udn = MyDMSServiceHelper.Instance.GetUDN();
                if (udn == null || !udn.Equals(dms.UDN))
                {
                    GetExtraInformation();
                }
                
                // This handler receives the X_GetFeatureList and GetSystemUpdateID responses
                // started through this server.
                this.Server.ActionResponseReceived += new EventHandler<ActionResponseReceivedEventArgs>(server_ActionResponseReceived);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Child folders are disposed before the server. Removing a new delegate instance still
        /// detaches the handler, because delegate equality compares target and method.
        /// </summary>
        public void Dispose()
        {
            this.ClearFolders();

            if (this.Server != null)
            {
                this.Server.ActionResponseReceived -= new EventHandler<ActionResponseReceivedEventArgs>(server_ActionResponseReceived);
                this.Server.Dispose();
            }
        }

        protected object FolderLock = new Object();

        /// <summary>
        /// Each child is disposed before the list is emptied, all under FolderLock so a concurrent
        /// browse result cannot add items in between.
        /// </summary>
        public void ClearFolders()
        {
            lock (FolderLock)
            {
                foreach (FolderElementModel folderItem in this.Folders)
                {
                    folderItem.Dispose();
                }
                this.Folders.Clear();
            }
        }

        public FolderElementModel SelectedFolder
        {
            get
            {
                return selectedFolder;
            }
            set
            {
                selectedFolder = value;
            }
        }

        /// <summary>
        /// Picks the small and large icon URLs from the server's icon list and loads them on the UI
        /// thread. With no icons listed, the defaults stay.
        /// </summary>
        private void GetExtraInformation()
        {
            if (Server.IconList.Count <= 0) return;

            // Both URLs start as the last listed icon, so a server with no PNG icon uses that
            // entry for both sizes.
            DeviceIconUri_Large = DeviceIconUri = Server.IconList[Server.IconList.Count - 1].URL;

            // Worked example: icons [png 48, png 120, jpeg 240] start both URLs at the jpeg. The
            // png 48 then becomes the small URL and the png 120 the large one. If several PNGs
            // fall in one size band, the last one wins.
            foreach (DLNA.Icon icon in Server.IconList)
            {
                if (icon.MimeType == "image/png")
                {
                    if (icon.Width <= 48)
                    {
                        DeviceIconUri = icon.URL;
                    }
                    else if (icon.Width <= 120)
                    {
                        DeviceIconUri_Large = icon.URL;
                    }
                }
            }

            try
            {
                // The Uri constructor throws on a relative or malformed URL. The empty catch then
                // leaves the default icon in place.
                Uri largeUri = new Uri(DeviceIconUri_Large);
                // The BitmapImage is created through the application dispatcher at ContextIdle
                // priority, after this method has returned.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new System.Action(
                    delegate
                    {
                        DeviceIcon_Large = new BitmapImage(largeUri);
                    }));
            }
            catch { }

            try
            {
                Uri smallUri = new Uri(DeviceIconUri);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new System.Action(
                    delegate
                    {
                        // The small icon is also copied to DeviceDetail so the detail view shows
                        // the same picture.
                        DeviceIcon = DeviceDetail.DeviceIcon = new BitmapImage(smallUri);
                    }));
            }
            catch { }
        }

        /// <summary>
        /// Set to the number of entries in the last non-empty browse result, folders and items
        /// alike. On a Quavilor server it first counts the root entries, then is overwritten by the
        /// redirected result.
        /// </summary>
        public int ChildCount { get; set; }

        /// <summary>
        /// Handles the result of BrowseAsync. The root is browsed with "0". A Quavilor server's
        /// root is redirected to object "1", and that second result comes back through this same
        /// method.
        /// </summary>
        private void BrowseCompleted( List<DlnaMedia> list)
        {
            // The local server reports discovery as finished to the helper on every result, even
            // one that is then ignored.
            if (IsMyDMS)
            {
                MyDMSServiceHelper.Instance.DiscoveringMyDMS(false);
            }

            // A result that arrives after browsing is marked complete is dropped, so a late or
            // repeated response cannot rebuild Folders.
            if (this.DeviceBrowseStatus == EDeviceBrowseStatus.COMPLETED) return;

            // An empty result completes the browse without clearing Folders.
            if (list.Count <= 0)
            {
                this.DeviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
                return;
            }

            ChildCount = list.Count;
            foreach (DlnaMedia item in list)
            {
                // A root entry with parent "0", id "D" and title "Shared Contents" marks the
                // server as Quavilor.
                if (item.ObjectParentId.Equals("0") && item.ObjectId.Equals("D") && item.Title.Equals("Shared Contents"))
                {
                    this.IsQuavilorDMS = true;
                    break;
                }
            }

            // On a Quavilor server the folders are read from "Shared Folder" rather than the root.
            // Returning here leaves the status as LOADING until the nested browse completes.
            if (this.IsQuavilorDMS)
            {
                foreach (DlnaMedia item in list)
                {
                    if ( item.ObjectId.Equals("1") && item.Title.Equals("Shared Folder"))
                    {
                        // The nested result runs this method again. If none of its entries has id
                        // "1" with that title, the folders are built from it.
                        this.BrowseAsync(item.ObjectId);
                        return;
                    }
                }
            }

            lock (FolderLock)
            {
                // Only FOLDER entries become child models. Media items found at this level are not
                // kept.
                Folders.Clear();
            
                foreach(DlnaMedia item in list)
                {
                    if (item.Type == ObjectType.FOLDER)
                    {
                        Folders.Add(new FolderElementModel(item, Server));
                    }
                }

                // Folders are shown, and the notifying setter used, only when this device is the
                // one currently selected. Otherwise the field is written directly, so no
                // DeviceBrowseStatus change is raised.
                DMSElementModel device = ContentsMainModel.Instance.GetSelectedDevice();
                if (device != null && this.DeviceUDN == device.DeviceUDN)
                {
                    ContentsMainModel.Instance.SetSelectedContentsList(new MediaElementListModel(), Folders);
                    DeviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
                }
                else
                {
                    this.deviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the argument is a DMSElementModel. The response arrives later
        /// through server_ActionResponseReceived.
        /// </summary>
        private static void GetFeatureList(object obj)
        {
            DMSElementModel item = obj as DMSElementModel;
            if (item == null) return;

            DLNA.Controller.Server.ExtensionActions.X_GetFeatureListAsync(item.Server);
        }

        /// <summary>
        /// Searches depth-first, each top-level folder's subtree before its next sibling, and
        /// returns the first folder whose FolderID matches. FolderLock is held for the whole walk.
        /// </summary>
        private FolderElementModel FindTargetFolder(String objectID)
        {
            lock (FolderLock)
            {
                foreach (FolderElementModel tempFolder in Folders)
                {
                    if (objectID.Equals(tempFolder.FolderID))
                    {
                        return tempFolder;
                    }
                    else
                    {
                        FolderElementModel temp = tempFolder.FindTargetFolder(objectID);
                        if (temp != null)
                        {
                            return temp;
                        }
                    }
                }
            }

            return null;
        }

        public bool IsMyDMS
        {
            get
            {
                return isMyDMS;
            }
            set
            {
                isMyDMS = value;
            }
        }

        public bool IsQuavilorDMS
        {
            get
            {
                return isQuavilorDMS;
            }
            set
            {
                isQuavilorDMS = value;
            }
        }

        public bool IsUploadSupport
        {
            get
            {
                return isUploadSupport;
            }
            set
            {
                isUploadSupport = value;
            }
        }

        public bool IsDocumentSupport
        {
            get
            {
                return isDocumentSupport;
            }
            set
            {
                isDocumentSupport = value;
            }
        }

        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
            set
            {
                isConnected = value;
            }
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        

        /// <summary>
        /// These device details are read from the server on every call, not cached.
        /// </summary>
        public String DeviceType
        {
            get
            {
                return Server.DeviceType;
            }
        }

        public String ModelName
        {
            get
            {
                return Server.ModelName;
            }
        }

        public String ModelURL
        {
            get
            {
                return Server.ModelURL;
            }
        }

        public String Manufacturer
        {
            get
            {
                return Server.Manufacturer;
            }
        }

        public String ManufacturerURL
        {
            get
            {
                return Server.ManufacturerURL;
            }
        }

        public String FriendlyName
        {
            get
            {
                return friendlyName;
            }
            // Also pushes the new name to the library entry with the same UDN. This runs during
            // construction as well, since the constructor sets FriendlyName.
            set
            {
                friendlyName = value;
                NotifyPropertyChanged("FriendlyName");
                UpdateTitleToLibrarySettingList();
            }
        }

        public String UserAgent
        {
            get
            {
                return userAgent;
            }
            set
            {
                userAgent = value;
            }
        }

        /// <summary>
        /// Does nothing when the library has no entry for this UDN.
        /// </summary>
        private void UpdateTitleToLibrarySettingList()
        {
            MainLibraryDMSElement dmsElement = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(this.DeviceUDN);
            if (dmsElement != null)
            {
                dmsElement.FriendlyName = this.FriendlyName;
            }
        }

        

        public bool IsChangedByUser
        {
            get
            {
                return isChangedByUser;
            }
            set
            {
                isChangedByUser = value;
                NotifyPropertyChanged("IsChangedByUser");
            }
        }

        public ObservableCollection<FolderElementModel> Folders
        {
            get
            {
                return _folder;
            }
        }

        public String DeviceUDN
        {
            get;
            set;
        }

        /// <summary>
        /// Holds -1 after a failed or empty GetSystemUpdateID response, and 0 until the first
        /// response.
        /// </summary>
        public int SystemUpdateID
        {
            get;
            set;
        }

        public String StrToolTip
        {
            get
            {
                return strToolTip;
            }
            set
            {
                strToolTip = value;
            }
        }

        public String DeviceIconUri
        {
            get
            {
                return deviceIconUri;
            }
            set
            {
                deviceIconUri = value;
            }
        }

        public String DeviceIconUri_Large
        {
            get
            {
                return deviceIconUri_Large;
            }
            set
            {
                deviceIconUri_Large = value;
            }
        }

        public BitmapSource DeviceIcon
        {
            get
            {
                return deviceIcon;
            }
            // Freezing makes the bitmap usable from threads other than the one that created it.
            // Any exception is swallowed, for example a null value, which is stored before
            // CanFreeze throws.
            set
            {
                try
                {
                    deviceIcon = value;
                    if (deviceIcon.CanFreeze)
                    {
                        deviceIcon.Freeze();
                    }
                    NotifyPropertyChanged("DeviceIcon");
                    // The library copy is updated only for the local server and only after it has
                    // been added to the library.
                    if (IsAddedToLibrary && IsMyDMS)
                    {
                        UpdateIconToLibrarySettingList();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Copies both the URI and the bitmap to the library entry with the same UDN, if one
        /// exists.
        /// </summary>
        private void UpdateIconToLibrarySettingList()
        {
            MainLibraryDMSElement dmsElement = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(this.DeviceUDN);
            if (dmsElement != null)
            {
                dmsElement.DeviceIconUri = this.DeviceIconUri;
                dmsElement.DeviceIcon = this.DeviceIcon;
            }
        }

        

        public BitmapSource DeviceIcon_Large
        {
            get
            {
                return deviceIcon_Large;
            }
            set
            {
                try
                {
                    deviceIcon_Large = value;
                    if (deviceIcon_Large.CanFreeze)
                    {
                        deviceIcon_Large.Freeze();
                    }
                    NotifyPropertyChanged("DeviceIcon_Large");
                }
                catch { }
            }
        }

        public String IPAddress
        {
            get
            {
                return ipAddr;
            }
            set
            {
                ipAddr = value;
                NotifyPropertyChanged("IPAddress");
            }
        }

        public EDeviceBrowseStatus DeviceBrowseStatus
        {
            get
            {
                return deviceBrowseStatus;
            }
            // Raises a change notification. Some paths write deviceBrowseStatus directly to avoid
            // it.
            set
            {
                deviceBrowseStatus = value;
                NotifyPropertyChanged("DeviceBrowseStatus");
            }
        }

        public DeviceDetailInfoModel DeviceDetail
        {
            get
            {
                return detailInfo;
            }
            set
            {
                detailInfo = value;
            }
        }

        public bool IsAddedToLibrary
        {
            get
            {
                return isAddedToLibrary;
            }
            set
            {
                isAddedToLibrary = value;
                // Raised on DeviceRefreshPropertyChanged, not on PropertyChanged.
                NotifyDeviceRefreshPropertyChanged("IsAddedToLibrary");
            }
        }

        private bool isSearchSupport;
        public bool IsSearchSupport
        {
            get
            {
                return isSearchSupport;
            }
            set
            {
                this.isSearchSupport = value;
            }
        }

        
        /// <summary>
        /// When not loading and no folders are cached, starts a root browse. Cached folders only
        /// mark the browse complete, with no network request. While a browse is already loading,
        /// LOADING is set again, which raises a notification but starts no second browse.
        /// </summary>
        public void BrowseRootPath()
        {
            ContentsMainModel.Instance.AbortLoadThumbnailThread();

            if (this.DeviceBrowseStatus != EDeviceBrowseStatus.LOADING)
            {
                if (Folders.Count <= 0)
                {
                    this.DeviceBrowseStatus = EDeviceBrowseStatus.LOADING;
                    this.BrowseAsync("0");
                }
                else
                {
                    DeviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
                }
            }
            else
            {
                this.DeviceBrowseStatus = EDeviceBrowseStatus.LOADING;
            }
        }

        public void UpdateContents()
        {
            // A model without a UDN has no contents to show.
            if (String.IsNullOrEmpty(DeviceUDN)) return;

            ContentsMainModel.Instance.AbortLoadThumbnailThread();
            ContentsMainModel.Instance.LockClearWithThumbnail();
            ContentsMainModel.Instance.RefreshContents(true);
            // The root browse started here finishes asynchronously. Its result takes FolderLock
            // separately in BrowseCompleted.
            lock (FolderLock)
            {
                if (this.DeviceBrowseStatus != EDeviceBrowseStatus.LOADING && Folders.Count > 0)
                {                    
                    ContentsMainModel.Instance.SetSelectedContentsList(new MediaElementListModel(), Folders);
                }
                else
                {
                    BrowseRootPath();
                }
            }
        }

        #region DeviceRefreshPropertyChanged

        /// <summary>
        /// A second notification channel, used by IsAddedToLibrary and separate from
        /// PropertyChanged.
        /// </summary>
        public event Event.OnPropertyChanged DeviceRefreshPropertyChanged;
        public void NotifyDeviceRefreshPropertyChanged(String propertyName)
        {
            if (DeviceRefreshPropertyChanged != null)
            {
                DeviceRefreshPropertyChanged(this, propertyName);
            }
        }

        #endregion

        #region PropertyChanged

        public event Event.OnPropertyChanged PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }

        #endregion
        #region GetSystemUpdateID

        /// <summary>
        /// The result reaches server_ActionResponseReceived and then OnSystemUpdateIDReceived.
        /// </summary>
        public void CheckSystemUpdateIDAsync()
        {
            DLNA.Controller.Server.ContentDirectory.GetSystemUpdateIDAsync(Server);
        }

        /// <summary>
        /// Returns the raw action, or null on any exception. This path does not update
        /// SystemUpdateID.
        /// </summary>
        public DLNA.Action CheckSystemUpdateID()
        {
            try
            {
                return DLNA.Controller.Server.ContentDirectory.GetSystemUpdateID(Server);
            }
            catch(Exception )
            {
                return null;
            }
        }


        void server_ActionResponseReceived(object sender, ActionResponseReceivedEventArgs e)
        {
            // Errors are written to the debug output only, and no state changes. Action names
            // other than the two below are ignored.
            if (e.Error != null)
            {
                AllShare.Media.Win32.OutputDebugString(e.Error.Message);
            }

            else
            {
                switch (e.ActionName)
                {
                    case "X_GetFeatureList":                       
                        OnX_GetFeatureListResponsed(e.Response);
                        break;
                    case "GetSystemUpdateID":
                        // A response without an ID argument takes the failure path.
                        if (e.Response["ID"] == null)
                        {
                            OnSystemUpdateIDReceived(String.Empty, false);
                        }
                        else
                        {
                            OnSystemUpdateIDReceived(e.Response["ID"].Value, true);
                        }

                        break;
                }
            }
        }


        private void OnX_GetFeatureListResponsed(DLNA.Action action )
        {
            List<Feature> featureList = DLNA.SOAP.XGetFeatureListParser.ResponseParse(action);
        }

        void OnSystemUpdateIDReceived(String systemUpdateID, bool isSuccess)
        {
            // On failure the ID becomes -1 and no rebuild check is made.
            if (!isSuccess)
            {
                AllShareLogger.OutputDebugString("[DMS] " + this.FriendlyName + ": SystemUpdateID in DMSElementM = ERROR!!");
                this.SystemUpdateID = -1;
            }

            else
            {
                lock (this)
                {
                    System.Action updateSUI = null;

                    int currSystemUpdateID = 0;
                    try
                    {
                        // An empty ID gives -1. A non-numeric or out-of-range value makes Convert
                        // throw before assignment, leaving 0: "abc" and "99999999999" both give 0.
                        if (String.IsNullOrEmpty(systemUpdateID))
                        {
                            currSystemUpdateID = -1;
                        }
                        else
                        {
                            currSystemUpdateID = Convert.ToInt32(systemUpdateID);
                        }
                        AllShareLogger.OutputDebugString(
                            "[DMS] " + this.FriendlyName + ": SystemUpdateID in DMSElementM = " + currSystemUpdateID);
                    }
                    catch (Exception)
                    {
                    }
                        
                    this.SystemUpdateID = currSystemUpdateID;
                    
                    // The library entry with this UDN decides whether a rebuild happens. No entry
                    // means nothing more is done.
                    MainLibraryDMSElement rebuildDMS = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(this.DeviceUDN);
                    if (rebuildDMS != null)
                    {
                        // A forced rebuild runs at once on this thread and clears the flag so it
                        // happens only once.
                        if (rebuildDMS.ForceRebuild)
                        {
                            rebuildDMS.ForceRebuild = false;
                            ContentsMainModel.Instance.ManagedDMSListM.RebuildDMS(
                                rebuildDMS, currSystemUpdateID, true);
                        }
                        else if (!(rebuildDMS.IsMyDMS && !MyDMSServiceHelper.Instance.IsFileScanCompleted))
                        {
                            if (rebuildDMS.DeviceRefreshStatus != EDeviceRefreshStatus.ONBUILDING)
                            {
                                // Example: entry stored 12, server reports 15, entry not building.
                                // For a non-local entry without NoQuestionLater, a rebuild is
                                // queued. A FAILED entry with an unchanged ID passes this test but
                                // is not rebuilt by the branch below, which requires different
                                // IDs.
                                if (rebuildDMS.DeviceRefreshStatus == EDeviceRefreshStatus.FAILED ||
                                    currSystemUpdateID != rebuildDMS.SystemUpdateID)
                                {
                                    // A local server with no shared folder only adopts the new ID
                                    // and is not rebuilt.
                                    if (rebuildDMS.IsMyDMS && !PlayerMainModel.Instance.SettingInfo.Share.IsSharedFolderExists)
                                    {
                                        rebuildDMS.SystemUpdateID = this.SystemUpdateID;
                                    }
                                    else if(!rebuildDMS.IsNoQuestionLater && rebuildDMS.SystemUpdateID != this.SystemUpdateID)    //When this device is NoQuestionLater, don't create pop up message
                                    {
                                        // The rebuild is posted to the UI dispatcher. It marks the
                                        // entry ONBUILDING first, so later responses skip it until
                                        // the build ends.
                                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, updateSUI = (System.Action)(() =>
                                        {
                                            rebuildDMS.DeviceRefreshStatus = EDeviceRefreshStatus.ONBUILDING;
                                            ContentsMainModel.Instance.ManagedDMSListM.RebuildDMS(rebuildDMS, currSystemUpdateID, true);
                                        }));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Search Contents
        /// <summary>
        /// A single list is reused by every search and shown again by RefreshLastSearchResult. It
        /// is filled under its own lock.
        /// </summary>
        private MediaElementListModel searchItems = new MediaElementListModel();
        /// <summary>
        /// True only when the latest search returned at least one item. It is reset at the start of
        /// each search.
        /// </summary>
        public bool HasSearchResult = false;
        /// <summary>
        /// Once true, this stays true for the lifetime of the model. While false, search
        /// capabilities are queried on every search.
        /// </summary>
        private bool isRefIDSupportForSearch;

        public void SearchContents(string keyword)
        {
            ContentsMainModel.Instance.AbortLoadThumbnailThread();
            ContentsMainModel.Instance.LockClearWithThumbnail();
            ContentsMainModel.Instance.RefreshContents(true);

            DeviceBrowseStatus = EDeviceBrowseStatus.LOADING;

            // The search request blocks, so it runs on a background thread. IsBackground keeps it
            // from holding the process open.
            Thread searchThread = new Thread(new ParameterizedThreadStart(StartSearchProc));
            searchThread.IsBackground = true;
            searchThread.Start(keyword);
        }

        private void StartSearchProc(object arg)
        {
            bool isSuccess = true;
            this.HasSearchResult = false;
            string searchKeyword = arg as string;
            try
            {
                if (!this.isRefIDSupportForSearch)
                {
                    DLNA.Action caps = DLNA.Controller.Server.ContentDirectory.GetSearchCapabilities(this.Server);
                    if (caps != null && caps.ArgumentList.Count > 0)
                    {
                        foreach (Argument item in caps.ArgumentList)
                        {
                            // Any capability value that contains "refID" enables the refID clause.
                            if (item.Value.Contains("refID"))
                            {
                                this.isRefIDSupportForSearch = true;
                            }
                        }
                    }
                }

                string searchCriteria = string.Empty;
                if (this.isRefIDSupportForSearch)
                {
                    // Under UPnP rules, the "@refID exists false" clause leaves out items that are
                    // references to another item.
                    searchCriteria = "upnp:class derivedfrom \"object.item\" and @refID exists false and dc:title contains ";
                }
                else
                {
                    searchCriteria = "upnp:class derivedfrom \"object.item\" and dc:title contains ";
                }

                // Backslashes are escaped before quotes, so the backslash added for a quote is not
                // doubled. Example: a"b\c becomes a\"b\\c. A null keyword searches for an empty
                // title fragment.
                string escapedKeyword = searchKeyword == null ? string.Empty : searchKeyword.Replace("\\", "\\\\").Replace("\"", "\\\"");

                // Searches from the root container "0" with filter "*", asking for at most 30
                // results and no sort order.
                System.Collections.Generic.List<DlnaMedia> result =
                    DLNA.Controller.Server.SearchExtension.Search(this.Server, "0", searchCriteria + "\"" + escapedKeyword + "\"",
                   "*", 30, string.Empty);

                lock (searchItems)
                {
                    searchItems.Clear();
                    foreach (DlnaMedia media in result)
                    {
                        // Each result carries this server's IP address.
                        MediaElementModel item = new MediaElementModel(media, IPAddress);
                        searchItems.Add(item);
                    }
                    if (searchItems.Count > 0)
                    {
                        this.HasSearchResult = true;
                    }
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("Searh Contents in Device: " + e.Message);
                isSuccess = false;
            }

            // The same selected-device rule as in BrowseCompleted decides whether results are
            // shown and a notification raised.
            DMSElementModel device = ContentsMainModel.Instance.GetSelectedDevice();
            if (device != null && this.DeviceUDN == device.DeviceUDN)
            {
                if (isSuccess)
                {
                    ContentsMainModel.Instance.SetSelectedContentsList(searchItems);
                }

                this.DeviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
            }
            else
            {
                this.deviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
            }
        }

        /// <summary>
        /// Shows the stored searchItems again without sending a new request, all synchronously on
        /// the caller's thread.
        /// </summary>
        public void RefreshLastSearchResult()
        {
            ContentsMainModel.Instance.AbortLoadThumbnailThread();
            ContentsMainModel.Instance.LockClearWithThumbnail();
            ContentsMainModel.Instance.RefreshContents(true);

            DeviceBrowseStatus = EDeviceBrowseStatus.LOADING;
            ContentsMainModel.Instance.SetSelectedContentsList(searchItems);

            this.DeviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
        }
        #endregion
    }
}
