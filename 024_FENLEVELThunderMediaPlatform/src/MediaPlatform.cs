using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FENLEVEL.Thunder.MediaPlatform.Native;


namespace FENLEVEL.Thunder.MediaPlatform
{

    /*******************************************************************************
	* Public Delegates
	*******************************************************************************/
    #region Delegates

    /// <summary>
    /// A callback for media server discovery.
    /// </summary>
    /// <param name="server">An object that represents an discovered media server.</param>
    public delegate void MediaServerAdded(DMS server);

    /// <summary>
    /// A callback for media server removal.
    /// </summary>
    /// <param name="server">An object that represents an removed media server.</param>
    public delegate void MediaServerRemoved(DMS server);

    /// <summary>
    /// A callback for media renderer discovery.
    /// </summary>
    /// <param name="server">An object that represents an discovered media renderer.</param>
    public delegate void MediaRendererAdded(DMR server);

    /// <summary>
    /// A callback for media renderer removal.
    /// </summary>
    /// <param name="server">An object that represents an removed media renderer.</param>
    public delegate void MediaRendererRemoved(DMR server);

    /// <summary>
    /// A callback for complete of browsing.
    /// </summary>
    /// <param name="result">The browsed media items.</param>
    public delegate void BrowseComplete(List<Media> result);

    #endregion



    /// <summary>
    /// Order must stay Container, Image, Video, Music, Unknown so the numbers 0 to 4 agree with the
    /// native OBJECT_TYPE.
    /// </summary>
    public enum ObjectType
    {
        Container,
        Image,
        Video,
        Music,
        Unknown
    }

}

namespace FENLEVEL.Thunder.MediaPlatform.Native
{
    /// <summary>
    /// Both fields are marshaled by default string rules; the native side must agree on the
    /// character width.
    /// </summary>
    internal struct SMPDMSList
    {
        public string friendlyName;						// IN : Friedly name of the device
        /// <summary>
        /// The UDN is the stable key of a device, while the friendly name may repeat across
        /// devices.
        /// </summary>
        public string deviceUDN;						// IN : Device UDN. 
    }

    internal struct SMPDMRList
    {
        public string friendlyName;						// IN : Friendly name of the device
        public string deviceUDN;						// IN : Device UDN.
    }
}

namespace FENLEVEL.Thunder.MediaPlatform.Native
{
    /// <summary>
    /// Cdecl must match the native caller; a mismatch corrupts the stack on return.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMSCPExceptionCallback(int nConnectionID, IntPtr ExceptionResp);

    /// <summary>
    /// The event type arrives as a wide string pointer and is copied to a managed string during the
    /// call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMSCPDeviceInfoNotificationCallback(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)]string pEventType, SMP_ERROR_CODE nErr, IntPtr pDeviceInfo);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMSCPDeviceStatusNotificationCallback(int nConnectionID, SMP_ERROR_CODE nErr, IntPtr pEvent);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMSCPCommandResponseCallback(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)]string pActionname, SMP_ERROR_CODE nErr, IntPtr pCpResponse);

    /// <summary>
    /// Field order must match the native init structure exactly, since a struct without a layout
    /// attribute is marshaled sequentially in declaration order.
    /// </summary>
    internal struct SMP_MSCP_INIT_T
    {
        /// <summary>
        /// The delegates placed here must be kept referenced for as long as native code may call
        /// them; once collected, a call through the pointer fails.
        /// </summary>
        internal SMPMSCPExceptionCallback fnException;
        internal SMPMSCPDeviceInfoNotificationCallback fnDeviceNotify;
        internal SMPMSCPDeviceStatusNotificationCallback fnEventNotify;
        internal SMPMSCPCommandResponseCallback fnCommandResponse;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMRCPExceptionCallback(int nConnectionID, IntPtr ExceptionResp);

    /// <summary>
    /// The first parameter is a profile ID, not a connection ID, and the event is delivered as text
    /// rather than as an SMP_EVENT value.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMRCPDeviceNotificationCallback(int nProfileID, [MarshalAs(UnmanagedType.LPWStr)]string nEvent, SMP_ERROR_CODE nErr, IntPtr pDeviceInfo);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMRCPDeviceStatusNotificationCallback(int nConnectionID, SMP_ERROR_CODE nErr, IntPtr pEvent);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMRCPCommandResponseCallback(int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)]string pActionname, SMP_ERROR_CODE nErr, IntPtr pParamList);

    /// <summary>
    /// Same four-slot order as the server side init structure; the renderer device callback takes a
    /// profile ID where the others take a connection ID.
    /// </summary>
    internal struct SMP_MRCP_INIT_T
    {
        internal SMPMRCPExceptionCallback fnException;
        internal SMPMRCPDeviceNotificationCallback fnDeviceNotify;
        internal SMPMRCPDeviceStatusNotificationCallback fnEventNotify;
        internal SMPMRCPCommandResponseCallback fnCommandResponse;
    }
}

namespace FENLEVEL.Thunder.MediaPlatform.Native
{
    /// <summary>
    /// Members take implicit consecutive values from 0, so inserting or reordering a member shifts
    /// every later value and breaks agreement with the native side.
    /// </summary>
    internal enum SMP_EVENT
    {
        // Notifications
        SMP_DEVICE_ADDED=0,									// NTF:  MR/MS -> Control Point
        SMP_DEVICE_REMOVED,								// NTF:  MR/MS -> Control Point
        SMP_DEVICE_UPDATED,								// NTF:  MR/MS -> Control Point
        
        // Error messages
        SMP_DMR_SETAVTURI,								// NTF:  DMR -> Control Point, ERR:  AVT_SETURI_ERROR
        SMP_DMR_NO_MEDIA_PRESENT,							// NTF:  DMR -> Control Point, ERR:  AVT_NO_MEDIA_PRESENT_ERROR
        SMP_DMR_STOPPED,								// NTF:  DMR -> Control Point, ERR:  AVT_STOP_ERROR
        SMP_DMR_PLAYING,								// NTF:  DMR -> Control Point, ERR:  AVT_PLAY_ERROR
        SMP_DMR_PAUSED_PLAYBACK,							// NTF:  DMR -> Control Point, ERR:  AVT_PAUSE_ERROR
        SMP_DMR_TRANSITIONING,							// NTF:  DMR -> Control Point, ERR:  AVT_TRANSITON_ERROR
        SMP_DMR_PLAYPOSITION,							// NTF:  DMR -> Control Point, ERR:  AVT_GET_POSITION_INFO_ERROR
        SMP_DMR_VOLUME_CHANGED,								// NTF:  DMR -> Control Point, ERR:  AVT_SETVOLUME_ERROR
        SMP_DMR_MUTE_CHANGED,							// NTF:  DMR -> Control Point, ERR:  AVT_GETMUTE_ERROR

        SMP_DMS_OBJECT_ADDED,							// NTF:  DMS -> Control Point
        SMP_DMS_OBJECT_REMOVED,							// NTF:  DMS -> Control Point
        SMP_DMS_OBJECT_UPDATED,							// NTF:  DMS -> Control Point
        
        // Others
        SMP_AUTHENTICATION_REQUEST,

        // COMMANDS
        // The following set of commands are meant for Control Point applications.
        // Passing these command on a media/device will result in an undefined behavior.
        // Browse contents of the device and get a list of all objects stored in the content store.
        COMMAND_BROWSE,

        // Pop up a list of all available content stores.Limited to commonly available content stores in the current context.
        COMMAND_BROWSEROOT,								

        // This commands returns a list of such devices available on the network that have
        // the capabilities to support a requested media format and content transfer mechanism.
        // Create a list of media rendering devices (MR) currently visible in the network.
        // Create a list of device media servers (MS) currently visible in the network.
        COMMAND_GETDMSLIST,								// Control Point Command
        COMMAND_GETDMRLIST,
        COMMAND_GETDEVICELIST,							// Control Point Command

        // This command returns a list of all device capabilities (as part of getSink action) and creates a bidirectional maaping between capabilities and renderers.
        // Asynchronous notification mechanism for device  status. No need for polling from application.
        // Asynchronous notification mechanism for content transfer events. Requires registration as an event observer.
        SMP_EVENT_NOTIFICATION,							// Control Point Command, DEPRECATED
        /// <summary>
        /// Sits between deprecated members; removing SMP_EVENT_NOTIFICATION would renumber this and
        /// everything after it.
        /// </summary>
        SMP_MULTICAST_EVENT_NOTIFICATION,					// Control Point Command
        SMP_ACL_EVENT_NOTIFICATION,						// Control Point Command

        // This command returns device information of the target link.
        COMMAND_GETDEVICEINFO,							// Control Point Command, DEPRECATED

        // Device specific service implementation
        // DMS Services
        COMMAND_GETOBJECTINFO,							// DMS : getObjectInfo Command
        COMMAND_GETCHILDCOUNT,							// DMS : getChildCount Command
        COMMAND_GEPARENTID,								// DMS : getParentId Command

        // DMR Services: RenderingControl
        COMMAND_GETPLAYCAPABLITY,							// DMR : getPlayCapablity Command

        // DMS Services: ContentDirectory
        // The following set of commands are meant for Server devices they can only be invoked on a device acting as the Servers.
        // Passing these command on a Media Renderer/ Mediaplayer device will result in an undefined behavior. These command
        // requires an appropriate mime type to invoked other commands may cause unknown failures.
        COMMAND_CREATOBJECT,								// DMS : creatObject Command
        COMMAND_DESTROYOBJECT,							// DMS : destroyObject Command
        COMMAND_IMPORTURI,								// DMS : importURI Command
        COMMAND_DELETERESOURCE,							// DMS : deleteResource Command
        COMMAND_STOPTRANSFER,								// DMS : stopTransfer Command
        COMMAND_GETPROGRESSSTATUS,						// DMS : getTransferProgress Command

        // DMR Services
        COMMAND_DOWNLOAD,									// DMR : download Command
        COMMAND_STOPDOWNLOAD,								// DMR : stopDownload Command
        COMMAND_COPY,										// DMR : copy Command

        // NEW COMMANDS
        // AVT Services DMR- AVTransport
        COMMAND_SETAVTURI,								// DMR : setAVTURI Command
        COMMAND_PLAY,										// DMR : play Command
        COMMAND_STOP,										// DMR : stop Command
        COMMAND_PAUSE,										// DMR : pause Command
        COMMAND_RESUME,									// DMR : resume Command
        COMMAND_SEEK,										// DMR : seek Command
        COMMAND_GETPOSITION,								// DMR : getPostionInfo Command
        COMMAND_GETSTATE,									// DMR : getStatus Command, extended to include buffering

        // DMR Services
        // RenderingControl
        COMMAND_GETMUTE,									// DMR : getMute Command
        COMMAND_SETMUTE,									// DMR : setMute Command
        COMMAND_GETVOLUME,									// DMR : getVolume Command
        COMMAND_SETVOLUME,									// DMR : setVolume Command

        /// <summary>
        /// Internal only and not to be sent by callers.
        /// </summary>
        COMMAND_RESPONSE,									// System Response: Response, DO NOT USE, Internal

        COMMAND_GENERICPROFILE,							// File Format Profiler: get profile, DO NOT USE

        /// <summary>
        /// Sent after a fresh SSDP scan, so the device lists held by the caller should be rebuilt.
        /// </summary>
        SMP_RESCANNED_NETWORK,							// NTF:  MR/MS -> Control Point, Used to announce or indicate re-scanned SSDP network.

        /// <summary>
        /// Kept last so its value is one past every other event, which lets it serve as an upper
        /// bound when looping over the members.
        /// </summary>
        COMMAND_ERROR,									// Error Template to loop through errors
    } ;

    internal enum SMP_ERROR_CODE											// Response/error codes					
    {
        DERR_NO_ERROR	= 0,									// No error in processing.

        DERR_UNKNOWN	= 1,									// Unknown error code.
        /// <summary>
        /// DERR_INVALID_INDEX has the same value as DERR_UNKNOWN, so a returned 1 cannot be told
        /// apart and a switch on this enum cannot list both as separate cases.
        /// </summary>
        DERR_INVALID_INDEX	= 1,								// Device index is out of range.
        DERR_INVALID_PARAM	= 2,								// Passed argument element is incorrect.
        DERR_OUT_OF_MEMORY	= 3,								// Out of memory error.
        DERR_INVALID_DEVICETYPE	= 4,							// Device type is incorrect.
        DERR_INVALID_SERVICETYPE	= 5,						// Service type is incorrect.
        DERR_DEVICE_NOT_FOUND	= 6,							// Device could not be found in the internal list. Device might have been removed.
        DERR_DEVICE_ALREADY_EXISTS	= 7,						// Device already exists in the internal list. Adding will result in dispicable entry.
        DERR_DESC_NO_XML_DATA	= 8,							// Device description file gives empty response. Receiving empty response is considred an error or device gone.
        DERR_DESC_INVALID_XML	= 9,							// Received not well-formed XML element.
        DERR_DESC_FILE_READ_ONLY	= 10,						// File path indicates read-only file.
        DERR_CANNOT_SEND_DATA	= 11,							// Error sending packet through internal library interface.
        DERR_CANNOT_PARSE_HEADER	= 12,						// Non-compliant list data.
        DERR_INVALID_DATA	= 13,								// Passed data is not in HEX format.
        DERR_CANNOT_ADD_SUBSCRIPTION	= 14,					// Add subscription was not successfull.
        DERR_CANNOT_CREATE_MAPPING_LIST	= 15,					// Error mapping data list.
        DERR_CANNOT_FIND_SUBSCRIBER	= 16,						// Received subscibing response for non-subscribed state variable.
        DERR_NO_RESPONSE	= 17,								// Inboud response not found in  the internal response list. Response expected or timed out already.
        DERR_BAD_RESPONSE	= 18,								// Expected response parameters differ from what is received.
        DERR_NO_DEVICE	= 19,									// Device is not created. Command received with null device context. device parameter is NULL. 
        DERR_NO_PROFILE	= 20,									// Profile is not found. File format could not be identified.
        DERR_COMMAND_FAILED = 21,							// Local command could not be executed. This may also include some unsupported commands through all the profilers. 
        DERR_NETWORK_DOWN = 22,								// Network is down. Network related operation was not successful. Network services are not availbale right no, library may remain in this state unless network is back online.
        DERR_MEDIA_FILE_PARSE_ERROR = 23,					// When heavy parsing is enabled, some media file parameters will be extracted from the URI. This error is generated when library fails to find/retrieve some of the parameters from the file.
        DERR_NETWORK_INTERFACE_NOT_FOUND = 24,				// Specified network interface is not available.

        /// <summary>
        /// Codes from 400 upward are carried over from SOAP responses of the remote device, while 1
        /// to 24 come from the local library itself.
        /// </summary>
        DERR_BAD_REQUEST	= 400,								// UPnP Invalid Action; SOAP Response; at least one specified chunk of memory is not accessible, such as attempting to read junk memory.
        DERR_UPNP_INVALID_ACTION	= 401,						// UPnP Invalid Action; SOAP Response; Control point has requested an action that the device does not implement.
        DERR_INVALID_ARGS_RESPONSE	= 402,						// UPnP Invalid Args; SOAP Response; Arguments in the control request do not match the action’s signature. This may be due to data type mismatches, incorrect number of arguments, or illegal values

        DERR_UPNP_INVALID_VAR	= 404,							// UPnP Invalid Var; SOAP Response; Control Point has requested an action with a non-existent Argument.
        DERR_UPNP_PRECONDITION_FAILED	= 412,					// UPnP Precondition Failed; SOAP Response; An action is requested when the state of the device or the service is the predecessor of another state in a state diagram
        DERR_ACTION_FAILED_RESPONSE	= 501,						// UPnP Action Failed; SOAP Response; Control Point has requested an action, but the device cannot perform the requested action at the time of the request. The reason may be that the arguments are in-range and of the correct data type, but the arguments contain values not acceptable to the state of the device. This error may also be used for non-implemented return codes which are not otherwise defined.

        DERR_UPNP_ARGUMENT_VALUE_INVALID	= 600,					// The argument value is invalid
        DERR_UPNP_ARGUMENT_VALUE_OUT_OF_RANGE	= 601,				// The argument value is out of range
        DERR_UPNP_OPTIONAL_ACTION_NOT_IMPLEMENTED	= 602,			// The optional action is not implemented
        DERR_UPNP_OUT_OF_MEMORY	= 603,								// The device does not have sufficient memory available to complete the action
        DERR_UPNP_HUMAN_INTERVENTION_REQUIRED	= 604,				// The action resulted in a condition that requires human intervention to resolve
        DERR_UPNP_STRING_ARGUMENT_TOO_LONG	= 605,					// The string argument supplied in the request was too long for the implementation
        DERR_UPNP_ACTION_NOT_AUTHORIZED	= 606,						// The requested action has been denied by the device
        DERR_UPNP_SIGNATURE_FAILURE	= 607,							// The digital signature supplied in the request was incorrect
        DERR_UPNP_SIGNATURE_MISSING	= 608,							// The digital signature is missing from the request
        DERR_UPNP_NOT_ENCRYPTED	= 609,								// The specified encryption method is not supported by the device
        DERR_UPNP_INVALID_SEQUENCE	= 610,							// The encrypted request did not have the correct sequence number
        DERR_UPNP_INVALID_CONTROL_URL	= 611,						// The specified control URL is invalid, for example, because it refers to a  different device
        DERR_UPNP_NO_SUCH_SESSION	= 612,							// The action requires a session to exist but there is no current session

        DERR_AVT_TRANSITION_NOT_AVAILABLE = 701,			// ERROR_AVTRANSPORT_TRANSITION_NOT_AVAILABLE

        /// <summary>
        /// DERR_CDS_NO_SUCH_OBJECT shares 701 with DERR_AVT_TRANSITION_NOT_AVAILABLE; the meaning
        /// depends on whether the call went to a content directory or a transport service, and
        /// ToString on 701 may return either name.
        /// </summary>
        DERR_CDS_NO_SUCH_OBJECT	= 701,								// ERROR_CDS_NO_SUCH_OBJECT
        DERR_AVT_NO_CONTENTS = 702,							// ERROR_AVTRANSPORT_NO_CONTENTS
        DERR_AVT_READ_ERROR = 703,							// ERROR_AVTRANSPORT_READ_ERROR
        DERR_AVT_FORMAT_NOT_SUPPORTED_FOR_PLAYBACK = 704,	// ERROR_AVTRANSPORT_FORMAT_NOT_SUPPORTED_FOR_PLAYBACK
        DERR_AVT_TRANSPORT_IS_LOCKED = 705,					// ERROR_AVTRANSPORT_TRANSPORT_IS_LOCKED
        DERR_AVT_WRITE_ERROR = 706,							// ERROR_AVTRANSPORT_WRITE_ERROR
        DERR_AVT_MEDIA_IS_PROTECTED_NOT_WRITABLE = 707,
        DERR_AVT_FORMAT_NOT_SUPPORTED_FOR_RECORDING = 708,
        DERR_AVT_MEDIA_IS_FULL = 709,							// ERROR_AVTRANSPORT_MEDIA_IS_FULL

        DERR_AVT_SEEK_MODE_NOT_SUPPORTED = 710,				// ERROR_AVTRANSPORT_SEEK_MODE_NOT_SUPPORTED
        /// <summary>
        /// DERR_CDS_NO_SUCH_CONTAINER shares 710 with DERR_AVT_SEEK_MODE_NOT_SUPPORTED, so the
        /// service that answered decides which reading applies.
        /// </summary>
        DERR_CDS_NO_SUCH_CONTAINER	= 710,							// ERROR_CDS_NO_SUCH_CONTAINER

        DERR_AVT_ILLEGAL_SEEK_TARGET = 711,					// ERROR_AVTRANSPORT_ILLEGAL_SEEK_TARGET
        DERR_AVT_PLAY_MODE_NOT_SUPPORTED = 712,				// ERROR_AVTRANSPORT_PLAY_MODE_NOT_SUPPORTED
        DERR_AVT_RECORD_QUALITY_NOT_SUPPORTED = 713,		// ERROR_AVTRANSPORT_RECORD_QUALITY_NOT_SUPPORTED
        DERR_AVT_ILLEGAL_MIME_TYPE = 714,					// ERROR_AVTRANSPORT_ILLEGAL_MIME_TYPE
        DERR_AVT_CONTENT_BUSY = 715,						// ERROR_AVTRANSPORT_CONTENT_BUSY
        DERR_AVT_RESOURCE_NOT_FOUND = 716,					// ERROR_AVTRANSPORT_RESOURCE_NOT_FOUND
        DERR_AVT_PLAY_SPEED_NOT_SUPPORTED = 717,			// ERROR_AVTRANSPORT_PLAY_SPEED_NOT_SUPPORTED
        DERR_AVT_INVALID_INSTANCE_ID = 718,					// ERROR_AVTRANSPORT_INVALID_INSTANCE_ID

        DERR_UPNP_CANNOT_PROCESS = 720,                        // Cannot process the request
        DERR_UPNP_FINISH_SEARCH = 721,                        // Finish Search
        DERR_UPNP_DUPLICATE_SSDP = 722,                        // Duplicated SSDP

        DERR_ACTION_TIMEOUT = 801,							// User Customized Error Code
        /// <summary>
        /// The only negative code; callers that test for failure with "greater than zero" would
        /// miss it, so compare against DERR_NO_ERROR instead.
        /// </summary>
        DERR_UNKNOWN_ERROR = -1,								// =-1	ErrorCode
    } ;
}

namespace FENLEVEL.Thunder.MediaPlatform.Native
{
    /// <summary>
    /// MediaRenderer - Internal structures
    /// </summary>
    internal enum SMP_MRCP_DEVICE_STATUS
    {
        /// <summary>
        /// These numbers must match the states the native renderer reports; they are read as plain
        /// integers across the boundary.
        /// </summary>
        SMP_MRCP_DEVICE_STATUS_STOPPED = 0,
        SMP_MRCP_DEVICE_STATUS_PLAYING = 1,
        SMP_MRCP_DEVICE_STATUS_TRANSITIONING = 2,
        SMP_MRCP_DEVICE_STATUS_PAUSED_PLAYBACK = 3,
        SMP_MRCP_DEVICE_NO_MEDIA_PRESENT = 4,
    } ;

    internal enum SMP_MRCP_TRANSPORT_STATUS
    {
        SMP_MRCP_TRANSPORT_STATUS_OK = 0,
        SMP_MRCP_TRANSPORT_STATUS_ERROR_OCCURRED = 1,
    } ;

}


namespace FENLEVEL.Thunder.MediaPlatform.Native
{
    /// <summary>
    /// Used as a step command rather than an absolute volume level.
    /// </summary>
    internal enum VOLUME_STATE															//	Volume operation ref.
    {
        NO_COMMAND = 0,
        /// <summary>
        /// Plus and minus are signed 100 so that the sign alone gives the direction of a volume
        /// step, with zero meaning no step.
        /// </summary>
        PLUS_COMMAND = 100,
        MINUS_COMMAND = -100
    };

    /// <summary>
    /// Values 0 to 4 line up one for one with SMP_MRCP_DEVICE_STATUS, so a cast between the two
    /// keeps the meaning; changing either alone breaks that.
    /// </summary>
    internal enum PLAYBACK_STATE														//	Playback state ref.
    {
        STOPPED = 0,															//	Stopped state
        PLAYING = 1,															//	Playing media state
        TRANSISIONING = 2,														//	Transitioning state
        PAUSED = 3,																//	Paused state
        NO_MEDIA_MEDIA_PRESENT = 4												//	No media present
    };

    internal struct RESOURCE_INFO
    {
        public string pURI;														// Playback URI
        public string pTransport;												// Detailed Information - profile ID is used for player's transport
        public string pMimetype;												// Detailed Information - MIME type
        /// <summary>
        /// Size and resolution are kept as text as the device gave them; convert before comparing
        /// or summing.
        /// </summary>
        public string pSize;													// Detailed Information - file size
        public string pResolution;												// Detailed Information - file resolution
        /// <summary>
        /// Stored as int, unlike the text fields beside it, so it is the one detail that needs no
        /// parsing.
        /// </summary>
        public int nDuration;													// Detailed Information - duration
        public string p4thField;												// Detailed Information - file content type is used for nature of the media file (video+Audio) etc.
    }																			// Video, text, audio, with audio (e.g. subtitles)

    /// <summary>
    /// Values 0 to 4 follow the same order as the public ObjectType, so a cast maps Container
    /// through Unknown; OBJECT_NOTSUPPORTED (5) has no public counterpart and falls outside it.
    /// </summary>
    internal enum OBJECT_TYPE
    {
        OBJECT_CONTAINER = 0,													// Container	
        OBJECT_IMAGE = 1,														// Image objectType
        OBJECT_VIDEO = 2,														// Video objectType
        OBJECT_MUSIC = 3,														// Music objectType
        OBJECT_UNKNOWN = 4,														// Unknown objectType
        OBJECT_NOTSUPPORTED = 5,												// Not supported objectType
    };

    internal struct BROWSE_INFO
    {
        /// <summary>
        /// May be hexified, so compare IDs as they are and do not decode them before matching
        /// parent and child.
        /// </summary>
        public string pObjectId;												// Object ID or Hexified Object ID
        public string pObjectParentId;											// Parent Object ID or Hexified Parent Object ID
        public string pTitle;													// Object Title or file name
        /// <summary>
        /// Holds an OBJECT_TYPE value stored as int, so any number arriving from native code must
        /// be range-checked before casting.
        /// </summary>
        public int nObjectType;													// Available object types are (File, container types)
        /// <summary>
        /// Negative values are markers, not lengths: -1 means not yet set and -2 means the duration
        /// could not be read, so arithmetic on this field must skip them.
        /// </summary>
        public int duration;													// Media duration in (millseconds). (-1): not initiallized, -2: unable to retrieve duration. duration for video, audio files, and -audio broadcast support.
        public int nChildCount;													// ChildCount for non-container type and non-leaf objects.
        /// <summary>
        /// May be left null when browsing directories, so readers must check for null before taking
        /// its length.
        /// </summary>
        public RESOURCE_INFO[] plstURI;											// Playlist URI and Transport format info. Doesn’t need to be initiallized for directory browsing
    }

    /// <summary>
    /// UNCHECKED is the starting state until a play capability query returns PLAYABLE or
    /// NOT_PLAYABLE.
    /// </summary>
    internal enum PLAY_CAPABLE
    {
        PLAYABLE = 0,															// Playable state
        NOT_PLAYABLE = 1,														// Non-Playable state
        UNCHECKED = 2															// Initial state
    }

}
