using System;
using System.Collections.Generic;

using AllShare;
using DLNA;
using DLNA.Media;
using Common.Util;
using System.Runtime.CompilerServices;

using System.Data;
using AllShareCore.Models;
using System.Globalization;
using Database;
using Database.Object;
using System.IO;

namespace AllShareCore.Util.DBAccess
{
    public class AllShareDBAgent : IDisposable
    {
        /// <summary>
        /// Static, and rewritten by every dbinit call; it holds a full connection string ("Data
        /// Source=..."), not a bare file path.
        /// </summary>
        public static String dbPath;

        private static AllShareDBAgent instance = null;
        /// <summary>
        /// Creates the shared instance lazily under a lock on the type, so concurrent first calls
        /// build one instance and run dbinit once. The constructor is public, and each other new
        /// AllShareDBAgent also runs dbinit.
        /// </summary>
        public static AllShareDBAgent Instance
        {
            get
            {
                lock (typeof(AllShareDBAgent))
                {
                    if (instance == null)
                    {
                        instance = new AllShareDBAgent();
                    }
                    return instance;
                }
            }
        }

        public void Init()
        {
        }

        public AllShareDBAgent()
        {
            dbinit();
        }

        public void Dispose()
        {
        }

        public void dbinit()
        {
            // The connection string and the directory check build the same folder path from
            // ApplicationData, so the folder exists before DBManager is pointed at the file.
            dbPath = "Data Source=" + Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Quavilor\\AllShare\\DB\\AllShareContents.db";


            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Quavilor\\AllShare\\DB\\"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Quavilor\\AllShare\\DB\\");

            }

            // The four item tables (music, photo, video, document) share
            // ItemObjectTableColumnInfo, and the three thumbnail tables share
            // ItemThumbnailColumns, so each group differs only by table name.
            DBSchema mainDB = new DBSchema();
            DBSchema.ColumnInfo[] dmsList = mainDB.DMSDeviceTableColumnInfo;
            DBSchema.ColumnInfo[] mobject = mainDB.ItemObjectTableColumnInfo;
            DBSchema.ColumnInfo[] pobject = mainDB.ItemObjectTableColumnInfo;
            DBSchema.ColumnInfo[] vobject = mainDB.ItemObjectTableColumnInfo;
            DBSchema.ColumnInfo[] dobject = mainDB.ItemObjectTableColumnInfo;
            DBSchema.ColumnInfo[] resources = mainDB.ItemResourceTableColumnInfo;
            DBSchema.ColumnInfo[] thumbnails = mainDB.ItemThumbnailColumns;

            DBManager.Instance.SetConnectionURL(dbPath);
            // Each table is created only when CheckTables reports it missing; existing tables and
            // their rows are kept, and their columns aren't compared with the schema.
            if (!DBManager.Instance.CheckTables(DBSchema.DMSListTable))
            {
                DBManager.Instance.CreateTable(DBSchema.DMSListTable, dmsList);
            }

            if (!DBManager.Instance.CheckTables(DBSchema.MusicObjectTable))
            {
                DBManager.Instance.CreateTable(DBSchema.MusicObjectTable, mobject);
            }

            if (!DBManager.Instance.CheckTables(DBSchema.PhotoObjectTable))
            {
                DBManager.Instance.CreateTable(DBSchema.PhotoObjectTable, pobject);
            }
            if (!DBManager.Instance.CheckTables(DBSchema.VideoObjectTable))
            {
                DBManager.Instance.CreateTable(DBSchema.VideoObjectTable, vobject);
            }
            if (!DBManager.Instance.CheckTables(DBSchema.DocumentObjectTable))
            {
                DBManager.Instance.CreateTable(DBSchema.DocumentObjectTable, dobject);
            }

            if (!DBManager.Instance.CheckTables(DBSchema.ResourceTable))
            {
                DBManager.Instance.CreateTable(DBSchema.ResourceTable, resources);
            }

            if (!DBManager.Instance.CheckTables(DBSchema.MusicThumbnailImageTable))
            {
                DBManager.Instance.CreateTable(DBSchema.MusicThumbnailImageTable, thumbnails);
            }

            if (!DBManager.Instance.CheckTables(DBSchema.PhotoThumbnailImageTable))
            {
                DBManager.Instance.CreateTable(DBSchema.PhotoThumbnailImageTable, thumbnails);
            }

            if (!DBManager.Instance.CheckTables(DBSchema.VideoThumbnailImageTable))
            {
                DBManager.Instance.CreateTable(DBSchema.VideoThumbnailImageTable, thumbnails);
            }

            DBManager.Instance.ExecutePRAGMACommand(DBManager._dbCommandEnum.DBCMD_PRAGMA_SYNC_OFF);
            DBManager.Instance.ExecutePRAGMACommand(DBManager._dbCommandEnum.DBCMD_PRAGMA_CACHE_SIZE_SET);
            DBManager.Instance.ExecutePRAGMACommand(DBManager._dbCommandEnum.DBCMD_PRAGMA_TEMP_STORE_MEMORY);
        }

       

        #region Update DB Infomation

        /// <summary>
        /// LastPlayedDate is written with the invariant sortable "s" pattern (yyyy-MM-ddTHH:mm:ss),
        /// so the text doesn't depend on the current culture; BookMark is stored as its ToString
        /// text.
        /// </summary>
        public void UpdateAdditionalInfoToDB(MediaElementModel media)
        {
            AdditionalInfo additionalInfo = new AdditionalInfo(media.DeviceUDN,
                media.ContentUri,
                media.ObjectID,
                media.PlayCount,
                media.LastPlayedDate.ToString("s", System.Globalization.CultureInfo.InvariantCulture),
                media.Preference,
                media.BookMark.ToString()
            );

            DBManager.Instance.UpdateAdditionalInfo(ConvertToDBMediaType(media.MediaElementType), additionalInfo);
        }

        /// <summary>
        /// Returns whatever DBManager.InsertDMSRecord reports; the record takes UDN, system update
        /// ID, name, IP address and the library flag from the model.
        /// </summary>
        public bool InsertDMSToDB(DMSElementModel dmsElement)
        {
            DMSDevice dmsDevice = new DMSDevice(dmsElement.DeviceUDN,
                dmsElement.SystemUpdateID,
                dmsElement.FriendlyName,
                dmsElement.IPAddress,
                dmsElement.IsAddedToLibrary
            );

            return DBManager.Instance.InsertDMSRecord(dmsDevice);
        }

        /// <summary>
        /// Asks the database by UDN, unlike ManagedDMSList.CheckIsAddToLibrary, which checks the
        /// in-memory list.
        /// </summary>
        public bool CheckIsAddToLibrary(string DeviceUDN)
        {
            return DBManager.Instance.CheckIsAddToLibraryByUUID(DeviceUDN);
        }

        #endregion

        #region Thumbnail Info

        public void InsertThumbnailToDB(MediaElementModel media, byte[] byteThumbnail)
        {
            // The thumbnail URI goes through ItemObject.StripIPURL here and in GetThumbnailFromDB,
            // so the stored key and the lookup key are formed the same way.
            String replaceURIThumbnail = ItemObject.StripIPURL(media.ThumbnailUri);
            String replaceTitle = "";

            // Single quotes in the title are doubled, as in an SQL string literal: "Rock 'n' Roll"
            // becomes "Rock ''n'' Roll". A null or empty title is stored as an empty string.
            if (!String.IsNullOrEmpty(media.Title))
            {
                replaceTitle = media.Title.Replace("'", "''");
            }

            ItemThumbnail itemThumbnail = new ItemThumbnail(replaceTitle, replaceURIThumbnail, byteThumbnail, media.DeviceUDN, media.FileSize);
            DBManager.Instance.InsertThumbnail(ConvertToDBMediaType(media.MediaElementType), itemThumbnail);
        }

        public byte[] GetThumbnailFromDB(AllShare.Media.MediaType mediaType, String thumbnailURI, String deviceUDN)
        {
            String replaceURIThumbnail = ItemObject.StripIPURL(thumbnailURI);
            return DBManager.Instance.LoadThumbnailItem(ConvertToDBMediaType(mediaType), replaceURIThumbnail, deviceUDN);
        }

        #endregion

        /// <summary>
        /// Always returns a list, which is empty when no rows come back; rows that fail to convert
        /// are left out.
        /// </summary>
        public List<Resource> GetResourceList(AllShare.Media.MediaType mediaType, string deviceUDN, string objectID)
        {
            DataTable dtResources = DBManager.Instance.GetResourceList(ConvertToDBMediaType(mediaType), deviceUDN, objectID);
            List<Resource> detailList = new List<Resource>();

            DataTableToItemResourceList(dtResources, detailList);

            if (detailList == null)
            {
                return null;
            }
            return detailList;
        }
        private void DataTableToItemResourceList(DataTable dataTable, List<Resource> detailList)
        {
            // Columns are read by position: 0 URL, 1 duration, 2 size, 3 resolution, 4 protocol
            // info and 6 MIME type; column 5 isn't read. A row whose duration can't convert to
            // Int32, such as a DBNull value, is logged and skipped, and later rows are still read.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                try
                {
                    DataRow dataRow = dataTable.Rows[i];
                    Resource itemResource = new Resource();

                    itemResource.URL = dataRow[0].ToString();
                    itemResource.Duration = Convert.ToInt32(dataRow[1]);
                    itemResource.Size = dataRow[2].ToString();
                    itemResource.Resolution = dataRow[3].ToString();
                    itemResource.ProtocolInfo = dataRow[4].ToString();
                    itemResource.Mimetype = dataRow[6].ToString();
                    detailList.Add(itemResource);
                }
                catch (Exception e) { AllShareLogger.OutputDebugString("DataTableToItemResourceList Error: " + e.StackTrace); }
            }
        }

        /// <summary>
        /// Maps to the DB's numbers (Database.Object.MediaType): image 1, video 2, audio 3. Every
        /// other type maps to 5.
        /// </summary>
        public static int ConvertToDBMediaType(AllShare.Media.MediaType type)
        {
            int mediaType = 5;

            AllShare.Media.MediaType mtype = type;
            switch (mtype)
            {
                case AllShare.Media.MediaType.IMAGE:
                    mediaType = 1;
                    break;

                case AllShare.Media.MediaType.VIDEO:
                    mediaType = 2;
                    break;

                case AllShare.Media.MediaType.AUDIO:
                    mediaType = 3;
                    break;

            }
            
            return mediaType;
        }

        public void RemoveNotLibrariedDataFromDB()
        {
        }
    }
}
