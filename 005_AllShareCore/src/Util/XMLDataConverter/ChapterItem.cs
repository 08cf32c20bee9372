/*
 * Pairs a chapter thumbnail with its position value; the constructor sets both, though both stay
 * publicly settable.
 */
using System.Windows.Media.Imaging;

namespace AllShareCore.Util.XMLDataConverter
{
    public class ChapterItem
    {
        public BitmapSource ChapterThumbnail { get; set; }
        public long PositionValue { get; set; }

        public ChapterItem(BitmapSource chapterThumbnail, long positionValue)
        {
            this.ChapterThumbnail = chapterThumbnail;
            this.PositionValue = positionValue;
        }
    }
}
