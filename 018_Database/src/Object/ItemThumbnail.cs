/*
 * Holds thumbnail records and lightweight keys for them. ItemThumbnail carries the image bytes
 * with a title, URI, content UUID, size and validity flag. ItemThumbnailKey keeps only the title
 * and URI, and ThumbnailComparer orders such keys by URI alone, so two keys with equal URIs but
 * different titles compare as equal.
 */
using System;
using System.Collections.Generic;

namespace Database.Object
{
    public class ItemThumbnail
    {
        /// <summary>
        /// 제목(파일 명)
        /// </summary>
        public String Title { get; set; }
        /// <summary>
        /// Thumbnail URI
        /// </summary>
        public String ThumbnailURI { get; set; } //key
        /// <summary>
        /// Image 정보
        /// </summary>
        public byte[] ThumbnailImage { get; set; }
        /// <summary>
        /// 미디어 컨텐츠에 대응하는 UUID(컨텐츠 UUID)
        /// </summary>
        public String UUID { get; set; }
        /// <summary>
        /// 이미지 파일 크기
        /// </summary>
        public long Size { get; set; }
        /// <summary>
        /// 유효 여부 
        /// 1: Valid, -1 : Invalid
        /// </summary>
        public int Valid { get; set; }

        public ItemThumbnail()
        {
        }
        /// <summary>
        /// Sets Valid to 1, so a thumbnail built through this constructor starts as valid. The
        /// parameterless constructor leaves Valid at 0, which is neither of the two documented
        /// values.
        /// </summary>
        public ItemThumbnail(String title, String thumbnailURI, byte[] thumbnailImage, String UUID, long size)
        {
            this.Title = title;
            this.ThumbnailURI = thumbnailURI;
            this.ThumbnailImage = thumbnailImage;
            this.UUID = UUID;
            this.Size = size;
            this.Valid = 1;
        }
    }

    public class ItemThumbnailList : List<ItemThumbnail>
    {
    }

    public class ItemThumbnailKey
    {
        public String Title;
        public String ThumbnailURI;

        public ItemThumbnailKey(String title, String thumbnailURI)
        {
            this.Title = title;
            this.ThumbnailURI = thumbnailURI;
        }
    }

    public class ItemThumbnailKeyList : List<ItemThumbnailKey>
    {

    }

    public class ThumbnailComparer : IComparer<ItemThumbnailKey>
    {
        public int Compare(ItemThumbnailKey x, ItemThumbnailKey y)
        {
            // String.Compare with two strings is culture-sensitive and case-sensitive, and a null
            // URI sorts before any non-null one.
            return String.Compare(x.ThumbnailURI, y.ThumbnailURI);
        }
    }
}
