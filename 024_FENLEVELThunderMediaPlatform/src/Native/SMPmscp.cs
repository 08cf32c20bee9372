/*
 * Declares the managed P/Invoke surface of SMPMSCP.dll as static extern entry points that return
 * SMP_ERROR_CODE, except the two validate calls, which return bool. SMPMSCPInitialize fills a
 * connection ID that SMPMSCPStart, SMPMSCPSubscribeDevice, SMPMSCPBrowse, SMPMSCPSearch,
 * SMPMSCPStop and SMPMSCPTerminate take back as their first argument. The HSmp getters read fields
 * out of native handles passed in as IntPtr. The RQ setters build request and resource handles,
 * which HSmpMSCPRQAddObjectResource and HSmpMSCPRQGetAVTransportURIMetadata then take. The managed
 * side keeps no state: every handle and ID lives in the caller's variables and in the native
 * library.
 */
using System;
using System.Runtime.InteropServices;

namespace FENLEVEL.Thunder.MediaPlatform.Native
{
    /// <summary>
    /// Holds only static extern declarations and one constant, so it needs no instance. No
    /// EntryPoint is set, so each method name is also the native export name, and renaming a method
    /// makes its first call throw EntryPointNotFoundException.
    /// </summary>
    class SMPmscp
    {
        #region Dlls

        /// <summary>
        /// The DLL is located by the normal search when a method here is first called, not when the
        /// class loads, so a missing file shows up then as DllNotFoundException. SMPMSCPInitialize,
        /// declared next, passes its init struct by ref and returns through its out parameter the
        /// connection ID that the other connection-level calls reuse.
        /// </summary>
        private const string SMPMSCP_DLL_NAME = "SMPMSCP.dll";

        #endregion Dlls


        // P/Invoke methods

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMSCPInitialize
        (
            ref SMP_MSCP_INIT_T stSMPMRCPInit,
            out int pnConnectionID,
            [MarshalAs(UnmanagedType.LPWStr)] string pDeviceDescripPath
        );

        /// <summary>
        /// Takes the connection ID from SMPMSCPInitialize as a plain int; nothing on the managed
        /// side checks it before it reaches the native code.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMSCPStart(int nConnectionID);

        /// <summary>
        /// pUDN has no MarshalAs, but CharSet.Unicode still sends it as a UTF-16 wide string like
        /// the LPWStr parameters; a null string goes across as a null pointer.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMSCPSubscribeDevice(int nConnectionID, string pUDN);

        /// <summary>
        /// The bool result uses the default 4-byte Win32 BOOL marshalling, so any nonzero native
        /// value reads as true.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern bool HSmpMSCPValidateInfo([MarshalAs(UnmanagedType.LPWStr)] string actionName, IntPtr CPInfo);

        /// <summary>
        /// The output is a raw native pointer written into the caller's IntPtr, and the caller has
        /// to read the text behind it. Because the parameter is ref, C# requires an assigned
        /// variable, usually IntPtr.Zero.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDIGetDeviceUDN(IntPtr pInfo, ref IntPtr output);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDIGetServiceType(IntPtr pInfo, ref IntPtr output);

        /// <summary>
        /// Same pointer-out pattern as the MRCP getters above, but read from an EI info handle.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPEIGetDeviceUDN(IntPtr pInfo, ref IntPtr output);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPEIGetServiceType(IntPtr pInfo, ref IntPtr output);

        /// <summary>
        /// nIndex picks one state variable, and a single call gives back its name and value as two
        /// separate pointers, so the pair always comes from the same index.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPEIGetStateVariable(IntPtr pInfo, int nIndex, ref IntPtr pStateVarName, ref IntPtr pStateVarVal);

        /// <summary>
        /// Numeric results such as this command ID come back through out int with no pointer
        /// handling; the text getters use ref IntPtr instead.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetCommandID(IntPtr pReponse, out int nCommandID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetErrorDescription(IntPtr pReponse, ref IntPtr pErrorDescription);

        /// <summary>
        /// Gives the number of objects in a response; the object-indexed getters below take an
        /// index together with the same response handle.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetNumberOfObjects(IntPtr pReponse, out int nNumberOfObject);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectID(IntPtr pReponse, int nObjectIndex, ref IntPtr pObjID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectTitle(IntPtr pReponse, int nObjectIndex, ref IntPtr pObjTitle);

        /// <summary>
        /// Gives the resource count for the object at nObjectIndex; the resource-indexed getters
        /// take that object index plus a resource index.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectNumberOfResources(IntPtr pReponse, int nObjectIndex, out int nNumberOfResource);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectURI(IntPtr pReponse, int nObjectIndex, int nResourceIndex, ref IntPtr pObjectURI);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectImportURI(IntPtr pReponse, int nObjectIndex, int nResourceIndex, ref IntPtr pObjectImportURI);

        /// <summary>
        /// Unlike the other text getters, this one uses out string with LPWStr. The marshaller
        /// copies the native text into a managed string and then frees the native buffer with
        /// CoTaskMemFree, so the native side has to allocate that buffer with CoTaskMemAlloc.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectAdditionalProtocolInfo(IntPtr pReponse, int nObjectIndex, int nResourceIndex,[MarshalAs(UnmanagedType.LPWStr)] out string pObjProtoInfo);

        /// <summary>
        /// The transfer ID, status, length and total all come back as pointers rather than numbers,
        /// so any numeric parsing happens in the caller.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetTransferID(IntPtr pReponse, ref IntPtr pTransferID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetTransferStatus(IntPtr pReponse, ref IntPtr pTransferStatus);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetTransferLength(IntPtr pReponse, ref IntPtr pTransferLength);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetTransferTotal(IntPtr pReponse, ref IntPtr pTransferTotal);

        /// <summary>
        /// Search and sort capabilities come back as native pointers, the same as the other CR text
        /// getters.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetSearchCaps(IntPtr pReponse, ref IntPtr pSearchCaps);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetSortCaps(IntPtr pReponse, ref IntPtr pSortCaps);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetSystemUpdateID(IntPtr pReponse, ref IntPtr pSystemUpdateID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPEIGetExceptionType(IntPtr pInfo, ref IntPtr pExceptioinType);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPEIGetExceptionValue(IntPtr pInfo, ref IntPtr pExceptionValue);

        /// <summary>
        /// Gives the argument count as a plain int, unlike the exception type and value, which come
        /// back as pointers.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPEIGetNumOfArgument(IntPtr pInfo, out int NumOfArgument);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPDIGetDeviceName(IntPtr pInfo, ref IntPtr pDeviceName);

        /// <summary>
        /// Returns only an error code and has no out parameters, so this call itself yields no
        /// result data; both string arguments are sent as LPWStr.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMSCPBrowse(int nConnectionID,
                                                            [MarshalAs(UnmanagedType.LPWStr)] string pUDN,
                                                            [MarshalAs(UnmanagedType.LPWStr)] string pObjectId,
                                                            int startIndex, int count,
                                                            int nActionID);

        /// <summary>
        /// pActionName is a plain String with no MarshalAs, and CharSet.Unicode makes it a wide
        /// string. The bool result follows the same 4-byte BOOL rule as HSmpMSCPValidateInfo.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern bool HSmpMSCPValidateResponse(String pActionName, IntPtr CPResponse);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetTotalMatches(IntPtr pReponse, out int nTotalMatches);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectChildCount(IntPtr pReponse, int nObjectIndex, out int nChildCount);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectType(IntPtr pReponse, int nObjectIndex, ref IntPtr pObjType);

        /// <summary>
        /// Transport protocol, MIME type, size and resolution are all read per object and per
        /// resource index as native pointers.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectTransportProtocol(IntPtr pResponse, int nObjectIndex, int nResourceIndex, ref IntPtr pTransport);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectMimeType(IntPtr pResponse, int nObjectIndex, int nResourceIndex, ref IntPtr pMimeType);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectSize(IntPtr pResponse, int nObjectIndex, int nResourceIndex, ref IntPtr pObjSize);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectResolution(IntPtr pResponse, int nObjectIndex, int nResourceIndex, ref IntPtr pObjResolution);

        /// <summary>
        /// Duration is the one per-resource value here that comes back as an int rather than a
        /// pointer.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectDuration(IntPtr pResponse, int nObjectIndex, int nResourceIndex, out int unDuration);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPCRGetNumberReturned(IntPtr pResponse, out int nNumberReturned);

        /// <summary>
        /// Sets three request fields in one call. Because pRequest is out, C# needs no initialized
        /// variable, and the native side writes the handle.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectIDParentIDTitle(out IntPtr pRequest,
                                                                                 [MarshalAs(UnmanagedType.LPWStr)] string pObjID,
                                                                                 [MarshalAs(UnmanagedType.LPWStr)] string pObjParentID,
                                                                                 [MarshalAs(UnmanagedType.LPWStr)] string pObjTitle);

        /// <summary>
        /// This setter and the next three each write a single field to a request handle passed as
        /// out.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectID(out IntPtr pRequest,
                                                                    [MarshalAs(UnmanagedType.LPWStr)] string pObjID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectParentID(out IntPtr pRequest,
                                                                           [MarshalAs(UnmanagedType.LPWStr)] string pObjParentID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectTitle(out IntPtr pRequest,
                                                                          [MarshalAs(UnmanagedType.LPWStr)] string pObjTitle);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectType(out IntPtr pRequest,
                                                                      [MarshalAs(UnmanagedType.LPWStr)] string pObjType);

        /// <summary>
        /// From here through HSmpMSCPRQSetObjectAdditionalProtocolInfo, the setters write to
        /// pResource rather than pRequest, which keeps resource handles apart from request handles.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectURI(out IntPtr pResource,
                                                                      [MarshalAs(UnmanagedType.LPWStr)] string pObjectURI);

        /// <summary>
        /// The method name is spelled exactly as the native export it binds to, because the name is
        /// the entry point.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSeTransportProtocol(out IntPtr pResource,
                                                                                [MarshalAs(UnmanagedType.LPWStr)] string pTransportProtocol);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectMimeType(out IntPtr pResource,
                                                                           [MarshalAs(UnmanagedType.LPWStr)]string pMimeType);

        /// <summary>
        /// Size is sent as a string, so a numeric size must be turned into text before the call.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectSize(out IntPtr pResource,
                                                                       [MarshalAs(UnmanagedType.LPWStr)] string ObjectSize);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectResolution(out IntPtr pResource,
                                                                             [MarshalAs(UnmanagedType.LPWStr)] string ObjectResolution);

        /// <summary>
        /// Duration is sent as an int, unlike size and resolution, which are strings.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectDuration(out IntPtr pResource,
                                                                          int nObjectDuration);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectAdditionalProtocolInfo(out IntPtr pResource,
                                                                                         [MarshalAs(UnmanagedType.LPWStr)] string pAdditionalProtocolInfo);


        /// <summary>
        /// pRequest is out while plstResource is ref, so the resource handle must already hold a
        /// value, such as one from the resource setters, when the call is made.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQAddObjectResource(out IntPtr pRequest, ref IntPtr plstResource);

        /// <summary>
        /// This is the only RQ setter that takes pRequest by ref, so the caller's current request
        /// handle is passed in rather than written fresh.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectNumberOfResources(ref IntPtr pRequest, int nNumberOfResource);

        /// <summary>
        /// Takes the request by ref and returns the metadata as an out string, so the same
        /// CoTaskMemFree rule as HSmpMSCPCRGetObjectAdditionalProtocolInfo applies to the native
        /// buffer.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMSCPRQGetAVTransportURIMetadata(ref IntPtr pRequest,  [MarshalAs(UnmanagedType.LPWStr)] out string pMetadata);

        /// <summary>
        /// Arguments bind by position: keyword sits between startIndex and count, unlike in
        /// SMPMSCPBrowse, and a call that swaps the two ints still compiles. The unannotated
        /// strings still go across as wide strings.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMSCPSearch(int nConnectionID,
                                                            string pUDN,
                                                            string pContainerID,
                                                            int startIndex,
                                                            string keyword,
                                                            int count,
                                                            int nActionID);

        /// <summary>
        /// Takes the same connection ID as SMPMSCPStart.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMSCPStop(int nConnectionID);

        /// <summary>
        /// Takes the same connection ID, and nothing here clears the caller's copy of it, so the
        /// int keeps its old value after this call.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMSCPTerminate(int nConnectionID);

    }
}
