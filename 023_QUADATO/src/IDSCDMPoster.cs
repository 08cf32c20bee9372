/*
 * Dual COM interface with one method, GetBitmapBits, which takes two BSTR paths, a time, a raw
 * buffer address, an in/out size and a count; failures arrive as exceptions.
 */
namespace QUADATO
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("41A6BF85-550A-442B-B861-84EFDBD7A7FC"), ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDSCDMPoster
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        void GetBitmapBits([In, MarshalAs(UnmanagedType.BStr)] string bstrFileName, [In, MarshalAs(UnmanagedType.BStr)] string bstrDestPath, [In] ulong ullTime, [In] ulong ppbmihBuffer, [Out, In] ref uint pulBufferSize, [In] uint uCnt);
    }
}
