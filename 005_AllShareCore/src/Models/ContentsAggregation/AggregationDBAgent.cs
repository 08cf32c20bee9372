using Database;
using Database.Object;

namespace AllShareCore.Models.ContentsAggregation
{
    /// <summary>
    /// The main library's writes while a server is aggregated: its items, their thumbnails, and the
    /// removal of all it left. The table is picked by the item's Class (image 1, video 2, audio 3).
    /// </summary>
    public class AggregationDBAgent
    {
        public bool InsertObjectItemToDB(ItemObject itemObject)
        {
            return DBManager.Instance.InsertObjectRecord(itemObject);
        }

        public bool InsertObjectListToDB(ItemObjectList itemObjectList)
        {
            return DBManager.Instance.FastInsertObjectList(itemObjectList);
        }

        /// <summary>Keyed, like the item, by the thumbnail URI without its host.</summary>
        public void InsertThumbnailToDB(ItemObject itemObject, byte[] thumbnail)
        {
            ItemThumbnail itemThumbnail = new ItemThumbnail(itemObject.Title, itemObject.ThumbnailURI, thumbnail, itemObject.UUID, itemObject.Size);
            DBManager.Instance.InsertThumbnail(itemObject.Class, itemThumbnail);
        }

        public bool RemoveContentsFromDB(string deviceUDN, bool deleteThumbnail)
        {
            return DBManager.Instance.DeleteAllRecordByUUID(deviceUDN, deleteThumbnail);
        }
    }
}
