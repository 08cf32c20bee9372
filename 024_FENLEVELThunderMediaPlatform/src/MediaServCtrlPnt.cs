using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using FENLEVEL.Thunder.MediaPlatform.Native;

namespace FENLEVEL.Thunder.MediaPlatform
{
    /// <summary>
    /// Media server control point
    /// </summary>
    public class MediaServCtrlPnt : IDisposable
    {
        #region Interval the class of events (Event) and delegate (Delegate)

        /// <summary>
        /// When the media discover a new server event occurs
        /// </summary>
        public event MediaServerAdded OnMediaServerAdded;

        /// <summary>
        /// When the media server removed event occurs
        /// </summary>
        public event MediaServerRemoved OnMediaServerRemoved;

        /// <summary>
        /// Call back events that are generated when the browse command
        /// </summary>
        public event BrowseComplete OnBrowseCompleted;
        #endregion

        #region internal 
        /// <summary>
        /// Static so the callback delegates stored in it stay reachable for the life of the process
        /// while the native library may call them.
        /// </summary>
        private static SMP_MSCP_INIT_T stMSCPInit = new SMP_MSCP_INIT_T();
        private static int gnMSCPProfileID = new int();
        /// <summary>
        /// This is the count of valid entries in SMPDMSStruct and also the index of the next free
        /// slot.
        /// </summary>
        private static int gnDMSIndex = 0;
        /// <summary>
        /// Fixed table of 40 discovered servers. Slots 0 to gnDMSIndex - 1 are in use; slots beyond
        /// that hold default values.
        /// </summary>
        private static SMPDMSList[] SMPDMSStruct = new SMPDMSList[40];
        private static BROWSE_INFO[] currentBrowseInfo = null;
        private static string gBrowseRequestID = null;
        private static int currTotalMatchedCount = 0;
        internal void MSCPIntit()
        {
            string currpath = Environment.CurrentDirectory;
            currpath += ".\\config\\DMC\\MSCP\\xml";
            // All four callbacks are assigned before SMPMSCPInitialize, which receives the struct
            // by reference.
            stMSCPInit.fnException = new SMPMSCPExceptionCallback(MSCPExceptionNotification);
            stMSCPInit.fnDeviceNotify = new SMPMSCPDeviceInfoNotificationCallback(MSCPDeviceInfoNotification);
            stMSCPInit.fnEventNotify = new SMPMSCPDeviceStatusNotificationCallback(MSCPDeviceStatusNotificationCallback);
            stMSCPInit.fnCommandResponse = new SMPMSCPCommandResponseCallback(MSCPDeviceCommandResponseCallback);
            // The profile ID comes out of initialization, and Start and Stop need it.
            SMPmscp.SMPMSCPInitialize(ref stMSCPInit, out gnMSCPProfileID, currpath);
            SMPmscp.SMPMSCPStart(gnMSCPProfileID);
        }
        internal void MSCPTerminate()
        {
            // The profile is stopped before it is terminated, matching the order used in Dispose.
            SMPmscp.SMPMSCPStop(gnMSCPProfileID);
            SMPmscp.SMPMSCPTerminate(gnMSCPProfileID);
        }
        /// <summary>
        /// Returns index of SMPstatic structure used to search the device list that was configured
        /// </summary>
        /// <returns></returns>
        internal int getDMSIndex()
        {
            // Valid indices for getSMPDMSList run from 0 to this value minus 1.
            return gnDMSIndex;
        }

        internal string getBrowseRequestID()
        {
            return gBrowseRequestID;
        }

        /// <summary>
        /// Get the Media server control point profile ID
        /// </summary>
        /// <returns>Profile ID</returns>
        internal int getMSCPProfileID()
        {
            return gnMSCPProfileID;
        }

        /// <summary>
        /// Retrive the DMS structure that contains the information of connected DMS such as Friendly Name and UDN
        /// </summary>
        /// <param name="index">Index of the connected DMS searched. Please use the function getDMSIndex()</param>
        /// <returns>SMPDMSList structure</returns>
        internal SMPDMSList getSMPDMSList(int index)
        {
            // An out-of-range index returns a default SMPDMSList instead of throwing. A slot at or
            // past getDMSIndex() also returns a default or cleared entry.
            if (index < 0 || index >= SMPDMSStruct.Length)
                return new SMPDMSList();
            else
                return SMPDMSStruct[index];
        }

        /// <summary>
        /// Set the object id of the current browsing request.
        /// </summary>
        /// <param name="objId"></param>
        internal void setBrowseRequestId(string objId)
        {
            // Read when a browse or search response is processed, not when the request is sent.
            // Call this before the matching response comes back.
            gBrowseRequestID = objId;
        }

        /// <summary>
        /// Get metadata information based on the result of last browse and search method
        /// </summary>
        /// <param name="index"> Please use the function getBrowseInfoCount function to set the correct index probably used in For statement.</param>
        /// <returns>BROWSE_INFO structure that contains information of browsed or searched contents such as title, URI, etc. </returns>
        internal BROWSE_INFO GetBrowseInfo(int index)
        {
            // currentBrowseInfo stays null until a browse or search response has been handled, so
            // this method requires such a response first. Entries past the objects actually
            // returned are default values.
            if (index < 0 || index >= currentBrowseInfo.Length)
                return new BROWSE_INFO();
            else
                return currentBrowseInfo[index];
        }

        /// <summary>
        /// add a UPnP structure to return a new UPnP structure: objectID, objectParentID, and is requested only for the title
        /// </summary>
        /// <param name="pRequest">request to be generated</param>
        /// <param name="pObjID">object ID</param>
        /// <param name="pObjParentID">object parent ID</param>
        /// <param name="pObjTitle">object title</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTIDPARENTIDTITLE(out System.IntPtr pRequest, System.String pObjID, System.String pObjParentID, System.String pObjTitle)
        {
            // This wrapper and the setters below return the native error code unchanged; the out
            // handle is written by the native call.
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectIDParentIDTitle(out pRequest, pObjID, pObjParentID, pObjTitle);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only object ID.
        /// </summary>
        /// <param name="pRequest">request to be generated</param>
        /// <param name="pObjID">object ID</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTID(out System.IntPtr pRequest, System.String pObjID)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectID(out pRequest, pObjID);

            return nResult;
        }

        /// <summary>
        /// UPnP structure request and returns only the parent ID
        /// </summary>
        /// <param name="pRequest">request to be generated</param>
        /// <param name="pObjParentID">object parent ID</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTPARENTID(out System.IntPtr pRequest, System.String pObjParentID)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectParentID(out pRequest, pObjParentID);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only objectID.
        /// </summary>
        /// <param name="pRequest">request to be generated</param>
        /// <param name="pObjTitle">Object title</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTTITLE(out System.IntPtr pRequest, System.String pObjTitle)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectTitle(out pRequest, pObjTitle);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only objectID.
        /// </summary>
        /// <param name="pRequest">request to be generated</param>
        /// <param name="pObjType">Object type</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTTYPE(out System.IntPtr pRequest, System.String pObjType)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectType(out pRequest, pObjType);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only objectID.
        /// </summary>
        /// <param name="pResource">resouce to be generated</param>
        /// <param name="pObjectURI">creating the object URI to be set up</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTURI(out System.IntPtr pResource, System.String pObjectURI)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectURI(out pResource, pObjectURI);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only objec.
        /// </summary>
        /// <param name="pResource">resouce to be generated</param>
        /// <param name="pTransportProtocol">primitive transfer protocol to be set</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_TRANSPORTPROTOCOL(out System.IntPtr pResource, System.String pTransportProtocol)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSeTransportProtocol(out pResource, pTransportProtocol);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only objectID.
        /// </summary>
        /// <param name="pResource">resouce to be generated</param>
        /// <param name="pMimeType">creating the object Mime type to be set up</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTMIMETYPE(out System.IntPtr pResource, System.String pMimeType)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectMimeType(out pResource, pMimeType);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only objectID.
        /// </summary>
        /// <param name="pResource">resouce to be generated</param>
        /// <param name="ObjectSize">creating the object size to be set up</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTSIZE(out System.IntPtr pResource, System.String ObjectSize)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectSize(out pResource, ObjectSize);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only objectID.
        /// </summary>
        /// <param name="pResource">resouce to be generated</param>
        /// <param name="ObjectResolution">creating the object resolution to be set up</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTRESOLUTION(out System.IntPtr pResource, System.String ObjectResolution)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectResolution(out pResource, ObjectResolution);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only objectID.
        /// </summary>
        /// <param name="pResource">resouce to be generated</param>
        /// <param name="nObjectDuration">creating the object duration to be set up</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTDURATION(out System.IntPtr pResource, System.Int32 nObjectDuration)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectDuration(out pResource, nObjectDuration);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only objectID.
        /// </summary>
        /// <param name="pResource">resouce to be generated</param>
        /// <param name="pAdditionalProtocolInfo">creating the object additional protocol info to be set up</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTADDITIONALPROTOCOLINFO(out System.IntPtr pResource, System.String pAdditionalProtocolInfo)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQSetObjectAdditionalProtocolInfo(out pResource, pAdditionalProtocolInfo);

            return nResult;
        }
        /// <summary>
        /// UPnP structure request and returns only objectID
        /// </summary>
        /// <param name="pRequest">request to be generated</param>
        /// <param name="plstResource">resource to be added</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_ADD_OBJECTRESOURCE(out System.IntPtr pRequest, ref System.IntPtr plstResource)
        {
            // plstResource is passed by reference, so the native call may replace the caller's
            // handle.
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQAddObjectResource(out pRequest, ref plstResource);

            return nResult;
        }

        /// <summary>
        /// add a structure to return a new UPnP structure that requested only objectID.
        /// </summary>
        /// <param name="pRequest">request to be generated</param>
        /// <param name="nNumberOfResource">Numbers of resource to be set up </param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SET_OBJECTNUMBEROFRESOURCE(ref System.IntPtr pRequest, System.Int32 nNumberOfResource)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            // pRequest is passed by reference and refers to a request built by the setters above.
            nResult = SMPmscp.HSmpMSCPRQSetObjectNumberOfResources(ref pRequest, nNumberOfResource);

            return nResult;
        }

        /// <summary>
        /// returns the objectID string value that are all requested through AVTranportURIMetadata
        /// </summary>
        /// <param name="pRequest">request to be generated</param>
        /// <param name="pMetadata">string value that are requested</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_GET_AVTRANSPORTURIMETADATA(ref System.IntPtr pRequest, out System.String pMetadata)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.HSmpMSCPRQGetAVTransportURIMetadata(ref pRequest, out pMetadata);
            return nResult;
        }

        /// <summary>
        /// Search content based on the criteria. 
        /// </summary>
        /// <param name="nConnectionID">Profile ID</param>
        /// <param name="pUDN">UDN of the device which is located</param>
        /// <param name="pContainerID">ID of container or Item</param>
        /// <param name="startIndex"> The index of the contents that you want to browse from the root</param>
        /// <param name="keyword">Keyword which you want to search.</param>
        /// <param name="count">Numbers of contents that you want to browse or search at once</param>
        /// <param name="nActionID">Identifier of each transaction between a CP and the device</param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MSCP_SEARCH(Int32 nConnectionID, System.String pUDN, System.String pContainerID, Int32 startIndex, System.String keyword, Int32 count, Int32 nActionID)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            nResult = SMPmscp.SMPMSCPSearch(nConnectionID, pUDN, pContainerID, startIndex, keyword, count, nActionID);

            return nResult;
        }

        /// <summary>
        /// is the selected CDS device event subscription.
        /// </summary>
        /// <param name="pUDN">UDN of selected to subscribe</param>
        /// <returns>error code</returns>
        internal SMP_ERROR_CODE MSCP_SUBSCRIBE_DEVICE(System.String pUDN)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            // Uses the profile ID from MSCPIntit, so that method must run first.
            nResult = SMPmscp.SMPMSCPSubscribeDevice(gnMSCPProfileID, pUDN);

            return nResult;
        }

        /// <summary>
        /// plays a role of searching for contents based on the criteria
        /// </summary>
        /// <param name="pUDN">UDN of the device which is located</param>
        /// <param name="pObjectId">ID of container or Item</param>
        /// <param name="startIndex">The index of the contents that you want to browse from the root</param>
        /// <param name="count">Numbers of contents that you want to browse or search at once</param>
        /// <param name="nActionID">Identifier of each transaction between a CP and the device </param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MSCP_BROWSE(System.String pUDN, System.String pObjectId, Int32 startIndex, Int32 count, Int32 nActionID)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;

            // The action ID passed here comes back in the command response.
            nResult = SMPmscp.SMPMSCPBrowse(gnMSCPProfileID, pUDN, pObjectId, startIndex, count, nActionID);

            return nResult;
        }

        /// <summary>
        /// Callback function is used to handle the exceptions. Please refer to the SMPMSCPExceptionCallback in the SMP library reference document 
        /// </summary>
        /// <param name="nProfileID">Profile ID</param>
        /// <param name="pParamList">Exception information. Please refer to the SMP_MSCP_EXCEPTION_INFO_T in the SMP library reference document</param>
        internal void MSCPExceptionNotification(int nProfileID, IntPtr pParamList)
        {
            IntPtr pExceptionType = IntPtr.Zero;
            IntPtr pExceptionValue = IntPtr.Zero;

            SMPmscp.HSmpMSCPEIGetExceptionType(pParamList, ref pExceptionType);
            SMPmscp.HSmpMSCPEIGetExceptionValue(pParamList, ref pExceptionValue);
        }

        /// <summary>
        /// When the media server is connected by the network, the SMP will send this information to the function that has been registered for.
        /// </summary>
        /// <param name="nConnectionID">Connection ID</param>
        /// <param name="pEventType">The type of the event such as device added and removed</param>
        /// <param name="nErr">The information of error code when any error has occurred</param>
        /// <param name="pDeviceInfo">HSmpMSCPDeviceInfo type which contains the device information. Please the document to refer to the device info.</param>
        internal void MSCPDeviceInfoNotification(System.Int32 nConnectionID, System.String pEventType, SMP_ERROR_CODE nErr, IntPtr pDeviceInfo)
        {
            IntPtr pFriendlyName = IntPtr.Zero;
            IntPtr pDeviceUDN = IntPtr.Zero;
            string FriendlyName, DeviceUDN;
            if (pEventType == null)
                return;
            else if (pEventType.CompareTo("DEVICE_ADDED") == 0)
            {
                SMPmscp.HSmpMSCPDIGetDeviceName(pDeviceInfo, ref pFriendlyName);
                SMPmscp.HSmpMSCPEIGetDeviceUDN(pDeviceInfo, ref pDeviceUDN);
                FriendlyName = Marshal.PtrToStringUni(pFriendlyName);
                DeviceUDN = Marshal.PtrToStringUni(pDeviceUDN);
                Console.WriteLine("DMS Added!! Friendly Name : " + FriendlyName + "\n");
                // The table holds at most 40 servers. Later additions are dropped without notice,
                // and there is no check for a UDN that is already listed.
                if (gnDMSIndex < SMPDMSStruct.Length)
                {
                    SMPDMSStruct[gnDMSIndex].friendlyName = FriendlyName;
                    SMPDMSStruct[gnDMSIndex].deviceUDN = DeviceUDN;
                    ++gnDMSIndex;
                }
            }
            else if (pEventType.CompareTo("DEVICE_REMOVED") == 0)
            {
                SMPmscp.HSmpMSCPDIGetDeviceName(pDeviceInfo, ref pFriendlyName);
                SMPmscp.HSmpMSCPEIGetDeviceUDN(pDeviceInfo, ref pDeviceUDN);
                FriendlyName = Marshal.PtrToStringUni(pFriendlyName);
                DeviceUDN = Marshal.PtrToStringUni(pDeviceUDN);
                Console.WriteLine("DMS Added!! Friendly Name : " + FriendlyName + "\n");
                // Removal shifts every later entry down by one, so the valid devices stay
                // contiguous in slots 0 to gnDMSIndex - 1. The vacated last slot is then reset to
                // a default SMPDMSList.
                for (int i = 0; i < gnDMSIndex; i++)
                {
                    // C# == on strings compares values, so entries are matched by UDN text rather
                    // than by reference.
                    if (DeviceUDN == SMPDMSStruct[i].deviceUDN)
                    {
                        for (int j = i; j < gnDMSIndex - 1; j++)
                        {
                            SMPDMSStruct[j] = SMPDMSStruct[j + 1];
                        }
                        SMPDMSStruct[gnDMSIndex - 1] = new SMPDMSList();
                        --gnDMSIndex;
                    }
                }
            }
        }

        /// <summary>
        /// If the device provides the vendor specific event to the CP, SMP sends the information through this callback function.
        /// </summary>
        /// <param name="nConnectionID">Connection ID</param>
        /// <param name="nErr">The information of error code when any error has occurred</param>
        /// <param name="pEvent">SMP_MSCP_EVENT_NOTIFICATION_RESULT_T type. Please refer to the SMP library reference document.</param>
        internal void MSCPDeviceStatusNotificationCallback(System.Int32 nConnectionID, SMP_ERROR_CODE nErr, IntPtr pEvent)
        {
            IntPtr pDeviceUDN = IntPtr.Zero;
            IntPtr pSvcType = IntPtr.Zero;

            IntPtr pName = IntPtr.Zero;
            IntPtr pValue = IntPtr.Zero;
            int nArg = 0;

            // Events that fail validation are dropped before any field is read.
            if (SMPmscp.HSmpMSCPValidateInfo("STATUS_NOFITICATION", pEvent) == false)
                return;

            SMPmscp.HSmpMSCPEIGetDeviceUDN(pEvent, ref pDeviceUDN);
            SMPmscp.HSmpMSCPEIGetServiceType(pEvent, ref pSvcType);
            SMPmscp.HSmpMSCPEIGetNumOfArgument(pEvent, out nArg);

            // State variables are fetched by zero-based index, unlike the one-based object indices
            // in the browse handlers.
            for (int i = 0; i < nArg; ++i)
            {
                SMPmscp.HSmpMSCPEIGetStateVariable(pEvent, i, ref pName, ref pValue);
            }
        }

        /// <summary>
        /// Callback function for response of Command sent by user
        /// </summary>
        /// <param name="nConnectionID">Connection ID</param>
        /// <param name="pActionName">Action name will be original UPnP Action name</param>
        /// <param name="nErr">The information of error code when any error has occurred</param>
        /// <param name="pCpResponse">Result parameter list</param>
        internal void MSCPDeviceCommandResponseCallback(System.Int32 nConnectionID, System.String pActionName, SMP_ERROR_CODE nErr, IntPtr pCpResponse)
        {
            if (nErr != SMP_ERROR_CODE.DERR_NO_ERROR)
            {
                IntPtr nErrorDescription = IntPtr.Zero;
                SMPmscp.HSmpMSCPCRGetErrorDescription(pCpResponse, ref nErrorDescription);
            }
            else if (pActionName.CompareTo("Browse") == 0)
            {
                // nErr is always DERR_NO_ERROR in this branch, since errors are handled above.
                MSCP_BROWSE_RESPONSE(nConnectionID, pActionName, nErr, pCpResponse);
                int nCommandID;
                SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out nCommandID);
            }
            else if (pActionName.CompareTo("Search") == 0)
            {
                MSCP_SEARCH_RESPONSE(nConnectionID, pActionName, nErr, pCpResponse);
                int nCommandID;
                SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out nCommandID);
            }
            else if (pActionName.CompareTo("CreateObject") == 0)
            {
                IntPtr nObjectID = IntPtr.Zero;
                IntPtr nObjectTitle = IntPtr.Zero;
                int nObjectIndex = 0;
                int nResouceNum = 0;
                IntPtr nObjectURI = IntPtr.Zero;
                IntPtr nImportURI = IntPtr.Zero;
                int nCommandID = 0;
                string pImportURI;
                SMPmscp.HSmpMSCPCRGetNumberOfObjects(pCpResponse, out nObjectIndex);
                SMPmscp.HSmpMSCPCRGetObjectID(pCpResponse, nObjectIndex, ref nObjectID);
                SMPmscp.HSmpMSCPCRGetObjectTitle(pCpResponse, nObjectIndex, ref nObjectTitle);
                SMPmscp.HSmpMSCPCRGetObjectNumberOfResources(pCpResponse, nObjectIndex, out nResouceNum);
                SMPmscp.HSmpMSCPCRGetObjectURI(pCpResponse, nObjectIndex, nResouceNum, ref nObjectURI);
                SMPmscp.HSmpMSCPCRGetObjectImportURI(pCpResponse, nObjectIndex, nResouceNum, ref nImportURI);
                SMPmscp.HSmpMSCPCRGetObjectAdditionalProtocolInfo(pCpResponse, nObjectIndex, nResouceNum, out pImportURI);
                SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out nCommandID);
            }
            else if (pActionName.CompareTo("DestroyObject") == 0)
            {
                return;
            }
            else if (pActionName.CompareTo("ImportResource") == 0)
            {
                IntPtr transferID = IntPtr.Zero;
                int nCommandID = 0;
                SMPmscp.HSmpMSCPCRGetTransferID(pCpResponse, ref transferID);
                SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out nCommandID);
            }
            else if (pActionName.CompareTo("StopTransfer") == 0)
            {
                return;
            }
            else if (pActionName.CompareTo("GetTransferProgress") == 0)
            {
                IntPtr transferStatus = IntPtr.Zero;
                IntPtr transferLength = IntPtr.Zero;
                IntPtr transferTotal = IntPtr.Zero;
                int nCommandID = 0;
                SMPmscp.HSmpMSCPCRGetTransferStatus(pCpResponse, ref transferStatus);
                SMPmscp.HSmpMSCPCRGetTransferLength(pCpResponse, ref transferLength);
                SMPmscp.HSmpMSCPCRGetTransferTotal(pCpResponse, ref transferTotal);
                SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out nCommandID);
            }
            else if (pActionName.CompareTo("DeleteResource") == 0)
            {
                return;
            }
            else if (pActionName.CompareTo("GetSearchCapabilities") == 0)
            {
                IntPtr nSearchCaps = IntPtr.Zero;
                int nCommandID;
                SMPmscp.HSmpMSCPCRGetSearchCaps(pCpResponse, ref nSearchCaps);
                SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out nCommandID);
            }
            else if (pActionName.CompareTo("GetSortCapabilities") == 0)
            {
                IntPtr nSearchCaps = IntPtr.Zero;
                int nCommandID;
                SMPmscp.HSmpMSCPCRGetSortCaps(pCpResponse, ref nSearchCaps);
                SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out nCommandID);
            }
            else if (pActionName.CompareTo("GetSystemUpdateID") == 0)
            {
                IntPtr nSysUpdateID = IntPtr.Zero;

                SMPmscp.HSmpMSCPCRGetSystemUpdateID(pCpResponse, ref nSysUpdateID);
            }
            else if (pActionName.CompareTo("StartCopyToLocalDMS") == 0 || pActionName.CompareTo("StartCopyToRemoteDMS") == 0)
            {
                IntPtr transferID = IntPtr.Zero;
                int nCommandID = 0;
                SMPmscp.HSmpMSCPCRGetTransferID(pCpResponse, ref transferID);
                SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out nCommandID);
            }
            else
            {
                Console.WriteLine("Invalid Action!!! ===> " + pActionName + "\n");
            }
        }

        /// <summary>
        /// Handles the result of a browse command
        /// </summary>
        /// <param name="nProfileID">Profile ID</param>
        /// <param name="pActionName">Action name will be original UPnP Action name</param>
        /// <param name="nErr">The information of error code when any error has occurred</param>
        /// <param name="pParamList">Result parameter list</param>
        internal static void MSCP_BROWSE_RESPONSE(int nProfileID, string pActionName, SMP_ERROR_CODE nErr, IntPtr pParamList)
        {
            // An invalid response leaves currentBrowseInfo and currTotalMatchedCount as they were
            // after the last valid response.
            if (SMPmscp.HSmpMSCPValidateResponse(pActionName, pParamList) == false)
                return;

            int nTotalMatches;
            int nNumberReturned;
            int nNumberOfObjects;
            SMPmscp.HSmpMSCPCRGetTotalMatches(pParamList, out nTotalMatches);

            // A static shared by every handler: each browse or search response replaces the
            // previous total.
            currTotalMatchedCount = nTotalMatches;

            SMPmscp.HSmpMSCPCRGetNumberReturned(pParamList, out nNumberReturned);
            SMPmscp.HSmpMSCPCRGetNumberOfObjects(pParamList, out nNumberOfObjects);

            // The array is sized to the larger of TotalMatches and the number of objects in this
            // response, and never below zero, so it can be longer than the part this loop fills.
            // For example, 250 total matches with 100 returned gives 250 entries: 0 to 99 are
            // filled and 100 to 249 keep their default value. Negative counts from the native side
            // clamp to an empty array.
            currentBrowseInfo = new BROWSE_INFO[Math.Max(Math.Max(currTotalMatchedCount, nNumberOfObjects), 0)];

            for (int nObjectIndex = 0; nObjectIndex < nNumberOfObjects; ++nObjectIndex)
            {
                BROWSE_INFO stBrowseInfo = new BROWSE_INFO();
                int nChildCount = 0;
                // The native accessors count objects from 1 while the managed arrays count from 0,
                // so every native call passes nObjectIndex + 1. The result is then stored at
                // nObjectIndex.
                SMPmscp.HSmpMSCPCRGetObjectChildCount(pParamList, nObjectIndex + 1, out nChildCount);

                stBrowseInfo.nChildCount = nChildCount;

                IntPtr pObjectType = IntPtr.Zero;        //ObjectType
                SMPmscp.HSmpMSCPCRGetObjectType(pParamList, nObjectIndex + 1, ref pObjectType);
                string strObjectType = Marshal.PtrToStringUni(pObjectType);
                if (strObjectType != null)
                {
                    // The numbers do not follow the order of the checks: VIDEO maps to 2 and AUDIO
                    // to 3. An unrecognized or null type string leaves nObjectType at its default
                    // of 0, which the switch prints as a container.
                    if (strObjectType.CompareTo("CONTAINER") == 0)
                        stBrowseInfo.nObjectType = 0; //CONTAINER
                    else if (strObjectType.CompareTo("IMAGE") == 0)
                        stBrowseInfo.nObjectType = 1; //IMAGE_STR
                    else if (strObjectType.CompareTo("AUDIO") == 0)
                        stBrowseInfo.nObjectType = 3; //AUDIO_STR
                    else if (strObjectType.CompareTo("VIDEO") == 0)
                        stBrowseInfo.nObjectType = 2; //VIDEO_STR
                    else if (strObjectType.CompareTo("UNKNOWN") == 0)
                        stBrowseInfo.nObjectType = 4; //UNKNOWN
                    else if (strObjectType.CompareTo("NOTSUPPORTED") == 0)
                        stBrowseInfo.nObjectType = 5; //NOTSUPPORTED    

                }

                IntPtr pObjectID = IntPtr.Zero;          //ObjectID
                SMPmscp.HSmpMSCPCRGetObjectID(pParamList, nObjectIndex + 1, ref pObjectID);
                stBrowseInfo.pObjectId = Marshal.PtrToStringUni(pObjectID);

                // The parent ID is not read from the response. It is whatever setBrowseRequestId
                // last stored, so it has to be set before the response arrives.
                stBrowseInfo.pObjectParentId = gBrowseRequestID;
                int nResouceNum;
                SMPmscp.HSmpMSCPCRGetObjectNumberOfResources(pParamList, nObjectIndex + 1, out nResouceNum);

                // When an object has no resources, plstURI is left unassigned and the printing
                // loop below does not index it.
                if (nResouceNum >= 1)
                {
                    stBrowseInfo.plstURI = new RESOURCE_INFO[nResouceNum];

                    for (int nResouceIndex = 0; nResouceIndex < nResouceNum; ++nResouceIndex)
                    {
                        //URI, Transport Protocol, Mimetype, Size, Resolution
                        IntPtr pObjecURI = IntPtr.Zero;              //ObjecURI
                        IntPtr pObjectTransportProtocol = IntPtr.Zero;  //TransportProtocol
                        IntPtr pObjectMimetype = IntPtr.Zero;                //Mimetype
                        IntPtr pObjectSize = IntPtr.Zero;                        //Size
                        IntPtr pObjectResolution = IntPtr.Zero;      //Resolution
                        string pObject4thField;
                        int pObjectDuration;
                        // Resources are also numbered from 1 on the native side, so nResouceIndex
                        // + 1 addresses the same resource that lands at plstURI[nResouceIndex].
                        SMPmscp.HSmpMSCPCRGetObjectURI(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjecURI);
                        SMPmscp.HSmpMSCPCRGetObjectTransportProtocol(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectTransportProtocol);
                        SMPmscp.HSmpMSCPCRGetObjectMimeType(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectMimetype);
                        SMPmscp.HSmpMSCPCRGetObjectSize(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectSize);
                        SMPmscp.HSmpMSCPCRGetObjectResolution(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectResolution);
                        SMPmscp.HSmpMSCPCRGetObjectAdditionalProtocolInfo(pParamList, nObjectIndex + 1, nResouceIndex + 1, out pObject4thField);
                        SMPmscp.HSmpMSCPCRGetObjectDuration(pParamList, nObjectIndex + 1, nResouceIndex + 1, out pObjectDuration);
                        // This is overwritten on every pass, so the object's duration ends up as
                        // that of its last resource.
                        stBrowseInfo.duration = pObjectDuration;
                        if (true)
                        {
                            RESOURCE_INFO stResource = new RESOURCE_INFO();


                            stResource.pURI = Marshal.PtrToStringUni(pObjecURI);
                            stResource.pTransport = Marshal.PtrToStringUni(pObjectTransportProtocol);
                            stResource.pMimetype = Marshal.PtrToStringUni(pObjectMimetype);
                            stResource.pSize = Marshal.PtrToStringUni(pObjectSize);
                            stResource.pResolution = Marshal.PtrToStringUni(pObjectResolution);
                            stResource.nDuration = pObjectDuration;
                            stResource.p4thField = pObject4thField;


                            stBrowseInfo.plstURI[nResouceIndex] = stResource;
                        }
                    }
                }


                string tempTitle = null;
                int indexofsrting;
                char[] cha = "'&amp".ToCharArray();
                IntPtr pObjectTitle = IntPtr.Zero;              //ObjectTitle
                SMPmscp.HSmpMSCPCRGetObjectTitle(pParamList, nObjectIndex + 1, ref pObjectTitle);
                string Titlestring = Marshal.PtrToStringUni(pObjectTitle);

                indexofsrting = Titlestring.IndexOfAny(cha);

                if (indexofsrting != -1)
                {
                    Titlestring.Remove(indexofsrting);
                }
                tempTitle = Titlestring;
                stBrowseInfo.pTitle = tempTitle;


                int nType = stBrowseInfo.nObjectType;
                // NOTSUPPORTED (5) and any other value outside 0 to 3 are folded into 4, so they
                // print as items. Only the printing is affected; the stored nObjectType keeps its
                // original value.
                if(nType < 0 || nType > 3) nType = 4;     
                switch (nType)
                { 
                    case 0:        //CONTAINER             
                        Console.WriteLine("[" + nObjectIndex + "] " + tempTitle + " : Container Type");
                        break;
                    case 1:       //IMAGE
                    case 2:       //VIDEO
                    case 3:       //AUDIO
                    case 4:       //Unknown

                        Console.WriteLine("[" + nObjectIndex + "] " + tempTitle + " : Item Type");
                        // nResouceNum bounds this loop, so for an object with no resources plstURI
                        // is never touched.
                        for (int j = 0; j < nResouceNum; j++)
                        {
                            Console.WriteLine("   Resource Info <URI> : " + stBrowseInfo.plstURI[j].pURI);
                            Console.WriteLine("   Resource Info <MimeType> : " + stBrowseInfo.plstURI[j].pMimetype);
                            Console.WriteLine("   Resource Info <4thField> : " + stBrowseInfo.plstURI[j].p4thField);
                            Console.WriteLine("   Resource Info <Size> : " + stBrowseInfo.plstURI[j].pSize);
                            Console.WriteLine("   Resource Info <Resolution> : " + stBrowseInfo.plstURI[j].pResolution);
                            Console.WriteLine("   Resource Info <Duration> : " + stBrowseInfo.plstURI[j].nDuration);
                            Console.WriteLine("\n");
                        }                       
                        break;
                    default:
                        break;
                }            
                // nObjectIndex is always below nNumberOfObjects, and the array is at least that
                // long, so this write stays in range.
                currentBrowseInfo[nObjectIndex] = stBrowseInfo;

            }         
            Console.WriteLine("\n");      
        }

        /// <summary>
        /// Handles the result of a search command
        /// </summary>
        /// <param name="nProfileID">Profile ID</param>
        /// <param name="pActionName">Action name will be original UPnP Action name</param>
        /// <param name="nErr">The information of error code when any error has occurred</param>
        /// <param name="pParamList">Result parameter list</param>
        internal static void MSCP_SEARCH_RESPONSE(int nProfileID, string pActionName, SMP_ERROR_CODE nErr, IntPtr pParamList)
        {
            // An invalid response leaves currentBrowseInfo and currTotalMatchedCount as they were
            // after the last valid response.
            if (SMPmscp.HSmpMSCPValidateResponse(pActionName, pParamList) == false)
                return;

            int nTotalMatches;
            int nNumberReturned;
            int nNumberOfObjects;
            SMPmscp.HSmpMSCPCRGetTotalMatches(pParamList, out nTotalMatches);

            currTotalMatchedCount = nTotalMatches;

            SMPmscp.HSmpMSCPCRGetNumberReturned(pParamList, out nNumberReturned);
            SMPmscp.HSmpMSCPCRGetNumberOfObjects(pParamList, out nNumberOfObjects);

            // Sized as in the browse handler: for example, 80 matches with 20 returned gives 80
            // entries, of which the first 20 are filled.
            currentBrowseInfo = new BROWSE_INFO[Math.Max(Math.Max(currTotalMatchedCount, nNumberOfObjects), 0)];

            for (int nObjectIndex = 0; nObjectIndex < nNumberOfObjects; ++nObjectIndex)
            {
                BROWSE_INFO stBrowseInfo = new BROWSE_INFO();
                int nChildCount = 0;
                SMPmscp.HSmpMSCPCRGetObjectChildCount(pParamList, nObjectIndex + 1, out nChildCount);

                stBrowseInfo.nChildCount = nChildCount;

                IntPtr pObjectType = IntPtr.Zero;        //ObjectType
                SMPmscp.HSmpMSCPCRGetObjectType(pParamList, nObjectIndex + 1, ref pObjectType);
                string strObjectType = Marshal.PtrToStringUni(pObjectType);
                if (strObjectType != null)
                {
                    // Uses the same numbering as the browse handler, with VIDEO as 2 and AUDIO as
                    // 3, and 0 when the string is not recognized.
                    if (strObjectType.CompareTo("CONTAINER") == 0)
                        stBrowseInfo.nObjectType = 0; //CONTAINER
                    else if (strObjectType.CompareTo("IMAGE") == 0)
                        stBrowseInfo.nObjectType = 1; //IMAGE_STR
                    else if (strObjectType.CompareTo("AUDIO") == 0)
                        stBrowseInfo.nObjectType = 3; //AUDIO_STR
                    else if (strObjectType.CompareTo("VIDEO") == 0)
                        stBrowseInfo.nObjectType = 2; //VIDEO_STR
                    else if (strObjectType.CompareTo("UNKNOWN") == 0)
                        stBrowseInfo.nObjectType = 4; //UNKNOWN
                    else if (strObjectType.CompareTo("NOTSUPPORTED") == 0)
                        stBrowseInfo.nObjectType = 5; //NOTSUPPORTED    

                }

                IntPtr pObjectID = IntPtr.Zero;          //ObjectID
                SMPmscp.HSmpMSCPCRGetObjectID(pParamList, nObjectIndex + 1, ref pObjectID);
                stBrowseInfo.pObjectId = Marshal.PtrToStringUni(pObjectID);

                // The parent ID comes from setBrowseRequestId here too, even for search results.
                stBrowseInfo.pObjectParentId = gBrowseRequestID;
                int nResouceNum;
                SMPmscp.HSmpMSCPCRGetObjectNumberOfResources(pParamList, nObjectIndex + 1, out nResouceNum);

                if (nResouceNum >= 1)
                {
                    stBrowseInfo.plstURI = new RESOURCE_INFO[nResouceNum];

                    for (int nResouceIndex = 0; nResouceIndex < nResouceNum; ++nResouceIndex)
                    {
                        //URI, Transport Protocol, Mimetype, Size, Resolution
                        IntPtr pObjecURI = IntPtr.Zero;              //ObjecURI
                        IntPtr pObjectTransportProtocol = IntPtr.Zero;  //TransportProtocol
                        IntPtr pObjectMimetype = IntPtr.Zero;                //Mimetype
                        IntPtr pObjectSize = IntPtr.Zero;                        //Size
                        IntPtr pObjectResolution = IntPtr.Zero;      //Resolution
                        string pObject4thField;
                        int pObjectDuration;
                        SMPmscp.HSmpMSCPCRGetObjectURI(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjecURI);
                        SMPmscp.HSmpMSCPCRGetObjectTransportProtocol(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectTransportProtocol);
                        SMPmscp.HSmpMSCPCRGetObjectMimeType(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectMimetype);
                        SMPmscp.HSmpMSCPCRGetObjectSize(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectSize);
                        SMPmscp.HSmpMSCPCRGetObjectResolution(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectResolution);
                        SMPmscp.HSmpMSCPCRGetObjectAdditionalProtocolInfo(pParamList, nObjectIndex + 1, nResouceIndex + 1, out pObject4thField);
                        SMPmscp.HSmpMSCPCRGetObjectDuration(pParamList, nObjectIndex + 1, nResouceIndex + 1, out pObjectDuration);
                        stBrowseInfo.duration = pObjectDuration;
                        if (true)
                        {
                            RESOURCE_INFO stResource = new RESOURCE_INFO();


                            stResource.pURI = Marshal.PtrToStringUni(pObjecURI);
                            stResource.pTransport = Marshal.PtrToStringUni(pObjectTransportProtocol);
                            stResource.pMimetype = Marshal.PtrToStringUni(pObjectMimetype);
                            stResource.pSize = Marshal.PtrToStringUni(pObjectSize);
                            stResource.pResolution = Marshal.PtrToStringUni(pObjectResolution);
                            stResource.nDuration = pObjectDuration;
                            stResource.p4thField = pObject4thField;

                            stBrowseInfo.plstURI[nResouceIndex] = stResource;
                        }
                    }
                }


                string tempTitle = null;
                int indexofsrting;
                char[] cha = "'&amp".ToCharArray();
                IntPtr pObjectTitle = IntPtr.Zero;              //ObjectTitle
                SMPmscp.HSmpMSCPCRGetObjectTitle(pParamList, nObjectIndex + 1, ref pObjectTitle);
                string Titlestring = Marshal.PtrToStringUni(pObjectTitle);

                indexofsrting = Titlestring.IndexOfAny(cha);

                if (indexofsrting != -1)
                {
                    Titlestring.Remove(indexofsrting);
                }
                tempTitle = Titlestring;
                stBrowseInfo.pTitle = tempTitle;


                int nType = stBrowseInfo.nObjectType;
                // As in the browse handler, values outside 0 to 3 print as items.
                if (nType < 0 || nType > 3) nType = 4;
                switch (nType)
                {
                    case 0:        //CONTAINER             
                        Console.WriteLine("[" + nObjectIndex + "] " + tempTitle + " : Container Type");
                        break;
                    case 1:       //IMAGE
                    case 2:       //VIDEO
                    case 3:       //AUDIO
                    case 4:       //Unknown

                        Console.WriteLine("[" + nObjectIndex + "] " + tempTitle + " : Item Type");
                        for (int j = 0; j < nResouceNum; j++)
                        {
                            Console.WriteLine("   Resource Info <URI> : " + stBrowseInfo.plstURI[j].pURI);
                            Console.WriteLine("   Resource Info <MimeType> : " + stBrowseInfo.plstURI[j].pMimetype);
                            Console.WriteLine("   Resource Info <4thField> : " + stBrowseInfo.plstURI[j].p4thField);
                            Console.WriteLine("   Resource Info <Size> : " + stBrowseInfo.plstURI[j].pSize);
                            Console.WriteLine("   Resource Info <Resolution> : " + stBrowseInfo.plstURI[j].pResolution);
                            Console.WriteLine("   Resource Info <Duration> : " + stBrowseInfo.plstURI[j].nDuration);
                            Console.WriteLine("\n");
                        }
                        break;
                    default:
                        break;
                }
                currentBrowseInfo[nObjectIndex] = stBrowseInfo;
            }
            Console.WriteLine("\n");
        }
        #endregion

        #region properties

        /// <summary>
        /// Check the state of MSCP
        /// </summary>
        public bool IsRunning { get; set; }
        #endregion

        #region private 
        private int ProfileID = 0; //MSCP profile ID
        /// <summary>
        /// Doubles as the key in CommandDictionary and as the action ID sent with each browse. It
        /// only ever increases.
        /// </summary>
        private int CommandSeqID = 0; //Number of Command Request has sent.
        private Dictionary<int, string> CommandDictionary = new Dictionary<int, string>(); //A Dictionary for Command Request ID matching between UDN and CommandID
        private SMP_MSCP_INIT_T InitInfo; //Keeps the registered callback delegates alive for the native library
        #endregion

        #region public
        /// <summary>
        /// Constructor for Media Server Control Point
        /// </summary>
        public MediaServCtrlPnt()
        {
            string currpath = Environment.CurrentDirectory;
            currpath += ".\\config\\UPnPConfig.xml";
            // Core SMP initialization runs first and reads UPnPConfig.xml. Only then is the MSCP
            // profile initialized, and that profile is not started until Start is called.
            SMPcore.SMPInitializeSMP(currpath);

            string path = Environment.CurrentDirectory;
            path += ".\\config\\DMC\\MSCP\\xml";

            IsRunning = false;

            SMP_MSCP_INIT_T init = new SMP_MSCP_INIT_T();
            init.fnException = ExceptionNotification;
            init.fnDeviceNotify = DeviceInfoNotification;
            init.fnEventNotify = DeviceStatusNotificationCallback;
            init.fnCommandResponse = DeviceCommandResponseCallback;
            // The struct is stored in a field before the native call, so the delegates stay
            // referenced for the lifetime of this object.
            InitInfo = init;

            SMPmscp.SMPMSCPInitialize(ref init, out ProfileID, path);
        }

        /// <summary>
        /// Constructor for Media Server Control Point
        /// </summary>
        /// <param name="descPath">Entire path of the configuration file directory</param>
        public MediaServCtrlPnt(string descPath)
        {
            // The core configuration is still resolved from the current directory. descPath is
            // used only for the MSCP initialization below.
            string path = Environment.CurrentDirectory;
            path += ".\\config\\UPnPConfig.xml";
            SMPcore.SMPInitializeSMP(path);

            IsRunning = false;

            SMP_MSCP_INIT_T init = new SMP_MSCP_INIT_T();
            init.fnException = ExceptionNotification;
            init.fnDeviceNotify = DeviceInfoNotification;
            init.fnEventNotify = DeviceStatusNotificationCallback;
            init.fnCommandResponse = DeviceCommandResponseCallback;
            InitInfo = init;

            // IsRunning is false at this point; the control point does nothing until Start.
            SMPmscp.SMPMSCPInitialize(ref init, out ProfileID, descPath);
        }

        /// <summary>
        /// To start the MSCP.
        /// </summary>
        public void Start()
        {
            // Start is idempotent: a second call while running does not call SMPMSCPStart again.
            if (IsRunning)
                return;

            SMPmscp.SMPMSCPStart(ProfileID);
            IsRunning = true;
        }

        /// <summary>
        /// To stop
        /// </summary>
        public void Stop()
        {
            // Stop is a no-op when the profile is not running, which keeps SMPMSCPStop from being
            // called twice.
            if (!IsRunning)
                return;
            SMPmscp.SMPMSCPStop(ProfileID);
            IsRunning = false;
        }

        /// <summary>
        /// To terminate the MSCP
        /// </summary>
        public void Dispose()
        {
            // The profile is stopped before it is terminated. Termination itself runs whether or
            // not the profile was running.
            if (IsRunning)
                Stop();
            SMPmscp.SMPMSCPTerminate(ProfileID);
        }

        /// <summary>
        /// To send the command to browse the root in asynchronous method.
        /// </summary>
        /// <param name="udn"></param>
        /// <returns></returns>
        public bool BrowseAsync(string udn)
        {
            // The entry is registered before the request is sent, so the response callback can map
            // the command ID back to this UDN. The post-increment passes the current CommandSeqID
            // as the action ID and only then advances it. Dictionary.Add throws if the key is
            // already present.
            CommandDictionary.Add(CommandSeqID, udn);
            // Browses object "0" starting at index 0 and asks for at most 1024 entries. Only the
            // send result is returned; the items arrive later through OnBrowseCompleted.
            return SMPmscp.SMPMSCPBrowse(ProfileID, udn, "0", 0, 1024, CommandSeqID++) == SMP_ERROR_CODE.DERR_NO_ERROR;
        }

        /// <summary>
        /// To send the command to browse 
        /// </summary>
        /// <param name="udn"></param>
        /// <param name="objectID"></param>
        /// <returns></returns>
        public bool BrowseAsync(string udn, string objectID)
        {
            // Same registration as the root browse: the current CommandSeqID is both the
            // dictionary key and the action ID, and it is advanced after the call.
            CommandDictionary.Add(CommandSeqID, udn);
            return SMPmscp.SMPMSCPBrowse(ProfileID, udn, objectID, 0, 1024, CommandSeqID++) == SMP_ERROR_CODE.DERR_NO_ERROR;
        }

        /// <summary>
        /// Callback function is used to handle the exceptions. Please refer to the SMPMSCPExceptionCallback in the SMP library reference document 
        /// </summary>
        /// <param name="nProfileID">Profile ID</param>
        /// <param name="pParamList">Exception information. Please refer to the SMP_MSCP_EXCEPTION_INFO_T in the SMP library reference document</param>
        private void ExceptionNotification(int nProfileID, IntPtr pParamList)
        {
            IntPtr pExceptionType = IntPtr.Zero;
            IntPtr pExceptionValue = IntPtr.Zero;

            SMPmscp.HSmpMSCPEIGetExceptionType(pParamList, ref pExceptionType);
            SMPmscp.HSmpMSCPEIGetExceptionValue(pParamList, ref pExceptionValue);
        }

        /// <summary>
        /// When the media server is connected by the network, the SMP will send this information to the function that has been registered for.
        /// </summary>
        /// <param name="nConnectionID">Connection ID</param>
        /// <param name="pEventType">The type of the event such as device added and removed</param>
        /// <param name="nErr">The information of error code when any error has occurred</param>
        /// <param name="pDeviceInfo">HSmpMSCPDeviceInfo type which contains the device information. Please the document to refer to the device info.</param>
        private void DeviceInfoNotification(System.Int32 nConnectionID, System.String pEventType, SMP_ERROR_CODE nErr, IntPtr pDeviceInfo)
        {
            IntPtr pFriendlyName = IntPtr.Zero;
            IntPtr pDeviceUDN = IntPtr.Zero;
            // A null event type is ignored, and so is any event type other than the two handled
            // below.
            if (pEventType == null)
                return;
            else if (pEventType.Equals("DEVICE_ADDED"))
            {
                SMPmscp.HSmpMSCPDIGetDeviceName(pDeviceInfo, ref pFriendlyName);
                SMPmscp.HSmpMSCPEIGetDeviceUDN(pDeviceInfo, ref pDeviceUDN);

                Console.WriteLine("DMS Added!! Friendly Name : " + Marshal.PtrToStringUni(pFriendlyName) + "\n");

                // A new DMS is built for each notification. Its name and UDN are converted from
                // the native strings only when there is a subscriber.
                if (OnMediaServerAdded != null)
                {
                    var e = OnMediaServerAdded;
                    DMS device = new DMS();
                    device.FriendlyName = Marshal.PtrToStringUni(pFriendlyName);
                    device.DeviceUDN = Marshal.PtrToStringUni(pDeviceUDN);
                    e(device);

                }

            }
            else if (pEventType.Equals("DEVICE_REMOVED"))
            {
                SMPmscp.HSmpMSCPDIGetDeviceName(pDeviceInfo, ref pFriendlyName);
                SMPmscp.HSmpMSCPEIGetDeviceUDN(pDeviceInfo, ref pDeviceUDN);

                Console.WriteLine("DMS Added!! Friendly Name : " + Marshal.PtrToStringUni(pFriendlyName) + "\n");

                // Subscribers receive only the name and UDN of the removed server. This class
                // keeps no device list of its own.
                if (OnMediaServerRemoved != null)
                {
                    var e = OnMediaServerRemoved;
                    DMS device = new DMS();
                    device.FriendlyName = Marshal.PtrToStringUni(pFriendlyName);
                    device.DeviceUDN = Marshal.PtrToStringUni(pDeviceUDN);
                    e(device);
                }
            }
        }

        /// <summary>
        /// If the device provides the vendor specific event to the CP, SMP sends the information through this callback function.
        /// </summary>
        /// <param name="nConnectionID">Connection ID</param>
        /// <param name="nErr">The information of error code when any error has occurred</param>
        /// <param name="pEvent">SMP_MSCP_EVENT_NOTIFICATION_RESULT_T type. Please refer to the SMP library reference document.</param>
        private void DeviceStatusNotificationCallback(System.Int32 nConnectionID, SMP_ERROR_CODE nErr, IntPtr pEvent)
        {
            IntPtr pDeviceUDN = IntPtr.Zero;
            IntPtr pSvcType = IntPtr.Zero;

            IntPtr pName = IntPtr.Zero;
            IntPtr pValue = IntPtr.Zero;
            int nArg = 0;

            // Events that fail validation are dropped before any field is read.
            if (SMPmscp.HSmpMSCPValidateInfo("STATUS_NOFITICATION", pEvent) == false)
                return;

            SMPmscp.HSmpMSCPEIGetDeviceUDN(pEvent, ref pDeviceUDN);
            SMPmscp.HSmpMSCPEIGetServiceType(pEvent, ref pSvcType);
            SMPmscp.HSmpMSCPEIGetNumOfArgument(pEvent, out nArg);

            // State variables are fetched by zero-based index, unlike the one-based object indices
            // in the browse handlers.
            for (int i = 0; i < nArg; ++i)
            {
                SMPmscp.HSmpMSCPEIGetStateVariable(pEvent, i, ref pName, ref pValue);
            }
        }

        /// <summary>
        /// Callback function for response of Command sent by user
        /// </summary>
        /// <param name="nConnectionID">Connection ID</param>
        /// <param name="pActionName">Action name will be original UPnP Action name</param>
        /// <param name="nErr">The information of error code when any error has occurred</param>
        /// <param name="pCpResponse">Result parameter list</param>
        private void DeviceCommandResponseCallback(System.Int32 nConnectionID, System.String pActionName, SMP_ERROR_CODE nErr, IntPtr pCpResponse)
        {
            if (nErr != SMP_ERROR_CODE.DERR_NO_ERROR)
            {
                IntPtr nErrorDescription = IntPtr.Zero;
                SMPmscp.HSmpMSCPCRGetErrorDescription(pCpResponse, ref nErrorDescription);
                // On failure only Browse responses are handled. The pending entry is dropped and
                // subscribers receive null instead of a list. pActionName is checked for null here
                // because the error branch can be reached before any action name has been
                // compared.
                if (pActionName != null && pActionName.CompareTo("Browse") == 0)
                {
                    int nFailedCommandID;
                    SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out nFailedCommandID);
                    CommandDictionary.Remove(nFailedCommandID);
                    // The null argument tells subscribers that the browse failed.
                    if (this.OnBrowseCompleted != null)
                    {
                        this.OnBrowseCompleted(null);
                    }
                }
            }
            else if (pActionName.CompareTo("Browse") == 0)
            {
                // Only successful Browse responses reach subscribers. Other actions that succeed
                // are ignored here.
                int nCommandID;
                SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out nCommandID);

                // The command ID echoed by the response must be one that BrowseAsync registered on
                // this instance. The indexer throws KeyNotFoundException for an unknown ID, and
                // that exception is raised inside the native callback.
                string udn = CommandDictionary[nCommandID];
                CommandDictionary.Remove(nCommandID);

                // This also overwrites the static currentBrowseInfo and currTotalMatchedCount.
                // Those fields are shared by every instance and by the internal browse and search
                // handlers.
                List<Media> medias = BROWSE_RESPONSE(udn, nConnectionID, pActionName, nErr, pCpResponse);

                if (this.OnBrowseCompleted != null)
                {
                    this.OnBrowseCompleted(medias);
                }
            }
        }


        /// <summary>
        /// Handles the result of a browse command and builds the list of media found
        /// </summary>
        /// <param name="udn">UDN of the browsed device</param>
        /// <param name="nProfileID">Profile ID</param>
        /// <param name="pActionName">Action name will be original UPnP Action name</param>
        /// <param name="nErr">The information of error code when any error has occurred</param>
        /// <param name="pParamList">Result parameter list</param>
        internal static List<Media> BROWSE_RESPONSE(string udn, int nProfileID, string pActionName, SMP_ERROR_CODE nErr, IntPtr pParamList)
        {
            List<Media> medias = new List<Media>();

            // Returns null rather than an empty list when validation fails. OnBrowseCompleted can
            // therefore receive null on the success path as well, and subscribers must tell that
            // case apart from an empty list.
            if (SMPmscp.HSmpMSCPValidateResponse(pActionName, pParamList) == false)
                return null;

            int nTotalMatches;
            int nNumberReturned;
            int nNumberOfObjects;
            SMPmscp.HSmpMSCPCRGetTotalMatches(pParamList, out nTotalMatches);

            // Overwrites the same static total that the internal browse and search handlers use.
            currTotalMatchedCount = nTotalMatches;

            SMPmscp.HSmpMSCPCRGetNumberReturned(pParamList, out nNumberReturned);
            SMPmscp.HSmpMSCPCRGetNumberOfObjects(pParamList, out nNumberOfObjects);

            // Sized as in the other handlers, to the larger of TotalMatches and the objects
            // returned. With 250 matches and 100 returned, the static array holds 250 entries but
            // the returned list holds only 100 Media.
            currentBrowseInfo = new BROWSE_INFO[Math.Max(Math.Max(currTotalMatchedCount, nNumberOfObjects), 0)];

            for (int nObjectIndex = 0; nObjectIndex < nNumberOfObjects; ++nObjectIndex)
            {
                BROWSE_INFO stBrowseInfo = new BROWSE_INFO();
                int nChildCount = 0;
                SMPmscp.HSmpMSCPCRGetObjectChildCount(pParamList, nObjectIndex + 1, out nChildCount);

                stBrowseInfo.nChildCount = nChildCount;

                IntPtr pObjectType = IntPtr.Zero;        //ObjectType
                SMPmscp.HSmpMSCPCRGetObjectType(pParamList, nObjectIndex + 1, ref pObjectType);
                string strObjectType = Marshal.PtrToStringUni(pObjectType);
                if (strObjectType != null)
                {
                    if (strObjectType.CompareTo("CONTAINER") == 0)
                        stBrowseInfo.nObjectType = 0; //CONTAINER
                    else if (strObjectType.CompareTo("IMAGE") == 0)
                        stBrowseInfo.nObjectType = 1; //IMAGE_STR
                    else if (strObjectType.CompareTo("AUDIO") == 0)
                        stBrowseInfo.nObjectType = 3; //AUDIO_STR
                    else if (strObjectType.CompareTo("VIDEO") == 0)
                        stBrowseInfo.nObjectType = 2; //VIDEO_STR
                    else if (strObjectType.CompareTo("UNKNOWN") == 0)
                        stBrowseInfo.nObjectType = 4; //UNKNOWN
                    else if (strObjectType.CompareTo("NOTSUPPORTED") == 0)
                        stBrowseInfo.nObjectType = 5; //NOTSUPPORTED    

                }

                IntPtr pObjectID = IntPtr.Zero;          //ObjectID
                SMPmscp.HSmpMSCPCRGetObjectID(pParamList, nObjectIndex + 1, ref pObjectID);
                stBrowseInfo.pObjectId = Marshal.PtrToStringUni(pObjectID);

                stBrowseInfo.pObjectParentId = gBrowseRequestID;
                int nResouceNum;
                SMPmscp.HSmpMSCPCRGetObjectNumberOfResources(pParamList, nObjectIndex + 1, out nResouceNum);

                if (nResouceNum >= 1)
                {
                    stBrowseInfo.plstURI = new RESOURCE_INFO[nResouceNum];

                    for (int nResouceIndex = 0; nResouceIndex < nResouceNum; ++nResouceIndex)
                    {
                        //URI, Transport Protocol, Mimetype, Size, Resolution
                        IntPtr pObjecURI = IntPtr.Zero;              //ObjecURI
                        IntPtr pObjectTransportProtocol = IntPtr.Zero;  //TransportProtocol
                        IntPtr pObjectMimetype = IntPtr.Zero;                //Mimetype
                        IntPtr pObjectSize = IntPtr.Zero;                        //Size
                        IntPtr pObjectResolution = IntPtr.Zero;      //Resolution
                        string pObject4thField;
                        int pObjectDuration;
                        SMPmscp.HSmpMSCPCRGetObjectURI(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjecURI);
                        SMPmscp.HSmpMSCPCRGetObjectTransportProtocol(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectTransportProtocol);
                        SMPmscp.HSmpMSCPCRGetObjectMimeType(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectMimetype);
                        SMPmscp.HSmpMSCPCRGetObjectSize(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectSize);
                        SMPmscp.HSmpMSCPCRGetObjectResolution(pParamList, nObjectIndex + 1, nResouceIndex + 1, ref pObjectResolution);
                        SMPmscp.HSmpMSCPCRGetObjectAdditionalProtocolInfo(pParamList, nObjectIndex + 1, nResouceIndex + 1, out pObject4thField);
                        SMPmscp.HSmpMSCPCRGetObjectDuration(pParamList, nObjectIndex + 1, nResouceIndex + 1, out pObjectDuration);
                        stBrowseInfo.duration = pObjectDuration;
                        if (true)
                        {
                            RESOURCE_INFO stResource = new RESOURCE_INFO();


                            stResource.pURI = Marshal.PtrToStringUni(pObjecURI);
                            stResource.pTransport = Marshal.PtrToStringUni(pObjectTransportProtocol);
                            stResource.pMimetype = Marshal.PtrToStringUni(pObjectMimetype);
                            stResource.pSize = Marshal.PtrToStringUni(pObjectSize);
                            stResource.pResolution = Marshal.PtrToStringUni(pObjectResolution);
                            stResource.nDuration = pObjectDuration;
                            stResource.p4thField = pObject4thField;

                            stBrowseInfo.plstURI[nResouceIndex] = stResource;
                        }
                    }
                }


                string tempTitle = null;
                int indexofsrting;
                char[] cha = "'&amp".ToCharArray();
                IntPtr pObjectTitle = IntPtr.Zero;              //ObjectTitle
                SMPmscp.HSmpMSCPCRGetObjectTitle(pParamList, nObjectIndex + 1, ref pObjectTitle);
                string Titlestring = Marshal.PtrToStringUni(pObjectTitle);

                indexofsrting = Titlestring.IndexOfAny(cha);

                if (indexofsrting != -1)
                {
                    Titlestring.Remove(indexofsrting);
                }
                tempTitle = Titlestring;
                stBrowseInfo.pTitle = tempTitle;


                int nType = stBrowseInfo.nObjectType;
                if (nType < 0 || nType > 3) nType = 4;
                switch (nType)
                {
                    case 0:        //CONTAINER             
                        Console.WriteLine("[" + nObjectIndex + "] " + tempTitle + " : Container Type");
                        break;
                    case 1:       //IMAGE
                    case 2:       //VIDEO
                    case 3:       //AUDIO
                    case 4:       //Unknown

                        Console.WriteLine("[" + nObjectIndex + "] " + tempTitle + " : Item Type");
                        for (int j = 0; j < nResouceNum; j++)
                        {
                            Console.WriteLine("   Resource Info <URI> : " + stBrowseInfo.plstURI[j].pURI);
                            Console.WriteLine("   Resource Info <MimeType> : " + stBrowseInfo.plstURI[j].pMimetype);
                            Console.WriteLine("   Resource Info <4thField> : " + stBrowseInfo.plstURI[j].p4thField);
                            Console.WriteLine("   Resource Info <Size> : " + stBrowseInfo.plstURI[j].pSize);
                            Console.WriteLine("   Resource Info <Resolution> : " + stBrowseInfo.plstURI[j].pResolution);
                            Console.WriteLine("   Resource Info <Duration> : " + stBrowseInfo.plstURI[j].nDuration);
                            Console.WriteLine("\n");
                        }
                        break;
                    default:
                        break;
                }
                currentBrowseInfo[nObjectIndex] = stBrowseInfo;

                // Each Media carries the UDN of the browsed device, taken from CommandDictionary,
                // so the consumer knows which server the item came from.
                medias.Add(new Media(udn, stBrowseInfo));
            }
            Console.WriteLine("\n");

            return medias;
        }
        #endregion
    }
}
