/*
 * Uploader, a WebClient subclass, sends one local media file to a device's import URI as an HTTP
 * POST, with DLNA request headers fixed at construction. NetServiceInfo only pairs an IP address
 * and port as strings.
 */
using System;
using System.Net;
using System.Web;
using System.Net.Sockets;
using System.IO;

namespace AllShare.SMP
{
    internal struct NetServiceInfo
    {
        public string IPAddress;
        public string Port;

        public NetServiceInfo(string ip, string port)
        {
            this.IPAddress = ip;
            this.Port = port;
        }
    }

    internal class Uploader : WebClient
    {
        #region Properties

        public UploadMedia Media
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        public Uploader(UploadMedia media)
        {
            // The media must be non-null here, since its MIME type and protocol info are read into
            // headers right after.
            this.Media = media;

            this.Headers.Add(HttpRequestHeader.Accept, "*/*");
            this.Headers.Add(HttpRequestHeader.ContentType, media.MimeType);
            this.Headers.Add(HttpRequestHeader.UserAgent, "DLNADOC/1.50");
            this.Headers.Add("contentFeatures.dlna.org", media.AdditionalProtocolInfo);
            this.Headers.Add("transferMode.dlna.org", "Background");
        }

        #endregion

        #region Public Methods

        public void UploadMedia()
        {
            // Returns silently, without starting a request, when there is no media, import URI or
            // source path.
            if (this.Media == null || string.IsNullOrEmpty(this.Media.ImportURI) || string.IsNullOrEmpty(this.Media.SourceMediaPath))
                return;

            // Reads the whole file into memory, then returns at once; completion or failure
            // arrives through WebClient's UploadDataCompleted event. A malformed ImportURI makes
            // the Uri constructor throw.
            this.UploadDataAsync(new Uri(this.Media.ImportURI), "POST", File.ReadAllBytes(this.Media.SourceMediaPath));
        }

        #endregion
    }
}
