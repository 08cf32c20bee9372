/*
 * Tracks one upload or download run by the shared DlnaMediaTransfer manager and exposes its title,
 * sizes, status and progress, with change notices sent through the PropertyChanged event.
 * UploadStart or DownloadStart subscribes this element to the manager's three events and queues a
 * task whose UID is stored. Every subscribed element hears every task's events, so each handler
 * filters by that UID. The completion handler unsubscribes, sets the final status and updates
 * ContentsMainModel.Instance.TransferList. Dispose cancels unfinished tasks and unsubscribes,
 * except for AutoBackup items. RetryTrasfer resets the status and restarts in the direction chosen
 * by IsToMyPC.
 */
using System;
using System.Windows;
using DLNA.Net.Transfer;
using AllShareCore.Module;
using AllShareCore.Models.Event;
using System.Management;
using AllShareCore.Models;
using AllShareCore.Util;
using Common.Util;
using UI.Dialogs;
using UI.ViewUtil;

namespace AllShareCore.Models
{
    public class TransferElementModel : IDisposable
    {
        /// <summary>
        /// This initializer runs for every instance, including backup items, so
        /// ContentsMainModel.Instance.TransferList must already exist when any element is created.
        /// </summary>
        private DlnaMediaTransfer transfer = ContentsMainModel.Instance.TransferList.TransferMgr;
        /// <summary>
        /// Stays -1 until a task is queued; all three event handlers compare incoming UIDs against
        /// it.
        /// </summary>
        private int transferUID = -1;
        private ETransferType transferType;
        private string title = null;
        private AllShare.Media.MediaType mediaType = AllShare.Media.MediaType.UNKNOWN;
        private string sourceLocation = null;
        private string destinationLocation = null;
        private string destinationUDN = null;
        private long fileSize = 0;
        private long transferredSize = 0;
        private ETransferStatus transferStatus = ETransferStatus.TransferReady;
        private int transferProgress = 0;
        private bool isConnected = true;
        private bool isNotEnoughSpace = false;

        /// <summary>
        /// Chooses download versus upload in RetryTrasfer and is the only gate for the free-space
        /// check.
        /// </summary>
        public bool IsToMyPC { get; set; }
        public ETransferType TransferType
        {
            get
            {
                return this.transferType;
            }
            set
            {
                this.transferType = value;
            }
        }
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }
        public AllShare.Media.MediaType MediaType
        {
            get
            {
                return this.mediaType;
            }
            set
            {
                this.mediaType = value;
            }
        }
        public string SourceLocation
        {
            get
            {
                return this.sourceLocation;
            }
            set
            {
                this.sourceLocation = value;
            }
        }
        public string DestinationLocation
        {
            get
            {
                return this.destinationLocation;
            }
            set
            {
                this.destinationLocation = value;
            }
        }
        public string DestinationUDN
        {
            get
            {
                return this.destinationUDN;
            }
            set
            {
                this.destinationUDN = value;
            }
        }
        public string ContentsUri { get; set; }
        public string LocalFilePath { get; set; }

        public DLNA.Media.DlnaMedia SmpMedia { get; set; }

        public ETransferStatus TransferStatus
        {
            get
            {
                return this.transferStatus;
            }
            // Raises a notice on every assignment, even when the value is unchanged; progress
            // events therefore notify TransferStatus repeatedly.
            set
            {
                this.transferStatus = value;
                this.NotifyPropertyChanged("TransferStatus");
            }
        }

        /// <summary>
        /// Unlike the other sizes, FileSize raises no change notice.
        /// </summary>
        public long FileSize
        {
            get
            {
                return this.fileSize;
            }
            set
            {
                this.fileSize = value;
            }
        }
        public long TransferredSize
        {
            get
            {
                return this.transferredSize;
            }
            set
            {
                this.transferredSize = value;
                this.NotifyPropertyChanged("TransferredSize");
            }
        }
        public int TransferProgress
        {
            get
            {
                return this.transferProgress;
            }
            set
            {
                // Repeated progress events often carry the same percentage, and returning here
                // keeps them from sending redundant notices.
                if (this.transferProgress == value) return;
                this.transferProgress = value;
                this.NotifyPropertyChanged("TransferProgress");
            }
        }

        public bool IsNotEnoughSpace
        {
            get
            {
                return isNotEnoughSpace;
            }
            set
            {
                isNotEnoughSpace = value;
                this.NotifyPropertyChanged("IsNotEnoughSpace");
            }
        }

        public bool IsConnected
        {
            get
            {
                return this.isConnected; 
            }
            set 
            {
                this.isConnected = value;
                this.NotifyPropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// This only checks when IsToMyPC is true, and it measures the drive of LocalFilePath, or
        /// drive C: when that path has no drive letter. If free space is below FileSize, it shows
        /// a modal notice and returns true. The backing field is reset to false without raising
        /// PropertyChanged.
        /// </summary>
        protected bool CheckIsNotEnoughSpace()
        {
            this.isNotEnoughSpace = false;

            if (this.IsToMyPC == true)
            {
                // For example "D:\Media\a.mp4" has root "D:\" and becomes "D:". A null path or a
                // UNC root such as "\\server\share" fails the drive[1] == ':' test and falls back
                // to "c:".
                string drive = System.IO.Path.GetPathRoot(this.LocalFilePath);
                drive = (drive != null && drive.Length >= 2 && drive[1] == ':') ? drive.Substring(0, 2) : "c:";
                // WMI is queried for the Win32_LogicalDisk whose DeviceID is the two-character
                // drive; Get() loads its properties.
                ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + "\"");
                disk.Get();

                if (disk["FreeSpace"] != null)
                {
                    // WMI reports FreeSpace as an unsigned 64-bit value, so it is unboxed directly
                    // to ulong.
                    ulong FreeSpace = (ulong)disk["FreeSpace"];

                    AllShareLogger.OutputDebugString("Logical Disk FreeSpace = " + FreeSpace + " bytes");
                    if (FreeSpace < (ulong)this.FileSize)
                    {
                        ModalWindowFrame ownermodal = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, Common.Resources.Res.ASH_Content_VolumeLack, POPUPOPTION.OK, new DefaultPopupContent());
                        ownermodal.ShowDialog();
                        return true;
                    }
                }
            }
            return false;
        }

        public TransferElementModel()
        {
        }

        /// <summary>
        /// Copies the media element's data. IsToMyPC and LocalFilePath are left for the caller to
        /// set, and transferUID stays -1 until a start method runs.
        /// </summary>
        public TransferElementModel(MediaElementModel mediaElement, ETransferType transferType,
            string sourceLocation, string destLocation, string deviceUDN)
        {
            this.transferType = transferType;
            this.title      = mediaElement.Title;
            this.mediaType  = mediaElement.MediaElementType;
            this.sourceLocation     = sourceLocation;
            this.destinationLocation = destLocation;
            this.destinationUDN     = deviceUDN;
            this.ContentsUri = mediaElement.ContentUri;
            this.FileSize   = mediaElement.FileSize;
            this.IsConnected    = mediaElement.IsConnected;
            this.SmpMedia   = mediaElement.SMPMedia;
            this.TransferStatus = ETransferStatus.TransferReady;
        }

        public void Dispose()
        {
            // Backup items never subscribe to the manager, so there is nothing to cancel or remove
            // for them.
            if (this.transferType != ETransferType.AutoBackup)
            {
                if (this.TransferStatus != ETransferStatus.TransferCompleted)
                {
                    this.transfer.CancelTask(this.transferUID);
                }                
                // Removal works with new delegate instances because delegates compare equal by
                // target and method.
                this.transfer.TransferCompleted -= new EventHandler<TransferCompletedEventArgs>(this.transfer_TransferCompleted);
                this.transfer.TransferProgressChanged -= new EventHandler<TransferProgressChangedEventArgs>(this.transfer_TransferProgressChanged);
                this.transfer.TransferStarted -= new EventHandler<TransferStartedEventArgs>(this.transfer_TransferStarted);
            }
        }

        #region INotifyPropertyChaneg Member
        /// <summary>
        /// Uses the project's own OnPropertyChanged delegate, which passes the property name as a
        /// plain string.
        /// </summary>
        public event Event.OnPropertyChanged PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }
        #endregion

        void transfer_TransferCompleted(object sender, TransferCompletedEventArgs e)
		{
			// The manager is shared, so every subscribed element receives this event; only the
			// element owning the UID reacts.
			if(this.transferUID != e.UID)
				return;

            // Unsubscribing first stops a finished element from handling later events;
            // RetryTrasfer subscribes again through the start methods.
            this.transfer.TransferCompleted -= new EventHandler<TransferCompletedEventArgs>(this.transfer_TransferCompleted);
            this.transfer.TransferProgressChanged -= new EventHandler<TransferProgressChangedEventArgs>(this.transfer_TransferProgressChanged);
            this.transfer.TransferStarted -= new EventHandler<TransferStartedEventArgs>(this.transfer_TransferStarted);

            // Cancellation takes precedence over any error, and every error type ends as
            // TransferFailed.
            if (e.Canceled)
            {
                this.TransferStatus = ETransferStatus.TransferCancelled;
            }
            else if (e.Error != null)
            {
                if (e.Error is ArgumentException)
                {
                    this.TransferStatus = ETransferStatus.TransferFailed;
                }
                else if (e.Error is System.NotSupportedException)
                {
                    this.TransferStatus = ETransferStatus.TransferFailed;
                }
                else if (e.Error is UnauthorizedAccessException)
                {
                    this.TransferStatus = ETransferStatus.TransferFailed;
                }
                else 
                {
                    this.TransferStatus = ETransferStatus.TransferFailed;
                }
            }
            else
            {
                this.TransferStatus = ETransferStatus.TransferCompleted;
            }

            TransferElementListModel transferList = ContentsMainModel.Instance.TransferList;
            // The final status must be set before these list checks, since they inspect this
            // element's state.
            transferList.CheckAutoDelete(this);
            transferList.CheckExit();
            if (!transferList.ExistTransferingElement())
            {
                transferList.OnTransfering = false;
            }
		}
		void transfer_TransferProgressChanged(object sender, TransferProgressChangedEventArgs e)
		{
			if(this.transferUID != e.UID)
				return;

            // Every progress event rewrites the status and marks the list as transferring, so
            // progress arriving without a start event still shows as active.
            this.TransferStatus = ETransferStatus.Transfering;
            ContentsMainModel.Instance.TransferList.OnTransfering = true;
            this.TransferProgress = e.ProgressPercentage;
            this.TransferredSize = e.BytesTransfered;
		}
		       
        void transfer_TransferStarted(object sender, TransferStartedEventArgs e)
		{
			if(this.transferUID != e.UID)
				return;

            this.TransferStatus = ETransferStatus.Transfering;
            ContentsMainModel.Instance.TransferList.OnTransfering = true;
		}

        public void UploadStart()
        {
            // Without media nothing is subscribed or queued, so the element stays failed until it
            // is retried.
            if (this.SmpMedia == null)
            {
                this.TransferStatus = ETransferStatus.TransferFailed;
                AllShareLogger.OutputDebugString("SMP Media is null for Upload/Download media");
                return;
            }

            // Any exception from the server lookup, including a missing DMS element, leaves dms
            // null, and the task is still queued with it.
            DLNA.DMS dms = null;
            try
            {
                dms = ContentsMainModel.Instance.GetDMSElementByUDN(this.DestinationUDN).GetServer();
            }
            catch
            {
            }
            // Each call adds another subscription, matched by the removals in the completion
            // handler and in Dispose.
            this.transfer.TransferCompleted += new EventHandler<TransferCompletedEventArgs>(this.transfer_TransferCompleted);
            this.transfer.TransferProgressChanged += new EventHandler<TransferProgressChangedEventArgs>(this.transfer_TransferProgressChanged);
            this.transfer.TransferStarted += new EventHandler<TransferStartedEventArgs>(this.transfer_TransferStarted);
            // The source is the local file behind the media's original URL, resolved by
            // MyDMSServiceHelper, and the destination is DestinationUDN.
            this.transferUID = this.transfer.AddTransferTask(this.SmpMedia, this.DestinationUDN, MyDMSServiceHelper.Instance.GetLocalFilePath(this.SmpMedia.OriginalMedia.URL), dms);
        }

        public void DownloadStart()
        {
            if (this.SmpMedia == null)
            {
                this.TransferStatus = ETransferStatus.TransferFailed;
                AllShareLogger.OutputDebugString("SMP Media is null for Upload/Download media");
                return;
            }
            this.transfer.TransferCompleted += new EventHandler<TransferCompletedEventArgs>(this.transfer_TransferCompleted);
            this.transfer.TransferProgressChanged += new EventHandler<TransferProgressChangedEventArgs>(this.transfer_TransferProgressChanged);
            this.transfer.TransferStarted += new EventHandler<TransferStartedEventArgs>(this.transfer_TransferStarted);
            // Downloads write to LocalFilePath, which the caller must set beforehand.
            this.transferUID = this.transfer.AddTransferTask(this.SmpMedia, this.LocalFilePath);
        }

        public virtual void CancleTrasfer()
        {
            this.transfer.CancelTask(this.transferUID);
            // A user cancel is recorded as TransferFailed, not TransferCancelled.
            this.TransferStatus = ETransferStatus.TransferFailed;
        }        

        public virtual void RetryTrasfer()
        {
            // Resetting to Ready first means a null SmpMedia in the start method moves the status
            // straight back to Failed.
            this.TransferStatus = ETransferStatus.TransferReady;

            if (this.IsToMyPC)
            {
                this.DownloadStart();
            }
            else
            {
                this.UploadStart();
            }
        }
    }
}
