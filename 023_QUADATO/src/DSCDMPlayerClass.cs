/*
 * COM player class whose methods are extern InternalCall stubs, which the runtime forwards to the
 * native object. Its four extern events come from _IDSCDMPlayerEvents_Event and are tied to the
 * native source interface named in ComSourceInterfaces. Creating it with new activates the COM
 * object. Nothing here enforces an order of calls, so ordering rules belong to the native side.
 */
namespace QUADATO
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The source-interface list is a null-separated string ending in a double null, and the name
    /// must match _IDSCDMPlayerEvents exactly.
    /// </summary>
    [ComImport, Guid("D28FC536-1A08-4D92-84A0-18DABD9B67EF"), ComSourceInterfaces("QUADATO._IDSCDMPlayerEvents\0\0"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class DSCDMPlayerClass : IDSCDMPlayer, DSCDMPlayer, _IDSCDMPlayerEvents_Event
    {
        /// <summary>
        /// These DispIds mirror those on IDSCDMPlayer, so keep both in step when editing either.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Play();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Stop();
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Pause();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        public virtual extern void UpdateWindow();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern void PlayFF();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern void PlayFB();
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Close();
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void DeviceInfo(out byte pVal);
        /// <summary>
        /// The parent window handle travels by reference as a _RemotableHandle rather than as an
        /// IntPtr.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)]
        public virtual extern void ParentHwnd([ComAliasName("QUADATO.wireHWND"), In] ref _RemotableHandle hParent);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        public virtual extern void ColorKey([In] ref uint lpData);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern void EventNotify([In] ref int pEvCode, [In] ref int plParam1, [In] ref int plParam2);
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void FullSCRhWnd([In] ref int pVal);
        /// <summary>
        /// Handlers run when the native object fires the matching _IDSCDMPlayerEvents method.
        /// </summary>
        public virtual extern event _IDSCDMPlayerEvents_PlayStateChangedEventHandler PlayStateChanged;
        public virtual extern event _IDSCDMPlayerEvents_PlayPositionChangedEventHandler PlayPositionChanged;
        public virtual extern event _IDSCDMPlayerEvents_PlayErrorEventHandler PlayError;
        public virtual extern event _IDSCDMPlayerEvents_FullScreenChangedEventHandler FullScreenChanged;
    }
}
