/*
 * Declares the interop types shared with SMPCore.dll: error codes, device and transport status
 * numbers, sequential structs whose layout must match the native side, event and logging enums,
 * and the cdecl callback delegates the native layer calls into. The two init structs each bundle
 * four delegates, for exceptions, device notices, status events and command responses, one struct
 * for the MRCP side and one for the MSCP side. Strings in the Unicode structs and the LPWStr
 * parameters cross as UTF-16 pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace AllShare.SMP.Native
{
    public enum SMP_ERROR_CODE : int
    {
        /// <summary>
        /// Zero means success; MediaPlatform compares the native result against this value.
        /// </summary>
        DERR_NO_ERROR = 0,

        // Unified Device Discovery and Control Error Code
        DERR_UNKNOWN = 1,
        /// <summary>
        /// Shares the value 1 with DERR_UNKNOWN, so a returned 1 cannot tell the two apart and
        /// ToString may print either name.
        /// </summary>
        DERR_INVALID_INDEX = 1,
        DERR_INVALID_PARAM = 2,
        DERR_OUT_OF_MEMORY = 3,
        DERR_INVALID_DEVICETYPE = 4,
        DERR_INVALID_SERVICETYPE = 5,
        DERR_DEVICE_NOT_FOUND = 6,
        DERR_DEVICE_ALREADY_EXISTS = 7,
        DERR_DESC_NO_XML_DATA = 8,
        DERR_DESC_INVALID_XML = 9,
        DERR_DESC_FILE_READ_ONLY = 10,
        DERR_CANNOT_SEND_DATA = 11,
        DERR_CANNOT_PARSE_HEADER = 12,
        DERR_INVALID_DATA = 13,
        DERR_CANNOT_ADD_SUBSCRIPTION = 14,
        DERR_CANNOT_CREATE_MAPPING_LIST = 15,
        DERR_CANNOT_FIND_SUBSCRIBER = 16,
        DERR_NO_RESPONSE = 17,
        DERR_BAD_RESPONSE = 18,
        DERR_NO_DEVICE = 19,
        DERR_NO_PROFILE = 20,
        DERR_COMMAND_FAILED = 21,
        DERR_NETWORK_DOWN = 22,
        DERR_MEDIA_FILE_PARSE_ERROR = 23,
        DERR_NETWORK_INTERFACE_NOT_FOUND = 24,

        // Device Control Protocol Error Code
        DERR_BAD_REQUEST = 400,
        /// <summary>
        /// From here the values are the numeric UPnP control error codes rather than a private
        /// sequence.
        /// </summary>
        DERR_UPNP_INVALID_ACTION = 401,
        DERR_INVALID_ARGS_RESPONSE = 402,
        DERR_UPNP_INVALID_VAR = 404,
        DERR_UPNP_PRECONDITION_FAILED = 412,
        DERR_ACTION_FAILED_RESPONSE = 501,
        DERR_UPNP_ARGUMENT_VALUE_INVALID = 600,
        DERR_UPNP_ARGUMENT_VALUE_OUT_OF_RANGE = 601,
        DERR_UPNP_OPTIONAL_ACTION_NOT_IMPLEMENTED = 602,
        DERR_UPNP_OUT_OF_MEMORY = 603,
        DERR_UPNP_HUMAN_INTERVENTION_REQUIRED = 604,
        DERR_UPNP_STRING_ARGUMENT_TOO_LONG = 605,
        DERR_UPNP_ACTION_NOT_AUTHORIZED = 606,
        DERR_UPNP_SIGNATURE_FAILURE = 607,
        DERR_UPNP_SIGNATURE_MISSING = 608,
        DERR_UPNP_NOT_ENCRYPTED = 609,
        DERR_UPNP_INVALID_SEQUENCE = 610,
        DERR_UPNP_INVALID_CONTROL_URL = 611,
        DERR_UPNP_NO_SUCH_SESSION = 612,
        DERR_AVT_TRANSITION_NOT_AVAILABLE = 701,
        /// <summary>
        /// DERR_AVT_TRANSITION_NOT_AVAILABLE and DERR_CDS_NO_SUCH_OBJECT both equal 701, and 710 is
        /// shared the same way below, so the service that replied decides which meaning applies.
        /// </summary>
        DERR_CDS_NO_SUCH_OBJECT = 701,
        DERR_AVT_NO_CONTENTS = 702,
        DERR_AVT_READ_ERROR = 703,
        DERR_AVT_FORMAT_NOT_SUPPORTED_FOR_PLAYBACK = 704,
        DERR_AVT_TRANSPORT_IS_LOCKED = 705,
        DERR_AVT_WRITE_ERROR = 706,
        DERR_AVT_MEDIA_IS_PROTECTED_NOT_WRITABLE = 707,
        DERR_AVT_FORMAT_NOT_SUPPORTED_FOR_RECORDING = 708,
        DERR_AVT_MEDIA_IS_FULL = 709,
        DERR_AVT_SEEK_MODE_NOT_SUPPORTED = 710,
        DERR_CDS_NO_SUCH_CONTAINER = 710,
        DERR_AVT_ILLEGAL_SEEK_TARGET = 711,
        DERR_AVT_PLAY_MODE_NOT_SUPPORTED = 712,
        DERR_AVT_RECORD_QUALITY_NOT_SUPPORTED = 713,
        DERR_AVT_ILLEGAL_MIME_TYPE = 714,
        DERR_AVT_CONTENT_BUSY = 715,
        DERR_AVT_RESOURCE_NOT_FOUND = 716,
        DERR_AVT_PLAY_SPEED_NOT_SUPPORTED = 717,
        DERR_AVT_INVALID_INSTANCE_ID = 718,

        DERR_UPNP_CANNOT_PROCESS = 720,
        DERR_UPNP_FINISH_SEARCH = 721,
        DERR_UPNP_DUPLICATE_SSDP = 722,

        // Controller Level Error code
        DERR_ACTION_TIMEOUT = 801,
        /// <summary>
        /// Controller-level codes sit at 801 and 901, above every device code, and -1 marks an
        /// unknown error.
        /// </summary>
        DERR_ACTION_INVALID_SOCKET = 901,
        DERR_UNKNOWN_ERROR = -1,
    }

    /// <summary>
    /// MRCP Trasport Status Enumerations.
    /// </summary>
    internal enum SMP_MRCP_TRANSPORT_STATUS : int
    {
        SMP_MRCP_TRANSPORT_STATUS_OK = 0,
        SMP_MRCP_TRANSPORT_STATUS_ERROR_OCCURRED
    }
    /// <summary>
    /// MRCP Device Status Enumerations.
    /// </summary>
    internal enum SMP_MRCP_DEVICE_STATUS : int
    {
        /// <summary>
        /// PLAYBACK_STATE copies these values 0 to 4, so reordering them changes the public enum
        /// too.
        /// </summary>
        SMP_MRCP_DEVICE_STATUS_STOPPED = 0,
        SMP_MRCP_DEVICE_STATUS_PLAYING,
        SMP_MRCP_DEVICE_STATUS_TRANSITIONING,
        SMP_MRCP_DEVICE_STATUS_PAUSED_PLAYBACK,
        SMP_MRCP_DEVICE_NO_MEDIA_PRESENT,
    }


    /// <summary>
    /// MRCP Initialize struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SMP_MRCP_INIT_T
    {
        /// <summary>
        /// Field order fixes the native layout, so it must stay exception, device, status, command
        /// response. If native code keeps these pointers, the delegates assigned here must stay
        /// referenced from managed code for that whole time, or the garbage collector may free
        /// them.
        /// </summary>
        internal SMPMRCPExceptionCallback fnException;
        internal SMPMRCPDeviceNotificationCallback fnDeviceNotify;
        internal SMPMRCPDeviceStatusNotificationCallback fnEventNotify;
        internal SMPMRCPCommandResponseCallback fnCommandResponse;
    }

    /// <summary>
    /// MSCP Initialize struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SMP_MSCP_INIT_T
    {
        internal SMPMSCPExceptionCallback fnException;
        internal SMPMSCPDeviceInfoNotificationCallback fnDeviceNotify;
        internal SMPMSCPDeviceStatusNotificationCallback fnEventNotify;
        internal SMPMSCPCommandResponseCallback fnCommandResponse;
    }

    /// <summary>
    /// Device icon info struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DEVICEICON_INFO
    {
        /// <summary>
        /// Icon sizes arrive as strings, while the public Icon struct holds ints, so they need
        /// parsing when copied over.
        /// </summary>
        public string pMimeType;
        public string pIconWidth;
        public string pIconHeight;
        public string pIconDepth;
        public string pIconUrl;
    }

    /// <summary>
    /// The DMS and DMR list entries share one layout of two wide-string pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct SMPDMSList
    {
        public string friendlyName;
        public string deviceUDN;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct SMPDMRList
    {
        public string friendlyName;
        public string deviceUDN;
    }

    /// <summary>
    /// Object type enumeration.
    /// </summary>
    internal enum OBJECT_TYPE : int
    {
        /// <summary>
        /// Matches the public ObjectType for values 0 to 4, with OBJECT_MUSIC at 3 where ObjectType
        /// has Audio; OBJECT_NOTSUPPORTED at 5 has no public counterpart.
        /// </summary>
        OBJECT_CONTAINER = 0,
        OBJECT_IMAGE,
        OBJECT_VIDEO,
        OBJECT_MUSIC,
        OBJECT_UNKNOWN,
        OBJECT_NOTSUPPORTED
    }

    /// <summary>
    /// Browse resource info struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct RESOURCE_INFO
    {
        public string pURI;
        public string pTransport;
        public string pMimetype;
        public string pSize;
        public string pResolution;
        /// <summary>
        /// Duration is the only numeric field here; size and resolution come through as text.
        /// </summary>
        public int nDuration;
        public string p4thField;
    }

    /// <summary>
    /// Browse info struct
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct BROWSE_INFO
    {
        public string pObjectId;
        public string pObjectParentId;
        public string pTitle;
        public string pAlbumArtURI;
        public string pCreateDate;
        public string pAlbum;
        public string pGenre;
        public string pArtist;
        public int nObjectType;
        public int duration;
        public int nChildCount;
        /// <summary>
        /// Marshalled inline as exactly ten RESOURCE_INFO entries whatever the native side filled,
        /// so after marshalling the managed array always has length 10.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public RESOURCE_INFO[] plstURI;
        public int resouceCount;
        public string pRefId;
        public string pDMCInfo;
        public string pMTAMetainfo;
    }

    /// <summary>
    /// Play capable enumerations.
    /// </summary>
    internal enum PLAY_CAPABLE : int
    {
        /// <summary>
        /// Implicit values give PLAYABLE 0, NOT_PLAYABLE 1 and UNCHECKED 2.
        /// </summary>
        PLAYABLE,
        NOT_PLAYABLE,
        UNCHECKED,
    }

    /// <summary>
    /// Volume change state enumerations.
    /// </summary>
    internal enum VOLUME_STATE : int
    {
        NO_COMMAND = 0,
        /// <summary>
        /// Plus and minus sit at 100 and -100 around NO_COMMAND at 0, so the sign alone gives the
        /// direction.
        /// </summary>
        PLUS_COMMAND = 100,
        MINUS_COMMAND = -100
    }

    public enum SMP_EVENT : int
    {
        /// <summary>
        /// Values are implicit from 0, so SMP_AUTHENTICATION_REQUEST is 15 and COMMAND_BROWSE is
        /// 16. Inserting or reordering a member shifts every later value.
        /// </summary>
        SMP_DEVICE_ADDED,
        SMP_DEVICE_REMOVED,
        SMP_DEVICE_UPDATED,
        SMP_DMR_SETAVTURI,
        SMP_DMR_NO_MEDIA_PRESENT,
        SMP_DMR_STOPPED,
        SMP_DMR_PLAYING,
        SMP_DMR_PAUSED_PLAYBACK,
        SMP_DMR_TRANSITIONING,
        SMP_DMR_PLAYPOSITION,
        SMP_DMR_VOLUME_CHANGED,
        SMP_DMR_MUTE_CHANGED,
        SMP_DMS_OBJECT_ADDED,
        SMP_DMS_OBJECT_REMOVED,
        SMP_DMS_OBJECT_UPDATED,
        SMP_AUTHENTICATION_REQUEST,

        // 4.1. Control Point

        // Media Server
        COMMAND_BROWSE,
        COMMAND_BROWSEROOT,
        COMMAND_GETDMSLIST,

        // Media Renderer
        COMMAND_GETDMRLIST,
        COMMAND_GETDEVICELIST,

        SMP_EVENT_NOTIFICATION,
        SMP_MULTICAST_EVENT_NOTIFICATION,
        SMP_ACL_EVENT_NOTIFICATION,

        COMMAND_GETDEVICEINFO,
        COMMAND_GETOBJECTINFO,
        COMMAND_GETCHILDCOUNT,
        COMMAND_GEPARENTID,
        COMMAND_GETPLAYCAPABLITY,
        COMMAND_CREATOBJECT,
        COMMAND_DESTROYOBJECT,
        COMMAND_IMPORTURI,
        COMMAND_DELETERESOURCE,
        COMMAND_STOPTRANSFER,
        COMMAND_GETPROGRESSSTATUS,
        COMMAND_DOWNLOAD,
        COMMAND_STOPDOWNLOAD,
        COMMAND_COPY,

        // 4.3. Media Renderer Action
        COMMAND_SETAVTURI,
        COMMAND_PLAY,
        COMMAND_STOP,
        COMMAND_PAUSE,
        COMMAND_RESUME,
        COMMAND_SEEK,
        COMMAND_GETPOSITION,
        COMMAND_GETSTATE,
        COMMAND_GETMUTE,
        COMMAND_SETMUTE,
        COMMAND_GETVOLUME,
        COMMAND_SETVOLUME,

        COMMAND_RESPONSE,
        COMMAND_GENERICPROFILE,
        SMP_RESCANNED_NETWORK,
        COMMAND_ERROR,
    }

    public enum LOG_SOURCE : int
    {
        /// <summary>
        /// Each source is a single bit, so sources combine with OR; for example, LOG_MRCP |
        /// LOG_MSCP gives 0x18. Without a Flags attribute, ToString of such a combination prints
        /// the number, not the names.
        /// </summary>
        LOG_CORE = 0X01,
        LOG_NETWORK = 0X02,
        LOG_PAL = 0X04,
        LOG_MRCP = 0X08,
        LOG_MSCP = 0X10,
        LOG_PROFILE = 0X20,
        LOG_HELPER = 0X40,
        LOG_NET_WRAPPER = 0X80,
        LOG_APP = 0X100
    }

    public enum LOG_LEVEL : int
    {
        /// <summary>
        /// Levels are also single bits, 1, 2, 4 and 8, so one mask can select several at once.
        /// </summary>
        LOG_INFO = 0X01,
        LOG_PROBLEM = 0X02,
        LOG_ERROR = 0X04,
        LOG_CRITICAL = 0X08
    }

    // Exception Callback
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMRCPExceptionCallback(int nConnectionID, IntPtr ExceptionResp);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMSCPExceptionCallback(int nConnectionID, IntPtr ExceptionResp);

    // Device and Service Info Notification Callback
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMRCPDeviceNotificationCallback(int nProfileID,
        [MarshalAs(UnmanagedType.LPWStr)] string nEvent,
        SMP_ERROR_CODE nErr,
        IntPtr pDeviceInfo);
    /// <summary>
    /// Device notifications pass the event name as a wide string, which is copied into a managed
    /// string. They pass the device data as a raw pointer that the handler must read itself.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMSCPDeviceInfoNotificationCallback(int nConnectionID,
        [MarshalAs(UnmanagedType.LPWStr)] string pEventType,
        SMP_ERROR_CODE nErr,
        IntPtr pDeviceInfo);

    // Device Status Notification Callback
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMRCPDeviceStatusNotificationCallback(int nConnectionID,
        SMP_ERROR_CODE nErr,
        IntPtr pEvent);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMSCPDeviceStatusNotificationCallback(int nConnectionID,
        SMP_ERROR_CODE nErr,
        IntPtr pEvent);

    // Message Response Callback
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMRCPCommandResponseCallback(int nConnectionID,
        [MarshalAs(UnmanagedType.LPWStr)] string pActionname,
        SMP_ERROR_CODE nErr,
        IntPtr pParamList);
    /// <summary>
    /// Both response callbacks carry the action name, the error code and an untyped pointer whose
    /// layout the handler must know.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SMPMSCPCommandResponseCallback(int nConnectionID,
        [MarshalAs(UnmanagedType.LPWStr)] string pActionname,
        SMP_ERROR_CODE nErr,
        IntPtr pCpResponse);
}
