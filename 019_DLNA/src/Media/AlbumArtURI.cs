/*
 * Pairs an album art URI with its DLNA profile ID.
 */
using System;

namespace DLNA.Media
{
    public struct AlbumArtURI
    {
        /// <summary>
        /// @dlna:profileID
        /// </summary>
        public string ProfileID;

        public String URI;
    }
}
