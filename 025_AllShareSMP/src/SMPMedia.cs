using System.Runtime.InteropServices;
using System;
using AllShare.SMP.Native;
using System.Collections.Generic;

namespace AllShare.SMP
{
    /// <summary>
    /// Represents the media item in the DMS
    /// </summary>
    public class SMPMedia : IDisposable
    {
        /// <summary>
        /// UDN of the DMS
        /// </summary>
        public string DeviceUDN;

        /// <summary>
        /// Smp object Identifier
        /// </summary>
        public string ObjectId;

        /// <summary>
        /// ID of the contanier. In case it is Root its value is 0
        /// </summary>
        public string ObjectParentId;
        /// <summary>
        /// Meta File Information
        /// </summary>
        public MetaFileInfo MetaFile;

        /// <summary>
        /// Object Title
        /// </summary>
        public string Title;

        /// <summary>
        /// Album Art URI
        /// </summary>
        public List<AlbumArtURI> AlbumArtURIs;

        /// <summary>
        /// When the item is created
        /// </summary>
        public string CreateDate;

        /// <summary>
        /// Object Creator information
        /// </summary>
        public string Creator;

        /// <summary>
        /// Publisher of this meta data object
        /// </summary>
        public string Publisher;

        /// <summary>
        /// The album tile for this object
        /// </summary>
        public string Album;

        /// <summary>
        /// Author of the Object
        /// </summary>
        public string Author;

        /// <summary>
        /// Main Actor performing media on this object
        /// </summary>
        public string Actor;

        /// <summary>
        /// Physical address of the table of content within the audio CD, if this object is an audio CD object.
        /// only if this object is audio book
        /// </summary>
        public string Toc;

        /// <summary>
        /// Position of this object withing the contaianer.
        /// To define playlist this element must be included for each object with all container
        /// Typically used for album track number.
        /// </summary>
        public string OriinalTrackNumber;

        /// <summary>
        /// Date of media in xsd:date format
        /// </summary>
        public string Date;

        /// <summary>
        /// genre media content belongs to
        /// </summary>
        public string Genre;

        /// <summary>
        /// Reference ID for the Object
        /// </summary>
        public string RefId;

        /// <summary>
        /// Shooting location display in pop up when they are click
        /// </summary>
        public string Longitude;

        /// <summary>
        /// Shooting location display in pop up when they are click
        /// </summary>
        public string Latitude;

        /// <summary>
        /// Content preference
        /// </summary>
        public int Preference;

        /// <summary>
        /// Object play count
        /// </summary>
        public int PlayCount;

        /// <summary>
        /// The most recent time at which this item was played back on this DMS.
        /// Format of this string shall be according to IETF RFC 3339
        /// </summary>
        public string LastPlayTime;

        /// <summary>
        /// This is the time when the item or object was modified
        /// </summary>
        public string ModificationDate;

        /// <summary>
        /// Artist details of the Object
        /// </summary>
        public List<Artist> Artists;

        /// <summary>
        /// Digital Capture Medata
        /// </summary>
        public string DCMInfo;

        /// <summary>
        /// MTA(Meta to Thumbnail Aggregation) Meta Information
        /// MTA aggregated meta information in AV work object in xml format.
        /// </summary>
        public string MTAMetaInfo;

        /// <summary>
        /// In seconds for playback postion when media  playback stops in the middle
        /// </summary>
        public long BookMark;

        /// <summary>
        /// Restriction on use
        /// </summary>
        public string Restricted;

        /// <summary>
        /// The Device Classification of the media
        /// </summary>
        public string Class;

        /// <summary>
        /// Represents the ObjectUpdateId for the Item
        /// As described in Object An ASCII representation of theUpdateID and B component of a BookMarkID
        /// </summary>
        public string ObjectUpdateID;

        /// <summary>
        /// Represents the type ,  Type of items can be Video, Photo or Music
        /// </summary>
        public ObjectType Type;
      
        /// <summary>
        /// Child Count for the device
        /// </summary>
        public int ChildCount;

        /// <summary>
        /// Resources  of the device
        /// </summary>
        public List<Resource> Resources;

        /// <summary>
        /// resource for caption 
        /// </summary>
        public string CaptionURL;

        /// <summary>
        /// resource for caption from another site (not the DMS) 
        /// </summary>
        public string CaptionSubURL;

        /// <summary>
        /// caption extension, used by some DMRs
        /// </summary>
        public string CaptionExt;
               
        /// <summary>
        /// for image
        /// </summary>        
        public string FValue;

        /// <summary>
        /// for image
        /// </summary>        
        public string ExposureTime;

        /// <summary>
        /// for image
        /// </summary>        
        public string ISO;

        /// <summary>
        /// for image
        /// </summary>
        public string Model;

        // Holding the original media
        private Resource _OriginalMedia;

        /// <summary>
        /// Get the AlbumAtURI if any exists...
        /// </summary>
        public AlbumArtURI AlbumArtURI
        {
            // When there is no album art, a new empty AlbumArtURI is returned, never null.
            get
            {
                if (AlbumArtURIs == null || AlbumArtURIs.Count <= 0)
                    return new AlbumArtURI();

                return AlbumArtURIs[0];
            }
        }

        /// <summary>
        /// Get the Artist information..
        /// </summary>
        public Artist Artist
        {
            get
            {
                // If there are no artists, the creator is used as an album artist. If that is also
                // null, an empty Artist is returned.
                if (Artists != null && Artists.Count > 0) return Artists[0];
                else if (this.Creator != null) { return new Artist() { Name = this.Creator, Role = "AlbumArtist" }; }
                return new Artist();
            }
        }

        /// <summary>
        /// Gets the duration of the media item...
        /// </summary>
        public long Duration
        {
            get
            {
                if (Resources != null && Resources.Count > 0)
                {
                    // The duration is taken from the first resource only, which is not necessarily
                    // OriginalMedia. It is 0 when there are no resources.
                    return Resources[0].Duration;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the original media resource within the SMPMedia
        /// </summary>
        public Resource OriginalMedia
        {
            get
            {
                // The original media is computed once and cached. Later changes to Resources or
                // Type do not refresh it.
                if (_OriginalMedia == null)
                {
                    _OriginalMedia = GetOriginMedia();
                }
                return _OriginalMedia;
            }
        }

        public SMPMedia() { }

        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// The lists are copied shallowly: new List objects holding the same elements. A list
        /// that is null (AlbumArtURIs, Artists or Resources) stays null in the copy.
        /// </summary>
        public SMPMedia Clone()
        {
            return new SMPMedia()
            {                
                MetaFile = MetaFile,
                DeviceUDN = DeviceUDN,
                ObjectId = ObjectId,
                ObjectParentId = ObjectParentId,
                Title = Title,
                AlbumArtURIs = AlbumArtURIs == null ? null : new List<AlbumArtURI>(AlbumArtURIs),
                CreateDate = CreateDate,
                Creator = Creator,
                Publisher = Publisher,
                Album = Album,
                Author = Author,
                Actor = Actor,
                Toc = Toc,
                OriinalTrackNumber = OriinalTrackNumber,
                Date = Date,
                Genre = Genre,
                RefId = RefId,
                Longitude = Longitude,
                Latitude = Latitude,
                Preference = Preference,
                PlayCount = PlayCount,
                LastPlayTime = LastPlayTime,
                ModificationDate = ModificationDate,
                Artists = Artists == null ? null : new List<Artist>(Artists),
                DCMInfo = DCMInfo,
                MTAMetaInfo = MTAMetaInfo,
                BookMark = BookMark,
                Restricted = Restricted,
                Class = Class,
                ObjectUpdateID = ObjectUpdateID,
                Type = Type,
                ChildCount = ChildCount,
                Resources = Resources == null ? null : new List<Resource>(Resources),
                _OriginalMedia = _OriginalMedia,
                FValue = FValue,
                ExposureTime = ExposureTime,
                ISO = ISO,
                Model = Model,
                CaptionURL = CaptionURL,
                CaptionExt = CaptionExt,
                CaptionSubURL = CaptionSubURL
            };
        }

        /// <summary>
        /// This maps the MIME type of the original media to a file extension. An unknown or empty
        /// MIME type falls back to the usual extension for the type, for example video/mp4 gives
        /// ".avi". Resources must not be null.
        /// </summary>
        public string GetExtention()
        {
            if (Resources.Count <= 0) return string.Empty;

            string mimetype = OriginalMedia.Mimetype;
            switch (Type)
            {
                case ObjectType.Image:
                    if (string.IsNullOrEmpty(mimetype)) return ".jpg";

                    if (mimetype.Equals("image/jpeg"))
                    { return ".jpg"; }
                    else if (mimetype.Equals("image/png"))
                    { return ".png"; }
                    else if (mimetype.Equals("image/gif"))
                    { return ".gif"; }
                    else if (mimetype.Equals("image/bmp"))
                    { return ".bmp"; }
                    return ".jpg";

                case ObjectType.Video:
                    if (string.IsNullOrEmpty(mimetype)) return ".avi";

                    if (mimetype.Equals("video/x-msvideo") ||
                        mimetype.Equals("video/avi") ||
                        mimetype.Equals("video/x-ms-avi") ||
                        mimetype.Equals("video/vnd.avi"))
                    {
                        return ".avi";
                    }
                    else if (mimetype.Equals("video/mpeg") ||
                        mimetype.Equals("video/mpeg2"))
                    {
                        return ".mpg";
                    }
                    else if (mimetype.Equals("video/x-ms-wmv"))
                    {
                        return ".wmv";
                    }
                    else if (mimetype.Equals("video/3gpp"))
                    {
                        return ".3gp";
                    }
                    return ".avi";

                case ObjectType.Audio:
                    if (string.IsNullOrEmpty(mimetype)) return ".mp3";

                    if (mimetype.Equals("audio/mpeg"))
                    { return ".mp3"; }
                    else if (mimetype.Equals("audio/x-ms-wma"))
                    { return ".wma"; }
                    else if (mimetype.Equals("audio/ogg") || mimetype.Equals("audio/x-ogg"))
                    { return ".ogg"; }
                    else if (mimetype.Equals("audio/L16"))
                    { return ".lpcm"; }

                    return ".mp3";

                default:
                    return string.Empty;
            }
        }

        private Resource GetOriginMedia()
        {
            if (Resources == null || Resources.Count <= 0) return null;

            // The first pass prefers a resource of the same type that has no DLNA.ORG_CI flag, or
            // that has CI=0.
            foreach (Resource r in this.Resources)
            {
                if (r.Type != this.Type) continue;

                string info = r.ProtocolInfo;
                
                if (info != null)
                {
                    if (!info.Contains("DLNA.ORG_CI="))
                        return r;

                    // The 12 is the length of "DLNA.ORG_CI=". For example,
                    // "...;DLNA.ORG_CI=1;DLNA.ORG_FLAGS=..." gives "1", and that resource is
                    // skipped. A value that cannot be parsed leaves nci at 0, so the resource is
                    // accepted.
                    string ci = info.Substring(info.IndexOf("DLNA.ORG_CI=") + 12).Split(';')[0];
                    int nci = 0;
                    int.TryParse(ci, out nci);
                    if (nci == 0)
                        return r;
                }
            }

            // If the first pass finds nothing, the first resource of the matching type is used,
            // and failing that the first resource of any type.
            foreach (Resource r in this.Resources)
            {
                if (r.Type != this.Type) continue;
                return r;
            }

            return Resources[0];
        }

        /// <summary>
        /// Dispose only clears and nulls the lists. Clone, GetExtention and any other code that
        /// reads these lists must not run after it.
        /// </summary>
        public void Dispose()
        {                        
            if (AlbumArtURIs != null)
            {
                AlbumArtURIs.Clear();
                AlbumArtURIs = null;
            }

            if (Artists != null)
            {
                Artists.Clear();
                Artists = null;
            }

            if (Resources != null)
            {
                Resources.Clear();
                Resources = null;
            }
        }
    }
}
