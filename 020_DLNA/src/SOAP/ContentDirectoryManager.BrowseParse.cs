/*
 * Turns ContentDirectory Browse and Search replies into DlnaMedia lists. The action overload
 * accepts only actions named BrowseResponse or SearchResponse, reads the counts and update ID, and
 * hands the Result text, a DIDL-Lite document, to the string overload. That overload parses the
 * text, retrying once with numeric character references removed, and checks for a DIDL-Lite root.
 * It then passes the text that parsed to the container parser and the item parser, and each of
 * them parses it again. Small helpers map class and protocolInfo strings to ObjectType values,
 * pull a bookmark out of dcmInfo and read icon sizes.
 */
namespace DLNA.SOAP
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using DLNA.Media;
    using System.Xml;
    using System.Linq;
    using System.Text.RegularExpressions;
using DLNA;
using DLNA.Media;

    /// <summary>
    /// Stateless: every member is static and no fields are shared, so calls may come in any order.
    /// </summary>
    public static class BrowseParse
    {
        #region Public Methods (2)

        /// <summary>
        /// CDM Browse Response 파
        /// </summary>
        /// <param name="browseResponse">Xml Document</param>
        /// <param name="udn">server udn</param>
        /// <returns>CDM Browse Response</returns>
        public static BrowseResponse ResponseParse(DLNA.Action browseResponse, string udn)
        {
            // The name is uppercased before matching, so "browseResponse" and "BROWSERESPONSE"
            // both pass. Any other action gives an empty list with zero counts and an empty update
            // ID.
            switch (browseResponse.Name.ToUpper())
            {
                case "BROWSERESPONSE":
                case "SEARCHRESPONSE":
                    break;
                default:
                    return new BrowseResponse(new List<DLNA.Media.DlnaMedia>(), 0, 0, string.Empty);
            }

            // The Result argument carries the DIDL-Lite XML as text, which the string overload
            // below parses.
            var result = ResponseParse(browseResponse["Result"].Value, udn);
            int number = 0;
            // NumberReturned and TotalMatches become 0 when their text is not an integer; for
            // example "25" gives 25, but "" gives 0.
            int.TryParse(browseResponse["NumberReturned"].Value, out number);
            int total = 0;
            int.TryParse(browseResponse["TotalMatches"].Value, out total);
            // UpdateID is kept as raw text and is not parsed.
            string update = browseResponse["UpdateID"].Value;

            return new DLNA.BrowseResponse(result, number, total, update);
        }

        /// <summary>
        /// CDM Browse Response 파

        /// </summary>
        /// <param name="doc">Xml Document</param>
        /// <param name="udn">server udn</param>
        /// <returns>CDM Browse Response</returns>
        public static List<DLNA.Media.DlnaMedia> ResponseParse(string doc, string udn)
        {
            // Null or empty text is logged and gives an empty list, with no parsing attempted.
            if (string.IsNullOrEmpty(doc))
            {
                Win32.LogMessage("BrowseResponse XML is NULL");
                return new List<DLNA.Media.DlnaMedia>();
            }
            var x_doc = default(XDocument);
            try
            {
                try
                {
                    // LoadOptions.None does not keep whitespace-only text between tags.
                    x_doc = XDocument.Parse(doc, LoadOptions.None);
                }
                catch (XmlException)
                {
                    // On a first parse failure, numeric character references such as "&#12;" are
                    // stripped and the parse is retried once; a second failure falls through to
                    // the outer catch and returns an empty list.
                    Regex nbsp = new Regex("(&#[0-9]+;)");
                    doc = nbsp.Replace(doc, string.Empty);

                    x_doc = XDocument.Parse(doc, LoadOptions.None);
                }
            }
            catch (Exception e)
            {
                // Only the message and the inner exception are logged; the caller just gets an
                // empty list.
                Win32.LogException("[Parsing]", e.Message, e.InnerException);
                return new List<DLNA.Media.DlnaMedia>();
            }

            // The root must be a DIDL-Lite element in the DIDL-Lite namespace. A document with any
            // other root, or with a DIDL-Lite root that has no namespace, gives an empty list.
            string xmlns = Namespace.DIDL_Lite.NamespaceName;
            XElement root = x_doc.Element(XName.Get("DIDL-Lite", xmlns));

            if (root == null)
            {
                return new List<DLNA.Media.DlnaMedia>();
            }

            // Containers are added before items, so callers see all containers first, whatever
            // their order in the XML.
            var result = new List<DLNA.Media.DlnaMedia>();
            // doc is the text that parsed, which may have had its character references stripped.
            // Both helpers re-parse this text, not the original reply.
            result.AddRange(ParseBrowseResponseOfContainer(doc, udn));
            result.AddRange(ParseBrowseResponseOfItem(doc, udn));

            return result;
        }

        #endregion Public Methods

        #region Private Methods (14)

        private static string ClearControlCharacter( string arg )
        {
            for( int i = 0 ; i < (int)0x1F ; i++ )
                arg = arg.Replace (Convert.ToString( Convert.ToChar( i ) ), "");

            return arg;
        }

        /// <summary>
        /// Returns 0 when TryParse fails, so "48" gives 48 and "48px" gives 0.
        /// </summary>
        private static int ParseIconNumber(string value)
        {
            int number = 0;
            int.TryParse(value, out number);
            return number;
        }

        /// <summary>
        /// 컨테이너 구문
        /// </summary>
        /// <param name="doc">xml</param>
        /// <param name="udn">udn</param>
        /// <returns>컨테이너 구문 파싱 결과</returns>
        private static List<DLNA.Media.DlnaMedia> ParseBrowseResponseOfContainer(string doc, string udn)
        {
            // Builds one DlnaMedia for each DIDL-Lite container element. It repeats the empty
            // check and the parse because it takes raw text, not the parsed document.
            var result = new List<DLNA.Media.DlnaMedia>();

            if (string.IsNullOrEmpty(doc))
            {
                Win32.LogMessage("BrowseResponse XML is NULL");
                return result;
            }

            var x_doc = default(XDocument);
            try
            {
                // Unlike the public overload, there is no retry here; a failure is logged and
                // gives an empty list.
                x_doc = XDocument.Parse(doc, LoadOptions.None);
            }
            catch (Exception e)
            {
                Win32.LogException("[DLNA]", e.Message, e.InnerException);
                return new List<DLNA.Media.DlnaMedia>();
            }

            string xmlns_DIDL = Namespace.DIDL_Lite.NamespaceName;
            string xmlns_dc = Namespace.dc.NamespaceName;
            string xmlns_upnp = Namespace.upnp.NamespaceName;

            XElement root = x_doc.Element(XName.Get("DIDL-Lite", xmlns_DIDL));

            if (root == null)
            {
                return result;
            }

            // Descendants finds container elements at any depth, not only direct children of the
            // root. The query is lazy and runs in the foreach below.
            var containers = root.Descendants(XName.Get("container", xmlns_DIDL)).Select(container => new
           {
               ID = Util.TryGetValue(container.Attribute(XName.Get("id"))),
               ParentID = Util.TryGetValue(container.Attribute(XName.Get("parentID"))),
               ChildCount = Util.TryGetValue(container.Attribute(XName.Get("childCount"))),
               Restricted = Util.TryGetValue(container.Attribute(XName.Get("restricted"))),
               Class = Util.TryGetValue(container.Element(XName.Get("class", xmlns_upnp))),
               Title = Util.TryGetValue(container.Element(XName.Get("title", xmlns_dc))),
               ObjectUpdateID = Util.TryGetValue(container.Element(XName.Get("objectUpdateID", xmlns_upnp))),
           }
            );

            foreach (var cont in containers)
            {
                // Fields that a container does not carry are set explicitly to empty strings or 0.
                DlnaMedia dlnaMedia = new DlnaMedia();
                dlnaMedia.Type = ObjectType.Container;
                dlnaMedia.Album = string.Empty;
                dlnaMedia.BookMark = 0;
                int childCount = 0;
                // childCount is optional; a missing or non-integer value becomes 0, so "12" gives
                // 12 and "many" gives 0.
                int.TryParse(cont.ChildCount, out childCount);
                dlnaMedia.ChildCount = childCount;
                dlnaMedia.Class = cont.Class;
                dlnaMedia.CreateDate = string.Empty;
                // Resources is left null for containers rather than set to an empty list, so code
                // that reads containers must allow for null.
                dlnaMedia.Resources = null;
                // Each object is tagged with the server UDN passed in, which ties it to the device
                // it came from.
                dlnaMedia.DeviceUDN = udn;
                dlnaMedia.DCMInfo = string.Empty;
                dlnaMedia.Genre = string.Empty;
                dlnaMedia.MTAMetaInfo = string.Empty;
                dlnaMedia.ObjectId = cont.ID;
                dlnaMedia.ObjectParentId = cont.ParentID;
                dlnaMedia.ObjectUpdateID = cont.ObjectUpdateID;
                dlnaMedia.RefId = string.Empty;
                dlnaMedia.Restricted = cont.Restricted;
                dlnaMedia.Title = cont.Title;
                
                result.Add(dlnaMedia);
            }

            // Drops the local references to the parsed tree, the query and the text, then forces a
            // full garbage collection before returning.
            x_doc = null;
            containers = null;
            doc = null;

            GC.Collect();

            return result;
        }

        /// <summary>
        /// 아이템 구문
        /// </summary>
        /// <param name="doc">xml</param>
        /// <param name="udn">udn</param>
        /// <returns>아이템 구문 파싱 결과</returns>
        private static List<DLNA.Media.DlnaMedia> ParseBrowseResponseOfItem(string doc, string udn)
        {
            // Builds one DlnaMedia for each DIDL-Lite item. It fills the standard dc and upnp
            // fields plus extra fields from the sec and ms namespaces.
            var result = new List<DLNA.Media.DlnaMedia>();

            if (string.IsNullOrEmpty(doc))
            {
                Win32.LogMessage("BrowseResponse XML is NULL");
                return result;
            }
            XDocument x_doc = null;
            try
            {
                x_doc = XDocument.Parse(doc, LoadOptions.None);
            }
            catch (Exception e)
            {
                Win32.LogException("[DLNA]", e.Message, e.InnerException);
                return new List<DLNA.Media.DlnaMedia>();
            }

            var xmlns = Namespace.DIDL_Lite.NamespaceName;
            var xmlns_sec = Namespace.sec.NamespaceName;
            var xmlns_dc = Namespace.dc.NamespaceName;
            var xmlns_upnp = Namespace.upnp.NamespaceName;
            var xmlns_ms = Namespace.ms.NamespaceName;

            

            XElement root = x_doc.Element(XName.Get("DIDL-Lite", xmlns));

            if (root == null)
            {
                return result;
            }

            // Projects each item, found at any depth, into an anonymous record. The nested
            // sequences MetaFile, Resources, Artists and AlbumArtURIs stay lazy queries until they
            // are copied in the loop below. Each res element of the item becomes a Resource whose
            // Type is guessed from its protocolInfo by GetResourceType.
            var items = root.Descendants(XName.Get("item", xmlns)).Select(item => new
            {
                ID = Util.TryGetValue(item.Attribute(XName.Get("id"))),
                RefID = Util.TryGetValue(item.Attribute(XName.Get("refID"))),
                Restricted = Util.TryGetValue(item.Attribute(XName.Get("restricted"))),
                ParentID = Util.TryGetValue(item.Attribute(XName.Get("parentID"))),

                Title = Util.TryGetValue(item.Element(XName.Get("title", xmlns_dc))),
                ModificationDate = Util.TryGetValue(item.Element(XName.Get("modifiationDate", xmlns_sec))),
                Longitude = Util.TryGetValue(item.Element(XName.Get("gpsLongitude", xmlns_sec))),
                Latitude = Util.TryGetValue(item.Element(XName.Get("gpsLatitude", xmlns_sec))),
                DCMInfo = Util.TryGetValue(item.Element(XName.Get("dcmInfo", xmlns_sec))),
                Preference = Util.TryGetValue(item.Element(XName.Get("preference", xmlns_sec))),
                PlayCount = Util.TryGetValue(item.Element(XName.Get("playCount", xmlns_sec))),
                LastPlayTime = Util.TryGetValue(item.Element(XName.Get("lastPlayTime", xmlns_sec))),

                MetaFile = item.Descendants(XName.Get("MetaFileInfo", xmlns_sec)).Select(meta => new MetaFileInfo
                {
                    Type = Util.TryGetValue(meta.Attribute(XName.Get("type", xmlns_sec))),
                    URI = Util.TryGetValue(meta)
                }),

                Creator = Util.TryGetValue(item.Element(XName.Get("creator", xmlns_dc))),

                Resources = item.Descendants(XName.Get("res", xmlns)).Select(res => new Resource
                {
                    Size = Util.TryGetValue(res.Attribute(XName.Get("size"))),
                    Duration = Util.DurationToInt(Util.TryGetValue(res.Attribute(XName.Get("duration")))),
                    Bitrate = Util.TryGetValue(res.Attribute(XName.Get("bitrate"))),
                    ProtocolInfo = Util.TryGetValue(res.Attribute(XName.Get("protocolInfo"))),
                    SampleFrequenncy = Util.TryGetValue(res.Attribute(XName.Get("sampleFrequency"))),
                    BitsPerSample = Util.TryGetValue(res.Attribute(XName.Get("bitsPerSample"))),
                    AudioChannels = Util.TryGetValue(res.Attribute(XName.Get("nrAudioChannels"))),
                    Codec = Util.TryGetValue(res.Attribute(XName.Get("codec", xmlns_ms))),
                    AudioCodec = Util.TryGetValue(res.Attribute(XName.Get("acodec", xmlns_sec))),
                    VideoCodec = Util.TryGetValue(res.Attribute(XName.Get("vcodec", xmlns_sec))),
                    Resolution = Util.TryGetValue(res.Attribute(XName.Get("resolution"))),
                    URL = Util.TryGetValue(res),
                    Type = GetResourceType(Util.TryGetValue(res.Attribute(XName.Get("protocolInfo"))))
                }),

                CaptionInfo = Util.TryGetValue(item.Element(XName.Get("CaptionInfo", xmlns_sec))),
                CaptionInfoEx = Util.TryGetValue(item.Element(XName.Get("CaptionInfoEx", xmlns_sec))),
                CaptionInfoExType = Util.TryGetAttributeValue(item.Element(XName.Get("CaptionInfoEx", xmlns_sec)), XName.Get("type", xmlns_sec)),

                Class = Util.TryGetValue(item.Element(XName.Get("class", xmlns_upnp))),
                Genre = Util.TryGetValue(item.Element(XName.Get("genre", xmlns_upnp))),
                Publisher = Util.TryGetValue(item.Element(XName.Get("publisher", xmlns_dc))),
                Artists = item.Descendants(XName.Get("artist", xmlns_upnp)).Select(arts => new DLNA.Media.Artist
                {
                    Role = Util.TryGetValue(arts.Attribute(XName.Get("role"))),
                    Name = Util.TryGetValue(arts)
                }),
                Author = Util.TryGetValue(item.Element(XName.Get("author", xmlns_upnp))),
                Album = Util.TryGetValue(item.Element(XName.Get("album", xmlns_upnp))),
                OriinalTrackNumber = Util.TryGetValue(item.Element(XName.Get("originalTrackNumber", xmlns_upnp))),
                Date = Util.TryGetValue(item.Element(XName.Get("date", xmlns_dc))),
                Actor = Util.TryGetValue(item.Element(XName.Get("actor", xmlns_upnp))),
                Toc = Util.TryGetValue(item.Element(XName.Get("toc", xmlns_upnp))),
                AlbumArtURIs = item.Descendants(XName.Get("albumArtURI", xmlns_upnp)).Select(uris => new DLNA.Media.AlbumArtURI
                {
                    ProfileID = Util.TryGetValue(uris.Attribute(XName.Get("profileID"))),
                    URI = Util.TryGetValue(uris)
                }),

                FValue = Util.TryGetValue(item.Element(XName.Get("fvalue", xmlns_sec))),
                ExposureTime = Util.TryGetValue(item.Element(XName.Get("exposureTime", xmlns_sec))),
                ISO = Util.TryGetValue(item.Element(XName.Get("iso", xmlns_sec))),
                Model = Util.TryGetValue(item.Element(XName.Get("model", xmlns_sec))),
            });

            // The friendly name is read only from a direct child of the root, so every item in
            // this reply shares one value.
            var strDevName = Util.TryGetValue( root.Element( XName.Get("deviceFriendlyName", xmlns_sec) ) );

            // Height, width and depth become zero when an icon is missing one of them or holds a
            // non-number.
            var deviceIcons = root.Descendants(XName.Get("deviceIcon", xmlns_sec)).Select(icon => new DLNA.Icon
            {
                URL = icon.Value,
                MimeType = Util.TryGetValue(icon.Attribute(XName.Get("mimetype", xmlns_sec))),
                Height = ParseIconNumber(Util.TryGetValue(icon.Attribute(XName.Get("height", xmlns_sec)))),
                Width = ParseIconNumber(Util.TryGetValue(icon.Attribute(XName.Get("width", xmlns_sec)))),
                Depth = ParseIconNumber(Util.TryGetValue(icon.Attribute(XName.Get("depth", xmlns_sec))))
            });
            
            // Enumerating here runs the items query in a single pass over the document.
            foreach (var item in items)
            {
                var dlnaMedia = new DlnaMedia();
                dlnaMedia.Album = item.Album;
                // Copying into new lists runs each lazy sub-query once for this item, so every
                // DlnaMedia owns its own lists.
                dlnaMedia.AlbumArtURIs = new List<DLNA.Media.AlbumArtURI>(item.AlbumArtURIs);
                dlnaMedia.Artists = new List<DLNA.Media.Artist>(item.Artists);
                // The bookmark comes from the dcmInfo text; see ExtractBookMark.
                dlnaMedia.BookMark = ExtractBookMark(item.DCMInfo);
                dlnaMedia.ChildCount = 0;
                dlnaMedia.Class = item.Class;
                // CreateDate and Date below both come from dc:date.
                dlnaMedia.CreateDate = item.Date;
                dlnaMedia.Creator = item.Creator;
                dlnaMedia.Publisher = item.Publisher;
                dlnaMedia.Author = item.Author;
                dlnaMedia.Actor = item.Actor;
                dlnaMedia.Toc = item.Toc;
                dlnaMedia.Date = item.Date;
                dlnaMedia.OriinalTrackNumber = item.OriinalTrackNumber;
                dlnaMedia.Resources = new List<Resource>(item.Resources);
                dlnaMedia.DeviceUDN = udn;
                dlnaMedia.DCMInfo = item.DCMInfo;
                dlnaMedia.Genre = item.Genre;
                // Only the first MetaFileInfo element is kept; if there is none, an empty
                // MetaFileInfo is used, and MTAMetaInfo copies its URI.
                dlnaMedia.MetaFile = item.MetaFile.Count() > 0 ? item.MetaFile.First() : new MetaFileInfo();
                dlnaMedia.MTAMetaInfo = dlnaMedia.MetaFile.URI;
                // Preference and PlayCount are 0 when absent or empty. Otherwise Convert.ToInt32
                // parses them, and it throws FormatException on non-numeric text such as "high".
                if (string.IsNullOrEmpty(item.Preference))
                {
                    dlnaMedia.Preference = 0;
                }
                else
                {
                    dlnaMedia.Preference = Convert.ToInt32(item.Preference);
                }
                if (string.IsNullOrEmpty(item.PlayCount))
                {
                    dlnaMedia.PlayCount = 0;
                }
                else
                {
                    dlnaMedia.PlayCount = Convert.ToInt32(item.PlayCount);
                }
                dlnaMedia.LastPlayTime = item.LastPlayTime;
                dlnaMedia.ObjectId = item.ID;
                dlnaMedia.ObjectParentId = item.ParentID;
                dlnaMedia.ObjectUpdateID = string.Empty;
                dlnaMedia.RefId = item.RefID;
                dlnaMedia.Restricted = item.Restricted;
                dlnaMedia.Title = item.Title;
                dlnaMedia.ModificationDate = item.ModificationDate;
                dlnaMedia.Longitude = item.Longitude;
                dlnaMedia.Latitude = item.Latitude;
                dlnaMedia.FValue = item.FValue;
                dlnaMedia.ExposureTime = item.ExposureTime;
                dlnaMedia.ISO = item.ISO;
                dlnaMedia.Model = item.Model;
                dlnaMedia.CaptionURL = item.CaptionInfo;
                dlnaMedia.CaptionSubURL = item.CaptionInfoEx;
                dlnaMedia.CaptionExt = item.CaptionInfoExType;
                dlnaMedia.ServerFriendlyName = strDevName;
                // ToList runs the icon query again for each item, so each item gets its own icon
                // list, and the fallback icon below is added to this item's list only.
                dlnaMedia.DeviceIConList = deviceIcons.ToList();

                // If the reply has no deviceIcon, a built-in 48x48, 24-bit PNG pack resource is
                // added so the list always has at least one entry.
                if (dlnaMedia.DeviceIConList.Count == 0)
                {
                    Icon icon = new Icon();
                    icon.URL = "pack://application:,,,/AllShareUI;component/Images/Device/DMS/48/imgDevice_unknown.png";
                    icon.Width = 48;
                    icon.Height = 48;
                    icon.MimeType = "image/png";
                    icon.Depth = 24;

                    dlnaMedia.DeviceIConList.Add(icon);
                }

                // Replaces a null name with an empty string.
                if (string.IsNullOrEmpty(dlnaMedia.ServerFriendlyName))
                {
                    dlnaMedia.ServerFriendlyName = string.Empty;
                }

                // An item with a class string is typed by GetObjectType. Without one, its type is
                // taken from OriginalMedia when that is set; otherwise it defaults to
                // MediaServerObject.
                if (string.IsNullOrEmpty(dlnaMedia.Class))
                {
                    if (dlnaMedia.OriginalMedia != null)
                    {
                        dlnaMedia.Type = dlnaMedia.OriginalMedia.Type;
                    }
                    else
                    {
                        dlnaMedia.Type = ObjectType.MediaServerObject;
                    }
                }
                else
                {
                    dlnaMedia.Type = GetObjectType(dlnaMedia.Class);
                }

                result.Add(dlnaMedia);
            }

            // Same cleanup and forced collection as in the container parser.
            x_doc = null;
            items = null;
            doc = null;

            GC.Collect();

            return result;
        }

        private static DLNA.Media.Resource GetOriginMedia(List<DLNA.Media.Resource> resources)
        {
            if (resources == null || resources.Count <= 0)
            {
                return null;
            }
            string protocol;
            int convertionIndicator;

            foreach (var resource in resources)
            {
                protocol = resource.ProtocolInfo;

                if (!protocol.Contains("DLNA.ORG_CI="))
                {
                    return resource;
                }

                var flag = protocol.Substring(protocol.IndexOf("DLNA.ORG_CI=") + 12).Split(new char[] { ';' })[0];
                convertionIndicator = 0;

                int.TryParse(flag, out convertionIndicator);

                if (convertionIndicator == 0)
                {
                    return resource;
                }
            }
            
            return resources[0];
        }

        /// <summary>
        /// Maps a upnp:class string by case-insensitive substring match, checked in the order
        /// audio, image, video, text. For example, "object.item.videoItem.movie" lowers to text
        /// containing "object.item.videoitem" and gives VideoItem, while "object.container" gives
        /// MediaServerObject. The only caller passes non-empty strings.
        /// </summary>
        private static DLNA.Media.ObjectType GetObjectType(string className)
        {
            string cls = className.ToLower();

            if (cls.Contains("object.item.audioitem"))
            {
                return ObjectType.AudioItem;
            }
            else if (cls.Contains("object.item.imageitem"))
            {
                return ObjectType.ImageItem;
            }
            else if (cls.Contains("object.item.videoitem"))
            {
                return ObjectType.VideoItem;
            }
            else if (cls.Contains("object.item.textitem"))
            {
                return ObjectType.Text;
            }

            return ObjectType.MediaServerObject;
        }
        /// <summary>
        /// Guesses a resource's type by looking for "audio", "video" or "image" anywhere in the
        /// lowercased protocolInfo, in that order. For example, "http-get:*:video/mp4:*" gives
        /// VideoItem. Null or unmatched text gives MediaServerObject.
        /// </summary>
        private static DLNA.Media.ObjectType GetResourceType(string protocolInfo)
        {
            if (protocolInfo == null)
            {
                return ObjectType.MediaServerObject;
            }

            string cls = protocolInfo.ToLower();

            if (cls.Contains("audio"))
            {
                return ObjectType.AudioItem;
            }
            else if (cls.Contains("video"))
            {
                return ObjectType.VideoItem;
            }
            else if (cls.Contains("image"))
            {
                return ObjectType.ImageItem;
            }

            return ObjectType.MediaServerObject;
        }

        /// <summary>
        /// Everything after the first "BM=" must parse as one whole long. So "BM=5000" gives 5000,
        /// while "BM=5000,X", text without "BM=", or null or empty text gives 0.
        /// </summary>
        private static long ExtractBookMark(string dcmInfo)
        {
            if (string.IsNullOrEmpty(dcmInfo))
            {
                return 0;
            }
            if (dcmInfo.Contains("BM="))
            {
                var tok = dcmInfo.Remove(0, dcmInfo.IndexOf("BM=") + 3);
                var result = 0L;

                long.TryParse(tok, out result);

                return result;
            }
            return 0;
        }

        #endregion Private Methods
    }
}
