using System;
using System.Collections;
using System.Data;
using System.IO;
using Database;
using Database.Object;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// The main library on a new temp file, set up as the main program's AllShareDBAgent.dbinit does it.
    /// </summary>
    public class DBManagerTests : IDisposable
    {
        /// <summary>
        /// Two server UUIDs, so tests can check that loads and deletes keep to one server's rows.
        /// </summary>
        const string Server = "uuid:server-1", Other = "uuid:server-2";
        // the type numbers the program passes: those of DLNA.Media.ObjectType, as DBContentsDataLoader uses them
        const int Image = 1, Video = 2, Audio = 3;
        /// <summary>
        /// A Guid in "N" form gives each test class instance its own file, so tests never see each
        /// other's rows even though DBManager.Instance is shared.
        /// </summary>
        readonly string file = Path.Combine(Path.GetTempPath(), "AllShareContents-" + Guid.NewGuid().ToString("N") + ".db");
        readonly DBManager db = DBManager.Instance;
        static readonly string[] Tables = { DBSchema.DMSListTable, DBSchema.MusicObjectTable, DBSchema.PhotoObjectTable,
            DBSchema.VideoObjectTable, DBSchema.DocumentObjectTable, DBSchema.ResourceTable,
            DBSchema.MusicThumbnailImageTable, DBSchema.PhotoThumbnailImageTable, DBSchema.VideoThumbnailImageTable };

        public DBManagerTests()
        {
            db.SetConnectionURL("Data Source=" + file);
        }

        public void Dispose()
        {
            // Pooled connections can keep the file open, so the pools are cleared before the file
            // is deleted.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            File.Delete(file);
        }

        void CreateSchema()
        {
            DBSchema schema = new DBSchema();
            foreach (string table in Tables)
            {
                if (!db.CheckTables(table))
                {
                    DBSchema.ColumnInfo[] columns = table == DBSchema.DMSListTable ? schema.DMSDeviceTableColumnInfo
                        : table == DBSchema.ResourceTable ? schema.ItemResourceTableColumnInfo
                        : table.Contains("Thumbnail") ? schema.ItemThumbnailColumns : schema.ItemObjectTableColumnInfo;
                    db.CreateTable(table, columns);
                }
            }
            db.ExecutePRAGMACommand(DBManager._dbCommandEnum.DBCMD_PRAGMA_SYNC_OFF);
            db.ExecutePRAGMACommand(DBManager._dbCommandEnum.DBCMD_PRAGMA_CACHE_SIZE_SET);
            db.ExecutePRAGMACommand(DBManager._dbCommandEnum.DBCMD_PRAGMA_TEMP_STORE_MEMORY);
        }

        /// <summary>
        /// Every item gets a thumbnail URI and a single audio/mpeg resource whose URL ends in its
        /// objectID, whatever its type.
        /// </summary>
        static ItemObject Item(string objectID, string uuid, string title, int type)
        {
            ItemObject item = new ItemObject(objectID, uuid, "0", "2020-01-01", title, type, "", "", "",
                "http://10.0.0.9:9000/thumb/" + objectID + ".jpg", "Server", "", "", 0, "", "", "", "", "", "", "", "", "", "", "");
            item.resourceList.Add(new ItemResource("http://10.0.0.9:9000/media/" + objectID, uuid, objectID,
                "http-get:*:audio/mpeg:*", "", 60, "", "1234", "audio/mpeg"));
            return item;
        }

        /// <summary>
        /// With no UUIDs, LoadMainContentsByType returns null rather than an empty table, as
        /// asserted below.
        /// </summary>
        DataTable Load(int type, params string[] uuids)
        {
            return db.LoadMainContentsByType(type, new ArrayList(uuids));
        }

        static string[] Titles(DataTable table)
        {
            // Keeps row order, so asserts on the returned array also check the order of the query;
            // an empty table gives an empty array.
            string[] titles = new string[table.Rows.Count];
            for (int i = 0; i < titles.Length; i++)
                titles[i] = table.Rows[i]["Title"].ToString();
            return titles;
        }

        [Fact]
        public void OnANewFileTheSchemaIsCreated()
        {
            // A new file has none of the tables yet.
            Assert.False(db.CheckTables(DBSchema.DMSListTable));
            CreateSchema();
            foreach (string table in Tables)
                Assert.True(db.CheckTables(table), table);

            CreateSchema();     // a second start keeps what is there
            Assert.True(db.InsertDMSRecord(new DMSDevice(Server, 1, "Server", "10.0.0.9", true)));
            Assert.True(db.CheckIsAddToLibraryByUUID(Server));

            // the start's pragmas hold on every connection opened after them, not only on their own
            using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + file))
            {
                // Opened straight through System.Data.SQLite rather than DBManager; in SQLite,
                // synchronous 0 means OFF.
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "PRAGMA synchronous";
                Assert.Equal(0L, Convert.ToInt64(command.ExecuteScalar()));
            }
        }

        [Fact]
        public void ItemsOfTwoTypesComeBackEachByItsOwnType()
        {
            CreateSchema();
            ItemObjectList list = new ItemObjectList();
            list.Add(Item("m2", Server, "beta song", Audio));
            list.Add(Item("p1", Server, "A photo", Image));
            list.Add(Item("m1", Server, "Alpha song", Audio));
            list.Add(Item("m3", Other, "other server song", Audio));
            // The batch mixes types and servers and is inserted out of title order; the video goes
            // in on its own.
            Assert.True(db.FastInsertObjectList(list));
            Assert.True(db.InsertObjectRecord(Item("v1", Server, "A video", Video)));

            // The songs come back in title order, not in the order they were inserted, and other
            // types and servers are left out.
            Assert.Equal(new[] { "Alpha song", "beta song" }, Titles(Load(Audio, Server)));
            Assert.Equal(new[] { "A photo" }, Titles(Load(Image, Server)));
            Assert.Equal(new[] { "A video" }, Titles(Load(Video, Server)));
            Assert.Equal(3, Load(Audio, Server, Other).Rows.Count);
            Assert.Null(Load(Audio));

            DataTable resources = db.GetResourceList(Video, Server, "v1");
            Assert.Equal(1, resources.Rows.Count);
            // The stored content URI drops the scheme and host and keeps the port and path, so the
            // full media URL for v1 becomes 9000/media/v1.
            Assert.Equal("9000/media/v1", resources.Rows[0]["ContentUri"]);
        }

        [Fact]
        public void AListThatFailsPartWayWritesNothing()
        {
            CreateSchema();
            ItemObjectList list = new ItemObjectList();
            list.Add(Item("m1", Server, "song", Audio));
            // Type 0 matches none of the object tables, so the insert fails partway.
            list.Add(Item("x1", Server, "no such type", 0));
            Assert.False(db.FastInsertObjectList(list));
            // The song inserted before the failing item is not kept either, so the batch is
            // all-or-nothing.
            Assert.Empty(Titles(Load(Audio, Server)));
        }

        [Fact]
        public void APlayedItemShowsInRecentlyPlayedAndItsPlayCountRises()
        {
            CreateSchema();
            ItemObjectList list = new ItemObjectList();
            list.Add(Item("m1", Server, "song", Audio));
            list.Add(Item("v1", Server, "film", Video));
            Assert.True(db.FastInsertObjectList(list));
            Assert.Empty(Titles(db.LoadRecentlyPlayedContents()));

            // Rows appear in the recently played list only after play info is written; the video
            // is given the later time, so it comes first along with its bookmark.
            db.UpdateAdditionalInfo(Audio, new AdditionalInfo(Server, "", "m1", 1, "2024-05-01T10:00:00", 3, "0"));
            db.UpdateAdditionalInfo(Video, new AdditionalInfo(Server, "", "v1", 1, "2024-05-02T10:00:00", 0, "1500"));
            DataTable recent = db.LoadRecentlyPlayedContents();
            Assert.Equal(new[] { "film", "song" }, Titles(recent));
            Assert.Equal("1500", recent.Rows[0]["BookMark"].ToString());

            // The song's count is read back as 1 and written as 2 with a later time. It then heads
            // the often-played list, and SQLite integers come back as Int64, hence 2L and 3L, and
            // it is again first in recently played.
            int count = Convert.ToInt32(recent.Rows[1]["PlayCount"]);
            db.UpdateAdditionalInfo(Audio, new AdditionalInfo(Server, "", "m1", count + 1, "2024-05-03T10:00:00", 3, "0"));
            DataTable often = db.LoadOftenPlayedContents();
            Assert.Equal("song", often.Rows[0]["Title"]);
            Assert.Equal(2L, often.Rows[0]["PlayCount"]);
            Assert.Equal(3L, often.Rows[0]["Rating"]);
            Assert.Equal("song", db.LoadRecentlyPlayedContents().Rows[0]["Title"]);
        }

        [Fact]
        public void AThumbnailIsStoredAndReadBackAndOnlyStillListedOnesSurviveARescan()
        {
            CreateSchema();
            ItemObject kept = Item("p1", Server, "kept", Image), gone = Item("p2", Server, "gone", Image);
            byte[] image = { 0xFF, 0xD8, 0x00, 0x01, 0xFF, 0xD9 };
            db.InsertThumbnail(Image, new ItemThumbnail("kept", kept.ThumbnailURI, image, Server, image.Length));
            db.InsertThumbnail(Image, new ItemThumbnail("gone", gone.ThumbnailURI, new byte[] { 1 }, Server, 1));
            // Thumbnails are looked up by type table, URI and server; the same URI under the Audio
            // type finds nothing.
            Assert.Equal(image, db.LoadThumbnailItem(Image, kept.ThumbnailURI, Server));
            Assert.Null(db.LoadThumbnailItem(Audio, kept.ThumbnailURI, Server));
            // another server at the same port and path has its own thumbnail (URIs are kept without the host)
            db.InsertThumbnail(Image, new ItemThumbnail("other", kept.ThumbnailURI, new byte[] { 2 }, Other, 1));
            Assert.Equal(new byte[] { 2 }, db.LoadThumbnailItem(Image, kept.ThumbnailURI, Other));
            ItemThumbnailKeyList stored = db.LoadThumbnailItemURI(DBSchema.PhotoThumbnailImageTable, Server);   // as ThumbnailDownloadManager reads it
            // Comes back in insertion order.
            Assert.Equal(new[] { "kept", "gone" }, stored.ConvertAll(k => k.Title).ToArray());

            // a rescan: all of the server's thumbnails go invalid, those still listed are marked valid again
            Assert.True(db.DeleteAllRecordByUUID(Server, false));
            // After the delete with false, only the listed item's thumbnail is marked valid again.
            // The purge then removes the rest for this server, so only the kept item's thumbnail
            // can still be read.
            db.UpdateThumbnailIAllValid(new ItemObjectList { kept });
            db.DeleteAllInvalidThumbnail(Server);
            Assert.Equal(image, db.LoadThumbnailItem(Image, kept.ThumbnailURI, Server));
            Assert.Null(db.LoadThumbnailItem(Image, gone.ThumbnailURI, Server));
        }

        [Fact]
        public void AServersRecordsAreRemovedByItsUUID()
        {
            CreateSchema();
            Assert.True(db.InsertDMSRecord(new DMSDevice(Server, 1, "Server", "10.0.0.9", true)));
            // A second record for the same UUID with the flag false is what the library check then
            // sees.
            Assert.True(db.InsertDMSRecord(new DMSDevice(Server, 2, "Server", "10.0.0.9", false)));
            Assert.False(db.CheckIsAddToLibraryByUUID(Server));

            ItemObjectList list = new ItemObjectList();
            list.Add(Item("m1", Server, "song", Audio));
            list.Add(Item("p1", Server, "photo", Image));
            list.Add(Item("m2", Other, "other song", Audio));
            Assert.True(db.FastInsertObjectList(list));
            db.InsertThumbnail(Audio, new ItemThumbnail("song", list[0].ThumbnailURI, new byte[] { 1 }, Server, 1));

            // Deleting with true removes the server's items of every type, their resources and
            // thumbnails, while the other server's song stays.
            Assert.True(db.DeleteAllRecordByUUID(Server, true));
            Assert.Empty(Titles(Load(Audio, Server)));
            Assert.Empty(Titles(Load(Image, Server)));
            Assert.Equal(0, db.GetResourceList(Audio, Server, "m1").Rows.Count);
            Assert.Null(db.LoadThumbnailItem(Audio, list[0].ThumbnailURI, Server));
            Assert.Equal(new[] { "other song" }, Titles(Load(Audio, Other)));
        }
    }
}
