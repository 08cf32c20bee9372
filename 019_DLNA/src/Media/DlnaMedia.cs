/*
 * Holds one DIDL-Lite object, either a container or an item, read from a media server, with its
 * metadata, resources and details of the serving device. Several getters derive values on demand:
 * the first album art URI, the first artist, the first resource's duration, a 48-pixel device
 * icon, and an original resource that is chosen once and then cached. GetExtention maps the MIME
 * type of that original resource to a file extension for the object type. Clone builds a copy that
 * has its own lists.
 */
using System;
using System.Collections.Generic;

namespace DLNA.Media
{
    public class DlnaMedia
    {
        public string DeviceUDN { get; set; }

        /// <summary>
        /// ObjectID/DIDL-Lite/container@id
        /// ObjectID/DIDL-Lite/item@id
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// ParentID/DIDL-Lite/container@parentID
        /// ParentID/DIDL-Lite/item@parentID
        /// </summary>
        public string ObjectParentId { get; set; }

        public MetaFileInfo MetaFile { get; set; }

        /// <summary>
        /// dc:title 
        /// </summary>
        public string Title { get; set; }

        public List<AlbumArtURI> AlbumArtURIs { get; set; }

        /// <summary>
        /// upnp:albumArtURI
        /// </summary>
        public AlbumArtURI AlbumArtURI
        {
            // Returns the first entry of AlbumArtURIs. If the list is null or empty, it returns a
            // struct whose fields are null.
            get
            {
                if (AlbumArtURIs != null && AlbumArtURIs.Count > 0)
                    return AlbumArtURIs[0];

                return default(AlbumArtURI);

            }
        }

        /// <summary>
        /// dc:date(创建日期)
        /// </summary>
        public string CreateDate { get; set; }

        /// <summary>
        /// dc:creator
        /// </summary>
        public string Creator { get; set; }

        /// <summary>
        /// dc:publisher
        /// </summary>
        public string Publisher { get; set; }

        /// <summary>
        /// upnp:album
        /// </summary>
        public string Album { get; set; }

        /// <summary>
        /// upnp:author
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// upnp:actor
        /// </summary>
        public string Actor { get; set; }

        /// <summary>
        /// upnp:toc
        /// </summary>
        public string Toc { get; set; }

        /// <summary>
        /// upnp:originalTrackNumber
        /// </summary>
        public string OriinalTrackNumber { get; set; }

        /// <summary>
        /// dc:date
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// upnp:genre
        /// </summary>
        public string Genre { get; set; }

        /// <summary>
        /// @refID
        /// </summary>
        public string RefId { get; set; }

        /// <summary>
        /// upnp:longitude 
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// upnp:latitude
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// upnp:rating
        /// </summary>
        public int Preference { get; set; }

        /// <summary>
        /// upnp:playbackCount
        /// </summary>
        public int PlayCount { get; set; }

        /// <summary>
        /// upnp:lastPlaybackTime
        /// </summary>
        public string LastPlayTime { get; set; }

        /// <summary>
        /// upnp:lastUpdated
        /// </summary>
        public string ModificationDate { get; set; }

        /// <summary>
        /// upnp:artist 
        /// </summary>
        public Artist Artist
        {
            // Returns the first entry of Artists. If the list is null or empty, it returns a
            // default Artist whose Role and Name are null.
            get
            {
                if (Artists != null && Artists.Count > 0)
                    return Artists[0];

                return default(Artist);

            }
        }


        public List<Artist> Artists { get; set; }

        /// <summary>
        /// RDCMD.SEC.PHOTO.COM_DCM_Info@xmlns:RDCMD
        /// </summary>
        public string DCMInfo { get; set; }

        /// <summary>
        /// RDCMD.SEC.PHOTO.COM_MTA_METAINFO@rdcmd:mta_meta_info
        /// </summary>
        public string MTAMetaInfo { get; set; }

        /// <summary>
        /// bookMark
        /// </summary>
        public long BookMark { get; set; }

        /// <summary>
        /// container@restricted, item@restricted
        /// </summary>
        public string Restricted { get; set; }

        /// <summary>
        /// upnp:class
        /// </summary>
        public string Class { get; set; }

        /// <summary>
        /// container@objectUpdateID, item@objectUpdateID
        /// </summary>
        public string ObjectUpdateID { get; set; }

        /// <summary>
        /// from res attributes
        /// </summary>
        public long Duration
        {
            get
            {
                // Only the first resource counts. A later resource with a different duration is
                // ignored, and 0 means there are no resources.
                return (Resources != null && Resources.Count > 0) ? Resources[0].Duration : 0;
            }
        }

        /// <summary>
        /// 容器的子节点数目
        /// </summary>
        public int ChildCount { get; set; }

        public List<Resource> Resources { get; set; }

        public string CaptionURL { get; set; }
        public string CaptionSubURL { get; set; }
        public string CaptionExt { get; set; }

        /// <summary>
        /// rdcmd:fValue
        /// </summary>
        public string FValue { get; set; }

        /// <summary>
        /// rdcmd:exposureTime
        /// </summary>
        public string ExposureTime { get; set; }

        /// <summary>
        /// rdcmd:isoSpeed
        /// </summary>
        public string ISO { get; set; }

        /// <summary>
        /// rdcmd:model
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// return the original (non-converted) resource of the object's type
        /// </summary>
        public Resource OriginalMedia
        {
            // Computed on first read and then cached. If Resources or Type change after that read,
            // the cached value does not follow them.
            get
            {
                if (_OriginalMedia == null)
                {
                    _OriginalMedia = GetOriginMedia();
                }
                return _OriginalMedia;
            }
        }
        private Resource _OriginalMedia;

        public ObjectType Type;

        /// <summary>
        /// the media file path in content directory server
        /// </summary>
        public string FilePath { get; set; }

        // friendly name of server object
        public string ServerFriendlyName { get; set; }

        public List<Icon> DeviceIConList { get; set; }

        public string DeviceIconUri
        {
            // Prefers the first icon whose width is exactly 48. If none matches, it falls back to
            // the first icon, and it returns null when the list is missing or empty.
            get
            {
                if (DeviceIConList == null) return null;
                if (DeviceIConList.Count == 0) return null;
                foreach (var icon in DeviceIConList)
                {
                    if (48 == icon.Width)
                        return icon.URL;
                }
                return DeviceIConList[0].URL;
            }
        }

        public object Tag;

        public DlnaMedia()
        {
        }

        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// Copies most properties one by one. FilePath and Tag are not copied, so they start null
        /// on the copy.
        /// </summary>
        public DlnaMedia Clone()
        {
            var copy = new DlnaMedia();
            copy.MetaFile = MetaFile;
            copy.DeviceUDN = this.DeviceUDN;
            copy.ObjectId = this.ObjectId;
            copy.ObjectParentId = this.ObjectParentId;
            copy.Title = this.Title;
            // New lists are built for album art, artists and resources, so adding to or removing
            // from the copy's lists leaves the source unchanged. The Resource entries themselves
            // are still the same objects.
            copy.AlbumArtURIs = this.AlbumArtURIs != null ? new List<AlbumArtURI>(this.AlbumArtURIs) : null;
            copy.CreateDate = this.CreateDate;
            copy.Creator = this.Creator;
            copy.Publisher = this.Publisher;
            copy.Album = this.Album;
            copy.Author = this.Author;
            copy.Actor = this.Actor;
            copy.Toc = this.Toc;
            copy.OriinalTrackNumber = this.OriinalTrackNumber;
            copy.Date = this.Date;
            copy.Genre = this.Genre;
            copy.RefId = this.RefId;
            copy.Longitude = this.Longitude;
            copy.Latitude = this.Latitude;
            copy.Preference = this.Preference;
            copy.PlayCount = this.PlayCount;
            copy.LastPlayTime = this.LastPlayTime;
            copy.ModificationDate = this.ModificationDate;
            copy.Artists = this.Artists != null ? new List<Artist>(this.Artists) : null;
            copy.DCMInfo = this.DCMInfo;
            copy.MTAMetaInfo = this.MTAMetaInfo;
            copy.BookMark = this.BookMark;
            copy.Restricted = this.Restricted;
            copy.Class = this.Class;
            copy.ObjectUpdateID = this.ObjectUpdateID;
            copy.Type = this.Type;
            copy.ChildCount = this.ChildCount;
            copy.Resources = this.Resources != null ? new List<Resource>(this.Resources) : null;
            copy._OriginalMedia = this._OriginalMedia;
            copy.FValue = this.FValue;
            copy.ExposureTime = this.ExposureTime;
            copy.ISO = this.ISO;
            copy.Model = this.Model;
            copy.CaptionURL = this.CaptionURL;
            copy.CaptionExt = this.CaptionExt;
            copy.CaptionSubURL = this.CaptionSubURL;
            // The cached original resource is cleared here, so the copy chooses it again from its
            // own Resources list on first read.
            copy._OriginalMedia = null;
            copy.ServerFriendlyName = this.ServerFriendlyName;
            // The icon list is shared, not duplicated; changes to it show up in both objects.
            copy.DeviceIConList = this.DeviceIConList;

            return copy;
        }

        /// <summary>
        /// Returns an empty string when there are no resources, and also for Container, Text and
        /// Unknown types. MIME types are compared exactly and case-sensitively, so for example
        /// image/JPEG falls through to the default .jpg.
        /// </summary>
        public string GetExtention()
        {
            if (Resources == null || Resources.Count <= 0) return string.Empty;

            // Not null here: Resources is non-empty, and GetOriginMedia's last fallback returns
            // Resources[0].
            string mimeType = OriginalMedia.Mimetype;

            switch (Type)
            {
                case ObjectType.Image:
                    {
                        if (string.IsNullOrEmpty(mimeType)) return ".jpg";
                        if (mimeType.Equals("image/jpeg")) return ".jpg";
                        if (mimeType.Equals("image/png")) return ".png";
                        if (mimeType.Equals("image/gif")) return ".gif";
                        if (mimeType.Equals("image/bmp")) return ".bmp";
                        return ".jpg";
                    }
                case ObjectType.Video:
                    {
                        if (string.IsNullOrEmpty(mimeType)) return ".avi";
                        if (mimeType.Equals("video/x-msvideo")
                            || mimeType.Equals("video/avi")
                            || mimeType.Equals("video/x-ms-avi")
                            || mimeType.Equals("video/vnd.avi")) return ".avi";
                        if (mimeType.Equals("video/mpeg") || mimeType.Equals("video/mpeg2")) return ".mpg";
                        if (mimeType.Equals("video/x-ms-wmv")) return ".wmv";
                        if (mimeType.Equals("video/3gpp")) return ".3gp";

                        return ".avi";
                    }
                case ObjectType.Audio:
                    {
                        if (string.IsNullOrEmpty(mimeType)) return ".mp3";
                        if (mimeType.Equals("audio/mpeg")) return ".mp3";
                        if (mimeType.Equals("audio/x-ms-wma")) return ".wma";
                        if (mimeType.Equals("audio/ogg") || mimeType.Equals("audio/x-ogg")) return ".ogg";
                        if (mimeType.Equals("audio/L16")) return ".lpcm";

                        return ".mp3";
                    }

                // Only Image, Video and Audio objects get an extension.
                default: return string.Empty;
            }
        }

        /// <summary>
        /// 获取原始资源文件
        /// </summary>
        /// <returns>返回与对象类型相同且未经转换（DLNA.ORG_CI=0）的资源</returns>
        private Resource GetOriginMedia()
        {
            // Works in three passes. First it looks for a resource of the object's own type that
            // has protocol info and either no DLNA.ORG_CI field or a CI value of 0. Next it takes
            // any resource of that type, and last it takes the first resource.
            if (Resources == null || Resources.Count <= 0) return null;

            foreach (var item in Resources)
            {
                if (item.Type == Type)
                {
                    var protocolInfo = item.ProtocolInfo;

                    if (protocolInfo != null)
                    {
                        // A resource with no conversion indicator is taken as the original.
                        if (!protocolInfo.Contains("DLNA.ORG_CI="))
                        {
                            return item;
                        }
                        else
                        {
                            // Skips the 12 characters of DLNA.ORG_CI= and keeps the text up to the
                            // next semicolon. For example,
                            // image/jpeg:DLNA.ORG_PN=JPEG_LG;DLNA.ORG_CI=1;DLNA.ORG_FLAGS=...
                            // yields 1, so the resource counts as converted and is skipped.
                            var item1 = protocolInfo.Substring(protocolInfo.IndexOf("DLNA.ORG_CI=") + 12).Split(';')[0];
                            var result = 0;
                            int.TryParse(item1, out result);
                            // An unparseable CI value leaves result at 0, so that resource is
                            // treated as the original.
                            if (result == 0)
                            {
                                return item;
                            }
                        }
                    }
                }
            }

            // Reached when every matching resource has a nonzero CI value or null protocol info.
            foreach (var item in Resources)
            {
                if (item.Type == Type)
                {
                    return item;
                }
            }

            // No resource matches the object type, so the first resource is returned whatever its
            // type.
            return Resources[0];
        }
    }
}
