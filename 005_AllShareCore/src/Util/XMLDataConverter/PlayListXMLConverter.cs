/*
 * Persists user-added playlists as one XML file per playlist in the configured playlist folder,
 * and rebuilds them into PlayListItemModel and MediaElementModel objects. xPlayList caches one
 * XElement tree per playlist ID. Loading parses each file, registers the playlist with
 * ContentsMainModel and caches its tree. Saving rebuilds each cached tree from the models through
 * AddPlayListItem and AddMediaElement, deletes the old files and writes the trees back.
 * GenerateXElement and loadMediaElement are the two halves of one media-item format, so an element
 * name changed in one must change in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using System.Xml.Linq;

using AllShareCore.Models;
using Common.Util;
using DLNA.Media;
using System.IO;

namespace AllShareCore.Util.XMLDataConverter
{
    public class PlayListXMLConverter
    {
        /// <summary>
        /// Maps a playlist ID to its XElement tree, which holds PlayListID, PlayListType,
        /// PlayListName and MediaList. It is also the lock object: every read or write of it
        /// happens inside lock(xPlayList).
        /// </summary>
        Dictionary<string, XElement> xPlayList = new Dictionary<string, XElement>();

        /// <summary>
        /// SavePlaylist builds file paths by appending the ID directly to this string, so it needs
        /// a trailing directory separator for the files to land inside the folder that LoadPlayList
        /// scans.
        /// </summary>
        string playListPath = AllShareConfigurationData.PlayListPath;
        public PlayListXMLConverter()
        {
            if (!Directory.Exists(playListPath))
            {
                Directory.CreateDirectory(playListPath);
            }
        }

        /// <summary>
        /// Each MediaItem descendant is loaded on its own, so a bad item is logged and skipped
        /// while the rest load. When playListItem is null (a non-user-added playlist), the Add
        /// throws for each item and nothing is added.
        /// </summary>
        private void LoadContentsInPlayList( PlayListItemModel playListItem, XElement xPlayListItem )
        {
            var xElements = from el in xPlayListItem.Descendants( "MediaItem" ) select el;

            MediaElementModel mediaElement;
            foreach ( XElement el in xElements )
            {
                try
                {
                    mediaElement = loadMediaElement( el );
                    playListItem.MediaList.Add( mediaElement );
                }
                catch ( Exception e )
                {
                    AllShareLogger.OutputDebugString( "LoadContentsInPlayList Execption: " + e.ToString() );
                }
            }
        }

        /// <summary>
        /// Only user-added playlists are registered and cached. For any other type, or when parsing
        /// fails, the result is null.
        /// </summary>
        private PlayListItemModel LoadPlayListItem( XElement xPlayListItem )
        {
            lock ( xPlayList )
            {
                try
                {
                    XElement xPlayListID = xPlayListItem.Element( "PlayListID" );
                    string PlayListID = TryGetValue( xPlayListItem.Element( "PlayListID" ) );
                    // A missing or non-numeric PlayListType makes int.Parse throw, which lands in
                    // the catch and returns null, so that file contributes no playlist.
                    EPlayListType playListType = ( EPlayListType ) int. Parse( TryGetValue( xPlayListItem.Element( "PlayListType" ) ) );
                    string playListName = TryGetValue( xPlayListItem.Element( "PlayListName" ) );

                    if ( playListType == EPlayListType.UserAdded )
                    {
                        PlayListItemModel playListItem = new PlayListItemModel( PlayListID, playListType, playListName );

                        ContentsMainModel.Instance.PlayListM.AddPlayListItem( playListItem );

                        // The cache key is the PlayListID text; a later file with the same ID
                        // replaces the earlier tree.
                        if ( xPlayListID != null )
                        {
                            xPlayList[ xPlayListID.Value ] = xPlayListItem;
                        }

                        return playListItem;
                    }
                }
                catch ( Exception e )
                {
                    AllShareLogger.OutputDebugString( "PlayList XML Loading Execption: " + e.ToString() );
                }
                return null;
            }
            
        }

        /// <summary>
        /// Returns null, not an empty string, for a missing element. Convert.ToInt32 and
        /// Convert.ToInt64 turn null into 0, so a missing numeric element loads as 0, but an empty
        /// or non-numeric one throws FormatException.
        /// </summary>
        public static string TryGetValue(XElement xElement)
        {
            if (xElement != null)
                return xElement.Value;
            else
                return null;
        }

        /// <summary>
        /// Rebuilds one media item from the element layout written by GenerateXElement. ObjectID is
        /// required: a missing ObjectID element throws here. A numeric field that is present but
        /// empty or non-numeric also throws, and in either case the caller skips the item. Some
        /// element names differ from the property they fill: DCMInfo feeds DMCInfo, Rating feeds
        /// Preference and Codec feeds VideoCodec.
        /// </summary>
        public static MediaElementModel loadMediaElement(XElement xMediaItem)
        {
            MediaElementModel mediaElementModel = new MediaElementModel(xMediaItem.Element("ObjectID").Value, MediaSourceType.Pin_Loaded);
            mediaElementModel.Title = TryGetValue(xMediaItem.Element("Title"));
            mediaElementModel.MediaElementType = (AllShare.Media.MediaType)Convert.ToInt32(TryGetValue(xMediaItem.Element("MediaType")));
            mediaElementModel.Album = TryGetValue(xMediaItem.Element("Album"));
            mediaElementModel.FileLocation = TryGetValue(xMediaItem.Element("FileLocation"));

            mediaElementModel.ContentUri = TryGetValue(xMediaItem.Element("ContentUri"));
            mediaElementModel.DurationString = TryGetValue(xMediaItem.Element("DurationString"));
            mediaElementModel.Duration = Convert.ToInt64(TryGetValue(xMediaItem.Element("Duration")));
            mediaElementModel.FileSize = Convert.ToInt64(TryGetValue(xMediaItem.Element("FileSize")));
            mediaElementModel.ThumbnailUri = TryGetValue(xMediaItem.Element("ThumbnailUri"));
            mediaElementModel.CreatedDate = DateTimeToStringConverter.ConvertStringToDateTime(TryGetValue(xMediaItem.Element("CreatedDate")));
            mediaElementModel.Genre = TryGetValue(xMediaItem.Element("Genre"));
            mediaElementModel.DeviceUDN = TryGetValue(xMediaItem.Element("DeviceUDN"));
            mediaElementModel.Artist = TryGetValue(xMediaItem.Element("Artist"));
            mediaElementModel.Format = TryGetValue(xMediaItem.Element("Format"));
            mediaElementModel.Resolution = TryGetValue(xMediaItem.Element("Resolution"));
            mediaElementModel.DMCInfo = TryGetValue(xMediaItem.Element("DCMInfo"));
            mediaElementModel.MTAMetaInfo = TryGetValue(xMediaItem.Element("MTAMetaInfo"));
            mediaElementModel.ObjectParentId = TryGetValue(xMediaItem.Element("ObjectParentId"));
            mediaElementModel.BookMark = Convert.ToInt32(TryGetValue(xMediaItem.Element("BookMark")));
            mediaElementModel.Preference = Convert.ToInt32(TryGetValue(xMediaItem.Element("Rating")));
            mediaElementModel.LastPlayedDate = DateTimeToStringConverter.ConvertStringToDateTime(TryGetValue(xMediaItem.Element("LastPlayedDate")));
            mediaElementModel.RecordedDate = DateTimeToStringConverter.ConvertStringToDateTime(TryGetValue(xMediaItem.Element("RecordedDate")));
            mediaElementModel.ModifiedDate = DateTimeToStringConverter.ConvertStringToDateTime(TryGetValue(xMediaItem.Element("ModifiedDate")));
            mediaElementModel.PlayCount = Convert.ToInt32(TryGetValue(xMediaItem.Element("PlayCount")));
            mediaElementModel.VideoCodec = TryGetValue(xMediaItem.Element("Codec"));
            mediaElementModel.BitRate = Convert.ToInt32(TryGetValue(xMediaItem.Element("BitRate")));

            mediaElementModel.CreateDefaultSMPMedia();
            if (mediaElementModel.SMPMedia != null)
            {
                // GenerateXElement always writes the caption elements, so captions saved as empty
                // come back as empty strings, not null.
                mediaElementModel.SMPMedia.CaptionURL = TryGetValue(xMediaItem.Element("CaptionURL"));
                mediaElementModel.SMPMedia.CaptionSubURL = TryGetValue(xMediaItem.Element("CaptionSubURL"));
                mediaElementModel.SMPMedia.CaptionExt = TryGetValue(xMediaItem.Element("CaptionExt"));
            }            

            // Any failure while reading resources is swallowed, such as a missing Resources
            // element, a null SMPMedia or an unparsable Duration attribute. Resources added before
            // the failure stay in the list.
            try
            {
                IEnumerable<XElement> Elements = xMediaItem.Element("Resources").Descendants();
                if (Elements != null)
                {
                    if (mediaElementModel.SMPMedia.Resources == null)
                        mediaElementModel.SMPMedia.Resources = new List<Resource>();

                    Resource r;
                    string durationStr;
                    foreach (XElement item in Elements)
                    {
                        r = new Resource();
                        // Casting a missing attribute to string yields null, so an attribute
                        // omitted at save time comes back as null.
                        r.URL = (string)item.Attribute("URL");
                        r.Size = (string)item.Attribute("Size");
                        r.Resolution = (string)item.Attribute("Resolution");
                        r.Mimetype = (string)item.Attribute("Mimetype");

                        durationStr = (string)item.Attribute("Duration");
                        // An empty or missing Duration leaves r.Duration at its default.
                        if (!string.IsNullOrEmpty(durationStr)) r.Duration = int.Parse(durationStr);

                        r.ProtocolInfo = (string)item.Attribute("ProtocolInfo");
                        mediaElementModel.SMPMedia.Resources.Add(r);
                    }
                }
            }
            catch { }

            mediaElementModel.CheckConnectedAndUpdateIPAddress();
            return mediaElementModel;
        }

        /// <summary>
        /// Loads every *.xml file in the playlist folder, one playlist per file. A file that fails
        /// to load is logged and skipped, so the remaining files still load.
        /// </summary>
        public void LoadPlayList()
        {
            try
            {
                // An error listing the folder lands in the outer catch and nothing loads. Nothing
                // is cleared first, so calling this again replaces cached trees that share an ID.
                string[ ] playListItems = Directory.GetFiles( playListPath, "*.xml" );
                XElement xPlayListItem;
                PlayListItemModel playListItem;
                foreach ( string fileName in playListItems )
                {
                    try
                    {
                        xPlayListItem = XElement.Load( fileName );
                        // This runs before the items are loaded because it creates the model the
                        // items are added to and caches the tree.
                        playListItem = LoadPlayListItem( xPlayListItem );

                        LoadContentsInPlayList( playListItem, xPlayListItem );
                    }
                    catch ( Exception fileException )
                    {
                        AllShareLogger.OutputDebugString( "PlayList XML Loading Execption: " + fileException.ToString() );
                    }
                }
            }
            catch ( Exception e )
            {
                AllShareLogger.OutputDebugString( "PlayList XML Loading Execption: " + e.ToString() );
            }
        }

        /// <summary>
        /// Saving runs in three steps whose order matters: rebuild the cached tree of every
        /// user-added playlist from the models, delete every existing *.xml file, then write every
        /// cached tree. Rebuilding first means the written files reflect the models, not the trees
        /// loaded from disk. Any exception stops the remaining steps, so a failure after the delete
        /// leaves fewer files than before.
        /// </summary>
        public void SavePlaylist()
        {
            try
            {
                PlayListModel playListModel = ContentsMainModel.Instance.PlayListM;
                foreach ( PlayListItemModel pl in playListModel.PlayListMap.Values )
                {
                    if ( pl.PlayListType == EPlayListType.UserAdded )
                    {
                        // AddPlayListItem replaces the cached tree with one whose MediaList is
                        // empty, so the items appended next are not doubled.
                        AddPlayListItem( pl );
                        foreach ( MediaElementModel mediaItem in pl.MediaList )
                        {
                            AddMediaElement( pl, mediaItem );
                        }
                    }
                }

                // Clear
                if ( Directory.Exists( playListPath ) )
                {
                    string[ ] xmlFiles = Directory.GetFiles( playListPath, "*.xml" );
                    foreach ( string file in xmlFiles )
                    {
                        System.IO.FileInfo myFile = new System.IO.FileInfo( file );
                        myFile.Delete();
                    }
                }

                lock ( xPlayList )
                {
                    // The cache is not cleared, so a tree cached earlier is written even if its
                    // playlist is no longer in PlayListMap. Only user-added playlists can ever be
                    // in the cache.
                    foreach ( KeyValuePair<string, XElement> xpl in xPlayList )
                    {
                        XElement xElement = xpl.Value;
                        string playListID = xpl.Key;

                        if ( xElement != null )
                        {
                            // File names come from the cache key, so an ID with characters invalid
                            // in a file name throws here. Because the catch surrounds the loop,
                            // the later playlists are then not written.
                            xElement.Save( playListPath + playListID + ".xml" );
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                AllShareLogger.OutputDebugString( "PlayList XML Save Execption: " + e.ToString() );
            }
        }

        /// <summary>
        /// Builds an empty playlist tree and puts it in the cache under the playlist's ID,
        /// replacing any tree already there together with its media items. AddMediaElement needs
        /// this to have run for the same ID. A null ID or name makes the Value assignment throw, so
        /// the error is logged and nothing is cached.
        /// </summary>
        public void AddPlayListItem(PlayListItemModel playListItem)
        {
            lock ( xPlayList )
            {
                try
                {
                    XElement xPlayListItem = new XElement( "PlayListItem" );

                    xPlayListItem.Add( new XElement( "PlayListID" ) );
                    xPlayListItem.Add( new XElement( "PlayListType" ) );
                    xPlayListItem.Add( new XElement( "PlayListName" ) );
                    xPlayListItem.Add( new XElement( "MediaList" ) );

                    xPlayListItem.Element( "PlayListID" ).Value = playListItem.PlayListID;
                    // The type is stored as its integer value, which LoadPlayListItem parses back
                    // with int.Parse.
                    xPlayListItem.Element( "PlayListType" ).Value = ( ( int ) playListItem.PlayListType ).ToString();
                    xPlayListItem.Element( "PlayListName" ).Value = playListItem.PlayListName;

                    xPlayList[ playListItem.PlayListID ] = xPlayListItem;
                }
                catch ( Exception e )
                {
                    AllShareLogger.OutputDebugString( "AddPlayListItem Execption: " + e.ToString() );
                }
            }

        }

        /// <summary>
        /// Fills an empty MediaItem element with one child per field, in the layout
        /// loadMediaElement reads. All children are added before any value is set, so if a value
        /// throws, the remaining children stay empty, and the exception is caught here rather than
        /// passed to the caller.
        /// </summary>
        public static void GenerateXElement ( XElement xMediaItem, MediaElementModel media )
        {
            try
            {
                xMediaItem.Add( new XElement( "ObjectID" ) );
                xMediaItem.Add( new XElement( "Title" ) );
                xMediaItem.Add( new XElement( "MediaType" ) );
                xMediaItem.Add( new XElement( "Album" ) );
                xMediaItem.Add( new XElement( "FileLocation" ) );

                xMediaItem.Add( new XElement( "ContentUri" ) );

                xMediaItem.Add( new XElement( "Duration" ) );
                xMediaItem.Add( new XElement( "DurationString" ) );
                xMediaItem.Add( new XElement( "FileSize" ) );
                xMediaItem.Add( new XElement( "ThumbnailUri" ) );
                xMediaItem.Add( new XElement( "CreatedDate" ) );
                xMediaItem.Add( new XElement( "Genre" ) );
                xMediaItem.Add( new XElement( "DeviceUDN" ) );
                xMediaItem.Add( new XElement( "Artist" ) );
                xMediaItem.Add( new XElement( "Format" ) );
                xMediaItem.Add( new XElement( "Resolution" ) );
                xMediaItem.Add( new XElement( "DCMInfo" ) );
                xMediaItem.Add( new XElement( "MTAMetaInfo" ) );
                xMediaItem.Add( new XElement( "BookMark" ) );
                xMediaItem.Add( new XElement( "ObjectParentId" ) );
                xMediaItem.Add( new XElement( "Rating" ) );
                xMediaItem.Add( new XElement( "LastPlayedDate" ) );
                xMediaItem.Add( new XElement( "RecordedDate" ) );
                xMediaItem.Add( new XElement( "ModifiedDate" ) );
                xMediaItem.Add( new XElement( "PlayCount" ) );

                xMediaItem.Add( new XElement( "Codec" ) );
                xMediaItem.Add( new XElement( "BitRate" ) );

                xMediaItem.Add(new XElement("CaptionURL"));
                xMediaItem.Add(new XElement("CaptionSubURL"));
                xMediaItem.Add(new XElement("CaptionExt"));

                xMediaItem.Add(new XElement("Resources"));

                // Setting Value to null throws, so a null ObjectID or DeviceUDN aborts the rest
                // of this item.
                xMediaItem.Element("ObjectID").Value = media.ObjectID;
                // Continuing the case above: a null ObjectID leaves every child empty. On reload,
                // the empty MediaType makes Convert.ToInt32 throw, so loadMediaElement's caller
                // skips the item.
                xMediaItem.Element("Title").Value = media.Title ?? "";
                xMediaItem.Element("MediaType").Value = ((int)media.MediaElementType).ToString();

                if (media.Album == null)
                    xMediaItem.Element("Album").Value = "";
                else
                    xMediaItem.Element("Album").Value = media.Album;

                xMediaItem.Element("FileLocation").Value = media.FileLocation ?? "";
                xMediaItem.Element("ContentUri").Value = media.ContentUri ?? "";
                xMediaItem.Element("Duration").Value = media.Duration.ToString();
                xMediaItem.Element("DurationString").Value = media.DurationString ?? "";
                xMediaItem.Element("FileSize").Value = media.FileSize.ToString();

                if (string.IsNullOrEmpty(media.ThumbnailUri))
                    xMediaItem.Element("ThumbnailUri").Value = "";
                else
                    xMediaItem.Element("ThumbnailUri").Value = media.ThumbnailUri;

                // The "d" format with the invariant culture writes month/day/year with no time, so
                // the time of day of CreatedDate, RecordedDate and ModifiedDate is lost.
                // LastPlayedDate uses "s", which keeps it to the second.
                xMediaItem.Element("CreatedDate").Value = media.CreatedDate.ToString("d", CultureInfo.InvariantCulture);

                if (media.Genre == null)
                    xMediaItem.Element("Genre").Value = "";
                else
                    xMediaItem.Element("Genre").Value = media.Genre;

                xMediaItem.Element("DeviceUDN").Value = media.DeviceUDN;

                if (media.Artist == null)
                    xMediaItem.Element("Artist").Value = "";
                else
                    xMediaItem.Element("Artist").Value = media.Artist;

                if (media.Format == null)
                    xMediaItem.Element("Format").Value = "";
                else
                    xMediaItem.Element("Format").Value = media.Format;

                if (media.Resolution == null)
                    xMediaItem.Element("Resolution").Value = "0x0";
                else
                    xMediaItem.Element("Resolution").Value = media.Resolution;

                if (media.DMCInfo == null)
                    xMediaItem.Element("DCMInfo").Value = "";
                else
                    xMediaItem.Element("DCMInfo").Value = media.DMCInfo;

                if (media.MTAMetaInfo == null)
                    xMediaItem.Element("MTAMetaInfo").Value = "";
                else
                    xMediaItem.Element("MTAMetaInfo").Value = media.MTAMetaInfo;

                xMediaItem.Element("BookMark").Value = media.BookMark.ToString();

                if (media.ObjectParentId == null)
                    xMediaItem.Element("ObjectParentId").Value = "";
                else
                    xMediaItem.Element("ObjectParentId").Value = media.ObjectParentId;

                xMediaItem.Element("Rating").Value = media.Preference.ToString();
                xMediaItem.Element("LastPlayedDate").Value = media.LastPlayedDate.ToString("s", CultureInfo.InvariantCulture);
                xMediaItem.Element("RecordedDate").Value = media.RecordedDate.ToString("d", CultureInfo.InvariantCulture);
                xMediaItem.Element("ModifiedDate").Value = media.ModifiedDate.ToString("d", CultureInfo.InvariantCulture);
                xMediaItem.Element("PlayCount").Value = media.PlayCount.ToString();

                if (media.VideoCodec == null)
                    xMediaItem.Element("Codec").Value = "";
                else
                    xMediaItem.Element("Codec").Value = media.VideoCodec;

                xMediaItem.Element("BitRate").Value = media.BitRate.ToString();

                //if there's no create default SMPMedia.
                if (media.SMPMedia == null)
                    media.CreateDefaultSMPMedia();

                //if there's no resource, create primitive resource from current media element.
                if (media.SMPMedia.Resources == null || media.SMPMedia.OriginalMedia == null)
                {
                    Resource r = new Resource();
                    r.Duration = (int)media.Duration;
                    r.ProtocolInfo = media.ProtocolInfo;
                    r.Resolution = media.Resolution;
                    r.Mimetype = media.Format;
                    r.Size = media.FileSize.ToString();
                    r.URL = media.ContentUri;

                    // This replaces the list even when Resources was not null but OriginalMedia
                    // was, discarding the resources it held.
                    media.SMPMedia.Resources = new List<Resource>();
                    media.SMPMedia.Resources.Add(r);
                }

                //smpmedia
                if (!string.IsNullOrEmpty(media.SMPMedia.CaptionURL))
                    xMediaItem.Element("CaptionURL").Value = media.SMPMedia.CaptionURL;
                // Each caption field is written only when non-empty; otherwise its element stays
                // empty and loads back as an empty string.
                if (!string.IsNullOrEmpty(media.SMPMedia.CaptionSubURL))
                    xMediaItem.Element("CaptionSubURL").Value = media.SMPMedia.CaptionSubURL;
                if (!string.IsNullOrEmpty(media.SMPMedia.CaptionExt))
                    xMediaItem.Element("CaptionExt").Value = media.SMPMedia.CaptionExt;

                // Only OriginalMedia decides what goes under Resources: when it is null, nothing
                // is written there, whatever the Resources list holds.
                Resource originalRes = media.SMPMedia.OriginalMedia;
                if (originalRes != null)
                {

                    // A null ProtocolInfo throws here and the catch leaves Resources empty. For
                    // any other protocol only OriginalMedia is saved; for image/mpo content every
                    // entry of SMPMedia.Resources is saved, each as its own ResourceElement.
                    if (!originalRes.ProtocolInfo.Contains("image/mpo"))
                    { 
                    XElement xResourceElement = new XElement("ResourceElement");
                    // SetAttributeValue with a null value adds no attribute, so null fields are
                    // absent from the file and are read back as null by loadMediaElement.
                    xResourceElement.SetAttributeValue( "URL", originalRes.URL );
                    xResourceElement.SetAttributeValue( "Size", originalRes.Size );
                    xResourceElement.SetAttributeValue( "Resolution", originalRes.Resolution );
                    xResourceElement.SetAttributeValue( "Mimetype", originalRes.Mimetype );
                    xResourceElement.SetAttributeValue( "Duration", originalRes.Duration.ToString() );
                    xResourceElement.SetAttributeValue( "ProtocolInfo", originalRes.ProtocolInfo );

                    xMediaItem.Element("Resources").Add(xResourceElement);
                    }
                    // MPO Related Change : save individually
                    else
                    {
                       for ( int i = 0; i < media.SMPMedia.Resources.Count; i++ )
                        {
                        Resource originalResource = ( Resource )media.SMPMedia.Resources[i];

                        XElement xResourceElement = new XElement("ResourceElement");
                        xResourceElement.SetAttributeValue("URL", originalResource.URL);
                        xResourceElement.SetAttributeValue("Size", originalResource.Size);
                        xResourceElement.SetAttributeValue("Resolution", originalResource.Resolution);
                        xResourceElement.SetAttributeValue("Mimetype", originalResource.Mimetype);
                        xResourceElement.SetAttributeValue("Duration", originalResource.Duration.ToString());
                        xResourceElement.SetAttributeValue("ProtocolInfo", originalResource.ProtocolInfo);

                        xMediaItem.Element("Resources").Add(xResourceElement);
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                AllShareLogger.OutputDebugString( "Save MediaElement Failed: " + e.ToString() );
            }
        }

        /// <summary>
        /// Appends one saved media item to the cached tree of the given playlist. The indexer
        /// throws KeyNotFoundException when AddPlayListItem has not cached that ID, so the failure
        /// is logged and nothing is added. There is no duplicate check: adding the same media twice
        /// stores it twice.
        /// </summary>
        public void AddMediaElement(PlayListItemModel playListItem, MediaElementModel media)
        {
            lock ( xPlayList )
            {
                try
                {
                    XElement xPlayListItem = xPlayList[ playListItem.PlayListID ];
                    if ( xPlayListItem == null )
                    {
                        return;
                    }

                    XElement xMediaList = xPlayListItem.Element( "MediaList" );
                    if ( xMediaList == null )
                    {
                        return;
                    }

                    XElement xMediaItem = new XElement( "MediaItem" );
                    // GenerateXElement catches its own errors, so a partially filled item is still
                    // appended.
                    GenerateXElement( xMediaItem, media );

                    xMediaList.Add( xMediaItem );
                }
                catch ( Exception e )
                {
                    AllShareLogger.OutputDebugString( "Save MediaElement Failed: " + e.ToString() );
                }
            }
        }
    }
}
