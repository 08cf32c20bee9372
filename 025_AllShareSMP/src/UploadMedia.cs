/*
 * Describes a local file to upload. The destination device UDN, MIME type and source path are
 * fixed at construction; the object ID, title, counts, URIs and protocol info are settable and
 * start unset.
 */
using AllShare.SMP.Native;
using Common.Util;

namespace AllShare.SMP
{
    public class UploadMedia
    {
        public string DestinationUDN { get; private set; }

        public string MimeType { get; private set; }

        public string SourceMediaPath { get; private set; }

        public string ObjectID { get; set; }
        public string Title { get; set; }
        public int ObjectCount { get; set; }
        public int ResourceCount { get; set; }
        public string URI { get; set; }
        public string ImportURI { get; set; }
        public string AdditionalProtocolInfo { get; set; }
        internal int UID { get; set; }

        public UploadMedia(string destUDN, string mimeType, string sourceMediaPath)
        {
            DestinationUDN = destUDN;
            MimeType = mimeType;
            SourceMediaPath = sourceMediaPath;
        }
    }
}
