/*
 * Plain value structs holding string fields for artists, metadata files, album art links and
 * resource records; default instances carry null strings until a caller fills them.
 */
using System;
using System.Web;

namespace AllShare.SMP
{
    public struct Artist
    {
        public string Role;
        public string Name;
    }

    public struct MetaFileInfo
    {
        public string Type;
        public string URI;
    }

    public struct AlbumArtURI
    {
        public string ProfileID;
        public string URI;
    }
}

namespace AllShare.SMP.Parser
{
    public struct Res
    {
        public string UploadedSize;
        public string ResumeUpload;
        public string ProtocolInfo;
        public string ImportURI;
    }
}
