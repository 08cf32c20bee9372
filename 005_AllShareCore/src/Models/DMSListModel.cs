/*
 * Keeps a lock-guarded collection of DMSElementModel entries, each identified by DeviceUDN, and
 * raises events when entries are added, removed or selected. AddDMSElement rejects an element
 * whose UDN GetDMSElementByUDN already finds. RemoveDMSElement disposes an element before removing
 * it. SetSelectedDevice resolves a UDN to the stored entry before notifying listeners.
 * RefreshDMSList is throttled by a one-shot three-second timer that sets IsRescanReady back to
 * true. When it runs, it may reload contents in ContentsMainModel and then drops every entry
 * except those still needed by the managed list, notifying the contents, playlist and player
 * models for each one dropped.
 */
using AllShareCore.Models.Event;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace AllShareCore.Models
{
	/// <summary>
	///     Store DMS list
	/// </summary>
	public class DMSListModel : Collection<DMSElementModel>
    {
        #region private variable - may not belong to property
        /// <summary>
        /// Backing field for IsOnRefresh; only the property setter raises the change notification.
        /// </summary>
        private bool isOnRefresh = false;
        /// <summary>
        /// Shared lock object for the methods that add, remove or search Items.
        /// </summary>
        object xlock = new object();
        #endregion
        #region private variable - property
        private DMSElementModel selectedDMS = null;
        #endregion

        #region variable - property
        public bool IsOnRefresh
        {
            get { return this.isOnRefresh; }
            set
            {
                this.isOnRefresh = value;
                this.NotifyPropertyChanged("IsOnRefresh");
            }
        }

        /// <summary>
        /// Assigns the selection directly with no notification, unlike SetSelectedDevice, which
        /// raises SelectedDMSChanged.
        /// </summary>
        internal DMSElementModel SelectedDevice
        {
            get { return this.selectedDMS; }
            set { this.selectedDMS = value; }
        }
        #endregion

        #region public event
        public event DMSAdded DMSAdded;
        #endregion
        #region variable - handle private variables -

        /// <summary>
        /// Returns false without adding when an element with the same DeviceUDN is already stored.
        /// DMSAdded is raised inside the lock, so its handlers run while the lock is held.
        /// </summary>
        internal bool AddDMSElement(DMSElementModel element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            DMSElementModel p = this.GetDMSElementByUDN(element.DeviceUDN);

            if (p != null)
            {
                return false;
            }

            lock (xlock)
            {
                this.Add(element);

                if (this.DMSAdded != null)
                {
                    this.DMSAdded(this, element);
                }
            }
            return true;
        }
        #endregion

        #region private variable
        public event DMSRemoved DMSRemoved;
        #endregion
        #region variable - handle private variables -

         /// <summary>
         /// Cleared by RefreshDMSList and set back by ReadyTimer_Elapsed, so a second refresh
         /// within three seconds of the first returns at once.
         /// </summary>
         private bool IsRescanReady = true;

        /// <summary>
        /// A null element is ignored. The element is disposed before removal, and DMSRemoved fires
        /// inside the lock even if the element was not in the collection.
        /// </summary>
        internal void RemoveDMSElement(DMSElementModel element)
        {
            if (element == null)
            {
                return;
            }

            lock (xlock)
            {
                element.Dispose();
                this.Remove(element);

                if (this.DMSRemoved != null)
                {
                    this.DMSRemoved(this, element);
                }
            }
        }

        #endregion
        #region variable - property
        #region public event method
        public event OnPropertyChanged PropertyChanged;

        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, propertyName);
        }

        public event OnSelectedDMSChanged SelectedDMSChanged;
        public void NotifySelectedDMSChanged(DMSElementModel device)
        {
            if (SelectedDMSChanged != null)
            {
                SelectedDMSChanged(this, device);
            }
        }
        #endregion
        #endregion

        #region variable - handle private variables -
        /// <summary>
        /// An unknown UDN sets the selection to null and raises no event.
        /// </summary>
        internal void SetSelectedDevice(String DeviceUDN)
        {
            this.selectedDMS = this.GetDMSElementByUDN(DeviceUDN);
            if (selectedDMS != null)
            {
                NotifySelectedDMSChanged(selectedDMS);
            }
        }

        /// <summary>
        /// Linear search with string ==, returning the first match. A null UDN matches only an
        /// element whose DeviceUDN is also null.
        /// </summary>
        internal DMSElementModel GetDMSElementByUDN(String UDN)
        {
            lock (xlock)
            {
                foreach (DMSElementModel element in this.Items)
                {
                    if (UDN == element.DeviceUDN)
                    {
                       return element;
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Runs on a timer thread pool thread once the three-second wait ends.
        /// </summary>
        private void ReadyTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            IsRescanReady = true;
        }

        internal void RefreshDMSList()
        {
            if (!IsRescanReady)
                return;

            IsRescanReady = false;

            try
            {
                // One-shot timer (AutoReset false) that re-enables rescans after 3000 ms. If
                // setting it up throws, the catch restores the flag so refreshes are not blocked.
                System.Timers.Timer wTimer = new System.Timers.Timer(3000);
                wTimer.Elapsed += new System.Timers.ElapsedEventHandler(ReadyTimer_Elapsed);
                wTimer.AutoReset = false;
                wTimer.Start();
            }
            catch (Exception ex)
            {
                Common.Util.AllShareLogger.OutputDebugString(ex.ToString());
                IsRescanReady = true;
            }


            try
            {
                // to refresh Contents which is shown from Main DMS for preventing "file is not accessible" phenome
                if (ContentsMainModel.Instance.CurrnetListType == EContentsListType.InDeviceList || ContentsMainModel.Instance.CurrnetListType == EContentsListType.Backup || ContentsMainModel.Instance.CurrnetListType == EContentsListType.Transfer)
                {
                    //[2013.01.16] Stop file scanning when DMSthread was refreshed.
                    ContentsMainModel.Instance.AbortLoadThumbnailThread();
                    //[2012.10.31] Sometimes When local device refresh, Local source Contents reset.
                    //Previous: Locak device's contents sometimes were refreshed from Local source.
                    //After: Local source contents must be refreshed by both DMS's refresh
                    ContentsMainModel.Instance.LockClearWithThumbnail();
                    ContentsMainModel.Instance.RefreshContents(true);
                }

                lock (xlock)
                {
                    int count = this.Count;
                    if (count > 0)
                    {
                        // Copies the items into an array because Remove is called inside the loop;
                        // enumerating the collection directly would fail once it is modified.
                        DMSElementModel[] elements = new DMSElementModel[count];
                        this.CopyTo(elements, 0);

                        foreach (DMSElementModel element in elements)
                        {
                            MainLibraryDMSElement mDMS = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(element.DeviceUDN);

                            // Keeps an entry whose managed counterpart is still ONBUILDING, or is
                            // flagged IsMyDMS while MyDMSServiceHelper reports the file scan
                            // unfinished. An entry with no managed counterpart is always dropped.
                            if (mDMS != null
                                && ((mDMS.IsMyDMS && AllShareCore.Util.MyDMSServiceHelper.Instance.IsFileScanCompleted == false)
                                || mDMS.DeviceRefreshStatus == EDeviceRefreshStatus.ONBUILDING))
                                continue;

                            // before removal, disposes itself.
                            // should ensures the decrease of reference count for each element.
                            element.Dispose();

                            this.Remove(element);

                            if (this.DMSRemoved != null)
                            {
                                this.DMSRemoved(this, element);
                            }

                            // After DMSRemoved, each downstream model gets the removed UDN:
                            // contents, playlist, then the selected player.
                            ContentsMainModel.Instance.CheckOnDMSRemoved(element.DeviceUDN);

                            ContentsMainModel.Instance.PlayListM.Remove(element.DeviceUDN);

                            PlayerMainModel.Instance.SelectedPlayer.DMSDisconnected(element.DeviceUDN);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is only logged. Elements removed before the failure stay removed.
                Common.Util.AllShareLogger.OutputDebugString(e.ToString());
            }
        }

    }

}
