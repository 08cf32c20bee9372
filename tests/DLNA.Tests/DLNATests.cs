/*
 * Drives the DLNA library against a loopback media server and renderer held by PeersFixture. xUnit
 * creates that fixture once and shares it across every test in the class. The helpers download
 * each peer's description.xml and parse it into DMS or DMR objects. The tests cover SSDP discovery
 * and notifications, ContentDirectory browsing, AVTransport and RenderingControl actions, GENA
 * eventing, and MultiFileTransfer uploads, downloads and copies. Events arrive on other threads,
 * so results go into captured variables that Wait polls. A test that changes the shared server,
 * such as its page size, undoes the change in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DLNA.Controller.Renderer;
using DLNA.Controller.Server;
using DLNA.Media;
using DLNA.Net.Transfer;
using DLNA.SOAP;
using Xunit;

namespace DLNA.Tests
{
    /// <summary>
    /// The library's jobs against the loopback peers; run inside ./netns.sh.
    /// </summary>
    public class DLNATests : IClassFixture<PeersFixture>
    {
        /// <summary>
        /// Given to every observer and parser.
        /// </summary>
        const string UserAgent = "DLNADOC/1.50 SEC_HHP_[PC]ALLSHARE/1.0  MS-DeviceCaps/1024";
        readonly PeersFixture peers;

        public DLNATests(PeersFixture peers)
        {
            this.peers = peers;
        }

        DMS Server()
        {
            // Each call downloads and parses the description again, so every caller gets a new DMS
            // object.
            var uri = new Uri(peers.Server.BaseURL + "description.xml");
            return ServerParser.ParseDevDesc(XDocument.Load(uri.ToString()), uri, UserAgent);
        }

        DMR Renderer()
        {
            var uri = new Uri(peers.Renderer.BaseURL + "description.xml");
            return RendererParser.ParseDevDesc(XDocument.Load(uri.ToString()), uri, UserAgent);
        }

        static T Wait<T>(Func<T> value) where T : class
        {
            // Polls up to 100 times at 100 ms each, about 10 s in all. It returns the last value,
            // which is still null on timeout, so the caller's assertion fails.
            for (int i = 0; i < 100 && value() == null; i++) Thread.Sleep(100);
            return value();
        }

        [Fact]
        public void Discover_FindsServerAndRendererBySearch_EachObserverOnlyItsOwnType()
        {
            using (var servers = new ServerObserver(UserAgent))
            using (var renderers = new RendererObserver(UserAgent))
            {
                var found = new System.Collections.Concurrent.ConcurrentBag<Device>();
                Device renderer = null;
                // The handlers run off the test thread. The bag keeps every server report, while
                // the renderer variable keeps only the latest one.
                servers.DeviceDiscovered += (s, e) => found.Add(e.Device);
                renderers.DeviceDiscovered += (s, e) => renderer = e.Device;

                Assert.True(servers.Discover());
                Assert.True(renderers.Discover());

                // The cast to DMS yields null if the server observer reported a device of another
                // type.
                var server = Wait(() => found.FirstOrDefault()) as DMS;
                Assert.NotNull(server);
                Assert.Equal(peers.Server.UDN, server.UDN);
                Assert.Equal("Loopback Server", server.FriendlyName);
                Assert.True(server.IsSupport(ServiceIdName.ContentDirectory));
                Assert.IsType<DMR>(Wait(() => renderer));
                Assert.Equal(peers.Renderer.UDN, renderer.UDN);
                Assert.True(renderer.IsSupport(ServiceIdName.AVTransport));
                // The pause lets late or repeated reports arrive before the check that the server
                // observer reported exactly one device, which shows the renderer did not reach it.
                Thread.Sleep(500);
                Assert.Single(found);
            }
        }

        [Fact]
        public void Notify_AliveReportsDiscovered_ByeByeReportsLeaved()
        {
            using (var renderers = new RendererObserver(UserAgent))
            {
                Device discovered = null, leaved = null;
                renderers.DeviceDiscovered += (s, e) => discovered = e.Device;
                renderers.DeviceLeaved += (s, e) => leaved = e.Device;
                renderers.Discover();
                Assert.NotNull(Wait(() => discovered));
                // Cleared so that the later Wait succeeds only on the report caused by the new
                // alive notice.
                discovered = null;

                // A byebye from the renderer must raise DeviceLeaved with the renderer's UDN.
                peers.Renderer.SendByeBye();
                Assert.Equal(peers.Renderer.UDN, Wait(() => leaved).UDN);

                peers.Renderer.SendAlive();
                Assert.Equal(peers.Renderer.UDN, Wait(() => discovered).UDN);
            }
        }

        [Fact]
        public void Browse_PagesThroughAll45_AndBrowseAllSearchesThemAll()
        {
            var server = Server();

            var children = server.Browse("0", BrowseFlag.BROWSE_DIRECT_CHILDREN, "*", string.Empty);
            // The server holds 45 tracks numbered from 0, so the last one is Track 44.
            Assert.Equal(45, children.Count);
            Assert.Equal("Track 44", children[44].Title);
            Assert.Equal(ObjectType.Audio, children[0].Type);

            Assert.True(server[ServiceIdName.ContentDirectory].ActionInfo.Support("Search"));
            // The ContentDirectory service advertises Search, and BrowseAll also returns all 45
            // tracks.
            Assert.Equal(45, server.BrowseAll().Count);
        }

        [Fact]
        public void Browse_AndBrowseAll_CollectAll45_WhenTheServerAnswersShortPages()
        {
            // With pages of 10, the 45 children need five responses (10+10+10+10+5), and the
            // library must join them.
            peers.Server.PageSize = 10;
            try
            {
                var server = Server();
                Assert.Equal(45, server.Browse("0", BrowseFlag.BrowseDirectChildren, "*", string.Empty).Count);
                Assert.Equal(45, server.BrowseAll().Count);
            }
            finally
            {
                // Restored because the fixture, and so its page size, is shared with the other
                // tests.
                peers.Server.PageSize = int.MaxValue;
            }
        }

        [Fact]
        public void BrowseParse_ADeviceIconWithoutDepth_StillGivesTheItem()
        {
            // The deviceIcon has mimetype, width and height attributes but no depth.
            string didl = "<DIDL-Lite xmlns=\"" + Namespace.DIDL_Lite.NamespaceName + "\" xmlns:dc=\"" + Namespace.dc.NamespaceName
                + "\" xmlns:sec=\"" + Namespace.sec.NamespaceName + "\"><sec:deviceIcon sec:mimetype=\"image/png\" sec:width=\"48\" sec:height=\"48\">"
                + "http://10.0.0.9/icon.png</sec:deviceIcon><item id=\"1\" parentID=\"0\" restricted=\"1\"><dc:title>Track 1</dc:title></item></DIDL-Lite>";
            // The item is still returned, and the icon's width is parsed.
            var media = Assert.Single(BrowseParse.ResponseParse(didl, "uuid:server"));
            Assert.Equal(48, media.DeviceIConList[0].Width);
        }

        [Fact]
        public void Browse_OfUnknownObject_ThrowsUPnPExceptionWithFaultCode()
        {
            var error = Assert.Throws<UPnPException>(() => Server().Browse("missing", BrowseFlag.BrowseDirectChildren, "*", string.Empty));
            // The UPnP error code and description from the SOAP fault are carried on the
            // exception.
            Assert.Equal(701, error.Code);
            Assert.Equal("No such object", error.Description);
        }

        [Fact]
        public void AVTransport_SetUriPlayAndTransportInfo_RoundTrip()
        {
            var renderer = Renderer();
            // Index 3 is Track 3.
            var media = Server().Browse("0", BrowseFlag.BrowseDirectChildren, "*", string.Empty)[3];

            // Instance id 0 is used throughout. The renderer peer records the URI and metadata it
            // received.
            renderer.SetAVTransportURI(0, media);
            renderer.Play(0, 1);
            var info = renderer.GetTransportInfo(0);

            Assert.Equal("PLAYING", info["CurrentTransportState"].Value);
            Assert.Equal(media.OriginalMedia.URL, peers.Renderer.TransportURI);
            // The metadata sent with the URI names the track.
            Assert.Contains("Track 3", peers.Renderer.TransportMetaData);
            renderer.Stop(0);
            Assert.Equal("STOPPED", renderer.GetTransportInfo(0)["CurrentTransportState"].Value);
        }

        [Fact]
        public void RenderingControl_SetsAndReadsVolumeAndMute()
        {
            var renderer = Renderer();

            // Volume 33 on the Master channel, then mute on, which reads back as "1".
            RenderingControl.SetVolume(renderer, 0, Channels.Master, 33);
            RenderingControl.SetMute(renderer, 0, 0, true);

            Assert.Equal("33", RenderingControl.GetVolume(renderer, 0, Channels.Master)["CurrentVolume"].Value);
            Assert.Equal("1", RenderingControl.GetMute(renderer, 0, Channels.Master)["CurrentMute"].Value);
        }

        [Fact]
        public void Gena_SubscribeReceivesNotify()
        {
            var service = Renderer()[ServiceIdName.AVTransport];
            string received = null;
            // RowData holds the raw event body and is assigned on the event thread.
            service.EventReceived += (s, e) => received = e.RowData;
            try
            {
                Assert.True(service.Subscribe());
                Assert.Contains("TransportState", Wait(() => received));
            }
            finally
            {
                // Unsubscribed in finally so that the subscription does not outlive the test.
                service.UnSubscribe();
            }
        }

        [Fact]
        public void Upload_ToCreateObjectImportUri_AndServerToServer_ThroughMultiFileTransfer()
        {
            var media = Server().Browse("0", BrowseFlag.BrowseDirectChildren, "*", string.Empty)[0];
            // CreateObject returns the URI to which the new object's content is uploaded.
            var response = Server().CreateObject(media);
            Assert.Equal(peers.Server.BaseURL + "upload/new1", response.ImportURI);

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, peers.Server.Media);
                // A local file is posted to the import URI, and the server must receive it byte
                // for byte.
                new MultiFileTransfer().Transfer(new Uri(file), new Uri(response.ImportURI), 1);
                Assert.Equal(peers.Server.Media, peers.Server.Uploads["new1"]);

                // Server to server: the GET piped into the POST.
                new MultiFileTransfer().Transfer(new Uri(peers.Server.BaseURL + "media/2"), new Uri(peers.Server.BaseURL + "upload/relay"), 2);
                // The relayed upload is polled for, reading the upload table under a lock, since
                // it may finish after Transfer returns.
                Assert.Equal(peers.Server.Media, Wait(() => { lock (peers.Server.Uploads) return peers.Server.Uploads.ContainsKey("relay") ? peers.Server.Uploads["relay"] : null; }));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Upload_RejectedByTheServer_IsReportedAsError_ThroughMultiFileTransfer()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, peers.Server.Media);
                var errors = new System.Collections.Generic.List<Exception>();
                var transfer = new MultiFileTransfer();
                // Failures are reported through TransferCompleted, not thrown from Transfer.
                transfer.TransferCompleted += (s, e) => errors.Add(e.Error);
                transfer.Transfer(new Uri(file), new Uri(peers.Server.BaseURL + "upload/rejected"), 1);
                transfer.Transfer(new Uri(peers.Server.BaseURL + "media/2"), new Uri(peers.Server.BaseURL + "upload/rejected"), 2);
                // The file upload and the server-to-server relay each report one error.
                Assert.Equal(2, errors.Count);
                Assert.IsType<System.Net.WebException>(errors[0]);
                Assert.IsType<System.Net.WebException>(errors[1]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Download_AndLocalCopy_ThroughMultiFileTransfer()
        {
            string downloaded = Path.GetTempFileName(), copied = Path.GetTempFileName();
            try
            {
                var transfer = new MultiFileTransfer();
                // An HTTP source with a file target downloads the content; the next call, from
                // file to file, copies it.
                transfer.Transfer(new Uri(peers.Server.BaseURL + "media/1"), new Uri(downloaded), 1);
                Assert.Equal(peers.Server.Media, File.ReadAllBytes(downloaded));

                transfer.Transfer(new Uri(downloaded), new Uri(copied), 2);
                Assert.Equal(peers.Server.Media, File.ReadAllBytes(copied));
            }
            finally
            {
                File.Delete(downloaded);
                File.Delete(copied);
            }
        }
    }
}
