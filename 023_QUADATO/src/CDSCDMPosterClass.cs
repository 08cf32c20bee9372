/*
 * Creatable COM class whose only member, GetBitmapBits, runs in native code; creating it with new
 * activates the COM object registered under its class GUID.
 */
namespace QUADATO
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("2DE9D557-CF31-4204-8852-8F858219B064"), ClassInterface(ClassInterfaceType.None)]
    public class CDSCDMPosterClass : IDSCDMPoster, CDSCDMPoster
    {
        /// <summary>
        /// ppbmihBuffer is a raw 64-bit address rather than marshaled memory, so the caller must
        /// keep that memory valid; pulBufferSize is copied back after the call.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetBitmapBits([In, MarshalAs(UnmanagedType.BStr)] string bstrFileName, [In, MarshalAs(UnmanagedType.BStr)] string bstrDestPath, [In] ulong ullTime, [In] ulong ppbmihBuffer, [Out, In] ref uint pulBufferSize, [In] uint uCnt);
    }
}
