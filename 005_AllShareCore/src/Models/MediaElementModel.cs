/*
 * Wraps one media item offered by a DLNA media server as a bindable model, built from a DlnaMedia
 * record, from a full set of values (which Clone also uses), or empty. Most setters raise
 * PropertyChanged or PlayerPropertyChanged so listeners can refresh. Play count, bookmark and
 * preference are stored on the attached SMPMedia object, and changes to them are written through
 * AllShareDBAgent on background threads. When the owning server reappears with a different IP
 * address, the content, thumbnail, caption and resource URLs are rewritten to that address.
 * Thumbnails come from the database first; in the DMP case they are otherwise downloaded on the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Threading;
using System.Net;
using System.Net.Cache;

namespace AllShareCore.Models
{
    using global::AllShare.Media;
    using global::AllShare.Media.MediaUtils;
    using global::AllShare.Media.Player;
    using global::DLNA.Media;
    using global::Common.Util;
    using AllShareCore.Util.DBAccess;
    using AllShareCore.Util;
    using AllShareCore.Models.Event;

    public class MediaElementModel : IDisposable
    {
        /// <summary>
        /// Cache policy handed to every thumbnail download in DownloadThumbnail: a cached copy is
        /// revalidated with the server before it is used.
        /// </summary>
        static RequestCachePolicy firstCachePolicy = new RequestCachePolicy(RequestCacheLevel.Revalidate);
        static RequestCachePolicy secondCachePolicy = new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable);
        #region Field

        /// <summary>
        /// Set by the constructors: Dummy for the parameterless one, Browsed for DlnaMedia input.
        /// CheckConnectedAndUpdateIPAddress picks its URL rewriting strategy from this value.
        /// </summary>
        private MediaSourceType SourceType = MediaSourceType.Unknown;
        private int playItemID = -1;
        private string title = null;
        /// <summary>
        /// Extension cache for document titles. It stays empty until the Title getter resolves a
        /// local file path for contentUri.
        /// </summary>
        private string fileExtension = string.Empty;
        private long duration = 0;
        /// <summary>
        /// Normally kept in step with duration by the Duration setter. Callers can still overwrite
        /// it directly.
        /// </summary>
        private string durationString = "00:00:00";
        private MediaType mediaType = MediaType.UNKNOWN;
        private PlayerState _playState = PlayerState.STOPPED;
        private bool isBGM = true;
        private bool isEditable = false;
        private bool isPlayable =  true;
        private bool isConnected = false;
        private bool isSharedMedia = true;
        private string contentUri;
        private string fileLocation;
        private long fileSize;
        private string deviceUDN;
        private string thumbnailUri;
        private BitmapSource thumbnail = null;
        private string resolution;
        /// <summary>
        /// These stay NaN until the Resolution setter parses a "WxH" string. An empty resolution
        /// does not reset them.
        /// </summary>
        public double CurrentMediaWidth = Double.NaN;
        public double CurrentMediaHeight = Double.NaN;
        private int resolutionValue = 0;
        private bool isSelected = false;
        private DateTime createdDate;
        private DateTime recordedDate;
        private DateTime lastPlayedDate;
        private DateTime modifiedDate;
        private bool isPhotoList = false;
        /// <summary>
        /// Written only by the Thumbnail setter. Note that it becomes false when the image is
        /// taller than it is wide.
        /// </summary>
        private bool isVertical = true;

        #endregion

        #region Property

        /// <summary>
        /// Server address that the URLs were last built against. CheckIsConnected and
        /// CheckConnectedAndUpdateIPAddress compare it with the server's current IP address.
        /// </summary>
        private string DMSIP { get; set; }
        public DlnaMedia SMPMedia { get; set; }
        public int PlayItemID
        {
            set { playItemID = value; }
            get { return playItemID; }
        }
        public string ObjectID { get; set; }
        public string Title
        {
            set { title = value; }
            // For documents, the extension is found once from the local file path and then
            // appended in lower case. Example: title "Report" with path "C:\d\Report.PDF" returns
            // "Report.pdf". If no path is found, the plain title is returned and the lookup runs
            // again on the next read.
            get
            {
                if (IsDocument)
                {
                    if (string.IsNullOrEmpty(fileExtension))
                    {
                        string mpath = MyDMSServiceHelper.Instance.GetLocalFilePath(contentUri);
                        if (!string.IsNullOrEmpty(mpath))
                        {
                            fileExtension = Path.GetExtension(mpath);
                        }
                    }
                    return title + fileExtension.ToLower();
                }
                else
                {
                    return title;
                }
            }
        }
        public long Duration
        {
            // Setting the duration also rebuilds DurationString through DurationConverter, which
            // raises the DurationString notification.
            set
            {
                duration = value;
                DurationString = DurationConverter.SetDurationStringFromDuration(duration);
            }
            get { return duration; }
        }
        public string DurationString
        {
            set { durationString = value; NotifyPropertyChanged("DurationString"); }
            get { return durationString; }
        }
        public MediaType MediaElementType
        {
            set { mediaType = value; }
            get { return mediaType; }
        }
        public PlayerState PlayState
        {
            // Player-side state. It is reported on PlayerPropertyChanged rather than
            // PropertyChanged, and Dispose inspects it.
            set
            {
                _playState = value;
                NotifyPlayerPropertyChanged("PlayState");
            }
            get { return _playState; }
        }
        public bool IsBGM
        {
            set { isBGM = value; NotifyPlayerPropertyChanged("IsBGM"); }
            get { return isBGM; }
        }
        public bool IsEditable
        {
            set { isEditable = value; NotifyPropertyChanged("IsEditable"); }
            get {
                return isEditable;
            }
        }
        public bool IsPlayable
        {
            set { isPlayable = value; NotifyPropertyChanged("IsPlayable"); }
            get { return isPlayable; }
        }
        public bool IsConnected
        {
            set
            {
                isConnected = value;
                NotifyPropertyChanged("IsConnected");
            }
            get { return isConnected; }
        }
        public bool IsSharedMedia
        {
            set
            {
                isSharedMedia = value;
                NotifyPropertyChanged("IsSharedMedia");
            }
            get { return isSharedMedia; }
        }
        public bool CanPlay
        {
            // Playback needs all of these at once: playable, connected to its server, shared, and
            // not a document.
            get
            {
                if (IsPlayable && IsConnected && IsSharedMedia && !IsDocument)
                    return true;

                return false;
            }
        }
        public string ContentUri
        {
            set { contentUri = value; }
            get { return contentUri; }
        }
        public string FileLocation
        {
            // Two notifications are raised here, because the device icon shown for the item
            // follows its location.
            set
            {
                fileLocation = value;
                NotifyPropertyChanged("FileLocation");
                NotifyPropertyChanged("DeviceThumbnail");//#12690 - DMP is updating the icon of a media file depends on the location 
             }
            get { return fileLocation; }
        }
        public long FileSize
        {
            set { fileSize = value; }
            get { return fileSize; }
        }
        public string DeviceUDN
        {
            set { deviceUDN = value; }
            get { return deviceUDN; }
        }
        public string ThumbnailUri
        {
            set { thumbnailUri = value; }
            get { return thumbnailUri; }
        }
        public BitmapSource Thumbnail
        {
            // Setting the same instance again returns early and raises no notification. A new
            // image is frozen so it can be read from any thread. Any exception in here is
            // swallowed.
            set
            {
                try
                {
                    if (thumbnail == value)
                        return;

                    thumbnail = value;

                    if (null != thumbnail)
                    {
                        if (thumbnail.CanFreeze)
                            thumbnail.Freeze();

                        // Portrait images (height greater than width) set IsVertical to false.
                        // Landscape and square images set it to true.
                        if (thumbnail.Height > thumbnail.Width)
                        {
                            IsVertical = false;
                        }
                        else
                        {
                            IsVertical = true;
                        }
                    }

                    // Raised for null as well, so bindings can clear an image that was shown
                    // before.
                    NotifyPropertyChanged("Thumbnail");
                }
                catch
                { }
            }
            get { return thumbnail; }
        }
        public int Preference
        {
            // The value is stored on SMPMedia only when the item is editable and SMPMedia exists.
            // A non-editable item still raises "Rating" so bindings read the unchanged value back.
            // An editable item without SMPMedia raises nothing.
            set
            {
                if (IsEditable)
                {
                    if (SMPMedia != null)
                    {
                        SMPMedia.Preference = value;
                        NotifyPropertyChanged("Rating");
                    }
                }
                else
                {
                    NotifyPropertyChanged("Rating");
                }
            }
            // Any stored preference is reduced to a flag. For example, a stored 3 reads as 1,
            // while 0 or a missing SMPMedia reads as 0.
            get
            {
                if (SMPMedia != null)
                {
                    if (SMPMedia.Preference > 0)
                    {
                        return 1;
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// The database write is started on a background thread whether or not the preference
        /// setter actually stored the value.
        /// </summary>
        public void SetPreferenceToDB(int preference)
        {
            Preference = preference;
            UpdateToDB();
        }
        public string Resolution
        {
            // A null or empty value is stored as "0x0" with ResolutionValue 0. Other values are
            // kept as given and parsed case-insensitively when they contain an x. For example,
            // "1920X1080" gives width 1920, height 1080 and ResolutionValue 2073600.
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    resolution = "0x0";
                    ResolutionValue = 0;
                }
                else
                {
                    resolution = value;
                    if (resolution != null && resolution.ToLower().Contains("x"))
                    {
                        try
                        {
                            //resolution should be written in WidthxHeight format.
                            string[] args = resolution.ToLower().Split('x');
                            CurrentMediaWidth = Convert.ToInt32(args[0]);
                            CurrentMediaHeight = Convert.ToInt32(args[1]);
                            ResolutionValue = (int)CurrentMediaWidth * (int)CurrentMediaHeight;
                        }
                        catch (Exception ex)
                        {
                            // On a parse failure the raw string is still kept. Width, height and
                            // ResolutionValue keep whatever values they had before.
                            Common.Util.AllShareLogger.OutputDebugString("Resolution converter Exception: " + ex.ToString());
                        }
                    }
                }
            }
            get { return resolution; }
        }
        public string DMCInfo { set; get; }
        public string MTAMetaInfo { set; get; }
        /// <summary>
        /// Bookmark position lives on SMPMedia. Without SMPMedia, writes are dropped and reads
        /// return 0.
        /// </summary>
        public long BookMark
        {
            set
            {
                if (SMPMedia != null)
                    SMPMedia.BookMark = value;               
            }
            get
            {
                if (SMPMedia != null)
                    return SMPMedia.BookMark;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Caption locations are kept on SMPMedia so that UpdateIPAddress can rewrite them later.
        /// Without SMPMedia the call does nothing.
        /// </summary>
        public void SetCaptionInfo(string captionURL, string captionSubURL, string captionExt)
        {
            if (SMPMedia != null)
            {
                SMPMedia.CaptionURL = captionURL;
                SMPMedia.CaptionSubURL = captionSubURL;
                SMPMedia.CaptionExt = captionExt;
            }
        }
        public void SetBookMarkToDB(long bookmark)
        {
            BookMark = bookmark;
            UpdateToDB();
        }
        public string ObjectParentId { get; set; }

        public int ResolutionValue
        {
            set { resolutionValue = value; }
            get { return resolutionValue; }
        }

        public bool IsSelected
        {
            set { isSelected = value; }
            get { return isSelected; }
        }

        /// <summary>
        /// Setting the creation date also overwrites ModifiedDate and RecordedDate. Callers that
        /// want distinct values must set those two afterwards, as both constructors do for
        /// ModifiedDate.
        /// </summary>
        public DateTime CreatedDate
        {
            set { createdDate = value; ModifiedDate = value; RecordedDate = value; }
            get { return createdDate; }
        }

        public DateTime RecordedDate
        {
            set { recordedDate = value; }
            get { return recordedDate; }
        }

        public DateTime LastPlayedDate
        {
            set { lastPlayedDate = value; NotifyPropertyChanged("LastPlayedDate"); }
            get { return lastPlayedDate; }
        }

        public void SetLastPlayedDate(DateTime pLastPlayedTime)
        {
            LastPlayedDate = pLastPlayedTime;
        }

        public DateTime ModifiedDate
        {
            set { modifiedDate = value; }
            get { return modifiedDate; }
        }

        /// <summary>
        /// Stored on SMPMedia like BookMark. Without SMPMedia, increments are lost and the count
        /// reads as 0.
        /// </summary>
        public int PlayCount
        {
            set
            {
                if (SMPMedia != null)
                    SMPMedia.PlayCount = value;
            }
            get
            {
                if (SMPMedia != null)
                    return SMPMedia.PlayCount;
                else
                    return 0;
            }
        }

        /// <summary>
        /// The count is read, increased and written back through SMPMedia. The last played date is
        /// stamped with the local time before the asynchronous database update, and the
        /// notification follows.
        /// </summary>
        public void IncreasePlayCount()
        {
            PlayCount++;
            SetLastPlayedDate(DateTime.Now);
            UpdateToDB();
            NotifyPropertyChanged("PlayCount");
        }

        /// <summary>
        /// Resets the count and persists the reset the same way IncreasePlayCount persists an
        /// increment.
        /// </summary>
        public void InitPlayCount()
        {
            PlayCount = 0;
            UpdateToDB();
            NotifyPropertyChanged("PlayCount");
        }
        
        public bool IsVertical
        {
            set { isVertical = value; NotifyPropertyChanged("IsVertical"); }
            get { return isVertical; }
        }

        public string ProtocolInfo { set; get; }

        #endregion

        public bool IsPhotoList { get { return isPhotoList; } }

        /// <summary>
        /// Documents are identified by MediaType.DOC alone. This decides whether Title appends an
        /// extension and whether CanPlay is false.
        /// </summary>
        public bool IsDocument
        {
            get
            {
                if (this.MediaElementType == MediaType.DOC)
                    return true;
                else
                    return false;
            }
        }

        public virtual string Album { set; get; }
        public virtual string Artist { set; get; }
        public virtual string Genre { set; get; }
        public virtual string Format { set; get; }
        public virtual string AlbumArtist { set; get; }
        public virtual string Composer { set; get; }
        public virtual int TrackNumber { set; get; }
        public virtual int AlbumNumber { set; get; }
        public virtual string VideoCodec { set; get; }
        public virtual string AudioCodec { set; get; }
        public virtual int BitRate { set; get; }

        //Photo
        public virtual string FValue { set; get; }
        public virtual string ExposureTime { set; get; }
        public virtual string ISOValue { set; get; }
        public virtual string CameraModel { set; get; }
        public virtual string Latitude { set; get; }
        public virtual string Longitude { set; get; }
        public virtual BitmapSource MediaImageSource { set; get; }

        /// <summary>
        /// An empty placeholder marked as Dummy. CheckConnectedAndUpdateIPAddress later treats its
        /// URIs as relative to a server address.
        /// </summary>
        public MediaElementModel()
        {
            SourceType = MediaSourceType.Dummy;
        }
        
        /// <summary>
        /// Only the identity is filled in. All other fields keep their defaults until they are set.
        /// </summary>
        public MediaElementModel(string objectID, MediaSourceType sourceType)
        {
            ObjectID = objectID;            
            SourceType = sourceType;
        }

        //for PhotoList in FavoriteGroup, type is MediaCollection
        public MediaElementModel(DlnaMedia smpMedia)
        {
            // A null record leaves an unconfigured model whose SourceType is still Unknown.
            if (smpMedia == null)
            {
                return;
            }
            // Marks the item as a photo list. It takes its content URI from the first resource and
            // carries no device UDN.
            isPhotoList = true;
            SourceType = MediaSourceType.Browsed;
            ObjectID = smpMedia.ObjectId;
            ObjectParentId = smpMedia.ObjectParentId;
            IsConnected = true;

            Title = smpMedia.Title;
            SMPMedia = smpMedia;
            DeviceUDN = string.Empty;

            if (smpMedia.Resources != null && smpMedia.Resources.Count > 0)
            {
                ContentUri = smpMedia.Resources[0].URL;
            }
        }

        public MediaElementModel(DlnaMedia smpMedia, string serverIP)
        {
            // Same null guard as above: the remaining fields keep their defaults.
            if (smpMedia == null)
            {
                return;
            }
            DMSIP = serverIP;
            SourceType = MediaSourceType.Browsed;
            ObjectID = smpMedia.ObjectId;
            ObjectParentId = smpMedia.ObjectParentId;
            IsConnected = true;

            Title = smpMedia.Title;
            Genre = smpMedia.Genre;
            Album = smpMedia.Album;
            Composer = smpMedia.Author;
            // If several artists carry a role containing "AlbumArtist", the last one in the list
            // wins.
            if (smpMedia.Artists != null && smpMedia.Artists.Count > 0)
            {
                foreach (Artist artist in smpMedia.Artists)
                {
                    if (artist.Role.Contains("AlbumArtist"))
                    {
                        AlbumArtist = artist.Name;
                    }
                }
            }
            Artist = smpMedia.Artist.Name;
            DateTime dt;
            // TryParse leaves DateTime.MinValue when the text cannot be parsed. Because the
            // CreatedDate setter copies the value, all three dates start out equal here.
            DateTime.TryParse(smpMedia.CreateDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
            CreatedDate = dt;
            ThumbnailUri = smpMedia.AlbumArtURI.URI;
            Duration = smpMedia.Duration;
            SMPMedia = smpMedia;
            MTAMetaInfo = smpMedia.MTAMetaInfo;
            BookMark = smpMedia.BookMark;

            DMCInfo = smpMedia.DCMInfo;            

            // Size, format, resolution, codecs and bitrate come from the record's OriginalMedia
            // entry, and only when it has at least one resource.
            if (smpMedia.Resources.Count > 0)
            {
                ContentUri = smpMedia.OriginalMedia.URL;
                if (string.IsNullOrEmpty(smpMedia.OriginalMedia.Size))
                {
                    FileSize = 0;
                }
                else
                {
                    FileSize = Convert.ToInt64(smpMedia.OriginalMedia.Size);
                }
                Format = smpMedia.OriginalMedia.Mimetype;
                Resolution = smpMedia.OriginalMedia.Resolution;
                VideoCodec = smpMedia.OriginalMedia.VideoCodec;
                AudioCodec = smpMedia.OriginalMedia.AudioCodec;
                // A bitrate that is missing or fails to convert becomes 0. The conversion
                // exception is swallowed.
                int nRemoteBitrate = 0;
                if (!string.IsNullOrEmpty(smpMedia.OriginalMedia.Bitrate))
                {
                    try
                    {
                        nRemoteBitrate = Convert.ToInt32(smpMedia.OriginalMedia.Bitrate);
                    }
                    catch
                    {
                    }
                }
                BitRate = nRemoteBitrate;

                // Only when the album art URI is empty does the code fall back to a
                // thumbnail-profile resource.
                if (String.IsNullOrEmpty(ThumbnailUri))
                    SetThumbnailFromResourceList();
            }

            FValue = smpMedia.FValue;
            ExposureTime = smpMedia.ExposureTime;
            ISOValue = smpMedia.ISO;
            CameraModel = smpMedia.Model;
            Longitude = smpMedia.Longitude;
            Latitude = smpMedia.Latitude;
            DateTime modifiedDate;
            // This replaces the copy of the creation date that the CreatedDate setter wrote
            // earlier. RecordedDate keeps the creation date.
            DateTime.TryParse(smpMedia.ModificationDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out modifiedDate);
            ModifiedDate = modifiedDate;

            DateTime lastPlayedTime;
            DateTime.TryParse(smpMedia.LastPlayTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastPlayedTime);
            LastPlayedDate = lastPlayedTime;

            // Object types not listed here leave MediaElementType at UNKNOWN. Text items are
            // classified from the extension of the matching local file, if one exists.
            switch (smpMedia.Type)
            {
                case DLNA.Media.ObjectType.AudioItem:
                    MediaElementType = MediaType.AUDIO;
                    break;
                case DLNA.Media.ObjectType.ImageItem:
                    MediaElementType = MediaType.IMAGE;
                    break;
                case DLNA.Media.ObjectType.VideoItem:
                    MediaElementType = MediaType.VIDEO;
                    break;
                case DLNA.Media.ObjectType.TextItem:
                    string filename = MyDMSServiceHelper.Instance.GetLocalFilePath(contentUri);
                    if (!string.IsNullOrEmpty(filename))
                    {
                        MediaElementType = Utils.GetMediaType(filename);
                    }
                    else
                    {
                        this.MediaElementType = MediaType.UNKNOWN;
                    }
                    break;
            }

            // The location name and UDN are filled in only when the server is currently known to
            // ContentsMainModel.
            DMSElementModel dmsElement = ContentsMainModel.Instance.GetDMSElementByUDN(smpMedia.DeviceUDN);
            if (dmsElement != null)
            {

                FileLocation = dmsElement.FriendlyName;
                DeviceUDN = smpMedia.DeviceUDN;
            }

        }
        #region Util
        /// <summary>
        /// Assignment order matters here. DurationString is assigned after Duration, so the passed
        /// string replaces the computed one, and ModifiedDate and RecordedDate are assigned after
        /// CreatedDate, so their own values win.
        /// </summary>
        public MediaElementModel(MediaSourceType sourceType, string title, long duration, string durationString, MediaType mediaType, string dmsIP, bool isEditable, bool isplayable, bool isConnected, long fileSize, string fileLocation, string deviceUDN, string contentURI, string format, string objectID, DlnaMedia smpMedia, BitmapSource thumbnail, string thumbnailUri, string dMCInfo, string mTAMetaInfo, string objectParentId, string resolution, string videoCodec, string audioCodec, int bitRate, string album, string artist, string genre, string albumArtist, string composer, int trackNumber, int albumNumber, string fvalue, string exposuretime, string iSOValue, string cameraModel, string latitude, string longtitude, DateTime createdDate, DateTime modificationDate, DateTime recordedDate, DateTime lastPlayedDate, string  protocolInfo)
        {
            this.SourceType = sourceType;
            this.Title = title;
            this.Duration = duration;
            this.DurationString = durationString;
            this.MediaElementType = mediaType;
            this.DMSIP = dmsIP;
            this.IsEditable = isEditable;
            this.IsPlayable = isplayable;
            this.IsConnected = isConnected;
            this.FileSize = fileSize;
            this.FileLocation = fileLocation;
            this.DeviceUDN = deviceUDN;
            this.ContentUri = contentURI;
            this.Format = format;
            this.ObjectID = objectID;
            this.Thumbnail = thumbnail;
            this.ThumbnailUri = thumbnailUri;
            this.DMCInfo = dMCInfo;
            this.MTAMetaInfo = mTAMetaInfo;
            this.ObjectParentId = objectParentId;
            this.Resolution = resolution;
            this.VideoCodec = videoCodec;
            this.AudioCodec = audioCodec;
            this.BitRate = bitRate;
            this.Album = album;
            this.Artist = artist;
            this.Genre = genre;
            this.AlbumArtist = albumArtist;
            this.Composer = composer;
            this.TrackNumber = trackNumber;
            this.AlbumNumber = albumNumber;
            this.FValue = fvalue;
            this.ExposureTime = exposuretime;
            this.ISOValue = iSOValue;
            this.CameraModel = cameraModel;
            this.Latitude = latitude;
            this.Longitude = longtitude;
            this.CreatedDate = createdDate;
            this.ModifiedDate = modificationDate;
            this.RecordedDate = recordedDate;
            this.LastPlayedDate = lastPlayedDate;
            this.ProtocolInfo = protocolInfo;
            this.SMPMedia = smpMedia;
        }

        /// <summary>
        /// The copy shares the same SMPMedia object, so play count, bookmark and preference stay
        /// linked to the original. PlayState, IsBGM, IsSelected, IsSharedMedia and event
        /// subscribers are not passed; the copy starts from the field defaults, and photo-list
        /// status is likewise not carried over.
        /// </summary>
        public MediaElementModel Clone()
        {
            return new MediaElementModel(SourceType, this.Title, this.Duration, DurationString, MediaElementType, DMSIP, IsEditable, IsPlayable, IsConnected, FileSize, FileLocation, DeviceUDN, ContentUri, Format, ObjectID, SMPMedia, Thumbnail, ThumbnailUri, DMCInfo, MTAMetaInfo, ObjectParentId, Resolution, VideoCodec, AudioCodec, BitRate, Album, Artist, Genre, AlbumArtist, Composer, TrackNumber, AlbumNumber, FValue, ExposureTime, ISOValue, CameraModel, Latitude, Longitude, CreatedDate, ModifiedDate, RecordedDate, LastPlayedDate, ProtocolInfo);
        }

        /// <summary>
        /// Picks the URL of the first resource whose protocol info carries the DLNA JPEG_TN
        /// thumbnail profile. Resources are not touched once a URI is set.
        /// </summary>
        private void SetThumbnailFromResourceList()
        {
            foreach (Resource res in SMPMedia.Resources)
            {
                if (String.IsNullOrEmpty(ThumbnailUri))
                {
                    if (res.ProtocolInfo != null && res.ProtocolInfo.Contains("ORG_PN=JPEG_TN"))
                    {
                        ThumbnailUri = res.URL;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Each call starts its own background thread holding this model, so successive updates run
        /// concurrently with no ordering between them.
        /// </summary>
        private void UpdateToDB()
        {
            new Thread( () => { UpdateAdditionalInfoToDBProc(this); } ) { IsBackground = true }.Start();
        }

        private static void UpdateAdditionalInfoToDBProc(MediaElementModel model)
        {
            AllShareDBAgent.Instance.UpdateAdditionalInfoToDB(model);
        }

        //called from uppermodel's dma element's connect event. This function prepare to play on local server
        public void CheckIsConnected()
        {
            DMSElementModel dmsElement = ContentsMainModel.Instance.GetDMSElementByUDN(deviceUDN);
            
            if (dmsElement != null)
            {
                this.IsConnected = true;
                if (string.IsNullOrEmpty(DMSIP) || !DMSIP.Equals(dmsElement.IPAddress))
                {
                    UpdateIPAddress(dmsElement.IPAddress);
                }
            }
            else
            {
                this.IsConnected = false;
            }
        }

        internal void UpdateIPAddress(string IPAddress)
        {     
            this.DMSIP = IPAddress;
            Regex range = new Regex(@"http://[^/:]*:", RegexOptions.IgnoreCase);
            if (!string.IsNullOrEmpty(this.ContentUri))
            {
                this.ContentUri = range.Replace(this.contentUri, @"http://" + IPAddress + ":");
            }
            if (!string.IsNullOrEmpty(this.ThumbnailUri))
            {
                this.ThumbnailUri = range.Replace(this.ThumbnailUri, @"http://" + IPAddress + ":");
            }
            if (!string.IsNullOrEmpty(this.MTAMetaInfo))
            {
                this.MTAMetaInfo = range.Replace(this.MTAMetaInfo, @"http://" + IPAddress + ":");
            }
            if (this.SMPMedia != null)
            {
                if (!string.IsNullOrEmpty(this.SMPMedia.CaptionURL))
                    this.SMPMedia.CaptionURL = range.Replace(this.SMPMedia.CaptionURL, @"http://" + IPAddress + ":");
                if (!string.IsNullOrEmpty(this.SMPMedia.CaptionSubURL))
                    this.SMPMedia.CaptionSubURL = range.Replace(this.SMPMedia.CaptionSubURL, @"http://" + IPAddress + ":");
                if (this.SMPMedia.Resources != null && this.SMPMedia.Resources.Count > 0)
                {
                    foreach (Resource res in this.SMPMedia.Resources)
                    {
                        res.URL = range.Replace(res.URL, @"http://" + IPAddress + ":");
                    }
                }
            }            
        }

        /// <summary>
        /// Unlike CheckIsConnected, this never clears IsConnected. It only acts when the recorded
        /// IP differs from the server's.
        /// </summary>
        internal void CheckConnectedAndUpdateIPAddress()
        {
            DMSElementModel dmsElement = ContentsMainModel.Instance.GetDMSElementByUDN(DeviceUDN);
            if (dmsElement != null)
            {
                this.IsConnected = true;
                if (this.DMSIP != dmsElement.IPAddress)
                {
                    this.DMSIP = dmsElement.IPAddress;
                    // Browsed items hold absolute URLs, so their host is swapped. Dummy items hold
                    // relative forms that still need the scheme and host added.
                    if (SourceType != MediaSourceType.Dummy)
                    {
                        UpdateIPAddress(dmsElement.IPAddress);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(this.contentUri) && !this.contentUri.Contains("://"))
                            this.contentUri = "http://" + dmsElement.IPAddress + ":" + this.contentUri;
                        if (!string.IsNullOrEmpty(this.ThumbnailUri) && !this.ThumbnailUri.Contains("://"))
                            this.ThumbnailUri = "http://" + dmsElement.IPAddress + ":" + this.ThumbnailUri;
                        if (!string.IsNullOrEmpty(this.MTAMetaInfo) && !this.MTAMetaInfo.Contains("://"))
                            this.MTAMetaInfo = "http://" + dmsElement.IPAddress + ":" + this.MTAMetaInfo;
                        if (this.SMPMedia != null)
                        {
                            if (!string.IsNullOrEmpty(this.SMPMedia.CaptionURL) && !this.SMPMedia.CaptionURL.Contains("://"))
                                this.SMPMedia.CaptionURL = "http://" + dmsElement.IPAddress + ":" + this.SMPMedia.CaptionURL;
                            if (!string.IsNullOrEmpty(this.SMPMedia.CaptionSubURL) && !this.SMPMedia.CaptionSubURL.Contains("://"))
                                this.SMPMedia.CaptionSubURL = "http://" + dmsElement.IPAddress + ":" + this.SMPMedia.CaptionSubURL;
                        }
                        SetResourceIPAddress(dmsElement.IPAddress);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the scheme and host to resource URLs that do not contain "://" yet, so calling it
        /// again has no effect on URLs it has already completed.
        /// </summary>
        internal void SetResourceIPAddress(string IPAddress)
        {
            if (SMPMedia != null && SMPMedia.Resources != null && SMPMedia.Resources.Count > 0)
            {
                foreach (Resource res in this.SMPMedia.Resources)
                {
                    if (!string.IsNullOrEmpty(res.URL) && !res.URL.Contains("://"))
                        res.URL = "http://" + IPAddress + ":" + res.URL;
                }
            }
        }
        #endregion

        #region Thumbnail
        /// <summary>
        /// Returns at once when an image is already present or there is no URI. The database cache
        /// is consulted only for servers in the managed library list.
        /// </summary>
        public void LoadThumbnail(bool isDMP)
        {
            if (Thumbnail != null || string.IsNullOrEmpty(ThumbnailUri))
                return;

            byte[] data = null;

            MainLibraryDMSElement dmsElement = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(DeviceUDN);
            if (dmsElement != null)
            {
                data = AllShareDBAgent.Instance.GetThumbnailFromDB(MediaElementType, ThumbnailUri, DeviceUDN);
            }

            if (data != null && data.Length > 0)
            {
                try
                {
                    // Clearing first means the notification for null fires before the decoded
                    // image is assigned. On a decode failure the thumbnail stays null and the
                    // error is logged.
                    Thumbnail = null;
                    MemoryStream ms = new MemoryStream(data);
                    Thumbnail = Media.LoadImage(ms);
                    ms.Close();
                    ms.Dispose();
                }
                catch (Exception ex)
                {
                    Thumbnail = null;
                    AllShareLogger.OutputDebugString(String.Format("{0} thumbnail loding error from DB.: {1}", this.Title, ex.ToString()));
                }
            }
            else
            {
                // With no cached bytes, the network fallback runs only when isDMP is true.
                if (isDMP) //DMS cannot access internet for thumbnail 
                {
                    DownloadThumbnail(this);
                }
            }
        }

        /// <summary>
        /// Rechecks its preconditions and then queues the load on the UI dispatcher at ContextIdle
        /// priority, so thumbnail work yields to more urgent UI tasks.
        /// </summary>
        private static void DownloadThumbnail(object obj)
        {
            MediaElementModel model = obj as MediaElementModel;
            if (model == null)
                return;
            if (!model.IsConnected || model.Thumbnail != null || string.IsNullOrEmpty(model.ThumbnailUri))
                return;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
            new Action(() =>
            {
                try
                {
                    Uri uri = new Uri(model.ThumbnailUri);
                    BitmapImage img = new BitmapImage();
                    img.DownloadCompleted += model.DownloadCompleted;
                    img.BeginInit();
                    // Decoding at 200 pixels wide keeps memory small. The height follows the
                    // aspect ratio.
                    img.DecodePixelWidth = 200;
                    img.UriCachePolicy = firstCachePolicy;
                    img.CacheOption = BitmapCacheOption.None;
                    img.UriSource = uri;
                    img.EndInit();
                    // When the image is already available after EndInit, for example from cache,
                    // the handler is removed and the image is assigned here. Otherwise
                    // DownloadCompleted finishes the job later.
                    if (img.IsDownloading == false)
                    {
                        img.DownloadCompleted -= model.DownloadCompleted;
                        img.Freeze();
                        model.Thumbnail = img;
                    }
                }
                catch (Exception ex)
                {
                                            AllShareLogger.OutputDebugString(String.Format("{0} thumbnail loding error from Net.: {1}", model.Title, ex.ToString()));
                }
            }));
        }

        /// <summary>
        /// Runs once the asynchronous download ends. It unsubscribes, freezes the image for use
        /// across threads and assigns it, which raises the Thumbnail notification.
        /// </summary>
        private void DownloadCompleted(object sender, EventArgs e)
        {
            BitmapImage img = sender as BitmapImage;
            img.DownloadCompleted -= DownloadCompleted;
            img.Freeze();
            Thumbnail = img;
        }
        #endregion

        #region Inert Thumbnail To DB
        /// <summary>
        /// Encodes the image as BMP on the calling thread. Only the database insert moves to a
        /// background thread, and only for servers in the managed library list.
        /// </summary>
        private static void InsetThumbnailToDB(MediaElementModel model, BitmapImage img)
        {
            MainLibraryDMSElement dmsElement = ContentsMainModel.Instance.ManagedDMSListM.GetDMSElementModelByUDN(model.DeviceUDN);
            if (dmsElement != null)
            {
                MemoryStream outStream = new MemoryStream();
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(img));
                enc.Save(outStream);

                new Thread(() => { InsertThumbnailToDBProc(model, outStream); }) { IsBackground = true }.Start();
            }
        }

        private static void InsertThumbnailToDBProc(MediaElementModel model, MemoryStream outStream)
        {
            AllShareDBAgent.Instance.InsertThumbnailToDB(model, outStream.ToArray());
        }

        #endregion

        #region SMP Media

        /// <summary>
        /// Builds a minimal record from the model's own fields, with no resources. GetResourceList
        /// fills those in afterwards. The creation date is written in the invariant culture's short
        /// date pattern, month/day/year.
        /// </summary>
        public void CreateDefaultSMPMedia()
        {
            SMPMedia = new DLNA.Media.DlnaMedia();

            SMPMedia.Title = Title;
            SMPMedia.ObjectId = ObjectID;
            SMPMedia.ObjectParentId = ObjectParentId;
            SMPMedia.Album = Album;
            SMPMedia.AlbumArtURIs = new List<AlbumArtURI>();
            SMPMedia.AlbumArtURIs.Add(new AlbumArtURI { URI = ThumbnailUri });
            SMPMedia.Artists = new List<Artist>();
            SMPMedia.Artists.Add(new Artist { Name = Artist });
            SMPMedia.CreateDate = CreatedDate.ToString("d", CultureInfo.InvariantCulture);
            SMPMedia.DeviceUDN = DeviceUDN;
            SMPMedia.Type = AllShareMediaTypeToSMPType();
            SMPMedia.DCMInfo = DMCInfo;
            SMPMedia.MTAMetaInfo = MTAMetaInfo;
            // DOC gets the text item class here, while AllShareMediaTypeToSMPType maps DOC to
            // NotDefined.
            switch (MediaElementType)
            {
                case MediaType.AUDIO:
                    SMPMedia.Class = "object.item.audioitem";
                    break;
                case MediaType.IMAGE:
                    SMPMedia.Class = "object.item.imageitem";
                    break;
                case MediaType.VIDEO:
                    SMPMedia.Class = "object.item.videoitem";
                    break;
                case MediaType.DOC:
                    SMPMedia.Class = "object.item.textitem";
                    break;
                default:
                    SMPMedia.Class = "";
                    break;
            }
        }

        /// <summary>
        /// Replaces any existing record, and with it the bookmark, play count and preference stored
        /// on it. The new record has a single resource pointing at the photo list URI.
        /// </summary>
        public void CreateSMPMediaForPhotoSlide(string photoListURI)
        {
            SMPMedia = new DLNA.Media.DlnaMedia();

            SMPMedia.Type = global::DLNA.Media.ObjectType.NotDefined;
            SMPMedia.Title = "";
            SMPMedia.ObjectId = "";
            SMPMedia.ObjectParentId = "";
            SMPMedia.DeviceUDN = DeviceUDN;

            Resource res = new Resource();
            res.Duration = 0;
            res.Resolution = "";
            res.Mimetype = "";
            res.URL = photoListURI;

            SMPMedia.Resources = new List<Resource>();
            SMPMedia.Resources.Add(res);
        }

        /// <summary>
        /// Reads the mediaType field directly. DOC and UNKNOWN both fall to NotDefined.
        /// </summary>
        private ObjectType AllShareMediaTypeToSMPType()
        {
            ObjectType type = ObjectType.NotDefined;
            switch (mediaType)
            {
                case MediaType.AUDIO:
                    type = ObjectType.AudioItem;
                    break;
                case MediaType.IMAGE:
                    type = ObjectType.ImageItem;
                    break;
                case MediaType.VIDEO:
                    type = ObjectType.VideoItem;
                    break;
                default:
                    type = ObjectType.NotDefined;
                    break;
            }

            return type;
        }

        /// <summary>
        /// Fills SMPMedia in place rather than returning anything. Resources are loaded from the
        /// database only when none are present, and relative URLs get the server address only when
        /// the server is currently known.
        /// </summary>
        public void GetResourceList()
        {
            if (SMPMedia == null)
            {
                CreateDefaultSMPMedia();
            }
            if (SMPMedia.Resources == null || SMPMedia.Resources.Count == 0)
            {
                List<Resource> resList = AllShareDBAgent.Instance.GetResourceList(MediaElementType, DeviceUDN, ObjectID);
                SMPMedia.Resources = resList;

                DMSElementModel dmsElement = ContentsMainModel.Instance.GetDMSElementByUDN(DeviceUDN);
                if (dmsElement != null)
                {
                    SetResourceIPAddress(dmsElement.IPAddress);
                }
            }
        }
        #endregion

        #region OnPropertyChanged
        public event Models.Event.OnPlayerPropertyChanged PlayerPropertyChanged;
        /// <summary>
        /// Carries player-related changes, PlayState and IsBGM, on a separate event from ordinary
        /// property changes.
        /// </summary>
        public void NotifyPlayerPropertyChanged(string propertyName)
        {
            if (null != PlayerPropertyChanged)
                PlayerPropertyChanged(this, propertyName);
        }

        public event Models.Event.OnPropertyChanged PropertyChanged;
        /// <summary>
        /// Raised synchronously on the caller's thread. Setters called from background threads
        /// therefore notify listeners on that thread.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, propertyName);
        }
        #endregion

        /// <summary>
        /// Marks the model as disposed. SMPMedia is released only when PlayState is PLAYING or
        /// STOPPED; in any other state it stays attached. Event subscribers are not removed.
        /// </summary>
        public void Dispose()
        {
            Distroyed = true;
            if (PlayState == PlayerState.PLAYING || PlayState == PlayerState.STOPPED)
            {
                SMPMedia = null;
            }
        }

        public bool Distroyed;
    }
}
