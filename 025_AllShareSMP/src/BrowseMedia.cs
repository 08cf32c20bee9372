/*
 * Identifies a browse target by device UDN, object ID and search keyword, with value equality and
 * hashing over all three.
 */
using System;
using AllShare.SMP.Native;

namespace AllShare.SMP
{
    internal class BrowseMedia
    {
        public string UDN { get; private set; }
        public string ObjectID { get; private set; }
        public string Keyword { get; private set; }

        public BrowseMedia(string udn, string objectid)
        {
            this.UDN = udn;
            this.ObjectID = objectid;
            // Empty rather than null, so Equals and GetHashCode can call methods on Keyword for
            // targets built without a keyword.
            this.Keyword = string.Empty;
        }

        public BrowseMedia(string udn, string objectid, string keyword)
        {
            this.UDN = udn;
            this.ObjectID = objectid;
            this.Keyword = keyword;
        }

        public override bool Equals(object obj)
        {
            if (obj is BrowseMedia) {
                var toCompareObj = obj as BrowseMedia;
                // string.Equals is ordinal and case-sensitive, so IDs or keywords that differ only
                // in letter case are different targets.
                if (this.Keyword.Equals(toCompareObj.Keyword)
                    && this.ObjectID.Equals(toCompareObj.ObjectID)
                    && this.UDN.Equals(toCompareObj.UDN))
                {
                    return true;
                }                    
            }
            return false;
        }

        public override int GetHashCode()
        {
            return Keyword.GetHashCode() ^ ObjectID.GetHashCode() ^ UDN.GetHashCode();
        }
    }
}
