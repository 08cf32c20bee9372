/*
 * Wire form of a window handle: an int context flag followed by a 4-byte union, 8 bytes in all.
 */
namespace QUADATO
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _RemotableHandle
    {
        public int fContext;
        public __MIDL_IWinTypes_0009 u;
    }
}
