/*
 * Mirrors the shared DMS device list of ContentsMainModel into an observable collection of device
 * view models for the library tree, and passes its selection and property changes on to bindings.
 * The constructor first wraps the devices already in the list, then subscribes to four DMSList
 * events. OnDispose removes those subscriptions and disposes every device view model. Add and
 * remove events are queued onto the WPF dispatcher with BeginInvoke, so DeviceList changes later,
 * on the UI thread, while holding a lock on DeviceList that RefreshDevice also takes. The commands
 * turn tree clicks into a playlist selection, a device removal or a contents reset.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using AllShareCore;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using System.Windows.Threading;
using System.Collections.Generic;
using Common.Util;

#endregion

namespace AllShareContents.ViewModel.Library
{
    public class DeviceLibraryViewModel : ViewModelBase
    {
        #region Property
        
        #region IsOnRefresh
        
        /// <summary>
        /// Read live from the model on every get; bindings are told to re-read it when DMSList
        /// raises PropertyChanged, which this class relays through the handler further down.
        /// </summary>
        public bool IsOnRefresh
        {
            get
            {
                return ContentsMainModel.Instance.DMSList.IsOnRefresh;
            }
        } // IsOnRefresh End. 
        
        #endregion

        #region SelectedDeviceUDN

        private string selectedDeviceUDN;

        public string SelectedDeviceUDN
        {
            get
            {
                return selectedDeviceUDN;
            }

            set
            {
                // Skipping equal values means repeated selection events for the same device raise
                // no PropertyChanged.
                if (value == selectedDeviceUDN) return;

                selectedDeviceUDN = value;
                OnPropertyChanged("SelectedDeviceUDN");
            }
        } // SelectedDeviceUDN End. 
        
        #endregion

        #region SelectedDeviceName

        private string selectedDeviceName;

        public string SelectedDeviceName
        {
            get
            {
                return selectedDeviceName;
            }

            set
            {
                if (value == selectedDeviceName) return;

                selectedDeviceName = value;
                OnPropertyChanged("SelectedDeviceName");
            }
        } // SelectedDeviceName End. 
        
        #endregion

        #region DeviceList

        /// <summary>
        /// Order is significant: OnDMSDeviceAdded inserts the device flagged IsMyDMS at index 0 and
        /// appends every other device.
        /// </summary>
        private ObservableCollection<DeviceElementViewModel> dmsDevice = new ObservableCollection<DeviceElementViewModel>();

        public ObservableCollection<DeviceElementViewModel> DeviceList
        {
            get
            {
                return dmsDevice;
            }
        }
        #endregion

        #region OnDeviceRemoved
        /// <summary>
        /// Set to true only around the Remove and Dispose of a device in OnDMSDeviceRemoved and
        /// reset right after, so only code running during those two calls can see true; it is a
        /// plain public field and raises no change notification.
        /// </summary>
        public bool OnDeviceRemoved = false;
        #endregion

        #endregion

        #region Constructor
        
        public DeviceLibraryViewModel()
        {
            //Register to Library event for UI update
            foreach (DMSElementModel dmsElt in ContentsMainModel.Instance.DMSList)
            {
                // Devices already known are wrapped in model order; devices that appear later
                // arrive through OnDMSDeviceAdded.
                DeviceList.Add(new DeviceElementViewModel(dmsElt));
            }

            ContentsMainModel.Instance.DMSList.DMSAdded += OnDMSDeviceAdded; 
            ContentsMainModel.Instance.DMSList.DMSRemoved += OnDMSDeviceRemoved;
            // The DMSList handler takes the property name as a string and is routed to the public
            // overload below, which raises the same name on this view model.
            ContentsMainModel.Instance.DMSList.PropertyChanged += OnPropertyChanged;
            ContentsMainModel.Instance.DMSList.SelectedDMSChanged += OnSelectedDeviceChanged;
        } /* End DeviceLibraryViewModel() */

        #endregion /* End Constructor */

        #region Method

        #region Event Method (외부 이벤트 받는 메소드)

        protected override void OnDispose()
        {
            // Unregister to Library event.
            ContentsMainModel.Instance.DMSList.DMSAdded -= OnDMSDeviceAdded;
            // These removals match the four subscriptions made in the constructor one for one; the
            // singleton keeps a reference to every handler that is still attached.
            ContentsMainModel.Instance.DMSList.DMSRemoved -= OnDMSDeviceRemoved;
            ContentsMainModel.Instance.DMSList.PropertyChanged -= OnPropertyChanged;
            ContentsMainModel.Instance.DMSList.SelectedDMSChanged -= OnSelectedDeviceChanged;

            foreach (DeviceElementViewModel device in DeviceList)
            {
                // Each child view model is disposed before the collection is cleared.
                device.Dispose();
            }
            DeviceList.Clear();
        }

        private void OnDMSDeviceAdded(object sender, DMSElementModel element)
        {
            // The view model is built on the thread that raised the event; only the collection
            // change is sent to the dispatcher.
            DeviceElementViewModel deviceVM = new DeviceElementViewModel(element);
            // Your own DMS is placed first and all other devices are appended, so it stays at the
            // top of the tree.
            if (element.IsMyDMS)
            {
                // BeginInvoke queues the change and returns at once, because a WPF-bound
                // ObservableCollection must be changed on the dispatcher thread.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(delegate
                    {
                        lock (DeviceList)
                        {
                            foreach (DeviceElementViewModel device in DeviceList)
                            {
                                // A device announced again replaces its old entry, which is
                                // disposed, so each UDN appears at most once; the break right
                                // after Remove stops the foreach before it can move on over the
                                // changed collection.
                                if (device.DeviceUDN.Equals(deviceVM.DeviceUDN))
                                {
                                    DeviceList.Remove(device);
                                    device.Dispose();
                                    break;
                                }
                            }
                            DeviceList.Insert(0, deviceVM);
                        }
                    })
                );
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(delegate
                    {
                        lock (DeviceList)
                        {
                            foreach (DeviceElementViewModel device in DeviceList)
                            {
                                if (device.DeviceUDN.Equals(element.DeviceUDN))
                                {
                                    DeviceList.Remove(device);
                                    device.Dispose();
                                    break;
                                }
                            }
                            // Unlike the IsMyDMS branch, a device that is re-added here goes to
                            // the end, not back to its old position.
                            DeviceList.Add(deviceVM);
                        }
                    })
                );
            }
        } // OnDMSDeviceAdded() End. 

        private void OnDMSDeviceRemoved(object sender, DMSElementModel element)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(delegate
                {
                    lock (DeviceList)
                    {
                        // Stays -1 unless the removed device was selected, so a new selection is
                        // chosen only when the selection itself disappears.
                        int removedIndex = -1;
                        bool wasSelected = false;
                        foreach (DeviceElementViewModel device in DeviceList)
                        {
                            if (device.DeviceUDN.Equals(element.DeviceUDN))
                            {
                                if (device.IsSelected)
                                {
                                    wasSelected = true;
                                    // The index is taken before Remove; after removal, the item
                                    // that slides into this slot is the old next neighbour.
                                    removedIndex = DeviceList.IndexOf(device);
                                }
                                OnDeviceRemoved = true;
                                DeviceList.Remove(device);
                                device.Dispose();
                                OnDeviceRemoved = false;
                                break;
                            }
                        }
                        if (removedIndex >= 0)
                        {
                            if (wasSelected)
                            {
                                if (DeviceList.Count > 0)
                                {
                                    // Example: in A,B,C with C selected at index 2, after removal
                                    // Count is 2, which is <= 2, so B, the last item, is selected.
                                    // With B selected at index 1, Count 2 > 1, so C, now at index
                                    // 1, is selected. If the list is empty, nothing is selected.
                                    if (DeviceList.Count <= removedIndex)
                                    {
                                        DeviceList[DeviceList.Count - 1].IsSelected = true;
                                    }
                                    else if (DeviceList.Count > removedIndex)
                                    {
                                        DeviceList[removedIndex].IsSelected = true;
                                    }
                                }
                            }
                        }
                    }
                })
            );
        } // OnDMSDeviceRemoved() End. 

        /// <summary>
        /// Raised by DMSList.SelectedDMSChanged; expects a non-null device and copies its UDN and
        /// friendly name, each setter raising PropertyChanged only when the value differs.
        /// </summary>
        public void OnSelectedDeviceChanged(object sender, DMSElementModel selectedDevice)
        {
            SelectedDeviceUDN = selectedDevice.DeviceUDN;
            SelectedDeviceName = selectedDevice.FriendlyName;
        } // OnSelectedDeviceChanged() End. 

        /// <summary>
        /// Public overload with an event-handler signature, so DMSList.PropertyChanged can be
        /// forwarded straight to the base notification.
        /// </summary>
        public void OnPropertyChanged(object sender, String propertyName)
        {
            OnPropertyChanged(propertyName);
        }
        #endregion

        #region Command Method

        #region COMMAND_LoadSelectedFolderList

        private RelayCommand cmd_LoadSelectedFolderList;

        public ICommand CMD_LoadSelectedFolderList
        {
            get
            {
                // Built on first access and cached, so every binding gets the same command
                // instance.
                if (cmd_LoadSelectedFolderList == null)
                    cmd_LoadSelectedFolderList = new RelayCommand((param) => COMMAND_LoadSelectedFolderList(param));

                return cmd_LoadSelectedFolderList;
            }
        }

        /// <summary>
        /// The parameter is the clicked tree item. For a device node, the playlist item keyed by
        /// the device UDN becomes selected. For a folder node, its device's playlist item is
        /// selected and then given the folder ID. Any other parameter returns without change.
        /// </summary>
        public void COMMAND_LoadSelectedFolderList(object obj)
        {
            ContentsMainModel contentsMainM = ContentsMainModel.Instance;

            TreeViewItemViewModel item = obj as TreeViewItemViewModel;
            if (null == item)
                return;

            if (item.ItemType == TreeViewItemType.DEVICE)
            {
                DeviceElementViewModel deviceVM = obj as DeviceElementViewModel;
                // An item that reports DEVICE but is not a DeviceElementViewModel is ignored.
                if (null == deviceVM)
                    return;

                contentsMainM.PlayListM.SelectedPlayListItem = contentsMainM.PlayListM.GetPlayListItemtByID(deviceVM.DeviceUDN, EContentsListType.InPlayList);                
            }
            else
            {
                FolderElementViewModel folderVM = obj as FolderElementViewModel;
                if (null != folderVM)
                {
                    contentsMainM.PlayListM.SelectedPlayListItem = contentsMainM.PlayListM.GetPlayListItemtByID(folderVM.GetModel.DeviceUDN, EContentsListType.InPlayList);
                    // The folder is set only if a playlist item was found for the folder's device
                    // UDN.
                    if (null != contentsMainM.PlayListM.SelectedPlayListItem)
                    {
                        contentsMainM.PlayListM.SelectedPlayListItem.SelectedFolder = folderVM.GetModel.FolderID;
                    }
                }                
            }            
        }

        #endregion

        #region CMD_RemoveDeviceFromSharedDeviceList

        private RelayCommand cmd_RemoveDeviceFromSharedDeviceList;

        public ICommand CMD_RemoveDeviceFromSharedDeviceList
        {
            get
            {
                if (cmd_RemoveDeviceFromSharedDeviceList == null)
                    cmd_RemoveDeviceFromSharedDeviceList = new RelayCommand((param) => COMMAND_RemoveDeviceFromSharedDeviceList(param));

                return cmd_RemoveDeviceFromSharedDeviceList;
            }
        }

        /// <summary>
        /// Only the model is asked to remove the device; DeviceList changes only when the model
        /// raises DMSRemoved, which OnDMSDeviceRemoved handles.
        /// </summary>
        public void COMMAND_RemoveDeviceFromSharedDeviceList(object obj)
        {
            DeviceElementViewModel deviceVM = obj as DeviceElementViewModel;
            if (null != deviceVM)
            {
                ContentsMainModel.Instance.RemoveDMSElement(deviceVM.GetModel);
            }
        }

        #endregion

        #region CMD_EmptyFolderSelected

        private RelayCommand cmd_EmptyFolderSelected;

        public ICommand CMD_EmptyFolderSelected
        {
            get
            {
                if (cmd_EmptyFolderSelected == null)
                    cmd_EmptyFolderSelected = new RelayCommand((param) => COMMAND_EmptyFolderSelected());

                return cmd_EmptyFolderSelected;
            }
        }

        public void COMMAND_EmptyFolderSelected()
        {
            // The thumbnail thread is aborted before the contents are cleared and refreshed; after
            // that, the current list is switched to the playlist view.
            ContentsMainModel.Instance.AbortLoadThumbnailThread();
            ContentsMainModel.Instance.LockClearWithThumbnail();
            ContentsMainModel.Instance.RefreshContents(true);
            ContentsMainModel.Instance.SetCurrentContents(EContentsListType.InPlayList);
        }

        #endregion

        #region RefreshDevice

        /// <summary>
        /// Looks up a device by UDN, disposes and clears its folder view models, clears the model's
        /// folders, resets its browse status to NONE and asks the model to reload its contents. An
        /// unknown UDN leaves everything unchanged.
        /// </summary>
        public void RefreshDevice(string deviceUDN)
        {
            lock (DeviceList)
            {
                DeviceElementViewModel device = null;
                foreach (DeviceElementViewModel d in DeviceList)
                {
                    // The loop has no break, so if the UDN occurs more than once the last match is
                    // used.
                    if (deviceUDN.Equals(d.DeviceUDN))
                        device = d;
                }
                if (null != device)
                {
                    if (device != null)
                    {
                        foreach (FolderElementViewModel folder in device.Children)
                        {
                            folder.Dispose();
                        }
                        device.Children.Clear();
                        DMSElementModel deviceModel = device.GetModel;
                        if (deviceModel != null)
                        {
                            try
                            {
                                // Any exception from ClearFolders is swallowed, so the status
                                // reset and UpdateContents still run.
                                deviceModel.ClearFolders();
                            }
                            catch { }
                        }
                        deviceModel.DeviceBrowseStatus = EDeviceBrowseStatus.NONE;
                        deviceModel.UpdateContents();                        
                    }
                }
            }
        }

        #endregion


        #endregion

        #endregion /* End Method */

    } // DeviceLibraryViewModel End.
} /* End namespace AllShareContents.ViewModel.Library */
