/*
 * Declares static P/Invoke bindings into the native SMPMSCP.dll for a media server control point.
 * They cover lifecycle calls, actions such as browse, search, transfer, bookmark and object
 * creation, and accessors that read fields from native info, response and request handles or write
 * fields into them. SMPMSCPInitialize hands back a connection ID through its out parameter, and
 * every call with an nConnectionID parameter takes that integer. Handles travel as IntPtr, and
 * most read values come back as raw pointers through ref or out IntPtr parameters, so conversion
 * to managed data is left to the caller. All imports except the allocation call and the two
 * validation calls return an SMP_ERROR_CODE.
 */
using System;
using System.Runtime.InteropServices;

namespace AllShare.SMP.Native
{
    /// <summary>
    /// Has no access modifier, so the class is internal: its public static externs are callable
    /// only from within this assembly.
    /// </summary>
    class SMPmscp
    {
        /// <summary>
        /// Every DllImport here names this constant, so changing it retargets all bindings at once.
        /// The runtime resolves the library lazily on the first call to any import. A missing file
        /// therefore surfaces as a DllNotFoundException at that call, not when the class is loaded.
        /// </summary>
        private const string SMPMSCP_DLL_NAME = "SMPMSCP.dll";

        // imports

        #region Media Server Control Point API

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPInitialize(ref SMP_MSCP_INIT_T stSMPMRCPInit, out int pnConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceDescripPath);
        /// <summary>
        /// No EntryPoint is given on any import, so the native export looked up is the method name
        /// itself. Renaming a method changes which export is bound and raises
        /// EntryPointNotFoundException on its first call.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPStart(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string useragent);
        /// <summary>
        /// Takes the connection ID produced by SMPMSCPInitialize rather than a handle, like the
        /// other lifecycle calls.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPStop(int nConnectionID);
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPTerminate(int nConnectionID);

        /// <summary>
        /// Returns a raw pointer that the garbage collector does not track, so whatever it refers
        /// to stays allocated until native code frees it. It is the only import here that returns a
        /// handle directly instead of an error code.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern IntPtr HSmpMSCPAllocRequestResources();
        /// <summary>
        /// Receives a handle as a plain IntPtr. Nothing on the managed side clears the caller's
        /// variable afterwards, so the same value could still be passed to later calls.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPReleaseRequestResources(IntPtr pCPRequest);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPReleaseInfoResources(IntPtr pCPInfo);

        /// <summary>
        /// The parameter is named pCPInfo although the call releases response resources. Only the
        /// position and the pointer width matter to the marshaler, not the name.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPReleaseResponseResources(IntPtr pCPInfo);

        /// <summary>
        /// The URL arrives as a pointer written into the caller's variable, not as a string. The
        /// marshaler does no text conversion on a ref IntPtr, so the caller must read the
        /// characters it points to.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDeviceManufacturerURL(IntPtr pResponse, ref IntPtr pDeviceManufacturerURL);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDeviceModelURL(IntPtr pResponse, ref IntPtr pDeviceModelURL);

        /// <summary>
        /// A bool return with no MarshalAs is marshaled as a four-byte Win32 BOOL. Any nonzero
        /// native result becomes true.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern bool HSmpMSCPValidateInfo([MarshalAs(UnmanagedType.LPWStr)] string actionName, IntPtr CPInfo);

        /// <summary>
        /// C# requires a ref argument to be definitely assigned before the call, so callers must
        /// initialise output first, typically to IntPtr.Zero. The native side may then overwrite
        /// it.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPDIGetDeviceUDN(IntPtr pInfo, ref IntPtr output);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPDIGetServiceType(IntPtr pInfo, ref IntPtr output);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPEIGetDeviceUDN(IntPtr pInfo, ref IntPtr output);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPEIGetServiceType(IntPtr pInfo, ref IntPtr output);

        /// <summary>
        /// Returns two pointers for one state variable, selected by nIndex. The name and value come
        /// back in separate ref slots, so both must be read from the same call.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPEIGetStateVariable(IntPtr pInfo, int nIndex, ref IntPtr pStateVarName, ref IntPtr pStateVarVal);

        /// <summary>
        /// Uses out int, so the command ID is copied back as a plain integer with no pointer to
        /// dereference.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetCommandID(IntPtr pReponse, out int nCommandID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetErrorDescription(IntPtr pReponse, ref IntPtr pErrorDescription);

        /// <summary>
        /// The count written here is the natural bound for the nObjectIndex argument of the
        /// per-object accessors that follow on the same response handle.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetNumberOfObjects(IntPtr pReponse, out int nNumberOfObject);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectID(IntPtr pReponse, int nObjectIndex, ref IntPtr pObjID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetBrowseResponse(IntPtr pReponse, int nObjectIndex, ref IntPtr pBrowseResponse);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectTitle(IntPtr pReponse, int nObjectIndex, ref IntPtr pObjTitle);

        /// <summary>
        /// Reports how many resources one object has. That count bounds nResourceIndex in the
        /// two-index accessors, such as HSmpMSCPCRGetObjectURI, for the same nObjectIndex.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectNumberOfResources(IntPtr pReponse, int nObjectIndex, out int nNumberOfResource);

        /// <summary>
        /// Addresses a resource by object index first and resource index second. Swapping the two
        /// int arguments would still compile and silently read a different entry.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectURI(IntPtr pReponse, int nObjectIndex, int nResourceIndex, ref IntPtr pObjectURI);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectImportURI(IntPtr pReponse, int nObjectIndex, int nResourceIndex, ref IntPtr pObjectImportURI);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectAdditionalProtocolInfo(IntPtr pReponse, int nObjectIndex, int nResourceIndex, ref IntPtr pObjProtoInfo);

        /// <summary>
        /// The transfer ID comes back as a pointer, while SMPMSCPStopTransfer and
        /// SMPMSCPGetTransferProgress take it as a string. The caller converts between the two
        /// forms.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetTransferID(IntPtr pReponse, ref IntPtr pTransferID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetTransferStatus(IntPtr pReponse, ref IntPtr pTransferStatus);

        /// <summary>
        /// Length and total are returned through ref IntPtr rather than out int, so the numbers
        /// reach the caller only as pointers to native data.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetTransferLength(IntPtr pReponse, ref IntPtr pTransferLength);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetTransferTotal(IntPtr pReponse, ref IntPtr pTransferTotal);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetSearchCaps(IntPtr pReponse, ref IntPtr pSearchCaps);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetSortCaps(IntPtr pReponse, ref IntPtr pSortCaps);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetSystemUpdateID(IntPtr pReponse, ref IntPtr pSystemUpdateID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPEIGetExceptionType(IntPtr pInfo, ref IntPtr pExceptioinType);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPEIGetExceptionValue(IntPtr pInfo, ref IntPtr pExceptionValue);

        /// <summary>
        /// The argument count is delivered through out int, so no prior assignment of the caller's
        /// variable is needed.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPEIGetNumOfArgument(IntPtr pInfo, out int NumOfArgument);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPDIGetDeviceName(IntPtr pInfo, ref IntPtr pDeviceName);

        /// <summary>
        /// The action name is declared as String without MarshalAs. The class-level CharSet.Unicode
        /// still marshals it as a null-terminated UTF-16 string, the same as the explicitly
        /// attributed parameters.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern bool HSmpMSCPValidateResponse(String pActionName, IntPtr CPResponse);

        /// <summary>
        /// Total matches and, at HSmpMSCPCRGetNumberReturned, the number returned are both written
        /// as plain integers on the same response handle.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetTotalMatches(IntPtr pReponse, out int nTotalMatches);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectChildCount(IntPtr pReponse, int nObjectIndex, out int nChildCount);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectType(IntPtr pReponse, int nObjectIndex, ref IntPtr pObjType);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectTransportProtocol(IntPtr pResponse, int nObjectIndex, int nResourceIndex, ref IntPtr pTransport);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectMimeType(IntPtr pResponse, int nObjectIndex, int nResourceIndex, ref IntPtr pMimeType);

        /// <summary>
        /// Object size is returned as a pointer, and HSmpMSCPRQSetObjectSize takes it as a string.
        /// Neither direction uses a numeric type for size.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectSize(IntPtr pResponse, int nObjectIndex, int nResourceIndex, ref IntPtr pObjSize);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectResolution(IntPtr pResponse, int nObjectIndex, int nResourceIndex, ref IntPtr pObjResolution);

        /// <summary>
        /// Duration is the one per-resource accessor returning a plain int through out.
        /// HSmpMSCPRQSetObjectDuration likewise takes an int.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectDuration(IntPtr pResponse, int nObjectIndex, int nResourceIndex, out int unDuration);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetNumberReturned(IntPtr pResponse, out int nNumberReturned);

        /// <summary>
        /// The three strings bind positionally as ID, parent ID and title. Passing them in another
        /// order compiles but stores the values in the wrong fields.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectIDParentIDTitle(IntPtr pRequest, [MarshalAs(UnmanagedType.LPWStr)] string pObjID, [MarshalAs(UnmanagedType.LPWStr)] string pObjParentID, [MarshalAs(UnmanagedType.LPWStr)] string pObjTitle);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectID(IntPtr pRequest, [MarshalAs(UnmanagedType.LPWStr)] string pObjID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectParentID(IntPtr pRequest, [MarshalAs(UnmanagedType.LPWStr)] string pObjParentID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectTitle(IntPtr pRequest, [MarshalAs(UnmanagedType.LPWStr)] string pObjTitle);

        /// <summary>
        /// Unlike its neighbouring setters, this one carries the CR infix and a parameter named
        /// plstObject. The export is bound by exactly this spelling.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRSetObjectDate(IntPtr plstObject, [MarshalAs(UnmanagedType.LPWStr)] string pObjDate);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectType(IntPtr pRequest, [MarshalAs(UnmanagedType.LPWStr)] string pObjType);

        /// <summary>
        /// The setters from here on take a parameter named pResource instead of pRequest, though
        /// the marshaler treats both as the same pointer-sized value.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectURI(IntPtr pResource, [MarshalAs(UnmanagedType.LPWStr)] string pObjectURI);

        /// <summary>
        /// The export is bound by the method name exactly as spelled here, so the spelling must
        /// stay as it is to keep resolving.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSeTransportProtocol(IntPtr pResource, [MarshalAs(UnmanagedType.LPWStr)] string pTransportProtocol);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectMimeType(IntPtr pResource, [MarshalAs(UnmanagedType.LPWStr)] string pMimeType);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectSize(IntPtr pResource, [MarshalAs(UnmanagedType.LPWStr)] string ObjectSize);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectResolution(IntPtr pResource, [MarshalAs(UnmanagedType.LPWStr)] string ObjectResolution);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectDuration(IntPtr pResource, int nObjectDuration);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectAdditionalProtocolInfo(IntPtr pResource, [MarshalAs(UnmanagedType.LPWStr)] string pAdditionalProtocolInfo);

        /// <summary>
        /// Takes two native pointers. The managed side does nothing to keep either one alive or
        /// valid beyond what the caller arranges.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQAddObjectResource(IntPtr pRequest, IntPtr plstResource);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQSetObjectNumberOfResources(IntPtr pRequest, int nNumberOfResource);

        /// <summary>
        /// Uses out, so the caller's variable need not be assigned beforehand, and the metadata
        /// comes back as a pointer.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPRQGetAVTransportURIMetadata(IntPtr pRequest, out IntPtr pMetadata);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectThumbnailURI(IntPtr pReponse, int nObjectIndex, ref IntPtr pthumbNailURI);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectAlbum(IntPtr pReponse, int nObjectIndex, ref IntPtr pObjAlbum);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectGenre(IntPtr pReponse, int nObjectIndex, ref IntPtr pObjGenre);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectCreationDate(IntPtr pReponse, int nObjectIndex, ref IntPtr pCreationDate);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectDate(IntPtr pReponse, int nObjectIndex, ref IntPtr pObjDate);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectArtist(IntPtr pReponse, int nObjectIndex, ref IntPtr pObjArtist);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectSECDCMInfo(IntPtr pReponse, int nObjectIndex, ref IntPtr pSECDCMInfo);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectSECMTAmetainfo(IntPtr pReponse, int nObjectIndex, ref IntPtr pSECMTAmetaInfo);

        /// <summary>
        /// The UDN string has no MarshalAs, but CharSet.Unicode still passes it as UTF-16.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPSubscribeDevice(int nConnectionID, string pUDN);

        // Method
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPBrowse(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)]string pUDN, [MarshalAs(UnmanagedType.LPWStr)]string pObjectId, int startIndex, int count, int nActionID);

        /// <summary>
        /// The native parameters are matched by position: startIndex precedes keyword and count
        /// follows it. This order differs from SMPMSCPBrowse, where startIndex and count are
        /// adjacent.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPSearch(int nConnectionID, string pUDN, string pContainerID, int startIndex, string keyword, int count, int nActionID);

        /// <summary>
        /// Reports the source object information through an out pointer and takes an nActionId
        /// alongside the connection ID.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPStartCopyToLocalDMS(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string pDestDMSUDN, [MarshalAs(UnmanagedType.LPWStr)] string pDestContainerID, out IntPtr pSrcObjectInfo, int nActionId);

        /// <summary>
        /// Same shape as the local copy call, with an extra source UDN ahead of the destination
        /// UDN. Both are strings of the same type, so their order is not checked at compile time.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPStartCopyToRemoteDMS(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string pSourceDMSUDN, [MarshalAs(UnmanagedType.LPWStr)] string pDestDMSUDN, [MarshalAs(UnmanagedType.LPWStr)] string pDestContainerID, out IntPtr pSrcObjectInfo, int nActionId);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPStopTransfer(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string pUDN, [MarshalAs(UnmanagedType.LPWStr)] string pTransferId, int nActionId);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPGetTransferProgress(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string pUDN, [MarshalAs(UnmanagedType.LPWStr)] string pTransferId, int nActionId);

        /// <summary>
        /// Writes a list pointer through out rather than returning it. The response accessors such
        /// as HSmpMSCPCRGetDeviceName read from a pointer of this kind.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPGetDeviceInfo(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string pUDN, out IntPtr pOutParamList);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDeviceName(IntPtr pResponse, ref IntPtr pDeviceName);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDeviceIPAddress(IntPtr pResponse, ref IntPtr pDeviceIPAddress);

        /// <summary>
        /// The port comes back as a pointer, not an integer, so the caller must convert whatever it
        /// points to.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDevicePort(IntPtr pResponse, ref IntPtr pPort);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDeviceUDN(IntPtr pResponse, ref IntPtr pDeviceUDN);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDeviceManufacturer(IntPtr pResponse, ref IntPtr pDeviceManufacturer);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDeviceModelName(IntPtr pResponse, ref IntPtr pDeviceModelName);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDeviceModelNumber(IntPtr pResponse, ref IntPtr pDeviceModelNumber);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDeviceSerialNumber(IntPtr pResponse, ref IntPtr pDeviceSerialNumber);

        /// <summary>
        /// The icon count written here bounds nIdex in HSmpMSCPCRGetDeviceIconInfo on the same
        /// response handle.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetNumOfDeviceIcons(IntPtr pResponse, out int pNumberOfIcons);

        /// <summary>
        /// Returns five separate pointers for one icon in a single call, with width, height and
        /// depth delivered as pointers rather than numbers. All five ref arguments must be assigned
        /// before the call.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetDeviceIconInfo(IntPtr pResponse, int nIdex, ref IntPtr pMimeType, ref IntPtr pIconWidth, ref IntPtr pIconHeight, ref IntPtr pIconDepth, ref IntPtr pIconUrl);

        /// <summary>
        /// Takes only the connection ID and returns just an error code, so any results must arrive
        /// by other means.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPRescanNetwork(int nConnectionID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPCRGetObjectRefID(IntPtr pReponse, int nObjectIndex, ref IntPtr pRefID);

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPDIGetDeviceIP(IntPtr pInfo, ref IntPtr pDeviceIP);

        /// <summary>
        /// The export is bound by the method name exactly as spelled. The four strings bind
        /// positionally as UDN, title, protocol info and parameter.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPPACreatObject(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string pUDN, [MarshalAs(UnmanagedType.LPWStr)] string pTitle, [MarshalAs(UnmanagedType.LPWStr)] string protocolInfo, [MarshalAs(UnmanagedType.LPWStr)] string pnParam, int nActionId);

        #endregion

        #region Media Server Content API

        /// <summary>
        /// The three calls in this region take no arguments at all, so callers cannot direct them
        /// at a particular connection ID.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMscpCAInitialize();

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMscpCATerminate();

        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMscpCARescan();

        /// <summary>
        /// Combines a connection ID and a device UDN with a ref IntPtr output, so the XML text
        /// reaches the caller only as a pointer.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPGetDeviceDescriptionXML(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceUDN, ref IntPtr pDescriptionXML);

        #endregion

        /// <summary>
        /// The UDN is declared without MarshalAs but is still sent as UTF-16 under CharSet.Unicode.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPGetSystemUpdateID(int nConnectionID, string pUDN, int nActionID);

        /// <summary>
        /// The category type, ID and position are plain ints, while the object ID is a string.
        /// Arguments are matched purely by position, so the int parameters must stay in this order.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPX_SetBookmark(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string pUDN, int pCategoryType, int pRid, [MarshalAs(UnmanagedType.LPWStr)] string pOid, int PosSecond, int nActionId);

        /// <summary>
        /// Like the other accessors with a DI infix, this reads from an info handle and writes its
        /// result through ref IntPtr.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMSCPDIGetDescURL(IntPtr pInfo, ref IntPtr output);

        /// <summary>
        /// Both tag values are plain strings marshaled as UTF-16. Passing current and new in
        /// swapped order compiles but inverts the update.
        /// </summary>
        [DllImport(SMPMSCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMSCPUpdateObject(int nConnectionID, string pUDN, string pObjectID, string currentTagValue, string newTagValue, int nActionID);
    }
}
