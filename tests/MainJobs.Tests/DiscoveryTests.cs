/*
 * Drives the two observers against the shared PeersFixture peers. Each test subscribes to
 * DeviceDiscovered and DeviceLeaved and collects devices in concurrent queues, so handlers can add
 * entries while the test reads. Wait then polls those queues. SendByeBye, SendAlive and Announce
 * change what the observer sees, and every check goes by UDN so the other peer is told apart.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AllShareCore;
using DLNA;
using DLNA.Controller;
using DLNA.Tests;
using Xunit;

namespace MainJobs.Tests
{
    /// <summary>
    /// The observers that ContentsMainModel and PlayerMainModel create (with the user agent
    /// they give) find the loopback peers; run inside ./netns.sh. The models that list what they find
    /// cannot load under Mono (see the README).
    /// </summary>
    public class DiscoveryTests : IClassFixture<PeersFixture>
    {
        /// <summary>
        /// The user-agent string handed to each observer; TransferTests passes the same string to
        /// the description parser.
        /// </summary>
        const string UserAgent = "DLNADOC/1.50 SEC_HHP_[PC]ALLSHARE/1.0  MS-DeviceCaps/1024";
        readonly PeersFixture peers;

        public DiscoveryTests(PeersFixture peers)
        {
            this.peers = peers;
        }

        /// <summary>
        /// Polls up to 100 times, 100 ms apart (about 10 s), and then checks once more, so the
        /// result reflects the state at the end even when the loop ran out.
        /// </summary>
        static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        /// <summary>An SSDP announcement on behalf of a peer, with extra header lines.</summary>
        static void Announce(LoopbackPeer peer, string nts, string extra)
        {
            // Built like LoopbackPeer's own NOTIFY, so the observer matches it to the same device;
            // the extra lines go before the blank line that ends the headers.
            byte[] data = Encoding.UTF8.GetBytes("NOTIFY * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nCACHE-CONTROL: max-age=1800\r\nLOCATION: " + peer.BaseURL
                + "description.xml\r\nNT: " + peer.DeviceType + "\r\nNTS: " + nts + "\r\nUSN: " + peer.UDN + "::" + peer.DeviceType + "\r\n" + extra + "\r\n");
            // Sent from a fresh UdpClient on an ephemeral port, not from the peer's own socket.
            using (UdpClient udp = new UdpClient()) udp.Send(data, data.Length, new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900));
        }

        [Fact]
        public void ServerObserverListsTheMediaServerOnlyAndDropsItOnByeBye()
        {
            using (XDenyServerObserver servers = new XDenyServerObserver(UserAgent))
            {
                ConcurrentQueue<Device> found = new ConcurrentQueue<Device>(), left = new ConcurrentQueue<Device>();
                servers.DeviceDiscovered += (s, e) => found.Enqueue(e.Device);
                servers.DeviceLeaved += (s, e) => left.Enqueue(e.Device);

                Assert.True(servers.Discover());
                Assert.True(Wait(() => found.Any(d => d.UDN == peers.Server.UDN)));
                // Single also requires that the server was reported exactly once so far.
                DMS server = Assert.IsType<DMS>(found.Single(d => d.UDN == peers.Server.UDN));
                Assert.Equal("Loopback Server", server.FriendlyName);
                Assert.DoesNotContain(found, d => d.UDN == peers.Renderer.UDN);

                peers.Server.SendByeBye();
                Assert.True(Wait(() => left.Any(d => d.UDN == peers.Server.UDN)));
                peers.Server.SendAlive();
                // After byebye and a fresh alive the server is reported again, so found holds it
                // twice.
                Assert.True(Wait(() => found.Count(d => d.UDN == peers.Server.UDN) == 2));
            }
        }

        // A renderer that denies this PC says so in its alive (X-DENIED_IP): it leaves the list and stays out.
        [Fact]
        public void RendererObserverListsTheRendererAndDropsItWhenItDeniesThisPC()
        {
            using (XDenyRendererObserver renderers = new XDenyRendererObserver(UserAgent))
            {
                ConcurrentQueue<Device> found = new ConcurrentQueue<Device>(), left = new ConcurrentQueue<Device>();
                renderers.DeviceDiscovered += (s, e) => found.Enqueue(e.Device);
                renderers.DeviceLeaved += (s, e) => left.Enqueue(e.Device);

                Assert.True(renderers.Discover());
                Assert.True(Wait(() => found.Any(d => d.UDN == peers.Renderer.UDN)));
                Assert.IsType<DMR>(found.Single(d => d.UDN == peers.Renderer.UDN));
                Assert.DoesNotContain(found, d => d.UDN == peers.Server.UDN);

                // X-DENIED_IP carries the first address of this host's name, so the test relies on
                // the observer taking that address as this PC.
                string thisPC = Dns.GetHostAddresses(Dns.GetHostName()).First().ToString();
                Announce(peers.Renderer, "ssdp:alive", "X-DENIED_IP: " + thisPC + "\r\n");
                Assert.True(Wait(() => left.Any(d => d.UDN == peers.Renderer.UDN)));
                // A second's pause after the leave gives any re-discovery time to arrive; found
                // must still hold the renderer only once.
                Thread.Sleep(1000);
                Assert.Single(found, d => d.UDN == peers.Renderer.UDN);
            }
        }
    }
}
