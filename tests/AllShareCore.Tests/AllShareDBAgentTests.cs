using System;
using System.IO;
using AllShare.Media;
using AllShareCore.Models.ContentsAggregation;
using AllShareCore.Util.DBAccess;
using Database.Object;
using MediaType = AllShare.Media.MediaType;
using Xunit;

namespace AllShareCore.Tests
{
    /// <summary>
    /// The main library's database as AllShareDBAgent.dbinit makes it, in a temp config folder
    /// (Mono takes ApplicationData from XDG_CONFIG_HOME).
    /// </summary>
    public class AllShareDBAgentTests : IDisposable
    {
        readonly string config = Path.Combine(Path.GetTempPath(), "AllShareCore.Tests-" + Guid.NewGuid().ToString("N"));
        readonly string previousConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public AllShareDBAgentTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previousConfig);
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            Directory.Delete(config, true);
        }

        // The aggregator stores a thumbnail under its item's class (image 1, video 2, audio 3); the
        // models ask for it by their media type through ConvertToDBMediaType.
        [Fact]
        public void ThumbnailStoredWhileAggregatingIsFoundForItsMediaType()
        {
            AllShareDBAgent.Instance.dbinit();
            AggregationDBAgent aggregation = new AggregationDBAgent();
            MediaType[] types = { MediaType.IMAGE, MediaType.VIDEO, MediaType.AUDIO };

            for (int dbClass = 1; dbClass <= 3; dbClass++)
            {
                string thumbnail = "http://127.0.0.1:9000/thumbnail/" + dbClass + ".jpg";
                ItemObject item = new ItemObject("object" + dbClass, "uuid:server", "0", "2012-01-01", "item" + dbClass, dbClass,
                    "", "", "", thumbnail, "server", "", "", 0, "", "", "", "", "", "", "", "", "", "", "");
                aggregation.InsertThumbnailToDB(item, new byte[] { (byte)dbClass });

                Assert.Equal(new byte[] { (byte)dbClass }, AllShareDBAgent.Instance.GetThumbnailFromDB(types[dbClass - 1], thumbnail, "uuid:server"));
            }
        }
    }
}
