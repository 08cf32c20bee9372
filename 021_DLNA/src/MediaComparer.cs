/*
 * Decides when two media items count as duplicates by comparing title, original size, date,
 * duration and author.
 */
using DLNA.Media;
using System.Collections.Generic;

namespace DLNA
{
    public class MediaComparer : IEqualityComparer<DlnaMedia>
    {
        public bool Equals(DlnaMedia x, DlnaMedia y)
        {
            // The same reference or two nulls are equal; exactly one null is not.
            if (object.ReferenceEquals(x, y)) { return true; }

            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) { return false; }

            return x.Title == y.Title && x.OriginalMedia.Size == y.OriginalMedia.Size &&
                    x.Date == y.Date && x.Duration == y.Duration && x.Author == y.Author;
        }

        public int GetHashCode(DlnaMedia obj)
        {
            // XORs the hashes of the same five fields compared in Equals, with a null string
            // counting as 0, so items that Equals treats as equal hash alike.
            return (obj.Title == null ? 0 : obj.Title.GetHashCode()) ^
                    (obj.OriginalMedia.Size == null ? 0 : obj.OriginalMedia.Size.GetHashCode()) ^
                    obj.Date.GetHashCode() ^ obj.Duration.GetHashCode() ^
                    (obj.Author == null ? 0 : obj.Author.GetHashCode());
        }
    }
}
