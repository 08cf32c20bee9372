using System;
using System.Runtime.InteropServices;

namespace AllShare.SMP.Native
{
	internal class SMPmrcp
    {
		/// <summary>
		/// The library is resolved on the first call to any of these methods. If it is not on the
		/// DLL search path, that call throws DllNotFoundException. It must also match the process
		/// bitness, or the call fails with BadImageFormatException.
		/// </summary>
		private const string SMPMRCP_DLL_NAME = "SMPMRCP.dll";

		/** HSmpMRCPDIGetDescURL 
		 *
		 * Device URL를 매개변수 Output에 저장한다.
		 * 
		 * @param pInfo 	 	: Info 구조체의 포인터
		 * @param output 	: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPDIGetDescURL( System.IntPtr pInfo, ref System.IntPtr output );

		/** HSmpMRCPAllocRequestResources
		 *
		 * 명령을 보내기위한 리소스를 할당한다.		 
		 * 
		 * @param none
		 * @return 	IntPtr
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern System.IntPtr HSmpMRCPAllocRequestResources();

		/** HSmpMRCPReleaseRequestResources
		 *
		 * 명령을 보내기위해 리소스를 할당해제를 한다.		 
		 * 
		 * @param pInfo 	 	: Info 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPReleaseRequestResources( System.IntPtr pInfo );

		/** SMPMRCPRescanNetwork
		 *
		 * 네트워크를 통해 UPnP 디바이스를 찾는다.
		 * 장비가 추가되거나 제거되면 SearchCallback과 RemovedCallback 함수가 호출된다.
		 * 
		 * @param nConnectionId : 블러오고자 하는 Id의 Connection
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPRescanNetwork( int nConnectionId );

		/** SMPMRCPSetUserAgent
		 *
		 * UPnP에서 사용하는 User Agent를 설정한다.		 
		 * 
		 * @param nConnectionId : useragent가 설정될 Connection의 아이디
		 * @param pUserAgent	: 설정할 User Agent
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPSetUserAgent( int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)] string pUserAgent );

		/** HSmpMRCPDIGetDeviceIP
		 *
		 * IP를 매개변수 Output에 저장한다.
		 * 
		 * @param pInfo			: Info 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPDIGetDeviceIP( System.IntPtr pInfo, ref System.IntPtr output );

		/** HSmpMRCPCRGetManufacturerURL
		 *
		 * Manufacturer URL을 매개변수 Output에 저장한다.
		 * 
		 * @param CPResponse		: Check Point 응답 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPCRGetManufacturerURL( System.IntPtr CPResponse, ref System.IntPtr output );

		/** HSmpMRCPCRGetModelURL
		 *
		 * Model URL을 매개변수 Output에 저장한다.
		 * 
		 * @param CPResponse		: Check Point 응답 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPCRGetModelURL( System.IntPtr CPResponse, ref System.IntPtr output );

		/** HSmpMRCPCRGetName
		 *
		 * 이름을 매개변수 Output에 저장한다.
		 * 
		 * @param CPResponse		: Check Point 응답 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPCRGetName( System.IntPtr CPResponse, ref System.IntPtr output );		

		/** HSmpMRCPCRGetIPAddress
		 *
		 * IP 주소를 매개변수 Output에 저장한다.
		 * 
		 * @param CPResponse		: Check Point 응답 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPCRGetIPAddress( System.IntPtr CPResponse, ref System.IntPtr output );

		/** HSmpMRCPCRGetManufacturer
		 *
		 * Manufacturer를 매개변수 Output에 저장한다.
		 * 
		 * @param CPResponse		: Check Point 응답 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPCRGetManufacturer( System.IntPtr CPResponse, ref System.IntPtr output );

		/** HSmpMRCPCRGetModelName
		 *
		 * Model Name를 매개변수 Output에 저장한다.
		 * 
		 * @param CPResponse		: Check Point 응답 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPCRGetModelName( System.IntPtr CPResponse, ref System.IntPtr output );

		/** HSmpMRCPCRGetModelNumber
		 *
		 * Model Number를 매개변수 Output에 저장한다.
		 * 
		 * @param CPResponse		: Check Point 응답 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPCRGetModelNumber( System.IntPtr CPResponse, ref System.IntPtr output );

		/** HSmpMRCPCRGetSerialNumber
		 *
		 * Serial Number를 매개변수 Output에 저장한다.
		 * 
		 * @param CPResponse		: Check Point 응답 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPCRGetSerialNumber( System.IntPtr CPResponse, ref System.IntPtr output );
		
		/** HSmpMRCPCRGetTrackDuration
		 *
		 * Track의 진행시간을 매개변수 Output에 저장한다.
		 * 
		 * @param CPRequest		: Check Point 요청 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPCRGetTrackDuration( System.IntPtr CPRequest, out int output );

		/** HSmpMRCPCRGetRelTime
		 *
		 * Track의 재생시간을 매개변수 Output에 저장한다.
		 * 
		 * @param CPRequest		: Check Point 요청 구조체의 포인터
		 * @param output		: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPCRGetRelTime( System.IntPtr CPRequest, out int output);
		

		/** HSmpMRCPEIGetExceptionType
		 *
		 * 네트워크 오류 나 UPnP Device오류가 발생할 경우 오류코드를 출력한다.
		 * 
		 * @param pInfo	: Error가 저장되어 있는 메모리 위치
		 * @param pConfigFilePath	: ErrorCode가 저장될 버퍼
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPEIGetExceptionType( System.IntPtr pInfo, ref System.IntPtr pConfigFilePath);


		/** HSmpMRCPEIGetExceptionValue
		 *
		 * 네트워크 오류 나 UPnP Device오류가 발생할 경우 오류메시지를 출력한다.
		 * 
		 * @param pInfo	: Error Message가 저장되어 있는 메모리 위치
		 * @param pConfigFilePath	: ErrorMessage가 저장될 버퍼
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPEIGetExceptionValue( System.IntPtr pInfo, ref System.IntPtr pConfigFilePath );
		
		/** HSmpMRCPReleaseInfoResources
		 * pInfo에 해당하는 자원을 해제한다.
		 * 
		 * @param pInfo	: 자원을 해제할 Info구조체의 시작위치	 
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPReleaseInfoResources( System.IntPtr pInfo );
		

		/** HSmpMRCPReleaseResponseResources
		 * (par) PCREQ_T : The pointer of Response Param
		 * 
		 * @param pCPResponse	: Response 구조체의 포인터		 
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPReleaseResponseResources( System.IntPtr pCPResponse );
		

		/** HSmpMRCPDIGetDeviceUDN
		 *
		 * DeviceUDN을 매개변수 Output에 저장한다.
		 * 
		 * @param pInfo	: Info 구조체의 포인터
		 * @param output	: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDIGetDeviceUDN( System.IntPtr pInfo, ref System.IntPtr output );

		/** HSmpMRCPDISetDeviceUDN
		 *
		 * DeviceUDN에 매개변수 input값을 설정한다.
		 * 
		 * @param pInfo	: Info 구조체의 포인터
		 * @param input	: 설정될 UDN값
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDISetDeviceUDN( System.IntPtr pInfo, [MarshalAs(UnmanagedType.LPWStr)] string input );

		/** HSmpMRCPDIGetServiceType
		 *
		 * DeviceServiceType을 매개변수 Output에 저장한다.
		 * 
		 * @param pInfo	: Info 구조체의 포인터
		 * @param output	: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDIGetServiceType( System.IntPtr pInfo, ref System.IntPtr output );

		/** HSmpMRCPDIGetNumOfArgument
		 *
		 * Device인수의 NUM을 매개변수 Output에 저장한다.
		 * 
		 * @param pInfo	: Info 구조체의 포인터
		 * @param output	: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDIGetNumOfArgument( System.IntPtr pInfo, out int output );

		/** HSmpMRCPDIGetStateVariable
		 *
		 * 정보값을 매개변수 Output에 저장한다.
		 * 
		 * @param pInfo				: Info 구조체의 포인터
		 * @param nIndex			: Index
		 * @param pStateVarName	: State Var Name
		 * @param pStateVarVal	: State Var Val
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDIGetStateVariable( System.IntPtr pInfo, int nIndex, ref System.IntPtr pStateVarName, ref System.IntPtr pStateVarVal);

		/** HSmpMRCPValidateInfo
		 *
		 * 정보값의 유효성을 확인한다.
		 * 
		 * @param actionName	: Action Name
		 * @param CPInfo	: Info 구조체의 포인터
		 * @return 	bool
		 */
		[DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
		internal static extern bool HSmpMRCPValidateInfo( [MarshalAs( UnmanagedType.LPWStr )] string actionName, System.IntPtr CPInfo );

		/** HSmpMRCPCRGetTCharContext
		 *
		 * dmr TChar Context를 매개변수 Output에 저장한다.
		 * 
		 * @param CPResponse	: Response 구조체의 포인터
		 * @param output	: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPCRGetTCharContext( System.IntPtr CPResponse, ref System.IntPtr output );

		/** HSmpMRCPCRGetSinkProtocolInfo
		 *
		 * dmr Sink Protocol을 매개변수 Output에 저장한다.
		 * 
		 * @param CPResponse	: Response 구조체의 포인터
		 * @param output	: Output 구조체의 포인터
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPCRGetSinkProtocolInfo( System.IntPtr CPResponse, ref System.IntPtr output );

		/** SMPMRCPstoreRendererProtocolInfo
		 *
		 * 정보값을 configure.txt에 저장한다.
		 * 
		 * @param pTagValue	: tag가 포함된 value
		 * @param DmrUdn	: Key Tag명
		 * @return 	SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPstoreRendererProtocolInfo( [MarshalAs(UnmanagedType.LPWStr)] string pTagValue, [MarshalAs(UnmanagedType.LPWStr)] string DmrUdn);

		/** HSmpMRCPRQGetDeviceName
		 *
		 * 요청의 DeviceName을 매개변수인 Output에 저장한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param output : DeviceName을 저장할 Output 구조체의 포인터
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQGetDeviceName(System.IntPtr CPRequest, ref System.IntPtr output );

		/** SMPMRCPSubscribeDevice
		 *
		 * UPnP 제품의 정보에 필요한 UDN을 서버에 등록하여 디바이스의 응답을 대기하도록 한다. SMPMRCPNotifyCB를 통해 응답이 수신된다. 
		 * 
		 * @param nConnectionId : 사용할 Connection의 ID
		 * @param pUDN : 등록할 제품의 UDN
		 * @return SMP_ERROR_CODE
		 */
		[DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode )]
        internal static extern SMP_ERROR_CODE SMPMRCPSubscribeDevice( int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)] string pUDN );

		/** HSmpMRCPSetActionNameAndInstanceID
		 *
		 * Action Name과 Instance ID를 설정한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param ActionInput : Action Name
		 * @param InstanceIDInput : Instance ID
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPSetActionNameAndInstanceID( System.IntPtr CPRequest, string ActionInput, string InstanceIDInput );


		/** HSmpMRCPRQSetActionName
		 *
		 * Action Name을 설정한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param input : Action Name
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetActionName( System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string input );

		/** HSmpMRCPRQSetInstanceID
		 *
		 * Instance ID를 설정한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param input : Instance ID
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetInstanceID( System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string input );

		/** HSmpMRCPRQSetPlaySpeed
		 *
		 * Play Speed를 설정한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param input : Play Speed
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPRQSetPlaySpeed(System.IntPtr CPRequest, ref int input );

		/** HSmpMRCPRQSetMatchedURI
		 *
		 * Matched URI를 설정한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param input : MatchedURI
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetMatchedURI( System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string input );

		/** HSmpMRCPRQSetMetaData
		 *
		 * MetaData를 저장한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param input : Metadata
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetMetaData( System.IntPtr CPRequest, System.IntPtr input );

		/** SMPMRCPSetAVTransportURI
		 *
		 * 지정한 DMR의 AVTransportURI를 설정한다. 
		 * 설정된 값은 HSmpMRCPCRGetTrackDuration을 통해 수신한다.
		 * 
		 * @param nConnectionId : Connection의 ID
		 * @param pUdn : DMR 서버의 UDN
		 * @param CPRequest : Request 구조체의 포인터
		 * @param context : 응답과 자신의 요청 송신을 구별하기 위한 key값
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPSetAVTransportURI( int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)] string pUdn, System.IntPtr CPRequest,[MarshalAs(UnmanagedType.LPWStr)] string context );

		/** SMPMRCPGetProtocolInfo
		 *
		 * DMR의 Protocol 정보를 얻기 위한 명령을 요청한다.
		 * SMPMRCPNotifyCB를 통해 전달되는 응답 메시지 내에 ProtocolInfo의 get 응답을 확인한다.
		 * 
		 * @param nConnectionId : Connection의 ID
		 * @param pUdn : DMR 서버의 UDN
		 * @param CPRequest : Request 구조체의 포인터
		 * @param context : 응답과 자신의 요청 송신을 구별하기 위한 key값
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPGetProtocolInfo( int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)] string pUdn, System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string context );

		/** SMPMRCPGetPlayPositioninfo
		 *
		 * DMR 에 정보요청을 보낸다.
		 * 
		 * @param nConnectionId : Connection의 ID
		 * @param pUdn : DMR 서버의 UDN
		 * @param CPRequest : Request 구조체의 포인터
		 * @param context : 응답과 자신의 요청 송신을 구별하기 위한 key값
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPGetPlayPositioninfo( int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)] string pUdn, System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string context );

	    /** SMPMRCPGetProtocolInfoList
		 *
		 * Sink Protocol Information 을 매개변수 pOutParamList에 저장한다.
		 * 
		 * @param nConnectionId : Connection의 ID
		 * @param pUdn : DMR 서버의 UDN
		 * @param CPRequest : Request 구조체의 포인터
		 */
        [DllImport( SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode )]
        internal static extern void SMPMRCPGetProtocolInfoList( int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)] string pUdn, System.IntPtr pOutParamList);

		
		/** HSmpMRCPGetProtocolInfoByIndex
		 *
		 * 지정한 index에 해당하는 Protocol Information을 pProtocolInfo에 저장한다.		 
		 * @param pUIResponse : SMPMRCPGetProtocolInfoList을 통해 받은 응답 구조체의 포인터
		 * @param nIndex : pProtocolInfo 값을 채울 List의 Index
		 * @param pProtocolInfo : Protocol Information이 저장될 Output 구조체의 포인터
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPGetProtocolInfoByIndex(System.IntPtr pUIResponse, int nIndex, ref System.IntPtr pProtocolInfo );


		/** SMPMRCPStart
		 *
		 * 지정된 Connection을 Start한다.
		 * 
		 * @param nConnectionID : Connection ID
		 * @param useragent : 등록할 useragent
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMRCPStart( int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string useragent);

		/** SMPMRCPAVPlay
		 *
		 * 설정된 AVTransportURI를 재생한다.
		 * 
		 * @param nConnectionId : Connection ID
		 * @param pUdn : 재생할 DMR의 UDN
		 * @param CPRequest : Request 구조체의 포인터.
		 * @param context : 응답과 자신의 요청 송신을 구별하기 위한 key값
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPAVPlay(int nConnectionId, string pUdn, System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string context); 

		/** HSmpMRCPRQGetTransportInfo
		 *
		 * Transport State와 Transport Status 를 얻는다.
		 * 
		 * @param CPRequest : Check Point 요청 구조체의 포인터
		 * @param eTransportState : Transport State Output 구조체
		 * @param eTransportStatus : Transport Status Output 구조체
		 * @param piCurrentSpeed : Transport Speed
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQGetTransportInfo(System.IntPtr CPRequest, out int eTransportState, out int eTransportStatus, out int piCurrentSpeed);

		/** HSmpMRCPRQSetSeekUnit
		 *
		 * 요청의 SeekUnit를 CPRequest에 저장한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param input : 설정할 ActionArgument
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetSeekUnit( System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string input );

		/** HSmpMRCPRQSetCurrPos
		 *
		 * 요청의 CurrPos를 CPRequest에 저장한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param input : 설정할 ActionArgument
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetCurrPos( System.IntPtr CPRequest, out int input );

		/** SMPMRCPAVSeek
		 *
		 * 지정된 위치로 재생 위치를 이동시킨다.
		 * 
		 * @param nConnectionId : Connection ID
		 * @param pUdn : 재생할 DMR의 UDN
		 * @param CPRequest : Request 구조체의 포인터
		 * @param context : 응답과 자신의 요청 송신을 구별하기 위한 key값
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPAVSeek(int nConnectionId, string pUdn, System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string context); 

		/** SMPMRCPAVResume
		 *
		 * 일시정지된 미디어를 다시 재생시킨다.
		 * 
		 * @param nConnectionId : Connection ID
		 * @param pUdn : 재생할 DMR의 UDN
		 * @param CPRequest : Request 구조체의 포인터
		 * @param context : 응답과 자신의 요청 송신을 구별하기 위한 key값
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPAVResume(int nConnectionId, string pUdn, System.IntPtr CPRequest, string context);

		/** SMPMRCPAVPause
		 *
		 * 재생 과정을 일시 중지한다.
		 * 
		 * @param nConnectionId : Connection ID
		 * @param pUdn : 재생할 DMR의 UDN
		 * @param CPRequest : Request 구조체의 포인터
		 * @param context : 응답과 자신의 요청 송신을 구별하기 위한 key값
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPAVPause(int nConnectionId, string pUdn, System.IntPtr CPRequest, string context);

		/** SMPMRCPAVStop
		 *
		 * DMR 을 중지한다.
		 * 
		 * @param nConnectionId : Connection ID
		 * @param pUdn : 재생할 DMR의 UDN
		 * @param CPRequest : Request 구조체의 포인터
		 * @param context : 응답과 자신의 요청 송신을 구별하기 위한 key값
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPAVStop(int nConnectionId, string pUdn, System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string context);

		/** SMPMRCPGetPlayState
		 *
		 * DMR 의 재생상태 정보를 요청한다. 
		 * 
		 * @param nConnectionId : Connection ID
		 * @param pUdn : 재생할 DMR의 UDN
		 * @param CPRequest : Request 구조체의 포인터
		 * @param context : 서버의 응답과 전송을 구분하기 위한 context 값.
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPGetPlayState( int nConnectionId, string pUdn, System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string context );

		/** HSmpMRCPRQSetVolumeChannel
		 *
		 * 매개변수 CPRequest에 Volume Channel값을 설정한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param input : 설정할 ActionArgument
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
		internal static extern SMP_ERROR_CODE HSmpMRCPRQSetVolumeChannel( System.IntPtr CPRequest, string input );

		/** HSmpMRCPRQSetVolume
		 *
		 * 매개변수 CPRequest에 Volume값을 설정한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param input : 설정할 ActionArgument
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetVolume( System.IntPtr CPRequest, out int input );
		
		/** SMPMRCPSetVolume
		 *
		 * DMR에 Volume 설정을 요청한다.
		 * 
		 * @param nConnectionId : Connection ID
		 * @param pUdn : DMR 서버의 UDN
		 * @param CPRequest : Request 구조체의 포인터.
		 * @param context : 서버의 응답과 전송을 구분하기 위한 context 값.
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPSetVolume( int nConnectionId, string pUdn, System.IntPtr CPRequest, string context);

		/** SMPMRCPGetVolume
		 *
		 * DMR로부터 volume 값을 얻는다.
		 * 
		 * @param nConnectionId : Connection ID
		 * @param pUdn : DMR 서버의 UDN
		 * @param CPRequest : Request 구조체의 포인터
		 * @param context : 서버의 응답과 전송을 구분하기 위한 context 값.
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPGetVolume( int nConnectionId, string pUdn, System.IntPtr CPRequest, string context);

		/** HSmpMRCPRQGetVolume
		 *
		 * 요청의 Volume을 매개변수 Output에 저장한다.
		 * 
		 * @param CPRequest : Request 구조체의 포인터
		 * @param output : Output 구조체의 포인터
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQGetVolume( System.IntPtr CPRequest, out int output );

		/** SMPMRCPInitialize
		 *
		 * 기본정보를 가진 Connection을 초기화 한다.
		 * 
		 * @param stSMPMRCPInit : 초기화에 필요한 기본 정보을 가진 구조체 포인터
		 * @param nConnectionId : 연결이 생성되면 이곳에 ID가 저장된다.
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPInitialize( ref SMP_MRCP_INIT_T stSMPMRCPInit, out int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceDescripPath);

		/** SMPMRCPStop
		 *
		 * 지정된 Connection을 Stop한다.
		 * 
		 * @param nConnectionID : Connection ID
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPStop( int nConnectionID );

		/** SMPMRCPTerminate
		 *
		 * 	지정된 Connection을 Terminate한다.
		 * 
		 * @param nConnectionID : Connection ID
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPTerminate( int nConnectionID );
		
		/** SMPMRCPGetDeviceInfo
		 *
		 * 지정한 서버에 DMR의 정보를 요청하여 pOutParamList에 저장한다. 
		 * 
		 * @param nConnectionID : Connection ID
		 * @param pUDN : DMR서버의 UDN 
		 * @param pOutParamList : Device정보가 저장되는 Output 구조체의 포인터
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMRCPGetDeviceInfo( int nConnectionID, [MarshalAs(UnmanagedType.LPWStr)] string pUDN, out System.IntPtr pOutParamList );

		/** HSmpMRCPCRGetNumOfDeviceIcons
		 *
		 * CRResponse에 저장된 Device Icon의 갯수를 얻어 pNumberOfIcons의 위치에 저장한다.
		 * 
		 * @param pResponse : Response 구조체의 포인터
		 * @param pNumberOfIcons : 얻어진 Icon의 갯수가 저장될 버퍼
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPCRGetNumOfDeviceIcons( System.IntPtr pResponse, out int pNumberOfIcons );

		/** HSmpMRCPCRGetDeviceIconInfo
		 *
		 * Idex 위치에 Device Icon 정보를 얻어 저장한다.
		 * 
		 * @param pResponse : Response 구조체의 포인터
		 * @param nIdex : 얻을 정보가 저장된 Device Icon 배열의 Index
		 * @param pMimeType : Icon의 MimeType의 버퍼
		 * @param pIconWidth : Icon의 Width을 저장할 버퍼
		 * @param pIconHeight : Icon의 Height을 저장할 버퍼
		 * @param pIconDepth : Icon의 Depth을 저장할 버퍼
		 * @param pIconUrl : Icon의 경로를 저장할 버퍼
		 * @return SMP_ERROR_CODE
		 */
        [DllImport( SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode )]
        public static extern SMP_ERROR_CODE HSmpMRCPCRGetDeviceIconInfo( IntPtr pResponse, int nIdex, ref IntPtr pMimeType, ref IntPtr pIconWidth, ref IntPtr pIconHeight, ref IntPtr pIconDepth, ref IntPtr pIconUrl );

		/** SMPMRCPGetTransportSettings
		 *
		 * Get Device Transports.        
		 * 
		 * @param nConnectionId : Connection ID
		 * @param pUdn : UUID of ControllableServerInfo instance
		 * @param CPRequest : Request Pointer
		 * @param context : Context to request
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMRCPGetTransportSettings(int nConnectionId, string pUdn, System.IntPtr CPRequest, string context);

		/** HSmpMRCPCRGetTransportSettings
		 *
		 * Get Device Transports in current device.        
		 * 
		 * @param CPResponse : Response Pointer
		 * @param nCurrentPlayMode : CurrentPlayMode Pointer
		 * @param nCurrentRecordQualityMode : CurrentRecordQualityMode Pointer
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPCRGetTransportSettings(System.IntPtr CPResponse, ref System.IntPtr nCurrentPlayMode, ref System.IntPtr nCurrentRecordQualityMode);

		/** SMPMRCPGetCurrentTransportActions
		 *
		 * Request CurrentTransportActions.        
		 * 
		 * @param nConnectionId : Connection ID
		 * @param pUdn : UUID of ControllableServerInfo instance
		 * @param CPRequest : Request Pointer
		 * @param context : Context to request
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMRCPGetCurrentTransportActions(int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)] string pUdn, System.IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)] string context);

		/** HSmpMRCPRQGetCurrentTransportActionsValue
		 *
		 * Get CurrentTransportActions.
		 * 
		 * @param CPRequest : Request Pointer
		 * @param eTransportActions : CurrentTransportActions pointer
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPRQGetCurrentTransportActionsValue(System.IntPtr CPRequest, ref System.IntPtr eTransportActions);

		/** SMPMRCPGetMute
		 *
		 * Mute 상태를 얻어온다. 
		 * 결과는 SMPMRCPNotifyCB 에서 처리된다.
		 * 
		 * @param nConnectionId : 조종되고 있는 ControllableServerInfo instance의 UUID (CPID로 부터 얻어냄)
		 * @param pUdn : Mute 상태를 얻어낼 장비의 ID
		 * @param CPRequest : Request 전달을 위한 SMP_MRCP_TCHAR pointer
		 * @param context : request 전달 상태 
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMRCPGetMute(int nConnectionId, string pUdn, System.IntPtr CPRequest, string context);

		/** SMPMRCPSetMute
		 *
		 * Mute 상태 설정을 요청한다.
		 * 
		 * @param nConnectionId : 조종되고 있는 ControllableServerInfo instance의 UUID (CPID로 부터 얻어냄)
		 * @param pUdn : Mute 상태를 설정할 장비의 ID
		 * @param CPRequest : Request 전달을 위한 SMP_MRCP_TCHAR pointer
		 * @param context : request 전달 상태 
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE SMPMRCPSetMute(int nConnectionId, string pUdn, System.IntPtr CPRequest, string context);

		/** HSmpMRCPRQSetDesiredMute
		 *
		 * Mute상태 설정을 하는 명령의 인자를 정의한다. (1:TRUE 0:FALSE)
		 * 
		 * @param CPRequest : Mute 상태 변경 명령을 작성할 인수.
		 * @param arg : Mute 상태 변경 명령에 대한 인자.
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPRQSetDesiredMute(System.IntPtr CPRequest, string arg);

		/** HSmpMRCPRQGetMuteState
		 *
		 * 현재의 Mute 상태를 얻어낸다.
		 * 
		 * @param CPRequest : Mute 상태를 얻을 명령을 작성할 인수.
		 * @param pMuteState : Mute 상태를 얻어낼 변수
		 * @return SMP_ERROR_CODE
		 */
        [DllImport(SMPMRCP_DLL_NAME, CharSet = CharSet.Unicode)]
        public static extern SMP_ERROR_CODE HSmpMRCPRQGetMuteState(System.IntPtr CPRequest, ref System.IntPtr pMuteState);
    }
}
