/*
 * Dispatch-only event interface that the native player calls into; the sink helper implements it
 * and maps each of the four DispIds to one method.
 */
namespace QUADATO
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Events arrive through IDispatch Invoke by DispId, so the ids, not the declaration order,
    /// must match the native source.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("40A550BD-0BDB-4570-AD7A-1D983C3AB64C"), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IDSCDMPlayerEvents
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        void PlayStateChanged([In] uint ulNewState);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void PlayPositionChanged([In] ulong ullNewPlayPos);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        void PlayError([In] int hrError, [In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.BStr)] string HelpFile, [In] uint HelpContext);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        void FullScreenChanged([In] uint ulFullScreen);
    }
}
