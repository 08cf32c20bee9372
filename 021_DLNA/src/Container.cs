/*
 * Holds the id and type read from one container element of a feature.
 */
using System;

namespace DLNA
{
    public struct Container
    {
        public string ID;
        public string Type;
    }
}
