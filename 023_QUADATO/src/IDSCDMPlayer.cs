/*
 * Dual COM interface for the player: early-bound calls go through the vtable in declaration order,
 * while late-bound clients reach members by DispId through IDispatch. Every method returns void,
 * so a failing HRESULT surfaces as an exception, and DeviceInfo is the only member that hands data
 * back.
 */
namespace QUADATO
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Because the interface is dual, declaration order fixes the vtable slots, and reordering or
    /// inserting members breaks early-bound calls.
    /// </summary>
    [Guid("38801A34-45D9-4259-BE6E-DAD83F27FA5A"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), ComImport]
    public interface IDSCDMPlayer
    {
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void Play();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        void Stop();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void Pause();
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        void UpdateWindow();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        void PlayFF();
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        void PlayFB();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)]
        void Close();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)]
        void DeviceInfo(out byte pVal);
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall)]
        void ParentHwnd([ComAliasName("QUADATO.wireHWND"), In] ref _RemotableHandle hParent);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        void ColorKey([In] ref uint lpData);
        /// <summary>
        /// All three values are passed by pointer but marked In, so anything the callee writes is
        /// not guaranteed to reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void EventNotify([In] ref int pEvCode, [In] ref int plParam1, [In] ref int plParam2);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void FullSCRhWnd([In] ref int pVal);
    }
}
