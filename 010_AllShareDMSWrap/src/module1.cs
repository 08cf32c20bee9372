/*
 * Sets up and tears down this module's shared startup state, and declares the native functions the
 * wrapper calls. Initialize saves a failure message in a GCHandle stored in a LanguageSupport
 * block, raises the counter dk, then runs rs. If that fails, Cleanup lowers dk again and the saved
 * message becomes the text of the load exception. DomainUnload and Cleanup both decrement dk and
 * call rv only when it reaches zero, and ExitDefaultDomain clears the flags that ShouldInitialize
 * reads. Other helpers build a reference-counted lock and two 32-slot exit tables on demand,
 * handle GCHandle roots and ATL string buffers, and forward observer callbacks to an event agent.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using AllShareDMSWrap;
using CrtImplementationDetails;

internal partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps each of these statics at one fixed address, so native code can
	/// hold a pointer to it. unloadStarted stays 0 until the first DomainUnload that passes its
	/// nativeInitialized check swaps in 1. ResetUnloadStarted writes 0 back.
	/// </summary>
	[FixedAddressValueType]
	internal static int unloadStarted;

	/// <summary>
	/// This file writes vtablesState only in ResetVtablesState, which sets it to NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State vtablesState;

	/// <summary>
	/// Starts false, and ResetDefaultDomainInitialized puts it back to false; no code in this file
	/// sets it to true.
	/// </summary>
	[FixedAddressValueType]
	internal static bool defaultDomainInitialized = false;

	/// <summary>
	/// This file writes nativeState only in ResetNativeState.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State nativeState;

	/// <summary>
	/// DomainUnload does nothing while this is 0, so unload work, including the dk decrement, runs
	/// only after something marks the native side as initialized.
	/// </summary>
	[FixedAddressValueType]
	internal static int nativeInitialized;

	/// <summary>
	/// This file writes perProcessState only in ResetPerProcessState.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State perProcessState;

	/// <summary>
	/// This file writes perAppDomainState only in ResetPerAppDomainState.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State perAppDomainState;

	/// <summary>
	/// Capacity of the app-domain exit table, counted in slots; _initatexit_app_domain sets it to
	/// 32.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Start of the app-domain exit table, stored in the encoded form that _encode_pointer returns
	/// rather than as the raw allocation address.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// End marker of the used part of the table. It equals the begin pointer right after
	/// _initatexit_app_domain, which means no entries have been added yet.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value, or null. GetLockHandle turns a non-null value back into a boxed
	/// GCHandle, and InitializeLock clears it before handing a new lock object to sg.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* lockHandle;

	/// <summary>
	/// Count of AddLockReference calls not yet matched by RemoveLockReference. InitializeLock
	/// restarts it at 0 whenever it finds no lock, then adds one.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;

	/// <summary>
	/// Native functions follow. SuppressUnmanagedCodeSecurity skips the runtime's permission stack
	/// walk on each call. All of them take raw pointers, so every pointer argument must refer to
	/// valid native memory for the whole call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static unsafe void* _getFiberPtrId();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void __security_init_cookie();

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Sleep(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void ThrowModuleLoadException(string p0, Exception p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void ThrowModuleLoadException(string p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void ReportModuleLoadFailure();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void ThrowNestedModuleLoadException(Exception p0, Exception p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void RegisterModuleUninitializer(EventHandler p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void _cexit();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void terminate();

	/// <summary>
	/// The exit tables keep the encoded result of this call, so reading a table address back needs
	/// the matching _decode_pointer.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* _encode_pointer(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* _decode_pointer(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* _encoded_null();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* @new(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void delete(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int _purecall();

	/// <summary>
	/// Sizes are in bytes: destination capacity first, then the amount to move.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int memmove_s(void* p0, uint p1, void* p2, uint p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static HINSTANCE__* GetResourceInstanceAt(ATL.CAtlBaseModule* p0, int p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static HRSRC__* FindResourceExW(HINSTANCE__* p0, char* p1, char* p2, ushort p3);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static HRSRC__* FindResourceW(HINSTANCE__* p0, char* p1, char* p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* LoadResource(HINSTANCE__* p0, HRSRC__* p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* LockResource(void* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static uint SizeofResource(HINSTANCE__* p0, HRSRC__* p1);

	/// <summary>
	/// Same byte-size convention as memmove_s. CopyChars passes character counts shifted left by
	/// one, because each char is two bytes.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int memcpy_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int InterlockedDecrement(int* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	/// <summary>
	/// With ThisCall, p0 is the native object that the call receives as its this pointer; the same
	/// holds for every ThisCall declaration below.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int PresenterSelect(ContentDirectoryPresenter* p0, int p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int PresenterGetCount(ContentDirectoryPresenter* p0, int* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int PresenterGetItem(ContentDirectoryPresenter* p0, int p1, int* p2, sbyte** p3);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int PresenterFind(ContentDirectoryPresenter* p0, sbyte* p1, int* p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void ReleaseResultSet(Res* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int AddResultSet(ContentDirectoryPresenter* p0, int p1, Res** p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void DuplicateResultSet(Res* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int DeleteResultSet(ContentDirectoryPresenter* p0, Res* p1, int* p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static Res* AnswerResultSet(Res* p0, int p1, sbyte* p2, int p3, int p4);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void UpdateProviderResult(CDPProvider* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int QueryProvider(ContentDirectoryPresenter* p0, CDPProvider* p1, int* p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CDPProvider* FindProvider(CDPProvider* p0, sbyte* p1, ProviderType p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static SMP_ERROR_CODE SMPDMSSetDescFieldValue(uint p0, char* p1, char* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static char* wcschr(char* p0, [MarshalAs(UnmanagedType.U2)] char p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static uint GetModuleFileNameW(HINSTANCE__* p0, char* p1, uint p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void AutobackupSetOption(Autobackup* p0, sbyte* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void AutobackupSetTarget(Autobackup* p0, sbyte* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void AutobackupSetSource(Autobackup* p0, sbyte* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static sbyte* GetSystemErrorMessage(char* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* GlobalFree(void* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void ShutdownPresenter(ContentDirectoryPresenter* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ObserveUserDefined(ContentDirectoryPresenter* p0, CDPUserDefinedObservable* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ObserveDelete(ContentDirectoryPresenter* p0, CDPDeleteObservable* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ObserveUpdate(ContentDirectoryPresenter* p0, CDPUpdateObservable* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int ObserveCreate(ContentDirectoryPresenter* p0, CDPCreateObservable* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int InitializeDcmCdp(DCMCDP* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int InitializeAutobackup(Autobackup* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void ShutdownRosetta(RosettaAllShare* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int InitializeFolderCdp(FolderCDP* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int FS_Terminate();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int FS_Cancel();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int FS_Update();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static RosettaAllShare* GetRosettaAllShare();

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int InitializeRosetta(RosettaAllShare* p0, void* p1, sbyte* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int __CxxQueryExceptionSize();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __CxxDetectRethrow(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int FS_AddSubExtension(char* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int FS_AddExtension(char* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int FS_Init();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static FolderCDP* GetFolderCdp();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static Autobackup* GetAutobackup();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static DCMCDP* GetDcmCdp();

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int UnobserveUserDefined(ContentDirectoryPresenter* p0, CDPUserDefinedObservable* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int UnobserveDelete(ContentDirectoryPresenter* p0, CDPDeleteObservable* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int UnobserveUpdate(ContentDirectoryPresenter* p0, CDPUpdateObservable* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int UnobserveCreate(ContentDirectoryPresenter* p0, CDPCreateObservable* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ContentDirectoryPresenter* CreatePresenter(sbyte* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void SMPTerminateSMP();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static uint SMPStopProfile(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void DMSAppTerminate();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void DMSAppStop();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int DMSAppStart();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int DMSAppInitialize(uint* p0, DMSConfig* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void SetServerStatusCallback(ClientAccessManager* p0, HTTPTServerObservable* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ClientAccessManager* GetResourceManager();

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void OutputDebugStringW(char* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static char* GetDeviceID();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static SMP_ERROR_CODE SMPDMSGetDescFieldValue(uint p0, char* p1, char** p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int _wtoi(char* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static char* SMPGetConfigurationMA(char* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* malloc(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static SMP_ERROR_CODE SMPInitializeSMP(char* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void free(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static char* Utf16FromUtf8(sbyte* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int fclose(_iobuf* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static _iobuf* fopen(sbyte* p0, sbyte* p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int ExitWindowsEx(uint p0, uint p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int CloseHandle(void* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static uint GetLastError();

	/// <summary>
	/// These Win32 token calls return nonzero on success; after a zero result, GetLastError gives
	/// the failure code.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int AdjustTokenPrivileges(void* p0, int p1, _TOKEN_PRIVILEGES* p2, uint p3, _TOKEN_PRIVILEGES* p4, uint* p5);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int LookupPrivilegeValueW(char* p0, char* p1, _LUID* p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* GetCurrentProcess();

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int OpenProcessToken(void* p0, uint p1, void** p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static char* GetWideString(SMPString* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void _invalid_parameter_noinfo();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void FreeSmpString(SMPString* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static SMPString* InitializeSmpString(SMPString* p0, char* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int PresenterRequest(ContentDirectoryPresenter* p0, int p1, void* p2, void** p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int FS_GetStatus(FS_INFO* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int FS_GetPathList(std.WStringList* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int FS_Run(char* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static ContentDirectoryPresenter* GetPresenter();

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int PresenterSetValue(ContentDirectoryPresenter* p0, int p1, sbyte* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int FS_RemovePath(char* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int FS_AddPath(char* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	/// <summary>
	/// Reports whether managed code may run now, based on two native reason fields, with
	/// uint.MaxValue treated as a distinct case in each.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeForManagedCode()
	{
		// When the dllmain reason still holds uint.MaxValue, the answer is true, whatever the
		// other field says.
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		// Any vcclrit reason other than uint.MaxValue also gives true, before the dllmain value is
		// checked further.
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		// Only dllmain reasons 0 and 1 give false here. For example, reason 1 with vcclrit at
		// uint.MaxValue returns false, while reason 2 returns true.
		return __native_dllmain_reason != 1 && __native_dllmain_reason != 0;
	}

	/// <summary>
	/// Returns 0 for every cookie and never reads it. Its signature matches ExitDefaultDomain,
	/// taking a void* cookie and returning int.
	/// </summary>
	internal unsafe static int DoNothing(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldInitialize()
	{
		// True in two cases: rb() holds while dh is false, or rc() holds while dj is false and the
		// native startup state is still uninitialized. ExitDefaultDomain clears dh and dj, so
		// after it runs, either clause can pass again.
		if ((rb() && !dh) || (rc() && !dj && __native_startup_state == __enative_startup_state.uninitialized))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each Reset method from here down writes one field back to 0, false or NotStarted and does
	/// nothing else.
	/// </summary>
	internal static void ResetNativeInitialized()
	{
		nativeInitialized = 0;
	}

	internal static void ResetUnloadStarted()
	{
		unloadStarted = 0;
	}

	internal static void ResetDefaultDomainInitialized()
	{
		defaultDomainInitialized = false;
	}

	internal static void ResetPerProcessState()
	{
		perProcessState = Progress.State.NotStarted;
	}

	internal static void ResetNativeState()
	{
		nativeState = Progress.State.NotStarted;
	}

	internal static void ResetPerAppDomainState()
	{
		perAppDomainState = Progress.State.NotStarted;
	}

	internal static void ResetVtablesState()
	{
		vtablesState = Progress.State.NotStarted;
	}

	/// <summary>
	/// The message is stored before re() runs, so if re() fails, a later GetHandleTarget on the
	/// same block reports this stage of loading.
	/// </summary>
	internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* languageSupport)
	{
		SetHandleTarget((StringRoot*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		re();
	}

	[DebuggerStepThrough]
	internal unsafe static void RegisterForUnload(LanguageSupport* languageSupport)
	{
		// The stage message is set first, then DomainUnload is handed to
		// RegisterModuleUninitializer as an EventHandler.
		SetHandleTarget((StringRoot*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new EventHandler(DomainUnload));
	}

	/// <summary>
	/// Cleanup goes through this wrapper, while DomainUnload calls _app_exit_callback directly;
	/// both reach the same callback.
	/// </summary>
	internal static void CallAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback, then clears dh and dj so that ShouldInitialize's checks can pass again.
	/// It always returns 0.
	/// </summary>
	internal unsafe static int ExitDefaultDomain(void* cookie)
	{
		_exit_callback();
		dh = false;
		// The runtime teardown runs only when dn is set, and dn is cleared afterwards, so a second
		// call skips _cexit.
		if (dn)
		{
			_cexit();
			// The startup state goes back to uninitialized only after _cexit has finished, which
			// lets ShouldInitialize's second clause succeed on a later start.
			__native_startup_state = __enative_startup_state.uninitialized;
			dn = false;
		}
		dj = false;
		return 0;
	}

	/// <summary>
	/// The reliability attributes let this handler be prepared ahead of time so it can run inside
	/// constrained regions during unload.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		// Interlocked.Exchange returns the old value, so only the first call after unloadStarted
		// was last 0 gets through. A repeated unload event does nothing until ResetUnloadStarted
		// runs.
		if (nativeInitialized != 0 && Interlocked.Exchange(ref unloadStarted, 1) == 0)
		{
			// For example, after two Initialize calls dk is 2. The first unload brings it to 1 and
			// skips rv; the second brings it to 0 and calls rv.
			bool lastDomain = Interlocked.Decrement(ref dk) == 0;
			_app_exit_callback();
			if (lastDomain)
			{
				// rv runs after the app exit callback, and only for the call that brought dk to
				// zero.
				rv();
			}
		}
	}

	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Cleanup(LanguageSupport* languageSupport, Exception innerException)
	{
		try
		{
			bool lastDomain = Interlocked.Decrement(ref dk) == 0;
			CallAppExitCallback();
			if (lastDomain)
			{
				rv();
			}
		}
		catch (Exception ex)
		{
			// Any failure during cleanup is reported together with the original load failure,
			// which goes first as the inner exception.
			ThrowNestedModuleLoadException(innerException, ex);
		}
		catch
		{
			// A typeless catch also covers thrown objects that are not Exception, which are
			// reported with null in place of the cleanup exception.
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Initialize(LanguageSupport* languageSupport)
	{
		bool registered = false;
		// Prepares the constrained region so the catch handlers below are ready before the try
		// body runs.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleTarget((StringRoot*)languageSupport, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// The increment and the flag sit together in a finally block, which a thread abort
			// does not interrupt. The flag therefore shows exactly whether dk was raised and must
			// be lowered.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref dk);
				registered = true;
			}
			// Runs only after dk has been counted, so any failure inside rs goes through Cleanup.
			rs(languageSupport);
		}
		catch (Exception ex)
		{
			// Cleanup runs only if dk was raised; a failure before the increment leaves dk
			// untouched.
			if (registered)
			{
				Cleanup(languageSupport, ex);
			}
			// The message is whatever text the handle holds at this point, starting with the one
			// stored at the top of this method.
			ThrowModuleLoadException(GetHandleTarget((StringRoot*)languageSupport), ex);
		}
		catch
		{
			if (registered)
			{
				Cleanup(languageSupport, null);
			}
			ThrowModuleLoadException(GetHandleTarget((StringRoot*)languageSupport), null);
		}
	}

	/// <summary>
	/// Gives the block its GCHandle and returns the same pointer. DisposeLanguageSupport is the
	/// matching release.
	/// </summary>
	internal unsafe static LanguageSupport* InitializeLanguageSupport(LanguageSupport* languageSupport)
	{
		AllocateHandle((StringRoot*)languageSupport);
		return languageSupport;
	}

	internal unsafe static void DisposeLanguageSupport(LanguageSupport* languageSupport)
	{
		FreeHandle((StringRoot*)languageSupport);
	}

	/// <summary>
	/// Creates a GCHandle with a null target and stores its value as a 32-bit integer in the first
	/// four bytes of root. SetHandleTarget and GetHandleTarget later read the handle back from
	/// there.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static StringRoot* AllocateHandle(StringRoot* root)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(int*)root = handle.ToInt32();
		return root;
	}

	/// <summary>
	/// Frees the handle stored in root, then zeroes the slot. A second call would pass zero to
	/// GCHandle, and GCHandle.Free rejects that with InvalidOperationException.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(StringRoot* root)
	{
		nint value = new IntPtr(*(int*)root);
		((GCHandle)value).Free();
		*(int*)root = 0;
	}

	/// <summary>
	/// Replaces the handle's target with value and returns root. Every message used during loading
	/// goes through here.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static StringRoot* SetHandleTarget(StringRoot* root, string value)
	{
		nint value2 = new IntPtr(*(int*)root);
		GCHandle gCHandle = (GCHandle)value2;
		gCHandle.Target = value;
		return root;
	}

	/// <summary>
	/// Casts the target to string. The only setter here, SetHandleTarget, stores strings, and a
	/// handle that was never given one yields null.
	/// </summary>
	internal unsafe static string GetHandleTarget(StringRoot* root)
	{
		nint value = new IntPtr(*(int*)root);
		GCHandle gCHandle = (GCHandle)value;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Returns the handle stored in lockHandle as a boxed GCHandle, or null when lockHandle is
	/// null.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType GetLockHandle()
	{
		if (lockHandle != null)
		{
			nint value = new IntPtr(lockHandle);
			return (ValueType)GCHandle.FromIntPtr(value);
		}
		return null;
	}

	/// <summary>
	/// Treats the lock as present exactly when sh() returns a non-null object; EnterLock, ExitLock
	/// and InitializeLock all test through this.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		if (sh() != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The first call creates a fresh lock object, hands it to sg and restarts the count. Every
	/// call then adds one reference, so the first call leaves lockRefCount at 1.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void InitializeLock()
	{
		if (!IsLockInitialized())
		{
			object lockObject = new object();
			// lockHandle is cleared before sg receives the new object, so no stale handle value
			// remains beside the new lock.
			lockHandle = null;
			sg(lockObject);
			lockRefCount = 0;
		}
		lockRefCount++;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnterLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			Monitor.Enter(sh());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ExitLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			Monitor.Exit(sh());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AddLockReference()
	{
		InitializeLock();
		return IsLockInitialized();
	}

	[DebuggerStepThrough]
	internal static void RemoveLockReference()
	{
		lockRefCount--;
		if (lockRefCount == 0)
		{
			si();
		}
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		// Sets up the module exit table when a lock reference can be taken, returning 1. Otherwise
		// it returns 0 and allocates nothing.
		bool flag = true;
		int result = 0;
		if (AddLockReference() == flag)
		{
			// 128 bytes hold 32 slots of four bytes each, which matches the 32 stored in ds below.
			IntPtr table = Marshal.AllocHGlobal(128);
			dt = (delegate*<void>*)_encode_pointer(table.ToPointer());
			// dt and du get the same encoded value, so begin equals end and the table starts
			// empty.
			du = dt;
			ds = 32u;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		// Sets up the app-domain exit table the same way, but returns 1 even when AddLockReference
		// fails and nothing is allocated.
		bool flag = true;
		if (AddLockReference() == flag)
		{
			IntPtr table = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(table.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		// The handle of the module that declares ThisModule, used by ResolveMethodToken to look up
		// tokens.
		return typeof(ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodToken(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeAgentHandle(EventAgentRoot* root)
	{
		nint value = new IntPtr(*(int*)root);
		((GCHandle)value).Free();
		*(int*)root = 0;
	}

	internal unsafe static AllShareDMSEventAgent GetEventAgent(EventAgentRoot* root)
	{
		// Casts the handle target to AllShareDMSEventAgent. This throws InvalidCastException if
		// the handle holds some other object.
		nint value = new IntPtr(*(int*)root);
		return (AllShareDMSEventAgent)((GCHandle)value).Target;
	}

	internal unsafe static void DeleteOwnedPointer(std.OwnedPointer* owner)
	{
		// Reads the first four bytes of owner as the owned pointer and deletes it. The stored
		// value is left unchanged afterwards.
		delete((void*)(*(int*)owner));
	}

	/// <summary>
	/// Returns the string's buffer, ready for writing at least nMinBufferLength characters.
	/// </summary>
	internal unsafe static char* PrepareWrite(ATL.SimpleString* str, int nMinBufferLength)
	{
		// The string stores a pointer to its character data; the 16-byte header sits just before
		// that, so stepping back 16 bytes reaches the CStringData.
		ATL.CStringData* ptr = (ATL.CStringData*)((*(int*)str) - 16);
		// 1 - nRefs < 0 means the buffer is shared (nRefs > 1). The second test means the
		// allocation is shorter than requested. Either case takes the slow path, and the buffer
		// pointer is read again after it.
		if (1 - ptr->nRefs < 0 || ptr->nAllocLength - nMinBufferLength < 0)
		{
			PrepareWriteSlow(str, nMinBufferLength);
		}
		return (char*)(*(int*)str);
	}

	internal unsafe static void DeallocateNode(std.NodeAllocator* allocator, std.NodeList._Node* _Ptr, uint __unnamed001)
	{
		// Only the node itself is deleted; the allocator and the count argument are not read.
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Either detaches a shared buffer or grows an unshared one, never shrinking below the current
	/// data length.
	/// </summary>
	internal unsafe static void PrepareWriteSlow(ATL.SimpleString* str, int nLength)
	{
		ATL.CStringData* ptr = (ATL.CStringData*)((*(int*)str) - 16);
		int num = ptr->nDataLength;
		// Raising the requested length to the data length keeps the existing text. For example, a
		// request for 10 on a 40-character string is treated as 40.
		if (num > nLength)
		{
			nLength = num;
		}
		// A shared buffer always goes to tg with the adjusted length, whatever its current size.
		if (ptr->nRefs > 1)
		{
			tg(str, nLength);
			return;
		}
		int num2 = ptr->nAllocLength;
		// An unshared buffer that is already large enough is left unchanged.
		if (num2 >= nLength)
		{
			return;
		}
		int num3 = num2;
		// Small buffers double and large ones grow by 1024. For example, 100 allocated with 150
		// requested becomes 200; 2000 allocated with 2500 requested becomes 3024.
		if (num3 > 1024)
		{
			num3 += 1024;
		}
		else
		{
			num3 <<= 1;
		}
		// If the growth step still falls short, the exact request is used instead: 10 allocated
		// with 50 requested becomes 50, not 20.
		if (num3 < nLength)
		{
			num3 = nLength;
		}
		th(str, num3);
	}

	internal static void ThrowOutOfMemory()
	{
		// Passes tm the same code that CopyChars uses when memcpy_s returns 12.
		tm(-2147024882);
	}

	/// <summary>
	/// Copies nSrcLength characters into a destination holding nDestLength characters. A source
	/// length of -1 means the copy runs up to and including the zero terminator.
	/// </summary>
	internal unsafe static void CopyChars(char* pszDest, int nDestLength, char* pszSrc, int nSrcLength)
	{
		// Scans for the first zero char. For "ab" followed by a terminator, ptr stops at index 2
		// and the length becomes 3, so the terminator is copied too.
		if (nSrcLength == -1)
		{
			char* ptr = pszSrc;
			if (*(short*)pszSrc != 0)
			{
				do
				{
					ptr++;
				}
				while (*(short*)ptr != 0);
			}
			nSrcLength = (int)(ptr - pszSrc + 1);
		}
		// Both lengths are doubled into byte counts, so 3 characters become 6 bytes.
		switch (memcpy_s(pszDest, (uint)(nDestLength << 1), pszSrc, (uint)(nSrcLength << 1)))
		{
		// memcpy_s returns zero on success; 0 and 80 both return without calling tm.
		case 0:
		case 80:
			return;
		// Each other result is mapped to an HRESULT-style value passed to tm: 12 to one value, 22
		// and 34 to a second, and any other code to a third.
		case 12:
			tm(-2147024882);
			return;
		case 22:
		case 34:
			tm(-2147024809);
			return;
		default:
			tm(-2147467259);
			return;
		}
	}

	/// <summary>
	/// Logs the event name to the debugger, then notifies the event agent that scan progress
	/// changed. This happens for every event type, not just creation.
	/// </summary>
	internal unsafe static void OnCreateEvent(AllShareDMSObserver* observer, CDPEventType eventType, CDPObject* obj)
	{
		// Six known event types map to their names; any other value logs an empty name.
		string arg = ((eventType == CDPEventType.CDPOBJECT_CREATE) ? "CDPOBJECT_CREATE" : ((eventType == CDPEventType.CDPOBJECT_UPDATE) ? "CDPOBJECT_UPDATE" : ((eventType == CDPEventType.CDPOBJECT_DELETE) ? "CDPOBJECT_DELETE" : ((eventType == CDPEventType.CDPRESOURCE_CREATE) ? "CDPRESOURCE_CREATE" : ((eventType == CDPEventType.CDPRESOURCE_UPDATE) ? "CDPRESOURCE_UPDATE" : ((eventType == CDPEventType.CDPRESOURCE_DELETE) ? "CDPRESOURCE_DELETE" : ""))))));
		// The message is copied to unmanaged UTF-16 memory for OutputDebugStringW and freed right
		// after the call.
		IntPtr message = Marshal.StringToHGlobalUni("[DMSWrap] AllShareDMSObserver::OnCreateEvent  eventType: " + arg);
		OutputDebugStringW((char*)message.ToPointer());
		Marshal.FreeHGlobal(message);
		// Four bytes at offset 20 of the observer hold a GCHandle value, and the agent it targets
		// receives OnScanProgressChanged.
		nint value = new IntPtr(*(int*)((byte*)observer + 20));
		((AllShareDMSEventAgent)((GCHandle)value).Target).OnScanProgressChanged();
	}

	/// <summary>
	/// Returns without writing resPath or resType, so the caller keeps whatever those locations
	/// already held.
	/// </summary>
	internal unsafe static void OnResolveResource(AllShareDMSObserver* observer, sbyte* provName, sbyte* resID, sbyte** resPath, sbyte** resType)
	{
	}

	/// <summary>
	/// Takes the update details but does not read any of them.
	/// </summary>
	internal unsafe static void OnUpdateEvent(AllShareDMSObserver* observer, CDPEventType eventType, sbyte* objectID, int propertyInfoID, sbyte* oldValue, sbyte* newValue)
	{
	}

	/// <summary>
	/// Unlike the one-argument extern delete, this two-argument overload makes no call at all.
	/// </summary>
	internal unsafe static void delete(void* P_0, void* P_1)
	{
	}

	internal unsafe static void RegisterExitCallback()
	{
		_atexit_m(&ua);
	}
}
