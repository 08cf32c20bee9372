/*
 * Bundles a media URI, an SMP media object and a media type; only the URI can be replaced after
 * construction.
 */
using System;
using Samsung.AllShareFramework.PortFoward;

namespace AllShare.Media
{
    public class UnionMedia
    {
        private AllShare.SMP.SMPMedia _SMPMedia;
        private Uri _UriMedia;

        public AllShare.SMP.SMPMedia SMPMedia
        {
            get
            {
                return _SMPMedia;
            }
        }

        public Uri UriMedia
        {
            get
            {
                return _UriMedia;
            }
            set
            {
                _UriMedia = value;
            }
        }

        public MediaType MediaType { get; private set; }

        /// <summary>
        /// Stores each argument as given without checks, so uri or media may be null.
        /// </summary>
        public UnionMedia(Uri uri, AllShare.SMP.SMPMedia media, MediaType type)
        {
            _UriMedia = uri;
            MediaType = type;
            _SMPMedia = media;
        }
    }
}
