/*
 * Acts as the process-wide hub for media browsing: one lazily created instance tracks the DLNA
 * media servers found on the network. It also keeps the current content list, the playlists and
 * the transfer lists, and raises events that views subscribe to. Server announcements arrive
 * through the observer's DeviceDiscovered and DeviceLeaved callbacks, which take a shared lock and
 * route into AddDMSElement and RemoveDMSElement. Those update the server lists, the playlist map
 * and the connected state of every listed media item. RefreshDmsList starts discovery and, when
 * asked to initialize, a one-shot timer that re-sends discovery every five seconds until the PC's
 * own server appears or the retries run out. Loading content replaces or extends
 * CurrentContentsList, raises a refresh event with a copy, and starts a background thread for
 * missing thumbnails; each new load first stops and joins that thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Collections;
using System.Xml.Serialization;
using AllShareCore.Models.Event;
using System.Windows;
using AllShareCore.Util.DBAccess;
using Common.Util;
using AllShareCore.Util.MediaLisInfoProvider;
using System.Timers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using DLNA;

using System.Windows.Threading;
using AllShareCore.Util;

using AllShareCore.Util.XMLDataConverter;







using DLNA.Controller.Server;

namespace AllShareCore.Models
{
    /// <summary>
    /// Singleton model reached through Instance; the constructor is private, so every caller shares
    /// the same lists, server observer and discovery timer.
    /// </summary>
    [DataContract]
    public sealed class ContentsMainModel : IDisposable
    {
        /// <summary>
        /// The server whose UDN matches the one reported by MyDMSServiceHelper; it stays null until
        /// such a server is announced with a non-loopback base URL, and it is reset to null when
        /// that server leaves.
        /// </summary>
        private MyPCDMSElementModel myPCDMSModel;
        /// <summary>
        /// Worker that fills in thumbnails; it is replaced on every LoadThumbnailsFromMainLibrary
        /// call and set to null by AbortLoadThumbnailThread.
        /// </summary>
        public Thread LoadThumbnailThread = null;
        /// <summary>
        /// Stop request read by LoadThumbnailThreadProc between items and after each thumbnail
        /// load; it is set to true before a Join and cleared before a new worker starts.
        /// </summary>
        bool exitThread = false;

        public long TotalCount;
        public long DownloadCount;

        public bool IsDeviceSelected;


        /// <summary>
        /// Created once with the model and exposed as a public field, so callers share this single
        /// provider.
        /// </summary>
        public Util.MediaLisInfoProvider.ContentsScreenMediaListInfoProvider MediaListInfoProvider = new Util.MediaLisInfoProvider.ContentsScreenMediaListInfoProvider();


        /// <summary>
        /// Remote servers only; the local PC server is held separately in myPCDMSModel and never
        /// added here.
        /// </summary>
        private DMSListModel DMSListM = new DMSListModel();
        /// <summary>
        /// Receives both local and remote servers through OnDMSDeviceAdded and OnDMSDeviceRemoved;
        /// only the local one is also placed in it with AddDMSElement.
        /// </summary>
        private ManagedDMSList managedDMSList = new ManagedDMSList();
        /// <summary>
        /// Holds the two fixed playlists added by Initialize plus one DeviceLibrary playlist per
        /// connected server, keyed by the server's UDN.
        /// </summary>
        private PlayListModel playListM = new PlayListModel();

        public MyPCDMSElementModel MyPCDMSModel
        {
            get
            {
                // Null until the local server has been discovered; callers must check before use.
                return this.myPCDMSModel;
            }
        }


        public DMSListModel DMSList
        {
            get { return this.DMSListM; }
        }
         
        public ManagedDMSList ManagedDMSListM
        {
            get { return this.managedDMSList; }
        }

        public PlayListModel PlayListM
        {
            get { return this.playListM; }
        }


        /// <summary>
        /// The single list that views display; load methods clear and refill this object in place
        /// rather than replacing it, and its instance is used as the lock around its contents.
        /// </summary>
        private MediaElementListModel selectedContentsListModel = new MediaElementListModel();
        public MediaElementListModel CurrentContentsList
        {
            get { return this.selectedContentsListModel; }
        }

        /// <summary>
        /// 자동 백업 리스트
        /// </summary>
        private TransferElementListModel autoBackupList = new TransferElementListModel();
        /// <summary>
        /// The setter swaps the list without raising any event; LoadAutoBackupList publishes
        /// whatever instance is current at that moment.
        /// </summary>
        public TransferElementListModel AutoBackupList
        {
            get { return this.autoBackupList; }
            set { this.autoBackupList = value; }
        }

        /// <summary>
        /// 전송 리스트
        /// </summary>
        private TransferElementListModel transferList = new TransferElementListModel();
        /// <summary>
        /// Like AutoBackupList, replacing it raises nothing until LoadTransferList is called.
        /// </summary>
        public TransferElementListModel TransferList
        {
            get { return this.transferList; }
            set { this.transferList = value; }
        }

        private bool isContentsMode = false;
        public bool IsContentsMode
        {
            get { return this.isContentsMode; }
            // Each assignment calls SaveContentsScreenHistory and then raises ScreenModeChanged,
            // even when the value is unchanged.
            set
            {
                this.isContentsMode = value;

                SaveContentsScreenHistory();

                this.NotifyScreenModeChanged("IsContentsMode");     
            }
        }

        private void SaveContentsScreenHistory()
        {
        }

        private string statusDisplayText = string.Empty;
        public string StatusDisplayText
        {
            get
            {
                return this.statusDisplayText;
            }
            // Every assignment raises StatusDisplayTextChanged, including repeats of the same
            // text, which CMD_LoadMainLiraryContents relies on.
            set
            {
                this.statusDisplayText = value;
                NotifyStatusDisplayTextChanged("StatusDisplayText");
            }
        }



        /// <summary>
        /// Starts at the local share-folder view, which GetSelectedDevice maps to the local PC
        /// server rather than the remote selection.
        /// </summary>
        private EContentsListType currnetListType = EContentsListType.InMyPCShareShareFolder;
        public EContentsListType CurrnetListType
        {
            get
            {
                return this.currnetListType;
            }
            // Raises CurrentListChanged on every assignment, with no equality check.
            set
            {
                this.currnetListType = value;
                this.NotifyCurrentListChanged("CurrnetListType");
            }
        }

        private EContentsDepth currentDepth;
        public EContentsDepth CurrentDepth
        {
            get
            {
                return this.currentDepth;
            }
            set
            {
                this.currentDepth = value;
                this.NotifyCurrentDepthChanged("CurrentDepth");
            }
        }


        /// <summary>
        /// Updated by SetCurrentContents, which clears IsChangeReady and copies the selected
        /// playlist's ID into it.
        /// </summary>
        private CurrentContentsMode currentContentsModeInfo = new CurrentContentsMode();
        public CurrentContentsMode CurrentContentsModeInfo
        {
            get
            {
                return this.currentContentsModeInfo;
            }
        }



        #region discovery
        /// <summary>
        /// Delay in milliseconds between timer retries while waiting for the local server; it is
        /// used both when the timer starts and when it restarts.
        /// </summary>
        private int discoveryInterval = 5000;//5 seconds
        /// <summary>
        /// One-shot retry timer: RefreshDmsList sets AutoReset to false, so StopTimer_Elapsed must
        /// restart it after each tick, and StopDiscovery closes it and replaces it with a new one.
        /// </summary>
        private System.Timers.Timer StopTimer = new System.Timers.Timer();
        /// <summary>
        /// Retry counter for local-server discovery; it is 1 at start, and a value above 1 tells
        /// AddDMSElement that at least one timer retry has already happened.
        /// </summary>
        private int tryCnt = 1;

        public DBContentsDataLoader ContentsLoader = new DBContentsDataLoader();

        /// <summary>
        /// Static lock that serializes the discovery callbacks, the retry timer and the changes
        /// they make to the server lists.
        /// </summary>
        static object xlock = new object();

        DLNA.Controller.Server.ServerObserver ServerController;
     

        private ContentsMainModel()
        {
            // The user agent sent with discovery; SetServerControllerName later rebuilds it with a
            // chosen name in place of the bracketed part.
            ServerController = new XDenyServerObserver("DLNADOC/1.50 SEC_HHP_[PC]ALLSHARE/1.0  MS-DeviceCaps/1024");
            ServerController.DeviceDiscovered += new EventHandler<DLNA.DeviceDiscoveredEventArgs>(ServerController_DeviceDiscovered);
            ServerController.DeviceLeaved += new EventHandler<DLNA.DeviceLeavedEventArgs>(ServerController_DeviceLeaved);
       }

        /// <summary>
        /// Removes a departing server under xlock; announcements for unknown UDNs are ignored, and
        /// any exception is written to the console instead of reaching the observer.
        /// </summary>
        void ServerController_DeviceLeaved(object sender, DLNA.DeviceLeavedEventArgs e)
        {
            try
            {
                DLNA.DMS dms = e.Device as DLNA.DMS;
                DMSElementModel dmsElement;

                lock (xlock)
                {
                    dmsElement = this.GetDMSElementByUDN(dms.UDN);
                    if (dmsElement == null)
                    {
                        return;
                    }

                    // The element is detached from every list and playlist before it is disposed,
                    // so no listener receives a disposed element.
                    this.RemoveDMSElement(dmsElement);
                    dmsElement.Dispose();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fail to Remove DMS Element " + ex.ToString());
            }
        }

        /// <summary>
        /// Handles only DMS devices; other device kinds are dropped before the lock is taken, and
        /// failures while building the element are written to the console.
        /// </summary>
        void ServerController_DeviceDiscovered(object sender, DLNA.DeviceDiscoveredEventArgs e)
        {
            try
            { 
                DLNA.DMS dms = e.Device as DLNA.DMS;
                if (dms == null)
                {
                    return;
                }

                lock (xlock)
                {
                    this.AddDMSElement(dms);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fail to Create DMS Element " + ex.ToString());
            }
        }

        /// <summary>
        /// Each tick increments tryCnt until the local server exists. Starting at 1, the second
        /// tick makes it 3 and clears the discovering flag early, and the 23rd tick, about 115
        /// seconds after start, makes it 24 and ends discovery. In between, each tick sends another
        /// discovery request and re-arms the timer.
        /// </summary>
        private void StopTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (xlock)
            {
                // Runs under xlock so this check cannot interleave with AddDMSElement setting the
                // local server.
                if (this.myPCDMSModel == null)
                {
                    this.tryCnt++;
                    if (tryCnt == 3)
                    {
                        MyDMSServiceHelper.Instance.DiscoveringMyDMS(false);
                    }

                    if (tryCnt == 24)
                    {
                        StopDiscovery();
                    }
                    else
                    {
                        this.ServerController.Discover();

                        StopTimer.Interval = this.discoveryInterval;
                        StopTimer.Start();
                    }
                }
                else
                {
                    // The local server appeared since the last tick, so retries are no longer
                    // needed.
                    StopDiscovery();
                }
            }
        }
        
        /// <summary>
        /// Clears the discovering flag and halts the retry timer. tryCnt goes back to 1 only inside
        /// the null check, and the closed timer is replaced by a fresh one for RefreshDmsList.
        /// </summary>
        private void StopDiscovery()
        {
            MyDMSServiceHelper.Instance.DiscoveringMyDMS(false);
            if (StopTimer != null)
            {
                StopTimer.Stop();
                StopTimer.Close();
                StopTimer = new System.Timers.Timer();
                this.tryCnt = 1;
            }
        }

        /// <summary>
        /// Time of the last accepted refresh, used to throttle rapid repeats.
        /// </summary>
        DateTime lastRefreshTime = DateTime.MinValue;
        /// <summary>
        /// Asks the server list and the observer to rediscover servers. With initialize set, it
        /// also raises the discovering flag and arms the retry timer; otherwise it clears the flag
        /// at once.
        /// </summary>
        public void RefreshDmsList(bool initialize)
        {
            DateTime now = DateTime.Now;
            // Skips calls that come too quickly. With a last refresh at 10:15:20, a call at
            // 10:15:23 returns here, while a call at 10:15:25 or one in another minute or hour
            // goes ahead.
            if(now.Hour == this.lastRefreshTime.Hour && now.Minute == this.lastRefreshTime.Minute && now.Second < this.lastRefreshTime.Second + 5)
            {
                return;
            }
            this.lastRefreshTime = now;

            DMSListM.RefreshDMSList();
            this.ServerController.Discover(); //DMSServer Discover
            if (initialize)
            {
                MyDMSServiceHelper.Instance.DiscoveringMyDMS(true);
                try
                {
                    this.tryCnt = 1;
                    // Attaches the tick handler to the current timer; StopDiscovery replaces the
                    // timer, so the next initializing refresh attaches to a fresh one.
                    this.StopTimer.Elapsed += new ElapsedEventHandler(StopTimer_Elapsed);
                    this.StopTimer.AutoReset = false;
                    this.StopTimer.Interval = this.discoveryInterval;
                    this.StopTimer.Start();
                }
                catch
                {
                    // If arming the timer fails, the discovering flag is cleared so it does not
                    // stay set with no timer to clear it.
                    MyDMSServiceHelper.Instance.DiscoveringMyDMS(false);
                }
            }
            else
            {
                MyDMSServiceHelper.Instance.DiscoveringMyDMS(false);
            }
        }
        #endregion


        #region Singleton

        private static ContentsMainModel instance = null;

        /// <summary>
        /// Creates the instance on first access; the lock keeps two threads from both constructing
        /// one, and the constructor also builds and subscribes the server observer.
        /// </summary>
        public static ContentsMainModel Instance
        {
            get
            {
                lock (typeof(ContentsMainModel))
                {
                    if (instance == null)
                    {
                        instance = new ContentsMainModel();
                    }
                    return instance;
                }
            }
        }



        #endregion

        #region Event Defines
        [field: NonSerialized]
        public event OnMyDMSUpdated MyDMSUpdated;
        /// <summary>
        /// Raises MyDMSUpdated while holding the model's own monitor, so concurrent notifications
        /// are delivered one at a time.
        /// </summary>
        public void NotifyMyDMSUpdated(UpdateType updateType)
        {
            lock (this)
            {
                if (this.MyDMSUpdated != null)
                {
                    this.MyDMSUpdated(this, updateType);
                }
            }
        }

        [field: NonSerialized]
        public event OnRefreshTransferList RefreshTransferList;
        /// <summary>
        /// Publishes the given transfer list to subscribers under the model's monitor;
        /// LoadAutoBackupList and LoadTransferList choose which list is sent.
        /// </summary>
        public void NotifyRefreshTransferList(TransferElementListModel transferList)
        {
            lock (this)
            {
                if (this.RefreshTransferList != null)
                {
                    this.RefreshTransferList(this, transferList);
                }
            }
        }

        [field: NonSerialized]
        public event OnRefreshContentsList RefreshPlayList;
        /// <summary>
        /// Full refresh: it copies CurrentContentsList into a new model, so subscribers and the
        /// thumbnail thread iterate a snapshot while the live list can be cleared. Of the argument,
        /// only its current folder is used, and it is applied only when non-empty. Thumbnail
        /// loading then restarts on the snapshot for every list type.
        /// </summary>
        public void RefreshPlayListEventRaise(MediaElementListModel selectedContents, bool triggerUI)
        {//전체 번경.
            lock (CurrentContentsList)
            {
                MediaElementListModel refreshLibraryModel = new MediaElementListModel();

                refreshLibraryModel.AddRange(this.CurrentContentsList);

                if (selectedContents.CurrentFolder.Count > 0)
                {
                    refreshLibraryModel.SetCurrentFolder(selectedContents.CurrentFolder);
                }

                if (this.RefreshPlayList != null)
                    this.RefreshPlayList(this, refreshLibraryModel, triggerUI);

                this.LoadThumbnailsFromMainLibrary(refreshLibraryModel);
            }
        }

        [field: NonSerialized]
        public event OnRefreshSelectedContentsList RefreshSelectedContentsList;
        /// <summary>
        /// Partial refresh after items are appended: subscribers get a copy of only the new items,
        /// and thumbnails are fetched only while one of the three main library lists is shown.
        /// </summary>
        public void RefreshSelectedContentsListEventRaise(MediaElementListModel selectedContents)
        { //추가 또는 폴더열기.
            lock (selectedContents)
            {
                MediaElementListModel refreshLibraryModel = new MediaElementListModel();
                refreshLibraryModel.AddRange(selectedContents);

                if (this.RefreshSelectedContentsList != null)
                    this.RefreshSelectedContentsList(this, refreshLibraryModel);

                switch (this.CurrnetListType)
                {
                    case EContentsListType.MainVideo:
                    case EContentsListType.MainPhoto:
                    case EContentsListType.MainAudio:
                        this.LoadThumbnailsFromMainLibrary(refreshLibraryModel);
                        break;
                }
            }
        }

        [field: NonSerialized]
        public event OnPropertyChanged LibraryPropertyChanged;
        /// <summary>
        /// Unlike the notifiers above, this and the following notifiers take no lock before
        /// invoking their event.
        /// </summary>
        public void NotifyLibraryPropertyChanged(string propertyName)
        {
            if (this.LibraryPropertyChanged != null)
            {
                LibraryPropertyChanged(this, propertyName);
            }
        }

        private bool isUpdatedItems = false;
        /// <summary>
        /// Each set raises LibraryPropertyChanged, so CMD_LoadMainLiraryContents only writes false
        /// when the flag is currently true.
        /// </summary>
        public bool IsUpdatedItems
        {
            get { return this.isUpdatedItems; }
            set
            {
                this.isUpdatedItems = value;
                this.NotifyLibraryPropertyChanged("IsUpdatedItems");
            }
        }

        [field: NonSerialized]
        public event OnPropertyChanged ContentsListSearchCompleted;
        public void NotifyContentsListSearchCompleted()
        {
            if (this.ContentsListSearchCompleted != null)
            {
                // Sends an empty property name, since the event only signals completion.
                this.ContentsListSearchCompleted(this, string.Empty);
            }
        }

        [field: NonSerialized]
        public event OnPropertyChanged ScreenModeChanged;
        public void NotifyScreenModeChanged(string propertyName)
        {
            if (this.ScreenModeChanged != null)
            {
                ScreenModeChanged(this, propertyName);
            }
        }

        [field: NonSerialized]
        public event OnCurrentListChanged CurrentListChanged;
        public void NotifyCurrentListChanged(string propertyName)
        {
            if (this.CurrentListChanged != null)
            {
                this.CurrentListChanged(this, propertyName);
            }
        }

        [field: NonSerialized]
        public event OnPropertyChanged CurrentDepthChanged;
        public void NotifyCurrentDepthChanged(string propertyName)
        {
            if (this.CurrentDepthChanged != null)
            {
                this.CurrentDepthChanged(this, propertyName);
            }
        }

        [field: NonSerialized]
        public event OnPropertyChanged StatusDisplayTextChanged;
        public void NotifyStatusDisplayTextChanged(string propertyName)
        {
            if (this.StatusDisplayTextChanged != null)
            {
                this.StatusDisplayTextChanged(this, propertyName);
            }
        }

        [field: NonSerialized]
        public event OnPropertyChanged MyPCDMSAdded;
        public void NotifyMyPCDMSAdded()
        {
            if (this.MyPCDMSAdded != null)
            {
                // Sends an empty property name; subscribers read MyPCDMSModel themselves.
                this.MyPCDMSAdded(this, "");
            }
        }
        #endregion


        #region Init
        /// <summary>
        /// Adds the two fixed playlists before PlayListXMLConverter loads saved playlists, so those
        /// fixed entries exist when the stored data is read.
        /// </summary>
        public void Initialize()
        {
            playListM.AddPlayListItem(new PlayListItemModel(EPlayListType.OftenPlayed.ToString(), EPlayListType.OftenPlayed, Common.Resources.Res.ASH_Content_PlayList_MostlyPlayed));
            playListM.AddPlayListItem(new PlayListItemModel(EPlayListType.RecentlyPlayed.ToString(), EPlayListType.RecentlyPlayed, Common.Resources.Res.ASH_Content_PlayList_RecentlyPlayed));
            PlayListXMLConverter converter = new PlayListXMLConverter();
            converter.LoadPlayList();
        }

        /// <summary>
        /// Clears the subscribers of most events, unsubscribes from the observer and disposes it;
        /// the model cannot discover servers again afterwards.
        /// </summary>
        public void Dispose()
        {
            this.RefreshTransferList = null;
            this.RefreshPlayList = null;

            this.LibraryPropertyChanged = null;
            this.ScreenModeChanged = null;
            this.CurrentListChanged = null;
            this.CurrentDepthChanged = null;
            // Removing a newly created delegate works because delegates compare equal by target
            // and method, so this detaches the handler added in the constructor.
            ServerController.DeviceDiscovered -= new EventHandler<DLNA.DeviceDiscoveredEventArgs>(ServerController_DeviceDiscovered);
            ServerController.DeviceLeaved -= new EventHandler<DLNA.DeviceLeavedEventArgs>(ServerController_DeviceLeaved);

            ServerController.Dispose();
        }
        #endregion //Init

        #region Public Method
        /// <summary>
        /// Replaces the current list with all items of one media type from the database. List types
        /// other than audio, photo and video return before any state changes beyond resetting
        /// IsUpdatedItems.
        /// </summary>
        public void CMD_LoadMainLiraryContents(EContentsListType listType)
        {
            if (this.IsUpdatedItems == true)
                this.IsUpdatedItems = false;

            MediaElementListModel selectedContents = null;
            switch (listType)
            {
                case EContentsListType.MainAudio:
                    selectedContents = ContentsLoader.LoadAudioContentsFromDB();
                    break;
                case EContentsListType.MainPhoto:
                    selectedContents = ContentsLoader.LoadImageContentsFromDB();
                    break;
                case EContentsListType.MainVideo:
                    selectedContents = ContentsLoader.LoadVideoContentsFromDB();
                    break;
                default:
                    return;
            }

            if (selectedContents != null)
                this.LoadMainLiraryContents(selectedContents);

            // Runs even when the loader returned null, so the list type still switches.
            this.SetCurrentContents(listType);

            // Writing an empty string and then the old text raises StatusDisplayTextChanged twice,
            // so listeners redraw the status text even though its value is unchanged.
            if (listType == EContentsListType.MainAudio || listType == EContentsListType.MainPhoto || listType == default(EContentsListType))
            {
                string text = this.StatusDisplayText;
                this.StatusDisplayText = string.Empty;
                this.StatusDisplayText = text;
            }
        }

        /// <summary>
        /// Routes through SetSelectedContentsList, which clears the current list first, so this
        /// replaces rather than appends.
        /// </summary>
        public void LoadMainLiraryContents(MediaElementListModel selectedContents)
        {
            this.SetSelectedContentsList((IEnumerable<MediaElementModel>)selectedContents);
        }

        /// <summary>
        /// Unlike the single-argument overload, this appends one server's items of the given type
        /// to the current list and leaves the list type and IsUpdatedItems as they are.
        /// </summary>
        public void CMD_LoadMainLiraryContents(EContentsListType listType, string devicdUDN)
        {
            MediaElementListModel selectedContents = null;
            switch (listType)
            {
                case EContentsListType.MainAudio:
                    selectedContents = ContentsLoader.LoadAudioContentsFromDB(devicdUDN);
                    break;
                case EContentsListType.MainPhoto:
                    selectedContents = ContentsLoader.LoadImageContentsFromDB(devicdUDN);
                    break;
                case EContentsListType.MainVideo:
                    selectedContents = ContentsLoader.LoadVideoContentsFromDB(devicdUDN);
                    break;
                default:
                    return;
            }

            if (selectedContents != null)
            {
                this.AddSelectedContentsList(selectedContents);
            }
        }

        public void LoadAutoBackupList()
        {
            // The thumbnail worker is stopped before the view switches to transfer items, which
            // have no thumbnail pass.
            this.AbortLoadThumbnailThread();
            this.NotifyRefreshTransferList(AutoBackupList);
        }

        public void LoadTransferList()
        {
            this.AbortLoadThumbnailThread();
            this.NotifyRefreshTransferList(TransferList);
        }

        /// <summary>
        /// Does nothing unless a playlist is selected; otherwise the selected playlist's media
        /// replace the current list.
        /// </summary>
        public void LoadSelectedPlayList()
        {
            if (this.playListM.SelectedPlayListItem == null)
                return;

            this.SetSelectedContentsList((IEnumerable<MediaElementModel>)playListM.SelectedPlayListItem.MediaList);
        }

        public void RefreshContents(bool triggerUI)
        {
            // Raises a full refresh of the current list, which also restarts thumbnail loading.
            this.RefreshPlayListEventRaise(CurrentContentsList, triggerUI);
        }

        /// <summary>
        /// 콘텐츠 리스트 설정
        /// </summary>
        /// <param name="selectedContents"></param>
        public void SetSelectedContentsList(IEnumerable<MediaElementModel> selectedContents)
        {
            // Passes no folders, so the cleared list keeps an empty current folder.
            this.SetSelectedContentsList(selectedContents, null);
        }

        /// <summary>
        /// Order matters: the thumbnail worker is joined before the list is cleared and refilled,
        /// and the refresh event raised last starts a new worker on a copy of the new contents.
        /// </summary>
        public void SetSelectedContentsList(IEnumerable<MediaElementModel> selectedContents, IEnumerable<FolderElementModel> currentFolders)
        {
            this.AbortLoadThumbnailThread();

            this.LockClearWithThumbnail();

            this.CurrentContentsList.AddRange(selectedContents);

            if (currentFolders != null)
            {
                this.CurrentContentsList.SetCurrentFolder(currentFolders);
            }

            this.RefreshPlayListEventRaise(this.CurrentContentsList, true);
        }

        /// <summary>
        /// Appends without clearing; subscribers receive only the new items through
        /// RefreshSelectedContentsList.
        /// </summary>
        public void AddSelectedContentsList(MediaElementListModel selectedContents)
        {
            this.AbortLoadThumbnailThread();

            this.CurrentContentsList.AddRange(selectedContents);

            this.RefreshSelectedContentsListEventRaise(selectedContents);
        }

        /// <summary>
        /// Drops the group selection and clears IsChangeReady before switching the list type,
        /// because the type change raises CurrentListChanged to listeners.
        /// </summary>
        public void SetCurrentContents(EContentsListType eContentsListType)
        {
            this.CurrentContentsList.SelectedGroup = null;
            this.currentContentsModeInfo.IsChangeReady = false;

            this.CurrnetListType = eContentsListType;

            // With no playlist selected, the previous list ID is kept.
            if (playListM.SelectedPlayListItem != null)
                this.currentContentsModeInfo.CurrnetListID = this.playListM.SelectedPlayListItem.PlayListID;
        }

        /// <summary>
        /// Stores the device flag before switching, so CurrentListChanged listeners already see the
        /// new value.
        /// </summary>
        public void SetCurrentContents(EContentsListType eContentsListType, bool isDeviceSelected)
        {
            this.IsDeviceSelected = isDeviceSelected;

            this.SetCurrentContents(eContentsListType);

        }

        public void SetSelectedDevice(String deviceUDN)
        {
            this.DMSListM.SetSelectedDevice(deviceUDN);
        }

        /// <summary>
        /// Walks the current list and every playlist's media, and asks each item from the given
        /// server to check its connection and refresh its address. Each collection is locked
        /// separately, so a list can change between the two passes.
        /// </summary>
        public void CheckOnDMSAdded(String deviceUDN)
        {
            lock (CurrentContentsList)
            {
                foreach (MediaElementModel element in CurrentContentsList)
                {
                    if (element.DeviceUDN.Equals(deviceUDN))
                    {
                        element.CheckConnectedAndUpdateIPAddress();
                    }
                }
            }

            lock (PlayListM)
            {
                foreach (PlayListItemModel playListElement in PlayListM.PlayListMap.Values)
                {
                    foreach (MediaElementModel element in playListElement.MediaList)
                    {
                        if (element.DeviceUDN.Equals(deviceUDN))
                        {
                            element.CheckConnectedAndUpdateIPAddress();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks every item from the given server as disconnected in the current list and in every
        /// playlist; the items themselves are kept.
        /// </summary>
        public void CheckOnDMSRemoved(String deviceUDN)
        {
            lock (CurrentContentsList)
            {
                foreach (MediaElementModel element in CurrentContentsList)
                {
                    if (element.DeviceUDN.Equals(deviceUDN))
                    {
                        element.IsConnected = false;
                    }
                }
            }

            lock (PlayListM)
            {
                foreach (PlayListItemModel playListElement in PlayListM.PlayListMap.Values)
                {
                    foreach (MediaElementModel element in playListElement.MediaList)
                    {
                        if (element.DeviceUDN.Equals(deviceUDN))
                        {
                            element.IsConnected = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the selection, the items and the current folder under the list's own lock, the
        /// same lock the refresh methods use while copying.
        /// </summary>
        public void LockClearWithThumbnail()
        {
            lock (CurrentContentsList)
            {
                CurrentContentsList.ClearSelectedList();
                CurrentContentsList.Clear();
                CurrentContentsList.CurrentFolder.Clear();
            }
        }

        /// <summary>
        /// Asks a running worker to stop and blocks until it exits. The worker checks the flag
        /// between items and after each load, so the wait lasts at most one thumbnail fetch; in
        /// every case the field ends up null.
        /// </summary>
        public void AbortLoadThumbnailThread()
        {
            if (LoadThumbnailThread != null && LoadThumbnailThread.IsAlive)
            {
                this.exitThread = true;
                LoadThumbnailThread.Join();
                LoadThumbnailThread = null;
            }
            else
            {
                LoadThumbnailThread = null;
            }
        }

        /// <summary>
        /// Always stops the previous worker, even for an empty list, so an empty refresh also ends
        /// thumbnail loading. The new thread is marked background, so it does not keep the process
        /// alive.
        /// </summary>
        public void LoadThumbnailsFromMainLibrary(MediaElementListModel list)
        {
            this.AbortLoadThumbnailThread();

            if (list.Count == 0)
                return;

            this.exitThread = false;
            this.LoadThumbnailThread = new Thread(LoadThumbnailThreadProc);
            this.LoadThumbnailThread.IsBackground = true;
            LoadThumbnailThread.Start(list);
        }

        /// <summary>
        /// Fetches thumbnails only for items that have none yet and do have a URI. The first
        /// exception is logged and ends the whole pass, so later items stay without thumbnails.
        /// </summary>
        private void LoadThumbnailThreadProc(object arg)
        {
            MediaElementListModel list = arg as MediaElementListModel;

            foreach (MediaElementModel elementModel in list)
            {
                if (this.exitThread == true)
                    break;

                if (elementModel.Thumbnail == null &&
                    string.IsNullOrEmpty(elementModel.ThumbnailUri) == false)
                {
                    try
                    {
                        elementModel.LoadThumbnail(true);


                        if (this.exitThread == true)
                            return;
                    }
                    catch (Exception e)
                    {
                        AllShareLogger.OutputDebugString("ThumbnailThreadProc Error: " + e.ToString());
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the local server first and then the remote list; it returns null when neither has
        /// the UDN.
        /// </summary>
        public DMSElementModel GetDMSElementByUDN(String deviceUDN)
        {
            if (this.MyPCDMSModel != null && this.MyPCDMSModel.DeviceUDN.Equals(deviceUDN))
            {
                return this.MyPCDMSModel;
            }

            return this.DMSListM.GetDMSElementByUDN(deviceUDN);
        }

        /// <summary>
        /// Classifies a newly seen server. Without a local UDN from MyDMSServiceHelper nothing is
        /// added; a matching UDN becomes the local server, and any other server goes to the remote
        /// list.
        /// </summary>
        public void AddDMSElement(DLNA.DMS dms)
        {
            string udn = MyDMSServiceHelper.Instance.GetUDN();
            
            if (String.IsNullOrEmpty(udn))
            {
                AllShareLogger.OutputDebugString("UDN for My PC DMS has not been set");
                return;
            }

            if (udn.Equals(dms.UDN))
            {
                // Repeat announcements of the local server are ignored once it exists.
                if (this.myPCDMSModel != null)
                {
                    return;
                }
                // Announcements whose base URL contains the loopback address are skipped, so the
                // local server is only built from one with a network-reachable URL.
                if (dms.BaseURL.Contains("127.0.0.1"))
                {
                    return;
                }

                this.myPCDMSModel = new MyPCDMSElementModel(dms);
                
                // A value above 1 means at least one timer retry happened before the local server
                // appeared, so the renderer list is refreshed as well.
                if (tryCnt > 1)
                {
                    PlayerMainModel.Instance.RefreshRendererList();
                }
                // Ends retries before the notifications go out, since the wait for the local
                // server is over.
                StopDiscovery();

                this.NotifyMyPCDMSAdded();
                this.ManagedDMSListM.AddDMSElement(myPCDMSModel);
                this.ManagedDMSListM.OnDMSDeviceAdded(myPCDMSModel);
                this.ProcessOnDMSAdded(myPCDMSModel);

                AllShareLogger.OutputDebugString("[My DMS] " 
                    + myPCDMSModel.UserAgent
                    + ":" + myPCDMSModel.DeviceUDN
                    + " discovered");
            }
            else
            {

                DMSElementModel dmsElement = new DMSElementModel(dms);

                // Listeners are notified only when the list reports that the element was actually
                // added.
                bool isAdded = this.DMSListM.AddDMSElement(dmsElement);    
                if (isAdded == true)
                {
                    this.ManagedDMSListM.OnDMSDeviceAdded(dmsElement);
                    this.ProcessOnDMSAdded(dmsElement);
                }
            }

        }

        /// <summary>
        /// Matches the local server by UDN, notifies listeners, then disposes it and clears the
        /// field so a later announcement can create it again; any other server is removed from the
        /// remote list.
        /// </summary>
        public void RemoveDMSElement(DMSElementModel dmsElement)
        {
            if (this.myPCDMSModel != null &&
                this.myPCDMSModel.DeviceUDN.Equals(dmsElement.DeviceUDN))
            {
                this.ManagedDMSListM.OnDMSDeviceRemoved(myPCDMSModel);
                this.ProcessOnDMSRemoved(myPCDMSModel);

                this.myPCDMSModel.Dispose();
                this.myPCDMSModel = null;
            }
            else
            {
                this.DMSListM.RemoveDMSElement(dmsElement);
                this.ManagedDMSListM.OnDMSDeviceRemoved(dmsElement);                
                this.ProcessOnDMSRemoved(dmsElement);
            }
        }

        /// <summary>
        /// In the local share-folder view this returns the local server, which may be null; in
        /// every other view it returns the remote list's selection.
        /// </summary>
        public DMSElementModel GetSelectedDevice()
        {
            if (this.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
            {
                return this.MyPCDMSModel;
            }
            return this.DMSListM.SelectedDevice;
        }

        public DMSElementModel GetLocalDMS()
        {
            return this.MyPCDMSModel;
        }

        /// <summary>
        /// Reconnects matching items and informs the selected player. It adds a DeviceLibrary
        /// playlist keyed by the server's UDN, the same key ProcessOnDMSRemoved removes, and sets
        /// MyDMSisReady for the local server.
        /// </summary>
        private void ProcessOnDMSAdded(DMSElementModel element)
        {
            this.CheckOnDMSAdded(element.DeviceUDN);

            PlayerMainModel.Instance.SelectedPlayer.DMSConnected(element.DeviceUDN, element.FriendlyName);
            
            PlayListItemModel playList = new PlayListItemModel(element.DeviceUDN, EPlayListType.DeviceLibrary, element.FriendlyName);
            this.PlayListM.Add(playList);

            if (element.IsMyDMS)
            {
                PlayerMainModel.Instance.SettingInfo.MyDMSisReady = true;
            }

            MyDMSServiceHelper.Instance.LastAddedFolderName = string.Empty;
        }

        /// <summary>
        /// Reverses ProcessOnDMSAdded: items are marked disconnected, the player is told and the
        /// server's playlist is removed by UDN.
        /// </summary>
        private void ProcessOnDMSRemoved(DMSElementModel element)
        {
            this.CheckOnDMSRemoved(element.DeviceUDN);
            PlayerMainModel.Instance.SelectedPlayer.DMSDisconnected(element.DeviceUDN);
            this.PlayListM.Remove(element.DeviceUDN);

            if (element.IsMyDMS)
            {
                PlayerMainModel.Instance.SettingInfo.MyDMSisReady = false;
                // This can run on a discovery callback thread, so the sharing switch is changed on
                // the application's UI dispatcher; Invoke waits until that change is done.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    PlayerMainModel.Instance.SettingInfo.Share.IsServerOn = false;
                }));
            }
        }

        #endregion

        /// <summary>
        /// Clears the current-folder mark on both the local server's and the selected remote
        /// server's selected folder, skipping whichever is missing.
        /// </summary>
        internal void ResetIsCurrentFolder()
        {
            if (this.MyPCDMSModel != null && this.MyPCDMSModel.SelectedFolder != null)
            {
                this.MyPCDMSModel.SelectedFolder.IsCurrentFolder = false;
            }

            if (this.DMSList.SelectedDevice != null && this.DMSList.SelectedDevice.SelectedFolder != null)
            {
                this.DMSList.SelectedDevice.SelectedFolder.IsCurrentFolder = false;
            }
        }

        /// <summary>
        /// DMS Server name changed
        /// </summary>
        /// <param name="DMSName"></param>
        public void SetServerControllerName(string DMSName)
        {
            // Example: "Den" gives "DLNADOC/1.50 SEC_HHP_Den/1.0  MS-DeviceCaps/1024"; the new
            // user agent is used by discovery requests from then on.
            ServerController.UserAgent = string.Format("DLNADOC/1.50 SEC_HHP_{0}/1.0  MS-DeviceCaps/1024", DMSName);
        }
    }
}
