using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace FENLEVEL.Thunder.MediaPlatform.Native
{
    /// <summary>
    /// SMPMRCP是UI层面与upnp直接交流的库
    /// </summary>
    class SMPmrcp
    {
        /// <summary>
        /// Every import in this class binds to this one native library with stdcall and UTF-16
        /// strings, so all exported functions must use that calling convention.
        /// </summary>
        const string SMPMRCP_DLL_NAME = "SMPMRCP.dll";

        #region 错误处理

        /// <summary>
        /// 获取SMP异常类型
        /// Get exception type from SMP_EXCEPTION_INFO structure in HANDLE
        /// </summary>
        /// <param name="pInfo">INOUT,异常信息下的句柄</param>
        /// <param name="pConfigFilePath">OUT,返回的异常类型</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPEIGetExceptionType(IntPtr pInfo, ref IntPtr pConfigFilePath);

        /// <summary>
        /// 获取SMP详细错误类型
        /// Get exception value from SMP_EXCEPTION_INFO structure in HANDLE
        /// </summary>
        /// <param name="pInfo">INOUT,异常信息下的句柄</param>
        /// <param name="pConfigFilePath">OUT,返回的异常值</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPEIGetExceptionValue(IntPtr pInfo, ref IntPtr pConfigFilePath);

        /// <summary>
        /// 释放异常类型对象
        /// Release memory of SMP_EXCEPTION_INFO Structure in HANDLE
        /// </summary>
        /// <param name="pInfo">INOUT,异常信息下的句柄</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPReleaseInfoResources(IntPtr pInfo);
        #endregion

        #region DDF解析信息
        /// <summary>
        /// 获取设备标识
        /// Get DeviceUDN value from SMP_GET_DEVICELIST_RESPONSE structure in HANDLE
        /// </summary>
        /// <param name="pInfo">IN,DSRegistrator响应下包含设备信息的句柄</param>
        /// <param name="output">OUT，返回的设备UDN</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDIGetDeviceUDN(IntPtr pInfo, ref IntPtr output);

        /// <summary>
        /// 获取设备服务类型
        /// Get ServiceType value from SMP_GET_DEVICELIST_RESPONSE structure in HANDLE
        /// </summary>
        /// <param name="pInfo">IN,DSRegistrator响应下包含设备信息的句柄</param>
        /// <param name="output">OUT，设备的服务类型</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDIGetServiceType(IntPtr pInfo, ref IntPtr output);

        /// <summary>
        /// 获取服务类型状态变量的个数
        /// Get Number of Argument from SMP_DEVICE_INFO Structure in HANDLE
        /// </summary>
        /// <param name="pInfo">IN,DSRegistrator响应下包含设备信息的句柄</param>
        /// <param name="output">OUT, 状态变量的个数</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDIGetNumOfArgument(IntPtr pInfo, out int output);

        /// <summary>
        /// 获取指定的状态变量名称和当前值
        /// Get Argument from SMP_DEVICE_INFO Structure in HANDLE
        /// </summary>
        /// <param name="pInfo">IN,DSRegistrator响应下包含设备信息的句柄</param>
        /// <param name="nIndex">IN,索引号[0,HSmpMRCPDIGetNumOfArgument]</param>
        /// <param name="pStateVarName">OUT,配置文件中状态变量名称</param>
        /// <param name="pStateVarVal">OUT,服务类型实例中的状态变量值</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPDIGetStateVariable(IntPtr pInfo, int nIndex, ref IntPtr pStateVarName, ref IntPtr pStateVarVal);

        #endregion

        #region DMR解析回调信息
        /// <summary>
        /// 检查CPInfo的DmrActionName和actionName是否相同
        /// Check to find whether DmrActionName in the CPInfo is equal to actionName
        /// </summary>
        /// <param name="actionName">ActionName, SetAVTransportURI or GetProtocolInfo, Play or etc</param>
        /// <param name="CPInfo">CP中的CPInfo，通过接口获取到</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern bool HSmpMRCPValidateInfo([MarshalAs(UnmanagedType.LPWStr)]string actionName, IntPtr CPInfo);

        /// <summary>
        /// 获取context
        /// </summary>
        /// <param name="CPResponse">请求句柄包含回调信息</param>
        /// <param name="output">返回的context</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPCRGetTCharContext(IntPtr CPResponse, ref IntPtr output);

        /// <summary>
        /// Reads the sink protocol info from a callback response into a native string pointer; the
        /// pointer belongs to the response handle, so copy it before that handle is released.
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPCRGetSinkProtocolInfo(IntPtr CPResponse, ref IntPtr output);

        /// <summary>
        /// 保存Renderer实例的ProtocolInfo
        /// 此接口通过匹配pTagValue中的参数找到与DmrUdn匹配的dms
        /// 如果dms中的ProtocolInfo已经被注册了，则什么都不做；如果dms中的ProtocolInfo还没有注册，则调用注册函数
        /// Store the ProtocolInfo in pTagValue to Connection Manager Controller
        /// </summary>
        /// <param name="pTagValue">Sink协议参数</param>
        /// <param name="DmrUdn">ProtocolInfo的来源udn</param>
        /// <returns>SMP_ERROR_SUCCESS正确运行，否则处理错误代码</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPstoreRendererProtocolInfo([MarshalAs(UnmanagedType.LPWStr)] string pTagValue, [MarshalAs(UnmanagedType.LPWStr)] string DmrUdn);

        /// <summary>
        /// Reads the device name carried by a control point request handle into a native string
        /// pointer owned by that handle.
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQGetDeviceName(IntPtr CPRequest, ref IntPtr output);
        #endregion

        #region SUBSCRIBE
        /// <summary>
        /// Subscribe自定义设备的EventURL，以获取State变量发生的事件
        /// </summary>
        /// <param name="nConnectionId">IN,调用SMPMRCPInitialize返回的连接ID</param>
        /// <param name="pUDN">IN, 用来对其进行SUBSCRIBE的设备的UDN</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPSubscribeDevice(int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)]string pUDN);
        #endregion

        #region MRCP 设置发送Action
        /// <summary>
        /// 设置CP Action请求入参
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPSetActionNameAndInstanceID(out IntPtr CPRequest,
            [MarshalAs(UnmanagedType.LPWStr)]string ActionInput, [MarshalAs(UnmanagedType.LPWStr)]string InstanceIDInput);

        /// <summary>
        /// 设置CP Action请求入参
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetActionName(out IntPtr CPRequest,
            [MarshalAs(UnmanagedType.LPWStr)]string input);

        /// <summary>
        /// 设置CP Action请求入参
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetInstanceID(out IntPtr CPRequest,
            [MarshalAs(UnmanagedType.LPWStr)]string input);

        /// <summary>
        /// 设置CP Action请求入参
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetMatchedURI(out IntPtr CPRequest,
            [MarshalAs(UnmanagedType.LPWStr)]string input);


        /// <summary>
        /// 设置CP Action请求入参
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetMetaData(out IntPtr CPRequest,
            [MarshalAs(UnmanagedType.LPWStr)]string input);
        #endregion
        //AVTransport
        #region CP发送AVTransport Device
        /// <summary>
        /// 向具有AVTransport service的Device发送
        /// SetAVTransportURI 设置当前播放的内容，与真正播放无关
        /// </summary>
        /// <param name="nConnectionId">IN，连接ID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPSetAVTransportURI(int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)]string pUdn,
            ref IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)]string context);


        /// <summary>
        /// 向具有ConnectionManager service的Device发送
        /// GetProtocolInfo
        /// </summary>
        /// <param name="nConnectionId">IN，连接ID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPGetProtocolInfo(int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)]string pUdn,
            ref IntPtr CPRequest, IntPtr context);

        /// <summary>
        /// 向具有AVTransport service的Device发送
        /// GetPositionInfo
        /// </summary>
        /// <param name="nConnectionId">IN，连接ID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPGetPlayPositioninfo(int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)]string pUdn,
            ref IntPtr CPRequest, IntPtr context);

        /// <summary>
        /// 获取设备支持的ProtocolInfo
        /// </summary>
        /// <param name="nConnectionId">连接ID为0</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="pOutParamList">返回的ProtocolInfo</param>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern void SMPMRCPGetProtocolInfoList(int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)]string pUdn, out IntPtr pOutParamList);


        /// <summary>
        /// 获取ProtocolInfo
        /// </summary>
        /// <param name="pUIResponse">获取的返回handle</param>
        /// <param name="nIndex">ProtocolInfo的索引</param>
        /// <param name="pProtocolInfo">返回的ProtocolInfo</param>
        /// <returns>SMP_ERROR_SUCCESS或处理错误</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPGetProtocolInfoByIndex(IntPtr pUIResponse, int nIndex, [MarshalAs(UnmanagedType.LPWStr)] ref string pProtocolInfo);
        #endregion

        #region AV技术 Play Seek Resume
        /// <summary>
        /// The speed goes in by reference, so the native side reads it from caller memory; the
        /// request handle comes back through the out parameter.
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetPlaySpeed(out IntPtr CPRequest, ref int input);

        /// <summary>
        /// 设置AVTransport状态为PLAY
        /// </summary>
        /// <param name="nConnectionId"> CP连接到DeviceID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPAVPlay(int nConnectionId, string pUdn,
            ref IntPtr CPRequest, [MarshalAs(UnmanagedType.LPWStr)]string context);

        /// <summary>
        /// Pulls transport state, status and current speed out of a response handle as raw
        /// integers; they are not mapped to managed enums here.
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQGetTransportInfo(IntPtr CPRequest, out int eTransportState,
            out int eTransportStatus, out int piCurrentSpeed);
        /// <summary>
        /// 设置Seek单位
        /// </summary>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="input">Seek单位</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetSeekUnit(out IntPtr CPRequest,
           [MarshalAs(UnmanagedType.LPWStr)]string input);

        /// <summary>
        /// The position argument is marshalled as out, so the native side writes the value rather
        /// than reading one passed in by the caller.
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetCurrPos(out IntPtr CPRequest, out int input);

        /// <summary>
        /// 设置AVTransport状态为Seek
        /// </summary>
        /// <param name="nConnectionId"> CP连接到DeviceID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPAVSeek(int nConnectionId, string pUdn,
            ref IntPtr CPRequest, IntPtr context);

        /// <summary>
        /// 设置AVTransport状态为SeekResume
        /// </summary>
        /// <param name="nConnectionId"> CP连接到DeviceID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPAVResume(int nConnectionId, string pUdn,
            ref IntPtr CPRequest, IntPtr context);

        /// <summary>
        /// 设置AVTransport状态为Pause
        /// </summary>
        /// <param name="nConnectionId"> CP连接到DeviceID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPAVPause(int nConnectionId, string pUdn,
            ref IntPtr CPRequest, IntPtr context);

        /// <summary>
        /// 设置AVTransport状态为STOP
        /// </summary>
        /// <param name="nConnectionId"> CP连接到DeviceID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPAVStop(int nConnectionId, string pUdn,
            ref IntPtr CPRequest, IntPtr context);

        /// <summary>
        /// 获取AVTransport 状态
        /// </summary>
        /// <param name="nConnectionId"> CP连接到DeviceID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPGetPlayState(int nConnectionId, string pUdn,
            ref IntPtr CPRequest, IntPtr context);
        #endregion

        #region AVRendering 技术
        /// <summary>
        /// Sets the volume channel on a request handle; the string is sent as UTF-16 because of the
        /// class-wide Unicode character set.
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetVolumeChannel(out IntPtr CPRequest, string input);

        /// <summary>
        /// Like the current position setter, the volume is an out parameter, so the native side
        /// writes it rather than receiving a caller value.
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQSetVolume(out IntPtr CPRequest, out int input);
        /// <summary>
        /// 设置Volume
        /// </summary>
        /// <param name="nConnectionId"> CP连接到DeviceID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPSetVolume(int nConnectionId, string pUdn,
            ref IntPtr CPRequest, string context);

        /// <summary>
        /// 发送GetVolume
        /// </summary>
        /// <param name="nConnectionId"> CP连接到DeviceID</param>
        /// <param name="pUdn">检索时获得的目标Device的UDN</param>
        /// <param name="CPRequest">SMP CP 请求句柄</param>
        /// <param name="context">内部解析字段</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPGetVolume(int nConnectionId, string pUdn,
            ref IntPtr CPRequest, string context);

        /// <summary>
        /// 获取Volume
        /// </summary>
        /// <param name="CPRequest">需要解析的Handle</param>
        /// <param name="output">返回的Volume</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPRQGetVolume(IntPtr CPRequest, out int output);


        /// <summary>
        /// Reads the track duration from a response handle as an integer.
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPCRGetTrackDuration(IntPtr CPRequest, out int output);

        /// <summary>
        /// 获得相对时间
        /// </summary>
        /// <param name="CPRequest">req handle</param>
        /// <param name="output">返回的相对时间</param>
        /// <returns>SMP_ERROR_CODE</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE HSmpMRCPCRGetRelTime(IntPtr CPRequest, out int output);

        #endregion

        #region 库设置

        /// <summary>
        /// 初始化SMP
        /// </summary>
        /// <param name="stSMPMRCPInit">包含库初始化回调函数</param>
        /// <param name="nConnectionId">返回连接ID</param>
        /// <returns>SMP_ERROR_SUCCESS或处理错误</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPInitialize(ref SMP_MRCP_INIT_T stSMPMRCPInit, out int nConnectionId, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceDescripPath);

        /// <summary>
        /// 开始MRCP
        /// </summary>
        /// <param name="nConnectionID">返回的连接ID</param>
        /// <returns>SMP_ERROR_SUCCESS或处理错误</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPStart(int nConnectionID);

        /// <summary>
        /// Stops the engine started for this connection ID; terminate releases the system resources
        /// separately, so stop alone does not free them.
        /// </summary>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPStop(int nConnectionID);
        /// <summary>
        /// 删除SMP占用的系统资源
        /// </summary>
        /// <param name="nConnectionID">初始化返回的连接ID</param>
        /// <returns>SMP_ERROR_SUCCESS或处理错误</returns>
        [DllImport(SMPMRCP_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPMRCPTerminate(int nConnectionID);
        #endregion
    }
    /// <summary>
    /// Core库函数
    /// 提供初始化库功能
    /// </summary>
    class SMPcore
    {
        /// <summary>
        /// All core imports bind to this library, which is a separate library from the control
        /// point library above.
        /// </summary>
        const string SMPCORE_DLL_NAME = "SMPCore.dll";
        /// <summary>
        /// Public upper bound on devices handled in one call, visible to callers outside this
        /// class.
        /// </summary>
        public const int NUMBER_DEVICE_ONE_TIME = 40;
        /// <summary>
        /// Upper bound on items requested in one browse call.
        /// </summary>
        const int NUMBER_BROWSE_ONE_TIME = 100;
        /// <summary>
        /// Upper bound on items requested in one search call.
        /// </summary>
        const int NUMBER_SEARCH_ONE_TIME = 100;


        #region SMPInitializationAPI

        /// <summary>
        /// Initializes the core library from a configuration file path passed as a UTF-16 string.
        /// </summary>
        [DllImport(SMPCORE_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPInitializeSMP([MarshalAs(UnmanagedType.LPWStr)] string pConfigFilePath);

        /// <summary>
        /// 终止SMP
        /// </summary>
        /// <returns>SMP_ERROR_SUCCESS或处理错误</returns>
        [DllImport(SMPCORE_DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal static extern SMP_ERROR_CODE SMPTerminateSMP();
        #endregion

        #region private methods
        /// <summary>
        /// Builds the configuration path from the process working directory, not the executable
        /// directory, so it depends on where the process was started.
        /// </summary>
        private SMP_ERROR_CODE SMP_INITIALIZESMP()
        {
            // If the working directory is "C:\App", the path becomes
            // "C:\App\config\UPnPConfig.xml".
            string SMPConfig = Environment.CurrentDirectory;
            // The Windows separator is hard coded, so the path is only valid on Windows file
            // systems.
            SMPConfig += @"\config\UPnPConfig.xml";
            // The error code comes back unchanged, and the caller decides whether to continue.
            return SMPInitializeSMP(SMPConfig);
        }

        /// <summary>
        /// Thin wrapper that returns the native terminate result unchanged.
        /// </summary>
        private SMP_ERROR_CODE SMP_TERMINATESMP()
        {
            return SMPTerminateSMP();
        }

        /// <summary>
        /// Per-instance counter, so two instances can hand out the same IDs; nothing here makes it
        /// safe to call from several threads.
        /// </summary>
        private int commandID = 0;
        /// <summary>
        /// Returns the next nonzero command ID; zero is skipped, so it can serve as a "no command"
        /// value.
        /// </summary>
        private int SMP_GETCOMMANDID()
        {
            // Unchecked by default, so after int.MaxValue the counter wraps to int.MinValue and
            // keeps counting up through the negative values.
            commandID++;
            // When wrapping reaches zero, it is bumped to 1 so zero is never returned.
            if (commandID == 0) commandID++;
            return commandID;
        }
        #endregion
    }
}
