/*
 * Holds one saved playback position: the device UDN, a category and resource number, the object ID
 * and the position in seconds, all public fields filled in by the constructor.
 */
using System.Net.NetworkInformation;
using AllShare.SMP;

namespace AllShare.SMP
{
    internal class BookMarkInfo
    {
        public string UDN;
        public int CategoryType;
        public int ResourceId;
        public string ObjectId;
        public int PositionSec;

        public BookMarkInfo(string udn, int category, int rid, string oid, int sec)
        {
            this.UDN = udn;
            this.CategoryType = category;
            this.ResourceId = rid;
            this.ObjectId = oid;
            this.PositionSec = sec;
        }
    }
}
