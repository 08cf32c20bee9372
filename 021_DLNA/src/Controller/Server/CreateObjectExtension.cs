/*
 * Builds a DIDL-Lite item description from a media object and sends it to the server's
 * ContentDirectory as a CreateObject request under the DLNA.ORG_AnyContainer parent. The
 * synchronous path parses the reply into a CreateObjectResponse, while the asynchronous path
 * returns only the bool given by ContentDirectory.CreateObjectAsync. Both paths build the request
 * body with ConvertToCreateObjectElements.
 */
using DLNA.Media;
using DLNA.SOAP;
using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DLNA.Controller.Server
{
    public static class CreateObjectExtension
    {
        public static bool CreateObjectAsync(this DMS server, DlnaMedia media)
        {
            var element = media.ConvertToCreateObjectElements();
            return ContentDirectory.CreateObjectAsync(
                server, "DLNA.ORG_AnyContainer", element.ToString());
        }

        public static CreateObjectResponse CreateObject(this DMS server, DlnaMedia media)
        {
            var element = media.ConvertToCreateObjectElements();
            var response = ContentDirectory.CreateObject(
                                server, "DLNA.ORG_AnyContainer", element.ToString());

            return CreateObjectParser.ResponseParser(response);
        }

        public static XElement ConvertToCreateObjectElements(this DlnaMedia media)
        {
            Regex rgx = new Regex("^http-get:", RegexOptions.IgnoreCase);
            // A leading http-get: in any letter case becomes *:, so http-get:*:video/mp4:* turns
            // into *:*:video/mp4:*; a value without that prefix passes through unchanged.
            var protocolInfo = rgx.Replace(media.OriginalMedia.ProtocolInfo, "*:");
            // A null size still writes the size attribute, but as an empty string.
            var size = media.OriginalMedia.Size ?? "";

            var xml = new XElement(XName.Get("DIDL-Lite", SOAP.Namespace.DIDL_Lite.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "dc", SOAP.Namespace.dc.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "upnp", SOAP.Namespace.upnp.NamespaceName),
                new XElement(XName.Get("item", DLNA.SOAP.Namespace.DIDL_Lite.NamespaceName),
                    new XAttribute("id", string.Empty),
                    new XAttribute("restricted", "0"),
                    new XAttribute("parentID", "DLNA.ORG_AnyContainer"),
                    new XElement(SOAP.Namespace.dc + "title", media.Title),
                    new XElement(SOAP.Namespace.upnp + "class", media.Class),
                    new XElement(XName.Get("res", DLNA.SOAP.Namespace.DIDL_Lite.NamespaceName),
                        new XAttribute("protocolInfo", protocolInfo),
                        new XAttribute("size", size)
                        )
                    )
                );

            return xml;
        }
    }
}
