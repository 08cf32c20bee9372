/*
 * Specialises DeviceObserver with the MediaRenderer:1 search target and RendererParser, so
 * renderers found on the LAN arrive through DeviceDiscovered; CreateDMRThreadProc only forwards to
 * CreateDeviceThreadProc.
 */
using System;
using System.Xml.Linq;
using DLNA.SOAP;

namespace DLNA.Controller.Renderer
{
    /// <summary>
    /// Finds media renderers (DMR) on the LAN.
    /// </summary>
    public class RendererObserver : DeviceObserver
    {
        public RendererObserver(string userAgent)
            : base(userAgent, "urn:schemas-upnp-org:device:MediaRenderer:1")
        {
        }

        protected void CreateDMRThreadProc(object location)
        {
            CreateDeviceThreadProc(location);
        }

        protected override Device ParseDevDesc(XDocument xml, Uri location)
        {
            return RendererParser.ParseDevDesc(xml, location, UserAgent);
        }
    }
}
