/*
 * Audio-specific media element that supplies backing fields for the metadata properties
 * MediaElementModel lets it override: format, album, artists, genre, composer and track number.
 * Each override is a plain get/set over its own field with no validation, so nulls and any integer
 * are stored as given.
 */
namespace AllShareCore.Models
{
    public class AudioElementModel : MediaElementModel
    {
        string format;
        string album;
        string artist;
        string genre;
        string albumArtist;
        string composer;
        /// <summary>
        /// Defaults to 0 until assigned, so an unset track number reads as zero rather than as
        /// missing.
        /// </summary>
        int trackNumber;

        public override string Format
        {
            get { return format; }
            set { format = value; }
        }

        public override string Album
        {
            get { return album; }
            set { album = value; }
        }

        public override string Artist
        {
            get { return artist; }
            set { artist = value; }
        }

        public override string Genre
        {
            get { return genre; }
            set { genre = value; }
        }

        public override string AlbumArtist
        {
            get { return albumArtist; }
            set { albumArtist = value; }
        }

        public override string Composer
        {
            get { return composer; }
            set { composer = value; }
        }

        public override int TrackNumber
        {
            get { return trackNumber; }
            set { trackNumber = value; }
        }
    }
}
