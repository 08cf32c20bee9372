/*
 * Keeps the ordered list of transfer items and raises added, removed and property-changed events
 * so views can follow it. AddTransferItem and RemoveTransferItem lock the list itself and fire the
 * matching event inside that lock. Each then announces Count and one of two list-existence
 * properties, chosen by transfer type. Adding an item also asks PowerSavorManager to hold off
 * timer and screen-saver actions, and ExistTransferingElement lifts that hold once no item is
 * still pending. Paths of items saved to this PC are gathered in a separate locked list until
 * UpdateShareFolder flags their folders for rescanning and empties it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using AllShare.Media;
using AllShareCore.Util;
using Common.Util.PowerSaver;

namespace AllShareCore.Models
{
    /// <summary>
    /// Derives from List, so base methods such as Add, Remove, Clear and AddRange change the items
    /// without raising any of this class's events; only the methods below notify listeners.
    /// </summary>
    public class TransferElementListModel : List<TransferElementModel>
    {
        public AllShareCore.Module.DlnaMediaTransfer TransferMgr;
        // 20120907 다운로드 후 파일이 삭제 될 경우 공유폴더 갱신되도록 
        private ArrayList DownloadFolderList = new ArrayList();
        public event Event.OnTransferElementAdded TransferElementAdded;
        public event Event.OnTransferElementRemoved TransferElementRemoved;

        public bool IsExitAfterTransfer;
        private bool isAutoDeleteCompletedItems;
        private bool isExitAfterBackup;
        private bool onTransfering;

        public TransferElementListModel()
        {
            this.TransferMgr = AllShareCore.Module.DlnaMediaTransfer.Instance;
        }

        public void AddTransferItem(TransferElementModel transferItem)
        {
            if (transferItem == null)
            {
                throw new ArgumentNullException("transferItem");
            }

            // Requested before the lock on every add, whatever the transfer type;
            // ExistTransferingElement is where it is reset to PreventType.None.
            PowerSavorManager.Prevent(PreventType.Timer | PreventType.ScreenSaver, ActionType.Transfer); //2013.07.06 DMP transfer 시 auto-scan/DMS_off 방지

            lock (this)
            {
                this.Add(transferItem);
                if (null != this.TransferElementAdded)
                {
                    this.TransferElementAdded(this, transferItem);
                }
            }

            // 20120907 다운로드 후 파일이 삭제 될 경우 공유폴더 갱신되도록 
            if (true == transferItem.IsToMyPC)
            {
                // Records the item's LocalFilePath; the list keeps each path once, so ten
                // downloads into the same path store one entry.
                this.UpdateDownloadFolderListBySaveToMyPC(transferItem.LocalFilePath);
            }

            this.SetTransferLibraryVisibility(transferItem);

            NotifyPropertyChanged("Count");
        }

        // 20120907 다운로드 후 파일이 삭제 될 경우 공유폴더 갱신되도록
        private void UpdateDownloadFolderListBySaveToMyPC(string folderpath)
        {
            lock (this.DownloadFolderList)
            {
                if (false == this.DownloadFolderList.Contains(folderpath))
                {
                    this.DownloadFolderList.Add(folderpath);
                }
            }
        }

        public void RemoveTransferItem(TransferElementModel transferItem)
        {
            if (transferItem == null)
            {
                throw new ArgumentNullException("transferItem");
            }
            lock (this)
            {
                // The item is disposed before it leaves the list; Dispose and the removed event
                // both still run when the item was never in the list, because the result of Remove
                // is not checked.
                transferItem.Dispose();
                this.Remove(transferItem);
                if (null != this.TransferElementRemoved)
                {
                    this.TransferElementRemoved(this, transferItem);
                }
            }

            // Only an empty list clears OnTransfering; removing one of several items leaves the
            // flag as it was.
            if (Count <= 0)
            {
                this.OnTransfering = false;
            }
            this.SetTransferLibraryVisibility(transferItem);

            NotifyPropertyChanged("Count");
        }

        // 20120907 다운로드 후 파일이 삭제 될 경우 공유폴더 갱신되도록 
        public void ClearDownloadFolderList()
        {
            lock (this.DownloadFolderList)
            {
                this.DownloadFolderList.Clear();
            }
        }

        /// <summary>
        /// AutoBackup items raise IsExistAutoBackupList and every other type raises
        /// IsExistTransferList, so views bound to either can re-check whether it has entries.
        /// </summary>
        private void SetTransferLibraryVisibility(TransferElementModel transferItem)
        {
            if (transferItem.TransferType == ETransferType.AutoBackup)
            {
                NotifyPropertyChanged("IsExistAutoBackupList");
            }
            else
            {
                NotifyPropertyChanged("IsExistTransferList");
            }
        }

        public bool IsAutoDeleteCompletedItems
        {
            get { return this.isAutoDeleteCompletedItems; }
            set { this.isAutoDeleteCompletedItems = value; }
        }
        public bool IsExitAfterBackup
        {
            get { return this.isExitAfterBackup; }
            set { this.isExitAfterBackup = value; }
        }
        public bool OnTransfering
        {
            get { return this.onTransfering; }
            set
            {
                this.onTransfering = value;
                NotifyPropertyChanged("OnTransfering");
            }
        }

        public void CheckAutoDelete(TransferElementModel transferElement)
        {
            // Only completed items qualify; failed or cancelled ones stay in the list regardless
            // of IsAutoDeleteCompletedItems.
            if (transferElement.TransferStatus != ETransferStatus.TransferCompleted)
            {
                return;
            }
            if (this.IsAutoDeleteCompletedItems)
            {
                this.RemoveTransferItem(transferElement);
            }
        }

        public void CheckExit()
        {
            if (false == this.IsExitAfterTransfer)
            {
                return;
            }
            // Only the call's side effects matter here: the Count notification and, when nothing
            // is pending, resetting the power-saver hold.
            this.ExistTransferingElement();
        }

        public bool ExistTransferingElement()
        {
            NotifyPropertyChanged("Count");
            foreach (TransferElementModel transfer in this)
            {
                // An item counts as pending unless it is Completed, Cancelled or Failed, so Ready
                // and Transfering items both return true; an empty list falls through to false.
                if (transfer.TransferStatus != ETransferStatus.TransferCompleted && transfer.TransferStatus != ETransferStatus.TransferCancelled && transfer.TransferStatus != ETransferStatus.TransferFailed)
                {
                    return true;
                }
            }

            // Reached only when no item is pending, an empty list included, and undoes the hold
            // placed by AddTransferItem.
            PowerSavorManager.Prevent(PreventType.None, ActionType.Transfer);
            return false;
        }

        /// <summary>
        /// Puts selectedItems right after the unselected items that sat before startIndex and keeps
        /// the rest after them. For [A,B,C,D,E], selected [B,D] and startIndex 3, the front part
        /// becomes [A,C], the tail [E], and the result is [A,C,B,D,E]. A startIndex above Count
        /// makes this[i] throw before Clear runs, so the catch logs it and the list is left
        /// unchanged.
        /// </summary>
        public void MoveTransferItems(TransferElementListModel selectedItems, int startIndex)
        {
            lock (this)
            {
                try
                {
                    int realIndex = startIndex;
                    TransferElementListModel tmpFrontList = new TransferElementListModel();
                    TransferElementListModel tmpSelectedList = new TransferElementListModel();

                    // The same objects are added back in the new order.
                    tmpFrontList.AddRange(this);

                    for (int i = 0; i < startIndex; i++)
                    {
                        if (selectedItems.Contains(this[i]))
                        {
                            realIndex++;
                        }
                    }

                    // tmpSelectedList first holds every item before startIndex; the next loop
                    // strips the selected ones out of both temporaries, leaving the unselected
                    // front items and the unselected tail.
                    for (int i = 0; i < startIndex; i++)
                    {
                        tmpFrontList.Remove(this[i]);
                        tmpSelectedList.Add(this[i]);
                    }
                    foreach (TransferElementModel item in selectedItems)
                    {
                        tmpFrontList.Remove(item);
                        tmpSelectedList.Remove(item);
                    }

                    // Rebuilding uses base List methods, so no added or removed events and no
                    // Count notification fire.
                    this.Clear();
                    this.AddRange(tmpSelectedList);
                    this.AddRange(selectedItems);
                    this.AddRange(tmpFrontList);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public event Event.OnPropertyChanged OnPropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.OnPropertyChanged != null)
            {
                this.OnPropertyChanged(this, propertyName);
            }
        }

        /// <summary>
        /// Marks items left ready or in progress as failed, then clears OnTransfering when nothing
        /// is active. Every kind of item in the list is reset.
        /// </summary>
        public void ResetPreviousList()
        {
            lock (this)
            {
                foreach (TransferElementModel transfer in this)
                {
                    if ((transfer.TransferStatus == ETransferStatus.Transfering) || (transfer.TransferStatus == ETransferStatus.TransferReady))
                    {
                        transfer.TransferStatus = ETransferStatus.TransferFailed;
                    }
                }

                // ExistTransferingElement runs while this lock is held; monitors are re-entrant
                // for the same thread, so the nested call does not block.
                if (!this.ExistTransferingElement())
                {
                    this.OnTransfering = false;
                }
            }
        }

        // 20120907 다운로드 후 파일이 삭제 될 경우 공유폴더 갱신되도록 
        public void UpdateShareFolder()
        {
            if (this.DownloadFolderList.Count <= 0)
            {
                return;
            }

            MyPCDMSElementModel myPCDMS = null;
            FolderElementModel downloadFolder = null;

            lock (this.DownloadFolderList)
            {
                foreach (string path in this.DownloadFolderList)
                {
                    // Paths no longer on disk are skipped but still dropped by the clear below, so
                    // they are never retried.
                    if (Directory.Exists(path) == true)
                    {
                        myPCDMS = ContentsMainModel.Instance.MyPCDMSModel;

                        // When the PC model has no selected folder, nothing is flagged, yet the
                        // collected paths are still cleared.
                        if (myPCDMS != null && myPCDMS.SelectedFolder != null)
                        {
                            downloadFolder = myPCDMS.GetFolderByPath(path);

                            if (downloadFolder != null)
                            {
                                downloadFolder.IsScanRequired = true;
                            }
                        }
                    }
                }

                this.ClearDownloadFolderList();
            }
        }
    }
}
