using System;

namespace DLNA.Media
{
    /// <summary>
    /// Values are taken from the item's upnp:class and URI.
    /// </summary>
    public struct MetaFileInfo
    {
        /// <summary>
        /// upnp:class
        /// </summary>
        public string Type;

        /// <summary>
        /// upnp:URI
        /// </summary>
        public string URI;
    }
}
