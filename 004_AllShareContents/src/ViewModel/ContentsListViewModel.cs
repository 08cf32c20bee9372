/*
 * Exposes the state of the contents list to the view, reading most of it from the
 * ContentsMainModel and MyDMSServiceHelper singletons. The constructor builds the media and
 * transfer child view models and subscribes to model events, and OnDispose removes those same
 * handlers. Model events arrive in the two-argument OnPropertyChanged, which turns them into
 * change notifications for the dependent properties. A list type change, or IsLoading turning
 * false, recomputes IsShareContentsExists through CheckIsSharedContents. SetIsLoading maps a
 * device browse status onto IsLoading.
 */
using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareCore.Models;
using AllShareCore.Util;
using Common.Util;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Input;

namespace AllShareContents.ViewModel
{
    public class ContentsListViewModel : ViewModelBase
    {
        private bool hasSearchResult = false;
        private bool isLoading = false;
        /// <summary>
        /// Cached result of CheckIsSharedContents, refreshed when loading ends or the list type
        /// changes.
        /// </summary>
        private bool isShareContentsExists = false;

        /// <summary>
        /// Stored value is reported only while the list type is InDeviceList; for any other type
        /// the getter returns Collapsed whatever is stored here.
        /// </summary>
        private Visibility deviceInfoVisibility = Visibility.Collapsed;
        public Visibility DeviceInfoVisibility 
        {
            get
            {
                if (ContentsMainModel.Instance.CurrnetListType == EContentsListType.InDeviceList)
                {
                    return this.deviceInfoVisibility;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            set
            {
                // Compares against the stored field, not the getter's result, so a value set
                // outside InDeviceList is still kept and raises a notification.
                if (value == this.deviceInfoVisibility)
                {
                    return;
                }

                this.deviceInfoVisibility = value; 
                OnPropertyChanged("DeviceInfoVisibility");
            }
        }
        public bool IsSharedFolderExists
        {
            get
            {
                // Queries the helper on every read and is true when at least one sharing folder is
                // listed; no change notification is raised for this property here.
                ArrayList sharingFolderList = MyDMSServiceHelper.Instance.GetSharingFolderList();
                if (sharingFolderList.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool HasSearchResult
        {
            get
            {
                return hasSearchResult;
            }
            set
            {
                hasSearchResult = value;
                OnPropertyChanged("HasSearchResult");
            }
        }

        public int ScanProgressCount
        {
            get
            {
                // Read straight from the helper; the view learns of changes through
                // ScanProgressChanged, which the two-argument OnPropertyChanged forwards under
                // this name.
                return MyDMSServiceHelper.Instance.ScanProgressCount;
            }
        }

        public bool HasScanProgressCount
        {
            get
            {
                return MyDMSServiceHelper.Instance.HasScanProgressCount;
            }
        }

        public bool IsLoading
        {
            get
            {
                return this.isLoading;
            }
            set
            {
                // Only a real transition notifies, and only a change to false recomputes
                // IsShareContentsExists, so setting false twice recomputes once.
                if (this.isLoading != value) 
                {
                    this.isLoading = value;
                    OnPropertyChanged("IsLoading");

                    if (this.isLoading == false)
                    {
                        IsShareContentsExists = CheckIsSharedContents();
                    }
                }
            }
        }

        public bool IsShareContentsExists
        {
            get
            {
                return this.isShareContentsExists;
            }

            set
            {
                // Notifies on every set, even when the value is unchanged.
                this.isShareContentsExists = value;
                OnPropertyChanged("IsShareContentsExists");
            }
        }

        public bool IsMyDMS
        {
            get
            {
                if (CurrnetListType == EContentsListType.InMyPCShareShareFolder)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool OnContentsCategorizing
        {
            get
            {
                // True only on MainVideo, MainPhoto or MainAudio while the managed list model
                // reports categorizing; any other list type gives false.
                return ((CurrnetListType == EContentsListType.MainVideo) || (CurrnetListType == EContentsListType.MainPhoto) || (CurrnetListType == EContentsListType.MainAudio)) && ContentsMainModel.Instance.ManagedDMSListM.IsOnContentsCategorizing;
            }
        }

        public EContentsListType CurrnetListType
        {
            get
            {
                return ContentsMainModel.Instance.CurrnetListType;
            }
        }

        public string StatusDisplayText
        {
            get
            {
                return ContentsMainModel.Instance.StatusDisplayText;
            }
        }

        /// <summary>
        /// Built on first read of CMD_CancelLoading and reused afterwards.
        /// </summary>
        private RelayCommand cmd_CancelLoading;

        public ICommand CMD_CancelLoading
        {
            get
            {
                if (this.cmd_CancelLoading == null)
                {
                    this.cmd_CancelLoading = new RelayCommand((param) =>
                        {
                            COMMAND_CancelLoading();
                        });
                }
                return this.cmd_CancelLoading;
            }
        }

        public void COMMAND_CancelLoading()
        {
            // Going through the property setter lets a real change to false also recompute
            // IsShareContentsExists.
            IsLoading = false;
        }


        /// <summary>
        /// Created at construction, so DeviceInfo is non-null unless the setter is given null.
        /// </summary>
        private DeviceInfoViewModel _deviceInfo = new DeviceInfoViewModel();
        public DeviceInfoViewModel DeviceInfo
        {
            get { return _deviceInfo; }
            set
            {
                _deviceInfo = value;
                OnPropertyChanged("DeviceInfo");
            }
        }

        private MediaListViewModel _mediaListVM;
        public MediaListViewModel MediaListVM
        {
            get { return _mediaListVM; }
            set
            {
                _mediaListVM = value;
                OnPropertyChanged("MediaListVM");
            }
        }

        private TransferListViewModel _transferListVM;
        public TransferListViewModel TransferListVM
        {
            get { return _transferListVM; }
            set
            {
                _transferListVM = value;
                OnPropertyChanged("TransferListVM");
            }
        }

        public ContentsListViewModel()
        {
            MediaListVM = new MediaListViewModel();
            TransferListVM = new TransferListViewModel();

            // Both start and finish go to one handler that only re-raises OnContentsCategorizing,
            // whose getter reads the current state.
            ContentsMainModel.Instance.ManagedDMSListM.OnContentsCategorizingStarted += OnContentsCategorizingStateChanged;
            ContentsMainModel.Instance.ManagedDMSListM.OnContentsCategorizingFinished += OnContentsCategorizingStateChanged;
            // These three sources share the two-argument OnPropertyChanged, which filters by
            // property name.
            ContentsMainModel.Instance.CurrentListChanged += OnPropertyChanged;
            ContentsMainModel.Instance.StatusDisplayTextChanged += OnPropertyChanged;
            MyDMSServiceHelper.Instance.ScanProgressChanged += OnPropertyChanged;
        }

        protected override void OnDispose()
        {
            // Each handler added in the constructor is removed here; without this the singletons
            // keep referencing and calling this instance after disposal.
            ContentsMainModel.Instance.ManagedDMSListM.OnContentsCategorizingStarted -= OnContentsCategorizingStateChanged;
            ContentsMainModel.Instance.ManagedDMSListM.OnContentsCategorizingFinished -= OnContentsCategorizingStateChanged;
            ContentsMainModel.Instance.CurrentListChanged -= OnPropertyChanged;
            ContentsMainModel.Instance.StatusDisplayTextChanged -= OnPropertyChanged;
            MyDMSServiceHelper.Instance.ScanProgressChanged -= OnPropertyChanged;
        }


        /// <summary>
        /// The property name is ignored; the getter reads the state again.
        /// </summary>
        public void OnContentsCategorizingStateChanged(object sender, string propertyName)
        {
            OnPropertyChanged("OnContentsCategorizing");
        }

        public void OnPropertyChanged(object sender, string propertyName)
        {
            // A null propertyName throws NullReferenceException at this Equals call.
            if (propertyName.Equals("CurrnetListType"))
            {
                OnPropertyChanged("StatusDisplayText");
                OnPropertyChanged("OnContentsCategorizing");
                OnPropertyChanged("IsMyDMS");
                OnPropertyChanged("CurrnetListType");
                OnPropertyChanged("DeviceInfoVisibility");

                // Example: switching to MainVideo forces IsLoading false, which already recomputes
                // share state if it was true; the device and share folder lists keep their loading
                // state.
                if (ContentsMainModel.Instance.CurrnetListType != EContentsListType.InDeviceList && ContentsMainModel.Instance.CurrnetListType != EContentsListType.InMyPCShareShareFolder)
                {
                    IsLoading = false;
                }

                // Recomputed on every list type change, even when IsLoading did not move.
                IsShareContentsExists = CheckIsSharedContents();
                return;
            }

            // Any other name from these sources is dropped; these three are forwarded under the
            // same name.
            if (propertyName.Equals("StatusDisplayText") || propertyName.Equals("ScanProgressCount") || propertyName.Equals("HasScanProgressCount"))
            {
                OnPropertyChanged(propertyName);
            }
        }

        public bool CheckIsSharedContents()
        {
            Boolean isMyShare = false;

            // DeviceInfoVisibility is Visible only on InDeviceList with a stored Visible value, so
            // isMyShare means the device info panel is showing.
            if (this.DeviceInfoVisibility == Visibility.Visible)
            {
                isMyShare = true;
            }

            switch (CurrnetListType)
            {
                case EContentsListType.MainVideo:
                case EContentsListType.MainPhoto:
                case EContentsListType.MainAudio:
                    // For the main lists, any item in the current contents list counts as existing
                    // contents.
                    if (ContentsMainModel.Instance.CurrentContentsList.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case EContentsListType.InDeviceList:
                case EContentsListType.InMyPCShareShareFolder:
                    if (isMyShare == true)
                    {
                        // With the device info panel showing, the answer comes from the share
                        // settings instead of the list counts.
                        return PlayerMainModel.Instance.SettingInfo.Share.IsSharedFolderExists;
                    }

                    // In the folder lists, items in either the contents list or its current folder
                    // count.
                    if (ContentsMainModel.Instance.CurrentContentsList.Count > 0 || ContentsMainModel.Instance.CurrentContentsList.CurrentFolder.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                default:
                    // Every other list type reports no contents.
                    return false;
            }
        }

        public void SetIsLoading(EDeviceBrowseStatus eDeviceBrowseStatus)
        {
            // set Loading off when contentsloader finish;
            switch (eDeviceBrowseStatus)
            {
                case EDeviceBrowseStatus.LOADING:
                    this.IsLoading = true;
                    break;
                case EDeviceBrowseStatus.COMPLETED:
                case EDeviceBrowseStatus.NONE:
                    this.IsLoading = false;
                    break;
                default:
                    break;
            }
        }

        private RelayCommand cmd_CancelDMSBuilding;
        public ICommand CMD_CancelDMSBuilding
        {
            get
            {
                if (this.cmd_CancelDMSBuilding == null)
                {
                    this.cmd_CancelDMSBuilding = new RelayCommand((param) =>
                        {
                            COMMAND_CancelDMSBuilding();
                        });
                }
                return this.cmd_CancelDMSBuilding;
            }
        }
        public void COMMAND_CancelDMSBuilding()
        {
            // The scan is cancelled only when MyPCDMSModel exists; otherwise the command does
            // nothing.
            if (ContentsMainModel.Instance.MyPCDMSModel != null)
            {
                MyDMSServiceHelper.Instance.CancelScan();
            }
        }
    }
}
