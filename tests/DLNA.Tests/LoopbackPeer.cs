/*
 * A self-contained UPnP device for tests that runs on two background threads. SsdpLoop answers
 * multicast M-SEARCH on port 1900, and HttpLoop hands each HTTP request to a thread-pool worker
 * running Handle. Handle routes on the URL path to Description, Scpd, Control, the fixed Media
 * bytes or the Uploads store; for SUBSCRIBE it replies first and then calls Notify. Control parses
 * the SOAP body and reads or writes the public renderer fields, so state set by one request
 * (SetAVTransportURI, Play) shows in later replies and in the event Notify sends. PeersFixture
 * builds one server and one renderer and disposes both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DLNA.Tests
{
    /// <summary>
    /// A DLNA device on this machine for tests: a media server (ContentDirectory with Items
    /// objects under container "0", ConnectionManager) or a renderer (AVTransport,
    /// RenderingControl, ConnectionManager). It answers M-SEARCH, sends NOTIFY alive/byebye,
    /// serves its description, SCPDs and media over HTTP on this PC's address, answers SOAP
    /// (Browse of an unknown object gives fault 701), takes uploads at its import URIs (refusing
    /// upload/rejected with 500), and sends an initial GENA NOTIFY to each SUBSCRIBE callback. Run
    /// inside ./netns.sh.
    /// </summary>
    public class LoopbackPeer : IDisposable
    {
        /// <summary>
        /// Prefix shared by the device, service, schema and metadata names built below, e.g. Upnp +
        /// "device:MediaServer:1".
        /// </summary>
        const string Upnp = "urn:schemas-upnp-org:";
        public readonly bool IsRenderer;
        /// <summary>
        /// A fresh UDN per instance, so the server, the renderer and peers made by other tests are
        /// told apart by UDN.
        /// </summary>
        public readonly string UDN = "uuid:" + Guid.NewGuid();
        public readonly string FriendlyName;
        public readonly string DeviceType;
        public readonly string BaseURL;
        /// <summary>
        /// Total objects under container "0": Browse and Search report it as TotalMatches and clip
        /// each page to what is left of it.
        /// </summary>
        public int Items = 45;
        /// <summary>The most items one Browse or Search answer holds, as some servers cap a page.</summary>
        public int PageSize = int.MaxValue;
        /// <summary>
        /// Bytes 0,1,…,255,0,1,… because the cast to byte wraps, 10000 long; every media URL serves
        /// this one array, and Didl reports its length as each item's size.
        /// </summary>
        public readonly byte[] Media = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
        /// <summary>
        /// Upload bodies keyed by the last path segment, e.g. upload/new1 is stored as "new1";
        /// Handle writes here under lock(Uploads) from pool threads.
        /// </summary>
        public readonly Dictionary<string, byte[]> Uploads = new Dictionary<string, byte[]>();
        /// <summary>Renderer state, as the last actions set it.</summary>
        public string TransportState = "NO_MEDIA_PRESENT", TransportURI = "", TransportMetaData = "";
        /// <summary>
        /// Returned by GetVolume and replaced with SetVolume's DesiredVolume as parsed, with no
        /// range applied.
        /// </summary>
        public int Volume = 10;
        /// <summary>
        /// True only when SetMute sends DesiredMute "1"; any other value clears it.
        /// </summary>
        public bool Mute;
        readonly HttpListener http = new HttpListener();
        readonly UdpClient ssdp = new UdpClient();
        /// <summary>
        /// The one address everything is published on: the HTTP prefix, the LOCATION header and the
        /// multicast interface all use it.
        /// </summary>
        readonly IPAddress address = DLNA.Web.NetworkUtility.GetLocalIPAddress();

        public LoopbackPeer(bool renderer)
        {
            IsRenderer = renderer;
            DeviceType = Upnp + "device:" + (renderer ? "MediaRenderer" : "MediaServer") + ":1";
            FriendlyName = renderer ? "Loopback Renderer" : "Loopback Server";
            // A TcpListener on port 0 lets the system pick a free port; the port is read from the
            // probe, which is then stopped so the HttpListener can take it.
            var probe = new TcpListener(address, 0);
            probe.Start();
            BaseURL = "http://" + address + ":" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            // BaseURL ends in '/', as an HttpListener prefix needs, and the LOCATION, media and
            // import URLs are built by appending to it.
            http.Prefixes.Add(BaseURL);
            http.Start();
            // A background thread, so a GetContext still blocked does not keep the test process
            // alive; Dispose closing the listener makes GetContext throw, which ends HttpLoop.
            new Thread(HttpLoop) { IsBackground = true }.Start();

            // ReuseAddress must be set before Bind so this socket can share port 1900 with the
            // other peer and with the observers under test.
            ssdp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            ssdp.Client.Bind(new IPEndPoint(IPAddress.Any, 1900));
            // Joins the SSDP group on this PC's interface, so searches arriving there reach
            // SsdpLoop.
            ssdp.JoinMulticastGroup(IPAddress.Parse("239.255.255.250"), address);
            // Outgoing multicast NOTIFYs leave through the same interface the group was joined on.
            ssdp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, address.GetAddressBytes());
            new Thread(SsdpLoop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Names in the order Description lists them; each name is also the last segment of the
        /// scpd/, control/ and event/ paths that Handle passes on as service.
        /// </summary>
        string[] Services
        {
            get { return IsRenderer ? new[] { "AVTransport", "RenderingControl", "ConnectionManager" } : new[] { "ContentDirectory", "ConnectionManager" }; }
        }

        /// <summary>
        /// Lets tests announce the peer again, e.g. after SendByeBye, to check that observers add
        /// it back.
        /// </summary>
        public void SendAlive() { Multicast("ssdp:alive"); }

        public void SendByeBye() { Multicast("ssdp:byebye"); }

        /// <summary>
        /// A single NOTIFY for the device type, with no root-device or per-service announcements,
        /// carrying the same LOCATION and USN as the M-SEARCH reply so observers match the two.
        /// </summary>
        void Multicast(string nts)
        {
            Send("NOTIFY * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nCACHE-CONTROL: max-age=1800\r\nLOCATION: " + BaseURL
                + "description.xml\r\nNT: " + DeviceType + "\r\nNTS: " + nts + "\r\nUSN: " + UDN + "::" + DeviceType + "\r\n\r\n",
                new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900));
        }

        /// <summary>
        /// Multicast and unicast messages both go out through the one ssdp socket, so their source
        /// port is 1900.
        /// </summary>
        void Send(string message, IPEndPoint to)
        {
            var data = Encoding.UTF8.GetBytes(message);
            ssdp.Send(data, data.Length, to);
        }

        /// <summary>
        /// A search matches when its text contains this device type or ssdp:all anywhere, so a
        /// search for the other peer's type gets no answer here. This socket also receives NOTIFYs
        /// sent to the group, which are skipped because they are not M-SEARCH. Closing the socket
        /// in Dispose makes Receive throw and ends the loop.
        /// </summary>
        void SsdpLoop()
        {
            try
            {
                while (true)
                {
                    // Receive fills in the sender's endpoint, and the reply is sent unicast to it.
                    IPEndPoint from = null;
                    string message = Encoding.UTF8.GetString(ssdp.Receive(ref from));
                    if (message.StartsWith("M-SEARCH") && (message.Contains(DeviceType) || message.Contains("ssdp:all")))
                    {
                        Send("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\nLOCATION: " + BaseURL + "description.xml\r\nST: "
                            + DeviceType + "\r\nUSN: " + UDN + "::" + DeviceType + "\r\n\r\n", from);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each request is queued so a slow handler, such as Notify waiting on a subscriber's
        /// callback, does not hold up the next GetContext.
        /// </summary>
        void HttpLoop()
        {
            try
            {
                while (true)
                {
                    var context = http.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }
            catch (Exception) { }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            // Slashes are trimmed, e.g. "/control/AVTransport" becomes "control/AVTransport", and
            // service is its last segment, "AVTransport".
            string path = request.Url.AbsolutePath.Trim('/');
            string service = path.Split('/').Last();
            byte[] body;
            using (var memory = new MemoryStream())
            {
                // The body is read in full before routing, since SOAP calls and uploads both carry
                // one.
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            string reply = null;
            string callback = null;
            // Branches are tried in order, so SUBSCRIBE is only reached for paths outside
            // description, scpd, control, media and upload, such as event/AVTransport; any other
            // request gets an empty 200.
            if (path == "description.xml") reply = Description();
            else if (path.StartsWith("scpd/")) reply = Scpd(service);
            else if (path.StartsWith("control/")) reply = Control(service, Encoding.UTF8.GetString(body), response);
            else if (path.StartsWith("media/")) { response.ContentLength64 = Media.Length; response.OutputStream.Write(Media, 0, Media.Length); }
            else if (path.StartsWith("upload/")) { lock (Uploads) Uploads[service] = body; if (service == "rejected") response.StatusCode = 500; }
            else if (request.HttpMethod == "SUBSCRIBE")
            {
                // The SID is built from the service name, and Notify sends the same value.
                response.AddHeader("SID", "uuid:sid-" + service);
                response.AddHeader("TIMEOUT", "Second-300");
                // CALLBACK arrives as <url>, and the angle brackets are stripped to leave the URL.
                callback = request.Headers["CALLBACK"].Trim('<', '>');
            }
            if (reply != null)
            {
                var data = Encoding.UTF8.GetBytes(reply);
                response.ContentType = "text/xml; charset=\"utf-8\"";
                response.OutputStream.Write(data, 0, data.Length);
            }
            // The response is closed before Notify, so the subscriber holds its SID before the
            // first event arrives.
            response.Close();
            if (callback != null) Notify(callback, service);
        }

        /// <summary>The initial event a UPnP service sends after a SUBSCRIBE.</summary>
        void Notify(string callback, string service)
        {
            // Sends SEQ 0 and a LastChange that holds only TransportState, whichever service was
            // subscribed.
            var request = (HttpWebRequest)WebRequest.Create(callback);
            request.Method = "NOTIFY";
            request.ContentType = "text/xml; charset=\"utf-8\"";
            request.Headers.Add("NT", "upnp:event");
            request.Headers.Add("NTS", "upnp:propchange");
            request.Headers.Add("SID", "uuid:sid-" + service);
            request.Headers.Add("SEQ", "0");
            // The LastChange document is escaped so it travels as text inside the property
            // element, e.g. < becomes &lt;.
            var data = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><e:propertyset xmlns:e=\"urn:schemas-upnp-org:event-1-0\"><e:property><LastChange>"
                + SecurityElement.Escape("<Event><InstanceID val=\"0\"><TransportState val=\"" + TransportState + "\"/></InstanceID></Event>")
                + "</LastChange></e:property></e:propertyset>");
            using (var stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
            request.GetResponse().Close();
        }

        /// <summary>
        /// Each service's SCPDURL, controlURL and eventSubURL are absolute paths under BaseURL,
        /// /scpd/X, /control/X and /event/X, which Handle routes on.
        /// </summary>
        string Description()
        {
            return "<?xml version=\"1.0\"?><root xmlns=\"" + Upnp + "device-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion><device>"
                + "<deviceType>" + DeviceType + "</deviceType><friendlyName>" + FriendlyName + "</friendlyName><manufacturer>Test</manufacturer>"
                + "<modelName>Loopback</modelName><UDN>" + UDN + "</UDN><serviceList>"
                + string.Concat(Services.Select(s => "<service><serviceType>" + Upnp + "service:" + s + ":1</serviceType><serviceId>urn:upnp-org:serviceId:" + s
                    + "</serviceId><SCPDURL>/scpd/" + s + "</SCPDURL><controlURL>/control/" + s + "</controlURL><eventSubURL>/event/" + s + "</eventSubURL></service>"))
                + "</serviceList></device></root>";
        }

        /// <summary>
        /// Lists action names only, with empty argument lists and no state variables;
        /// ConnectionManager and any unknown name fall through to GetProtocolInfo.
        /// </summary>
        string Scpd(string service)
        {
            var actions = service == "ContentDirectory" ? new[] { "Browse", "Search", "GetSearchCapabilities", "CreateObject", "GetSystemUpdateID" }
                : service == "AVTransport" ? new[] { "SetAVTransportURI", "Play", "Pause", "Stop", "Seek", "GetTransportInfo", "GetPositionInfo" }
                : service == "RenderingControl" ? new[] { "GetVolume", "SetVolume", "GetMute", "SetMute" } : new[] { "GetProtocolInfo" };
            return "<?xml version=\"1.0\"?><scpd xmlns=\"" + Upnp + "service-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion><actionList>"
                + string.Concat(actions.Select(a => "<action><name>" + a + "</name><argumentList/></action>")) + "</actionList></scpd>";
        }

        /// <summary>
        /// The first element under the SOAP Body is the action, and its arguments are read as
        /// unqualified child elements. output collects names and values in alternating entries,
        /// which the loop below turns into pairs.
        /// </summary>
        string Control(string service, string soap, HttpListenerResponse response)
        {
            var action = XDocument.Parse(soap).Descendants(XName.Get("Body", "http://schemas.xmlsoap.org/soap/envelope/")).Elements().First();
            Func<string, string> arg = name => (string)action.Element(name);
            var output = new List<string>();
            switch (action.Name.LocalName)
            {
                case "Browse":
                case "Search":
                    // Only direct children of "0" exist, so Browse with any other ObjectID, or
                    // with BrowseMetadata, gets fault 701 with status 500; Search is answered for
                    // any container and criteria.
                    if (action.Name.LocalName == "Browse" && (arg("ObjectID") != "0" || arg("BrowseFlag") != "BrowseDirectChildren"))
                    {
                        response.StatusCode = 500;
                        return "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault><faultcode>s:Client</faultcode>"
                            + "<faultstring>UPnPError</faultstring><detail><UPnPError xmlns=\"urn:schemas-upnp-org:control-1-0\"><errorCode>701</errorCode>"
                            + "<errorDescription>No such object</errorDescription></UPnPError></detail></s:Fault></s:Body></s:Envelope>";
                    }
                    // count is the requested count capped by PageSize and by what is left after
                    // start, never below 0. E.g. Items 45, PageSize 20, start 40, RequestedCount
                    // 10: min(10,20)=10, min(10,5)=5; with start 50, 45−50 is −5, giving 0.
                    int start = int.Parse(arg("StartingIndex")), count = Math.Max(0, Math.Min(Math.Min(int.Parse(arg("RequestedCount")), PageSize), Items - start));
                    output.Add("Result"); output.Add(Didl(start, count));
                    // TotalMatches is always Items, so a client paging on it stops after that
                    // many; UpdateID stays 1.
                    output.AddRange(new[] { "NumberReturned", count.ToString(), "TotalMatches", Items.ToString(), "UpdateID", "1" });
                    break;
                case "GetSearchCapabilities": output.AddRange(new[] { "SearchCaps", "upnp:class,@refID" }); break;
                case "GetSystemUpdateID": output.AddRange(new[] { "Id", "1" }); break;
                case "CreateObject":
                    // Always answers with object new1 whose importUri is upload/new1, so whatever
                    // is uploaded afterwards lands in Uploads["new1"]; the request's Elements
                    // argument is not read.
                    output.AddRange(new[] { "ObjectID", "new1", "Result", "<DIDL-Lite xmlns=\"" + Upnp + "metadata-1-0/DIDL-Lite/\"><item id=\"new1\" parentID=\"0\" restricted=\"0\">"
                        + "<res protocolInfo=\"http-get:*:audio/mpeg:*\" importUri=\"" + BaseURL + "upload/new1\"/></item></DIDL-Lite>" });
                    break;
                // A server offers audio/mpeg as a source and a renderer as a sink; the other list
                // is empty.
                case "GetProtocolInfo": output.AddRange(new[] { "Source", IsRenderer ? "" : "http-get:*:audio/mpeg:*", "Sink", IsRenderer ? "http-get:*:audio/mpeg:*" : "" }); break;
                // A new URI puts the transport in STOPPED, from which Play moves it to PLAYING.
                case "SetAVTransportURI": TransportURI = arg("CurrentURI"); TransportMetaData = arg("CurrentURIMetaData"); TransportState = "STOPPED"; break;
                case "Play": TransportState = "PLAYING"; break;
                case "Pause": TransportState = "PAUSED_PLAYBACK"; break;
                case "Stop": TransportState = "STOPPED"; break;
                // Accepted but changes nothing; GetPositionInfo keeps reporting RelTime 0:00:00.
                case "Seek": break;
                case "GetTransportInfo": output.AddRange(new[] { "CurrentTransportState", TransportState, "CurrentTransportStatus", "OK", "CurrentSpeed", "1" }); break;
                case "GetPositionInfo": output.AddRange(new[] { "Track", "1", "TrackDuration", "0:01:00", "TrackURI", TransportURI, "RelTime", "0:00:00" }); break;
                case "GetVolume": output.AddRange(new[] { "CurrentVolume", Volume.ToString() }); break;
                case "SetVolume": Volume = int.Parse(arg("DesiredVolume")); break;
                case "GetMute": output.AddRange(new[] { "CurrentMute", Mute ? "1" : "0" }); break;
                case "SetMute": Mute = arg("DesiredMute") == "1"; break;
            }
            var pairs = new StringBuilder();
            // Entries i and i+1 become <name>value</name>; values are escaped, so the DIDL in
            // Result arrives as text, e.g. <item> as &lt;item&gt;.
            for (int i = 0; i < output.Count; i += 2)
                pairs.Append("<" + output[i] + ">" + SecurityElement.Escape(output[i + 1]) + "</" + output[i] + ">");
            // The response element reuses the action's namespace, so the reply carries the service
            // type the request was sent with.
            return "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body><u:"
                + action.Name.LocalName + "Response xmlns:u=\"" + action.Name.NamespaceName + "\">" + pairs + "</u:" + action.Name.LocalName + "Response></s:Body></s:Envelope>";
        }

        /// <summary>
        /// Items are numbered from start, with id i, title "Track i" and a res pointing at media/i;
        /// e.g. start 2, count 2 gives items 2 and 3.
        /// </summary>
        string Didl(int start, int count)
        {
            return "<DIDL-Lite xmlns=\"" + Upnp + "metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:upnp=\"" + Upnp + "metadata-1-0/upnp/\">"
                + string.Concat(Enumerable.Range(start, count).Select(i => "<item id=\"" + i + "\" parentID=\"0\" restricted=\"1\"><dc:title>Track " + i
                    + "</dc:title><upnp:class>object.item.audioItem.musicTrack</upnp:class><res protocolInfo=\"http-get:*:audio/mpeg:*\" size=\"" + Media.Length
                    + "\">" + BaseURL + "media/" + i + "</res></item>"))
                + "</DIDL-Lite>";
        }

        /// <summary>
        /// Closing both makes the blocked GetContext and Receive throw, which ends HttpLoop and
        /// SsdpLoop; no byebye is sent.
        /// </summary>
        public void Dispose()
        {
            http.Close();
            ssdp.Close();
        }
    }

    /// <summary>A media server and a renderer on loopback, shared by the tests of one class.</summary>
    public class PeersFixture : IDisposable
    {
        /// <summary>
        /// Both peers bind port 1900 with ReuseAddress, so they can run side by side and alongside
        /// the observers under test.
        /// </summary>
        public readonly LoopbackPeer Server = new LoopbackPeer(false);
        public readonly LoopbackPeer Renderer = new LoopbackPeer(true);

        public void Dispose()
        {
            Server.Dispose();
            Renderer.Dispose();
        }
    }
}
