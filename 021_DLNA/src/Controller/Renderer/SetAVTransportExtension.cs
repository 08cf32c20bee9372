/*
 * Builds a DIDL-Lite metadata document from a DlnaMedia and passes it, with the media's original
 * URL, to AVTransport's SetAVTransportURI calls for a renderer. The two public extension methods
 * on DMR differ only in which AVTransport call they make and what they return: a bool from the
 * async form, an Action from the blocking form. CreateMetaDataXml puts one item element with fixed
 * descriptive children and one res child per resource under the root, then adds optional device
 * name and icon elements beside the item. TryGetValue turns null or empty strings into empty text
 * throughout.
 */
using System;

namespace DLNA.Controller.Renderer
{
    using System.Xml.Linq;
    using DLNA.SOAP;

    public static class SetAVTransportExtension{

        /// <summary>
        /// Returns whatever AVTransport.SetAVTransportURIAsync returns. The URL sent is
        /// media.OriginalMedia.URL; the resource URLs appear only inside the metadata.
        /// </summary>
        public static bool SetAVTransportURIAsync(this DMR renderer, int instanceID, DLNA.Media.DlnaMedia media) {

            string metadataXml = CreateMetaDataXml(media);

            // SetAVTransport
            return AVTransport.SetAVTransportURIAsync(renderer, instanceID, media.OriginalMedia.URL, metadataXml);
        }

        /// <summary>
        /// Blocking counterpart of the method above. The metadata is rebuilt on each call, so
        /// changes to media between calls are picked up.
        /// </summary>
        public static Action SetAVTransportURI(this DMR renderer, int instanceID, DLNA.Media.DlnaMedia media)
        {

            string metadataXml = CreateMetaDataXml(media);
            
            // SetAVTransport
            return AVTransport.SetAVTransportURI(renderer, instanceID, media.OriginalMedia.URL, metadataXml); 
        }

        private static string CreateMetaDataXml(DLNA.Media.DlnaMedia media)
        {

            // The xmlns attributes declare the dc, upnp and sec prefixes on the root so the
            // serialized string writes those prefixes. Every child of item is emitted even when
            // its value is empty, as an element with empty text, so the item always has the same
            // children in the same order, with restricted fixed at "1".
            XElement metadataXml = new XElement(XName.Get("DIDL-Lite", Namespace.DIDL_Lite.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "dc", Namespace.dc.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "upnp", Namespace.upnp.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "sec", Namespace.sec.NamespaceName),
                new XElement(XName.Get("item", Namespace.DIDL_Lite.NamespaceName),
                new XAttribute("id", TryGetValue(media.ObjectId)),
                new XAttribute("restricted", "1"),
                new XAttribute("parentID", TryGetValue(media.ObjectParentId)),
                new XElement(XName.Get("title", Namespace.dc.NamespaceName), TryGetValue(media.Title)),
                 new XElement(XName.Get("gpsLongitude", Namespace.sec.NamespaceName), TryGetValue(media.Longitude)),
                new XElement(XName.Get("gpsLatitude", Namespace.sec.NamespaceName), TryGetValue(media.Latitude)),
                new XElement(XName.Get("dcmInfo", Namespace.sec.NamespaceName), TryGetValue(media.DCMInfo)),
                new XElement(XName.Get("CaptionInfo", Namespace.sec.NamespaceName), TryGetValue(media.CaptionURL)),

                new XElement(XName.Get("CaptionInfoEx", Namespace.sec.NamespaceName), 
                    TryGetValue(media.CaptionSubURL),
                        new XAttribute(XName.Get("type", Namespace.sec.NamespaceName),
                        TryGetValue(media.CaptionExt))),
        
                new XElement(XName.Get("creator", Namespace.dc.NamespaceName), TryGetValue(media.Creator)),
                new XElement(XName.Get("class", Namespace.upnp.NamespaceName), TryGetValue(media.Class)),
                new XElement(XName.Get("genre", Namespace.upnp.NamespaceName), TryGetValue(media.Genre)),
                new XElement(XName.Get("artist", Namespace.upnp.NamespaceName), TryGetValue(media.Artist.Name)),
                new XElement(XName.Get("author", Namespace.upnp.NamespaceName), TryGetValue(media.Author)),
                new XElement(XName.Get("album", Namespace.upnp.NamespaceName), TryGetValue(media.Album)),
                new XElement(XName.Get("originalTrackNumber", Namespace.upnp.NamespaceName), TryGetValue(media.OriinalTrackNumber)),
                new XElement(XName.Get("date", Namespace.dc.NamespaceName), TryGetValue(media.Date)),
                new XElement(XName.Get("actor", Namespace.upnp.NamespaceName), TryGetValue(media.Actor)),
                new XElement(XName.Get("albumArtURI", Namespace.upnp.NamespaceName), TryGetValue(media.AlbumArtURI.URI))
                ));

            // The item element is looked up again because it was built inline inside the root
            // constructor. The res elements below are appended after albumArtURI.
            XElement itemElement = metadataXml.Element(XName.Get("item", Namespace.DIDL_Lite.NamespaceName));

            foreach (DLNA.Media.Resource res in media.Resources)
            {

                // Null resource fields become empty attribute values, so every res element carries
                // all seven attributes.
                string size = res.Size == null ? "" : res.Size;

                // Duration is taken as seconds and written as two-digit hours, minutes and seconds
                // from the TimeSpan components. For example, 3725 seconds gives 01:02:05.
                TimeSpan ts = TimeSpan.FromSeconds(res.Duration);
                string dur = string.Format("{0:00}", ts.Hours) + ":" + string.Format("{0:00}", ts.Minutes) + ":" + string.Format("{0:00}", ts.Seconds);
                
                string bitrate = res.Bitrate == null ? "" : res.Bitrate;
                string protInfo = res.ProtocolInfo == null ? "" : res.ProtocolInfo;
                string freqency = res.SampleFrequenncy == null ? "" : res.SampleFrequenncy;
                string bitsPerSample = res.BitsPerSample == null ? "" : res.BitsPerSample;
                string audioNumberOfChannel = res.AudioChannels == null ? "" : res.AudioChannels;
                string contentUri = res.URL == null ? "" : res.URL;


                // The resource URL is the element text, not an attribute.
                itemElement.Add( new XElement(XName.Get("res", Namespace.DIDL_Lite.NamespaceName),
                        new XAttribute("size", size),
                        new XAttribute("duration", dur),
                        new XAttribute("bitrate", bitrate),
                        new XAttribute("protocolInfo", protInfo),
                        new XAttribute("sampleFrequency", freqency),
                        new XAttribute("bitsPerSample", bitsPerSample),
                        new XAttribute("nrAudioChannels", audioNumberOfChannel),
                        contentUri
                    )
                );
            }

            // deviceFriendlyName is added to the DIDL-Lite root as a sibling of item, and only
            // when the server name is non-empty.
            if (!string.IsNullOrEmpty(media.ServerFriendlyName))
            {
                metadataXml.Add(
                        new XElement(XName.Get("deviceFriendlyName", Namespace.sec.NamespaceName),
                            TryGetValue(media.ServerFriendlyName)
                            )
                        );
            
            }

            // Each icon becomes its own sec:deviceIcon element on the root, with the URL as text
            // and width, height and depth written through ToString. A null list adds nothing.
            if (media.DeviceIConList != null)
            {
                foreach (Icon res in media.DeviceIConList)
                {
                    XElement deviceIconURI = new XElement(XName.Get("deviceIcon", Namespace.sec.NamespaceName),
                        TryGetValue(res.URL),
                        new XAttribute(XName.Get("mimetype", Namespace.sec.NamespaceName),
                            TryGetValue(res.MimeType)),
                        new XAttribute(XName.Get("width", Namespace.sec.NamespaceName),
                            TryGetValue(res.Width.ToString())),
                        new XAttribute(XName.Get("height", Namespace.sec.NamespaceName),
                            TryGetValue(res.Height.ToString())),
                        new XAttribute(XName.Get("depth", Namespace.sec.NamespaceName),
                            TryGetValue(res.Depth.ToString()))
                        );

                    metadataXml.Add(deviceIconURI);
                };

            
        }

            // XElement.ToString returns the indented XML without an XML declaration.
            return metadataXml.ToString();
        }

        /// <summary>
        /// Null becomes the empty string; a non-empty value is returned unchanged.
        /// </summary>
        private static string TryGetValue(string str)
        {
            if (string.IsNullOrEmpty(str)) return "";
            return str;
        }
    }
}
