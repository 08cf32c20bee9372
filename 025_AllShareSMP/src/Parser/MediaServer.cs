/*
 * Converts XML from a UPnP media server into objects: DIDL-Lite browse results into SMPMedia
 * lists, object-creation results into Item lists with upload attributes, and service descriptions
 * into a ContentDirectoryDescription of supported actions. Each parser rejects null or empty text
 * and parses with XDocument, returning an empty result on a parse error. It needs the expected
 * root element and namespace before projecting elements with LINQ. ParseBrowseResponse holds a
 * static lock and passes the same text to a container pass and an item pass, each of which parses
 * it again. Private helpers classify objects by upnp:class or protocolInfo and read the bookmark
 * from dcmInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AllShare.SMP.Parser
{
    public static class MediaServer
    {
        /// <summary>
        /// Taken only by ParseBrowseResponse, so browse parses run one at a time while the other
        /// parsers here can run concurrently with them.
        /// </summary>
        private static object BrowseParseLock = new object();


        /// <summary>
        /// Always returns a list, never null: the list is empty for null or empty text, unparsable
        /// XML, or a root that is not DIDL-Lite in the DIDL namespace.
        /// </summary>
        public static List<Item> ParseCreateObjectResponse(string doc)
        {

            if(string.IsNullOrEmpty(doc))
            {
                Win32.OutputDebugString("BrowseResponse XML is NULL"); 
                return new List<Item>();
            }



            XDocument _doc = null;
            try
            { _doc = XDocument.Parse(doc, LoadOptions.None); }
            catch (Exception ex)
            {
                // Passes the parse message and inner exception to Win32.LogException with the
                // "[UPLOAD]" tag, then returns an empty list instead of throwing.
                Win32.LogException("[UPLOAD]", ex.Message, ex.InnerException);
                return new List<Item>();

            }
            
            // XName.Get matches local name and namespace together, so these strings must equal the
            // document's namespaces exactly, trailing slash included; an element in any other
            // namespace is not found.
            string XML_DIDL = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
            string XML_DLNA = "urn:schemas-dlna-org:metadata-1-0/";
            string XML_DC = "http://purl.org/dc/elements/1.1/";
            string XML_UPnP = "urn:schemas-upnp-org:metadata-1-0/upnp/";

            // Element checks only the top-level element of the document, so a DIDL-Lite element
            // nested inside another element gives an empty list.
            XElement root = _doc.Element(XName.Get("DIDL-Lite", XML_DIDL));
            if (root == null) return new List<Item>();

            // Descendants finds item elements at any depth under the root, and the outer and inner
            // List constructors run the projections immediately. For one item with two res
            // children, the result is one Item whose Resources holds two Res. Attributes such as
            // id and importUri are read without a namespace, while uploadedSize and resumeUpload
            // must be in the DLNA namespace.
            List<Item> items = new List<Item>(root.Descendants(XName.Get("item", XML_DIDL)).Select(item =>
                new Item
                {
                    ID = Common.TryGetValue(item.Attribute(XName.Get("id"))),
                    ParentID = Common.TryGetValue(item.Attribute(XName.Get("parentID"))),
                    Restricted = Common.TryGetValue(item.Attribute(XName.Get("restricted"))),

                    Resources = new List<Res>(item.Descendants(XName.Get("res", XML_DIDL)).Select(res =>
                        new Res
                        {
                            UploadedSize = Common.TryGetValue(res.Attribute(XName.Get("uploadedSize", XML_DLNA))),
                            ResumeUpload = Common.TryGetValue(res.Attribute(XName.Get("resumeUpload", XML_DLNA))),
                            ProtocolInfo = Common.TryGetValue(res.Attribute(XName.Get("protocolInfo"))),
                            ImportURI = Common.TryGetValue(res.Attribute(XName.Get("importUri"))),
                        })),


                    Class = Common.TryGetValue(item.Element(XName.Get("class",XML_UPnP))),
                    Title = Common.TryGetValue(item.Element(XName.Get("title",XML_DC))),
                    ObjectUpdateID = Common.TryGetValue(item.Element(XName.Get("objectUpdateID",XML_UPnP))),
                }
                ));

            return items;
        }


        
        /// <summary>
        /// Returns null for null or empty text but an empty ContentDirectoryDescription for
        /// unparsable XML or a wrong root, so callers meet two different failure results.
        /// </summary>
        public static ContentDirectoryDescription ParseContentDirectory(string doc)
        {
            if (string.IsNullOrEmpty(doc))
            { Win32.OutputDebugString("ContentDirectory XML is NULL"); return null; }

            XDocument _doc = null;
            try
            { _doc = XDocument.Parse(doc, LoadOptions.None); }
            catch (Exception ex)
            {
                Win32.LogException("[UPLOAD]", ex.Message, ex.InnerException);
                return new ContentDirectoryDescription();

            }
            // Service description elements live in this namespace; an scpd root in any other
            // namespace yields the empty description.
            XNamespace xmlns = "urn:schemas-upnp-org:service-1-0";

            XElement root = _doc.Element(XName.Get("scpd", xmlns.NamespaceName));
            if (root == null) return new ContentDirectoryDescription();

            // Descendants of name returns every name element at any depth under each action, not
            // only the action's direct child, and maps each through TryParseToActions; the
            // sequence is lazy and is handed to the constructor unevaluated.
            IEnumerable<ServiceActions> actions =
                root.Descendants(XName.Get("actionList", xmlns.NamespaceName))
                .Descendants(XName.Get("action", xmlns.NamespaceName)) //모든  action에 대해서
                .Descendants(XName.Get("name", xmlns.NamespaceName)) //서비스명을 얻어와 ServiceActions enum으로 변환
                .Select(action => TryParseToActions(action.Value));

            return new ContentDirectoryDescription(actions);
        }


        /// <summary>
        /// Same extraction for a document the caller has already parsed, so there is no parse-error
        /// branch; a null document returns null.
        /// </summary>
        public static ContentDirectoryDescription ParseContentDirectory(XDocument doc)
        {
            if (doc == null)
            { Win32.OutputDebugString("ContentDirectory XML is NULL"); return null; }

            XDocument _doc = doc;
            XNamespace xmlns = "urn:schemas-upnp-org:service-1-0";

            XElement root = _doc.Element(XName.Get("scpd", xmlns.NamespaceName));
            if (root == null) return new ContentDirectoryDescription();

            IEnumerable<ServiceActions> actions =
                root.Descendants(XName.Get("actionList", xmlns.NamespaceName))
                .Descendants(XName.Get("action", xmlns.NamespaceName)) //모든  action에 대해서
                .Descendants(XName.Get("name", xmlns.NamespaceName)) //서비스명을 얻어와 ServiceActions enum으로 변환
                .Select(action => TryParseToActions(action.Value));

            return new ContentDirectoryDescription(actions);
        }


        /// <summary>
        /// Maps an action name to ServiceActions ignoring case, so "browse" and "Browse" give the
        /// same member; empty names and any name Enum.Parse rejects give NONE. Enum.Parse also
        /// accepts numeric text, so "3" yields the value 3 cast to ServiceActions.
        /// </summary>
        private static ServiceActions TryParseToActions(string action)
        {
            if (string.IsNullOrEmpty(action)) return ServiceActions.NONE;

            try
            {
                object _obj = Enum.Parse(typeof(ServiceActions), action, true);
                if (_obj == null)
                    return ServiceActions.NONE;
                else
                    return ((ServiceActions)_obj);
            }
            catch (Exception)
            {
                return ServiceActions.NONE;
            }
        }

        /// <summary>
        /// Returns the containers and items from one DIDL-Lite browse result, with DeviceUDN set to
        /// udn on each; empty text, bad XML or a non-DIDL-Lite root give an empty list.
        /// </summary>
        public static List<SMPMedia> ParseBrowseResponse(string doc, string udn)
        {
            if (string.IsNullOrEmpty(doc))
            { Win32.OutputDebugString("BrowseResponse XML is NULL"); return new List<SMPMedia>(); }
            // The lock covers the parse and both passes; if a pass throws, the exception leaves
            // the method and the lock statement releases the lock.
            lock (BrowseParseLock)
            {
                XDocument _doc = null;
                try
                { _doc = XDocument.Parse(doc, LoadOptions.None); }
                catch (Exception ex)
                {
                    Win32.LogException("[UPLOAD]", ex.Message, ex.InnerException);
                    return new List<SMPMedia>();

                }

                string XML_DIDL = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
                XElement root = _doc.Element(XName.Get("DIDL-Lite", XML_DIDL));
                // Checked once here so the two passes run only on a DIDL-Lite document.
                if (root == null) return new List<SMPMedia>();

                List<SMPMedia> results = new List<SMPMedia>();
                // Containers are added first, so every container precedes every item in the result
                // regardless of their order in the XML; both passes receive the original string
                // and parse it themselves.
                results.AddRange(ParseBrowseResponseOfContainer(doc, udn));
                results.AddRange(ParseBrowseResponseOfItem(doc, udn));

                return results;
            }
        }


        /// <summary>
        /// Builds one SMPMedia per container element with Type Container. Only id, parent, child
        /// count, restriction, class, title and update ID come from the XML; every other field is
        /// empty or zero.
        /// </summary>
        private static List<SMPMedia> ParseBrowseResponseOfContainer(string doc, string udn)
        {
            List<SMPMedia> collection = new List<SMPMedia>();

            if (string.IsNullOrEmpty(doc))
            {
                Win32.OutputDebugString("BrowseResponse XML is NULL");
                return collection;
            }

            XDocument _doc = null;
            try
            { _doc = XDocument.Parse(doc, LoadOptions.None); }
            catch (Exception ex)
            {
                Win32.LogException("[UPLOAD]", ex.Message, ex.InnerException);
                return new List<SMPMedia>();

            }

            string XML_DIDL = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
            string XML_DC = "http://purl.org/dc/elements/1.1/";
            string XML_UPnP = "urn:schemas-upnp-org:metadata-1-0/upnp/";

            XElement root = _doc.Element(XName.Get("DIDL-Lite", XML_DIDL));
            if (root == null) return collection;


            // The anonymous projection is lazy and runs while the foreach below enumerates it.
            var containers = root.Descendants(XName.Get("container", XML_DIDL)).Select(container =>
                new
                {
                    ID = Common.TryGetValue(container.Attribute(XName.Get("id"))),
                    ParentID = Common.TryGetValue(container.Attribute(XName.Get("parentID"))),
                    ChildCount = Common.TryGetValue(container.Attribute(XName.Get("childCount"))),
                    Restricted = Common.TryGetValue(container.Attribute(XName.Get("restricted"))),
                    Class = Common.TryGetValue(container.Element(XName.Get("class", XML_UPnP))),
                    Title = Common.TryGetValue(container.Element(XName.Get("title", XML_DC))),
                    ObjectUpdateID = Common.TryGetValue(container.Element(XName.Get("objectUpdateID", XML_UPnP))),
                }
                );


            foreach (var item in containers)
            {

                SMPMedia content = new SMPMedia();

                content.Type = ObjectType.Container;
                content.Album = string.Empty;
                content.BookMark = 0;
                content.ChildCount = 0;
                // TryParse leaves ChildCount at 0 when the attribute is missing or not an integer,
                // so "12" gives 12 and "abc" gives 0; passing it by out requires ChildCount to be
                // a field, not a property.
                int.TryParse(item.ChildCount, out content.ChildCount);

                content.Class = item.Class;
                content.CreateDate = string.Empty;                

                // Containers get a null Resources list while items get a list, so code reading
                // Resources must handle null.
                content.Resources = null;
                content.DeviceUDN = udn;

                content.DCMInfo = string.Empty;      //Bookmark info
                content.Genre = string.Empty;

     
                content.MTAMetaInfo = string.Empty; //MTA Meta hint code
                content.ObjectId = item.ID;
                content.ObjectParentId = item.ParentID;
                content.ObjectUpdateID = item.ObjectUpdateID;
                content.RefId = string.Empty;
                content.Restricted = item.Restricted;
                content.Title = item.Title;

                collection.Add(content);
            }

            
            _doc = null;
            containers = null;
            doc = null;

            // The references above are cleared before GC.Collect forces a blocking collection of
            // all generations on each call.
            GC.Collect();

            return collection;
        }




        /// <summary>
        /// Builds one SMPMedia per item element from standard DIDL, Dublin Core and UPnP fields
        /// plus extension fields for bookmarks, GPS, camera settings, captions and meta files, and
        /// sets its Type from upnp:class.
        /// </summary>
        private static List<SMPMedia> ParseBrowseResponseOfItem(string doc, string udn)
        {
            List<SMPMedia> collection = new List<SMPMedia>();

            if (string.IsNullOrEmpty(doc))
            {
                Win32.OutputDebugString("BrowseResponse XML is NULL");
                return collection;
            }

            XDocument _doc = null;
            try
            { _doc = XDocument.Parse(doc, LoadOptions.None); }
            catch (Exception ex)
            {
                Win32.LogException("[UPLOAD]", ex.Message, ex.InnerException);
                return new List<SMPMedia>();

            }

            string XML_DIDL = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
            // Namespace of the extension elements and attributes read below; only the codec
            // attribute uses the namespace in XML_MS.
            string XML_SEC = "http://www.media-meta.example/";
            string XML_DC = "http://purl.org/dc/elements/1.1/";
            string XML_UPnP = "urn:schemas-upnp-org:metadata-1-0/upnp/";
            string XML_MS = "urn:schemas-microsoft-com:WMPNSS-1-0/";

            XElement root = _doc.Element(XName.Get("DIDL-Lite", XML_DIDL));
            if (root == null) return collection;



            // Every nested sequence here, such as MetaFile, Resources, Artists and AlbumArtURIs,
            // is a lazy Select. Each Resource converts its duration attribute through
            // Common.DurationToInt and takes its Type from protocolInfo via GetResourceType; its
            // URL is read from the res element itself.
            var items = root.Descendants(XName.Get("item", XML_DIDL)).Select(item =>
                new
                {
                    ID = Common.TryGetValue(item.Attribute(XName.Get("id"))),
                    RefID = Common.TryGetValue(item.Attribute(XName.Get("refID"))),
                    Restricted = Common.TryGetValue(item.Attribute(XName.Get("restricted"))),
                    ParentID = Common.TryGetValue(item.Attribute(XName.Get("parentID"))),

                    Title = Common.TryGetValue(item.Element(XName.Get("title", XML_DC))),
                    ModificationDate = Common.TryGetValue(item.Element(XName.Get("modifiationDate", XML_SEC))), //유의, Modification !
                    Longitude = Common.TryGetValue(item.Element(XName.Get("gpsLongitude", XML_SEC))),
                    Latitude = Common.TryGetValue(item.Element(XName.Get("gpsLatitude", XML_SEC))),

                    DCMInfo = Common.TryGetValue(item.Element(XName.Get("dcmInfo", XML_SEC))),
                    Preference = Common.TryGetValue(item.Element(XName.Get("preference", XML_SEC))),
                    PlayCount = Common.TryGetValue(item.Element(XName.Get("playCount", XML_SEC))),
                    LastPlayTime = Common.TryGetValue(item.Element(XName.Get("lastPlayTime", XML_SEC))),


                    MetaFile =
                        item.Descendants(XName.Get("MetaFileInfo", XML_SEC))
                        .Select(meta =>
                        new MetaFileInfo
                        {
                            Type = Common.TryGetValue(meta.Attribute(XName.Get("type", XML_SEC))),
                            URI = Common.TryGetValue(meta)
                        }
                        ),

                    Creator = Common.TryGetValue(item.Element(XName.Get("creator", XML_DC))),


                    Resources = 
                        item.Descendants(XName.Get("res", XML_DIDL))
                        .Select(res =>
                        new Resource
                        {
                            Size = Common.TryGetValue(res.Attribute(XName.Get("size"))),
                            Duration = Common.DurationToInt(Common.TryGetValue(res.Attribute(XName.Get("duration")))),
                            Bitrate = Common.TryGetValue(res.Attribute(XName.Get("bitrate"))),
                            ProtocolInfo = Common.TryGetValue(res.Attribute(XName.Get("protocolInfo"))),
                            SampleFrequenncy = Common.TryGetValue(res.Attribute(XName.Get("sampleFrequency"))),
                            BitsPerSample = Common.TryGetValue(res.Attribute(XName.Get("bitsPerSample"))),
                            AudioChannels = Common.TryGetValue(res.Attribute(XName.Get("nrAudioChannels"))),
                            Codec = Common.TryGetValue(res.Attribute(XName.Get("codec", XML_MS))),
                            AudioCodec = Common.TryGetValue(res.Attribute(XName.Get("acodec", XML_SEC))),
                            VideoCodec = Common.TryGetValue(res.Attribute(XName.Get("vcodec", XML_SEC))),
                            Resolution = Common.TryGetValue(res.Attribute(XName.Get("resolution"))),
                            URL = Common.TryGetValue(res),
                            Type = GetResourceType(Common.TryGetValue(res.Attribute(XName.Get("protocolInfo")))),
                        }
                        ),

                    CaptionURL = Common.TryGetValue(item.Element(XName.Get("CaptionInfo", XML_SEC))),
                    CaptionExURL = Common.TryGetValue(item.Element(XName.Get("CaptionInfoEx", XML_SEC))),
                    CaptionExt = Common.TryGetAttributeValue(item.Element(XName.Get("CaptionInfoEx", XML_SEC)), XName.Get("type", XML_SEC)),

                    Class = Common.TryGetValue(item.Element(XName.Get("class", XML_UPnP))),
                    Genre = Common.TryGetValue(item.Element(XName.Get("genre", XML_UPnP))),
                    Publisher = Common.TryGetValue(item.Element(XName.Get("publisher", XML_DC))),
                    
                    Artists =
                        item.Descendants(XName.Get("artist", XML_UPnP))
                        .Select(arts =>
                        new Artist
                        {
                            Role = Common.TryGetValue(arts.Attribute(XName.Get("role"))),
                            Name = Common.TryGetValue(arts),
                        }),

                    Author = Common.TryGetValue(item.Element(XName.Get("author", XML_UPnP))),
                    Album = Common.TryGetValue(item.Element(XName.Get("album", XML_UPnP))),
                    OriinalTrackNumber = Common.TryGetValue(item.Element(XName.Get("originalTrackNumber", XML_UPnP))),
                    Date = Common.TryGetValue(item.Element(XName.Get("date", XML_DC))),
                    Actor = Common.TryGetValue(item.Element(XName.Get("actor", XML_UPnP))),

                    Toc = Common.TryGetValue(item.Element(XName.Get("toc", XML_UPnP))),




                    AlbumArtURIs =
                        item.Descendants(XName.Get("albumArtURI", XML_UPnP))
                        .Select(uris => 
                        new AlbumArtURI
                            { 
                                ProfileID = Common.TryGetValue(uris.Attribute(XName.Get("profileID"))), 
                                URI = Common.TryGetValue(uris) 
                            }
                            ),

                    FValue = Common.TryGetValue(item.Element(XName.Get("fvalue", XML_SEC))),
                    ExposureTime = Common.TryGetValue(item.Element(XName.Get("exposureTime", XML_SEC))),
                    ISO = Common.TryGetValue(item.Element(XName.Get("iso", XML_SEC))),
                    Model = Common.TryGetValue(item.Element(XName.Get("model", XML_SEC))),
                }
                );


            

            // Each step of this loop evaluates the projection for one item element.
            foreach (var item in items)
            {
                SMPMedia content = new SMPMedia();
                content.Album = item.Album;
                // The List constructors enumerate the lazy sequences once here, so the stored
                // lists hold fixed objects rather than queries over the XML.
                content.AlbumArtURIs = new List<AlbumArtURI>(item.AlbumArtURIs);
                content.Artists = new List<Artist>(item.Artists);

                // Reads the bookmark out of dcmInfo, so "BM=1500" gives 1500; missing or
                // unparsable values give 0.
                content.BookMark = ExtractBookMark(item.DCMInfo);
                content.ChildCount = 0;
                content.Class = item.Class;
                content.CreateDate = item.Date;

                content.Creator = item.Creator;
                content.Publisher = item.Publisher;
                content.Author = item.Author;
                content.Actor = item.Actor;
                content.Toc = item.Toc;
                content.Date = item.Date;
                content.OriinalTrackNumber = item.OriinalTrackNumber;

                content.Resources = new List<Resource>(item.Resources);
                content.DeviceUDN = udn;
                content.DCMInfo = item.DCMInfo; //Bookmark info
                content.Genre = item.Genre;
                // Uses the first MetaFileInfo element, or an empty MetaFileInfo when there is
                // none; Count and First each enumerate the query, so First builds a fresh object.
                content.MetaFile = item.MetaFile.Count() > 0 ? item.MetaFile.First() : new MetaFileInfo();
                content.MTAMetaInfo = content.MetaFile.URI; //MTA Meta hint code
                // An empty or missing value gives 0, but Convert.ToInt32 throws for non-integer
                // text such as "4.5". Nothing in this parser catches it, so the exception leaves
                // ParseBrowseResponse.
                if (string.IsNullOrEmpty(item.Preference))
                    content.Preference = 0;
                else
                    content.Preference = Convert.ToInt32(item.Preference);

                if (string.IsNullOrEmpty(item.PlayCount))
                    content.PlayCount = 0;
                else
                    content.PlayCount = Convert.ToInt32(item.PlayCount);

                content.LastPlayTime = item.LastPlayTime;

                content.ObjectId = item.ID;
                content.ObjectParentId = item.ParentID;
                content.ObjectUpdateID = string.Empty; //ItemInfo 는 ObjectUpdateID를 지원하지 않음. 아마 container만 업데이트 체크하면 되는 듯

                content.RefId = item.RefID;
                content.Restricted = item.Restricted;
                content.Title = item.Title;

                content.ModificationDate = item.ModificationDate; //XML의 Modification에 실수로 "i"가 누락되었음.

                content.Longitude = item.Longitude;
                content.Latitude = item.Latitude;

                content.FValue = item.FValue;
                content.ExposureTime = item.ExposureTime;
                content.ISO = item.ISO;
                content.Model = item.Model;

                content.CaptionURL = item.CaptionURL;
                content.CaptionSubURL = item.CaptionExURL;
                content.CaptionExt = item.CaptionExt;

                // With no upnp:class, the type comes from OriginalMedia when that is not null and
                // is otherwise Unknown; a class string goes through GetObjectType instead.
                if (string.IsNullOrEmpty(content.Class))
                {
                    if (content.OriginalMedia != null)
                        content.Type = content.OriginalMedia.Type;
                    else
                        content.Type = ObjectType.Unknown;
                }
                else
                {
                    content.Type = GetObjectType(content.Class);
                }

                collection.Add(content);
            }


            _doc = null;
            items = null;
            doc = null;

            GC.Collect();

            return collection;
        }

        /// <summary>
        /// Picks the resource that is not a transcoded copy: the first whose protocolInfo has no
        /// DLNA.ORG_CI= or a CI value of 0, otherwise the first resource. Null or empty input gives
        /// null, and a null ProtocolInfo makes Contains throw.
        /// </summary>
        private static Resource GetOriginMedia(List<Resource> resources)
        {
            if (resources == null || resources.Count <= 0) return null;

            foreach (var item in resources)
            {
                string info = item.ProtocolInfo;

                if (!info.Contains("DLNA.ORG_CI=")) //원본이 아닌 TranCode가 된 Item은 DLNA.ORG_CI가 1로 명시되어 있음.
                    return item;

                // 12 is the length of "DLNA.ORG_CI=". For
                // "http-get:*:video/mp4:DLNA.ORG_CI=1;DLNA.ORG_FLAGS=01", the text up to the next
                // ';' is "1", so n is 1 and the loop moves on.
                string str = info.Substring(info.IndexOf("DLNA.ORG_CI=") + 12).Split(new char[] { ';' })[0];

                int n = 0;
                // A value that does not parse leaves n at 0, so the resource counts as original.
                int.TryParse(str, out n);

                if (n == 0)
                {
                    return item;
                }
            }

            // Reached only when every resource has a nonzero CI value.
            return resources[0];        
        }


        /// <summary>
        /// Matches lowercased text by substring, so "object.item.audioItem.musicTrack" gives Audio
        /// and "object.container" gives Unknown; a null className throws, which the caller avoids
        /// by checking for empty first.
        /// </summary>
        private static ObjectType GetObjectType(string className)
        {
            string str = className.ToLower();
            if (str.Contains("object.item.audioitem"))
                return ObjectType.Audio;
            else if (str.Contains("object.item.imageitem"))
                return ObjectType.Image;
            else if (str.Contains("object.item.videoitem"))
                return ObjectType.Video;
            else
                return ObjectType.Unknown;
        }

        /// <summary>
        /// Looks for "audio", then "video", then "image" anywhere in the lowercased protocolInfo.
        /// So "http-get:*:audio/mpeg:*" gives Audio, and a string containing both audio and video
        /// also gives Audio.
        /// </summary>
        private static ObjectType GetResourceType(string protocolInfo)
        {
            if (protocolInfo == null) return ObjectType.Unknown;
            string str = protocolInfo.ToLower();
            if (str.Contains("audio"))
                return ObjectType.Audio;
            else if (str.Contains("video"))
                return ObjectType.Video;
            else if (str.Contains("image"))
                return ObjectType.Image;
            else
                return ObjectType.Unknown;
        }

        /// <summary>
        /// Takes everything after the first "BM=" and parses it as a long: "BM=1500" gives 1500,
        /// while "BM=1500;X" fails TryParse and gives 0, as do empty input and input without "BM=".
        /// </summary>
        private static long ExtractBookMark(string dcmInfo)
        {
            if (string.IsNullOrEmpty(dcmInfo)) return 0;
            if (dcmInfo.Contains("BM="))
            {
                string str = dcmInfo.Remove(0, dcmInfo.IndexOf("BM=") + 3);
                long n = 0;
                long.TryParse(str, out n);
                return n;
            }

            return 0;
        }
    }

}
