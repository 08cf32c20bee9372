/*
 * Keeps the in-memory list of library servers, one MainLibraryDMSElement per device UDN, and ties
 * it to discovery, contents aggregation and the contents view. Elements enter in two ways:
 * AddDMSElement wraps a discovered DMSElementModel and starts a rebuild, while AddXMLDMSElement
 * adds a prepared element as it is. RemoveDMSElement takes elements out. OnDMSDeviceAdded and
 * OnDMSDeviceRemoved only switch an existing element between connected and disconnected, attaching
 * or dropping its server, and reload the main audio, photo or video list when one is showing.
 * RebuildDMS drives ContentsAggregator and each element's DeviceRefreshStatus. Several methods
 * lock on the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

using AllShare;
using Common.Util;

using AllShareCore.Models.ContentsAggregation;
using AllShareCore.Models.Event;
using DLNA;
using AllShareCore.Util.XMLDataConverter;
using AllShareCore.Util.DBAccess;

namespace AllShareCore.Models
{
    public class ManagedDMSList : Collection<MainLibraryDMSElement>, IDisposable
    {
        private bool isOnContentsCategorizing = false;
        /// <summary>
        /// When set, the next time the local server (IsMyDMS) is added or reappears, AddDMSElement
        /// or OnDMSDeviceAdded clears this flag and forces a rebuild of it; while it is false,
        /// adding the local server starts no rebuild at all.
        /// </summary>
        public bool MyDMSFolderScanned;
        /// <summary>
        /// Raises the started event only on a false-to-true change and the finished event only on a
        /// true-to-false change; setting the current value again does nothing.
        /// </summary>
        public bool IsOnContentsCategorizing
        {
            get { return this.isOnContentsCategorizing; }
            set
            {
                if (this.isOnContentsCategorizing == value)
                    return;

                this.isOnContentsCategorizing = value;

                if (value)
                    this.NotifyContentsCategorizingStarted();
                else
                    this.NotifyContentsCategorizingFinished();
            }
        }


        public ManagedDMSList()
            : base()
        {

        }

        #region IDisposable 멤버

        public void Dispose()
        {
        }

        #endregion


        #region AddDMSElement

        OnMainLibraryDMSAdded onMainLibraryDMSAdded;
        public event OnMainLibraryDMSAdded MainLibraryDMSAdded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.onMainLibraryDMSAdded += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.onMainLibraryDMSAdded -= value; }
        }

        /// <summary>
        /// Ignores null and any model whose UDN is already listed, so each device appears at most
        /// once through this path. The added event is raised inside the lock, before any rebuild
        /// starts.
        /// </summary>
        public void AddDMSElement(DMSElementModel dmsElement)
        {
            MainLibraryDMSElement addedDMS = null;
            lock (this)
            {
                if (dmsElement == null)
                    return;

                if (this.GetDMSElementModelByUDN(dmsElement.DeviceUDN) != null)
                    return;

                dmsElement.IsAddedToLibrary = true;
                addedDMS = new MainLibraryDMSElement(dmsElement);

                this.Add(addedDMS);

                if (this.onMainLibraryDMSAdded != null)
                    this.onMainLibraryDMSAdded.Invoke(this, addedDMS);

                // The local server is rebuilt at once only when MyDMSFolderScanned is set. Any
                // other server goes through RebuildDMS with force false, which asks for a system
                // update ID check instead of starting aggregation here.
                if (addedDMS.IsMyDMS)
                {
                    if (MyDMSFolderScanned)
                    {
                        MyDMSFolderScanned = false;

                        AllShareLogger.OutputDebugString("MyDMSFolder has alrady been scanned!");
                        this.RebuildDMS(addedDMS, addedDMS.SystemUpdateID, true);
                    }
                }
                else
                    this.RebuildDMS(addedDMS, addedDMS.SystemUpdateID, false);
            }
        }


        /// <summary>
        /// Adds the element as given, with no null or duplicate-UDN check and no rebuild, then
        /// raises the same added event as AddDMSElement.
        /// </summary>
        public void AddXMLDMSElement(MainLibraryDMSElement element)
        {
            lock (this)
            {
                this.Add(element);

                if (this.onMainLibraryDMSAdded != null)
                    this.onMainLibraryDMSAdded.Invoke(this, element);
            }
        }
        #endregion


        #region RemoveDMSElement

        private OnMainLibraryDMSRemoved onMainLibraryDMSRemoved;
        public event OnMainLibraryDMSRemoved MainLibraryDMSRemoved
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.onMainLibraryDMSRemoved += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.onMainLibraryDMSRemoved -= value; }
        }

        /// <summary>
        /// With IsRemoveFromDB set, aggregation for the UDN is stopped and its aggregated items
        /// removed before the search, even when no listed element matches; without it, aggregation
        /// is left alone.
        /// </summary>
        public void RemoveDMSElement(string deviceUDN, bool IsRemoveFromDB)
        {
            lock (this)
            {
                if (IsRemoveFromDB)
                    this.StopContentsAggregation(deviceUDN);

                foreach (MainLibraryDMSElement element in this)
                {
                    if (element.DeviceUDN.Equals(deviceUDN))
                    {
                        element.DeviceRefreshStatus = EDeviceRefreshStatus.NONE;
                        DMSElementModel dms = ContentsMainModel.Instance.GetDMSElementByUDN(deviceUDN);

                        if (dms != null)
                            dms.IsAddedToLibrary = false;

                        // The break after removal is needed because the collection changes inside
                        // the foreach, and continuing the loop would make the enumerator throw.
                        // The removed event is raised before Dispose, so handlers still get a
                        // usable element.
                        this.Remove(element);

                        if (this.onMainLibraryDMSRemoved != null)
                            this.onMainLibraryDMSRemoved.Invoke(this, element);

                        element.Dispose();
                        break;
                    }
                }
            }
        }



        #endregion

        #region NotifyPropertyChanged
        private OnPropertyChanged onPropertyChanged;
        public event OnPropertyChanged PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.onPropertyChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.onPropertyChanged -= value; }
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.onPropertyChanged != null)
                this.onPropertyChanged.Invoke(this, propertyName);
        }


        private OnPropertyChanged onContentsCategorizingStarted;
        public event OnPropertyChanged OnContentsCategorizingStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.onContentsCategorizingStarted += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.onContentsCategorizingStarted -= value; }
        }

        public void NotifyContentsCategorizingStarted()
        {
            if (this.onContentsCategorizingStarted != null)
                this.onContentsCategorizingStarted.Invoke(this, string.Empty);
        }

        private OnPropertyChanged onContentsCategorizingFinished;
        public event OnPropertyChanged OnContentsCategorizingFinished
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.onContentsCategorizingFinished += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.onContentsCategorizingFinished -= value; }
        }

        public void NotifyContentsCategorizingFinished()
        {
            if (this.onContentsCategorizingFinished != null)
                this.onContentsCategorizingFinished.Invoke(this, string.Empty);
        }



        #endregion

        #region Event Handler - OnDeviceAdded / OnDeviceRemoved

        /// <summary>
        /// Sums TotalCount only over elements still building; completed, failed or idle ones add
        /// nothing. Example: building elements with 100 and 50 plus a completed one with 300 give
        /// 150.
        /// </summary>
        public long GetTotalCount()
        {
            long count = 0;
            foreach (MainLibraryDMSElement element in this)
            {
                if (element.DeviceRefreshStatus == EDeviceRefreshStatus.ONBUILDING)
                    count += element.TotalCount;
            }
            return count;
        }

        /// <summary>
        /// Uses the same ONBUILDING filter as GetTotalCount but sums DownloadCount, so both totals
        /// cover the same set of servers.
        /// </summary>
        public long GetDownloadCount()
        {
            long count = 0;
            foreach (MainLibraryDMSElement element in this)
            {
                if (element.DeviceRefreshStatus == EDeviceRefreshStatus.ONBUILDING)
                    count += element.DownloadCount;
            }
            return count;
        }

        /// <summary>
        /// Returns a new ArrayList of UDN strings for servers that finished building and are
        /// connected right now; the list is empty when none qualify.
        /// </summary>
        public ArrayList GetCurrentDMSList()
        {
            lock (this)
            {
                ArrayList list = new ArrayList();

                foreach (MainLibraryDMSElement element in this)
                {
                    if ((element.DeviceRefreshStatus == EDeviceRefreshStatus.COMPLETED) && (element.IsConnected))
                    {
                        list.Add(element.DeviceUDN);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Checks only this in-memory list by UDN; AllShareDBAgent.CheckIsAddToLibrary asks the
        /// database instead.
        /// </summary>
        public bool CheckIsAddToLibrary(string DeviceUDN)
        {
            return this.GetDMSElementModelByUDN(DeviceUDN) != null;
        }

        /// <summary>
        /// Besides reporting whether any server is still building, it clears
        /// IsOnContentsCategorizing when none is, which raises the finished event if categorizing
        /// was on.
        /// </summary>
        public bool CheckMainLibraryBuildingStatus()
        {
            lock (this)
            {
                foreach (MainLibraryDMSElement dms in this)
                {
                    if (dms.DeviceRefreshStatus == EDeviceRefreshStatus.ONBUILDING)
                    {
                        return true;
                    }
                }
                this.IsOnContentsCategorizing = false;
                return false;
            }
        }

        /// <summary>
        /// Returns the first element flagged IsMyDMS, or null if none is listed.
        /// </summary>
        public MainLibraryDMSElement GetManagedLocalDMS()
        {
            lock (this)
            {
                foreach (MainLibraryDMSElement element in this)
                {
                    if (element.IsMyDMS)
                        return element;
                }

                return null;
            }
        }

        /// <summary>
        /// A linear search in which the first element whose DeviceUDN equals the argument wins; a
        /// null argument matches nothing.
        /// </summary>
        public MainLibraryDMSElement GetDMSElementModelByUDN(string UDN)
        {
            lock (this)
            {
                foreach (MainLibraryDMSElement dms in this)
                {
                    if (dms.DeviceUDN.Equals(UDN))
                        return dms;
                }
                return null;
            }
        }

        /// <summary>
        /// Stops the device's aggregation first and then drops the items already aggregated for it.
        /// </summary>
        public void StopContentsAggregation(String DeviceUDN)
        {
            ContentsAggregator.Instance.StopAggregation(DeviceUDN);
            ContentsAggregator.Instance.RemoveItems(DeviceUDN);
        }

        /// <summary>
        /// Applies the per-device stop only to servers marked ONBUILDING; their DeviceRefreshStatus
        /// is not changed here.
        /// </summary>
        public void StopContentsAggregation()
        {
            foreach (MainLibraryDMSElement dms in this)
            {
                if (dms.DeviceRefreshStatus == EDeviceRefreshStatus.ONBUILDING)
                {
                    this.StopContentsAggregation(dms.DeviceUDN);
                }
            }
        }

        /// <summary>
        /// Any aggregation already running for the device is stopped first, whatever force is, and
        /// IsNoQuestionLater is cleared. systemUpdateID is used only on the forced path.
        /// </summary>
        public void RebuildDMS(MainLibraryDMSElement rebuildDMS, int systemUpdateID, bool force)
        {
            if (rebuildDMS == null)
                return;

            ContentsAggregator.Instance.StopAggregation(rebuildDMS.DeviceUDN);

            if (rebuildDMS.IsNoQuestionLater)
                rebuildDMS.IsNoQuestionLater = false;

            // On the forced path, a missing Server (it is set to null when the device disappears)
            // makes the method return with the status unchanged. Otherwise the status becomes
            // ONBUILDING before aggregation starts, and FAILED if StartAggregation returns false.
            if (force)
            {
                if (rebuildDMS.Server == null)
                {
                    return;
                }

                rebuildDMS.SystemUpdateID = systemUpdateID;
                rebuildDMS.DeviceRefreshStatus = EDeviceRefreshStatus.ONBUILDING;

                if (!ContentsAggregator.Instance.StartAggregation(rebuildDMS.Server))
                {
                    rebuildDMS.DeviceRefreshStatus = EDeviceRefreshStatus.FAILED;
                    return;
                }
            }
            else
            {
                // Check recently systemUpdateID
                rebuildDMS.ForceRebuild = true;
                // The non-forced path starts nothing here: it sets ForceRebuild and asks the
                // discovered model to check its system update ID asynchronously. If
                // ContentsMainModel no longer has that model, nothing more happens.
                DMSElementModel model = ContentsMainModel.Instance.GetDMSElementByUDN(rebuildDMS.DeviceUDN);

                if (model != null)
                    model.CheckSystemUpdateIDAsync();
            }
        }

        /// <summary>
        /// Only refreshes a server already in the list; a device that isn't listed is ignored. For
        /// the first element with the same UDN, it attaches the live server, marks the element
        /// connected and copies name, address, search support, local flag and icons from the
        /// discovered model.
        /// </summary>
        public void OnDMSDeviceAdded(DMSElementModel element)
        {
            foreach (MainLibraryDMSElement dmsElement in this)
            {
                if (dmsElement.DeviceUDN.Equals(element.DeviceUDN))
                {                   
                    element.IsAddedToLibrary = true;
                    dmsElement.Server = element.GetServer();
                    dmsElement.IsConnected = true;

                    dmsElement.FriendlyName = element.FriendlyName;
                    dmsElement.IPAddress = element.IPAddress;
                    dmsElement.IsSearchSupport = element.IsSearchSupport;
                    dmsElement.IsMyDMS = element.IsMyDMS;
                    dmsElement.DeviceIconUri = element.DeviceIconUri;
                    dmsElement.DeviceIcon = element.DeviceIcon;

                    // When IsIPChanged is set, the flag is cleared and the element is saved
                    // through MainLibraryDMSListXMLConverter; the log line shows the newly copied
                    // address.
                    if (dmsElement.IsIPChanged)
                    {
                        dmsElement.IsIPChanged = false;
                        AllShareLogger.OutputDebugString("[DMS] " + dmsElement.FriendlyName + " IP (" + dmsElement.IPAddress.ToString() + ") has been changed.");
                        MainLibraryDMSListXMLConverter.SaveMainLibraryDMSElement(dmsElement);
                    }

                    // Follows the same local-server rule as AddDMSElement: a pending
                    // MyDMSFolderScanned forces one rebuild and is then cleared.
                    if (dmsElement.IsMyDMS && this.MyDMSFolderScanned)
                    {
                        this.MyDMSFolderScanned = false;
                        this.RebuildDMS(dmsElement, dmsElement.SystemUpdateID, true);
                    }

                    // 컨텐츠 보기 상태일때 MainLibrary Device가 추가되었을때 새로 리스트 뷰를 불러옴.


                    EContentsListType listType = ContentsMainModel.Instance.CurrnetListType;
                    // Only the three main library lists are reloaded, and only while contents mode
                    // is on.
                    if (ContentsMainModel.Instance.IsContentsMode)
                    {
                        if (listType == EContentsListType.MainAudio ||
                            listType == EContentsListType.MainPhoto ||
                            listType == EContentsListType.MainVideo)
                        {
                            ContentsMainModel.Instance.CMD_LoadMainLiraryContents(listType);
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The element stays in the list: it is only marked disconnected and loses its Server, so a
        /// later forced RebuildDMS returns early until the device reappears.
        /// </summary>
        public void OnDMSDeviceRemoved(DMSElementModel element)
        {
            // Check IsMainLibraryDevice
            MainLibraryDMSElement removed = null;
            foreach (MainLibraryDMSElement dmsElement in this)
            {
                if (dmsElement.DeviceUDN.Equals(element.DeviceUDN))
                {
                    removed = dmsElement;
                    dmsElement.IsConnected = false;
                    dmsElement.Server = null;

                    // Aggregation is stopped and the device's items dropped only if the element
                    // was building; an idle or completed element keeps its data.
                    if (dmsElement.DeviceRefreshStatus != EDeviceRefreshStatus.ONBUILDING)
                        break;

                    this.StopContentsAggregation(element.DeviceUDN);
                    break;
                }
            }

            // The reload runs only if a listed element matched the removed device.
            if (removed != null)
            {
                // 컨텐츠 보기 상태일때 MainLibrary Device가 Remove되었을때 새로 리스트 뷰를 불러옴.
                EContentsListType listType = ContentsMainModel.Instance.CurrnetListType;
                if (ContentsMainModel.Instance.IsContentsMode)
                {
                    if (listType == EContentsListType.MainAudio ||
                        listType == EContentsListType.MainPhoto ||
                        listType == EContentsListType.MainVideo)
                    {
                        ContentsMainModel.Instance.CMD_LoadMainLiraryContents(listType);
                    }
                }
            }
        }
        #endregion
    }
}
