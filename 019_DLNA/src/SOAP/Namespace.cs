/*
 * Holds the XML namespaces shared by the parsers and the request generator, each set once in the
 * static constructor before first use. Here device drives description parsing, s names the SOAP
 * Envelope and Body, encodingStyle feeds the response parser's fields, and sec serves the
 * renderer's deviceID lookup.
 */
namespace DLNA.SOAP
{
    using System.Xml.Linq;

    public static class Namespace
    {
        public static readonly XNamespace DIDL_Lite;
        public static readonly XNamespace dc;
        public static readonly XNamespace dlna;
        public static readonly XNamespace device;
        public static readonly XNamespace encodingStyle;
        public static readonly XNamespace ms;
        public static readonly XNamespace s;
        public static readonly XNamespace sec;
        public static readonly XNamespace service;
        public static readonly XNamespace u;
        public static readonly XNamespace upnp;
        public static readonly XNamespace avs;

        static Namespace()
        {
            DIDL_Lite = XNamespace.Get("urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/");
            dc = XNamespace.Get("http://purl.org/dc/elements/1.1/");
            upnp = XNamespace.Get("urn:schemas-upnp-org:metadata-1-0/upnp/");
            dlna = XNamespace.Get("urn:schemas-dlna-org:metadata-1-0/");
            device = XNamespace.Get("urn:schemas-upnp-org:device-1-0");
            service = XNamespace.Get("urn:schemas-upnp-org:service-1-0");
            s = XNamespace.Get("http://schemas.xmlsoap.org/soap/envelope/");
            // Fixed to the ContentDirectory:1 service type rather than taken from any device's
            // service list.
            u = XNamespace.Get("urn:schemas-upnp-org:service:ContentDirectory:1");
            encodingStyle = XNamespace.Get("http://schemas.xmlsoap.org/soap/encoding/");
            sec = XNamespace.Get("http://www.sec.co.kr/dlna");
            ms = XNamespace.Get("urn:schemas-microsoft-com:WMPNSS-1-0/");
            avs = XNamespace.Get("urn:schemas-upnp-org:av:avs");
        }
    }
}
