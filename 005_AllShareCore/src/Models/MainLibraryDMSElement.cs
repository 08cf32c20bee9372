/*
 * Represents a media server in the main library, copying identity and status from a
 * DMSElementModel and tracking its refresh progress. Each instance subscribes to
 * ContentsAggregator's refresh-status and download-progress events in its constructor and must
 * call Dispose to unsubscribe. Both handlers ignore events for other UDNs. A refresh-status change
 * updates ManagedDMSListM's building state and clears the progress counts on completion or
 * failure. A completed refresh also saves the managed element with that UDN and reloads the
 * visible main-library list. Download progress sets TotalCount and DownloadCount, and the latter
 * writes a "downloaded/total" text into ContentsMainModel.StatusDisplayText.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using AllShareCore.Models.Event;
using AllShareCore.Models.ContentsAggregation;
using AllShareCore.Util;
using AllShareCore.Util.XMLDataConverter;

namespace AllShareCore.Models
{
	/// <summary>
	///     MainLibraryDMSListModel class has MainLirbaryDMSElement
	/// </summary>
	public class MainLibraryDMSElement
	{
		#region private variable - may not belong to property
        /// <summary>
        /// Default display name until FriendlyName is assigned.
        /// </summary>
        private string friendlyName = "DMS";
        /// <summary>
        /// Starts empty so the first IPAddress assignment never marks the address as changed.
        /// </summary>
        private string ipAddr = "";

        /// <summary>
        /// Set to true by the IPAddress setter when a non-empty address is replaced by a different
        /// one. Nothing here resets it.
        /// </summary>
        public bool IsIPChanged;
        #endregion
        #region private variable - property
        private bool isConnected = false;
        private bool isAddedToLibrary = false;
        private bool isMyDMS = false;
        private string deviceIconUri;
        private BitmapSource deviceIcon;
        private EDeviceRefreshStatus deviceRefreshStatus = EDeviceRefreshStatus.NONE;
        private bool isNoQuestionLater = false;
		/// <summary>
		/// Stored and returned only; nothing here reads it.
		/// </summary>
		private bool forceRebuild = false;
        private long totalCount = 0;
        private long downloadCount = 0;        
        private bool isSearchSupport = false;
        #endregion
        #region variable - property
        public String FriendlyName
        {
            get { return this.friendlyName; }
            set
            {
                this.friendlyName = value;
                this.NotifyPropertyChanged("FriendlyName");
            }
        }

        public bool IsConnected
        {
            get { return this.isConnected; }
            set
            {
                this.isConnected = value;
                this.NotifyPropertyChanged("IsConnected");
            }
        }

        public bool IsAddedToLibrary
        {
            get { return this.isAddedToLibrary; }
            set
            {
                this.isAddedToLibrary = value;
                this.NotifyPropertyChanged("IsAddedToLibrary");
            }
        }

        public bool IsMyDMS
        {
            get { return this.isMyDMS; }
            set { this.isMyDMS = value; }
        }
        
        public String DeviceUDN { get; set; }

        public String DeviceIconUri
        {
            get { return this.deviceIconUri; }
            set { this.deviceIconUri = value; }
        }

        public BitmapSource DeviceIcon
        {
            get { return this.deviceIcon; }
            set
            {
                try
                {
                    // A null icon is stored. The CanFreeze access then throws, and the empty catch
                    // swallows it, so no DeviceIcon notification is raised. Freezing lets the
                    // image be used across threads.
                    this.deviceIcon = value;

                    if (this.deviceIcon.CanFreeze)
                    {
                        this.deviceIcon.Freeze();
                    }

                    this.NotifyPropertyChanged("DeviceIcon");
                }
                catch
                {
                }
            }
        }

        public String IPAddress
        {
            get { return this.ipAddr; }
            set
            {
                // Flags only a real change of a known address: going from "" to "A" leaves
                // IsIPChanged alone, while going from "A" to "B" sets it. The new value is stored
                // and announced either way.
                if (!string.IsNullOrEmpty(this.ipAddr) && !this.ipAddr.Equals(value))
                {
                    IsIPChanged = true;
                }
                this.ipAddr = value;
                this.NotifyPropertyChanged("IPAddress");
            }
        }

        public EDeviceRefreshStatus DeviceRefreshStatus
        {
            get { return deviceRefreshStatus; }
            set
            {
                // Raises DeviceRefreshPropertyChanged, not PropertyChanged, so listeners must
                // subscribe to that event to see status changes.
                deviceRefreshStatus = value;
                NotifyDeviceRefreshPropertyChanged("DeviceRefreshStatus");

                // The status text is cleared only once the file scan is complete. The COMPLETED
                // and FAILED branch below may write it again through DownloadCount.
                if (AllShareCore.Util.MyDMSServiceHelper.Instance.IsFileScanCompleted)
                    ContentsMainModel.Instance.StatusDisplayText = string.Empty;

                switch (value)
                {
                    case EDeviceRefreshStatus.ONBUILDING:
                        // ONBUILDING marks the whole managed list as categorizing. NONE changes
                        // nothing beyond the notification.
                        ContentsMainModel.Instance.ManagedDMSListM.IsOnContentsCategorizing = true;
                        break;
                    case EDeviceRefreshStatus.COMPLETED:
                    case EDeviceRefreshStatus.FAILED:
                        // The managed list rechecks its building state before this element's
                        // counts are zeroed. TotalCount is reset before DownloadCount, so the
                        // status text written by DownloadCount already sees this element's zero
                        // total.
                        ContentsMainModel.Instance.ManagedDMSListM.CheckMainLibraryBuildingStatus();
                        TotalCount = 0;
                        DownloadCount = 0;
                        break;
                }
            }
        }

        public bool IsNoQuestionLater
        {
            get { return this.isNoQuestionLater; }
            set { this.isNoQuestionLater = value; }
        }

        public int SystemUpdateID
        {
            get;
            set;
        }
        public bool ForceRebuild
        {
            get { return this.forceRebuild; }
            set
            {
                this.forceRebuild = value;
            }
        }

        public long TotalCount
        {
            get { return this.totalCount; }
            set
            {
                totalCount = value;
                this.NotifyPropertyChanged("TotalCount");
            }
        }

        public long DownloadCount
        {
            get { return this.downloadCount; }
            set
            {
                downloadCount = value;

                // Totals across the managed list, not just this element, so the text shows overall
                // progress.
                long allDownloadTotalCount = ContentsMainModel.Instance.ManagedDMSListM.GetTotalCount();
                long allDownloadCount = ContentsMainModel.Instance.ManagedDMSListM.GetDownloadCount();

                // For example, 12 downloaded of 40 gives "12/40". When the overall total is 0, the
                // existing text is left unchanged.
                if (allDownloadTotalCount > 0)
                    ContentsMainModel.Instance.StatusDisplayText = "" + allDownloadCount + "/" + allDownloadTotalCount;

                this.NotifyPropertyChanged("DownloadCount");
            }
        }

        public bool IsSearchSupport
        {
            get { return this.isSearchSupport; }
            set
            {
                this.isSearchSupport = value;
            }
        }

        public DLNA.DMS Server { get; set; }
        #endregion

        #region Constructor
         /// <summary>
         /// Subscribes without copying any device data, so DeviceUDN stays null until it is set.
         /// </summary>
         public MainLibraryDMSElement()
        {
            ContentsAggregator.Instance.OnRefreshStatusChanged += new ContentsAggregator.RefreshStatusChanged(aggregator_OnRefreshStatusChanged);
            ContentsAggregator.Instance.OnDownloadProgressed += new DownloadProgressed(aggregator_OnDownloadProgressed);
        }
         ///<summary>// Make MainLibraryDMSElement mapping DMSElementModel itemDMSElementModel
         ///Copy DMS info into MainLibraryDMSElement////
         /// </summary>
         public MainLibraryDMSElement(DMSElementModel dmsModel)
        {
            // Copies state through the property setters, which raise notifications, though no one
            // can be subscribed yet. Because ipAddr starts empty, IsIPChanged stays false here.
            this.Server = dmsModel.GetServer();
            this.FriendlyName = dmsModel.FriendlyName;
            this.DeviceUDN = dmsModel.DeviceUDN;
            this.DeviceIconUri = dmsModel.DeviceIconUri;
            this.DeviceIcon = dmsModel.DeviceIcon;
            this.IPAddress = dmsModel.IPAddress;
            this.IsConnected = dmsModel.IsConnected;
            this.IsMyDMS = dmsModel.IsMyDMS;
            this.SystemUpdateID = dmsModel.SystemUpdateID;
            this.IsSearchSupport = dmsModel.IsSearchSupport;

            // The subscriptions keep this instance reachable from ContentsAggregator.Instance
            // until Dispose runs.
            ContentsAggregator.Instance.OnRefreshStatusChanged += new ContentsAggregator.RefreshStatusChanged(aggregator_OnRefreshStatusChanged);
            ContentsAggregator.Instance.OnDownloadProgressed += new DownloadProgressed(aggregator_OnDownloadProgressed);
        }
        #endregion

        #region Dispose & Dispose Handler
        /// <summary>
        /// Removing a newly built delegate works because delegate equality compares the target
        /// object and the method. Each subscription is removed once per Dispose call.
        /// </summary>
        public void Dispose()
        {
            ContentsAggregator.Instance.OnRefreshStatusChanged -= new ContentsAggregator.RefreshStatusChanged(aggregator_OnRefreshStatusChanged);
            ContentsAggregator.Instance.OnDownloadProgressed -= new DownloadProgressed(aggregator_OnDownloadProgressed);
        }
        #endregion

        #region aggregator event handler

        private void aggregator_OnRefreshStatusChanged(object sender, string DeviceUDN, CADeviceRefreshStatus CARefreshStatus)
        {
            //Check if this dmsModel is my device
            if (DeviceUDN.Equals(this.DeviceUDN) != true) return;

            // Converts the status first, so the DeviceRefreshStatus side effects run before the
            // save and reload below.
            this.DeviceRefreshStatus = ConvertToEDeviceRefreshStatus(CARefreshStatus);

            if (CARefreshStatus == CADeviceRefreshStatus.COMPLETED)
            {
                ContentsMainModel.Instance.IsUpdatedItems = true;
                //Save MainLibraryDMSElement when refresh status completed
                MainLibraryDMSElement dms = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(DeviceUDN);
                // Saves the element held by ManagedDMSListM under this UDN, which may be a
                // different instance from this one.
                MainLibraryDMSListXMLConverter.SaveMainLibraryDMSElement(dms);

                EContentsListType type = ContentsMainModel.Instance.CurrnetListType;
                // The list is rebuilt only in contents mode and only when the current list type is
                // MainAudio, MainPhoto or InDeviceList.
                if (ContentsMainModel.Instance.IsContentsMode)
                {
                    if (type == EContentsListType.MainAudio || type == EContentsListType.MainPhoto || type == EContentsListType.InDeviceList)
                    {
                        ContentsMainModel.Instance.ContentsLoader.InitializeList();
                        ContentsMainModel.Instance.CMD_LoadMainLiraryContents(type);
                    }
                }
            }
        }

        //[2012.03.15][Backup] Download Progressed event handling
        private void aggregator_OnDownloadProgressed(String UDN, int count, int totalCnt)
        {
            // Compares with string ==, so events for other devices are ignored.
            if (this.DeviceUDN == UDN)
            {
                // Sets the total first so the status text built in the DownloadCount setter uses
                // the new total.
                this.TotalCount = totalCnt;
                this.DownloadCount = count;
            }
        }

        //2012.07.05 Get EDevice RefreshStatus from CADevice RefreshStatus
        private EDeviceRefreshStatus ConvertToEDeviceRefreshStatus(CADeviceRefreshStatus CARefreshStatus)
        {
            // STARTED maps to ONBUILDING. Any status not listed becomes NONE.
            switch (CARefreshStatus)
            {
                case CADeviceRefreshStatus.COMPLETED:
                    return EDeviceRefreshStatus.COMPLETED;
                case CADeviceRefreshStatus.STARTED:
                    return EDeviceRefreshStatus.ONBUILDING;
                case CADeviceRefreshStatus.FAILED:
                    return EDeviceRefreshStatus.FAILED;
                default :
                    return EDeviceRefreshStatus.NONE;
            }
        }
        #endregion

        #region public event method
        /// <summary>
        /// Raised only for DeviceRefreshStatus changes, separate from PropertyChanged.
        /// </summary>
        public event OnPropertyChanged DeviceRefreshPropertyChanged;

        public void NotifyDeviceRefreshPropertyChanged(String propertyName)
        {
            if (DeviceRefreshPropertyChanged == null)
                return;

            DeviceRefreshPropertyChanged(this, propertyName);
        }

        public event OnPropertyChanged PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, propertyName);
        }
        #endregion

    }
}
