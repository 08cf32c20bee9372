using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DLNA.Controller;
using DLNA.Web;

namespace DLNA.Common
{
    /// <summary>
    /// SSDP on 239.255.255.250:1900 over the local adapter: one socket joined to the group hears
    /// NOTIFY messages (BroadcastReceived), another sends M-SEARCH and hears the unicast answers
    /// (BroadcastResponseArrived).
    /// </summary>
    public class SSDPListener : IDisposable
    {
        public static readonly IPEndPoint MulticastEndPoint = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);

        public event EventHandler<BroadcastReceivedEventArgs> BroadcastReceived;

        internal event EventHandler<BroadcastResponseArrivedEventArgs> BroadcastResponseArrived;

        private UdpClient MulticastClient;

        private UdpClient SearchClient;

        private object StartLock = new object();

        /// <summary>
        /// Opens both sockets once; later calls return true while they are open.
        /// </summary>
        public bool Start()
        {
            lock (StartLock)
            {
                // A non-null MulticastClient means Start already succeeded; Stop sets it back to
                // null, so a Start after Stop opens fresh sockets.
                if (MulticastClient != null)
                {
                    return true;
                }

                UdpClient multicast = null;
                try
                {
                    var local = NetworkUtility.GetLocalIPAddress();

                    // Other control points on this PC listen on the same port.
                    multicast = new UdpClient();
                    multicast.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    multicast.Client.Bind(new IPEndPoint(IPAddress.Any, MulticastEndPoint.Port));
                    multicast.JoinMulticastGroup(MulticastEndPoint.Address, local);

                    // Port 0 lets the OS pick a free port, and answers to an M-SEARCH come back
                    // unicast to the port that sent it, which is why searching needs this second
                    // socket rather than the one on 1900.
                    var search = new UdpClient(new IPEndPoint(local, 0));
                    search.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, local.GetAddressBytes());

                    // The fields are set before the threads start because each thread compares its
                    // own socket with MulticastClient to choose which event to raise.
                    MulticastClient = multicast;
                    SearchClient = search;
                    new Thread(ReceiveThreadProc) { IsBackground = true, Name = "SSDPNotify" }.Start(multicast);
                    new Thread(ReceiveThreadProc) { IsBackground = true, Name = "SSDPSearch" }.Start(search);
                    return true;
                }
                catch (Exception ex)
                {
                    // A failure on the second socket would otherwise leave the first one bound;
                    // the fields are still null here, so a later Start tries again from scratch.
                    if (multicast != null) multicast.Close();
                    Win32.LogException("[DLNA]", ex.Message, ex.InnerException);
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends one M-SEARCH for the search target to the group.
        /// </summary>
        public bool Search(string searchTarget, string userAgent)
        {
            try
            {
                // MX: 3 lets devices spread their replies over up to 3 seconds, and the empty line
                // at the end closes the request header.
                string message = "M-SEARCH * HTTP/1.1\r\n"
                    + "HOST: 239.255.255.250:1900\r\n"
                    + "MAN: \"ssdp:discover\"\r\n"
                    + "MX: 3\r\n"
                    + "ST: " + searchTarget + "\r\n"
                    + "USER-AGENT: " + userAgent + "\r\n\r\n";
                byte[] data = Encoding.UTF8.GetBytes(message);
                // Before Start, SearchClient is null and this send throws, which lands in the
                // catch and returns false.
                SearchClient.Send(data, data.Length, MulticastEndPoint);
                return true;
            }
            catch (Exception ex)
            {
                Win32.LogException("[DLNA]", ex.Message, ex.InnerException);
                return false;
            }
        }

        private void ReceiveThreadProc(object state)
        {
            var client = (UdpClient)state;
            try
            {
                while (true)
                {
                    IPEndPoint sender = null;
                    string message = Encoding.UTF8.GetString(client.Receive(ref sender));
                    // An exception from a handler is logged and the loop goes on, so one bad
                    // message or handler does not stop listening.
                    try
                    {
                        if (client == MulticastClient)
                        {
                            if (BroadcastReceived != null) BroadcastReceived(this, new BroadcastReceivedEventArgs(sender, message));
                        }
                        else if (BroadcastResponseArrived != null)
                        {
                            BroadcastResponseArrived(this, new BroadcastResponseArrivedEventArgs(sender, message));
                        }
                    }
                    catch (Exception ex)
                    {
                        Win32.LogException("[DLNA]", ex.Message, ex.InnerException);
                    }
                }
            }
            catch (Exception)
            {
                // The socket was closed by Stop.
            }
        }

        public void Stop()
        {
            lock (StartLock)
            {
                // Closing makes the Receive blocked in each thread throw, which ends that thread
                // through its outer catch.
                if (MulticastClient != null) MulticastClient.Close();
                if (SearchClient != null) SearchClient.Close();
                MulticastClient = null;
                SearchClient = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
