/*
 * Holds the result of a ContentDirectory Browse or Search reply: the parsed media objects, the
 * returned count, the total match count and the update ID. All four are set once, through the
 * internal constructor.
 */
namespace DLNA
{
    using System.Collections.Generic;
    using DLNA.Media;
    using DLNA.SOAP;

    public class BrowseResponse
    {
        #region Properties (4)

        public List<DlnaMedia> MediaList { get; private set; }

        public int NumberReturned { get; private set; }

        public int TotalMatches { get; private set; }

        public string UpdateID { get; private set; }

        #endregion Properties

        #region Constructors (1)

        internal BrowseResponse(List<DlnaMedia> mediaList, int numberReturned, int totalMatches, string updateID)
        {
            // Stores the list reference as given, without copying it.
            MediaList = mediaList;
            NumberReturned = numberReturned;
            TotalMatches = totalMatches;
            UpdateID = updateID;
        }

        #endregion Constructors
    }
}
