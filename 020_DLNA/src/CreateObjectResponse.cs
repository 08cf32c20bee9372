/*
 * Holds the fields of one created object as strings. Setters are internal, so only code in the
 * same assembly can fill them. The parameterless constructor starts all fourteen properties as
 * empty strings, so none begins as null. The full constructor copies each argument as given, so a
 * null argument stays null.
 */
namespace DLNA
{
    public class CreateObjectResponse
    {
        public string ObjectID { get; internal set; }
        public string ParentID { get; internal set; }
        public string Restricted { get; internal set; }
        public string DlnaManaged { get; internal set; }
        public string Title { get; internal set; }
        public string Date { get; internal set; }
        public string Genre { get; internal set; }
        public string Album { get; internal set; }
        public string Creator { get; internal set; }
        public string AlbumArtURI { get; internal set; }
        public string Artist { get; internal set; }
        public string ImportURI { get; internal set; }
        public string ProtocolInfo { get; internal set; }
        public string Class { get; internal set; }


        /// <summary>
        /// Sets every property to string.Empty, so reading any field before it is filled gives ""
        /// rather than null.
        /// </summary>
        internal CreateObjectResponse()
        {
            ObjectID = string.Empty;
            ParentID = string.Empty;
            Restricted = string.Empty;
            DlnaManaged = string.Empty;
            Title = string.Empty;
            Date = string.Empty;
            Genre = string.Empty;
            Album = string.Empty;
            Creator = string.Empty;
            AlbumArtURI = string.Empty;
            Artist = string.Empty;
            ImportURI = string.Empty;
            ProtocolInfo = string.Empty;
            Class = string.Empty;
        }

        /// <summary>
        /// Arguments map one to one, in order, onto the properties; restriced fills Restricted and
        /// objClass fills Class, with no checks or trimming.
        /// </summary>
        internal CreateObjectResponse(string objectID, string parentID, string restriced, string dlnaManaged, string title, string date, string genre, string album, string creator, string albumArtURI, string artist, string importURI, string protocolInfo, string objClass)
        {
            ObjectID = objectID;
            ParentID = parentID;
            // The parameter name is spelled restriced, but its value goes into Restricted.
            Restricted = restriced;
            DlnaManaged = dlnaManaged;
            Title = title;
            Date = date;
            Genre = genre;
            Album = album;
            Creator = creator;
            AlbumArtURI = albumArtURI;
            Artist = artist;
            ImportURI = importURI;
            ProtocolInfo = protocolInfo;
            // objClass feeds Class.
            Class = objClass;
        }
    }
}
