/*
 * Rebuilds one media server's share of the main library database from a full browse of that
 * server. StartAggregation starts a background thread that raises STARTED, clears the server's
 * stored rows, browses everything, drops duplicates and passes the list to InsertMediaList.
 * InsertMediaList turns each non-container entry into a database item with its resources and
 * writes them as one batch. It then queues the same items for thumbnail download. Progress and
 * failure go out through OnRefreshStatusChanged, and a device whose element is marked FAILED has
 * its browse result thrown away before any write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLNA;
using DLNA.Media;
using DLNA.Controller.Server;
using System.Threading;
using System.Collections;

namespace AllShareCore.Models.ContentsAggregation
{
    public class ContentsAggregator : IDisposable
    {
        /// <summary>
        /// Handlers get the device UDN and its new status; because NotifyRefreshStatusChanged is
        /// called from the worker threads started here, handlers can run off the UI thread.
        /// </summary>
        public delegate void RefreshStatusChanged(object sender, string DeviceUDN, CADeviceRefreshStatus RefreshStatus);
        /// <summary>
        /// DMS 마다 메인라이브러리 Refresh 이벤트가 발생
        /// </summary>
        public event RefreshStatusChanged OnRefreshStatusChanged;

        public event DownloadProgressed OnDownloadProgressed;

        /// <summary>
        /// Created lazily by Instance; the constructor is public, so other objects can exist, but
        /// StopAggregation always raises its event on this shared one.
        /// </summary>
        private static ContentsAggregator instance;

        private AggregationDBAgent aggregationDbAgent = new AggregationDBAgent();
        private AggregationMode mode = AggregationMode.MANUAL;
        /// <summary>
        /// Receives a queue of freshly inserted items from InsertMediaList for each successful
        /// browse, and is disposed with this object.
        /// </summary>
        private ThumbnailDownloadManager thumbnailDownloadManager = new ThumbnailDownloadManager();

        public ContentsAggregator()
        {
        }

        public AggregationDBAgent DBAgent
        {
            get
            {
                return aggregationDbAgent;
            }
        }
        public static ContentsAggregator Instance
        {
            get
            {
                // Locking on the type object makes concurrent first calls agree on a single
                // instance.
                lock (typeof(ContentsAggregator))
                {
                    if (instance == null)
                    {
                        instance = new ContentsAggregator();
                    }
                    return instance;
                }
            }
        }

        public AggregationMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        public void Dispose()
        {
            thumbnailDownloadManager.Dispose();
        }

        #region Database 관련.
        /// <summary>
        /// Linear scan; an item counts as a duplicate only when its title matches exactly (ordinal,
        /// case-sensitive) and its size is equal, and an empty list gives false.
        /// </summary>
        private bool CheckDuplicatedItem(Database.Object.ItemObjectList itemObjectList, string title, long size)
        {
            foreach (Database.Object.ItemObject item in itemObjectList)
            {
                if (item.Title.Equals(title) && item.Size == size)
                {
                    return true;
                }
            }
            return false;
        }

        private void InsertIntoDB(Database.Object.ItemObject itemObject)
        {
            DBAgent.InsertObjectItemToDB(itemObject);
        }

        /// <summary>
        /// Empty lists are skipped, and the loop stops at the first list the agent rejects, leaving
        /// any earlier lists already inserted.
        /// </summary>
        private bool InsertIntoDB(Database.Object.ItemObjectList[] objLists)
        {
            foreach (Database.Object.ItemObjectList objList in objLists)
            {
                if (objList.Count > 0)
                {
                    bool ret = DBAgent.InsertObjectListToDB(objList);
                    if (!ret)
                    {
                        Common.Util.AllShareLogger.OutputDebugString("CA-Error in inserting items to DB");
                        return false;
                    }
                }
            }

            return true;
        }

        private bool InsertIntoDB(Database.Object.ItemObjectList objList)
        {
            // An empty list returns true without touching the database, so a browse that yields
            // only containers still counts as a success.
            if (objList.Count > 0)
            {
                bool ret = DBAgent.InsertObjectListToDB(objList);
                if (!ret)
                {
                    Common.Util.AllShareLogger.OutputDebugString("CA-Error in inserting items to DB");
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// DlnaMedia 객체로부터 DB 객체를 만들어냄. Resource 정보를 binding한다.
        /// </summary>
        /// <param name="objectItem"></param>
        /// <param name="media"></param>
        private void SetPlayItemFromResourceList(Database.Object.ItemObject objectItem, DlnaMedia media)
        {
            // Without an original resource the item gets no default resource, no extra resources
            // and no JPEG_TN thumbnail.
            Resource res = media.OriginalMedia;
            if (res == null)
                return;

            // 원본 리소스 정보 입력
            var originalResource = new Database.Object.ItemResource(
                res.URL, objectItem.UUID, objectItem.ObjectID,
                res.ProtocolInfo, res.Transport, res.Duration,
                res.Resolution, res.Size, res.Mimetype);

            objectItem.SetDefaultResource(
                originalResource,
                objectItem.Format,
                res.VideoCodec,
                res.AudioCodec,
                res.Bitrate
            );

            foreach (var resource in media.Resources)
            {
                var objResource = new Database.Object.ItemResource(
                    resource.URL, objectItem.UUID, objectItem.ObjectID,
                    resource.ProtocolInfo, resource.Transport, resource.Duration,
                    resource.Resolution, resource.Size, resource.Mimetype);

                objectItem.resourceList.Add(objResource);

                // Album art set by InsertMediaList takes precedence; otherwise the first resource
                // whose protocol info carries the JPEG_TN profile becomes the thumbnail, and later
                // ones are ignored.
                if (string.IsNullOrEmpty(objectItem.ThumbnailURI)
                    && resource.ProtocolInfo.Contains("ORG_PN=JPEG_TN")
                    )
                {
                    objectItem.ThumbnailURI = resource.URL;
                }
            }
        }

        public void NotifyRefreshStatusChanged(string deviceUDN, CADeviceRefreshStatus refreshStatus)
        {
            if (OnRefreshStatusChanged != null)
            {
                OnRefreshStatusChanged(this, deviceUDN, refreshStatus);
            }
        }

        /// <summary>
        /// Converts a browse result into database items, writes them in one batch and, on success,
        /// starts thumbnail download for the same items.
        /// </summary>
        public void InsertMediaList(List<DlnaMedia> list, string udn, string friendlyName)
        {
            Database.Object.ItemObjectList itemObjectListDb = new Database.Object.ItemObjectList();
            Queue downloadThumbnailQueue = new Queue();

            foreach (DlnaMedia media in list)
            {
                // Containers are folders rather than playable media, so only items are stored.
                if (media.Type != ObjectType.Container)
                {
                    Database.Object.ItemObject objectItem = new Database.Object.ItemObject(
                        media.ObjectId, udn, media.ObjectParentId, media.CreateDate,
                        media.Title, (int)media.Type, media.Genre, media.Album, media.Artist.Name,
                        media.AlbumArtURI.URI, friendlyName, media.DCMInfo, media.MTAMetaInfo, media.BookMark,
                        media.FValue, media.ExposureTime, media.ISO, media.Model, media.Longitude, media.Latitude,
                        media.ModificationDate, media.LastPlayTime, media.CaptionURL, media.CaptionSubURL, media.CaptionExt);
                    if (!string.IsNullOrEmpty(media.AlbumArtURI.URI))
                    {
                        objectItem.ThumbnailURI = media.AlbumArtURI.URI;
                    }

                    SetPlayItemFromResourceList(objectItem, media);
                    itemObjectListDb.Add(objectItem);
                    // The queue holds the same objects as the database list, so the downloader
                    // works on items that are about to be inserted.
                    downloadThumbnailQueue.Enqueue(objectItem);
                }
            }

            
            // The device state is read after the whole list has been built, so a stop raised while
            // converting still discards the result.
            MainLibraryDMSElement dms = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(udn);
            // A refresh marked failed, for example by StopAggregation, or a server no longer listed
            // drops the whole browse result before anything is written.
            if (dms == null || dms.DeviceRefreshStatus == EDeviceRefreshStatus.FAILED)
            {
                return;
            }

            // On failure no thumbnails are fetched and subscribers get FAILED; on success this
            // method raises no completion status of its own.
            if (InsertIntoDB(itemObjectListDb))
            {
                if (dms == null || dms.DeviceRefreshStatus != EDeviceRefreshStatus.FAILED)
                {
                    thumbnailDownloadManager.StartThumbnailDownloadThread(downloadThumbnailQueue, udn);
                    Common.Util.AllShareLogger.OutputDebugString(friendlyName + "-Search Completed");
                }
            }
            else
            {
                Common.Util.AllShareLogger.OutputDebugString(friendlyName + "-Search FAILED or STOPPED");
                NotifyRefreshStatusChanged(udn, CADeviceRefreshStatus.FAILED);
            }
        }

        /// <summary>
        /// Returns true straight away; the real outcome arrives later through
        /// OnRefreshStatusChanged.
        /// </summary>
        public bool StartAggregation(DMS server)
        {
            Thread addContentThread = new Thread(new ParameterizedThreadStart(AddContentsToMainLibraryProc));
            addContentThread.IsBackground = true;
            addContentThread.Priority = ThreadPriority.AboveNormal;
            addContentThread.Start(server);
            return true;
        }

        private void AddContentsToMainLibraryProc(object obj)
        {
            // A non-server argument ends the thread silently, with no status event.
            if (!(obj is DMS))
                return;

            DMS server = obj as DMS;
            
            // STARTED is raised and the stored rows are removed before browsing, so if BrowseAll
            // throws, the server's old items are already gone when FAILED is sent.
            NotifyRefreshStatusChanged(server.UDN, CADeviceRefreshStatus.STARTED);

            // DB에 있는 내용 삭제.
            DBAgent.RemoveContentsFromDB(server.UDN, false);

            try
            {
                List<DlnaMedia> result = server.BrowseAll();
                MainLibraryDMSElement dms = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(server.UDN);
                // A missing element does not stop processing here, but InsertMediaList returns on
                // it later, so nothing is written in that case either.
                if (dms != null && dms.DeviceRefreshStatus == EDeviceRefreshStatus.FAILED)
                {
                    return;
                }


                // 중복된 항목을 삭제
                DateTime dt = DateTime.Now;
                // Distinct keeps the first of each group that MediaComparer treats as equal and
                // preserves the browse order.
                result = result.Distinct(new MediaComparer()).ToList();
                Console.WriteLine("[Distinct] " + (DateTime.Now - dt).TotalSeconds);

                InsertMediaList(result, server.UDN, server.FriendlyName);
            }
            catch (Exception)
            {
                // Any exception from the browse, de-duplication, conversion or insert ends the
                // refresh with FAILED.
                NotifyRefreshStatusChanged(server.UDN, CADeviceRefreshStatus.FAILED);
            }
        }

        /// <summary>
        /// Only announces FAILED on the shared instance; it does not interrupt a running browse
        /// thread, which relies on the device state checks to drop its result.
        /// </summary>
        public void StopAggregation(string DeviceUDN)
        {
            Instance.NotifyRefreshStatusChanged(DeviceUDN, CADeviceRefreshStatus.FAILED);
        }

        public void RemoveItems(string DeviceUDN)
        {
            Thread removeItemsThread = new Thread(new ParameterizedThreadStart(RemoveContentsToMainLibraryProc));
            removeItemsThread.IsBackground = true;
            removeItemsThread.Start(DeviceUDN);
        }

        /// <summary>
        /// A null, non-string or empty UDN does nothing.
        /// </summary>
        private void RemoveContentsToMainLibraryProc(object obj)
        {
            string DeviceUDN = obj as string;
            if (String.IsNullOrEmpty(DeviceUDN))
            {
                return;
            }
            DBAgent.RemoveContentsFromDB(DeviceUDN, true);
        }

        /// <summary>
        /// Passes the UDN and counts unchanged to OnDownloadProgressed subscribers, if there are
        /// any.
        /// </summary>
        public void SetDownloadProgressStatus(string UDN, int count, int totalCnt)
        {
            if (OnDownloadProgressed != null)
            {
                OnDownloadProgressed(UDN, count, totalCnt);
            }
        }
    }
}
