/*
 * Downloads thumbnails for the items queued on a TargetDevice on a background thread and reports
 * progress and a final refresh status to ContentsAggregator. If the queue is empty,
 * StartThumbnailDownloadThread finishes the device at once. Otherwise it starts
 * ExecuteCallbackRun, which loads the stored thumbnail keys for video, photo and music, then
 * drains the queue. Items already stored with the same title are collected, and the rest are
 * fetched synchronously through DownloadThumbnail. Afterwards the collected items are passed to
 * UpdateThumbnailIAllValid and DeleteAllInvalidThumbnail runs for the device. Dispose clears
 * Running, which stops the loop at its next check.
 */
using System;
using System.Net;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using ContentsAggregation.Data;
using Database.Object;
using ContentsAggregation.Common.Util;

namespace ContentsAggregation
{
    public class ThumbnailDownloadManager : IDisposable
    {

        /// <summary>
        /// Running is checked before each item and again before the final status is reported. If
        /// Dispose runs mid-download, the device gets neither COMPLETED nor FAILED from this class.
        /// </summary>
        private bool Running = true;

        private ItemObject CurrentItemObject;

        /// <summary>
        /// One client serves every synchronous download made by this instance, including downloads
        /// on threads started by repeated StartThumbnailDownloadThread calls.
        /// </summary>
        ExtendedWebClient client = new ExtendedWebClient();


        public void StartThumbnailDownloadThread(TargetDevice target)
        {
            if (target == null)
                return;

            // When there is nothing to download, the device is still finished the same way the
            // worker finishes it: invalid thumbnails are purged, the end time is set and the
            // status becomes COMPLETED, all without starting a thread.
            if (target.ThumbnailDownloadQueue.Count == 0)
            {
                Database.DBManager.Instance.DeleteAllInvalidThumbnail(target.dmsObject.DeviceUDN);
                target.EndTime = DateTime.Now;
                ContentsAggregator.Instance.SetDeviceRefreshStatus(target, CADeviceRefreshStatus.COMPLETED);

                AllShareLogger.OutputDebugString(target.dmsObject.FriendlyName + "-Browse/Search Completed");
                return;
            }

            Thread downloadThumbnailThread = null;
            // A new background thread is started for each call, so it does not keep the process
            // alive on exit.
            downloadThumbnailThread = new Thread(new ParameterizedThreadStart(ExecuteCallbackRun));
            downloadThumbnailThread.IsBackground = true;
            downloadThumbnailThread.Priority = ThreadPriority.AboveNormal;
            downloadThumbnailThread.IsBackground = true;
            downloadThumbnailThread.Start(target);
        }


        private void ExecuteCallbackRun(object obj)
        {
            try
            {
                TargetDevice target = obj as TargetDevice;
                if (target.ThumbnailDownloadQueue.Count == 0)
                {
                    return;
                }

                // TotalEnq is a snapshot of the queue size. ProgressCount counts down for each
                // non-null item dequeued, and ProgressCountRate counts up for the progress
                // callback. For example, with 5 queued entries of which one is null, ProgressCount
                // ends at 1, and the device is reported FAILED.
                int TotalEnq = target.ThumbnailDownloadQueue.Count;
                int ProgressCount = TotalEnq;
                int ProgressCountRate = 0;

                string strDeviceUDN = target.dmsObject.DeviceUDN;

                ThumbnailComparer comparer = new ThumbnailComparer();

                // Each list is sorted with the same comparer that BinarySearch uses below, because
                // a binary search needs the list ordered by its search comparer.
                ItemThumbnailKeyList videoThumbnailURIList = Database.DBManager.Instance.LoadThumbnailItemURI(Database.DBSchema.VideoThumbnailImageTable, strDeviceUDN);
                if (videoThumbnailURIList != null)
                {
                    videoThumbnailURIList.Sort(comparer);
                }

                ItemThumbnailKeyList photoThumbnailURIList = Database.DBManager.Instance.LoadThumbnailItemURI(Database.DBSchema.PhotoThumbnailImageTable, strDeviceUDN);
                if (photoThumbnailURIList != null)
                {
                    photoThumbnailURIList.Sort(comparer);
                }

                ItemThumbnailKeyList musicThumbnailURIList = Database.DBManager.Instance.LoadThumbnailItemURI(Database.DBSchema.MusicThumbnailImageTable, strDeviceUDN);
                if (musicThumbnailURIList != null)
                {
                    musicThumbnailURIList.Sort(comparer);
                }

                // This list collects the items whose thumbnails are already stored, so they are
                // all handed to UpdateThumbnailIAllValid in one call after the loop.
                ItemObjectList InsertedItemObjectIDList = new ItemObjectList();



                while (Running && target.ThumbnailDownloadQueue.Count > 0)
                {
                    ItemObject item = target.DequeueThumbnailItem();
                    // A null entry is skipped without decrementing ProgressCount or reporting
                    // progress. After Dispose, continue simply falls back to the loop condition,
                    // which then exits.
                    if (!Running || item == null)
                        continue;
                    ProgressCount--;

                    // An item with no thumbnail URI is neither downloaded nor collected, but it
                    // still counts toward progress.
                    if (!string.IsNullOrEmpty(item.ThumbnailURI))
                    {
                        int searchIndex = -1;
                        if (item.Class == (int)MediaClass.VIDEO)
                        {
                            if (videoThumbnailURIList != null)
                            {
                                // A hit from the comparer alone is not enough: the stored title
                                // must also equal the item's title. Otherwise the index is reset
                                // to -1 and the thumbnail is downloaded again.
                                searchIndex = videoThumbnailURIList.BinarySearch(new ItemThumbnailKey(item.Title, item.ThumbnailURI), comparer);
                                if (searchIndex >= 0)
                                {
                                    if (videoThumbnailURIList[searchIndex].Title != item.Title)
                                        searchIndex = -1;
                                }
                            }
                        }
                        else if (item.Class == (int)MediaClass.IMAGE)
                        {
                            if (photoThumbnailURIList != null)
                            {
                                searchIndex = photoThumbnailURIList.BinarySearch(new ItemThumbnailKey(item.Title, item.ThumbnailURI), comparer);
                                if (searchIndex >= 0)
                                {
                                    if (photoThumbnailURIList[searchIndex].Title != item.Title)
                                        searchIndex = -1;
                                }
                            }

                        }
                        else if (item.Class == (int)MediaClass.SONG)
                        {
                            if (musicThumbnailURIList != null)
                            {
                                searchIndex = musicThumbnailURIList.BinarySearch(new ItemThumbnailKey(item.Title, item.ThumbnailURI), comparer);
                                if (searchIndex >= 0)
                                {
                                    if (musicThumbnailURIList[searchIndex].Title != item.Title)
                                        searchIndex = -1;
                                }
                            }
                        }

                        // Items of any other media class keep -1 here and are always downloaded.
                        if (searchIndex >= 0)
                        {
                            InsertedItemObjectIDList.Add(item);
                        }
                        else
                        {
                            DownloadThumbnail(item);
                        }
                    }

                    ProgressCountRate++;
                    ContentsAggregator.Instance.SetDownloadProgressStatus(target.dmsObject.DeviceUDN, ProgressCountRate, TotalEnq);
                }


                // UpdateThumbnailIAllValid runs before DeleteAllInvalidThumbnail, so the items
                // matched in this run are updated before the delete for the device runs.
                if (!string.IsNullOrEmpty(strDeviceUDN))
                {
                    Database.DBManager.Instance.UpdateThumbnailIAllValid(InsertedItemObjectIDList);
                    Database.DBManager.Instance.DeleteAllInvalidThumbnail(strDeviceUDN);
                    InsertedItemObjectIDList.Clear();
                }


                if (Running && target != null)
                {
                    target.EndTime = DateTime.Now;
                    // Zero means every entry counted at the start was dequeued as a non-null item.
                    // Entries added to the queue during the run push the count below zero, which
                    // also yields FAILED.
                    if (ProgressCount == 0)
                    {
                        ContentsAggregator.Instance.SetDeviceRefreshStatus(target, CADeviceRefreshStatus.COMPLETED);
                    }
                    else
                    {
                        ContentsAggregator.Instance.SetDeviceRefreshStatus(target, CADeviceRefreshStatus.FAILED);
                    }

                    AllShareLogger.OutputDebugString(target.dmsObject.FriendlyName + "-Browse/Search Completed");
                }


                if (videoThumbnailURIList != null)
                    videoThumbnailURIList.Clear();

                if (photoThumbnailURIList != null)
                    photoThumbnailURIList.Clear();

                if (musicThumbnailURIList != null)
                    musicThumbnailURIList.Clear();



            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Each download blocks the worker thread. Exceptions are logged per item, so one failed
        /// thumbnail does not stop the loop. The check uses ThumbnailURI, while the request uses
        /// ThumbnailDownloadURI.
        /// </summary>
        private void DownloadThumbnail(ItemObject itemObject)
        {
            try
            {
                if (string.IsNullOrEmpty(itemObject.ThumbnailURI))
                    return;

                byte[] result = null;

                // new Uri throws UriFormatException on a malformed address, and DownloadData
                // throws WebException on a network failure; both are caught below.
                result = client.DownloadData(new Uri(itemObject.ThumbnailDownloadURI));

                if (result != null)
                {
                    ContentsAggregator.Instance.DBAgent.InsertThumbnailToDB(itemObject, result);
                }

            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString("[DOWN] ERROR : " + itemObject.Title + " - " + ex.ToString());
            }
        }


        /// <summary>
        /// This is a completion handler for an asynchronous download. On success it stores the
        /// result for CurrentItemObject; a cancellation or an error is only logged.
        /// </summary>
        private void client_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            byte[] bResult = null;

            if (e.Error == null && !e.Cancelled)
            {
                bResult = e.Result;
                ContentsAggregator.Instance.DBAgent.InsertThumbnailToDB(CurrentItemObject, bResult);
            }
            else if (e.Error == null && e.Cancelled)
            {
                AllShareLogger.OutputDebugString("[DOWN] Finished by Cancele");
            }
            else if (e.Error != null)
            {
                if (e.Error.GetType() == typeof(WebException))
                {
                    AllShareLogger.OutputDebugString("[DOWN] ERROR : " + e.Error.Message);
                }
                else
                {
                    AllShareLogger.OutputDebugString("[DOWN] ERROR : " + e.Error.Message);
                }
            }
            else
            {
                AllShareLogger.OutputDebugString("[DOWN] OTHER CASE : " + e.UserState.ToString());
            }


        }


        #region IDisposable Members

        /// <summary>
        /// Dispose only clears the flag, so a download already in progress finishes before the loop
        /// sees it.
        /// </summary>
        public void Dispose()
        {
            Running = false;
        }

        #endregion

    }
}
