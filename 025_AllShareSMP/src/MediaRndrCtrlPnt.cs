/*
 * Controls UPnP AV media renderers through a native control-point library, addressing each
 * renderer by UDN and turning the library's callbacks into .NET events. Initialize registers four
 * callback delegates and obtains the profile ID that every later native call passes; Start sends a
 * user agent, Stop clears all handlers, and Dispose terminates the profile. Each action method
 * builds a request handle, sends it, releases it and returns only whether the send steps
 * succeeded. Responses arrive later in MRCPCommandResponse, which routes them by action name to
 * handlers that raise events. Renderer-added notifications fetch and parse the device description
 * on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Web;

using AllShare.SMP.Native;
using AllShare.SMP.Parser;

namespace AllShare.SMP
{
    /// <summary>
    /// One instance owns one native profile. Every action and callback here uses ProfileID, so
    /// nothing works until a constructor has run Initialize.
    /// </summary>
    public class MediaRndrCtrlPnt : IDisposable
    {
        /// <summary>
        /// Holds the four callback delegates handed to the native initializer. Because the struct
        /// is a field, the delegates stay referenced for as long as this instance lives, and the
        /// native side keeps calling them after Initialize returns.
        /// </summary>
        private SMP_MRCP_INIT_T MRCPInit = new SMP_MRCP_INIT_T();

        /// <summary>
        /// SMPMRCPInitialize writes this backing field directly through "out _profileID", so the
        /// private setter is bypassed there. The only other write is the reset to 0 just before
        /// that call.
        /// </summary>
        private int _profileID;
        public int ProfileID
        {
            get
            {
                return _profileID;
            }
            private set
            {
                _profileID = value;
            }
        }

        /// <summary>
        /// Start returns early when this is true and Stop returns early when it is false.
        /// Initialize sets it false, Start sets it true only after SMPMRCPStart returns, and Stop
        /// sets it false.
        /// </summary>
        public bool IsRunning { get; set; }
        /// <summary>
        /// Per-instance flag that makes a second Initialize on the same object return at once. The
        /// lock it is read under is static, though.
        /// </summary>
        private bool IsInitialized { get; set; }

        #region EventNotifyHandlers
        /// <summary>
        /// Subscribers are called from a background thread started for each added renderer, and
        /// only after its description shows an AVTransport service. If nobody is subscribed when a
        /// renderer appears, that renderer is skipped entirely and is not reported later.
        /// </summary>
        public event MediaRendererAdded OnMediaRendererAdded
        {
            // A Synchronized accessor holds this instance's monitor while it combines delegates,
            // so concurrent subscribe and unsubscribe calls do not lose each other's handlers.
            // Every event below uses the same pattern.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m -= value; }
        }
        private MediaRendererAdded m;

        /// <summary>
        /// Raised directly inside the native device notification callback for "DMR_REMOVED", with
        /// the name, UDN and IP taken from that notification.
        /// </summary>
        public event MediaRendererRemoved OnMediaRendererRemoved
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { n += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { n -= value; }
        }
        private MediaRendererRemoved n;

        /// <summary>
        /// Carries duration and position after both native values are divided by 1000 with integer
        /// division.
        /// </summary>
        public event PositionInfoReceived OnPositionInfoReceived
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { o += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { o -= value; }
        }
        private PositionInfoReceived o;

        /// <summary>
        /// Raised after the renderer's sink protocol info has been handed back to the native store
        /// for that UDN.
        /// </summary>
        public event ProtocolInfoReceived OnProtocolInfoReceived
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { q += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { q -= value; }
        }
        private ProtocolInfoReceived q;

        /// <summary>
        /// Raised only for "GetTransportInfo" responses. The native transport state integer is cast
        /// to PLAYBACK_STATE.
        /// </summary>
        public event TransportInfoReceived OnTransportInfoReceived
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { r += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { r -= value; }
        }
        private TransportInfoReceived r;

        /// <summary>
        /// Carries the native volume divided by 100.0, the reverse of the multiply by 100 in
        /// SetVolumeAsync.
        /// </summary>
        public event VolumeReceived OnVolumeReceived
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { s += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { s -= value; }
        }
        private VolumeReceived s;

        /// <summary>
        /// Raised for exact action names SetAVTransportURI, Play, Stop, Pause, Resume and Seek. A
        /// "Resume" response is reported as RendererCommand.Play.
        /// </summary>
        public event CommadResponseReceived OnCommandResponseReceived
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { t += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { t -= value; }
        }
        private CommadResponseReceived t;

        /// <summary>
        /// Raised from MRCPDeviceStatusNotificationCallback once for every state variable in a
        /// status event. A variable that is not a recognised transport state is reported as
        /// SMP_EVENT.COMMAND_ERROR.
        /// </summary>
        public event DeviceDescribed OnDeviceDescribed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { u += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { u -= value; }
        }
        private DeviceDescribed u;

        /// <summary>
        /// Receives the UDN and the raw current-transport-actions string exactly as the native
        /// response returns it, with no parsing.
        /// </summary>
        public event CurrentTransportActionReceived OnCurrentTransportActionRecieved
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { v += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { v -= value; }
        }
        private CurrentTransportActionReceived v;

        /// <summary>
        /// Receives UNKOWN when the response or the getter failed, OFF for the string "0", and ON
        /// for any other string.
        /// </summary>
        public event MuteStateReceived OnMuteStateReceived
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { w += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { w -= value; }
        }
        private MuteStateReceived w;
        #endregion

        #region Lock
        /// <summary>
        /// Static, so Initialize calls on all instances run one at a time, while IsInitialized
        /// itself is kept per instance.
        /// </summary>
        private static object InitLock = new object();
        /// <summary>
        /// Most action methods lock their own object, so the same action cannot be built
        /// concurrently on one instance while different actions may overlap. RescanNetwork takes
        /// ResumeLock, so a rescan waits for a resume in progress.
        /// </summary>
        private object PositionLock = new object();
        private object ProtocolLock = new object();
        private object PlayMediaLock = new object();
        private object InjectLock = new object();
        private object InjectPhotoListLock = new object();
        private object SetMetaLock = new object();
        private object PauseLock = new object();
        private object ResumeLock = new object();
        private object StopLock = new object();
        private object VolumeLock = new object();
        private object GetVolumeLock = new object();
        private object SeekLock = new object();
        private object PlayStateLock = new object();
        private object RescanLock = new object();
        /// <summary>
        /// The three native callback kinds each take their own lock, so callbacks of one kind are
        /// handled one at a time per instance.
        /// </summary>
        private object StatusCallbackLock = new object();
        private object CommandResponseLock = new object();
        private object ExceptLock = new object();
        private object NofityLock = new object();
        #endregion
        
        /// <summary>
        /// The description path comes from Environment.CurrentDirectory at construction time, not
        /// from the executable's folder. For example, a working directory of "C:\App" gives
        /// "C:\App\config\DMC\MRCP\xml".
        /// </summary>
        internal MediaRndrCtrlPnt()
        {
            IsInitialized = false;
            string descPath = System.Environment.CurrentDirectory;
            descPath += @"\config\DMC\MRCP\xml";
            Initialize(descPath);
        }

        /// <summary>
        /// Lets the caller choose the description directory. The rest of the setup is identical to
        /// the default constructor.
        /// </summary>
        internal MediaRndrCtrlPnt(string descPath)
        {
            IsInitialized = false;
            Initialize(descPath);
        }

        /// <summary>
        /// 초기화
        /// </summary>
        /// <param name="descPath"></param>
        private void Initialize(string descPath)
        {
            // The IsInitialized check and set both happen inside the lock, so two threads
            // initializing the same instance cannot both reach the native initializer.
            lock (InitLock)
            {
                if (IsInitialized)
                {
                    return;
                }

                // Cleared before the native call, which overwrites it with the assigned profile
                // ID.
                ProfileID = 0;
                // The delegates must be stored in MRCPInit before it is passed by ref below, so
                // that native exception, device, status and command-response callbacks all reach
                // this instance.
                MRCPInit.fnException = new SMPMRCPExceptionCallback(MRCPExceptionNotification);
                MRCPInit.fnDeviceNotify = new SMPMRCPDeviceNotificationCallback(MRCPDeviceInfoNotification);
                MRCPInit.fnEventNotify = new SMPMRCPDeviceStatusNotificationCallback(MRCPDeviceStatusNotificationCallback);
                MRCPInit.fnCommandResponse = new SMPMRCPCommandResponseCallback(MRCPCommandResponse);

                // IsInitialized and the log line follow whenever this call returns without
                // throwing, whatever error code it produces.
                SMPmrcp.SMPMRCPInitialize(ref MRCPInit, out _profileID, descPath);
                // A fresh profile is not running until Start succeeds.
                IsRunning = false;
                IsInitialized = true;

                Win32.OutputDebugString("[SMP] SMPMRCP Initialized!");
            }
        }

        /// <summary>
        /// EventRegsitration
        /// </summary>
        /// <param name="friendlyName">자신의 friendly Name을 등록해야 함. 그렇지 않으면 널포인터 예외 발생</param>
        internal void Start(string friendlyName)
        {
            // Repeated Start calls are ignored while running.
            if (IsRunning)
            {
                return;
            }

            try
            {
                // Uses the same format as SetUserAgent. For example, friendlyName "PC" gives
                // "DLNADOC/1.50 SEC_HHP_PC/1.0  MS-DeviceCaps/1024", with two spaces before
                // "MS-DeviceCaps". A null name becomes an empty slot in String.Format.
                string UAString = String.Format("DLNADOC/1.50 SEC_HHP_{0}/1.0  MS-DeviceCaps/1024", friendlyName);
                SMPmrcp.SMPMRCPStart(ProfileID, UAString);
                // Reached only if SMPMRCPStart does not throw; its returned code is not consulted.
                IsRunning = true;
            }
            catch
            {
                // Swallowed after logging, which leaves IsRunning false so that a later Start
                // tries again.
                Win32.LogException("Fail To MRCP Start");
            }
        }

        internal void Stop()
        {
            if (!IsRunning)
            {
                return;
            }

            try
            {
                // Every event handler is dropped before the native stop, so subscribers must
                // register again after a restart. Callbacks that still arrive find null handlers
                // and raise nothing.
                m = null;
                n = null;
                o = null;
                q = null;
                r = null;
                s = null;
                t = null;
                u = null;
                v = null;
                w = null;

                // IsRunning is cleared only if this returns without throwing. On an exception the
                // instance still reports running and the catch only logs.
                SMPmrcp.SMPMRCPStop(ProfileID);
                IsRunning = false;
            }
            catch (Exception e)
            {
                Win32.LogException("Fail To MRCP Stop", e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Stops first if running, then terminates the native profile. A termination exception is
        /// logged, not rethrown. IsInitialized is left true, so Initialize cannot be used to
        /// reinitialize this same object.
        /// </summary>
        public void Dispose()
        {
            if (IsRunning)
            {
                Stop();
            }

            try
            {
                SMPmrcp.SMPMRCPTerminate(ProfileID);
            }
            catch (Exception e)
            {
                Win32.LogException("Fail To MRCP Terminate", e.Message, e.InnerException);
            }
        }

        public bool SubscribeDevice(string udn)
        {
            try
            {
                // True only when the native call returns DERR_NO_ERROR. Any exception is logged
                // and turned into false.
                return (SMPmrcp.SMPMRCPSubscribeDevice(ProfileID, udn) == SMP_ERROR_CODE.DERR_NO_ERROR);
            }
            catch (Exception e)
            {
                Win32.LogException("Fail To MRCP Subscribe Device", e.Message, e.InnerException);
                return false;
            }
        }

        /// <summary>
        /// Only sends the request. The position arrives later through MRCPCommandResponse,
        /// ProcessGetPositionInfoResponse and OnPositionInfoReceived. The return value says only
        /// whether every send step reported DERR_NO_ERROR.
        /// </summary>
        public bool GetPositionInfoAsync(string udn)
        {
            lock (PositionLock)
            {
                try
                {
                    IntPtr actionResponse;
                    // A request handle is allocated per call and released before returning. The
                    // asynchronous response comes back in a separate parameter list.
                    actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

                    // Instance ID "0" is used for every AVTransport and RenderingControl action in
                    // this class.
                    bool bRet = CheckResult(SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "GetPositionInfo", "0"));
                    // "bRet &= CheckResult(...)" always evaluates the call, so later steps still
                    // run after an earlier one fails, and the result is false if any step failed.
                    // The UDN is also passed as the last argument; MRCPCommandResponse reads a
                    // context string from each response and uses it as the UDN of the event it
                    // raises.
                    bRet &= CheckResult(SMPmrcp.SMPMRCPGetPlayPositioninfo(ProfileID, udn, actionResponse, udn));

                    SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP GetPosition", e.Message, e.InnerException);
                    return false;
                }
            }
        }

        /// <summary>
        /// The renderer-added event depends on this check: a null description, or one without a
        /// non-empty AVTransport service, means the renderer is not reported.
        /// </summary>
        private bool IsPlayableDevice(DeviceDescription descript)
        {
            if (descript == null)
            {
                return false;
            }

            Service avTransportService = descript.Device.GetService(ServiceType.AVTransport);
            if (Service.IsNullOrEmpty(avTransportService))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the description XML through the server-side (MSCP) binding with this class's
        /// profile ID, then copies it from the native UTF-16 pointer into a managed string.
        /// </summary>
        private string GetDeviceDescriptXML(string dmrUDN)
        {
            IntPtr urlPtr = new IntPtr();
            SMPmscp.HSmpMSCPGetDeviceDescriptionXML(ProfileID, dmrUDN, ref urlPtr);
            return Marshal.PtrToStringUni(urlPtr);
        }

        /// <summary>
        /// XML 경로가 만료 될수 있기 때문에 수시로 가져와서 파싱해야 한다.
        /// 그렇지 않으면 Plain String 형태로 변환해서 필요할 때 HttpClient로 읽어들여야한다.
        /// </summary>
        /// <param name="dmrUDN"></param>
        /// <returns></returns>
        private DeviceDescription GetDeviceDescription(string dmrUDN, string ip, string port, string basePath)
        {
            // An empty or null UDN skips the native lookup and yields a description built from
            // default values. Whether IsPlayableDevice accepts it then depends on that default
            // device's services.
            if (String.IsNullOrEmpty(dmrUDN))
            {
                return new DeviceDescription(default(XmlVersion), new MediaDeviceInfo());
            }

            string xml = GetDeviceDescriptXML(dmrUDN);
            // The IP, port and base path travel with the XML into the parser, which receives all
            // three along with the markup.
            return Parser.Common.ParseDevDesc(xml, ip, port, basePath);
        }

        #region Seek And GetMedia TransportState
        /// <summary>
        /// Takes no lock and has no try block, so native exceptions reach the caller. The last
        /// argument is the fixed label "GetTransportSettingsAction" instead of the UDN. The
        /// response only prints play mode and record quality to the console and raises no event.
        /// </summary>
        public bool GetTransportSettingAsync(string udn)
        {
            IntPtr hActionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();
            bool bRet = true;

            bRet &= (SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(hActionResponse, "GetTransportSettings", "0") == SMP_ERROR_CODE.DERR_NO_ERROR);
            bRet &= (SMPmrcp.SMPMRCPGetTransportSettings(ProfileID, udn, hActionResponse, "GetTransportSettingsAction") == SMP_ERROR_CODE.DERR_NO_ERROR);

            SMPmrcp.HSmpMRCPReleaseRequestResources(hActionResponse);

            return bRet;
        }

        public bool GetProtocolInfo(string udn)
        {
            // The response is routed to StoreRendererProtocolInfo, which gives the sink protocol
            // info back to the native side keyed by UDN. IsPlayable later reads a protocol info
            // list for a UDN from the native side.
            lock (ProtocolLock)
            {
                try
                {
                    IntPtr pActionResponse;
                    pActionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();
                    // Only the action name is set here; unlike the other actions, no instance ID
                    // is added.
                    SMPmrcp.HSmpMRCPRQSetActionName(pActionResponse, "GetProtocolInfo");
                    bool bRet = (SMPmrcp.SMPMRCPGetProtocolInfo(ProfileID, udn, pActionResponse, udn) == SMP_ERROR_CODE.DERR_NO_ERROR);
                    SMPmrcp.HSmpMRCPReleaseRequestResources(pActionResponse);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP GetProtocol", e.Message, e.InnerException);
                    return false;
                }
            }
        }
        #endregion

        #region PlayMedia
        public bool PlayMediaAsync(string rendererUDN)
        {
            lock (PlayMediaLock)
            {
                try
                {
                    IntPtr pActionResponse;
                    pActionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

                    bool bRet = CheckResult(SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(pActionResponse, "Play", "0"));

                    // The speed is always 1. The local exists only because the setter takes the
                    // value by ref.
                    int NormalSpeed = 1;
                    bRet &= CheckResult(SMPmrcp.HSmpMRCPRQSetPlaySpeed(pActionResponse, ref NormalSpeed));

                    // The "Play" response is reported through OnCommandResponseReceived as
                    // RendererCommand.Play.
                    bRet &= CheckResult(SMPmrcp.SMPMRCPAVPlay(ProfileID, rendererUDN, pActionResponse, rendererUDN));

                    SMPmrcp.HSmpMRCPReleaseRequestResources(pActionResponse);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP PlayMedia", e.Message, e.InnerException);
                    return false;
                }
            }
        }

        private string HtmlEncode(string inStr)
        {
            // Only strings that contain '&' are changed, and then they are encoded twice. For
            // example, "a&b" becomes "a&amp;b" and then "a&amp;amp;b". A string with '<' but no
            // '&' comes back unchanged, and a null input throws on Contains.
            if (inStr.Contains('&'))
            {
                string n1 = HttpUtility.HtmlEncode(inStr);
                string n2 = HttpUtility.HtmlEncode(n1);

                return n2;
            }
            else
            {
                return inStr;
            }
        }
        #endregion

        #region Inject
        /// <summary>
        /// Sets the renderer's transport URI with DIDL metadata. The steps are: validate, escape
        /// the title, pick a resource URI with IsPlayable, build metadata with SetMetaData, then
        /// send SetAVTransportURI. The outcome arrives later as a SetAVTransportURI command
        /// response. Playback is not started; call PlayMediaAsync afterwards.
        /// </summary>
        public bool InjectMediaAsync(SMPMedia mediaOrg, string rendererUDN)
        {
            lock (InjectLock)
            {
                // The title edits below are made on the object returned by Clone, not on mediaOrg.
                var media = mediaOrg.Clone();
                // ObjectId, ObjectParentId and Title are all required, because SetMetaData writes
                // each into the metadata.
                if (String.IsNullOrEmpty(media.ObjectId) || String.IsNullOrEmpty(media.ObjectParentId) || String.IsNullOrEmpty(media.Title))
                {
                    Win32.LogException("Media ID, ParendID, or Title is null");
                    return false;
                }

                try
                {
                    // '&' must be replaced first, or the '&' inside the later replacements would
                    // be escaped again. Each character ends up escaped twice, e.g. "<" becomes
                    // "&amp;lt;", which survives one decode as "&lt;" when the title is embedded
                    // in the metadata XML.
                    media.Title = media.Title.Replace("&", "&amp;amp;");
                    media.Title = media.Title.Replace("<", "&amp;lt;");
                    media.Title = media.Title.Replace(">", "&amp;gt;");
                    media.Title = media.Title.Replace("\"", "&amp;quot;");
                    media.Title = media.Title.Replace("'", "&amp;apos;");
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP InjectMedia", e.Message, e.InnerException);
                    return false;
                }
                
                try
                {
                    // Without resources there is nothing to match. IsPlayable also reads the first
                    // element, so this non-empty check must stay ahead of it.
                    if (media == null || media.Resources == null || media.Resources.Count <= 0)
                    {
                        Win32.OutputDebugString("[DLNAPlayer] Inject 실패 - Media Resource 가 없습니다.");
                        return false;
                    }

                    string pMatchedURI;
                    // For a non-empty resource list, IsPlayable falls back to the first resource's
                    // URL, so it returns true unless it throws. The real choice it makes is which
                    // URI lands in pMatchedURI.
                    bool bRet = IsPlayable(media.DeviceUDN, out pMatchedURI, media.Resources) == true;

                    if (bRet)
                    {
                        IntPtr pMetadata = new IntPtr();
                        // SetMetaData fills pMetadata with a native metadata handle that describes
                        // only the resource whose URL equals pMatchedURI.
                        if (SetMetaData(ProfileID, media.DeviceUDN, out pMetadata, media, pMatchedURI))
                        {
                            IntPtr actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();
                            bRet &= CheckResult(SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "SetAVTransportURI", "0"));
                            // The chosen URI and the metadata go into the same request, so the
                            // renderer gets the URL together with its matching description.
                            bRet &= CheckResult(SMPmrcp.HSmpMRCPRQSetMatchedURI(actionResponse, pMatchedURI));
                            bRet &= CheckResult(SMPmrcp.HSmpMRCPRQSetMetaData(actionResponse, pMetadata));
                            bRet &= CheckResult(SMPmrcp.SMPMRCPSetAVTransportURI(ProfileID, rendererUDN, actionResponse, rendererUDN));
                            SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

                            return bRet;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP InjectMedia", e.Message, e.InnerException);
                    return false;
                }
            }
        }

        /// <summary>
        /// Skips both IsPlayable and SetMetaData. The URI is taken directly from
        /// media.OriginalMedia.URL, and the metadata handle stays IntPtr.Zero because nothing fills
        /// it.
        /// </summary>
        public bool InjectPhotoListAsync(SMPMedia media, string rendererUDN)
        {
            lock (InjectPhotoListLock)
            {
                // The resource check guards the call only; the resources themselves are not used
                // below.
                if (media == null || media.Resources == null || media.Resources.Count <= 0)
                {
                    Win32.OutputDebugString("[DLNAPlayer] Inject 실패 - Media Resource 가 없습니다.");
                    return false;
                }

                try
                {
                    bool bRet = true;
                    string pMatchedURI = media.OriginalMedia.URL;
                    IntPtr pMetadata = new IntPtr();

                    IntPtr actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();
                    bRet &= CheckResult(SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "SetAVTransportURI", "0"));
                    bRet &= CheckResult(SMPmrcp.HSmpMRCPRQSetMatchedURI(actionResponse, pMatchedURI));
                    bRet &= CheckResult(SMPmrcp.HSmpMRCPRQSetMetaData(actionResponse, pMetadata));
                    bRet &= CheckResult(SMPmrcp.SMPMRCPSetAVTransportURI(ProfileID, rendererUDN, actionResponse, rendererUDN));
                    SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP InjectMedia", e.Message, e.InnerException);
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds an object description on a handle from the MRCP allocator using the MSCP setters,
        /// then converts it into AVTransport URI metadata through the out pointer. The handle is
        /// released after the metadata is produced. Returns false if any setter reported an error.
        /// </summary>
        private bool SetMetaData(int gnMRCPProfileID,  string pRendererUDN, out IntPtr pMetadata, SMPMedia media, string MatchedURI)
        {
            lock (SetMetaLock)
            {
                try
                {
                    bool bRet = true;
                    IntPtr hResource = SMPmrcp.HSmpMRCPAllocRequestResources();

                    bRet &= (SMPmscp.HSmpMSCPRQSetObjectID(hResource, media.ObjectId) == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmscp.HSmpMSCPRQSetObjectParentID(hResource, media.ObjectParentId) == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmscp.HSmpMSCPRQSetObjectTitle(hResource, media.Title) == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmscp.HSmpMSCPCRSetObjectDate(hResource, media.CreateDate) == SMP_ERROR_CODE.DERR_NO_ERROR);

                    // Maps ObjectType to the fixed type strings the setter accepts. Any other
                    // value becomes "UNKNOWN".
                    switch (media.Type)
                    {
                        case ObjectType.Container:
                            bRet &= (SMPmscp.HSmpMSCPRQSetObjectType(hResource, "CONTAINER") == SMP_ERROR_CODE.DERR_NO_ERROR);
                            break;
                        case ObjectType.Image:
                            bRet &= (SMPmscp.HSmpMSCPRQSetObjectType(hResource, "IMAGE") == SMP_ERROR_CODE.DERR_NO_ERROR);
                            break;
                        case ObjectType.Video:
                            bRet &= (SMPmscp.HSmpMSCPRQSetObjectType(hResource, "VIDEO") == SMP_ERROR_CODE.DERR_NO_ERROR);
                            break;
                        case ObjectType.Audio:
                            bRet &= (SMPmscp.HSmpMSCPRQSetObjectType(hResource, "AUDIO") == SMP_ERROR_CODE.DERR_NO_ERROR);
                            break;
                        default:
                            bRet &= (SMPmscp.HSmpMSCPRQSetObjectType(hResource, "UNKNOWN") == SMP_ERROR_CODE.DERR_NO_ERROR);
                            break;
                    }

                    foreach (Resource res in media.Resources)
                    {
                        // Only the first resource whose URL compares equal to MatchedURI is added,
                        // and then the loop stops. If none matches, no resource is added, but the
                        // count below is still set to 1.
                        if (res.URL.CompareTo(MatchedURI) == 0)
                        {
                            IntPtr pItemResource = SMPmrcp.HSmpMRCPAllocRequestResources();
                            // Each optional attribute is sent only when present, so empty fields
                            // are left out of the metadata instead of being written as blanks.
                            if (!String.IsNullOrEmpty(res.URL))
                            {
                                bRet &= (SMPmscp.HSmpMSCPRQSetObjectURI(pItemResource, res.URL) == SMP_ERROR_CODE.DERR_NO_ERROR);
                            }

                            if (!String.IsNullOrEmpty(res.Transport))
                            {
                                bRet &= (SMPmscp.HSmpMSCPRQSeTransportProtocol(pItemResource, res.Transport) == SMP_ERROR_CODE.DERR_NO_ERROR);
                            }

                            if (!String.IsNullOrEmpty(res.Mimetype))
                            {
                                bRet &= (SMPmscp.HSmpMSCPRQSetObjectMimeType(pItemResource, res.Mimetype) == SMP_ERROR_CODE.DERR_NO_ERROR);
                            }

                            if (!String.IsNullOrEmpty(res.Size))
                            {
                                bRet &= (SMPmscp.HSmpMSCPRQSetObjectSize(pItemResource, res.Size) == SMP_ERROR_CODE.DERR_NO_ERROR);
                            }

                            if (!String.IsNullOrEmpty(res.Resolution))
                            {
                                bRet &= (SMPmscp.HSmpMSCPRQSetObjectResolution(pItemResource, res.Resolution) == SMP_ERROR_CODE.DERR_NO_ERROR);
                            }

                            if (res.Duration > 0)
                            {
                                // Multiplied by 1000 before sending; for example, 90 becomes
                                // 90000. ProcessGetPositionInfoResponse divides native values by
                                // 1000 in the other direction.
                                bRet &= (SMPmscp.HSmpMSCPRQSetObjectDuration(pItemResource, res.Duration * 1000) == SMP_ERROR_CODE.DERR_NO_ERROR);
                            }

                            if (!String.IsNullOrEmpty(res.ProtocolInfo))
                            {
                                // Keeps the text after the last ':'. For example,
                                // "http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4;DLNA.ORG_OP=01" gives
                                // "DLNA.ORG_PN=AVC_MP4;DLNA.ORG_OP=01". With no colon, LastIndexOf
                                // gives -1, Remove(0, 0) runs, and the whole string is kept.
                                string pField4 = res.ProtocolInfo.Remove(0, res.ProtocolInfo.LastIndexOf(':') + 1);
                                if (!String.IsNullOrEmpty(pField4))
                                {
                                    bRet &= (SMPmscp.HSmpMSCPRQSetObjectAdditionalProtocolInfo(pItemResource, pField4) == SMP_ERROR_CODE.DERR_NO_ERROR);
                                }
                            }
                            bRet &= (SMPmscp.HSmpMSCPRQAddObjectResource(hResource, pItemResource) == SMP_ERROR_CODE.DERR_NO_ERROR);

                            break;
                        }
                    }
                    // Always declares exactly one resource, matching the single resource the loop
                    // can add.
                    bRet &= (SMPmscp.HSmpMSCPRQSetObjectNumberOfResources(hResource, 1) == SMP_ERROR_CODE.DERR_NO_ERROR);

                    bRet &= (SMPmscp.HSmpMSCPRQGetAVTransportURIMetadata(hResource, out pMetadata) == SMP_ERROR_CODE.DERR_NO_ERROR);

                    SMPmrcp.HSmpMRCPReleaseRequestResources(hResource);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP SetMetaData", e.Message, e.InnerException);
                    // An out parameter must be assigned on every path, so the failure path sets it
                    // to IntPtr.Zero.
                    pMetadata = IntPtr.Zero;
                    return false;
                }
            }
        }
        #endregion

        #region PauseMedia
        /// <summary>
        /// The result arrives later as a "Pause" command response through
        /// OnCommandResponseReceived.
        /// </summary>
        public bool PauseMediaAsync(string rendererUDN)
        {
            lock (PauseLock)
            {
                try
                {
                    IntPtr actionResponse;
                    actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

                    bool bRet = (SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "Pause", "0") == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmrcp.SMPMRCPAVPause(ProfileID, rendererUDN, actionResponse, rendererUDN) == SMP_ERROR_CODE.DERR_NO_ERROR);
                    SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP PauseMedia", e.Message, e.InnerException);
                    return false;
                }
            }
        }
        #endregion

        #region ResumeMedia
        /// <summary>
        /// Builds the same request as PlayMediaAsync, with action "Play" and speed 1, but sends it
        /// through SMPMRCPAVResume. A response named "Play" or "Resume" is reported as
        /// RendererCommand.Play.
        /// </summary>
        public bool ResumeMediaAsync(string rendererUDN)
        {
            lock (ResumeLock)
            {
                try
                {
                    IntPtr actionResponse;
                    actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

                    bool bRet = CheckResult(SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "Play", "0"));

                    int NormalSpeed = 1;
                    bRet &= CheckResult(SMPmrcp.HSmpMRCPRQSetPlaySpeed(actionResponse, ref NormalSpeed));

                    bRet &= CheckResult(SMPmrcp.SMPMRCPAVResume(ProfileID, rendererUDN, actionResponse, rendererUDN));

                    SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP ResumeMedia", e.Message, e.InnerException);
                    return false;
                }
            }
        }
        #endregion

        #region StopMedia
        /// <summary>
        /// The result arrives later as a "Stop" command response through OnCommandResponseReceived.
        /// </summary>
        public bool StopMediaAsync(string rendererUDN)
        {
            lock (StopLock)
            {
                try
                {
                    IntPtr actionResponse;
                    actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

                    bool bRet = CheckResult(SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "Stop", "0"));
                    bRet &= CheckResult(SMPmrcp.SMPMRCPAVStop(ProfileID, rendererUDN, actionResponse, rendererUDN));

                    SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP StopMedia", e.Message, e.InnerException);
                    return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Turns a native code into a bool and writes any non-success code name to the debug
        /// output. It does not throw, so callers chain several steps with "&amp;=".
        /// </summary>
        private static bool CheckResult(SMP_ERROR_CODE result)
        {
            if (result != SMP_ERROR_CODE.DERR_NO_ERROR)
            {
                Win32.OutputDebugString("[Exception] Code : " + result.ToString());
                return false;
            }
            else
            {
                return true;
            }
        }

        #region FrameWork 1.0
        #region SetVolume
        /// <summary>
        /// The volume is passed as a fraction and multiplied by 100 with truncation. For example,
        /// 0.355 gives 35 and 1.0 gives 100. Only the "Master" channel is set.
        /// </summary>
        public bool SetVolumeAsync(string rendererUDN, double volume)
        {
            lock (VolumeLock)
            {
                try
                {
                    IntPtr actionResponse;
                    actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

                    int vol = (int)(volume * 100);
                    bool bRet = (SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "SetVolume", "0") == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmrcp.HSmpMRCPRQSetVolumeChannel(actionResponse, "Master") == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmrcp.HSmpMRCPRQSetVolume(actionResponse, out vol) == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmrcp.SMPMRCPSetVolume(ProfileID, rendererUDN, actionResponse, rendererUDN) == SMP_ERROR_CODE.DERR_NO_ERROR);

                    SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP SetVolume", e.Message, e.InnerException);
                    return false;
                }
            }
        }
        #endregion

        #region GetVolume
        /// <summary>
        /// Asks for the "Master" channel volume. The answer is divided by 100.0 in
        /// ProcessGetVolumeResponse and delivered through OnVolumeReceived.
        /// </summary>
        public bool GetVolumeAsync(string rendererUDN)
        {
            lock (GetVolumeLock)
            {
                try
                {
                    IntPtr actionResponse;
                    actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

                    bool bRet = (SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "GetVolume", "0") == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmrcp.HSmpMRCPRQSetVolumeChannel(actionResponse, "Master") == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmrcp.SMPMRCPGetVolume(ProfileID, rendererUDN, actionResponse, rendererUDN) == SMP_ERROR_CODE.DERR_NO_ERROR);

                    SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

                    return bRet;
                }
                catch (Exception e )
                {
                    Win32.LogException("Fail To MRCP GetVolume", e.Message, e.InnerException);
                    return false;
                }
            }
        }
        #endregion

        #region Seek
        /// <summary>
        /// Seeks with unit "REL_TIME". The position is handed to the setter unchanged, with no
        /// scaling here. The result arrives as a "Seek" command response.
        /// </summary>
        public bool SeekAsync(string rendererUDN, int pos)
        {
            lock (SeekLock)
            {
                try
                {
                    IntPtr actionResponse;
                    actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

                    bool bRet = (SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "Seek", "0") == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmrcp.HSmpMRCPRQSetSeekUnit(actionResponse, "REL_TIME") == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmrcp.HSmpMRCPRQSetCurrPos(actionResponse, out pos) == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmrcp.SMPMRCPAVSeek(ProfileID, rendererUDN, actionResponse, rendererUDN) == SMP_ERROR_CODE.DERR_NO_ERROR);

                    SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP SeekAsync", e.Message, e.InnerException);
                    return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Sends "GetTransportInfo". The response is unpacked in ProcessPlaybackCommandResponse and
        /// delivered through OnTransportInfoReceived.
        /// </summary>
        public bool GetPlayState(string rendererUDN)
        {
            lock (PlayStateLock)
            {
                try
                {
                    IntPtr actionResponse;
                    actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

                    bool bRet = (SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "GetTransportInfo", "0") == SMP_ERROR_CODE.DERR_NO_ERROR);
                    bRet &= (SMPmrcp.SMPMRCPGetPlayState(ProfileID, rendererUDN, actionResponse, rendererUDN) == SMP_ERROR_CODE.DERR_NO_ERROR);

                    SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

                    return bRet;
                }
                catch (Exception e)
                {
                    Win32.LogException("Fail To MRCP GetPlayState", e.Message, e.InnerException);
                    return false;
                }
            }
        }
        #endregion

        public bool RescanNetwork()
        {
            // Shares ResumeLock with ResumeMediaAsync, so a rescan and a resume on the same
            // instance never run at the same time.
            lock (ResumeLock)
            {
                try
                {
                    return (SMPmrcp.SMPMRCPRescanNetwork(ProfileID) == SMP_ERROR_CODE.DERR_NO_ERROR);
                }
                catch( Exception e )
                {
                    Win32.LogException("Fail To MRCP Rescan DMR", e.Message, e.InnerException);
                    return false;
                }
            }
        }

        /// <summary>
        /// Takes no lock and has no try, so native exceptions reach the caller. The response raises
        /// OnCurrentTransportActionRecieved with the raw action string.
        /// </summary>
        public bool GetCurrentTransportAction(string udn)
        {
            bool bRet = true;

            IntPtr actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();
            bRet &= (SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "GetCurrentTransportActions", "0") == SMP_ERROR_CODE.DERR_NO_ERROR);
            bRet &= (SMPmrcp.SMPMRCPGetCurrentTransportActions(ProfileID, udn, actionResponse, udn) == SMP_ERROR_CODE.DERR_NO_ERROR);
            SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);

            return bRet;
        }

        public bool SetUserAgent(string userAgent)
        {
            // Builds the same user-agent format as Start. For example, "PC" gives "DLNADOC/1.50
            // SEC_HHP_PC/1.0  MS-DeviceCaps/1024".
            string UAString = String.Format("DLNADOC/1.50 SEC_HHP_{0}/1.0  MS-DeviceCaps/1024", userAgent);
            return (SMPmrcp.SMPMRCPSetUserAgent(ProfileID, UAString) == SMP_ERROR_CODE.DERR_NO_ERROR);
        }

        /// <summary>
        /// Looks up the device record through the MSCP binding with this profile ID, then copies
        /// its IP and port as strings. The native return codes are not checked, and the port is
        /// read as a string, not a number.
        /// </summary>
        private NetServiceInfo GetServiceIPAndPort( string dmrUDN )
        {
            IntPtr pDevicePtr = new IntPtr();
            IntPtr pIPAddr = new IntPtr();
            IntPtr pPort = new IntPtr();
            SMPmscp.SMPMSCPGetDeviceInfo( ProfileID, dmrUDN, out pDevicePtr );
            SMPmscp.HSmpMSCPCRGetDevicePort( pDevicePtr, ref pPort );
            SMPmscp.HSmpMSCPCRGetDeviceIPAddress( pDevicePtr, ref pIPAddr );
            return new NetServiceInfo( Marshal.PtrToStringUni( pIPAddr ), Marshal.PtrToStringUni( pPort ) );
        }

        /// <summary>
        /// Only the send step's code decides the result; the two setup calls are not checked. The
        /// response reaches ProcessGetMuteResponse only when the action name has no "COMMAND_ERROR"
        /// in it.
        /// </summary>
        public bool GetMuteStateAsync(string dmrUDN)
        {
            IntPtr actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

            SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "GetMute", "0");
            SMPmrcp.HSmpMRCPRQSetVolumeChannel(actionResponse, "Master");

            bool bRet = (SMPmrcp.SMPMRCPGetMute(ProfileID, dmrUDN, actionResponse, dmrUDN) == SMP_ERROR_CODE.DERR_NO_ERROR);

            SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);
            
            return bRet;
        }

        /// <summary>
        /// The desired mute is sent as "1" or "0". The last argument is "SetMute" or "SetUnMute"
        /// instead of the UDN. No branch in MRCPCommandResponse matches "SetMute", so its response
        /// raises no event.
        /// </summary>
        public bool SetMuteAsync(string dmrUDN, bool flag)
        {
            IntPtr actionResponse = SMPmrcp.HSmpMRCPAllocRequestResources();

            SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(actionResponse, "SetMute", "0");
            SMPmrcp.HSmpMRCPRQSetVolumeChannel(actionResponse, "Master");


            if (flag)
            {
                SMPmrcp.HSmpMRCPRQSetDesiredMute(actionResponse, "1");
                bool bRet = (SMPmrcp.SMPMRCPSetMute(ProfileID, dmrUDN, actionResponse, "SetMute") == SMP_ERROR_CODE.DERR_NO_ERROR);
                SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);
                return bRet;
            }
            else
            {
                SMPmrcp.HSmpMRCPRQSetDesiredMute(actionResponse, "0");
                bool bRet = (SMPmrcp.SMPMRCPSetMute(ProfileID, dmrUDN, actionResponse, "SetUnMute") == SMP_ERROR_CODE.DERR_NO_ERROR);
                SMPmrcp.HSmpMRCPReleaseRequestResources(actionResponse);
                return bRet;
            }

        }

        #region Common Fucntion(s) For CallBacks
        /// <summary>
        /// The dispatcher uses Contains, but this method matches exact names with CompareTo, so a
        /// name that only contains "Play" passes dispatch and raises nothing here. Each branch
        /// checks the handler for null, so calls after Stop are silent.
        /// </summary>
        internal void ProcessPlaybackCommandResponse(int nProfileID, string pActionname, SMP_ERROR_CODE nErr, IntPtr pParamList, string udn)
        {
            if (pActionname.CompareTo("SetAVTransportURI") == 0 )
            {
                if ( t != null )
                {
                    t( new CommandResponseInfo( udn, RendererCommand.SetAVTransportURI, nErr ) );
                }
            }
            else if (pActionname.CompareTo("Play") == 0)
            {
                if ( t != null )
                {
                    t( new CommandResponseInfo( udn, RendererCommand.Play, nErr ) );
                }
            }
            else if (pActionname.CompareTo("Stop") == 0)
            {
                if ( t != null )
                {
                    t( new CommandResponseInfo( udn, RendererCommand.Stop, nErr ) );
                }
            }
            else if (pActionname.CompareTo("Pause") == 0)
            {
                if ( t != null )
                {
                    t( new CommandResponseInfo( udn, RendererCommand.Pause, nErr ) );
                }
            }
            else if (pActionname.CompareTo("Resume") == 0)
            {
                if ( t != null )
                {
                    t( new CommandResponseInfo( udn, RendererCommand.Play, nErr ) );
                }
            }
            else if ( pActionname.CompareTo( "Seek" ) == 0 )
            {
                if ( t != null )
                {
                    t( new CommandResponseInfo( udn, RendererCommand.Seek, nErr ) );
                }
            }
            else if (pActionname.CompareTo("GetTransportInfo") == 0)
            {
                // Set to -1 first, so if the native getter does not write them, the event carries
                // -1. Casting -1 gives a PLAYBACK_STATE value that may not be defined.
                int nCurrentTransportState = -1;
                int nCurrentTransportStatus = -1;
                int nCurrentSpeed = -1;

                SMPmrcp.HSmpMRCPRQGetTransportInfo(pParamList, out nCurrentTransportState, out nCurrentTransportStatus, out nCurrentSpeed);
                PLAYBACK_STATE playState = (PLAYBACK_STATE)nCurrentTransportState;
                if ( r != null )
                {
                    r( new TransportInfo( udn, playState, nCurrentTransportStatus, nCurrentSpeed, nErr ) );
                }
            }
        }

        /// <summary>
        /// Both values are divided by 1000 with integer division. For example, a duration of 95500
        /// gives 95 and a position of 1999 gives 1. nErr is not checked, so a failed response still
        /// raises an event.
        /// </summary>
        internal void ProcessGetPositionInfoResponse(int nProfileID, string nEvent, SMP_ERROR_CODE nErr, IntPtr pParamList, string udn)
        {
            int nCurrentPos, nDuration;

            SMPmrcp.HSmpMRCPCRGetTrackDuration(pParamList, out nDuration);
            SMPmrcp.HSmpMRCPCRGetRelTime(pParamList, out nCurrentPos);

            int duration = nDuration / 1000;
            int position = nCurrentPos / 1000;
            
            if ( o != null )
            {
                o( new PositionInfo( udn, duration, position ) );
            }
        }

        internal void StoreRendererProtocolInfo(int nProfileID, string nEvent, SMP_ERROR_CODE nErr, IntPtr pParamList, string udn)
        {
            IntPtr pProtocolInfo_Ptr;
            pProtocolInfo_Ptr = new IntPtr();

            // The sink protocol info is copied as a UTF-16 string and handed back to the native
            // store for this UDN before the event is raised.
            SMPmrcp.HSmpMRCPCRGetSinkProtocolInfo(pParamList, ref pProtocolInfo_Ptr);
            string protocolInfo = Marshal.PtrToStringUni(pProtocolInfo_Ptr);

            SMPmrcp.SMPMRCPstoreRendererProtocolInfo(protocolInfo, udn);

            if ( q != null )
            {
                q( new ProtocolInfo( udn, protocolInfo ) );
            }
        }

        internal void ProcessGetVolumeResponse(int nProfileID, string nEvent, SMP_ERROR_CODE nErr, IntPtr pParamList, string udn)
        {
            int nVolume;
            SMPmrcp.HSmpMRCPRQGetVolume(pParamList, out nVolume);

            if ( s != null )
            {
                // For example, a native volume of 35 becomes 0.35.
                s( new VolumeInfo( udn, nVolume / 100.0D ) );
            }
        }
        #endregion

        #region SMPEvent Handler
        /// <summary>
        /// Handles status events: validate, read the UDN and service type, then classify each state
        /// variable and raise OnDeviceDescribed for it. The event's info resources are released on
        /// the invalid path and after the loop.
        /// </summary>
        internal void MRCPDeviceStatusNotificationCallback(int nConnectionID, SMP_ERROR_CODE nErr, IntPtr pEvent)
        {
            lock (StatusCallbackLock)
            {
                try
                {
                    IntPtr pServiceType = new IntPtr();
                    IntPtr pVarName_Ptr = new IntPtr();
                    IntPtr pVarValue_Ptr = new IntPtr();
                    int nStateVarCount = 0;

                    // An event that fails validation is released and dropped here, before any of
                    // its fields are read.
                    if (!SMPmrcp.HSmpMRCPValidateInfo("STATUS_NOFITICATION", pEvent))
                    {
                        SMPmrcp.HSmpMRCPReleaseInfoResources(pEvent);
                        return;
                    }

                    IntPtr DeviceUDN_Ptr = new IntPtr();
                    SMPmrcp.HSmpMRCPDIGetDeviceUDN(pEvent, ref DeviceUDN_Ptr);
                    string DeviceUDN = Marshal.PtrToStringUni(DeviceUDN_Ptr);
                    SMPmrcp.HSmpMRCPDIGetServiceType(pEvent, ref pServiceType);
                    SMPmrcp.HSmpMRCPDIGetNumOfArgument(pEvent, out nStateVarCount);

                    for ( int nIndex = 0; nIndex < nStateVarCount; nIndex++ )
                    {
                        SMP_EVENT result = SMP_EVENT.COMMAND_ERROR;
                        SMPmrcp.HSmpMRCPDIGetStateVariable(pEvent, nIndex, ref pVarName_Ptr, ref pVarValue_Ptr);
                        string varValue = Marshal.PtrToStringUni(pVarValue_Ptr);
                        // Uppercased so matching ignores case. For example, "TransportState
                        // Playing" becomes "TRANSPORTSTATE PLAYING". The prefix test requires a
                        // space after "TRANSPORTSTATE".
                        varValue = varValue.ToUpper();

                        if ( varValue.Contains( "TRANSPORTSTATE " ) )
                        {
                            // Checked in this order, and the first match wins. "PAUSED_PLAYBACK"
                            // does not contain "PLAYING", so it falls to the "PAUSED" branch.
                            if ( varValue.Contains("PLAYING") )
                            {
                                result = SMP_EVENT.SMP_DMR_PLAYING;
                            }
                            else if ( varValue.Contains ("STOPPED") )
                            {
                                result = SMP_EVENT.SMP_DMR_STOPPED;
                            }
                            else if (varValue.Contains("PAUSED"))
                            {
                                result = SMP_EVENT.SMP_DMR_PAUSED_PLAYBACK;
                            }
                            else if (varValue.Contains("TRANSITIONING"))
                            {
                                result = SMP_EVENT.SMP_DMR_TRANSITIONING;
                            }
                            else if (varValue.Contains("NO_MEDIA_PRESENT"))
                            {
                                result = SMP_EVENT.SMP_DMR_NO_MEDIA_PRESENT;
                            }
                        }
                        // The service type string is copied on every pass, and the event fires for
                        // each variable, including ones left as COMMAND_ERROR.
                        SubscribeInfo sInfo = new SubscribeInfo( DeviceUDN, Marshal.PtrToStringUni( pServiceType ), result );
                        if ( u != null ) 
                        {
                            u( sInfo );
                        }
                    }
                    SMPmrcp.HSmpMRCPReleaseInfoResources( pEvent );
                }
                catch
                {
                    Win32.LogException("Fail To MRCP DeviceStatusNotification Callback Handle");
                }
            }
        }
        #endregion

        #region SMP CommandResponse Handler
        /// <summary>
        /// Runs under CommandResponseLock. It reads the context string attached to the response and
        /// uses it as the UDN, then dispatches on the first action-name match with Contains. The
        /// response parameter list is released after the chosen handler returns.
        /// </summary>
        internal void MRCPCommandResponse(int nConnectionID, string pActionname, SMP_ERROR_CODE nErr, IntPtr pParamList)
        {
            lock (CommandResponseLock)
            {
                try
                {
                    IntPtr udn_Ptr = new IntPtr();
                    SMPmrcp.HSmpMRCPCRGetTCharContext(pParamList, ref udn_Ptr);
                    string udn = Marshal.PtrToStringUni(udn_Ptr);

                    // This group is tested first, so any action name containing one of these words
                    // goes to the playback handler, even if a later test would also match.
                    if (pActionname.Contains("Play") ||
                        pActionname.Contains("Stop") ||
                        pActionname.Contains("Pause") ||
                        pActionname.Contains("Resume") ||
                        pActionname.Contains("Seek") ||
                        pActionname.Contains("GetTransportInfo") ||
                        pActionname.Contains("SetAVTransportURI"))
                    {
                        ProcessPlaybackCommandResponse(nConnectionID, pActionname, nErr, pParamList, udn);
                    }
                    else if (pActionname.Contains("GetVolume"))
                    {
                        ProcessGetVolumeResponse(nConnectionID, pActionname, nErr, pParamList, udn);
                    }
                    else if (pActionname.Contains("GetPositionInfo"))
                    {
                        ProcessGetPositionInfoResponse(nConnectionID, pActionname, nErr, pParamList, udn);
                    }
                    else if (pActionname.Contains("GetProtocolInfo"))
                    {
                        StoreRendererProtocolInfo(nConnectionID, pActionname, nErr, pParamList, udn);
                    }
                    else if (pActionname.Contains("GetTransportSettings"))
                    {
                        ProcessGetTransportSettingsResponse(nConnectionID, pActionname, nErr, pParamList, udn);    
                    }
                    else if (pActionname.Contains("GetCurrentTransportActions"))
                    {
                        ProcessGetCurrentTransportActionsResponse(nConnectionID, pActionname, nErr, pParamList, udn);
                    }
                    else if (!pActionname.Contains("COMMAND_ERROR") && pActionname.Contains("GetMute"))
                    {
                        ProcessGetMuteResponse(nConnectionID, pActionname, nErr, pParamList, udn);
                    }
                    SMPmrcp.HSmpMRCPReleaseResponseResources(pParamList);
                }
                catch
                {
                    Win32.LogException("Fail To MRCP CommandResponse CallBack Handle");
                }
            }
        }

        /// <summary>
        /// A failed response, or a failed getter, raises UNKOWN. Otherwise "0" raises OFF and every
        /// other string raises ON.
        /// </summary>
        private void ProcessGetMuteResponse(int nProfileID, string nEvent, SMP_ERROR_CODE nErr, IntPtr pParamList, string udn)
        {
            SMP_ERROR_CODE nResult = SMP_ERROR_CODE.DERR_NO_ERROR;
            IntPtr DesiredMute_Ptr = new IntPtr();
            string strDesiredMute;

            nResult = SMPmrcp.HSmpMRCPRQGetMuteState(pParamList, ref DesiredMute_Ptr);
            strDesiredMute = Marshal.PtrToStringUni(DesiredMute_Ptr);

            if (nErr != SMP_ERROR_CODE.DERR_NO_ERROR || nResult != SMP_ERROR_CODE.DERR_NO_ERROR)
            {
                if ( w != null )
                {
                    w( new MuteInfo( udn, MuteState.UNKOWN ) );
                }
                return;
            }
            
            if ( strDesiredMute.Equals( "0" ) )
            {
                if ( w != null )
                {
                    w( new MuteInfo( udn, MuteState.OFF ) );
                }
            }
            else
            {
                if ( w != null )
                {
                    w( new MuteInfo( udn, MuteState.ON ) );
                }
            }
        }

        /// <summary>
        /// nErr is not consulted, so the raw string, which may be null, is passed to the handler
        /// even for a failed response.
        /// </summary>
        public void ProcessGetCurrentTransportActionsResponse(int nProfileID, string nEvent, SMP_ERROR_CODE nErr, IntPtr pParamList, string udn)
        {
            IntPtr pValue_Ptr = new IntPtr();
            string strValue = null;

            SMPmrcp.HSmpMRCPRQGetCurrentTransportActionsValue(pParamList, ref pValue_Ptr);
            strValue = Marshal.PtrToStringUni(pValue_Ptr);
            if ( v != null )
            {
                v( udn, strValue );
            }
        }

        /// <summary>
        /// Only writes the play mode and record-quality mode to the console; no event is raised.
        /// </summary>
        private void ProcessGetTransportSettingsResponse(int nProfileID, string nEvent, SMP_ERROR_CODE nErr, IntPtr pParamList, string dmrUDN)
        {
            IntPtr pOutPlayMode = new IntPtr();
            IntPtr pOutRecQualityMode = new IntPtr();

            SMPmrcp.HSmpMRCPCRGetTransportSettings(pParamList, ref pOutPlayMode, ref pOutRecQualityMode);

            string playmode = Marshal.PtrToStringUni(pOutPlayMode);
            string rec = Marshal.PtrToStringUni(pOutRecQualityMode);
            Console.WriteLine("Current PlayMode : " + playmode + "\nCurrent RecQualityMode : " + rec + "\n");
        }
        #endregion

        #region SMP Notification, Exception Handler
        /// <summary>
        /// 에러 종류
        /// Exception_TYPE_BAD_REQUEST      = 400 /*  ErrCode = 0 - Send Action or GENA request -> HttpStatus OK, but Response's HttpStatus not OK
        ///                                           * ErrCode = 1 - required state variable for event not found in service description.
        ///                                           * ErrCode = 2 - Device find which doesn't have MediaRendererv1 device.
        ///                                           * generated by DMCP  */
        /// WPD_MEM_ALLOC_FAIL              = 700 /* DmrCP MEM alloc failed, can't generate Init session */
        /// EXCEPTION_TYPE_PACKET_MALFORMED = 500
        /// 
        /// </summary>
        /// <param name="pParamList"></param>
        internal void MRCPExceptionNotification(int nProfileID, IntPtr pParamList)
        {
            // Reads the exception type, value and device UDN. Only the three network-interface
            // types lead to any action. The finally block releases pParamList whether or not
            // reading succeeded.
            lock (ExceptLock)
            {
                try
                {
                    IntPtr pExceptionType = new IntPtr();
                    IntPtr pExceptionValue = new IntPtr();

                    SMPmrcp.HSmpMRCPEIGetExceptionType(pParamList, ref pExceptionType);
                    SMPmrcp.HSmpMRCPEIGetExceptionValue(pParamList, ref pExceptionValue);

                    IntPtr pDeviceUDN = new IntPtr();
                    SMPmrcp.HSmpMRCPDIGetDeviceUDN(pParamList, ref pDeviceUDN);
                    String deviceUDN = Marshal.PtrToStringUni(pDeviceUDN);
                    String exceptionType = Marshal.PtrToStringUni(pExceptionType);

                    // 네트워크가 변경될 경우
                    if (exceptionType.CompareTo("NIC_CHANGE") == 0 ||
                        exceptionType.CompareTo("NIC_CONNECTED") == 0 ||
                        exceptionType.CompareTo("NIC_DISCONNECTED") == 0)
                    {
                        // Calls the native rescan directly rather than through RescanNetwork, so
                        // ResumeLock is not taken from inside the callback.
                        SMPmrcp.SMPMRCPRescanNetwork(nProfileID);
                    }
                }
                catch
                {
                    Win32.LogException("Fail To MRCP ExceptionNotification Handle");
                }
                finally
                {
                    SMPmrcp.HSmpMRCPReleaseInfoResources(pParamList);
                }
            }
        }

        private void MRCPDeviceInfoNotification(int nProfileID, string nEvent, SMP_ERROR_CODE nErr, IntPtr pParamList)
        {
            lock (NofityLock)
            {
                try
                {
                    if (nEvent == null)
                    {
                        return;
                    }

                    // DMR 인식 시
                    if (nEvent.CompareTo("DMR_ADDED") == 0)
                    {
                        // With no added-handler subscribed, the notification is released and
                        // nothing is fetched, so renderers that appear before anyone subscribes
                        // are never reported.
                        if (m == null)
                        {
                            SMPmrcp.HSmpMRCPReleaseInfoResources(pParamList);
                            return;
                        }
                        IntPtr pDeviceName = new IntPtr();
                        IntPtr pUDN = new IntPtr();
                        IntPtr pAddress = new IntPtr();
                        IntPtr pURL = new IntPtr();

                        SMPmrcp.HSmpMRCPRQGetDeviceName(pParamList, ref pDeviceName);
                        SMPmrcp.HSmpMRCPDIGetDeviceUDN(pParamList, ref pUDN);
                        SMPmrcp.HSmpMRCPDIGetDeviceIP(pParamList, ref pAddress);
                        SMPmrcp.HSmpMRCPDIGetDescURL(pParamList, ref pURL);

                        string friendlyName = Marshal.PtrToStringUni(pDeviceName);
                        string udn = Marshal.PtrToStringUni(pUDN);
                        string ip = Marshal.PtrToStringUni(pAddress);
                        string xmlHttpUrl = Marshal.PtrToStringUni(pURL);

                        string basePath = xmlHttpUrl;
                        if (basePath.Contains("/"))
                        {
                            basePath = basePath.Substring(0, basePath.LastIndexOf("/"));
                        }
                        // The IP and port for the description come from the MSCP device record,
                        // not from the IP in this notification. The friendly name reported later
                        // is taken from the parsed description.
                        NetServiceInfo servInfo = GetServiceIPAndPort( udn );
                        SimpleDeviceInfo simpleInfo = new SimpleDeviceInfo() { UDN = udn, IPAddress = servInfo.IPAddress, Port = servInfo.Port, BasePath = basePath };

                        // The description fetch and parse run on another thread so this callback
                        // returns quickly. Every value the thread needs has already been copied
                        // into managed strings, so it never reads pParamList.
                        ExtractExtraServerInfo (simpleInfo);
                    }
                    // DMR 제거 시
                    else if (nEvent.CompareTo("DMR_REMOVED") == 0)
                    {
                        IntPtr pDeviceName = new IntPtr();
                        IntPtr pUDN = new IntPtr();
                        IntPtr pAddress = new IntPtr();
                        IntPtr pURL = new IntPtr();

                        SMPmrcp.HSmpMRCPRQGetDeviceName(pParamList, ref pDeviceName);
                        SMPmrcp.HSmpMRCPDIGetDeviceUDN(pParamList, ref pUDN);
                        SMPmrcp.HSmpMRCPDIGetDeviceIP(pParamList, ref pAddress);
                        SMPmrcp.HSmpMRCPDIGetDescURL(pParamList, ref pURL);

                        string friendlyName = Marshal.PtrToStringUni(pDeviceName);
                        string udn = Marshal.PtrToStringUni(pUDN);
                        string ip = Marshal.PtrToStringUni(pAddress);
                        string xmlHttpUrl = Marshal.PtrToStringUni(pURL);

                        string basePath = "/";
                        if (basePath.Contains("/"))
                        {
                            basePath = basePath.Substring(0, basePath.LastIndexOf("/"));
                        }

                        Common.Util.AllShareLogger.OutputDebugString("[DMR] " + friendlyName + "(" + ip + ") is removed");

                        // Uses the name, UDN and IP straight from the removal notification; no
                        // description is fetched.
                        if (n != null)
                        {
                            n(new DMR(udn, friendlyName, ip));
                        }
                    }
                    // Released only after both branches have finished reading pParamList.
                    SMPmrcp.HSmpMRCPReleaseInfoResources(pParamList);
                }
                catch
                {
                    Win32.LogException("Fail To MRCP DeviceInfoNotification Callback Handle");
                }
            }
        }

        private void ExtractExtraServerInfo( SimpleDeviceInfo info )
        {
            // A new background thread is started for each added renderer. Because it is a
            // background thread, it does not keep the process alive.
            Thread serverDescThread = new Thread( new ParameterizedThreadStart( ExtractExtraRendererInfoThreadProc ) );
            serverDescThread.IsBackground = true;
            serverDescThread.Start( info );
        }

        /// <summary>
        /// Runs off the notification thread, so OnMediaRendererAdded handlers are called on this
        /// worker thread. Anything that touches a UI must be marshalled by the handler.
        /// </summary>
        private void ExtractExtraRendererInfoThreadProc( Object dmr )
        {
            if ( !(dmr is SimpleDeviceInfo) )
            {
                return;
            }
            SimpleDeviceInfo retrievedInfo = dmr as SimpleDeviceInfo;
            DeviceDescription devDescript = GetDeviceDescription( retrievedInfo.UDN, retrievedInfo.IPAddress, retrievedInfo.Port, retrievedInfo.BasePath );

            if ( !IsPlayableDevice( devDescript ) )
            {
                return;
            }

            Common.Util.AllShareLogger.OutputDebugString("[DMR] " + devDescript.Device.FriendlyName + "(" + retrievedInfo.IPAddress + ") is added");

            if ( m != null )
            {
                m( new DMR( retrievedInfo.UDN, devDescript.Device.FriendlyName, retrievedInfo.IPAddress, devDescript ) );
            }
        }
        #endregion
        
        #region Framework Methods(Ver.1.0) : Restore to Previous Version
        #region Injectable
        /// <summary>
        /// Chooses which resource URI to send to a renderer by comparing each resource's protocol
        /// info with the native protocol info list for udn. Preference order: an exact DLNA.ORG_PN
        /// match, then a transport and MIME match, then a transport-only match, then the first
        /// usable resource, then resource zero. Callers pass a non-empty list; InjectMediaAsync
        /// checks this before calling.
        /// </summary>
        private bool IsPlayable(string udn, out string pMatchedURI, List<Resource> pItemResource)
        {
            IntPtr pProtocolInfoList;
            pProtocolInfoList = new IntPtr();
            IntPtr pProtocolInfoItem;
            pProtocolInfoItem = new IntPtr();

            string pstrTransportProtocol = null;
            int nCoutOfProtoclInfo = 0;
            int nIndexOfSupportedProtoclInfo = 0;
            string pstrMatchedURIOfBestMediaTypeMatch = null;
            string pstrMatchedURIOfNonBestMediaTypeMatch = null;
            string pstrMatchedURIOfBestTransportProtocol = null;
            string pstrFirstURI = null;

            string pMatchedURI_returned = null;
            int bFindMatchedURI, bMediaTypeMatched;

            bFindMatchedURI = 0;
            bMediaTypeMatched = 0;
            SMPmrcp.SMPMRCPGetProtocolInfoList(ProfileID, udn, pProtocolInfoList);

            #region parser vairable
            string pstrPrtclInfoInItemResource = null;
            string pstrTransport = null;
            string pstrMimeType = null;
            string pstrField4AndInfoInItemResource = null;
            string pstrPrtclInfoInRndrList = null;
            string pstrOnlyDlnaPN = null;
            string pstrDLNAOrgCI = null;

            Resource pItemRes;
            int index = 0;
            #endregion

            // The first element is read before the loop condition is tested, so an empty list is
            // not handled here.
            pItemRes = pItemResource[index];
            while (index < pItemResource.Count)
            {
                // GetDLNAOrgPN gets the whole protocolInfo string, not only its fourth field. That
                // still works because it searches for the "DLNA.ORG_PN=" substring anywhere.
                pstrOnlyDlnaPN = GetDLNAOrgPN(pItemRes.ProtocolInfo);

                // JPEG THUMBNAIL URL 은 무시한다.
                if (!String.IsNullOrEmpty(pstrOnlyDlnaPN) && pstrOnlyDlnaPN.CompareTo("JPEG_TN") == 0)
                {
                    index++;
                    if (index < pItemResource.Count)
                    {
                        pItemRes = pItemResource[index];
                    }
                    continue;
                }

                pstrDLNAOrgCI = GetDLNAOrgCI(pItemRes.ProtocolInfo);
                // Resources whose DLNA.ORG_CI is "1" are skipped the same way thumbnails are. For
                // example, a protocolInfo with "DLNA.ORG_CI=1" never becomes a candidate.
                if (!String.IsNullOrEmpty(pstrDLNAOrgCI) && pstrDLNAOrgCI.CompareTo("1") == 0)
                {
                    index++;
                    if (index < pItemResource.Count)
                    {
                        pItemRes = pItemResource[index];
                    }
                    continue;
                }

                // Records the first non-skipped resource with a non-empty URL. This is the
                // fallback used when no renderer entry gives a media-type match.
                if (pItemRes.URL.Length > 0 && String.IsNullOrEmpty(pstrFirstURI))
                {
                    pstrFirstURI = pItemRes.URL;
                }

                nIndexOfSupportedProtoclInfo = 0;
                // Walks the renderer's list by index until the native getter returns a non-success
                // code. The index advances on every path, so the walk ends at the end of the list.
                while (SMP_ERROR_CODE.DERR_NO_ERROR == SMPmrcp.HSmpMRCPGetProtocolInfoByIndex(pProtocolInfoList, nIndexOfSupportedProtoclInfo, ref pProtocolInfoItem))
                {
                    // Entries that cannot be split into four protocolInfo fields are skipped.
                    pstrPrtclInfoInRndrList = Marshal.PtrToStringUni(pProtocolInfoItem);
                    if (false == ParseProtocolInfo(pstrPrtclInfoInRndrList, ref pstrTransport, ref pstrMimeType, ref pstrField4AndInfoInItemResource))
                    {
                        pstrPrtclInfoInRndrList = null;
                        nIndexOfSupportedProtoclInfo++;
                        continue;
                    }

                    // Transports are compared exactly. For example, resource "http-get" against
                    // renderer entry "rtsp-rtp-udp" moves on to the next entry.
                    if (pItemRes.Transport.CompareTo(pstrTransport) != 0)
                    {
                        pstrPrtclInfoInRndrList = null;
                        nIndexOfSupportedProtoclInfo++;
                        continue;
                    }
                    else
                    {
                        // pstrDLNAOrgCI is reused here to hold the renderer entry's PN value. On
                        // an exact PN match, the other two candidates are cleared and the inner
                        // loop stops.
                        pstrDLNAOrgCI = GetDLNAOrgOnlyPN(pstrField4AndInfoInItemResource);
                        if (pstrDLNAOrgCI != null)
                        {
                            if (pstrOnlyDlnaPN != null && pstrOnlyDlnaPN.CompareTo(pstrDLNAOrgCI) == 0)
                            {
                                pstrMatchedURIOfBestMediaTypeMatch = pItemRes.URL;
                                pstrMatchedURIOfNonBestMediaTypeMatch = null;
                                pstrMatchedURIOfBestTransportProtocol = null;
                                bMediaTypeMatched = 1;
                                break;
                            }

                        }
                        else
                        {
                            // A renderer entry whose fourth field is "*" marks a media-type match
                            // without picking a URI. That is enough to make the candidate chain
                            // below be used.
                            if (pstrField4AndInfoInItemResource.CompareTo("*") == 0)
                            {
                                bMediaTypeMatched = 1;
                            }
                        }

                        string pTempMimeType = null;

                        /* 절대로 dmr이 원하는 mimetype이 아닌것을 pstrMatchedURIOfNonBestMediaTypeMatch
						   에 set해서는 않된다. 간혹 dmr이 미지원 mimetype을 protocol info에
						   넣어주는게 있다. 안넣어줬다면 이 코드가 의미가 없다. */
                        pTempMimeType = pItemRes.Mimetype;
                        // The first resource whose MIME equals the renderer entry's MIME, or whose
                        // own MIME is "*", becomes the second-best candidate and clears any
                        // transport-only candidate. A transport-only candidate is recorded only
                        // while neither of these is set.
                        if (pTempMimeType.CompareTo(pstrMimeType) == 0 || pTempMimeType.CompareTo("*") == 0)
                        {
                            if (true == String.IsNullOrEmpty(pstrMatchedURIOfNonBestMediaTypeMatch))
                            {
                                pstrMatchedURIOfBestTransportProtocol = null;
                                pstrMatchedURIOfNonBestMediaTypeMatch = pItemRes.URL;
                            }
                        }
                        else
                        {
                            if (true == String.IsNullOrEmpty(pstrMatchedURIOfNonBestMediaTypeMatch) && true == String.IsNullOrEmpty(pstrMatchedURIOfBestTransportProtocol))
                            {
                                pstrMatchedURIOfBestTransportProtocol = pItemRes.URL;
                            }
                        }
                        pTempMimeType = null;

                        nIndexOfSupportedProtoclInfo++;
                        pstrPrtclInfoInRndrList = null;
                        continue;
                    }
                }

                // An exact PN match ends the whole search; later resources are not examined.
                if (pstrMatchedURIOfBestMediaTypeMatch != null)
                {
                    break;
                }

                if (pstrOnlyDlnaPN != null)
                {
                    pstrOnlyDlnaPN = null;
                }


                index++;

                if (pItemResource.Count == index)
                {
                    break;
                }

                pItemRes = pItemResource[index];

                continue;
            }

            // The candidate chain is used only when some renderer entry matched by PN or had "*"
            // in its fourth field. Otherwise the first usable URI is returned.
            if (bMediaTypeMatched > 0)
            {
                bFindMatchedURI = 1;

                if (pstrMatchedURIOfBestMediaTypeMatch != null)
                {
                    pMatchedURI_returned = pstrMatchedURIOfBestMediaTypeMatch;
                }
                else if (pstrMatchedURIOfNonBestMediaTypeMatch != null)
                {
                    pMatchedURI_returned = pstrMatchedURIOfNonBestMediaTypeMatch;
                }
                else if (pstrMatchedURIOfBestTransportProtocol != null)
                {
                    pMatchedURI_returned = pstrMatchedURIOfBestTransportProtocol;
                }
                else
                {
                    bFindMatchedURI = 0;
                }

                pMatchedURI = pMatchedURI_returned;
            }
            else
            {
                pMatchedURI = null;
                bFindMatchedURI = 0;
                if (pstrFirstURI != null)
                {
                    pMatchedURI = pstrFirstURI;
                    bFindMatchedURI = 1;
                }
            }

            // Final fallback. When nothing was picked, resource zero's URL is returned and the
            // method still reports success.
            if (pItemResource.Count > 0 && pMatchedURI == null)
            {
                pMatchedURI = pItemResource[0].URL;
                bFindMatchedURI = 1;
            }

            return (bFindMatchedURI == 1) ? true : false;
        }

        /// <summary>
        /// Returns the value after "DLNA.ORG_PN=" up to the next ';' or the end of the string. For
        /// example, "http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL;DLNA.ORG_OP=01" gives
        /// "AVC_MP4_BL". Without the key it returns an empty string, not null.
        /// </summary>
        private string GetDLNAOrgPN(string p4thField)
        {
            if (p4thField.Contains("DLNA.ORG_PN=") == false)
            {
                return String.Empty;
            }

            int nIndexOfValue = p4thField.IndexOf("DLNA.ORG_PN=") + "DLNA.ORG_PN=".Length;
            int nIndexOfSemicolon = 0;

            p4thField = p4thField.Substring(nIndexOfValue);
            if (p4thField.Contains(';'))
            {
                nIndexOfSemicolon = p4thField.IndexOf(';');
            }
            else
            {
                nIndexOfSemicolon = p4thField.Length;
            }

            return p4thField.Substring(0, nIndexOfSemicolon);
        }

        /// <summary>
        /// Returns everything after the first 12 characters, which is the length of "DLNA.ORG_PN=".
        /// For example, "DLNA.ORG_PN=MP3" gives "MP3". The prefix is not checked, and any text
        /// after a ';' is kept. A field shorter than 12 characters, such as "*", gives null.
        /// </summary>
        private string GetDLNAOrgOnlyPN(string p4thField)
        {
            int nLen = p4thField.Length;
            if (nLen < 12)
            {
                return null;
            }
            return p4thField.Substring(12, nLen - 12);
        }

        /// <summary>
        /// Same extraction as GetDLNAOrgPN, for the "DLNA.ORG_CI=" key. For example,
        /// "...;DLNA.ORG_CI=1;..." gives "1", and a missing key gives an empty string.
        /// </summary>
        private string GetDLNAOrgCI(string p4thField)
        {
            if (p4thField.Contains("DLNA.ORG_CI=") == false)
            {
                return String.Empty;
            }

            int nIndexOfValue = p4thField.IndexOf("DLNA.ORG_CI=") + "DLNA.ORG_CI=".Length;
            int nIndexOfSemicolon = 0;

            p4thField = p4thField.Substring(nIndexOfValue);
            if (p4thField.Contains(';'))
            {
                nIndexOfSemicolon = p4thField.IndexOf(';');
            }
            else
            {
                nIndexOfSemicolon = p4thField.Length;
            }

            return p4thField.Substring(0, nIndexOfSemicolon);
        }

        private bool ParseProtocolInfo(string pstrProtocolInfo, ref string pTransport, ref string pMimeType, ref string p4thField)
        {
            // protocolInfo 예제
            // http-get:*:audio/mpeg:*

            int i = 0;
            // Splits on the first three colons and discards the second field. Colons after the
            // third stay inside the fourth field. With fewer than three colons it returns false,
            // although pTransport or pMimeType may already have been overwritten through their
            // refs.
            int nS = 0;
            int nSemiColonCount = 0;
            int nLen = 0;
            int nIndex = 0;

            if (null == pstrProtocolInfo || 0 >= pstrProtocolInfo.Length)
            {
                return false;
            }

            nLen = pstrProtocolInfo.Length;
            for (i = 0; i < nLen; i++)
            {
                // nIndex always equals i + 1. For "http-get:*:audio/mpeg:*", the first colon gives
                // transport "http-get" and the third gives MIME Substring(11, 10), which is
                // "audio/mpeg".
                nIndex++;
                if (pstrProtocolInfo[i] == ':')
                {
                    if (0 == nSemiColonCount)
                    {
                        pTransport = pstrProtocolInfo.Substring(0, nIndex - 1);
                        nS = nIndex;
                        nSemiColonCount++;
                    }
                    else if (1 == nSemiColonCount)
                    {
                        nS = nIndex;
                        nSemiColonCount++;
                    }
                    else if (2 == nSemiColonCount)
                    {
                        pMimeType = pstrProtocolInfo.Substring(nS, nIndex - nS - 1);
                        nS = nIndex;
                        nSemiColonCount++;
                    }
                }
            }

            // After the loop nIndex equals the string length. The extra increment makes the last
            // substring run to the end: in the example, Substring(22, 1) gives the fourth field
            // "*".
            nIndex++;
            if (3 == nSemiColonCount)
            {
                p4thField = pstrProtocolInfo.Substring(nS, nIndex - nS - 1);
            }
            else
            {
                return false;
            }

            return true;
        }
        #endregion        
        #endregion
    }
}
