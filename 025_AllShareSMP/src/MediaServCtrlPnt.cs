/*
 * Wraps a native media-server control point: it initializes a native profile with four callbacks,
 * starts and stops it, and turns native device, status and command notifications into managed
 * events. Browse and search requests get a number from a shared sequence counter and are enqueued
 * on a message queue. The matching Execute methods register that number in BrowseDictionary, which
 * also throttles outstanding requests, and then issue the native call. Responses arrive in
 * DeviceCommandResponseCallback, which matches the command ID to the registration, buffers pages,
 * requests further pages and finally raises one completion event. Initialize runs in the
 * constructor, and Start must run before any request is accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using AllShare.SMP.Native;
using AllShare.SMP.MessageQueue;
using AllShare.SMP.Net;
using System.Web;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace AllShare.SMP
{
	/// <summary>
	/// {SmartView™ 2.0} 의 모든 기능은 MSCPHandler 를 이용.
	/// MediaServCtrlPnt 객체 생성
	/// Start() 은 요청 스레드를 구동한다.
	/// </summary>
	public class MediaServCtrlPnt : System.IDisposable
	{
		#region Fields
		/// <summary>
		/// Profile handle filled in by native initialization; every native call in this class
		/// passes it back.
		/// </summary>
		private int ProfileID;
		/// <summary>
		/// Set true after native start returns without throwing and false after native stop. While
		/// false, the internal BrowseAsync and SearchAsync refuse requests and
		/// AddToBrowseDictionary refuses to register. It is volatile so reads on other threads see
		/// the latest value.
		/// </summary>
		public volatile bool IsRunning;
		/// <summary>
		/// Created anew on each Start and disposed in Stop; browse and search requests are enqueued
		/// here instead of being sent directly.
		/// </summary>
		private AllShareMessageQueue MessageQueue;
		private MediaServerAdded mediaServerAdded;
		private MediaServerRemoved mediaServerRemoved;
		private BrowseComplete browseComplete;
		private SearchComplete searchComplete;
		private DeviceDescribed deviceDescribed;
		private SystemUpdateIDReceived systemUpdateIDReceived;
		private CreateObjectResponseReceived createObjectResponseReceived;
		private string mimetype;

		/// <summary>
		/// Carries the four callback delegates into native initialization; holding the struct in a
		/// field keeps those delegates referenced for the life of this object.
		/// </summary>
		private SMP_MSCP_INIT_T MSCPInit = default(SMP_MSCP_INIT_T);
		/// <summary>
		/// Page size for one Browse request, read from the registry when the object is constructed.
		/// </summary>
		private readonly int MaxBrowseAmount = Common.Util.RegistryManager.BrowseAmountAtOnce;
		/// <summary>
		/// Search pages ask for twice the browse page size.
		/// </summary>
		private readonly int MaxSearchAmount = Common.Util.RegistryManager.BrowseAmountAtOnce * 2;
		/// <summary>
		/// Timeout in milliseconds for the Monitor.Wait in AddToBrowseDictionary, which bounds how
		/// long a new request waits for an outstanding one.
		/// </summary>
		private readonly int MsgProcInterval = Common.Util.RegistryManager.BrowseRequestTimeout;
		/// <summary>
		/// Maps a GetSystemUpdateID command ID to the server UDN so the response callback can
		/// report which server answered; the response removes the entry.
		/// </summary>
		private Dictionary<int, string> CommandDictionary = new Dictionary<int, string>();
		/// <summary>
		/// Outstanding browse and search requests keyed by command ID. The response callback reads
		/// the UDN, object ID and keyword from here, and the dictionary is also the monitor object
		/// used for request throttling.
		/// </summary>
		private Dictionary<int, BrowseMedia> BrowseDictionary = new Dictionary<int, BrowseMedia>();
		private Dictionary<int, UploadMedia> UploadDictionary = new Dictionary<int, UploadMedia>();
		/// <summary>
		/// Pages collected so far for a multi-page browse, keyed by BrowseKey. An entry lives from
		/// one page's response until the next page's response replaces or completes it.
		/// </summary>
		private Dictionary<BrowseKey, List<SMPMedia>> BrowseBufferDictionary = new Dictionary<BrowseKey, List<SMPMedia>>();
		/// <summary>
		/// Same role as BrowseBufferDictionary, for search pages.
		/// </summary>
		private Dictionary<BrowseKey, List<SMPMedia>> SearchBufferDictionary = new Dictionary<BrowseKey, List<SMPMedia>>();
		/// <summary>
		/// Serializes the public BrowseAsync overloads; SearchLock serializes the native search
		/// call in SearchAsyncExecute together with its failure handling.
		/// </summary>
		private object BrowseLock = new object();
		private object SearchLock = new object();

		/// <summary>
		/// Makes Initialize do nothing on a second call for the same instance.
		/// </summary>
		private bool IsInitialized { get; set; }
		#endregion

		#region {SmartView™ 2.0} API Events
		/// <summary>
		/// Each accessor is synchronized on this instance, so concurrent subscribe and unsubscribe
		/// calls cannot lose a handler. Every event in this region works the same way.
		/// </summary>
		public event MediaServerAdded OnMediaServerAdded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mediaServerAdded += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mediaServerAdded -= value; }
		}

		public event MediaServerRemoved OnMediaServerRemoved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mediaServerRemoved += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mediaServerRemoved -= value; }
		}

		public event BrowseComplete OnBrowseCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { browseComplete += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { browseComplete -= value; }
		}

		public event SearchComplete OnSearchCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { searchComplete += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { searchComplete -= value; }
		}

		public event DeviceDescribed OnDeviceDescribed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { deviceDescribed += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { deviceDescribed -= value; }
		}

		public event SystemUpdateIDReceived OnSystemUpdateIDReceived
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { systemUpdateIDReceived += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { systemUpdateIDReceived -= value; }
		}

		/// <summary>
		/// Internal only; raised from the CreateObject branch of the response callback.
		/// </summary>
		internal event CreateObjectResponseReceived OnCreateObjectResponseReceived
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { createObjectResponseReceived += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { createObjectResponseReceived -= value; }
		}
		#endregion

		#region 초기화 관련
		/// <summary>
		/// Static, so command IDs are shared by every instance in the process. The first ID issued
		/// is 1.
		/// </summary>
		private static int CommandSeqID = 1;
		/// <summary>
		/// Static lock, so native initialization of separate instances never runs at the same time.
		/// </summary>
		private static Object InitLock = new Object();
		/// <summary>
		/// 생성자. {SmartView™ 2.0} 서버를 찾기 위해서 내부에 포함된 설정파일을 이용.
		/// </summary>
		internal MediaServCtrlPnt()
		{
			IsInitialized = false;
			// The configuration path is built from the process's current directory, not from the
			// executable's folder.
			string configurationDirectory = System.Environment.CurrentDirectory;
			configurationDirectory += ".\\config\\DMC\\MSCP\\xml";
			Initialize(configurationDirectory);
		}

		/// <summary>
		/// 생성자. {SmartView™ 2.0} 서버를 찾기 위해서 파라메터에 있는 폴더의 설정파일 이용
		/// </summary>
		internal MediaServCtrlPnt(string descPath)
		{
			IsInitialized = false;
			Initialize(descPath);
		}

		private void Initialize(string descPath)
		{
			lock (InitLock)
			{
				if (this.IsInitialized)
					return;

				IsRunning = false;
				// Each callback is a delegate bound to this instance. Native code calls these for
				// exceptions, device added/removed, status events and command responses.
				MSCPInit.fnException = new SMPMSCPExceptionCallback(this.ExceptionNotification);
				MSCPInit.fnDeviceNotify = new SMPMSCPDeviceInfoNotificationCallback(this.DeviceInfoNotification);
				MSCPInit.fnEventNotify = new SMPMSCPDeviceStatusNotificationCallback(this.DeviceStatusNotificationCallback);
				MSCPInit.fnCommandResponse = new SMPMSCPCommandResponseCallback(this.DeviceCommandResponseCallback);

				SMP.Native.SMPmscp.SMPMSCPInitialize(ref MSCPInit, out ProfileID, descPath);
				// Reached only if the native call does not throw; otherwise the exception leaves
				// the constructor and IsInitialized stays false.
				IsInitialized = true;

				Win32.OutputDebugString("[SMP] SMPMSCP Initialized!");
			}
		}
		#endregion

		#region Public Methods - Stop, Start, Dispose
		internal void Start(string friendlyName)
		{
			// A second Start while running does nothing.
			if (IsRunning)
				return;

			try {
                // A new queue is made on each start, so starting again after Stop does not reuse
                // the disposed one.
                MessageQueue = new AllShareMessageQueue();
                // For example, friendlyName "Living" gives "DLNADOC/1.50 SEC_HHP_Living/1.0
                // MS-DeviceCaps/1024", which is passed to native start.
                string deviceCaps = String.Format("DLNADOC/1.50 SEC_HHP_{0}/1.0  MS-DeviceCaps/1024", friendlyName);

				SMP.Native.SMPmscp.SMPMSCPStart(ProfileID, deviceCaps);
				IsRunning = true;
			}
			catch(Exception ex){
				// On an exception IsRunning stays false, so later browse and search calls return
				// false.
				Win32.LogException("Fail To MSCP Start", ex.Message, ex.InnerException);
			}
		}

		internal void Stop()
		{
			if (!IsRunning)
				return;

			try
			{
				//prevent event callback to service crash
				mediaServerAdded = null;
				mediaServerRemoved = null;
				browseComplete = null;
				searchComplete = null;
				deviceDescribed = null;
				systemUpdateIDReceived = null;
				createObjectResponseReceived = null;

                // Handlers were cleared above, so subscribers must attach again after a restart.
                // If disposal or native stop throws, the error is logged and IsRunning stays true.
                MessageQueue.Dispose();
				SMP.Native.SMPmscp.SMPMSCPStop(ProfileID);
				IsRunning = false;
			}
			catch (Exception ex)
			{
				Win32.LogException("Fail To MSCP Stop", ex.Message, ex.InnerException);
			}
		}

		/// <summary>
		/// Stops first if still running, then terminates the native profile even when Start never
		/// succeeded. Termination errors are logged, not thrown.
		/// </summary>
		public void Dispose()
		{
			if (IsRunning)
				Stop();

			try {
				SMP.Native.SMPmscp.SMPMSCPTerminate(ProfileID);
			}
			catch (Exception ex) {
				Win32.LogException("Fail To MSCP Terminate", ex.Message, ex.InnerException);
			}
		}
		#endregion

		#region Public Methods - Data Handling
		public bool UpdateObject(string dmsUDN, string objectID, string currentTagValue, string newTagValue)
		{
			// Returns true only for a no-error native result; the command ID used here is not
			// stored anywhere.
			return SMP.Native.SMPmscp.SMPMSCPUpdateObject(this.ProfileID, dmsUDN, objectID,
				currentTagValue, newTagValue, getSeqID()) == SMP_ERROR_CODE.DERR_NO_ERROR;
		}
		#endregion

		#region Public Methods - Browse and Search
		/// <summary>
		/// server UDN ,objectId = 0
		/// result : BrowseComplete event
		/// </summary>
		/// <param name="server"></param>
		/// <param name="reqID"></param>
		/// <returns></returns>
		public bool BrowseAsync(IDMS server, out int reqID)
		{
			// Browses the server's root container "0" from index 0 with one page of
			// MaxBrowseAmount items. reqID is taken before enqueueing, so it is used up even when
			// the request is refused because the control point is stopped. It is -1 only when an
			// exception, such as from a null server, is caught.
			lock (this.BrowseLock)
			{
					
				try
				{
					reqID = getSeqID();
					return BrowseAsync(server.DeviceUDN, "0", 0, this.MaxBrowseAmount, reqID);
				}
				catch (Exception ex)
				{
					Win32.LogException("Fail To MSCP Browse", ex.Message, ex.InnerException);
					reqID = -1;
					return false;
				}
			}
		}

		/// <summary>
		/// result : BrowseComplete event
		/// </summary>
		/// <param name="server"></param>
		public bool BrowseAsync(IDMS server)
		{
			// Same as the overload above, but the caller gets no ID to match against the
			// BrowseComplete event.
			lock (this.BrowseLock)
			{
				try
				{
					return BrowseAsync(server.DeviceUDN, "0", 0, this.MaxBrowseAmount, getSeqID());
				}
				catch (Exception ex)
				{
					Win32.LogException("Fail To MSCP Browse", ex.Message, ex.InnerException);
					return false;
				}
			}
		}
		/// <summary>
		/// result : BrowseComplete event
		/// </summary>
		/// <param name="media"></param>
		/// <returns></returns>
		public bool BrowseAsync(SMPMedia media, out int reqID)
		{
			// Only containers can be browsed. For any other type, reqID is -1 and no sequence
			// number is used up. Otherwise the media's own object ID on its own server is browsed
			// from index 0.
			if (!(media.Type == ObjectType.Container))
			{
				reqID = -1;
				return false;
			}
			
			lock (this.BrowseLock)
			{
				try
				{
					reqID = getSeqID();
					return BrowseAsync(media.DeviceUDN, media.ObjectId, 0, this.MaxBrowseAmount, reqID);
				}
				catch (Exception ex)
				{
					Win32.LogException("Fail To MSCP Browse", ex.Message, ex.InnerException);
					reqID = -1;
					return false;
				}
			}
			
		}

		/// <summary>
		/// result : BrowseComplete event
		/// </summary>
		/// <param name="media"></param>
		/// <returns></returns>
		public bool BrowseAsync(SMPMedia media)
		{
			if (!(media.Type == ObjectType.Container))
				return false;

			lock (this.BrowseLock)
			{
				try
				{
					return BrowseAsync(media.DeviceUDN, media.ObjectId, 0, this.MaxBrowseAmount, getSeqID());
				}
				catch (Exception ex)
				{
					Win32.LogException("Fail To MSCP Browse", ex.Message, ex.InnerException);
					return false;
				}
			}
		}

		/// <summary>
		/// result : BrowseComplete event
		/// </summary>
		/// <param name="udn"></param>
		/// <param name="objectID"></param>
		public bool BrowseAsync(string udn, string objectID)
		{
			// objectID "0" is the root container, which AddToBrowseDictionary registers without
			// waiting; any other ID may wait for an outstanding request.
			lock (this.BrowseLock)
			{
				try
				{
					return BrowseAsync(udn, objectID, 0, this.MaxBrowseAmount, getSeqID());
				}
				catch (Exception ex)
				{
					Win32.LogException("Fail To MSCP Browse", ex.Message, ex.InnerException);
					return false;
				}
			}
		}

        /// <summary>
        /// Only enqueues: true means the request was queued, not that it was sent. The response
        /// callback also calls this to ask for the next page under a new sequence ID.
        /// </summary>
        internal bool BrowseAsync(string udn, string objectID, int start, int count, int seqID)
        {
            if (!IsRunning)
                return false;

            MessageQueue.EnqueueMessage(new SMPBrowseRequest(SMPBrowseRequest.SMPCmdType.BROWSE, udn, objectID, start, count, seqID));

            return true;
        }

        public void BrowseAsyncExecute(string udn, string objectID, int start, int count, int seqID)
        {
            // Sends one queued browse page. Registration may block for up to MsgProcInterval; if
            // the control point has stopped meanwhile, registration fails and nothing is sent or
            // reported.
            if (!AddToBrowseDictionary(seqID, new BrowseMedia(udn, objectID), false))
            {
                return;
            }

            try
            {
                // On success the registration stays until the response callback removes it.
                if (SMP.Native.SMPmscp.SMPMSCPBrowse(this.ProfileID, udn, objectID,
                    start, count, seqID) == SMP_ERROR_CODE.DERR_NO_ERROR)
                    return;
            }
            catch (Exception ex)
            {
                Win32.LogException("Fail To MSCP Browse", ex.Message, ex.InnerException);
            }

            // Failure or exception: the registration is removed, which pulses any waiting request.
            // Buffered pages for this key are dropped, and browseComplete fires with an empty list
            // so the caller still gets a completion.
            RemoveFromBrowseDictionary(seqID);

            BrowseKey key = new BrowseKey(udn, objectID, seqID, seqID);
            if (this.BrowseBufferDictionary.ContainsKey(key))
                this.BrowseBufferDictionary.Remove(key);

            BrowseResponse response = new BrowseResponse(seqID, udn, objectID,
                new List<SMPMedia>(), false, true);
            if (this.browseComplete != null)
                this.browseComplete(response);
        }

		/// <summary>
		/// result : SearchComplete event
		/// </summary>
		/// <param name="server"></param>
		/// <param name="title"></param>
		public bool SearchAsync(IDMS server, string title, out int reqID)
		{
			// Searches from index 0 with a page of MaxSearchAmount. reqID is taken even if the
			// request is then refused. There is no try/catch here, so an exception from a null
			// server reaches the caller.
			reqID = getSeqID();
			return SearchAsync(server.DeviceUDN, title, 0, this.MaxSearchAmount, reqID);
		}

		/// <summary>
		/// result : SearchComplete event
		/// </summary>
		/// <param name="server"></param>
		/// <param name="title"></param>
		public bool SearchAsync(IDMS server, string title)
		{
			return SearchAsync(server.DeviceUDN, title, 0, this.MaxSearchAmount, getSeqID());
		}

		/// <summary>
		/// Require!!! start : 시작, count : 한번에 응답받을 갯수
		/// result : SearchComplete event
		/// </summary>
		/// <param name="udn"></param>
		/// <param name="title"> : 제목 keyword가 붙은 아이템이 검색됨</param>
		/// <param name="start"> : 시작. 기본값 0</param>
		/// <param name="count"> : 결과 최대값</param>
		internal bool SearchAsync(string udn, string title, int start, int count, int seqID)
		{

			// Like the internal BrowseAsync, this only queues the request; the title travels in
			// the object-ID slot of SMPBrowseRequest.
			if (!IsRunning)
				return false;
			MessageQueue.EnqueueMessage(new SMPBrowseRequest(SMPBrowseRequest.SMPCmdType.SEARCH, udn, title, start, count, seqID));
			
            return true;
		}

        public bool SearchAsyncExecute(string udn, string title, int start, int count, int seqID)
        {
            // Sends one queued search page against root "0" and returns false if registration or
            // the native call fails. The title is stored as the BrowseMedia keyword so later pages
            // can repeat it.
            if (!AddToBrowseDictionary(seqID, new BrowseMedia(udn, "0", title), true))
            {
                return false;
            }

            // Only items are matched; containers are excluded, and so are entries carrying a refID
            // (references to other items). Searches always start from the root container "0". A
            // title keyword narrows the match to items whose title contains it; it is also kept in
            // BrowseMedia for follow-up pages.
            string searchCriteria = "upnp:class derivedfrom \"object.item\" and @refID exists false";
            // Backslashes are escaped before quotes so that the backslashes added for quotes are
            // not doubled again. For example, the title a"b\c becomes contains "a\"b\\c". A null
            // or empty title leaves only the class and refID conditions.
            if (!string.IsNullOrEmpty(title))
                searchCriteria += " and dc:title contains \"" + title.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

            lock (this.SearchLock)
            {
                try
                {
                    if (SMP.Native.SMPmscp.SMPMSCPSearch(this.ProfileID, udn, "0", start, searchCriteria,
                        count, seqID) == SMP_ERROR_CODE.DERR_NO_ERROR)
                        return true;
                }
                catch (Exception ex)
                {
                    Win32.LogException("Fail To MSCP Search", ex.Message, ex.InnerException);
                }

                // Same cleanup as a failed browse: unregister and pulse, drop buffered pages,
                // raise searchComplete with an empty list, and return false.
                RemoveFromBrowseDictionary(seqID);

                BrowseKey key = new BrowseKey(udn, "0", seqID, seqID);
                if (this.SearchBufferDictionary.ContainsKey(key))
                    this.SearchBufferDictionary.Remove(key);

                BrowseResponse response = new BrowseResponse(seqID, udn, "0",
                    new List<SMPMedia>(), false, true);
                if (this.searchComplete != null)
                    this.searchComplete(response);
                return false;
            }
        }

		public void SetBookMark(string dmsUDN, int categoryType, int rid, string oid, int positionSec)
		{
			// Positions of zero seconds or less are ignored.
			if (positionSec <= 0) return;

			// The native bookmark call runs on a background thread, so the caller does not wait.
			// Success is only written to the debug output, and failure is not reported.
			Thread thread = new Thread(BookMarkThreadProc);
			thread.IsBackground = true;
			thread.Start(new BookMarkInfo(dmsUDN, categoryType, rid, oid, positionSec));
		}

		private void BookMarkThreadProc(object arg)
		{
			if (arg != null && arg is BookMarkInfo)
			{
				BookMarkInfo info = (BookMarkInfo)arg;
				SMP_ERROR_CODE ret = SMP.Native.SMPmscp.SMPMSCPX_SetBookmark(
					this.ProfileID, info.UDN, info.CategoryType, info.ResourceId, info.ObjectId,
					info.PositionSec, getSeqID());
				if (ret == SMP_ERROR_CODE.DERR_NO_ERROR) {
					Win32.OutputDebugString("[BOOKMARK] " + info.PositionSec + " 위치 저장");
				}
			}
		}

		public bool SubscribeDevice(string udn)
		{
			try
			{
				// True only for a no-error native result; exceptions are logged and returned as
				// false.
				return (SMP_ERROR_CODE.DERR_NO_ERROR == SMP.Native.SMPmscp.SMPMSCPSubscribeDevice(
					this.ProfileID, udn));
			}
			catch (Exception ex)
			{
				Win32.LogException("Fail To MSCP Subscribe device", ex.Message, ex.InnerException);
				return false;
			}
		}

		public bool RescanNetwork()
		{
			try
			{
				return(SMP_ERROR_CODE.DERR_NO_ERROR == SMP.Native.SMPmscp.SMPMSCPRescanNetwork(
					this.ProfileID));
			}
			catch (Exception ex)
			{
				Win32.LogException("Fail To MSCP Rescan DMS", ex.Message, ex.InnerException);
				return false;
			}
		}

		public bool GetSystemUpdateID(string udn)
		{
			try
			{
				int seqID = getSeqID();
				// The ID-to-UDN entry is recorded before the native call, so the response callback
				// can resolve the UDN however soon it arrives. Any exception returns false without
				// logging.
				CommandDictionary.Add(seqID, udn);
				return (SMP_ERROR_CODE.DERR_NO_ERROR ==
					SMP.Native.SMPmscp.SMPMSCPGetSystemUpdateID(this.ProfileID, udn, seqID));
			}
			catch
			{
				return false;
			}
		}

		public void GetSystemUpdateIDAsync(string udn)
		{
			// Same request on a thread-pool thread. A null or empty UDN is ignored and every
			// exception is swallowed, so the result arrives only through OnSystemUpdateIDReceived.
			ThreadPool.QueueUserWorkItem(new WaitCallback(this.GetSystemUpdateIDProc), udn);
		}

		private void GetSystemUpdateIDProc(object obj)
		{
			try
			{
				string udn = obj as string;
				if (string.IsNullOrEmpty(udn))
					return;

				int seqID = getSeqID();
				CommandDictionary.Add(seqID, udn);
				SMP.Native.SMPmscp.SMPMSCPGetSystemUpdateID(this.ProfileID, udn, seqID);
			}
			catch { }
		}

		public bool CreateObject(string pDMSUdn, SMPMedia media, out int reqID)
		{
			// At least one resource is required; otherwise reqID is -1 and no sequence number is
			// used up. OriginalMedia must be set, because its ProtocolInfo and Mimetype are read.
			if (media.Resources.Count <= 0)
			{
				reqID = -1;
				return false;
			}

			reqID = getSeqID();
			string protocol = Get_ORG_PN(media.OriginalMedia.ProtocolInfo);
			// The title is HTML-attribute-encoded before it goes to native code. The class
			// argument joins the original mimetype and the profile token with ':', for example
			// "video/mp4:DLNA.ORG_PN=AVC_MP4_BL", or "video/mp4:*" when no token is found.
			string title = HttpUtility.HtmlAttributeEncode(media.Title);
			return (SMP_ERROR_CODE.DERR_NO_ERROR ==
				SMP.Native.SMPmscp.SMPMSCPPACreatObject(this.ProfileID, pDMSUdn, title,
					media.OriginalMedia.Mimetype + ":" + protocol,
					Get_ORG_PN(media.OriginalMedia.ProtocolInfo), reqID));
		}

		private string Get_ORG_PN(string protocolInfo)
		{
			const string defaultVal = "*";

			if (string.IsNullOrEmpty(protocolInfo))
				return defaultVal;

			// Splits on both ';' and ':' and returns the whole first token starting with
			// DLNA.ORG_PN, name included. For example,
			// "http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL;DLNA.ORG_OP=01" yields
			// "DLNA.ORG_PN=AVC_MP4_BL". A null, empty or token-less input gives "*".
			var array = protocolInfo.Split(';', ':');
			foreach (var s in array) {
				if (s.StartsWith("DLNA.ORG_PN"))
					return s;
			}

			return defaultVal;
		}
		#endregion

        #region Helper Method - Serialized XML Parse
        private string GetDeviceDescriptXML(string dmsUDN)
        {
            IntPtr pDesc = IntPtr.Zero;
            // Native code fills a pointer to UTF-16 description XML; PtrToStringUni copies it into
            // a managed string, and a zero pointer gives null.
            SMPmscp.HSmpMSCPGetDeviceDescriptionXML(this.ProfileID, dmsUDN, ref pDesc);
            return Marshal.PtrToStringUni(pDesc);
        }

		private DeviceDescription GetDeviceDescription(string dmsUDN, string ip, string port, string basePath)
		{
			// A null or empty UDN gives an empty description without calling native code.
			// Otherwise the description XML is parsed together with the address, port and base
			// path.
			if (string.IsNullOrEmpty(dmsUDN))
				return new DeviceDescription(new XmlVersion(), new MediaDeviceInfo());

			//parse serviceXML from DMS
			return Parser.Common.ParseDevDesc(GetDeviceDescriptXML(dmsUDN),ip,port,basePath);
        }
        private NetServiceInfo GetServiceIPAndPort(string dmsUDN)
        {
            IntPtr pDev = IntPtr.Zero;
            // Two steps: the native device handle is looked up by UDN, then port and IP strings
            // are read from that handle.
            SMPmscp.SMPMSCPGetDeviceInfo(this.ProfileID, dmsUDN, out pDev);

            IntPtr pDevPort = IntPtr.Zero;
            IntPtr pDevIP = IntPtr.Zero;

            SMPmscp.HSmpMSCPCRGetDevicePort(pDev, ref pDevPort);
            SMPmscp.HSmpMSCPCRGetDeviceIPAddress(pDev, ref pDevIP);

            return new NetServiceInfo(Marshal.PtrToStringUni(pDevIP), Marshal.PtrToStringUni(pDevPort));

        }
        #endregion

        #region Callback Event Handlers - Exception, Device, State, Command Responses

		private void ExceptionNotification(int nProfileID, IntPtr pParamList)
		{
			IntPtr pExceptionType = IntPtr.Zero;
			IntPtr pExceptionValue = IntPtr.Zero;
			try
			{
				SMP.Native.SMPmscp.HSmpMSCPEIGetExceptionType(pParamList, ref pExceptionType);
				SMP.Native.SMPmscp.HSmpMSCPEIGetExceptionValue(pParamList, ref pExceptionValue);

				// A null type string throws inside the try and is only logged.
				string strVal = Marshal.PtrToStringUni(pExceptionType);
				// Only the three network-interface changes trigger a rescan, so servers are found
				// again on the new address; other exception types are ignored. The parameter list
				// is released in finally on every path.
				if ((strVal.CompareTo("NIC_CHANGE") == 0) ||
					(strVal.CompareTo("NIC_CONNECTED") == 0) ||
					(strVal.CompareTo("NIC_DISCONNECTED") == 0)) 
				{
					//rescanning to catch host ip change
					SMP.Native.SMPmscp.SMPMSCPRescanNetwork(nProfileID);
				}
			}
			catch
			{
				Win32.LogException("Fail To MSCP ExceptionNotification callback handle");
			}
			finally
			{
				SMP.Native.SMPmscp.HSmpMSCPReleaseInfoResources(pParamList);
			}
		}

		/// <summary>
		/// for dms ip extraction
		/// </summary>
		/// <param name="nConnectionID"></param>
		/// <param name="pEventType"></param>
		/// <param name="nErr"></param>
		/// <param name="pDeviceInfo"></param>
		//nConnectionID = 프로파일 ID(nProfileID)
		//pEventType = "DEVICE_ADDED","DEVICE_REMOVED"
		//nErr = pDeviceInfo가 Empty string일 때 DERR_CP_INVALID_MSCP_INFO를 리턴 받는다.
        private void DeviceInfoNotification(int nConnectionID, string pEventType, SMP_ERROR_CODE nErr, IntPtr pDeviceInfo)
        {
            if (pEventType == null)
            {
                Win32.OutputDebugString("[DMS] Info Is Empty!");
                return;
            }

            // Event types other than added and removed fall through to the single release at the
            // end.
            if (pEventType.Equals("DEVICE_ADDED"))
            {
				// Without a subscriber, nothing is read. This branch releases the info itself and
				// returns, skipping the final release.
				if (this.mediaServerAdded == null) {
					SMP.Native.SMPmscp.HSmpMSCPReleaseInfoResources(pDeviceInfo);
					return;
				}

                IntPtr pDevName = IntPtr.Zero;
                IntPtr pUDN = IntPtr.Zero;
                IntPtr pDevIP = IntPtr.Zero;
                IntPtr pURL = IntPtr.Zero;

                try
                {
                    SMP.Native.SMPmscp.HSmpMSCPDIGetDeviceName(pDeviceInfo, ref pDevName);
                    SMP.Native.SMPmscp.HSmpMSCPEIGetDeviceUDN(pDeviceInfo, ref pUDN);
                    SMP.Native.SMPmscp.HSmpMSCPDIGetDeviceIP(pDeviceInfo, ref pDevIP);
                    SMP.Native.SMPmscp.HSmpMSCPDIGetDescURL(pDeviceInfo, ref pURL);

                    string devName = Marshal.PtrToStringUni(pDevName);
                    string devUDN = Marshal.PtrToStringUni(pUDN);
                    string devIP = Marshal.PtrToStringUni(pDevIP);
                    string devURL = Marshal.PtrToStringUni(pURL);

					// The base path is the description URL up to its last '/'. For example,
					// ".../dms/desc.xml" becomes ".../dms"; a URL without '/' is kept whole.
					string basePath = devURL;
					if (devURL.Contains("/"))
						basePath = basePath.Substring(0, basePath.LastIndexOf("/"));

					// The address and port come from the native device record, not from the devIP
					// read above.
					NetServiceInfo netServiceInfo = GetServiceIPAndPort(devUDN);

					SimpleDeviceInfo simpleInfo = new SimpleDeviceInfo {
						UDN = devUDN,
						IPAddress = netServiceInfo.IPAddress,
						Port = netServiceInfo.Port,
						BasePath = basePath
					};

                    Win32.OutputDebugString("[DMS] " + devName + "(" + devIP + ") is connected - 정보추출시작");

                    //멀티스레드 분리
					ExtractExtraServerInfo(simpleInfo);

                }
                catch
                {
					Win32.LogException("Fail To MSCP Added Event Handle");
                }
            }
            else if (pEventType.Equals("DEVICE_REMOVED"))
            {
                IntPtr pDevName = IntPtr.Zero;
                IntPtr pUDN = IntPtr.Zero;
                IntPtr pDevIP = IntPtr.Zero;
                IntPtr pURL = IntPtr.Zero;

                try
                {
                    SMP.Native.SMPmscp.HSmpMSCPDIGetDeviceName(pDeviceInfo, ref pDevName);
                    SMP.Native.SMPmscp.HSmpMSCPEIGetDeviceUDN(pDeviceInfo, ref pUDN);
                    SMP.Native.SMPmscp.HSmpMSCPDIGetDeviceIP(pDeviceInfo, ref pDevIP);
                    SMP.Native.SMPmscp.HSmpMSCPDIGetDescURL(pDeviceInfo, ref pURL);

                    string devUDN = Marshal.PtrToStringUni(pUDN);
                    string devName = Marshal.PtrToStringUni(pUDN);
                    string devIP = Marshal.PtrToStringUni(pDevIP);
                    string devURL = Marshal.PtrToStringUni(pURL);
					// Starting from "/", LastIndexOf gives 0, so basePath ends up as the empty
					// string.
					string basePath = "/";

					if (basePath.Contains("/"))
						basePath = basePath.Substring(0, basePath.LastIndexOf("/"));

					NetServiceInfo netServiceInfo = GetServiceIPAndPort(devUDN);
					// Unlike the added case, the description is fetched on the callback's own
					// thread before the event is raised.
					DeviceDescription dd = GetDeviceDescription(
						devUDN, netServiceInfo.IPAddress, netServiceInfo.Port, basePath);

					Common.Util.AllShareLogger.OutputDebugString("[DMS] " + devUDN + "(" + devIP + ") is removed");

					if (this.mediaServerRemoved != null)
						this.mediaServerRemoved(new DMS(devUDN, devName, devIP, dd));
				}
                catch
                {
					Win32.LogException("Fail To MSCP Removed Event Handle");
                }
            }

            SMP.Native.SMPmscp.HSmpMSCPReleaseInfoResources(pDeviceInfo);
        }

		/// <summary>
		/// 파라메터로 받아온 serviceInfo 에 ContentDirectory를 설정해서 event 로 던져줌.
		/// </summary>
		/// <param name="dms">SimpleDeviceInfo</param>
		private void ExtractExtraServerInfo(SimpleDeviceInfo dms)
		{
			Thread thread = new Thread(ExtractExtraServerInfoThreadProc);
			thread.IsBackground = true;
			thread.Start(dms);
		}
		private void ExtractExtraServerInfoThreadProc(Object dms)
		{
			// Anything other than a SimpleDeviceInfo is ignored with no event.
			if (!(dms is SimpleDeviceInfo))
				return;

			//fork the description, there might be enough delay while fetching huge packet of DMS
			SimpleDeviceInfo dmsParam = dms as SimpleDeviceInfo;
			DeviceDescription description = GetDeviceDescription(
				dmsParam.UDN, dmsParam.IPAddress, dmsParam.Port, dmsParam.BasePath);

			// A null description ends the thread silently, and no added event is raised.
			if (description == null)
				return;

			Service service = description.Device.GetService(ServiceType.ContentDirectory);

			// When the ContentDirectory service is missing or empty, a non-null service gets an
			// empty action list, and the server is still announced.
			if (Service.IsNullOrEmpty(service)) {
				if (service != null)
					service.Actions = new List<ServiceActions>();
			}
			else {
				try {
					XmlDocument scpdXmlDoc = new XmlDocument();
					// With the resolver cleared, the document loader does not fetch external
					// resources that the SCPD XML refers to.
					scpdXmlDoc.XmlResolver = null;
					scpdXmlDoc.Load(service.SCPDURL);
					XDocument scpdDoc = ToXDocument(scpdXmlDoc);
					// The action list replaces the service's Actions only when parsing yields a
					// non-null result.
					var contentDirectory = Parser.MediaServer.ParseContentDirectory(ToXDocument(scpdXmlDoc));
					if (contentDirectory != null)
						service.Actions = contentDirectory.ActionList;
				}
				catch (Exception ex) {
					// A load or parse failure is logged and the server is still announced, with
					// Actions as the description left them.
					Win32.LogException("[DMS] ServiceDescriptXML 을 가져오는데 실패하였습니다.", ex.Message, ex.InnerException);
				}
			}

			Win32.OutputDebugString("[DMS] " + description.Device.FriendlyName + "(" + dmsParam.IPAddress + ") is added");
			// The event carries the friendly name from the parsed description and the address from
			// the native device record.
			if (this.mediaServerAdded != null)
				this.mediaServerAdded(new DMS(dmsParam.UDN, description.Device.FriendlyName, dmsParam.IPAddress, description));
		}



		/// <summary>
		/// for preventing access denined exception : XDocument.Load(XmlReader.Create(xDoc.CreateNavigator().ReadSubtree()))
		/// </summary>
		/// <param name="xmlDocument"></param>
		/// <returns></returns>
		public static XDocument ToXDocument(XmlDocument xmlDocument)
		{
			using (var nodeReader = new XmlNodeReader(xmlDocument))
			{
				// MoveToContent skips the declaration, comments and whitespace so loading starts
				// at the root element; the reader is disposed after the load.
				nodeReader.MoveToContent();
				return XDocument.Load(nodeReader);
			}
		}


		private void DeviceStatusNotificationCallback(int nConnectionID, SMP_ERROR_CODE nErr, IntPtr pEvent)
		{
			try
			{
				IntPtr pDevUDN = IntPtr.Zero;
				IntPtr pServiceType = IntPtr.Zero;
				IntPtr pName = IntPtr.Zero;
				IntPtr pValue = IntPtr.Zero;

				int numOfArg = 0;

				// Events that fail validation are released and dropped without raising anything.
				if (!SMP.Native.SMPmscp.HSmpMSCPValidateInfo("STATUS_NOFITICATION", pEvent))
				{
					SMP.Native.SMPmscp.HSmpMSCPReleaseInfoResources(pEvent);
					return;
				}
				SMP.Native.SMPmscp.HSmpMSCPEIGetDeviceUDN(pEvent, ref pDevUDN);
				SMP.Native.SMPmscp.HSmpMSCPEIGetServiceType(pEvent, ref pServiceType);
				// The event kind is always SMP_DMR_NO_MEDIA_PRESENT; the actual information is in
				// the States list filled below.
				SubscribeInfo sinfo = new SubscribeInfo(
					Marshal.PtrToStringUni(pDevUDN), Marshal.PtrToStringUni(pServiceType),
					SMP_EVENT.SMP_DMR_NO_MEDIA_PRESENT);

				SMP.Native.SMPmscp.HSmpMSCPEIGetNumOfArgument(pEvent, out numOfArg);
				// Each argument index yields one name/value pair, added in index order; pName and
				// pValue are reused for every index.
				for (int i = 0; i < numOfArg; i++)
				{
					SMP.Native.SMPmscp.HSmpMSCPEIGetStateVariable(pEvent, i, ref pName, ref pValue);
					sinfo.States.Add(new DeviceState(Marshal.PtrToStringUni(pName),
						Marshal.PtrToStringUni(pValue)));
				}

				if (this.deviceDescribed != null)
					this.deviceDescribed(sinfo);
			}
			catch
			{
				Win32.LogException("Fail To MSCP DeviceStatusNofification Callback Handle");
			}

			// Released after the handler runs, and also after an exception.
			SMP.Native.SMPmscp.HSmpMSCPReleaseInfoResources(pEvent);
		}

		private void DeviceCommandResponseCallback(int nConnectionID, string pActionName, SMP_ERROR_CODE nErr, IntPtr pCpResponse)
		{
			// command_succeed turns false when the native error code is not no-error. Branches
			// that end with break fall through to the release at the bottom.
			bool command_succeed = true;
			int Action_ID = 0;

			switch (pActionName)
			{
				case "Browse":
					try
					{
						if (nErr != SMP_ERROR_CODE.DERR_NO_ERROR)
						{
							IntPtr pErrDesc = IntPtr.Zero;
							SMP.Native.SMPmscp.HSmpMSCPCRGetErrorDescription(pCpResponse, ref pErrDesc);
							string errorDescription = Marshal.PtrToStringUni(pErrDesc);
							command_succeed = false;
							Win32.OutputDebugString("[MSCP] BROWSE 실패 - " + errorDescription);
						}

						// The command ID is read even on error so the request can be matched. An
						// ID missing from BrowseDictionary throws KeyNotFoundException, which the
						// catch logs, and no event is raised.
						SMP.Native.SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out Action_ID);

						BrowseMedia sentMedia = BrowseDictionary[Action_ID];
						BrowseKey key = new BrowseKey(sentMedia.UDN, sentMedia.ObjectID, Action_ID, Action_ID);

						// Error on any page: if earlier pages were buffered, the error is reported
						// under the stored key's OriginalResID and the partial pages are
						// discarded.
						if (!command_succeed) {
							int responseID = Action_ID;
							if (this.BrowseBufferDictionary.ContainsKey(key)) {
								responseID = this.BrowseBufferDictionary.Keys.First(p => p.Equals(key)).
									OriginalResID;
								this.BrowseBufferDictionary.Remove(key);
							}

							BrowseResponse errorResponse = new BrowseResponse(responseID,
								sentMedia.UDN, sentMedia.ObjectID, new List<SMPMedia>(),
								command_succeed, true);
							if (this.browseComplete != null)
								browseComplete(errorResponse);

							SMP.Native.SMPmscp.HSmpMSCPReleaseResponseResources(pCpResponse);

							RemoveFromBrowseDictionary(Action_ID);
							return;
						}

						List<SMPMedia> mediaList = BROWSE_RESPONSE(sentMedia.UDN, sentMedia.ObjectID,
							nConnectionID, pActionName, nErr, pCpResponse);

						//get available total count
						int totalMatches;
						// totalMatches is read again here, because paging depends on it.
						SMP.Native.SMPmscp.HSmpMSCPCRGetTotalMatches(pCpResponse,
							out totalMatches);
						if (this.BrowseBufferDictionary.ContainsKey(key))
						{
							// This relies on BrowseKey equality to match this page's key to the
							// buffered entry. The stored key's OriginalResID is copied over, and
							// earlier pages are put in front of this page.
							key.OriginalResID = this.BrowseBufferDictionary.Keys.First(
								p => p.Equals(key)).OriginalResID;
							//buffer에 이전 어레이가 있을경우 기존 array + browseMedia 를 버퍼에 추가하도록 함
							mediaList.InsertRange(0, this.BrowseBufferDictionary[key]);
							BrowseBufferDictionary.Remove(key);
							// Worked example with totalMatches 250 and a page size of 100: after
							// the first page, 100 < 250, so the next request starts at 100. After
							// the second, 200 < 250, so it starts at 200. After the third, 250
							// items complete under the original ID.
							if (mediaList.Count < totalMatches) {
								key.ExpectedNextResID = getSeqID();
								this.BrowseBufferDictionary.Add(key, mediaList);
								BrowseAsync(sentMedia.UDN, sentMedia.ObjectID, mediaList.Count, this.MaxBrowseAmount, key.ExpectedNextResID);
							}
							else {
									if (this.browseComplete != null) 
									{
										BrowseResponse response = new BrowseResponse(key.OriginalResID,
											sentMedia.UDN, sentMedia.ObjectID, mediaList, command_succeed,
											true);
										browseComplete(response);
									}
							}
						}
						else {
							// First page: a complete result is reported straight away under this
							// command's ID; otherwise buffering starts and the next request begins
							// at this page's count.
							if (mediaList.Count < totalMatches) {
								key.ExpectedNextResID = getSeqID();
								this.BrowseBufferDictionary.Add(key, mediaList);
						
								int nextStart = BrowseBufferDictionary[key].Count;
								BrowseAsync(sentMedia.UDN, sentMedia.ObjectID, nextStart, this.MaxBrowseAmount, key.ExpectedNextResID);
							}
							else if (this.browseComplete != null) {
								BrowseResponse response = new BrowseResponse(Action_ID,
									sentMedia.UDN, sentMedia.ObjectID, mediaList, command_succeed,
									true);
								browseComplete(response);
							}
						}
					}
					catch (Exception ex)
					{
						Win32.LogException("Fail To MSCP DeviceCommandResponse Callback Handle",
							ex.Message, ex.InnerException);
					}
					// Each page's registration is removed here, pulsing a waiting request; the
					// next page registers under its own new ID.
					RemoveFromBrowseDictionary(Action_ID);
					break;
				case "Search":
					try
					{
						if (nErr != SMP_ERROR_CODE.DERR_NO_ERROR)
						{
							IntPtr pErrDesc = IntPtr.Zero;
							SMP.Native.SMPmscp.HSmpMSCPCRGetErrorDescription(pCpResponse, ref pErrDesc);
							string errorDescription = Marshal.PtrToStringUni(pErrDesc);
							command_succeed = false;
							Win32.OutputDebugString("[MSCP] SEARCH 실패 - " + errorDescription);
						}
						SMP.Native.SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out Action_ID);

						// As with browse, an unknown command ID throws, is logged, and raises no
						// event.
						BrowseMedia sentMedia = BrowseDictionary[Action_ID];
						BrowseKey key = new BrowseKey(sentMedia.UDN, sentMedia.ObjectID, Action_ID, Action_ID);

						//에러가 있으면 버퍼를 리셋
						//최종 요청에 대한 결과를(처음 요청했던 Actionid)를 에러처리한다.
						if (!command_succeed) {
							int responseID = Action_ID;
							if (this.SearchBufferDictionary.ContainsKey(key)) {
								responseID = this.SearchBufferDictionary.Keys.First(p => p.Equals(
									key)).OriginalResID;

								this.SearchBufferDictionary.Remove(key);
							}

							if (this.searchComplete != null) {
								BrowseResponse errorResponse = new BrowseResponse(responseID,
									sentMedia.UDN, sentMedia.ObjectID, new List<SMPMedia>(),
									command_succeed, true);
								searchComplete(errorResponse);
							}

							SMP.Native.SMPmscp.HSmpMSCPReleaseResponseResources(pCpResponse);

							RemoveFromBrowseDictionary(Action_ID);

							return;
						}
						else
						{
							List<SMPMedia> mediaList = MSCP_SEARCH_RESPONSE(sentMedia.UDN, sentMedia.ObjectID,
							nConnectionID, pActionName, nErr, pCpResponse);

							//최초 요청에 대한 actionId를 first로 알아보며 + 버퍼 버리기
							if (SearchBufferDictionary.ContainsKey(key))
							{
								key.OriginalResID = this.SearchBufferDictionary.Keys.First(p =>
									p.Equals(key)).OriginalResID;

								//이번 응답의 count 를 알아본다
								int bufferedCount = mediaList.Count;
								mediaList.InsertRange(0, SearchBufferDictionary[key]);
								SearchBufferDictionary.Remove(key);

								//버퍼의 개수 이후부터의 검색
								if (bufferedCount > 0)
								{
									key.ExpectedNextResID = getSeqID();
									this.SearchBufferDictionary.Add(key, mediaList);
									//in SMPMSCPSearch start : mediaList.count
									SearchAsync(sentMedia.UDN, key.Target.Keyword, mediaList.Count,
										this.MaxSearchAmount, key.ExpectedNextResID);
								}
								//count 가 0 개일 경우
								else
								{
									if (this.searchComplete != null)
									{
										BrowseResponse response = new BrowseResponse(key.OriginalResID,
											sentMedia.UDN, sentMedia.ObjectID, mediaList, command_succeed,
											true);
										this.searchComplete(response);
									}
									
								}
							}
							//버퍼
							else
							{
								// A first page with items starts buffering; an empty first page
								// completes at once with an empty list under this command's ID.
								if (mediaList.Count > 0)
								{
									key.ExpectedNextResID = getSeqID();
									this.SearchBufferDictionary.Add(key, mediaList);

									int nextStart = SearchBufferDictionary[key].Count;
									SearchAsync(sentMedia.UDN, sentMedia.Keyword, nextStart,
										this.MaxSearchAmount, key.ExpectedNextResID);
								}
								else
								{
									if (this.searchComplete != null)
									{
										BrowseResponse response = new BrowseResponse(Action_ID,
											sentMedia.UDN, sentMedia.ObjectID, mediaList, command_succeed,
											true);
										this.searchComplete(response);
									}
									
								}
							}
						}
					}
					catch (Exception)
					{
						Win32.LogException("Fail To MSCP DeviceCommandResponse Callback Handle");
					}
					RemoveFromBrowseDictionary(Action_ID);
					break;
				case "CreateObject":
					// Without a subscriber the response is not parsed at all.
					if(createObjectResponseReceived != null) {
						IntPtr didl = IntPtr.Zero;
						SMPmscp.HSmpMSCPCRGetBrowseResponse(pCpResponse, 1, ref didl);
						string strDIDL = Marshal.PtrToStringUni(didl);
						SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out Action_ID);

						var items = Parser.MediaServer.ParseCreateObjectResponse(strDIDL);
						// Success needs at least one parsed item with at least one resource. Only
						// the first item and its first resource are reported, together with the
						// item and resource counts and the native error code.
						if (items != null && items.Count>0 && items[0].Resources.Count > 0) {
							var cresponse = new CreateObjectResponse(items[0].ID, items[0].Title,
								items.Count, items[0].Resources.Count, string.Empty,
								items[0].Resources[0].ImportURI, items[0].Resources[0].ProtocolInfo, Action_ID, nErr);

							if (createObjectResponseReceived != null)
								createObjectResponseReceived(cresponse);
						}
						else {
							// An empty or unparsable result is reported as DERR_UNKNOWN_ERROR with
							// this command's ID and empty fields.
							if (createObjectResponseReceived != null)
								createObjectResponseReceived(new CreateObjectResponse(
									string.Empty, string.Empty, 0, 0, string.Empty,
									string.Empty, string.Empty, Action_ID, SMP_ERROR_CODE.DERR_UNKNOWN_ERROR));
						}
					}
					break;
				case "ImportResource":
					IntPtr pImportRID = IntPtr.Zero;
					SMPmscp.HSmpMSCPCRGetTransferID(pCpResponse, ref pImportRID);
					break;
				case "ExportResource":
					IntPtr pExportRID = IntPtr.Zero;
					SMPmscp.HSmpMSCPCRGetTransferID(pCpResponse, ref pExportRID);
					break;
				case "GetTransferProgress":
					IntPtr pTransferStatus = IntPtr.Zero;
					IntPtr pTransferLength = IntPtr.Zero;
					IntPtr pTransferTotal = IntPtr.Zero;
					SMPmscp.HSmpMSCPCRGetTransferStatus(pCpResponse, ref pTransferStatus);
					SMPmscp.HSmpMSCPCRGetTransferLength(pCpResponse, ref pTransferLength);
					SMPmscp.HSmpMSCPCRGetTransferTotal(pCpResponse, ref pTransferTotal);
					break;
				case "GetSearchCapabilities":
					IntPtr pSearchCaps = IntPtr.Zero;
					SMPmscp.HSmpMSCPCRGetSearchCaps(pCpResponse, ref pSearchCaps);
					break;
				case "GetSortCapabilities":
					IntPtr pSortCaps = IntPtr.Zero;
					SMPmscp.HSmpMSCPCRGetSortCaps(pCpResponse, ref pSortCaps);
					break;
				case "GetSystemUpdateID":
					{
						if (nErr != SMP_ERROR_CODE.DERR_NO_ERROR)
						{
							IntPtr pErrDesc = IntPtr.Zero;
							SMP.Native.SMPmscp.HSmpMSCPCRGetErrorDescription(pCpResponse, ref pErrDesc);
							string errorDescription = Marshal.PtrToStringUni(pErrDesc);
							command_succeed = false;
							Win32.OutputDebugString("[MSCP] GetSystemUpdateID 실패 - " + errorDescription);
						}

						SMP.Native.SMPmscp.HSmpMSCPCRGetCommandID(pCpResponse, out Action_ID);
						string udn = string.Empty;
						// An ID missing from CommandDictionary is reported with an empty UDN; a
						// found entry is removed.
						if (CommandDictionary.ContainsKey(Action_ID))
						{
							udn = CommandDictionary[Action_ID];
							CommandDictionary.Remove(Action_ID);
						}
						// On failure the event carries an empty update ID and false.
						if (!command_succeed)
						{
							if (this.systemUpdateIDReceived != null)
								systemUpdateIDReceived(udn, string.Empty, command_succeed);
						}
						else
						{
							IntPtr pSystemUpdateID = IntPtr.Zero;
							SMP.Native.SMPmscp.HSmpMSCPCRGetSystemUpdateID(pCpResponse, ref pSystemUpdateID);
							string systemUpdateID = Marshal.PtrToStringUni(pSystemUpdateID);
							if (this.systemUpdateIDReceived != null)
								systemUpdateIDReceived(udn, systemUpdateID, command_succeed);
						}
					}
					break;
				case "DestroyObject":
					break;
				case "StopTransfer":
					break;
				case "DeleteResource":
					break;
				default:
					// Unknown action names are only written to the console; the response is still
					// released below.
					System.Console.WriteLine("Invalid Action!!! ===> " + pActionName + "\n");
					break;
			}

			// Single release for every branch that ends in break.
			SMP.Native.SMPmscp.HSmpMSCPReleaseResponseResources(pCpResponse);
		}
		#endregion


		#region Internal Helper Functions - BrowseResponse

		internal List<SMPMedia> BROWSE_RESPONSE(string udn, string parentObjID, int nProfileID,
			string pActionName, SMP_ERROR_CODE nErr, IntPtr pParamList)
		{
			// A response that fails validation gives an empty list.
			if (!SMP.Native.SMPmscp.HSmpMSCPValidateResponse(pActionName, pParamList))
				return new List<SMPMedia>();
			
			int totalMatches;
			SMP.Native.SMPmscp.HSmpMSCPCRGetTotalMatches(pParamList, out totalMatches);
			int numberReturned;
			SMP.Native.SMPmscp.HSmpMSCPCRGetNumberReturned(pParamList, out numberReturned);
			// When totalMatches is zero, no result XML is read and an empty list is returned.
			if (totalMatches > 0)
			{
				IntPtr pDIDL = IntPtr.Zero;
				SMP.Native.SMPmscp.HSmpMSCPCRGetBrowseResponse(pParamList, 1, ref pDIDL);
				string returnDIDL = Marshal.PtrToStringUni(pDIDL);

				// The result XML is parsed into media entries tagged with the server UDN.
				return Parser.MediaServer.ParseBrowseResponse(returnDIDL, udn);
			}
			return new List<SMPMedia>();
		}
		#endregion


		#region Internal Helper Functions - SearchResponse, Search Conditions
		/// <summary>
		/// serching 은 반드시 브라우징 도입해야함.
		/// 기존 util 테스트 코드는 Getter 만 생성.
		/// </summary>
		/// <param name="udn"></param>
		/// <param name="parentObjID"></param>
		/// <param name="nProfileID"></param>
		/// <param name="pActionName"></param>
		/// <param name="nErr"></param>
		/// <param name="pParamList"></param>
		/// <returns></returns>
		internal static List<SMPMedia> MSCP_SEARCH_RESPONSE(string udn, string parentObjID,
			int nProfileID, string pActionName, SMP_ERROR_CODE nErr, IntPtr pParamList)
		{
			// Same steps as BROWSE_RESPONSE, but static, and any exception is logged and returns
			// an empty list.
			List<SMPMedia> mediaList = new List<SMPMedia>();

			try {
				if (!SMP.Native.SMPmscp.HSmpMSCPValidateResponse(pActionName, pParamList))
					return mediaList;

				int totalMatches;
				SMP.Native.SMPmscp.HSmpMSCPCRGetTotalMatches(pParamList, out totalMatches);
				int numberReturned;
				SMP.Native.SMPmscp.HSmpMSCPCRGetNumberReturned(pParamList, out numberReturned);
				if (totalMatches > 0) {
					IntPtr pDIDL = IntPtr.Zero;
					SMP.Native.SMPmscp.HSmpMSCPCRGetBrowseResponse(pParamList, 1, ref pDIDL);
					string returnDIDL = Marshal.PtrToStringUni(pDIDL);

					return Parser.MediaServer.ParseBrowseResponse(returnDIDL, udn);
				}

				return new List<SMPMedia>();
			}
			catch (Exception ex) {
				Win32.LogException("Fail To MSCP SearchResponse Callback Handle",
					ex.Message, ex.InnerException);
				return mediaList;
			}
		}
		#endregion

		#region Internal Key Values - Command UID Related
		internal int getSeqID()
		{
			// Post-increment, so the value returned is the one before the increment: the first
			// call returns 1, the next 2.
			lock(this)
			{
				return CommandSeqID++;
			}
		}
		internal bool AddToBrowseDictionary(int key, BrowseMedia media, bool search)
		{
			// Throttles requests: when something is already registered, a search or a browse of
			// any object other than "0" waits until RemoveFromBrowseDictionary pulses or
			// MsgProcInterval milliseconds pass. Monitor.Wait releases the lock while waiting and
			// takes it back afterwards.
			lock (BrowseDictionary)
			{
				Common.Util.AllShareLogger.OutputDebugString((search ? "SEARCH " : "BROWSE ") + " : " + key.ToString() + " - " + media.UDN + " - WQ: " + BrowseDictionary.Count);
				if (this.BrowseDictionary.Count > 0) {
					if (media.ObjectID != "0" || search) {
						Monitor.Wait(BrowseDictionary, MsgProcInterval);
					}
				}

				// After waiting, whether pulsed or timed out, the request registers anyway if
				// still running. A duplicate key makes Dictionary.Add throw ArgumentException.
				if (this.IsRunning) {
					BrowseDictionary.Add(key, media);
					return true;
				}
				else {
					return false;
				}
			}
		}

		internal void RemoveFromBrowseDictionary(int key)
		{
			// Removing a key that is absent does nothing. The Pulse wakes at most one waiting
			// AddToBrowseDictionary call.
			lock (BrowseDictionary)
			{
				BrowseDictionary.Remove(key);
				Monitor.Pulse(BrowseDictionary);
			}
		}
		#endregion
	}
}
