/*
 * Reads media rows from the database through DBManager and turns them into MediaElementListModel
 * lists. The parameterless audio, image and video loaders query type codes 3, 1 and 2 against the
 * current DMS list. The often-played and recently-played loaders use their own queries. Each of
 * these keeps a cached list per kind and returns that same cached object when a new result has the
 * same ObjectIDs in the same order; otherwise the new list replaces it. The per-device overloads
 * query a single UDN and leave the caches alone. Every row goes through DataTableToAllShareModel,
 * which maps fixed column positions to model fields. Empty results give a new empty list, and
 * exceptions are logged and returned as null.
 */
namespace AllShareCore.Util.DBAccess
{
    using AllShareCore.Models;
    using Common.Util;
    using Database;
    using System;
    using System.Collections;
    using System.Data;
    
    public class DBContentsDataLoader
    {
        public static string dbPath;
        /// <summary>
        /// Cached result of the last non-empty parameterless load of each kind. InitializeList
        /// empties these in place.
        /// </summary>
        private AllShareCore.Models.MediaElementListModel audioContentsList;
        private AllShareCore.Models.MediaElementListModel oftenPlayedContentsList;
        private AllShareCore.Models.MediaElementListModel photoContentsList;
        private AllShareCore.Models.MediaElementListModel recentlyPlayedContentsList;
        private AllShareCore.Models.MediaElementListModel videoContentsList;

        public DBContentsDataLoader()
        {
            this.oftenPlayedContentsList = new AllShareCore.Models.MediaElementListModel();
            this.recentlyPlayedContentsList = new AllShareCore.Models.MediaElementListModel();
            this.videoContentsList = new AllShareCore.Models.MediaElementListModel();
            this.audioContentsList = new AllShareCore.Models.MediaElementListModel();
            this.photoContentsList = new AllShareCore.Models.MediaElementListModel();
            // Each new loader calls Init on the shared AllShareDBAgent instance, before any of its
            // loads can run.
            AllShareDBAgent.Instance.Init();
        }

        public AllShareCore.Models.MediaElementListModel LoadAudioContentsFromDB()
        {
            try
            {
                AllShareLogger.OutputDebugString("##########LoadAudioContentsFromDB Start" + DateTime.Now.ToLongTimeString());
                AllShareCore.Models.MediaElementListModel contentsList = new AllShareCore.Models.MediaElementListModel();
                AllShareLogger.OutputDebugString("##########Select From DB Start - " + DateTime.Now.ToLongTimeString());
                // The current DMS list from ManagedDMSListM is the device argument, and 3 is the
                // type code this loader requests.
                DataTable dataTable = DBManager.Instance.LoadMainContentsByType(3, ContentsMainModel.Instance.ManagedDMSListM.GetCurrentDMSList());
                AllShareLogger.OutputDebugString("##########Select From DB Finished - " + DateTime.Now.ToLongTimeString());
                // A null or empty table returns a fresh empty list and leaves the audio cache
                // unchanged. A later load equal to the old cache can therefore still return the
                // older cached object.
                if ((dataTable == null) || (dataTable.Rows.Count == 0))
                {
                    return contentsList;
                }
                AllShareLogger.OutputDebugString("##########Model Update Start - " + DateTime.Now.ToLongTimeString());
                // If a row fails to convert, the rows before it are kept and this method carries
                // on with the shorter list.
                this.DataTableToAllShareModel(contentsList, dataTable, true);
                AllShareLogger.OutputDebugString("##########Model Update Finished - " + DateTime.Now.ToLongTimeString());
                // The cached list is returned only when it holds the same items in the same order.
                if ((contentsList.Count == this.audioContentsList.Count) && this.hasSameContents(contentsList, this.audioContentsList))
                {
                    // The cached object is returned rather than the fresh one, so successive
                    // unchanged loads give callers the same reference.
                    return this.audioContentsList;
                }
                AllShareLogger.OutputDebugString("##########LoadAudioContentsFromDB End");
                // Any difference in count or order replaces the cache with the new list, which is
                // also what the caller receives.
                this.audioContentsList = contentsList;
                return contentsList;
            }
            catch (Exception exception)
            {
                // Failures yield null rather than an empty list, so callers have to handle both.
                AllShareLogger.OutputDebugString(exception.ToString());
                return null;
            }
        }

        /// <summary>
        /// Per-device overload. It returns null when the UDN is not a managed DMS element.
        /// Otherwise it returns a new list with no cache comparison, empty when the table is null
        /// or empty.
        /// </summary>
        public AllShareCore.Models.MediaElementListModel LoadAudioContentsFromDB(string deviceUDN)
        {
            try
            {
                MainLibraryDMSElement dMSElementModelByUDN = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(deviceUDN);
                if (dMSElementModelByUDN != null)
                {
                    AllShareLogger.OutputDebugString("##########LoadAudioContentsFromDB Start" + DateTime.Now.ToLongTimeString());
                    AllShareLogger.OutputDebugString("##########Select From DB Start - " + DateTime.Now.ToLongTimeString());
                    // The same DBManager query takes a one-element ArrayList holding just this UDN
                    // as its device argument.
                    ArrayList arrayList = new ArrayList();
                    arrayList.Add(deviceUDN);
                    AllShareLogger.OutputDebugString("########## - " + deviceUDN);
                    DataTable dataTable = DBManager.Instance.LoadMainContentsByType(3, arrayList);
                    AllShareLogger.OutputDebugString("##########Select From DB Finished - " + DateTime.Now.ToLongTimeString());
                    AllShareLogger.OutputDebugString("##########Model Update Start - " + DateTime.Now.ToLongTimeString());
                    AllShareCore.Models.MediaElementListModel contentsList = new AllShareCore.Models.MediaElementListModel();
                    // DataTableToAllShareModel returns early on a null table, so no empty check is
                    // needed before this call.
                    this.DataTableToAllShareModel(contentsList, dataTable, true);
                    AllShareLogger.OutputDebugString("##########Model Update Finished - " + DateTime.Now.ToLongTimeString());
                    AllShareLogger.OutputDebugString("##########LoadAudioContentsFromDB End");
                    return contentsList;
                }
                return null;
            }
            catch (Exception exception)
            {
                AllShareLogger.OutputDebugString(exception.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds one MediaElementModel per row, in table order, and appends it to contentsList.
        /// Columns are read by position, so the query's column order must match these indexes, e.g.
        /// 1 title, 2 object type code, 0x12 bookmark, 0x22 play count, 0x24 preference. A null
        /// table adds nothing.
        /// </summary>
        private void DataTableToAllShareModel(AllShareCore.Models.MediaElementListModel contentsList, DataTable dataTable, bool isMainLibrary)
        {
            try
            {
                if (dataTable == null)
                {
                    return;
                }
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow datarow = dataTable.Rows[i];
                    // Column 0 goes to the constructor with MediaSourceType.Libraried. long.Parse
                    // on columns 6 and 7 throws on empty or non-numeric text, which ends the whole
                    // conversion at this row.
                    AllShareCore.Models.MediaElementModel mediaElementModel = new AllShareCore.Models.MediaElementModel(datarow[0].ToString(), MediaSourceType.Libraried)
                    {
                        Album = datarow[3].ToString(),
                        ContentUri = datarow[5].ToString(),
                        Duration = long.Parse(datarow[6].ToString()),
                        FileSize = long.Parse(datarow[7].ToString()),
                        ThumbnailUri = datarow[8].ToString(),
                        CreatedDate = DateTimeToStringConverter.ConvertStringToDateTime(datarow[9].ToString()),
                        Genre = datarow[10].ToString(),
                        Artist = datarow[11].ToString(),
                        DeviceUDN = datarow[12].ToString(),
                        Resolution = datarow[13].ToString(),
                        ProtocolInfo = datarow[14].ToString(),
                        DMCInfo = datarow[0x10].ToString(),
                        MTAMetaInfo = datarow[0x11].ToString(),
                        ObjectParentId = datarow[0x13].ToString(),
                        Format = datarow[20].ToString(),
                        VideoCodec = datarow[0x15].ToString(),
                        AudioCodec = datarow[0x16].ToString(),
                    };
                    // Bit rate uses TryParse instead, so empty or invalid text in column 0x17
                    // becomes 0 and does not stop the conversion.
                    int result = 0;
                    string input = datarow[0x17].ToString();
                    int.TryParse(input, out result);
                    mediaElementModel.BitRate = result;
                    mediaElementModel.FValue = datarow[0x18].ToString();
                    mediaElementModel.ExposureTime = datarow[0x19].ToString();
                    mediaElementModel.ISOValue = datarow[0x1a].ToString();
                    mediaElementModel.CameraModel = datarow[0x1b].ToString();
                    mediaElementModel.Longitude = datarow[0x1c].ToString();
                    mediaElementModel.Latitude = datarow[0x1d].ToString();
                    mediaElementModel.ModifiedDate = DateTimeToStringConverter.ConvertStringToDateTime(datarow[0x1e].ToString());
                    mediaElementModel.LastPlayedDate = DateTimeToStringConverter.ConvertStringToDateTime(datarow[0x23].ToString());
                    // Convert.ToInt32 on column 2 throws for an empty, null or non-numeric value.
                    // Otherwise the number is mapped by SetMediaType.
                    mediaElementModel.MediaElementType = this.SetMediaType(Convert.ToInt32(datarow[2]));
                    mediaElementModel.Title = datarow[1].ToString();
                    mediaElementModel.CreateDefaultSMPMedia();
                    string _subtitleURI = datarow[0x1f].ToString();
                    string _thumbURI = datarow[0x20].ToString();
                    string _mediaInfoURI = datarow[0x21].ToString();
                    mediaElementModel.SetCaptionInfo(_subtitleURI, _thumbURI, _mediaInfoURI);
                    // Bookmark, play count and preference use Parse, so empty or non-numeric
                    // values here throw and stop the conversion, as columns 6 and 7 do.
                    mediaElementModel.BookMark = long.Parse(datarow[0x12].ToString());
                    mediaElementModel.PlayCount = int.Parse(datarow[0x22].ToString());
                    mediaElementModel.Preference = int.Parse(datarow[0x24].ToString());
                    mediaElementModel.CheckConnectedAndUpdateIPAddress();
                    // FileLocation becomes the DMS element's FriendlyName only when the item's UDN
                    // resolves. Otherwise it keeps the value the model already had.
                    DMSElementModel dMSElementByUDN = ContentsMainModel.Instance.GetDMSElementByUDN(mediaElementModel.DeviceUDN);
                    if (dMSElementByUDN != null)
                    {
                        mediaElementModel.FileLocation = dMSElementByUDN.FriendlyName;
                    }
                    // A row is added only after all its fields are set, so a failing row never
                    // appears half-filled.
                    contentsList.Add(mediaElementModel);
                }
            }
            catch (Exception exception)
            {
                AllShareLogger.OutputDebugString("On DataTableToAllShareModel: " + exception.ToString());
            }
        }

        /// <summary>
        /// Same flow as the audio loader with type code 1 and the photo cache, including the
        /// item-by-item cache check.
        /// </summary>
        public AllShareCore.Models.MediaElementListModel LoadImageContentsFromDB()
        {
            try
            {
                AllShareLogger.OutputDebugString("##########LoadImageContentsFromDB Start" + DateTime.Now.ToLongTimeString());
                AllShareCore.Models.MediaElementListModel contentsList = new AllShareCore.Models.MediaElementListModel();
                AllShareLogger.OutputDebugString("##########Select From DB Start - " + DateTime.Now.ToLongTimeString());
                DataTable dataTable = DBManager.Instance.LoadMainContentsByType(1, ContentsMainModel.Instance.ManagedDMSListM.GetCurrentDMSList());
                AllShareLogger.OutputDebugString("##########Select From DB Finished - " + DateTime.Now.ToLongTimeString());
                if ((dataTable == null) || (dataTable.Rows.Count == 0))
                {
                    return contentsList;
                }
                AllShareLogger.OutputDebugString("##########Model Update Start - " + DateTime.Now.ToLongTimeString());
                this.DataTableToAllShareModel(contentsList, dataTable, true);
                AllShareLogger.OutputDebugString("##########Model Update Finished - " + DateTime.Now.ToLongTimeString());
                if ((contentsList.Count == this.photoContentsList.Count) && this.hasSameContents(contentsList, this.photoContentsList))
                {
                    return this.photoContentsList;
                }
                AllShareLogger.OutputDebugString("##########LoadImageContentsFromDB End");
                this.photoContentsList = contentsList;
                return contentsList;
            }
            catch (Exception exception)
            {
                AllShareLogger.OutputDebugString(exception.ToString());
                return null;
            }
        }

        /// <summary>
        /// Per-device image overload with type code 1. It returns null for an unknown UDN and
        /// otherwise a new uncached list.
        /// </summary>
        public AllShareCore.Models.MediaElementListModel LoadImageContentsFromDB(string deviceUDN)
        {
            try
            {
                MainLibraryDMSElement dMSElementModelByUDN = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(deviceUDN);
                if (dMSElementModelByUDN != null)
                {
                    AllShareLogger.OutputDebugString("##########LoadAudioContentsFromDB Start" + DateTime.Now.ToLongTimeString());
                    AllShareLogger.OutputDebugString("##########Select From DB Start - " + DateTime.Now.ToLongTimeString());
                    ArrayList arrayList = new ArrayList();
                    arrayList.Add(deviceUDN);
                    AllShareLogger.OutputDebugString("########## - " + deviceUDN);
                    DataTable dataTable = DBManager.Instance.LoadMainContentsByType(1, arrayList);
                    AllShareLogger.OutputDebugString("##########Select From DB Finished - " + DateTime.Now.ToLongTimeString());
                    AllShareLogger.OutputDebugString("##########Model Update Start - " + DateTime.Now.ToLongTimeString());
                    AllShareCore.Models.MediaElementListModel contentsList = new AllShareCore.Models.MediaElementListModel();
                    this.DataTableToAllShareModel(contentsList, dataTable, true);
                    AllShareLogger.OutputDebugString("##########Model Update Finished - " + DateTime.Now.ToLongTimeString());
                    AllShareLogger.OutputDebugString("##########LoadAudioContentsFromDB End");
                    return contentsList;
                }
                return null;
            }
            catch (Exception exception)
            {
                AllShareLogger.OutputDebugString(exception.ToString());
                return null;
            }
        }

        /// <summary>
        /// Clears the cached lists in place, so a caller still holding a list returned from the
        /// cache sees it emptied. Afterwards every cache count is 0, which no non-empty load
        /// matches, so the next non-empty load replaces the cache.
        /// </summary>
        public void InitializeList()
        {
            this.audioContentsList.Clear();
            this.photoContentsList.Clear();
            this.videoContentsList.Clear();
            this.recentlyPlayedContentsList.Clear();
            this.oftenPlayedContentsList.Clear();
        }

        /// <summary>
        /// Like the library loaders, the full table is converted first and the cache kept only if
        /// IDs match item by item in order.
        /// </summary>
        public AllShareCore.Models.MediaElementListModel LoadOftenPlayedContents()
        {
            try
            {
                AllShareCore.Models.MediaElementListModel contentsList = new AllShareCore.Models.MediaElementListModel();
                // No device argument is passed to this query, unlike the library loaders.
                DataTable dataTable = DBManager.Instance.LoadOftenPlayedContents();
                if ((dataTable == null) || (dataTable.Rows.Count == 0))
                {
                    return contentsList;
                }
                this.DataTableToAllShareModel(contentsList, dataTable, false);
                if ((contentsList.Count == this.oftenPlayedContentsList.Count) && this.hasSameContents(contentsList, this.oftenPlayedContentsList))
                {
                    return this.oftenPlayedContentsList;
                }
                this.oftenPlayedContentsList = contentsList;
                return contentsList;
            }
            catch (Exception exception)
            {
                AllShareLogger.OutputDebugString(exception.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same cache rule as LoadOftenPlayedContents, using the recently-played cache and
        /// DBManager's recently-played query.
        /// </summary>
        public AllShareCore.Models.MediaElementListModel LoadRecentlyPlayedContents()
        {
            try
            {
                AllShareCore.Models.MediaElementListModel contentsList = new AllShareCore.Models.MediaElementListModel();
                DataTable dataTable = DBManager.Instance.LoadRecentlyPlayedContents();
                if ((dataTable == null) || (dataTable.Rows.Count == 0))
                {
                    return contentsList;
                }
                this.DataTableToAllShareModel(contentsList, dataTable, false);
                if ((contentsList.Count == this.recentlyPlayedContentsList.Count) && this.hasSameContents(contentsList, this.recentlyPlayedContentsList))
                {
                    return this.recentlyPlayedContentsList;
                }
                this.recentlyPlayedContentsList = contentsList;
                return contentsList;
            }
            catch (Exception exception)
            {
                AllShareLogger.OutputDebugString(exception.ToString());
                return null;
            }
        }

        /// <summary>
        /// Casts the stored integer to ObjectType. IMAGE, VIDEO and AUDIO map across. Every other
        /// value gives UNKNOWN, including one outside the enum, because an integer-to-enum cast
        /// does not throw.
        /// </summary>
        private AllShare.Media.MediaType SetMediaType(int type)
        {
            switch (((DLNA.Media.ObjectType)type))
            {
                case DLNA.Media.ObjectType.IMAGE:
                    return AllShare.Media.MediaType.IMAGE;

                case DLNA.Media.ObjectType.VIDEO:
                    return AllShare.Media.MediaType.VIDEO;

                case DLNA.Media.ObjectType.AUDIO:
                    return AllShare.Media.MediaType.AUDIO;
            }
            return AllShare.Media.MediaType.UNKNOWN;
        }

        /// <summary>
        /// Video variant of the library loader: type code 2, compared with and stored in the video
        /// cache.
        /// </summary>
        public AllShareCore.Models.MediaElementListModel LoadVideoContentsFromDB()
        {
            try
            {
                AllShareLogger.OutputDebugString("##########LoadVideoContentsFromDB Start" + DateTime.Now.ToLongTimeString());
                AllShareCore.Models.MediaElementListModel contentsList = new AllShareCore.Models.MediaElementListModel();
                AllShareLogger.OutputDebugString("##########Select From DB Start - " + DateTime.Now.ToLongTimeString());
                DataTable dataTable = DBManager.Instance.LoadMainContentsByType(2, ContentsMainModel.Instance.ManagedDMSListM.GetCurrentDMSList());
                AllShareLogger.OutputDebugString("##########Select From DB Finished - " + DateTime.Now.ToLongTimeString());
                if ((dataTable == null) || (dataTable.Rows.Count == 0))
                {
                    return contentsList;
                }
                AllShareLogger.OutputDebugString("##########Model Update Start - " + DateTime.Now.ToLongTimeString());
                this.DataTableToAllShareModel(contentsList, dataTable, true);
                AllShareLogger.OutputDebugString("##########Model Update Finished - " + DateTime.Now.ToLongTimeString());
                if ((contentsList.Count == this.videoContentsList.Count) && this.hasSameContents(contentsList, this.videoContentsList))
                {
                    return this.videoContentsList;
                }
                AllShareLogger.OutputDebugString("##########LoadVideoContentsFromDB End");
                this.videoContentsList = contentsList;
                return contentsList;
            }
            catch (Exception exception)
            {
                AllShareLogger.OutputDebugString(exception.ToString());
                return null;
            }
        }

        /// <summary>
        /// Per-device video overload. It returns null for an unknown UDN and otherwise a new
        /// uncached list of type code 2 rows for that UDN.
        /// </summary>
        public AllShareCore.Models.MediaElementListModel LoadVideoContentsFromDB(string deviceUDN)
        {
            try
            {
                MainLibraryDMSElement dMSElementModelByUDN = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(deviceUDN);
                if (dMSElementModelByUDN != null)
                {
                    AllShareLogger.OutputDebugString("##########LoadAudioContentsFromDB Start" + DateTime.Now.ToLongTimeString());
                    AllShareLogger.OutputDebugString("##########Select From DB Start - " + DateTime.Now.ToLongTimeString());
                    ArrayList arrayList = new ArrayList();
                    arrayList.Add(deviceUDN);
                    AllShareLogger.OutputDebugString("########## - " + deviceUDN);
                    DataTable dataTable = DBManager.Instance.LoadMainContentsByType(2, arrayList);
                    AllShareLogger.OutputDebugString("##########Select From DB Finished - " + DateTime.Now.ToLongTimeString());
                    AllShareLogger.OutputDebugString("##########Model Update Start - " + DateTime.Now.ToLongTimeString());
                    AllShareCore.Models.MediaElementListModel contentsList = new AllShareCore.Models.MediaElementListModel();
                    this.DataTableToAllShareModel(contentsList, dataTable, true);
                    AllShareLogger.OutputDebugString("##########Model Update Finished - " + DateTime.Now.ToLongTimeString());
                    AllShareLogger.OutputDebugString("##########LoadAudioContentsFromDB End");
                    return contentsList;
                }
                return null;
            }
            catch (Exception exception)
            {
                AllShareLogger.OutputDebugString(exception.ToString());
                return null;
            }
        }

        /// <summary>
        /// Compares ObjectIDs position by position over listA's length and reads listB at the same
        /// positions. Callers check that the counts are equal first, which keeps listB[i] in range.
        /// Example: IDs [a, b] against [a, c] fail at index 1, and two empty lists count as the
        /// same.
        /// </summary>
        private bool hasSameContents(AllShareCore.Models.MediaElementListModel listA, AllShareCore.Models.MediaElementListModel listB)
        {
            for (int i = 0; i < listA.Count; i++)
            {
                if (listA[i].ObjectID != listB[i].ObjectID)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
