/*
 * Wraps a native media-renderer control-point library (SMPcore and SMPmrcp) to find renderers on
 * the network, send them playback and volume commands, and act on their replies. There are two
 * setup paths. The constructors initialize the core and register instance callbacks under the
 * instance ProfileID, which Start, Stop and Dispose then drive. MRCPIntit registers the static
 * MRCP* callbacks under the static gnMRCPProfileID and starts that profile at once. The MRCP_*
 * wrappers build a request handle with the HSmp setters and send it with an SMPMRCP invoker;
 * replies come back through the command-response callbacks, which route by action name to the
 * Process* handlers, and some handlers send a follow-up command (SetAVTransportURI leads to Play,
 * GetVolume leads to SetVolume). The selected UDN, volume direction, renderer state and the
 * renderer table are static, so every instance and every static callback shares them.
 */
using System;
using System.Runtime.InteropServices;
using FENLEVEL.Thunder.MediaPlatform.Native;

namespace FENLEVEL.Thunder.MediaPlatform
{

    /// <summary>
    /// Per-instance state is only the two event delegates, the running flag, ProfileID and the
    /// callback struct; all other fields are static and shared.
    /// </summary>
    public class MediaRndrCtrlPnt : IDisposable
    {
        /// <summary>
        /// Backing delegate for OnMediaRendererAdded; null while nobody is subscribed, and
        /// DeviceInfoNotification tests for that before raising it.
        /// </summary>
        private MediaRendererAdded mediaRendererAdded;
        private MediaRendererRemoved mediaRendererRemoved;
        /// <summary>
        /// True between a native SMPMRCPStart and the matching SMPMRCPStop on ProfileID; Start,
        /// Stop and Dispose read it to decide whether the native call is needed.
        /// </summary>
        private bool isRunning;

        public bool IsRunning
        {
            get { return isRunning; }
            // Setting this only changes the flag; nothing starts or stops natively, so a manual
            // set can put it out of step with the library.
            set { isRunning = value; }
        }
        /// <summary>
        /// The Synchronized accessors lock on the instance, so subscribe and unsubscribe calls from
        /// different threads each combine the delegate in turn instead of overwriting each other's
        /// result.
        /// </summary>
        public event MediaRendererAdded OnMediaRendererAdded
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            add
            {
                // Combining with a null delegate yields the new handler itself, so the first
                // subscriber needs no special case.
                mediaRendererAdded = mediaRendererAdded + value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            remove
            {
                // Removing the last handler leaves null, which the add and remove notification
                // paths check before invoking; removing a handler that was never added leaves the
                // delegate as it was.
                mediaRendererAdded = mediaRendererAdded - value;
            }
        }

        /// <summary>
        /// Same locking scheme as OnMediaRendererAdded, backing mediaRendererRemoved.
        /// </summary>
        public event MediaRendererRemoved OnMediaRendererRemoved
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            add
            {
                mediaRendererRemoved = mediaRendererRemoved + value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            remove
            {
                mediaRendererRemoved = mediaRendererRemoved - value;
            }
        }

        /// <summary>
        /// Callback struct for the MRCPIntit path; as a static field it keeps the delegates it
        /// holds referenced for as long as the type is loaded.
        /// </summary>
        private static SMP_MRCP_INIT_T stMRCPInit = new SMP_MRCP_INIT_T();
        /// <summary>
        /// Count of live entries in SMPDMRStruct and the slot the next added renderer goes into;
        /// MRCPDeviceInfoNotification raises it on DMR_ADDED, up to 40, and lowers it on
        /// DMR_REMOVED.
        /// </summary>
        private static int gnDMRIndex = 0;
        /// <summary>
        /// Profile ID returned by SMPMRCPInitialize in MRCPIntit; used by MRCPTerminate,
        /// MRCP_SUBSCRIBE_DEVICE and the Play sent after SetAVTransportURI, and distinct from the
        /// instance ProfileID.
        /// </summary>
        private static int gnMRCPProfileID;
        /// <summary>
        /// Renderer that callback-driven commands go to (the Play after SetAVTransportURI, the
        /// SetVolume after GetVolume), so it has to be set through setSelectedDMRUDN before those
        /// replies arrive.
        /// </summary>
        private static string selectedDMRUDN;
        /// <summary>
        /// Last playback state learned from a command reply; only ProcessPlaybackCommandResponse
        /// writes it.
        /// </summary>
        private static PLAYBACK_STATE rendererState;
        /// <summary>
        /// Direction recorded by DMRvolumeUp or DMRvolumeDown and read when the GetVolume reply
        /// arrives, to decide whether the level goes up or down by one.
        /// </summary>
        private static VOLUME_STATE volumeCommandState;
        /// <summary>
        /// Fixed table of up to 40 discovered renderers; entries 0 to gnDMRIndex - 1 are live and
        /// kept packed when one is removed, and entries past the count hold default values.
        /// </summary>
        private static SMPDMRList[] SMPDMRStruct = new SMPDMRList[40];

        /// <summary>
        /// Filled by SMPMRCPInitialize in either constructor; Start, Stop and Dispose pass it to
        /// the native calls.
        /// </summary>
        int ProfileID = 0;
        // Holds the callback delegates handed to the native library for as long as this instance lives.
        private SMP_MRCP_INIT_T instanceMRCPInit;

        /// <summary>
        /// Constructor for MediaRndrCtrlPnt class. Create instance for Media DMC, initialize core , initial MRCP client.
        /// </summary>
        public MediaRndrCtrlPnt()
        {
            // Environment.CurrentDirectory is the process working directory, not the executable's
            // folder, so the resolved config path depends on where the process was started.
            string descFilePath = System.Environment.CurrentDirectory;
            descFilePath += ".\\config\\UPnPConfig.xml";
            // In both constructors the core is initialized before the MRCP client is set up.
            SMPcore.SMPInitializeSMP( descFilePath );
            // get current path ( .exe ) and attach reset of path to get description file folders
            descFilePath = System.Environment.CurrentDirectory;
            descFilePath += ".\\config\\DMC\\MRCP\\xml";

            // This local hides the static stMRCPInit, so the constructor registers the instance
            // handlers and leaves the static struct for MRCPIntit.
            SMP_MRCP_INIT_T stMRCPInit = new SMP_MRCP_INIT_T();
            // DeviceInfoNotification is an instance method, so its delegate binds to this object
            // and can raise this object's events; the other three handlers are static.
            stMRCPInit.fnException = new SMPMRCPExceptionCallback( ExceptionNotification );
            stMRCPInit.fnDeviceNotify = new SMPMRCPDeviceNotificationCallback( DeviceInfoNotification );
            stMRCPInit.fnEventNotify = new SMPMRCPDeviceStatusNotificationCallback( DeviceStatusNotificationCallback );
            stMRCPInit.fnCommandResponse = new SMPMRCPCommandResponseCallback( CommandResponse );
            // The struct goes by ref and the returned profile ID identifies this control point in
            // every later native call made by Start, Stop and Dispose.
            SMPmrcp.SMPMRCPInitialize( ref stMRCPInit, out ProfileID , descFilePath );
            // Struct assignment copies the delegate references into the field, so they stay
            // reachable after this local goes out of scope.
            instanceMRCPInit = stMRCPInit;
            // The control point is initialized but not started; Start has to follow before any
            // command.
            IsRunning = false;
        }
        /// <summary>
        /// Same as the parameterless constructor, except that the MRCP description folder comes
        /// from descPath; the core config path is still built from the working directory.
        /// </summary>
        public MediaRndrCtrlPnt( string descPath )
        {

            string descFilePath = System.Environment.CurrentDirectory;
            descFilePath += ".\\config\\UPnPConfig.xml";
            SMPcore.SMPInitializeSMP( descFilePath );

            SMP_MRCP_INIT_T stMRCPInit = new SMP_MRCP_INIT_T();
            stMRCPInit.fnException = new SMPMRCPExceptionCallback( ExceptionNotification );
            stMRCPInit.fnDeviceNotify = new SMPMRCPDeviceNotificationCallback( DeviceInfoNotification );
            stMRCPInit.fnEventNotify = new SMPMRCPDeviceStatusNotificationCallback( DeviceStatusNotificationCallback );
            stMRCPInit.fnCommandResponse = new SMPMRCPCommandResponseCallback( CommandResponse );
            SMPmrcp.SMPMRCPInitialize( ref stMRCPInit, out ProfileID, descPath );
            instanceMRCPInit = stMRCPInit;
            IsRunning = false;
        }
        /// <summary>
        /// Start Control Point. Execute this method before any operation.
        /// </summary>
        public void Start()
        {
            // A second Start while running makes no native call, so SMPMRCPStart is issued once
            // per Start/Stop cycle.
            if(IsRunning)
            {
                // already running
            } else
            {
                SMPmrcp.SMPMRCPStart( ProfileID );
                IsRunning = true;
            }
        }
        /// <summary>
        /// Stop Control Point
        /// </summary>
        public void Stop()
        {
            // Stop before Start, or a repeated Stop, makes no native call.
            if(!IsRunning)
            {
                //not started yet
            } else
            {
                SMPmrcp.SMPMRCPStop( ProfileID );
                IsRunning = false;
            }
        }
        /// <summary>
        /// Dispose Control Point
        /// </summary>
        public void Dispose()
        {
            // A running control point is stopped first; SMPMRCPTerminate then runs whether or not
            // it was ever started.
            if(IsRunning)
            {
                Stop();
            }

            SMPmrcp.SMPMRCPTerminate( ProfileID );
        }

        /// <summary>
        /// Callback function to receive Exception.
        /// When Exception occurred, this callback function is invoked.
        /// </summary>
        /// <param name="nProfileID"> Profile ID
        /// </param>
        /// <param name="pParamList"> Pointer for Parameter List
        /// </param>
        private static void ExceptionNotification( int nProfileID, IntPtr pParamList )
        {
            // Both pointers start at zero and are filled by reference from the exception parameter
            // list.
            IntPtr pType = new IntPtr( 0 );
            IntPtr pValue = new IntPtr( 0 );
            SMPmrcp.HSmpMRCPEIGetExceptionType( pParamList, ref pType );
            SMPmrcp.HSmpMRCPEIGetExceptionValue( pParamList, ref pValue );
        }

        /// <summary>
        /// Callback function to receive device information.
        /// Invoked when new device is detected or device is removed from the system.
        /// </summary>
        /// <param name="nProfileID">
        /// Profile ID
        /// </param>
        private void DeviceInfoNotification(int nProfileID,string nEvent, SMP_ERROR_CODE nErr,IntPtr pParamList)
        {
            IntPtr pFriendlyName, pdeviceUdn;


            // Only exact DMR_ADDED and DMR_REMOVED events are handled; a null event or any other
            // string, such as DMS_ADDED, does nothing.
            if(null == nEvent) {

            }
            else if(0 == nEvent.CompareTo( "DMR_ADDED" )) {

                // Each pointer starts at zero and is filled by reference; PtrToStringUni reads it
                // as a null-terminated UTF-16 string and returns null for a zero pointer.
                pFriendlyName = new IntPtr( 0 );
                pdeviceUdn = new IntPtr( 0 );
                SMPmrcp.HSmpMRCPRQGetDeviceName(pParamList,ref pFriendlyName);                
                SMPmrcp.HSmpMRCPDIGetDeviceUDN(pParamList,ref pdeviceUdn);
                string friendlyName = Marshal.PtrToStringUni(pFriendlyName);
                string deviceUdn = Marshal.PtrToStringUni(pdeviceUdn);
                Console.WriteLine("DMR Added!! Friendly Name : " + friendlyName + "\n");
                // The name and UDN are read and logged even when nobody is subscribed; the event
                // is raised only if a handler exists.
                if(null != mediaRendererAdded) {
                    // The local copy means the null test and the invocation use the same delegate,
                    // even if a handler is removed in between.
                    MediaRendererAdded onMediaRendererAdded = mediaRendererAdded;
                    // find firndly name name and device Udn using pparamlist, and return.
                    DMR dmr = new DMR();                   
                    dmr.FriendlyName = friendlyName;
                    dmr.DeviceUDN = deviceUdn;
                    // Handlers run synchronously on the thread that delivered the native callback,
                    // before this method returns to the library.
                    onMediaRendererAdded( dmr );
                }                
            }
            else if(0 == nEvent.CompareTo( "DMR_REMOVED" )) {
                
                pFriendlyName = new IntPtr( 0 );
                pdeviceUdn = new IntPtr( 0 );
                SMPmrcp.HSmpMRCPRQGetDeviceName(pParamList,ref pFriendlyName);
                SMPmrcp.HSmpMRCPDIGetDeviceUDN(pParamList,ref pdeviceUdn);

                string friendlyName = Marshal.PtrToStringUni(pFriendlyName);
                string deviceUdn = Marshal.PtrToStringUni(pdeviceUdn);
                Console.WriteLine("DMR Removed!! Friendly Name : " + friendlyName + "\n");

                // The DMR passed here is a new object built from this notification, not the one
                // handed out on add, so subscribers have to match it by DeviceUDN or FriendlyName
                // rather than by reference.
                if(null != mediaRendererRemoved) {
                    MediaRendererRemoved onMediaRendererRemoved = mediaRendererRemoved;
                    // find firndly name name and device Udn using pparamlist, and return.
                    DMR dmr = new DMR();
                    dmr.FriendlyName = friendlyName;
                    dmr.DeviceUDN = deviceUdn;                    
                    onMediaRendererRemoved( dmr );

                }
            }
        }

        /// <summary>
        /// Callback function to receive device event. Invoked when device status is changed.
        /// </summary>
        /// <param name="nProfileID">
        /// Profile ID
        /// </param>
        /// <param name="pEvent">
        /// during playback, one callback for every second with 12 events.
        /// [1] Device Udn
        /// [2] Service Type
        /// [Etc] TransportState, CurrentTransportActions, aVTransportURIMetaData, aVTransportURI
        /// , etc... (10 events)
        /// </param>
        private static void DeviceStatusNotificationCallback( int nConnectionID , SMP_ERROR_CODE nErr, IntPtr pEvent )
        {
            IntPtr pUdn = new IntPtr (0);
            IntPtr pServiceType = new IntPtr (0);
            IntPtr pName = new IntPtr (0);
            IntPtr pValue = new IntPtr (0);
            string nEvent = "";
            int nCount = 0;
            
            SMP_EVENT nCommand;

            // When validation returns false, nothing is read from pEvent.
            bool result = SMPmrcp.HSmpMRCPValidateInfo("STATUS_NOFITICATION",pEvent);
            if(false == result) {

            }
            else {
                SMPmrcp.HSmpMRCPDIGetDeviceUDN(pEvent,ref pUdn);
                SMPmrcp.HSmpMRCPDIGetServiceType(pEvent,ref pServiceType);
                // The argument count comes from the notification itself; a count of zero skips the
                // loop.
                SMPmrcp.HSmpMRCPDIGetNumOfArgument(pEvent,out nCount);
                for(int i = 0;i < nCount;i ++) {
                    // pName and pValue are overwritten for each index, so only the current
                    // variable's value is examined.
                    SMPmrcp.HSmpMRCPDIGetStateVariable(pEvent,i,ref pName,ref pValue);
                    nEvent = Marshal.PtrToStringUni(pValue);
                    // Matching is by substring on the value text and the state tests run in order,
                    // so a LastChange value whose TransportState reads PAUSED_PLAYBACK matches the
                    // PAUSED test and maps to SMP_DMR_PAUSED_PLAYBACK.
                    if(true == nEvent.Contains("LastChange")) {

                        if(true == nEvent.Contains("TransportState")) {
                            if(true == nEvent.Contains("PLAYING")) {
                                nCommand = SMP_EVENT.SMP_DMR_PLAYING;
                            } else if(true == nEvent.Contains("STOPPED")) {
                                nCommand = SMP_EVENT.SMP_DMR_STOPPED;
                            } else if(true == nEvent.Contains("PAUSED")) {
                                nCommand = SMP_EVENT.SMP_DMR_PAUSED_PLAYBACK;
                            } else if(true == nEvent.Contains("TRANSITIONING")) {
                                nCommand = SMP_EVENT.SMP_DMR_TRANSITIONING;
                            }
                        }
                    }
                }
            }           
        }

        /// <summary>
        /// Callback function to receive response for command
        /// </summary>
        /// <param name="nProfileID">
        /// Profile ID
        /// </param>
        /// <param name="nResponse">
        /// nResponse is either
        /// [commandname]COMMAND_OK : Successful response
        /// [commandname]COMMAND_ERROR : Unsuccessful response
        /// </param>
        private static void CommandResponse( int nConnectionID , string pActionname, SMP_ERROR_CODE nErr , IntPtr pParamList)
        {
         
            // Routing is by substring and the first matching test wins: SetAVTransportURI and
            // GetTransportInfo go to the playback handler, and a name such as GetPlayState also
            // lands there because it contains "Play", although that handler changes nothing for
            // it.
            if((true == pActionname.Contains("Play")) || (true == pActionname.Contains("Stop")) || (true == pActionname.Contains("Pause"))
                || (true == pActionname.Contains("Resume")) || (true == pActionname.Contains("Seek")) || (true == pActionname.Contains("GetTransportInfo"))
                || (true == pActionname.Contains("SetAVTransportURI")))
            { // Common Usecase response
                ProcessPlaybackCommandResponse( nConnectionID, pActionname, nErr, pParamList );
            }
            else if(true == pActionname.Contains("GetVolume")) {
                ProcessGetVolumeResponse( nConnectionID, pActionname, nErr, pParamList );
            }
            else if(true == pActionname.Contains("GetPositionInfo"))
            {
                ProcessGetPositionInfoResponse( nConnectionID, pActionname, nErr, pParamList );
            }
            else if(true == pActionname.Contains("GetProtocolInfo")) {
                StoreRendererProtocolInfo( nConnectionID, pActionname, nErr, pParamList );
            }
            else {
                // SetVolume replies and any other unmatched action names end here without any
                // action.
                if(true == pActionname.Contains("COMMAND_ERROR"))
                {
                }
                
            }
        }
        /// <summary>
        /// Initialize MRCP client.
        /// </summary>
        internal void MRCPIntit()
        {
            // get current path ( .exe ) and attach reset of path to get description file folder
            string descFilePath = System.Environment.CurrentDirectory;
            descFilePath += ".\\config\\DMC\\MRCP\\xml";
            // These are the static MRCP* handlers, which maintain SMPDMRStruct; unlike the
            // constructors, this path does not call SMPInitializeSMP and does not touch IsRunning.
            stMRCPInit.fnException = new SMPMRCPExceptionCallback( MRCPExceptionNotification );
            stMRCPInit.fnDeviceNotify = new SMPMRCPDeviceNotificationCallback( MRCPDeviceInfoNotification );
            stMRCPInit.fnEventNotify = new SMPMRCPDeviceStatusNotificationCallback( MRCPDeviceStatusNotificationCallback );
            stMRCPInit.fnCommandResponse = new SMPMRCPCommandResponseCallback( MRCPCommandResponse );

            //Register the MRCP callback function
            SMPmrcp.SMPMRCPInitialize( ref stMRCPInit, out gnMRCPProfileID, descFilePath );

            // Start
            SMPmrcp.SMPMRCPStart( gnMRCPProfileID );
        }
        /// <summary>
        /// Terminates MRCP client.
        /// </summary>
        internal void MRCPTerminate()
        {
            // Stops and then terminates the profile opened by MRCPIntit, the same order Dispose
            // uses for the instance profile.
            SMPmrcp.SMPMRCPStop( gnMRCPProfileID );
            SMPmrcp.SMPMRCPTerminate( gnMRCPProfileID );
        }
        /// <summary>
        /// Save current selected DMR UDN to internal variable.
        /// </summary>
        /// <param name="pDMRUDN"> DMR UDN </param>
        internal void setSelectedDMRUDN( string pDMRUDN )
        {
            // Static, so the selection is shared by every instance; callback-driven Play and
            // SetVolume commands go to this UDN.
            selectedDMRUDN = pDMRUDN;
        }
        /// <summary>
        /// Save current selected Volume control command (plus or minus) to internal flag.
        /// </summary>
        /// <param name="nState">VOLUME_STATE</param>
        internal void setVolumeCommandState( VOLUME_STATE nState )
        {
            // Must be set before the GetVolume request is sent, because the reply handler reads it
            // to choose the direction; DMRvolumeUp and DMRvolumeDown do this first.
            volumeCommandState = nState;
        }
        /// <summary>
        /// returns current selected DMR UDN.
        /// </summary>
        /// <returns>current selected DMR UDN</returns>
        internal string getSelectedDMRUDN()
        {
            return selectedDMRUDN;
        }
        /// <summary>
        /// returns index of total connected DMRs.
        /// </summary>
        /// <returns> Index of total connected DMR list</returns>
        internal int getDMRIndex()
        {
            // Also the number of usable entries to pass to getSMPDMRList.
            return gnDMRIndex;
        }
        /// <summary>
        /// returns profile ID of MRCP module.
        /// </summary>
        /// <returns>profile ID of MRCP module</returns>
        internal int getMRCPProfileID()
        {
            return gnMRCPProfileID;
        }
        /// <summary>
        /// returns DMR Data of selected index number.
        /// </summary>
        /// <param name="index">Index for DMR</param>
        /// <returns>DMR information</returns>
        internal SMPDMRList getSMPDMRList( int index )
        {
            // An index of 40 or more returns a default SMPDMRList instead of throwing; an index
            // from gnDMRIndex to 39 returns a default or cleared slot, and a negative index throws
            // IndexOutOfRangeException.
            if(index >= SMPDMRStruct.Length)
                return new SMPDMRList();
            else
                return SMPDMRStruct[index];
        }
        /// <summary>
        /// Set action name.
        /// </summary>
        /// <param name="CPRequest"></param>
        /// <param name="input"> Action name that DMC wish to invoke </param>
        /// <returns/>
        internal SMP_ERROR_CODE MRCP_SET_ACTIONNAME( out IntPtr CPRequest, string input)
        {
            // The setter returns the native request handle through CPRequest; the initial
            // DERR_NO_ERROR is replaced by the native result.
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            nErr = SMPmrcp.HSmpMRCPRQSetActionName(out CPRequest, input );
            return nErr;
        }
        internal SMP_ERROR_CODE MRCP_SET_INSTANCEID(out IntPtr CPRequest, string Input)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            nErr = SMPmrcp.HSmpMRCPRQSetInstanceID(out CPRequest, Input);
            return nErr;
        }
        // Replace HSmpMRCPRQSetActionName + HSmpMRCPRQSetInstanceID
        internal SMP_ERROR_CODE MRCP_SET_ACTIONNAMEINSTANCEID(out IntPtr CPRequest, string ActionInput, string InstanceIDInput)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // Callback-driven commands in this class build their requests this way, with instance
            // ID "0".
            nErr = SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(out CPRequest, ActionInput, InstanceIDInput);
            return nErr;
        }
        /// <summary>
        /// Set Matched URI.
        /// </summary>
        /// <param name="CPRequest"></param>
        /// <param name="input"> Matched URI that DMP uploaded. </param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_SET_MATCHEDURI(out IntPtr CPRequest, string input)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            nErr = SMPmrcp.HSmpMRCPRQSetMatchedURI(out CPRequest, input);
            return nErr;
        }
        /// <summary>
        /// Set Metadata
        /// </summary>
        /// <param name="CPRequest"></param>
        /// <param name="input"> Metadata that DMP uploaded.  </param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_SET_METADATA(out IntPtr CPRequest,  string input)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            nErr = SMPmrcp.HSmpMRCPRQSetMetaData(out CPRequest, input);
            return nErr;
        }

        /// <summary>
        /// Invoke SetAVTransportURI action with MRCP Url for DMR
        /// </summary>
        /// <param name="nConnectionId"></param>
        /// <param name="pUdn"></param>
        /// <param name="CPRequest"></param>
        /// <param name="context"> Mrcp Url </param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_SET_AVTRANSPORTURI(int nConnectionId
            , string pUdn
            , ref IntPtr CPRequest
            , string context )
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // The reply comes back as SetAVTransportURI through the command-response callback,
            // where ProcessPlaybackCommandResponse follows it with a Play to selectedDMRUDN.
            nErr = SMPmrcp.SMPMRCPSetAVTransportURI( nConnectionId, pUdn, ref CPRequest, context );
            return nErr;
        }
        /// <summary>
        /// Set seek unit
        /// </summary>
        /// <param name="CPRequest"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_SET_SEEKUNIT(out IntPtr CPRequest, string input)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            nErr = SMPmrcp.HSmpMRCPRQSetSeekUnit(out CPRequest, input);
            return nErr;
        }
        internal SMP_ERROR_CODE MRCP_SET_CURRENTPOSITION(out IntPtr CPRequest, out int input)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            nErr = SMPmrcp.HSmpMRCPRQSetCurrPos(out CPRequest, out input);
            return nErr;
        }
        internal SMP_ERROR_CODE MRCP_SET_VOLUMECHANNEL(out IntPtr CPRequest, string input)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            nErr = SMPmrcp.HSmpMRCPRQSetVolumeChannel(out CPRequest, input);
            return nErr;
        }
        /// <summary>
        /// Set previous volume
        /// </summary>
        /// <param name="CPRequest"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_SET_PREVOLUME(out IntPtr CPRequest, out int input)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            nErr = SMPmrcp.HSmpMRCPRQSetVolume(out CPRequest, out input);
            return nErr;
        }
        internal SMP_ERROR_CODE MRCP_SET_VOLUME(int nConnectionId, string pUdn, ref IntPtr CPRequest, string context)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // Sends a request built with MRCP_SET_ACTIONNAMEINSTANCEID, MRCP_SET_VOLUMECHANNEL and
            // MRCP_SET_PREVOLUME through CPRequest.
            nErr = SMPmrcp.SMPMRCPSetVolume(nConnectionId, pUdn, ref CPRequest, context);
            return nErr;
        }
        /// <summary>
        /// Invoke GetProtocolInfo for DMR
        /// </summary>
        /// <param name="nConnectionId"></param>
        /// <param name="pUdn"></param>
        /// <param name="CPRequest"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_GET_PROTOCOLINFO(int nConnectionId
            , string pUdn
            , ref IntPtr CPRequest
            , IntPtr context)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // The reply is routed to StoreRendererProtocolInfo, which hands the renderer's sink
            // protocol info to the library.
            nErr = SMPmrcp.SMPMRCPGetProtocolInfo( nConnectionId, pUdn, ref CPRequest, context );
            return nErr;
        }

        /// <summary>
        /// Invoke GetPositionInfo for DMR.
        /// </summary>
        /// <param name="nConnectionId"></param>
        /// <param name="pUdn"></param>
        /// <param name="CPRequest"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_GET_PLAYPOSITIONINFO(int nConnectionId
            , string pUdn
            , ref IntPtr CPRequest
            , IntPtr context )
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // The reply is routed to ProcessGetPositionInfoResponse, which prints duration and
            // position.
            nErr = SMPmrcp.SMPMRCPGetPlayPositioninfo( nConnectionId, pUdn, ref CPRequest, context );
            return nErr;
        }
        internal void MRCP_GET_PROTOCOLINFOLIST(int nConnectionId, string pUdn, out IntPtr pOutParamList)
        {
            // Unlike the other invokers, this returns no error code; the result comes back only
            // through pOutParamList.
            SMPmrcp.SMPMRCPGetProtocolInfoList(nConnectionId, pUdn, out pOutParamList);
        }
        internal SMP_ERROR_CODE MRCP_GET_PROTOCOLONFOBYINDEX(IntPtr pUIResponse
            , int nIndex
            , ref string pProtocolInfo)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // pProtocolInfo is passed by ref, so the native call can replace the caller's string.
            nErr = SMPmrcp.HSmpMRCPGetProtocolInfoByIndex(pUIResponse, nIndex, ref pProtocolInfo);
            return nErr;
        }
        /// <summary>
        /// Invoke GetPlayState for DMR.
        /// </summary>
        /// <param name="nConnectionId"></param>
        /// <param name="pUdn"></param>
        /// <param name="CPRequest"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_GET_PLAYSTATE(int nConnectionId
            , string pUdn
            , ref IntPtr CPRequest
            , IntPtr context )
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            nErr = SMPmrcp.SMPMRCPGetPlayState( nConnectionId, pUdn, ref CPRequest, context );
            return nErr;
        }
        internal SMP_ERROR_CODE MRCP_GET_VOLUME(int nConnectionId
            , string pUdn
            , ref IntPtr CPRequest
            , string context)
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // The reply is routed to ProcessGetVolumeResponse, which sends a SetVolume one step up
            // or down according to volumeCommandState.
            nErr = SMPmrcp.SMPMRCPGetVolume(nConnectionId, pUdn, ref CPRequest, context);
            return nErr;
        }
        /// <summary>
        /// Invoke Seek for DMR.
        /// </summary>
        /// <param name="nConnectionId"></param>
        /// <param name="pUdn"></param>
        /// <param name="CPRequest"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_AV_SEEK( int nConnectionId
            , string pUdn
            , ref IntPtr CPRequest
            , IntPtr context )
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // A Seek reply leaves rendererState unchanged.
            nErr = SMPmrcp.SMPMRCPAVSeek( nConnectionId, pUdn, ref CPRequest, context );
            return nErr;
        }
        /// <summary>
        /// Plug Speed Setter information to Play action input
        /// </summary>
        /// <param name="CPRequest"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_SET_PLAYSPEED( out IntPtr CPRequest, ref int input )
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // Speed is passed by ref; the Play that follows SetAVTransportURI uses a speed of 1.
            nErr = SMPmrcp.HSmpMRCPRQSetPlaySpeed(out CPRequest, ref input);
            return nErr;
        }
        internal SMP_ERROR_CODE MRCP_AV_RESUME( int nConnectionId
            , string pUdn
            , ref IntPtr CPRequest
            , IntPtr context )
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // A reply whose action name is exactly Resume sets rendererState back to PLAYING.
            nErr = SMPmrcp.SMPMRCPAVResume( nConnectionId, pUdn, ref CPRequest, context );
            return nErr;
        }
        /// <summary>
        /// Invoke Pause for DMR.
        /// </summary>
        /// <param name="nConnectionId"></param>
        /// <param name="pUdn"></param>
        /// <param name="CPRequest"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_AV_PAUSE( int nConnectionId
            , string pUdn
            , ref IntPtr CPRequest
            , IntPtr context )
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // A reply whose action name is exactly Pause sets rendererState to PAUSED.
            nErr = SMPmrcp.SMPMRCPAVPause( nConnectionId, pUdn, ref CPRequest, context );
            return nErr;
        }
        /// <summary>
        /// Invoke Stop for DMR.
        /// </summary>
        /// <param name="nConnectionId"></param>
        /// <param name="pUdn"></param>
        /// <param name="CPRequest"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal SMP_ERROR_CODE MRCP_AV_STOP( int nConnectionId
            , string pUdn
            , ref IntPtr CPRequest
            , IntPtr context )
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // A reply whose action name is exactly Stop sets rendererState to STOPPED.
            nErr = SMPmrcp.SMPMRCPAVStop( nConnectionId, pUdn, ref CPRequest, context );
            return nErr;
        }
        /// <summary>
        /// Subscribe to DMR.
        /// </summary>
        /// <param name="pUDN"></param>
        internal SMP_ERROR_CODE MRCP_SUBSCRIBE_DEVICE( string pUDN )
        {
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            // Subscribes on gnMRCPProfileID, the profile opened by MRCPIntit, not on the instance
            // ProfileID.
            nErr = SMPmrcp.SMPMRCPSubscribeDevice( gnMRCPProfileID, pUDN );
            return nErr;
        }

        #region Private Methods ( Callback Funtion Bodies )
        /// <summary>
        /// Callback function to receive Exception.
        /// When Exception occurred, this callback function is invoked.
        /// </summary>
        /// <param name="nProfileID"> Profile ID
        /// </param>
        /// <param name="pParamList"> Poitner for Response List
        /// </param>
        internal static void MRCPExceptionNotification( int nProfileID
            , IntPtr pParamList )
        {
            // Reads the same two fields as ExceptionNotification, for the MRCPIntit profile.
            IntPtr pType = new IntPtr( 0 );
            IntPtr pValue = new IntPtr( 0 );
            SMPmrcp.HSmpMRCPEIGetExceptionType( pParamList, ref pType );
            SMPmrcp.HSmpMRCPEIGetExceptionValue( pParamList, ref pValue );
        }
        /// <summary>
        /// Callback function to receive device information. 
        /// Invoked when new device is detected or device is removed from the system.
        /// </summary>
        /// <param name="nProfileID">
        /// Profile ID
        /// </param>
        /// <param name="nEvent">
        /// DMR_ADDED : Invoked when new DMR is found.
        /// DMR_REMOVED : Invoked when DMR is disconnected.
        /// DMS_ADDED : Invoked when new DMS is found.
        /// DMS_REMOVED : Invoked when DMS is disconnected.
        /// </param>
        /// <param name="pParamList">
        /// SMP_MRCP_DEVICE_INFO_INDEX_FRIENDLY_NAME : Friendly name.
        /// SMP_MRCP_DEVICE_INFO_INDEX_DEVICE_TYPE : Device type.
        /// SMP_MRCP_DEVICE_INFO_INDEX_DEVICE_UDN : Device UDN.
        /// SMP_MRCP_DEVICE_INFO_INDEX_DLNADOC : DLNA document.
        /// SMP_MRCP_DEVICE_INFO_INDEX_MANUFACTURER : Manufacture.
        /// SMP_MRCP_DEVICE_INFO_INDEX_MANUFACTURER_URL : Manufacture URL.
        /// SMP_MRCP_DEVICE_INFO_INDEX_MODEL_DESC : Model description.
        /// SMP_MRCP_DEVICE_INFO_INDEX_MODEL_NAME : Model name.
        /// SMP_MRCP_DEVICE_INFO_INDEX_MODEL_NO : Model number.
        /// SMP_MRCP_DEVICE_INFO_INDEX_MODEL_URL : Model URL.
        /// </param>
        internal static void MRCPDeviceInfoNotification(int nProfileID
            , string nEvent
            , SMP_ERROR_CODE nErr
            , IntPtr pParamList)
        {
            // Instead of raising events, this keeps the static SMPDMRStruct table in step with
            // discovery.
            IntPtr friendlyName = new IntPtr( 0 );
            IntPtr deviceUdn = new IntPtr( 0 );

            // A null event or any event other than an exact DMR_ADDED or DMR_REMOVED leaves the
            // table as it was.
            if(null == nEvent) {

            } else if(0 == nEvent.CompareTo( "DMR_ADDED" )) {

                SMPmrcp.HSmpMRCPRQGetDeviceName( pParamList, ref friendlyName );
                SMPmrcp.HSmpMRCPDIGetDeviceUDN( pParamList, ref deviceUdn );
                string inFriendlyName = Marshal.PtrToStringUni( friendlyName );
                string inDeviceUdn = Marshal.PtrToStringUni( deviceUdn );
                Console.WriteLine( "DMR Added!! Friendly Name : " + inFriendlyName + "\n");
                // Appends at gnDMRIndex. Once all 40 slots are full, the renderer is logged but
                // not stored, and a UDN already in the table is added again as a second entry.
                if(gnDMRIndex >= 0 && gnDMRIndex < SMPDMRStruct.Length)
                {
                    SMPDMRStruct[gnDMRIndex].friendlyName = inFriendlyName;
                    SMPDMRStruct[gnDMRIndex].deviceUDN = inDeviceUdn;
                    gnDMRIndex++;
                }
            } else if(0 == nEvent.CompareTo( "DMR_REMOVED" )) {

                SMPmrcp.HSmpMRCPRQGetDeviceName( pParamList, ref friendlyName );
                SMPmrcp.HSmpMRCPDIGetDeviceUDN( pParamList, ref deviceUdn );
                string inFriendlyName = Marshal.PtrToStringUni( friendlyName );
                string inDeviceUdn = Marshal.PtrToStringUni( deviceUdn );

                Console.WriteLine( "DMR Removed!! Friendly Name : " + inFriendlyName + "\n");
                // Linear search by UDN. On a match, later entries shift down one slot, the last
                // live slot is reset and the count drops; for example, with A, B, C stored and B
                // removed, C moves to index 1, index 2 is cleared and gnDMRIndex becomes 2.
                for(int i = 0; i < gnDMRIndex && i < SMPDMRStruct.Length; i++)
                {
                    if(inDeviceUdn == SMPDMRStruct[i].deviceUDN)
                    {
                        // The j + 1 bound keeps the shift inside the array even when the count is
                        // at its limit of 40.
                        for(int j = i; j < gnDMRIndex - 1 && j + 1 < SMPDMRStruct.Length; j++)
                        {
                            SMPDMRStruct[j] = SMPDMRStruct[j+1];
                        }
                        SMPDMRStruct[gnDMRIndex - 1] = new SMPDMRList();
                        gnDMRIndex--;
                    }
                }
            }
        }
        /// <summary>
        /// Callback function to receive device event. Invoked when device status is changed.
        /// </summary>
        /// <param name="nProfileID">
        /// Profile ID
        /// </param>
        /// <param name="pEvent">
        /// during playback, one callback for every second with 12 events.
        /// [1] Device Udn
        /// [2] Service Type
        /// [Etc] TransportState, CurrentTransportActions, aVTransportURIMetaData, aVTransportURI
        /// , etc... (10 events)
        /// </param>
        internal static void MRCPDeviceStatusNotificationCallback(int nConnectionID
            , SMP_ERROR_CODE nErr
            , IntPtr pEvent)
        {
            // Parses the same way as DeviceStatusNotificationCallback; this is the copy registered
            // through MRCPIntit.
            IntPtr pUdn = new IntPtr (0);
            IntPtr pServiceType = new IntPtr (0);
            IntPtr pName = new IntPtr (0);
            IntPtr pValue = new IntPtr (0);
            string nEvent = "";
            int nCount = 0;

            SMP_EVENT nCommand;

            bool result = SMPmrcp.HSmpMRCPValidateInfo("STATUS_NOFITICATION",pEvent);
            if(false == result) {

            } else {

                SMPmrcp.HSmpMRCPDIGetDeviceUDN(pEvent,ref pUdn);
                SMPmrcp.HSmpMRCPDIGetServiceType(pEvent,ref pServiceType);
                SMPmrcp.HSmpMRCPDIGetNumOfArgument(pEvent,out nCount);
                for(int i = 0;i < nCount;i ++) {
                    SMPmrcp.HSmpMRCPDIGetStateVariable(pEvent,i,ref pName,ref pValue);
                    nEvent = Marshal.PtrToStringUni(pValue);
                    if(true == nEvent.Contains("LastChange")) {

                        if(true == nEvent.Contains("TransportState")) {
                            if(true == nEvent.Contains("PLAYING")) {
                                nCommand = SMP_EVENT.SMP_DMR_PLAYING;
                            } else if(true == nEvent.Contains("STOPPED")) {
                                nCommand = SMP_EVENT.SMP_DMR_STOPPED;
                            } else if(true == nEvent.Contains("PAUSED")) {
                                nCommand = SMP_EVENT.SMP_DMR_PAUSED_PLAYBACK;
                            } else if(true == nEvent.Contains("TRANSITIONING")) {
                                nCommand = SMP_EVENT.SMP_DMR_TRANSITIONING;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Callback function to receive response for command
        /// </summary>
        /// <param name="nProfileID">
        /// Profile ID
        /// </param>
        /// <param name="nResponse">
        /// nResponse is either
        /// [commandname]COMMAND_OK : Successful response
        /// [commandname]COMMAND_ERROR : Unsuccessful response
        /// </param>
        internal static void MRCPCommandResponse( int nConnectionID
            , string pActionname
            , SMP_ERROR_CODE nErr
            , IntPtr pParamList)
        {
            // Same substring routing and order as CommandResponse; replies for the MRCPIntit
            // profile arrive here.
            if((pActionname.Contains( "Play" ))
                || (pActionname.Contains( "Stop" ))
                || (pActionname.Contains( "Pause" ))
                || (pActionname.Contains( "Resume" ))
                || (pActionname.Contains( "Seek" ))
                || (pActionname.Contains( "GetTransportInfo" ))
                || (pActionname.Contains( "SetAVTransportURI" )))
            { // Common Usecase response
                ProcessPlaybackCommandResponse( nConnectionID, pActionname, nErr, pParamList );
            }
            else if(pActionname.Contains( "GetVolume" )) {
                ProcessGetVolumeResponse( nConnectionID, pActionname, nErr, pParamList );
            }
            else if(pActionname.Contains( "GetPositionInfo" ))
            {
                ProcessGetPositionInfoResponse( nConnectionID, pActionname, nErr, pParamList );
            }
            else if(pActionname.Contains("GetProtocolInfo"))
            {
                StoreRendererProtocolInfo( nConnectionID, pActionname, nErr, pParamList );
            }
            else
            {
                if(pActionname.Contains( "COMMAND_ERROR" ))
                {
                }
            }
        }
        /// <summary>
        /// Unlike the routers, this matches exact action names with CompareTo, so names that only
        /// contain one of the routing words fall through every branch.
        /// </summary>
        internal static void ProcessPlaybackCommandResponse( int nProfileID, string pActionname, SMP_ERROR_CODE nErr, IntPtr pParamList )
        {
            IntPtr pOutParamList;
            // A completed SetAVTransportURI is chained straight into Play with instance ID "0" and
            // speed 1, so loading a URI also starts playback.
            if(pActionname.CompareTo("SetAVTransportURI") == 0)
            {
                IntPtr CPRequest = new IntPtr(0);
                int CPRequest_speed = 1;
                SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(out CPRequest, "Play", "0");
                SMPmrcp.HSmpMRCPRQSetPlaySpeed(out CPRequest, ref CPRequest_speed);
                // The method is static, so the Play goes out on gnMRCPProfileID to selectedDMRUDN,
                // whichever callback path delivered the reply.
                SMPmrcp.SMPMRCPAVPlay(gnMRCPProfileID, selectedDMRUDN, ref CPRequest, "SetAVTSAction");

            }
            else if(pActionname.CompareTo( "Play" ) == 0)
            {
                rendererState = PLAYBACK_STATE.PLAYING;
            } else if(pActionname.CompareTo( "Stop" ) == 0)
            {
                rendererState = PLAYBACK_STATE.STOPPED;
            } else if(pActionname.CompareTo( "Pause" ) == 0)
            {
                rendererState = PLAYBACK_STATE.PAUSED;
            } else if(pActionname.CompareTo( "Resume" ) == 0)
            {
                rendererState = PLAYBACK_STATE.PLAYING;
            } else if(pActionname.CompareTo( "Seek" ) == 0)
            {
                // Seek replies leave rendererState as it was.
                return;
            }
            else if(pActionname.CompareTo( "GetTransportInfo" ) == 0)
            {
                // A failed GetTransportInfo leaves rendererState unchanged.
                if(nErr != SMP_ERROR_CODE.DERR_NO_ERROR)
                    return;
                int nTransportState;
                int nTransportStatus;
                int nSpeed;
                SMPmrcp.HSmpMRCPRQGetTransportInfo(pParamList, out nTransportState, out nTransportStatus, out nSpeed);
                // The native transport-state integer is cast directly to PLAYBACK_STATE with no
                // range check, so the two numberings have to line up.
                rendererState = (PLAYBACK_STATE)nTransportState;

            }
        }
        internal static void ProcessGetPositionInfoResponse( int nProfileID, string nEvent, SMP_ERROR_CODE nErr, IntPtr pParamList )
        {
            int nCurPosition;
            int nDuration;
            // Both values are treated as milliseconds and cut to whole seconds by integer
            // division; for example, 185999 becomes 185 and prints as 0:3:5.
            SMPmrcp.HSmpMRCPCRGetTrackDuration(pParamList, out nDuration);
            SMPmrcp.HSmpMRCPCRGetRelTime(pParamList, out nCurPosition);
            int nTotalDuration = nDuration / 1000;
            int nCurDuration = nCurPosition / 1000;
            string nTotalD_str = ConvertSecondToString(nTotalDuration);
            string nCurD_str = ConvertSecondToString(nCurDuration);
            Console.WriteLine("Total Duration : " + nTotalD_str + "\nCurrent Position : " + nCurD_str);
        }
        internal static void ProcessGetVolumeResponse(int nProfileID, string nEvent, SMP_ERROR_CODE nErr, IntPtr pParamList)
        {
            SMP_ERROR_CODE nErr2 = SMP_ERROR_CODE.DERR_NO_ERROR;
            IntPtr CPRequest = new IntPtr(0);
            IntPtr pOutParamList;
            int nCurVolume;
            // Applies one step in the recorded direction: 10 becomes 11 for PLUS and 9 for MINUS;
            // any other volumeCommandState sends the level back unchanged.
            SMPmrcp.HSmpMRCPRQGetVolume(pParamList, out nCurVolume);
            if (volumeCommandState == VOLUME_STATE.PLUS_COMMAND)
            {
                nCurVolume++;
            }
            else if (volumeCommandState == VOLUME_STATE.MINUS_COMMAND)
            {
                // A level below 1 is set to 0 instead of going negative.
                if (nCurVolume < 1) nCurVolume = 0;
                else nCurVolume--;
            }
            // SetVolume is built and sent from inside the GetVolume reply, on the connection ID
            // the reply came with, to the renderer named by selectedDMRUDN.
            SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(out CPRequest, "SetVolume", "0");
            SMPmrcp.HSmpMRCPRQSetVolumeChannel(out CPRequest, "Master");
            SMPmrcp.HSmpMRCPRQSetVolume(out CPRequest, out nCurVolume);
            SMPmrcp.SMPMRCPSetVolume(nProfileID, selectedDMRUDN, ref CPRequest, "SetVolumeAction");
        }
        internal SMP_ERROR_CODE DMRvolumeUp( int nProfileID, string pDMRUdn )
        {
            // The direction is recorded before GetVolume is sent, because the reply handler reads
            // it to compute the new level.
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            IntPtr CPRequest = new IntPtr(0);
            IntPtr pOutParamList;

            // SetVolume 선행 작업으로 GetVolume
            setVolumeCommandState( VOLUME_STATE.PLUS_COMMAND );
            SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(out CPRequest, "GetVolume", "0");
            SMPmrcp.HSmpMRCPRQSetVolumeChannel(out CPRequest, "Master");
            nErr = SMPmrcp.SMPMRCPGetVolume(nProfileID, pDMRUdn, ref CPRequest, "GetPositionAction");

            return nErr;
        }
        internal SMP_ERROR_CODE DMRvolumeDown(int nProfileID, string pDMRUdn)
        {
            // Same two-step flow as DMRvolumeUp, but with MINUS recorded, so the reply lowers the
            // level by one, stopping at 0.
            SMP_ERROR_CODE nErr = SMP_ERROR_CODE.DERR_NO_ERROR;
            IntPtr CPRequest = new IntPtr(0);
            IntPtr pOutParamList;

            setVolumeCommandState(VOLUME_STATE.MINUS_COMMAND);
            SMPmrcp.HSmpMRCPSetActionNameAndInstanceID(out CPRequest, "GetVolume", "0");
            SMPmrcp.HSmpMRCPRQSetVolumeChannel(out CPRequest, "Master");
            nErr = SMPmrcp.SMPMRCPGetVolume(nProfileID, pDMRUdn, ref CPRequest, "VolumeDownAction");

            return nErr;
        }

        internal static void StoreRendererProtocolInfo(int nProfileID, string nEvent, SMP_ERROR_CODE nErr, IntPtr pParamList)
        {
            IntPtr protocolInfo = new IntPtr(0);
            IntPtr context = new IntPtr(0);
            bool test = false;

            // Reads the request's context string and the renderer's sink protocol info, converting
            // each with PtrToStringUni (null for a zero pointer), and passes both to the library's
            // store call.
            SMPmrcp.HSmpMRCPCRGetTCharContext(pParamList, ref context);
            SMPmrcp.HSmpMRCPCRGetSinkProtocolInfo(pParamList, ref protocolInfo);

            string nProtocolInfo = Marshal.PtrToStringUni(protocolInfo);
            string nContext = Marshal.PtrToStringUni(context);

            SMPmrcp.SMPMRCPstoreRendererProtocolInfo(nProtocolInfo, nContext);
        }
        #endregion

        #region Misellaneous Methods
        internal static string ConvertSecondToString( int nSec )
        {
            string nTotalDuration;
            // Builds H:M:S without zero padding: 3725 gives 1, 62 % 60 = 2 and 3725 - 3720 = 5, so
            // "1:2:5". nSecFinal equals nSec % 60, hours are not wrapped (90000 gives "25:0:0"),
            // and -5 gives "0:0:-5".
            int nHour = nSec / 3600;
            int nMin = (nSec / 60) % 60;
            int nSecTemp = nSec / 60;
            int nSecFinal = nSec - (nSecTemp * 60);

            nTotalDuration = nHour + ":" + nMin + ":" + nSecFinal;
            return nTotalDuration;
        }
        #endregion
    }
}
