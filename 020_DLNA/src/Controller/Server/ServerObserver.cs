/*
 * Specialises DeviceObserver with the MediaServer:1 search target and ServerParser, so servers
 * found on the LAN arrive through DeviceDiscovered; CreateDMSThreadProc only forwards to
 * CreateDeviceThreadProc.
 */
using System;
using System.Xml.Linq;
using DLNA.SOAP;

namespace DLNA.Controller.Server
{
    /// <summary>
    /// Finds media servers (DMS) on the LAN.
    /// </summary>
    public class ServerObserver : DeviceObserver
    {
        public ServerObserver(string userAgent)
            : base(userAgent, "urn:schemas-upnp-org:device:MediaServer:1")
        {
        }

        protected void CreateDMSThreadProc(object location)
        {
            CreateDeviceThreadProc(location);
        }

        protected override Device ParseDevDesc(XDocument xml, Uri location)
        {
            return ServerParser.ParseDevDesc(xml, location, UserAgent);
        }
    }
}
