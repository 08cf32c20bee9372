/*
 * Downloads thumbnails for one device's browsed items on a background thread and reconciles them
 * with the thumbnail tables in the database. StartThumbnailDownloadThread either hands the queue
 * and device UDN to a worker or, for an empty queue, deletes invalid thumbnails and reports
 * completion at once. The worker reuses thumbnails whose key is already stored and downloads the
 * rest. It then marks the reused ones valid, deletes invalid ones and reports COMPLETED or FAILED.
 * Dispose clears the shared Running flag, which stops the worker loop at its next check.
 */
using System;
using System.Threading;
using System.Collections;
using Common.Util;
using Database;
using Database.Object;
using AllShareCore.Models;
using System.Collections.Generic;

namespace AllShareCore.Models.ContentsAggregation
{
    public class ThumbnailDownloadManager : IDisposable
    {
        /// <summary>
        /// Read by the worker on every pass and set to false by Dispose; once it is false, no more
        /// items are processed and no completion status is sent.
        /// </summary>
        private bool Running = true;
        /// <summary>
        /// The worker gets a reference to this same queue, not a copy, and drains it with Dequeue.
        /// </summary>
        public void StartThumbnailDownloadThread(Queue ThumbnailDownloadQueue, string udn)
        {
            if (ThumbnailDownloadQueue.Count > 0) {
                Thread thumbnailDownloadingTask = null;
                thumbnailDownloadingTask = new Thread(ExecuteCallbackRunWithQueue);
                thumbnailDownloadingTask.IsBackground = true;
                thumbnailDownloadingTask.Priority = ThreadPriority.Normal;
                object[] args = new object[] { ThumbnailDownloadQueue, udn };
                thumbnailDownloadingTask.Start(args);
            } else {
                DBManager.Instance.DeleteAllInvalidThumbnail(udn);
                ContentsAggregator.Instance.NotifyRefreshStatusChanged(udn, CADeviceRefreshStatus.COMPLETED);
                AllShareLogger.OutputDebugString(udn + "-Browse/Search Completed");
                return;
            }
        }


        /// <summary>
        /// Expects a two-element array holding the queue and the UDN; any other argument returns
        /// silently. Any exception inside is swallowed, so no status notification is sent in that
        /// case.
        /// </summary>
        private void ExecuteCallbackRunWithQueue(object obj)
        {
            if (!(obj is object[]) || (obj as object[]).Length != 2)
                return;
            object[] args = (obj as object[]);
            try
            {
                Queue mThumbList = (args[0] as Queue);
                string mUDN = (args[1] as string);
                int mThumbCnt = 0;
                if (mThumbList == null || mThumbList.Count == 0)
                    return;
                int mAllItemCount = mThumbList.Count;
                int mLoadedCnt = mAllItemCount;

                // Each list is sorted with the same comparer that BinarySearch uses below, which
                // BinarySearch needs to give correct results. A null list means that media kind is
                // never matched and is always downloaded.
                ThumbnailComparer mItemThumComparer = new ThumbnailComparer();
                ItemThumbnailKeyList VideoThumbItemList = DBManager.Instance.LoadThumbnailItemURI(DBSchema.VideoThumbnailImageTable, mUDN);
                if (VideoThumbItemList != null)
                    VideoThumbItemList.Sort(mItemThumComparer);
                ItemThumbnailKeyList PhotoThumbItemList = DBManager.Instance.LoadThumbnailItemURI(DBSchema.PhotoThumbnailImageTable, mUDN);
                if (PhotoThumbItemList != null)
                    PhotoThumbItemList.Sort(mItemThumComparer);
                ItemThumbnailKeyList MusicThumbItemList = DBManager.Instance.LoadThumbnailItemURI(DBSchema.MusicThumbnailImageTable, mUDN);
                if (MusicThumbItemList != null)
                    MusicThumbItemList.Sort(mItemThumComparer);

                ItemObjectList itemListForUpdateSetTo1 = new ItemObjectList();

                // The loop runs only while the DMS model for this UDN exists and stays ONBUILDING.
                // A missing model skips the loop entirely, so mLoadedCnt stays at the queue size
                // and FAILED is reported.
                MainLibraryDMSElement dmsM = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(mUDN);

                while (Running && mThumbList.Count > 0 && (dmsM != null && dmsM.DeviceRefreshStatus == EDeviceRefreshStatus.ONBUILDING)) {
                    ItemObject itemObj = mThumbList.Dequeue() as ItemObject;
                    if (Running && itemObj != null) {
                        // mLoadedCnt drops once for each non-null item, including items skipped
                        // for having no ThumbnailURI. It therefore reaches zero only when every
                        // queued entry was taken out as an item. Skipped items continue before
                        // mThumbCnt++, so they do not advance the progress count.
                        mLoadedCnt -= 1;
                        if (string.IsNullOrEmpty(itemObj.ThumbnailURI)) {
                            continue;
                        }
                        int binarySearch_Item = -1;
                        // Class 2 is searched in the video list, class 1 in photos and class 3 in
                        // music. A comparer hit whose Title differs from the item's Title is
                        // treated as a miss.
                        if (itemObj.Class == 2 && VideoThumbItemList != null) {
                            binarySearch_Item = VideoThumbItemList.BinarySearch(new ItemThumbnailKey(itemObj.Title, itemObj.ThumbnailURI), mItemThumComparer);
                            if (binarySearch_Item >= 0 && VideoThumbItemList[binarySearch_Item].Title != itemObj.Title)
                                binarySearch_Item = -1;
                        } else if (itemObj.Class == 1 && PhotoThumbItemList != null) {
                            binarySearch_Item = PhotoThumbItemList.BinarySearch(new ItemThumbnailKey(itemObj.Title, itemObj.ThumbnailURI), mItemThumComparer);
                            if (binarySearch_Item >= 0 && PhotoThumbItemList[binarySearch_Item].Title != itemObj.Title)
                                binarySearch_Item = -1;
                        } else if (itemObj.Class == 3 && MusicThumbItemList != null) {
                            binarySearch_Item = MusicThumbItemList.BinarySearch(new ItemThumbnailKey(itemObj.Title, itemObj.ThumbnailURI), mItemThumComparer);
                            if (binarySearch_Item >= 0 && MusicThumbItemList[binarySearch_Item].Title != itemObj.Title)
                                binarySearch_Item = -1;
                        }

                        // A stored match is only queued to be marked valid. Anything else is
                        // downloaded and inserted; a failed download returns null and leaves the
                        // item without a new thumbnail.
                        if (binarySearch_Item >= 0) {
                            itemListForUpdateSetTo1.Add(itemObj);
                        } else {
                            byte[] downloadedThumbnail = DownloadThumbnail(itemObj);
                            if (downloadedThumbnail != null) {
                                ContentsAggregator.Instance.DBAgent.InsertThumbnailToDB(itemObj, downloadedThumbnail);
                            }
                        }
                    }
                    // Progress is reported on every counted pass; for example, the third counted
                    // item of ten reports 3 of 10.
                    mThumbCnt++;
                    ContentsAggregator.Instance.SetDownloadProgressStatus(mUDN, mThumbCnt, mAllItemCount);
                }

                // A FAILED refresh skips marking reused thumbnails valid and only deletes the
                // invalid ones.
                if (dmsM != null && dmsM.DeviceRefreshStatus == EDeviceRefreshStatus.FAILED) {
                    DBManager.Instance.DeleteAllInvalidThumbnail(mUDN);
                    return;
                }

                // This runs even after Dispose, because it does not check Running.
                if (!string.IsNullOrEmpty(mUDN)) {
                    DBManager.Instance.UpdateThumbnailIAllValid(itemListForUpdateSetTo1);
                    DBManager.Instance.DeleteAllInvalidThumbnail(mUDN);
                    itemListForUpdateSetTo1.Clear();
                }

                // The status is read again after the database work, and a FAILED status here also
                // suppresses the notification.
                if (dmsM != null && dmsM.DeviceRefreshStatus == EDeviceRefreshStatus.FAILED) {
                    return;
                }

                if (Running) {
                    // Example: with a queue of 5 where the status leaves ONBUILDING after 3 items,
                    // mLoadedCnt stays at 2, so FAILED is reported.
                    if (mLoadedCnt == 0) {
                        ContentsAggregator.Instance.NotifyRefreshStatusChanged(mUDN, CADeviceRefreshStatus.COMPLETED);
                    } else {
                        ContentsAggregator.Instance.NotifyRefreshStatusChanged(mUDN, CADeviceRefreshStatus.FAILED);
                    }
                    AllShareLogger.OutputDebugString(mUDN + "-Browse/Search Completed");
                }

                if (VideoThumbItemList != null)
                    VideoThumbItemList.Clear();
                if (PhotoThumbItemList != null)
                    PhotoThumbItemList.Clear();
                if (MusicThumbItemList != null)
                    MusicThumbItemList.Clear();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Returns null when the item has no ThumbnailURI, although the request itself uses
        /// ThumbnailDownloadURI. Any download or URI error is logged and gives null, and the client
        /// is disposed on every path.
        /// </summary>
        private byte[] DownloadThumbnail(ItemObject itemObject)
        {
            ExtendedWebClient webClient = new ExtendedWebClient();
            try {
                if (string.IsNullOrEmpty(itemObject.ThumbnailURI))
                    return null;
                return webClient.DownloadData(new Uri(itemObject.ThumbnailDownloadURI));
            }
            catch (Exception ex) {
                AllShareLogger.OutputDebugString("[DOWN] ERROR : " + itemObject.Title + " - " + ex.ToString());
            }
            finally {
                webClient.Dispose();
            }
            return null;
        }

        #region IDisposable 멤버

        /// <summary>
        /// Only clears Running; a download already in progress finishes before the worker sees the
        /// flag.
        /// </summary>
        public void Dispose()
        {
            Running = false;
        }

        #endregion
    }
}
