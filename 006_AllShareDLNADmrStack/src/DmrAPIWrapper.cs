/*
 * Wraps a native media-renderer library through P/Invoke. The enums and structs mirror its native
 * layouts, and DmrAPIWrapper turns its calls into bool or integer results. Initialize builds the
 * rendering-control state and channel table, calls dmr_init, then registers delegates that route
 * native commands to an IDmrMessageCallBack. Start, Stop and Terminate then move the stack through
 * its lifecycle. The static apiStatus field is shared by every instance and gates most AVTS update
 * calls, which do nothing or report failure unless the status is DRAPI_START.
 */
using System;
using System.Runtime.InteropServices;

namespace AllShare.DLNADmrStack
{
    /// <summary>
    /// Lifecycle states recorded in apiStatus. DRAPI_NONE is the starting value, and each other
    /// state is set only after the matching native call reports success.
    /// </summary>
    public enum DRAPI_STATUS {
	    DRAPI_NONE,
	    DRAPI_INIT,
	    DRAPI_START,
	    DRAPI_STOP,
	    DRAPI_TERMINATE
    }

    /// <summary>
    /// Members take implicit values from 0 in order, and those numbers are what reach native code.
    /// Inserting or reordering an entry shifts every later command; for example, A_STOP is 6 and
    /// R_VOL is 23.
    /// </summary>
    public enum d_cmd_t {
        /* AVTransport */
        A_SET_AVT_URI, /* set path,title, if path is full uri(include protocol) */
        A_GET_MEDIA_INFO,
        A_GET_TRP_INFO,
        A_GET_POS_INFO,
        A_GET_DEV_CAP,
        A_GET_TRP_SET,
        A_STOP,
        A_PLAY,
        A_SEEK,
        A_NEXT,
        A_PREV,
        A_SET_AVT_NEXT_URI,
        A_PAUSE,
        A_RECORD,
        A_SET_PLAY_MODE,
        A_SET_REC_QT_MODE,
        A_GET_CUR_TRP_ACT,
        
        /* RenderingControl */
        R_PRESETS,
        R_BRIGHTNESS,
        R_CONTRAST,
        R_SHARPNESS,
        R_COLOR_TEMP,
        R_MUTE,
        R_VOL,
        R_VOL_DB,
        R_LOUDNESS,
        R_GET_VOL_DB_RANGE,
        R_VIDEO_GAIN_RGB,
        R_VIDEO_BLACK_LEVEL_RGB,
        R_KEYSTONE_HV,

        /* DocumentViewer */
        D_PRESETS,
        D_LOAD_DOCUMENT,
        D_SET_PAGE_NUMBER,
        D_HAND,
        D_SET_ZOOM_RATIO,
        D_NEXT,
        D_PREV,
        D_CLOSE_DOCUMENT,
        
        /* Message */
        M_PRESETS,
        M_MESSAGE,
        D_CB_END        
    }

    /// <summary>
    /// Transport states sent through UpdateAVTSSate; native code sees their numbers, from
    /// TS_STOPPED as 0 to TS_NO_MEDIA_PRESENT as 6.
    /// </summary>
    public enum dmr_avts_tstate_t
	{
        TS_STOPPED,
		TS_PLAYING,
		TS_TRANSITIONING,
		TS_PAUSED_PLAYBACK,
		TS_PAUSED_RECORDING,
		TS_RECORDING,
		TS_NO_MEDIA_PRESENT
	}

    public enum dmr_avts_rstatus_t
    {
	    RS_OK = 0,
	    RS_ERROR_OCCURRED
    }

    public enum mediatype_t
    {
    	UNKNOWN = 0, //DMR_MEDIA_TYPE_UNKNOWN
    	VIDEO, //DMR_MEDIA_TYPE_VIDEO
    	AUDIO, //DMR_MEDIA_TYPE_AUDIO
    	IMAGE //DMR_MEDIA_TYPE_IMAGE
    }

    public enum dmr_play_mode_t {
        P_NORMAL,
        P_SHUFFLE,
        P_REPEAT_ONE,
        P_REPEAT_ALL,
        P_RANDOM,
        P_DIRECT_1,
        P_INTRO
    }

    public enum dmr_avts_seekmode_t
    {
	    SEEK_TRACK_NR, SEEK_REL_COUNT, SEEK_REL_TIME, SEEK_INVALID
    }

    /// <summary>
    /// Success is 0 and errors start at 1000, so DRERR_INVALID is 1001 and DRERR_NOT_IMPLEMENTED is
    /// 1002. Callers here compare only against DRERR_NO_ERROR.
    /// </summary>
    internal enum derr
    {
        DRERR_NO_ERROR = 0,
        DRERR_ERROR = 1000,
        DRERR_INVALID,
        DRERR_NOT_IMPLEMENTED    
    }
    /// <summary>
    /// Marshalled with the default sequential layout, so field order and types must match the
    /// native structure.
    /// </summary>
    public struct track_info_t 
    {
	    public uint no;
	    public int MediaDuration;
	    public int currentPosition;
	    public IntPtr title; /* max 256 byte string ptr */
	    public IntPtr uri; /* max 256 byte string ptr */
	    public IntPtr subtitle_uri; /* max 256 byte string ptr */
	    public mediatype_t media_type;
	}

    /// <summary>
    /// Document-view states sent through UpdateDVSState.
    /// </summary>
    public enum dmr_dvstate_t
	{
		DVS_OPENFAIL,
		DVS_DOWNLOADING,
		DVS_DOWNLOADFAIL,
		DVS_OPENING,
		DVS_DRAWING,
		DVS_SHOWING,
    	DVS_END
	}
	/// <summary>
	/// Fields marshal in declaration order. The two char arrays are embedded inline with 10
	/// elements each, while the string fields stay raw pointers the reader must convert.
	/// </summary>
	public struct dmr_avts_param_t
    {
		public uint inst_id;
		public uint trackno;
		public dmr_avts_tstate_t state;
		public dmr_play_mode_t  playmode;
		public int speed;
		public int unit;
		public int target;
		public IntPtr uri;
		public IntPtr meta;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public char[] mediaduration;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public char[] currentposition;
		public IntPtr title;
		public IntPtr subtitle_uri;
		public IntPtr cip;/* sender ip, max 16 byte string ptr */
    	public IntPtr uagent;/* user agent */
    	public int is_Local; /* if 0, transport stop */
    	public int reserved; /* check window seamless */
	}
    /// <summary>
    /// msg is declared LPStr, so marshalling converts between a native ANSI char pointer and a
    /// managed string.
    /// </summary>
    public struct dmr_msg_t
    {
		public uint inst_id;
		public byte cmd;
		public byte msg_type;
		public uint msg_id;
		[MarshalAs(UnmanagedType.LPStr)]
		public string msg;
		public int millisec;	
	}

	public struct dmr_dvs_param_t 
    {
		public uint inst_id;
		public dmr_dvstate_t dvstate;
		public int zoom_ratio; /* calc expressions floating point operations are not allowed, use integer. */
		public int offset_x;
		public int offset_y;
		public int target_page_number;
		[MarshalAs(UnmanagedType.LPStr)]
		public string resource_uri;
		[MarshalAs(UnmanagedType.LPStr)]
		public string resource_title;
		public int reserved;
	}
	/// <summary>
	/// All four members start at offset 0, so they share storage like a C union. Writing one
	/// overwrites the others, and the struct is as wide as its largest member, IntPtr.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct union_dmr_rparam_t_val
    {		
	    [FieldOffset(0)] public ushort us;		/* value unsigned short */
		[FieldOffset(0)] public short s;		/* value short */
		[FieldOffset(0)] public bool b;		    /* value bool */
		[FieldOffset(0)] public IntPtr str;     /* value string */
	}
	/// <summary>
	/// One channel record, as laid out in the unmanaged array that Initialize builds for
	/// dmr_rstates_t.chs.
	/// </summary>
	public struct dmr_ch_state_t 
    {
		public byte chno;
		public ushort vol;
		public short voldb;
		public bool mute;
	}

    /// <summary>
    /// The string fields use default struct marshalling as ANSI char pointers. chs points to
    /// num_of_ch contiguous dmr_ch_state_t records.
    /// </summary>
    public struct dmr_rstates_t
    {
		public uint inst_id;
		public ushort num_of_preset;
		public string preset_list;		 
		public string playmodes;		 
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] 
		public ushort[] usval;  // usval[0](brightness), usval[1](contrast), usval[2](sharpness)
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public ushort[] usval_max; // usval_max[0](brightness), usval_max[1](contrast), usval_max[2](sharpness)
		public ushort vol_max;	 
		public short voldb_max;	 
		public short voldb_min;	 
		public byte num_of_ch;	 
		public IntPtr chs;		 
    }

    /// <summary>
    /// Command block for rendering-control updates: cmd holds a d_cmd_t value cast to byte, dir
    /// holds D_SET or D_GET, and vflag tells which member of val applies.
    /// </summary>
    public struct dmr_rparam_t
    {
		public byte cmd;
		public byte type;		
		public byte dir; // SET or GET
		public uint inst_id;
		public byte channel; /* 0(master), otherwise for subchannel */
		public byte vflag; /* value type, 1(uint16) or 2(int16) or 3(bool) or 4(string) */	
		public IntPtr cip;   /* sender ip, max 16 byte string ptr */
		public IntPtr uagent; /* user agent */		
		public union_dmr_rparam_t_val val;			
		public short s2; // pitch support
	}

    /// <summary>
    /// Cdecl matches the calling convention of the native caller. Each handler receives one pointer
    /// argument and returns an Int32 status.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate Int32 dmr_callback(IntPtr ptr);

    /// <summary>
    /// Each method backs one d_cmd_t command and receives the raw pointer that native code passes
    /// with it.
    /// </summary>
    public interface IDmrMessageCallBack {            
        Int32 CallbackGetPosInfo(IntPtr ptr);
        Int32 CallbackNext(IntPtr ptr);
        Int32 CallbackPause(IntPtr ptr);
        Int32 CallbackPlay(IntPtr ptr);
        Int32 CallbackPrev(IntPtr ptr);
        Int32 CallbackSeek(IntPtr ptr);
        Int32 CallbackSetAvtUri(IntPtr ptr);
        Int32 CallbackSetPlayMode(IntPtr ptr);
        Int32 CallbackStop(IntPtr ptr);
        Int32 CallbackMessage(IntPtr ptr);
        Int32 CallbackHand(IntPtr ptr);
        Int32 CallbackMute(IntPtr ptr);
        Int32 CallbackPresets(IntPtr ptr);
        Int32 CallbackVolume(IntPtr ptr);
        Int32 CallbackZoom(IntPtr ptr);
    }

	/// <summary>
	/// DMR API Class using dl-link.
	/// </summary>
	public class DmrAPIWrapper : IDisposable
	{
		#region API Contants

		// Common Value
		public const string DLL_DMR_NAME = "libpin3_dll.dll";

        /// <summary>
        /// Values for dmr_rparam_t.dir.
        /// </summary>
        public const Int32 D_SET = 1;
        public const Int32 D_GET = 2;

		// Color Value
		public const Int32 D_RED = 1;
		public const Int32 D_GREEN = 2;
		public const Int32 D_BLUE = 3;		

		// Gain Value
		public const Int32 D_HORI = 1;
		public const Int32 D_VERT = 2;

		/// <summary>
		/// Channel numbers for dmr_rparam_t.channel and dmr_ch_state_t.chno, with 0 as master.
		/// </summary>
		public const int CH_MASTER = 0;
		public const int CH_LF =1;
		public const int CH_RF =2;
		public const int CH_CF =3;
		public const int CH_LFE =4;
		public const int CH_LS =5;
		public const int CH_RS =6;
		public const int CH_LFC =7;
		public const int CH_RFC =8;
        public const int CH_SD = 9;
        public const int CH_SL = 10;
        public const int CH_SR = 11;
        public const int CH_T = 12;
        public const int CH_B = 13;		

		/// <summary>
		/// Because this is static, one lifecycle state is shared by all wrapper instances in the
		/// process, and the static update methods read it too.
		/// </summary>
		public static DRAPI_STATUS apiStatus = DRAPI_STATUS.DRAPI_NONE;
		
		public const string DEF_PRESETS = "FactoryDefaults,InstallationDefaults";
        public const string DEF_PLAYMODE = "NORMAL";

        // for set remote control value
        public const int RS_BRIGHTNESS = 0;
        public const int RS_CONTRAST = 1;
        public const int RS_SHARPNESS = 2;

		// for init rstate value
		public const int MAX_DMVOLUME = 100;
		public const int MIN_DMVOLUME = 0;

        // protocol information
        public const string protocol_info = "http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_SM,http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_LRG,http-get:*:audio/L16;rate=44100;channels=1:DLNA.ORG_PN=LPCM,http-get:*:audio/mp4:DLNA.ORG_PN=AAC_ISO_320,http-get:*:audio/mpeg:DLNA.ORG_PN=MP3,http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_PS_NTSC,http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_NA,http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_NA_T,http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_SD_NA_ISO,http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_CIF15_AAC_520";

		#endregion

        /// <summary>
        /// Static delegate fields keep the marshalled callbacks reachable, so the garbage collector
        /// cannot reclaim them while native code holds their function pointers. Each
        /// RegisterCallbackFunctions call overwrites them.
        /// </summary>
        public static dmr_callback callbackGetPosInfo;
        public static dmr_callback callbackNext;
        public static dmr_callback callbackPause;
        public static dmr_callback callbackPlay;
        public static dmr_callback callbackPrev;
        public static dmr_callback callbackSeek;
        public static dmr_callback callbackSetAvtUri;
        public static dmr_callback callbackSetPlayMode;
        public static dmr_callback callbackStop;
        public static dmr_callback callbackMessage;
        public static dmr_callback callbackHand;
        public static dmr_callback callbackMute;
        public static dmr_callback callbackPresets;
        public static dmr_callback callbackVolume;
        public static dmr_callback callbackZoom;       
       
        /// <summary>
        /// Target of every delegate built in RegisterCallbackFunctions; only the constructor sets
        /// it.
        /// </summary>
        private IDmrMessageCallBack CallBack;
        
        #region extern functions

        /// <summary>
        /// proto_info marshals as ANSI through CharSet.Ansi, while LPWStr forces the model, UDN and
        /// device id strings to UTF-16, so one call carries two encodings.
        /// </summary>
        [DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
        private extern static derr dmr_init(ref dmr_rstates_t rs, string proto_info, 
        	[MarshalAs(UnmanagedType.LPWStr)] string modelName, 
        	[MarshalAs(UnmanagedType.LPWStr)] string modelNumber, 
        	[MarshalAs(UnmanagedType.LPWStr)] string udn, 
        	[MarshalAs(UnmanagedType.LPWStr)] string deviceId);

		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi)]
		private extern static derr dmr_init_log(string logfname);

		[DllImport(DLL_DMR_NAME)]
		private extern static derr dmr_terminate();

		[DllImport(DLL_DMR_NAME)]
		private extern static derr dmr_set_protocol(string proto_info);

		[DllImport(DLL_DMR_NAME)]
		private extern static derr dmr_start();

		[DllImport(DLL_DMR_NAME)]
		private extern static derr dmr_stop();

		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static derr dmr_register_callback(d_cmd_t type, dmr_callback func);
	
		/// <summary>
		/// Returns a plain int rather than derr, and UpdateRCSValues hands that value straight back
		/// to its callers.
		/// </summary>
		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static int dmr_update_rcs_value(ref dmr_rparam_t rp);
	
		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static derr dmr_update_avts_tstate(uint inst_id, dmr_avts_tstate_t ts);
	
		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static int dmr_update_avts_rstatus(uint inst_id, dmr_avts_rstatus_t rs);
	
		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static void dmr_update_avts_mediainfo(uint inst_id, Int32 currentposition, Int32 duration, string uri, string meta, uint tracknum);

		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static void dmr_update_avts_position(uint inst_id, Int32 currentposition);

		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static void dmr_change_friendlyname([MarshalAs(UnmanagedType.LPWStr)] string friendlyName);
	
		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static void dmr_update_dvs_frame(Int32 actual_width, Int32 actual_height, Int32 display_width, Int32 display_height, uint bits_per_pixel, [In] byte[] bmpframedata);

		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static int dmr_update_dvs_dvstate(uint inst_id, dmr_dvstate_t ds);
	
		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static void dmr_update_dvs_pagenumber(uint inst_id, Int32 current_page_number, Int32 total_page_number);
	
		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static void dmr_update_dvs_downloadingprogress(uint inst_id, Int32 current_value);
	
		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static string dmr_get_ver_str();
	
		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static string dmr_get_build_date();

		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static string dmr_get_meta_title(uint inst_id);

		/// <summary>
		/// Native code writes a string pointer into udn; CreateDeviceUDN then reads it as UTF-16.
		/// </summary>
		[DllImport(DLL_DMR_NAME, CharSet = CharSet.Ansi) ]
		private extern static void dmr_create_device_udn(ref IntPtr udn);
		#endregion

		/// <summary>
		/// Used only in Initialize's exception path, to send text to an attached debugger.
		/// </summary>
		[DllImport("kernel32", CharSet=CharSet.Ansi)]
		private static extern int OutputDebugString(string lpOutputString);

		public DmrAPIWrapper( IDmrMessageCallBack callback ) 
		{			
			this.CallBack = callback;
		}
		/// <summary>
		/// Stop runs before Terminate, and the results of both are ignored.
		/// </summary>
		public void Dispose() 
		{
			Stop();		
			Terminate();		
		}
		/// <summary>
		/// Returns at once only when apiStatus is exactly DRAPI_INIT. After Start or Stop has
		/// changed the status, another call runs dmr_init again.
		/// </summary>
		public bool Initialize(string modelName, string dmr_udn, string deviceId)
		{
			if(apiStatus == DRAPI_STATUS.DRAPI_INIT) {
				return true;
			}
			
			bool ret = true;
			try
			{
				// Initial rendering-control state for dmr_init: instance 0, four presets, seven
				// play modes, a volume ceiling of MAX_DMVOLUME and three channels.
				dmr_rstates_t rs = new dmr_rstates_t();

				rs.inst_id = 0;
				rs.num_of_preset = 4;
				rs.preset_list = "FactoryDefaults,InstallationDefaults,ABC,QuavilorDNIE";
				rs.playmodes = "NORMAL,SHUFFLE,REPEAT_ONE,REPEAT_ALL,RANDOM,DIRECT_1,INTRO";
				rs.usval = new UInt16[3];
				rs.usval_max = new UInt16[3];
				// Brightness starts at MAX_DMVOLUME, which is 100, the same number used as the
				// volume ceiling.
				rs.usval[0] = MAX_DMVOLUME; //0 brightness
				rs.usval_max[0] = 32768; // max brightness 32768
				
				rs.usval[1] = 99; // 1 contrast
				rs.usval_max[1] = 32768; // max contrast 32768
				
				rs.usval[2] = 98; // 2 sharpness
				rs.usval_max[2] = 32768; // max sharpness 32768
				
				rs.vol_max = MAX_DMVOLUME;
				rs.num_of_ch = 3;

				// Three channel records, the master plus channels 1 and 2, each unmuted at volume
				// 50. rs.num_of_ch must stay equal to this count.
				dmr_ch_state_t[] chs = new dmr_ch_state_t[3];
				chs[0].chno = 0;	//Master
				chs[0].mute = false;
				chs[0].vol = 50;
				chs[1].chno = 1;
				chs[1].mute = false;
				chs[1].vol = 50;
				chs[2].chno = 2;
				chs[2].mute = false;
				chs[2].vol = 50;
				
				//allocate unmanaged memory dynamically
				rs.chs =  Marshal.AllocCoTaskMem(Marshal.SizeOf(chs[0])*3);
				
				// fill allocated memory with element values
				Marshal.StructureToPtr(chs[0], new IntPtr(rs.chs.ToInt64()), false);
				// Each record goes one marshalled record size after the one before it.
				Marshal.StructureToPtr(chs[1], new IntPtr(rs.chs.ToInt64() + Marshal.SizeOf(chs[0])), false);
				// With a marshalled record size of N bytes, the records start at offsets 0, N and
				// 2N, which fills the 3N-byte block exactly.
				Marshal.StructureToPtr(chs[2], new IntPtr(rs.chs.ToInt64() + Marshal.SizeOf(chs[0])*2), false);
                // dmr_init receives rs by reference, together with the protocol list and the fixed
                // model strings. Only DRERR_NO_ERROR counts as success.
                ret = (derr.DRERR_NO_ERROR == dmr_init(ref rs, protocol_info, "PC-AllShare", "AllShare2.0", dmr_udn, deviceId));
				if(ret) {
					// The status becomes DRAPI_INIT before callback registration. If registration
					// then fails, the status stays INIT, and a repeat Initialize call returns true
					// without retrying.
					apiStatus = DRAPI_STATUS.DRAPI_INIT;
					ret &= RegisterCallbackFunctions();
				}
			}
			catch (Exception ex) 
			{
				OutputDebugString("dmr_init() Error!");
				OutputDebugString(ex.Message);
				OutputDebugString(ex.StackTrace);
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// Builds a delegate for each handler and registers it with its d_cmd_t command. Because of
		/// &amp;=, registration continues after a failure, and the result is true only when every
		/// call returns DRERR_NO_ERROR.
		/// </summary>
		private bool RegisterCallbackFunctions() 
		{
			bool ret = true;
			try
			{				
				callbackGetPosInfo = new dmr_callback(this.CallBack.CallbackGetPosInfo);
				callbackNext = new dmr_callback(this.CallBack.CallbackNext);
				callbackPause = new dmr_callback(this.CallBack.CallbackPause);
				callbackPlay = new dmr_callback(this.CallBack.CallbackPlay);
				callbackPrev = new dmr_callback(this.CallBack.CallbackPrev);
				callbackSeek = new dmr_callback(this.CallBack.CallbackSeek);
				callbackSetAvtUri = new dmr_callback(this.CallBack.CallbackSetAvtUri);
				callbackSetPlayMode = new dmr_callback(this.CallBack.CallbackSetPlayMode);
				callbackStop = new dmr_callback(this.CallBack.CallbackStop);
				callbackMessage = new dmr_callback(this.CallBack.CallbackMessage);
				callbackHand = new dmr_callback(this.CallBack.CallbackHand);
				callbackMute = new dmr_callback(this.CallBack.CallbackMute);
				callbackPresets = new dmr_callback(this.CallBack.CallbackPresets);
				callbackVolume = new dmr_callback(this.CallBack.CallbackVolume);
				callbackZoom = new dmr_callback(this.CallBack.CallbackZoom);
        	
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.A_GET_POS_INFO, callbackGetPosInfo));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.A_NEXT, callbackNext));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.A_PAUSE, callbackPause));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.A_PLAY, callbackPlay));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.A_PREV, callbackPrev));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.A_SEEK, callbackSeek));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.A_SET_AVT_URI, callbackSetAvtUri));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.A_SET_PLAY_MODE, callbackSetPlayMode));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.A_STOP, callbackStop));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.D_HAND, callbackHand));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.R_MUTE, callbackMute));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.R_PRESETS, callbackPresets));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.R_VOL, callbackVolume));
				ret &= ( derr.DRERR_NO_ERROR == dmr_register_callback(d_cmd_t.D_SET_ZOOM_RATIO, callbackZoom));
			}
			catch (Exception)
			{
				return false;
			}
			
			return ret;
		}

		/// <summary>
		/// Returns at once only while already started. apiStatus changes only when dmr_start
		/// reports success, so a failed start keeps the earlier status.
		/// </summary>
		public bool Start()
		{
			if(apiStatus == DRAPI_STATUS.DRAPI_START) {
				return true;
			}
			
			bool ret = dmr_start() == derr.DRERR_NO_ERROR;
			if(ret) {
				apiStatus = DRAPI_STATUS.DRAPI_START;
			}
			return ret;
		}

        /// <summary>
        /// Same pattern as Start: a failed dmr_stop leaves apiStatus unchanged.
        /// </summary>
        public bool Stop()
        {
			if(apiStatus == DRAPI_STATUS.DRAPI_STOP) {
				return true;
			}
			
        	bool ret = dmr_stop() == derr.DRERR_NO_ERROR;
			if(ret) {
				apiStatus = DRAPI_STATUS.DRAPI_STOP;
			}
			return ret;
        }

        /// <summary>
        /// Does not require a prior Stop; Dispose is what supplies that order.
        /// </summary>
        public bool Terminate()
        {
			if(apiStatus == DRAPI_STATUS.DRAPI_TERMINATE) {
				return true;
			}

			bool ret = dmr_terminate() == derr.DRERR_NO_ERROR;
			if(ret) {
				apiStatus = DRAPI_STATUS.DRAPI_TERMINATE;
			}
			return ret;
        }

    	/// <summary>
    	/// Static pass-through with no status check, unlike the AVTS update methods. The native int
    	/// is returned unchanged.
    	/// </summary>
    	public static Int32 UpdateRCSValues(ref dmr_rparam_t rp) {
	    	return dmr_update_rcs_value(ref rp);
    	}

		/// <summary>
		/// Returns false without calling native code unless the stack is started, so
		/// transport-state updates made before Start or after Stop are dropped.
		/// </summary>
		public static bool UpdateAVTSSate(uint inst_id, dmr_avts_tstate_t status) {
			if(apiStatus != DRAPI_STATUS.DRAPI_START) {
				return false;
			}
				
			return dmr_update_avts_tstate(inst_id, status) == derr.DRERR_NO_ERROR;
		}

		public bool InitializeLog(string logfname) {	
			return dmr_init_log(logfname) == derr.DRERR_NO_ERROR;
		}

		public bool SetProtocol(string proto_info) {		
			return dmr_set_protocol(proto_info) == derr.DRERR_NO_ERROR;
		}
		
		/// <summary>
		/// When not started, returns 0 without a native call, so a caller cannot tell a skipped
		/// update from a native result of 0.
		/// </summary>
		public static int UpdateAVTSStatus(uint inst_id, dmr_avts_rstatus_t rs) {
			if(apiStatus != DRAPI_STATUS.DRAPI_START) {
				return 0;
			}	
			
			return dmr_update_avts_rstatus(inst_id, rs);
		}
	
		/// <summary>
		/// Skipped silently unless started; uri and meta go to native code as ANSI strings.
		/// </summary>
		public static void UpdateAVTSMediaInfo(uint inst_id, Int32 currentposition, Int32 duration, string uri, string meta, uint tracknum) {
			if(apiStatus != DRAPI_STATUS.DRAPI_START) {
				return;
			}	
			
			dmr_update_avts_mediainfo(inst_id, currentposition, duration, uri, meta, tracknum);
		}

		/// <summary>
		/// An instance method, but it passes the same static status gate.
		/// </summary>
		public void UpdateAVTSPosition(uint inst_id, Int32 currentposition) {
			if(apiStatus != DRAPI_STATUS.DRAPI_START) {
				return;
			}		
			
			dmr_update_avts_position(inst_id, currentposition);
		}

		/// <summary>
		/// No status check; LPWStr marshals the name as UTF-16.
		/// </summary>
		public void ChangeFriendlyName(string friendlyName) {	
			dmr_change_friendlyname(friendlyName);
		}
	
		/// <summary>
		/// The frame bytes pass as an in-only array. Nothing here checks the width, height or bit
		/// depth against the array length.
		/// </summary>
		public void UpdateDVSFrame(Int32 actual_width, Int32 actual_height, Int32 display_width, Int32 display_height, uint bits_per_pixel, [In] byte[] bmpframedata) {	
			dmr_update_dvs_frame(actual_width, actual_height, display_width, display_height, bits_per_pixel, bmpframedata);
		}

		public Int32 UpdateDVSState(uint inst_id, dmr_dvstate_t ds) {	
			return dmr_update_dvs_dvstate(inst_id, ds);
		}
	
		public void UpdateDVSPageNumber(uint inst_id, Int32 current_page_number, Int32 total_page_number) {		
			dmr_update_dvs_pagenumber(inst_id, current_page_number, total_page_number);
		}
	
		public void UpdateaDVSDownloadProgress(uint inst_id, Int32 current_value) {		
			dmr_update_dvs_downloadingprogress(inst_id, current_value);
		}

		public string GetVersion() {		
			return dmr_get_ver_str();
		}
	
		public string GetBuildDate() {		
			return dmr_get_build_date();
		}

		public string GetMetaTitle(uint inst_id) {			
			return dmr_get_meta_title(inst_id);
		}
		/// <summary>
		/// sPtr starts as zero and native code fills it in; the text is read as UTF-16 up to its
		/// terminator.
		/// </summary>
		public string CreateDeviceUDN() {
			IntPtr sPtr = new IntPtr();
		    dmr_create_device_udn(ref sPtr);
			return Marshal.PtrToStringUni(sPtr);
		}

	    /// <summary>
	    /// Always a SET on master channel 0. vflag picks the union member: 1 stores val_us, 2
	    /// stores val_s and 3 stores val_b, matching the codes described in dmr_rparam_t. The
	    /// labels D_SET and D_GET serve here only as the numbers 1 and 2.
	    /// </summary>
	    public Int32 UpdateRSCValue (d_cmd_t cmd, uint inst_id, Int32 vflag, UInt16 val_us, Int16 val_s, bool val_b, string val_str) {
	    	dmr_rparam_t rp = new dmr_rparam_t();
		    rp.cmd = (byte) cmd;
		    rp.dir = D_SET;
			rp.inst_id = inst_id;
			rp.channel = 0;
			rp.vflag = (byte) vflag;
		    switch (vflag) {
		    case D_SET:
		    	rp.val.us = val_us;
			    break;
		    case D_GET:
		    	rp.val.s = val_s;
			    break;
		    case 3:
			    rp.val.b = val_b;
			    break;
		    }
		    return UpdateRCSValues(ref rp);
	    }

		/// <summary>
		/// Scales a fraction to MAX_DMVOLUME and sends it as R_VOL to instance 0, master channel,
		/// with no status check. For example, 0.5 gives 50, and 0.555 gives 55.5, which the cast
		/// truncates to 55.
		/// </summary>
		public static void UpdateDMRVolume(double volumeValue) {
			UInt16 value = (UInt16)(volumeValue * MAX_DMVOLUME);
			dmr_rparam_t rp = new dmr_rparam_t();
			rp.cmd = (byte)d_cmd_t.R_VOL;
			rp.dir = D_SET;
			rp.inst_id = 0;
			rp.channel = 0;
			rp.val.us = value;
			DmrAPIWrapper.UpdateRCSValues(ref rp);
		}

	}
}
