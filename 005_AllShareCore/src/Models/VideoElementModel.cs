/*
 * A video media element that keeps bit rate, video codec, audio codec and format in plain fields
 * behind the overridden MediaElementModel properties; the setters store values as given, with no
 * checks and no change notification.
 */
using DLNA;
using DLNA.Media;

using AllShare;

namespace AllShareCore.Models
{
    public class VideoElementModel : MediaElementModel
    {
        private int bitRate;
        
        private string codec;
        private string audioCodec;        

        private string format;

        public override int BitRate
        {
            get { return this.bitRate; }
            set { this.bitRate = value; }
        }
        
        public override string VideoCodec
        {
            get { return this.codec; }
            set { this.codec = value; }
        }

        public override string AudioCodec
        {
            get { return this.audioCodec; }
            set { this.audioCodec = value; }
        }

        public override string Format
        {
            get { return this.format; }
            set { this.format = value; }
        }
    }
}
