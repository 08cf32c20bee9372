/*
 * Builds the key for one browse request from a BrowseMedia target (device UDN, object ID and
 * optional keyword) plus an expected response ID. Equality and hashing use only the target and
 * ExpectedNextResID, so two keys that differ only in OriginalResID compare equal.
 */
using System;
using AllShare.SMP.Native;
using Common.Util;

namespace AllShare.SMP
{
    internal class BrowseKey
    {
        public BrowseMedia Target;
        public int ExpectedNextResID;
        /// <summary>
        /// Carried along with the key but ignored by Equals and GetHashCode; it stays 0 when the
        /// three-argument constructor is used.
        /// </summary>
        public int OriginalResID;

        public BrowseKey(string udn, string objectID, int reqID)
        {
            Target = new BrowseMedia(udn, objectID);
            ExpectedNextResID = reqID;
        }

        public BrowseKey(string udn, string objectID, int expectedNextResID, int originResID)
        {
            Target = new BrowseMedia(udn, objectID);
            ExpectedNextResID = expectedNextResID;
            OriginalResID = originResID;
        }

        public BrowseKey(string udn, string objectID, string keyword, int expectedNextResID, int originResID)
        {
            Target = new BrowseMedia(udn, objectID, keyword);
            ExpectedNextResID = expectedNextResID;
            OriginalResID = originResID;
        }

        public override bool Equals(object obj)
        {
            if (obj is BrowseKey)
            {
                var toCompareObj = obj as BrowseKey;                
               
                if (Target.Equals(toCompareObj.Target) && ExpectedNextResID.Equals(toCompareObj.ExpectedNextResID))                    
                {
                    return true;
                }
            }
            return false;
        }
        public override int GetHashCode()
        {
            // XOR of the same two parts that Equals compares, so equal keys always give equal hash
            // codes.
            return ExpectedNextResID.GetHashCode() ^ Target.GetHashCode();
        }
    }
}
