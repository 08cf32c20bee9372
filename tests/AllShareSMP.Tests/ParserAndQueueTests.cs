/*
 * Exercises the wrapper's managed parsers on fixed XML strings, and its message queue with small
 * message classes. The parser tests pass a DIDL-Lite browse response and a UPnP device description
 * straight to static parse methods and check the objects they return. The queue tests enqueue
 * messages that either record into a shared list or throw. Each queue test blocks on a
 * ManualResetEvent until its last message has run, then disposes the queue in finally.
 */
using System.Collections.Generic;
using System.Threading;
using AllShare.SMP;
using AllShare.SMP.MessageQueue;
using Xunit;

namespace AllShareSMP.Tests
{
    /// <summary>
    /// The managed half of the media platform wrapper: its DIDL and device-description parsers and its
    /// serial message queue, which run without the native platform DLLs.
    /// </summary>
    public class ParserAndQueueTests
    {
        /// <summary>
        /// The item comes before the container and has two res elements. The assertions can
        /// therefore show that the result's order and its choice of original resource do not follow
        /// the order of the document.
        /// </summary>
        const string Didl =
            "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"" +
            " xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\" xmlns:sec=\"http://www.media-meta.example/\">" +
            "<item id=\"v1\" parentID=\"10\" restricted=\"1\"><dc:title>Holiday</dc:title>" +
            "<upnp:class>object.item.videoItem.movie</upnp:class><sec:dcmInfo>CREATIONDATE=0,BM=1234</sec:dcmInfo>" +
            "<res protocolInfo=\"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_PS_PAL;DLNA.ORG_CI=1\" duration=\"00:10:00\">http://127.0.0.1:9000/t.mpg</res>" +
            "<res protocolInfo=\"http-get:*:video/mp4:DLNA.ORG_PN=AVC;DLNA.ORG_CI=0\" duration=\"01:30:15\" size=\"2048\">http://127.0.0.1:9000/o.mp4</res>" +
            "</item>" +
            "<container id=\"10\" parentID=\"0\" childCount=\"3\" restricted=\"1\"><dc:title>Videos</dc:title>" +
            "<upnp:class>object.container.storageFolder</upnp:class></container>" +
            "</DIDL-Lite>";

        /// <summary>
        /// One icon URL starts with a slash and the other does not, so the test covers both ways a
        /// URL is resolved against the device's host, port and description path.
        /// </summary>
        const string DeviceXml =
            "<root xmlns=\"urn:schemas-upnp-org:device-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion>" +
            "<device><deviceType>urn:schemas-upnp-org:device:MediaServer:1</deviceType><friendlyName>Test Server</friendlyName>" +
            "<UDN>uuid:test-dms</UDN><iconList><icon><mimetype>image/png</mimetype><width>48</width><height>48</height><depth>24</depth>" +
            "<url>/icon/48.png</url></icon><icon><mimetype>image/jpeg</mimetype><width>120</width><height>120</height><depth>24</depth>" +
            "<url>icon/120.jpg</url></icon></iconList><serviceList><service>" +
            "<serviceType>urn:schemas-upnp-org:service:ContentDirectory:1</serviceType><serviceId>urn:upnp-org:serviceId:ContentDirectory</serviceId>" +
            "<SCPDURL>cds.xml</SCPDURL><controlURL>/cds/control</controlURL><eventSubURL>/cds/event</eventSubURL></service></serviceList>" +
            "</device></root>";

        [Fact]
        public void BrowseResponseGivesContainersFirstAndItemsWithTheirOriginalResource()
        {
            List<SMPMedia> result = AllShare.SMP.Parser.MediaServer.ParseBrowseResponse(Didl, "uuid:test-dms");

            // The container is at index 0 even though it follows the item in the XML.
            Assert.Equal(2, result.Count);
            Assert.Equal(ObjectType.Container, result[0].Type);
            Assert.Equal("Videos", result[0].Title);
            Assert.Equal(3, result[0].ChildCount);

            SMPMedia video = result[1];
            Assert.Equal(ObjectType.Video, video.Type);
            Assert.Equal("uuid:test-dms", video.DeviceUDN);
            // BM=1234 inside sec:dcmInfo becomes the bookmark.
            Assert.Equal(1234L, video.BookMark);
            Assert.Equal(2, video.Resources.Count);
            // The original resource is the second res element, not the first.
            Assert.Equal("http://127.0.0.1:9000/o.mp4", video.OriginalMedia.URL);
            // 01:30:15 is 1×3600 + 30×60 + 15 = 5415 seconds.
            Assert.Equal(5415, video.OriginalMedia.Duration);

            // Input that cannot be parsed yields an empty list, not an exception.
            Assert.Empty(AllShare.SMP.Parser.MediaServer.ParseBrowseResponse("<not-xml", "uuid:test-dms"));
        }

        [Fact]
        public void DeviceDescriptionResolvesIconAndServiceUrlsAgainstTheDevice()
        {
            DeviceDescription desc = AllShare.SMP.Parser.Common.ParseDevDesc(DeviceXml, "127.0.0.1", "9000", "/desc");

            Assert.Equal(1, desc.SpecVersion.Major);
            Assert.Equal("uuid:test-dms", desc.Device.UDN);
            Assert.Equal("Test Server", desc.Device.FriendlyName);
            Assert.Equal("http://127.0.0.1:9000/icon/48.png", desc.Device.IconList[0].URL);
            // A relative URL goes under the description path /desc, giving /desc/icon/120.jpg.
            Assert.Equal("http://127.0.0.1:9000/desc/icon/120.jpg", desc.Device.IconList[1].URL);
            Assert.Equal(ServiceType.ContentDirectory, desc.Device.ServiceList[0].ServiceType);
            // The relative SCPDURL resolves the same way as the relative icon URL.
            Assert.Equal("http://127.0.0.1:9000/desc/cds.xml", desc.Device.ServiceList[0].SCPDURL);
        }

        /// <summary>
        /// This message appends its number to a shared log and signals an event if it has one.
        /// Execute runs on the queue's side, not the test thread, so the log is locked.
        /// </summary>
        class Step : ISMPMessage
        {
            public List<int> Log; public int N; public ManualResetEvent Done;
            public override void Execute()
            {
                lock (Log) Log.Add(N);
                if (Done != null) Done.Set();
            }
        }

        [Fact]
        public void MessageQueueRunsMessagesOneAfterAnotherInOrder()
        {
            List<int> log = new List<int>();
            ManualResetEvent done = new ManualResetEvent(false);
            AllShareMessageQueue queue = new AllShareMessageQueue();
            try
            {
                for (int i = 1; i <= 3; i++)
                    queue.EnqueueMessage(new Step { Log = log, N = i, Done = i == 3 ? done : null });
                Assert.True(done.WaitOne(5000));
                // The log is read under the same lock the messages write under. The order 1, 2, 3
                // shows that messages ran in the order they were enqueued.
                lock (log) Assert.Equal(new[] { 1, 2, 3 }, log);
            }
            finally
            {
                queue.Dispose();
            }
        }

        class Failing : ISMPMessage
        {
            /// <summary>
            /// Throws from Execute the way a failed network call would.
            /// </summary>
            public override void Execute() { throw new System.Net.WebException("browse failed"); }
        }

        [Fact]
        public void MessageQueueGoesOnAfterAMessageThrows()
        {
            ManualResetEvent done = new ManualResetEvent(false);
            AllShareMessageQueue queue = new AllShareMessageQueue();
            try
            {
                queue.EnqueueMessage(new Failing());
                // This message is enqueued after the failing one. Its event being set within five
                // seconds shows that the queue kept running after the exception.
                queue.EnqueueMessage(new Step { Log = new List<int>(), N = 1, Done = done });
                Assert.True(done.WaitOne(5000));
            }
            finally
            {
                queue.Dispose();
            }
        }
    }
}
