using System;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using DLNA.Common;

namespace DLNA.Controller
{
    /// <summary>
    /// What ServerObserver and RendererObserver share: the SSDP listener, the devices found so far
    /// keyed by UDN, M-SEARCH answers and NOTIFY alive/byebye turned into DeviceDiscovered and
    /// DeviceLeaved.
    /// </summary>
    public abstract class DeviceObserver : IDeviceObserver, IDisposable
    {
        public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;

        public event EventHandler<DeviceLeavedEventArgs> DeviceLeaved;

        public string UserAgent { get; set; }

        /// <summary>
        /// Devices reported as discovered and not yet as leaved, keyed by UDN ("uuid:...").
        /// </summary>
        protected ConcurrentDictionary<string, Device> DeviceList { get; private set; }

        private SSDPListener Listenner;

        /// <summary>
        /// The device type searched for, e.g. urn:schemas-upnp-org:device:MediaServer:1.
        /// </summary>
        private string SearchTarget;

        protected DeviceObserver(string userAgent, string searchTarget)
        {
            UserAgent = userAgent;
            SearchTarget = searchTarget;
            DeviceList = new ConcurrentDictionary<string, Device>();

            Listenner = new SSDPListener();
            Listenner.BroadcastReceived += Listenner_BroadcastReceived;
            Listenner.BroadcastResponseArrived += Listenner_BroadcastResponseArrived;
        }

        public bool Discover()
        {
            return Listenner.Start() && Listenner.Search(SearchTarget, UserAgent);
        }

        /// <summary>
        /// NOTIFY alive of an unknown UDN fetches its description; byebye reports it leaved.
        /// </summary>
        protected virtual void Listenner_BroadcastReceived(object sender, BroadcastReceivedEventArgs e)
        {
            var nts = Regex.Match(e.Message, @"nts\s*:\s*ssdp\s*:\s*(?<nts>[^\r\n]*)", RegexOptions.IgnoreCase);
            if (!nts.Success) return;

            var udn = ExtractUDN(e.Message);
            if (nts.Groups["nts"].Value.ToUpper().Contains("ALIVE"))
            {
                StartCreateDevice(udn, e.Message);
            }
            else if (nts.Groups["nts"].Value.ToUpper().Contains("BYE"))
            {
                PreviewOnDeviceLeaved(udn);
            }
        }

        private void Listenner_BroadcastResponseArrived(object sender, BroadcastResponseArrivedEventArgs e)
        {
            StartCreateDevice(ExtractUDN(e.Data), e.Data);
        }

        private static string ExtractUDN(string message)
        {
            return Regex.Match(message, @"usn\s*:\s*(?<udn>[^\r\n]*?)(::|\r|\n|$)", RegexOptions.IgnoreCase).Groups["udn"].Value;
        }

        private void StartCreateDevice(string udn, string message)
        {
            if (DeviceList.ContainsKey(udn)) return;

            var location = Regex.Match(message, @"location\s*:\s*(?<location>[^\r\n]*)", RegexOptions.IgnoreCase);
            if (location.Success)
            {
                new Thread(CreateDeviceThreadProc) { IsBackground = true, Name = "Broadcast" }.Start(location.Groups["location"].Value.Trim());
            }
        }

        /// <summary>
        /// Parses a fetched description into the observer's device class.
        /// </summary>
        protected abstract Device ParseDevDesc(XDocument xml, Uri location);

        /// <summary>
        /// Fetches and parses the description at location (a string); a device of the searched
        /// type that is not yet known is added and reported.
        /// </summary>
        protected void CreateDeviceThreadProc(object location)
        {
            try
            {
                var uri = new Uri((string)location);
                Device device = ParseDevDesc(XDocument.Load(uri.ToString()), uri);

                string type = SearchTarget.Substring(0, SearchTarget.LastIndexOf(':'));
                if (string.IsNullOrEmpty(device.UDN) || device.DeviceType == null || !device.DeviceType.StartsWith(type)) return;

                if (DeviceList.TryAdd(device.UDN, device) && DeviceDiscovered != null)
                {
                    DeviceDiscovered(this, new DeviceDiscoveredEventArgs(device));
                }
            }
            catch (Exception ex)
            {
                Win32.LogException("[DLNA]", ex.Message, ex.InnerException);
            }
        }

        protected void PreviewOnDeviceLeaved(string udn)
        {
            Device device;
            if (DeviceList.TryRemove(udn, out device) && DeviceLeaved != null)
            {
                DeviceLeaved(this, new DeviceLeavedEventArgs(device));
            }
        }

        public void Dispose()
        {
            Listenner.Dispose();
        }
    }
}
