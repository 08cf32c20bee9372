/*
 * Builds and wires together a set of singletons and managers: reading the install path from the
 * registry, ensuring a db folder exists, starting a WMI power-event watcher, and creating the
 * configuration manager, content-directory manager, agent and remote server in that order. The
 * configuration manager is created before the content-directory manager and the agent because both
 * read sharing folders, access lists and extensions from it. Agent events are turned into message
 * objects and queued on DmsEventAgent.Instance, whose two observers are registered before anything
 * else. Client-access events are moved onto background threads and serialized by a private lock.
 * Dispose detaches agent handlers, stops the agent and stops the watcher.
 */
using System;
using System.Collections;
using System.Linq;
using AllShareDMSWrap;
using System.Threading;
using System.IO;
using System.Net;
using Microsoft.Win32;
using System.Management;
using System.Management.Instrumentation;
using AllShareRemote;
using AllShareRemote.RemoteObjects;
using AllShareRemote.Message;
using AllShareRemote.Util;
using AllShareDmsUtil.Configuration;
using AllShareDmsUtil.Remote;

namespace AllShareDmsUtil.Manager
{
    /// <summary>
    /// Owns the agent, the managers and the power watcher, and forwards agent callbacks to the
    /// shared event queue; Instance gives one lazily created shared object.
    /// </summary>
    public class AllShareDmsManager : IDisposable
    {
        /// <summary>
        /// Construction does all the setup, so creating an instance reads the registry, may create
        /// a folder, and starts the watcher and the remote server.
        /// </summary>
        public AllShareDmsManager()
        {
			this.Initialize();
        }

        /// <summary>
        /// Locking on the type object makes the null check and the creation one atomic step, so
        /// concurrent first callers still get a single instance built by one thread.
        /// </summary>
        public static AllShareDmsManager Instance
        {
            get
            {
                lock (typeof(AllShareDmsManager))
                {
                    if (instance == null)
                    {
                        instance = new AllShareDmsManager();
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// The steps run in a fixed order: observers first, so the queue has receivers before any
        /// agent event can be posted; paths next; then the watcher, configuration, content
        /// directories, agent and remote server. InstallPath and dbPath are static, so this
        /// overwrites them for every instance.
        /// </summary>
        public void Initialize()
        {
            Logger.Instance.AddLogMessage("Initialize(ENTER)");

            this.InitiRemoteClient();
            // Registry.GetValue gives null when the key is missing and the supplied empty string
            // when only the value is missing; the cast passes null through, and the check below
            // catches both cases.
            InstallPath = (string)Registry.GetValue(ConfigurationManager.DmsRoot, "InstallPath", string.Empty);
            if (string.IsNullOrEmpty(InstallPath))
            {
                InstallPath = @"C:\Program Files\Quavilor\AllShare\AllShareDMS";
            }

            // The db folder sits directly under the install path, e.g. an InstallPath of "D:\App"
            // gives "D:\App\db".
            dbPath = InstallPath+@"\db";

            // Directory.CreateDirectory also creates any missing parent folders, so a fallback
            // install path that does not exist yet is created here as well.
            if (!Directory.Exists(dbPath))
            {
                Directory.CreateDirectory(dbPath);
            }

            // The watcher starts before the content-directory manager exists, which is why its
            // handler checks CDManager for null before use.
            InitEventWatcher();
            this.InitConfigManager();
            this.InitContentsDirectoryManager();
            this.InitDMSAgent();
            this.InitRemoteServer();

            Logger.Instance.AddLogMessage("Initialize(EXIT)");
        }

        void InitEventWatcher()
        {
            // Subscribes to every Win32_PowerManagementEvent; the handler filters the event type
            // itself.
            WqlEventQuery query = new WqlEventQuery("Win32_PowerManagementEvent");
            _watcher = new ManagementEventWatcher(query);
            _watcher.EventArrived += new EventArrivedEventHandler(watcher_EventArrived);
            _watcher.Start();
        }

        /// <summary>
        /// Registers the two observers that receive queued messages for the agent-side and main-UI
        /// destinations used by the handlers below.
        /// </summary>
        private void InitiRemoteClient()
        {
            Logger.Instance.AddLogMessage("InitiRemoteClient(ENTER)");

            DmsEventAgent.Instance.RegisterObserver(new AllShareAgentEventHandler());
            DmsEventAgent.Instance.RegisterObserver(new AllShareMainUIEventHandler());

            Logger.Instance.AddLogMessage("InitiRemoteClient(EXIT)");
        }

        private void InitConfigManager()
        {
            Logger.Instance.AddLogMessage("InitConfigManager(ENTER)");

            this.configManager = new ConfigurationManager();

        }

        public ConfigurationManager ConfigManager
        {
            get { return this.configManager; }
        }

        /// <summary>
        /// Must run after InitConfigManager, since the sharing folder list is read through
        /// ConfigManager; each saved folder path is added to the new manager in list order.
        /// </summary>
        private void InitContentsDirectoryManager()
        {
            Logger.Instance.AddLogMessage("InitContentsDirectoryManager(ENTER)");

            this.cdManager = new ContentDirectoryManager();

            ArrayList pathList = LoadSharingFolderList();
            foreach (string path in pathList)
            {
                this.CDManager.AddContentDirectory(path);
            }
        }
     
        private ArrayList LoadSharingFolderList()
        {
           Logger.Instance.AddLogMessage("LoadSharingFolderList(ENTER)");

           return this.ConfigManager.GetSharingFolderList();

        }

        internal ContentDirectoryManager CDManager
        {
            get { return this.cdManager; }
        }

        /// <summary>
        /// Creates the agent from the saved access list and extension list, applies the default
        /// access right, then subscribes every agent event this class handles. Three client events
        /// share one path, and the scan, autobackup, download, stream, UPnP and system-off events
        /// each queue their own message.
        /// </summary>
        private void InitDMSAgent()
        {
            Logger.Instance.AddLogMessage("InitDMSAgent(ENTER)");

            dmsAgent = new AllShareDMSAgent(this.ConfigManager.LoadAccessList(), this.configManager.LoadExtList());

            this.dmsAgent.SetDefaultAccessRight(this.ConfigManager.GetDefaultAccessRight());

            this.dmsAgent.eventAgent.ClientAccess += new ClientAccessEventHandler(eventAgent_OnClientAccess);
            this.dmsAgent.eventAgent.ClientIPChanged += new ClientIPChangedEventHandler(eventAgent_OnClientIPChanged);
            this.dmsAgent.eventAgent.ClientUserAgentChanged += new ClientUserAgentChangedEventHandler(eventAgent_OnClientUserAgentChanged);

            this.dmsAgent.eventAgent.ScanStarted += new ScanStartedEventHandler(eventAgent_OnScanStarted);
            this.dmsAgent.eventAgent.ScanCompleted += new ScanCompletedEventHandler(eventAgent_OnScanCompleted);
            this.dmsAgent.eventAgent.ScanCanceled += new ScanCanceledEventHandler(eventAgent_OnScanCanceled);
            this.dmsAgent.eventAgent.ScanProgressChanged += new ScanProgressChangedEventHandler(eventAgent_ScanProgressChanged);

            this.dmsAgent.eventAgent.AutoBackupStarted += new AutoBackupStartedEventHandler(eventAgent_OnAutoBackupStarted);
            this.dmsAgent.eventAgent.AutoBackupCompleted += new AutoBackupCompletedEventHandler(eventAgent_OnAutoBackupCompleted);
            this.dmsAgent.eventAgent.AutoBackupCreateObject += new AutoBackupCreateObjectEventHandler(eventAgent_OnAutoBackupCreateObject);
            this.dmsAgent.eventAgent.AutoBackupHttpPost += new AutoBackupHttpPostEventHandler(eventAgent_OnAutoBackupHttpPost);

            this.dmsAgent.eventAgent.DownloadStarted += new DownloadStartedEventhandler(eventAgent_DownloadStarted);
            this.dmsAgent.eventAgent.DownloadCompleted += new DownloadCompletedEventHandler(eventAgent_DownloadCompleted);
            this.dmsAgent.eventAgent.WakeUpStarted += new WakeUpStartedEventHandler(eventAgent_WakeUpStarted);

            this.dmsAgent.eventAgent.HttpGetRequestReceived += new HttpGetRequestReceivedEventHandler(eventAgent_HttpGetRequestReceived);
            this.dmsAgent.eventAgent.HttpGetResponsed += new HttpGetResponsedEventHandler(eventAgent_HttpGetResponsed);

            this.dmsAgent.eventAgent.UpnpActionReceived += new UpnpActionReceivedEventHandler(eventAgent_UpnpActionReceived);
            this.dmsAgent.eventAgent.UpnpActionResponsed += new UpnpActionResponsedEventHandler(eventAgent_UpnpActionResponsed);

            this.dmsAgent.eventAgent.SystemOffStarted += new SystemOffStartedEventHandler(eventAgent_SystemOffStarted);

            Logger.Instance.AddLogMessage("InitDMSAgent(EXIT)");
        }

        /// <summary>
        /// Each removal builds a new delegate, which still removes the earlier subscription because
        /// delegates with the same target and method compare equal. Everything is inside one empty
        /// catch, so an exception at any step silently skips the remaining steps, such as stopping
        /// the agent or the watcher.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.dmsAgent.eventAgent.ClientAccess -= new ClientAccessEventHandler(eventAgent_OnClientAccess);

                this.dmsAgent.eventAgent.ScanStarted -= new ScanStartedEventHandler(eventAgent_OnScanStarted);
                this.dmsAgent.eventAgent.ScanCanceled -= new ScanCanceledEventHandler(eventAgent_OnScanCanceled);
                this.dmsAgent.eventAgent.ScanCompleted -= new ScanCompletedEventHandler(eventAgent_OnScanCompleted);
                this.dmsAgent.eventAgent.ScanProgressChanged -= new ScanProgressChangedEventHandler(eventAgent_ScanProgressChanged);

                this.dmsAgent.eventAgent.AutoBackupStarted -= new AutoBackupStartedEventHandler(eventAgent_OnAutoBackupStarted);
                this.dmsAgent.eventAgent.AutoBackupCompleted -= new AutoBackupCompletedEventHandler(eventAgent_OnAutoBackupCompleted);
                this.dmsAgent.eventAgent.AutoBackupCreateObject -= new AutoBackupCreateObjectEventHandler(eventAgent_OnAutoBackupCreateObject);
                this.dmsAgent.eventAgent.AutoBackupHttpPost -= new AutoBackupHttpPostEventHandler(eventAgent_OnAutoBackupHttpPost);

                this.dmsAgent.eventAgent.DownloadStarted -= new DownloadStartedEventhandler(eventAgent_DownloadStarted);
                this.dmsAgent.eventAgent.DownloadCompleted -= new DownloadCompletedEventHandler(eventAgent_DownloadCompleted);
                this.dmsAgent.eventAgent.WakeUpStarted -= new WakeUpStartedEventHandler(eventAgent_WakeUpStarted);

                this.dmsAgent.eventAgent.HttpGetRequestReceived -= new HttpGetRequestReceivedEventHandler(eventAgent_HttpGetRequestReceived);
                this.dmsAgent.eventAgent.HttpGetResponsed -= new HttpGetResponsedEventHandler(eventAgent_HttpGetResponsed);

                this.dmsAgent.eventAgent.UpnpActionReceived -= new UpnpActionReceivedEventHandler(eventAgent_UpnpActionReceived);
                this.dmsAgent.eventAgent.UpnpActionResponsed -= new UpnpActionResponsedEventHandler(eventAgent_UpnpActionResponsed);

                this.dmsAgent.eventAgent.SystemOffStarted -= new SystemOffStartedEventHandler(eventAgent_SystemOffStarted);

           
                this.DmsStop();
                if (this._watcher != null)
                {
                    this._watcher.Stop();
                }
            }
            catch { }
        }

        /// <summary>
        /// The handler runs on a WMI thread. Only event type 4 is acted on, and the
        /// content-directory manager is asked to send its bye-bye notification; other types are
        /// ignored, and any failure reading the property is swallowed.
        /// </summary>
        void watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                int eventType = Convert.ToInt32(e.NewEvent.Properties["EventType"].Value);
                switch (eventType)
                {
                    case 4:
                        // Enter Suspend
                        Win32.OutputDebugString("[AllShareDMSManager] watcher_EventArrived PowerModeChanged Sleep");
                        if(this.CDManager != null) this.CDManager.SendByeBye();
                        break;
                    default:
                        break;
                }
             }
            catch { }
        }

        /// <summary>
        /// Backing field for Instance, written only inside the type lock.
        /// </summary>
        private static AllShareDmsManager instance = null;

		private ConfigurationManager configManager = null;
		private ContentDirectoryManager cdManager = null;
		private AllShareDMSAgent dmsAgent = null;

		internal AllShareDMSAgent DMSAgent
		{
			get { return this.dmsAgent; }
		}

		/// <summary>
		/// Kept as a field so Dispose can stop the watcher.
		/// </summary>
		private ManagementEventWatcher _watcher;

		/// <summary>
		/// Placeholder until Initialize replaces it with the registry value or the fallback path.
		/// </summary>
		private static string installPath = @"c:\";
        public static string InstallPath
        {
            get { return installPath; }
            set { installPath = value; }

        }

		/// <summary>
		/// Relative placeholder until Initialize sets it to the db folder under InstallPath.
		/// </summary>
		private static string dbPath="db";
        public static string DBPath
        {
            get { return dbPath; }
            set { dbPath = value; }
        }

        /// <summary>
        /// An exception from the agent's start is logged and swallowed, so the "STARTED" line is
        /// written even when the start failed.
        /// </summary>
        public void DmsStart()
        {
            Logger.Instance.AddLogMessage("\n>>>>> DMS START >>>>>");
            try
            {
                this.dmsAgent.DmsStart();

            }
            catch (Exception e)
            {
                Logger.Instance.AddLogMessage(e.ToString());
            }
            Logger.Instance.AddLogMessage(">>>>> DMS STARTED >>>>>\n");
        }

        /// <summary>
        /// Unlike DmsStart this has no guard, so an exception from the agent reaches the caller;
        /// Dispose wraps it in its own catch.
        /// </summary>
        public void DmsStop()
        {
            this.dmsAgent.DmsStop();
        }

        #region Event Thread
        /// <summary>
        /// Private multicast field behind OnCreateEvent; subscribers are added and removed only
        /// through the locked accessors.
        /// </summary>
        private event CreateEventHandler createEventHandler;

        /// <summary>
        /// Locking on the instance makes concurrent add and remove calls combine the delegate one
        /// at a time, so no subscription is lost to a race.
        /// </summary>
        public event CreateEventHandler OnCreateEvent
        {
            add
            {
                lock (this)
                {
                    createEventHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    createEventHandler -= value;
                }
            }
        }

        /// <summary>
        /// Invokes subscribers synchronously on the caller's thread with the given string; with no
        /// subscribers it does nothing.
        /// </summary>
        private void Created(string s)
        {
            if (createEventHandler != null)
            {
                createEventHandler(s);
            }
        }
        #endregion

        #region Method(3) from GUI
        /// <summary>
        /// Forwards to the agent, which resolves the resource ID to a path on disk.
        /// </summary>
        public string GetLocalFilePath(int resourceID)
        {
            return this.dmsAgent.GetLocalFilePath(resourceID);
        }

        // gets file path of shared contents.
        public string GetLocalFilePathByObjID(string objectID)
        {
            return this.dmsAgent.GetLocalFilePathByObjID(objectID);
        }


        /// <summary>
        /// Returns the agent's value unchanged.
        /// </summary>
        public int GetSUID()
        {
            return this.dmsAgent.GetSUID();
        }

        /// <summary>
        /// Forwards the update ID to the agent, which performs the removal.
        /// </summary>
        public void RemoveContentsByUpdateID(int updateID)
        {
            this.dmsAgent.RemoveContentsByUpdateID(updateID);
        }

		#endregion
        
		/// <summary>
		/// Only the agent's eventAgent is checked for null; the call goes to the agent's event
		/// source, which handles the cancel.
		/// </summary>
		public void CancelSystemOff()
        {
            if (this.dmsAgent.eventAgent != null)
            {
                this.dmsAgent.eventAgent.CancelSystemOff();
            }
        }

        #region Remote Server
        /// <summary>
        /// Static, so it is shared across instances and replaced each time InitRemoteServer runs.
        /// </summary>
        public static RemoteServer server;
        private void InitRemoteServer()
        {
            // Initialize is called right after construction, before the server is stored anywhere
            // else.
            server = new RemoteServer();
            server.Initialize();
        }

        /// <summary>
        /// Returns the agent's device ID as is.
        /// </summary>
        public string GetDeviceID()
        {
            return this.dmsAgent.GetDMSDeviceID();
        }
        #endregion

        #region EventAgent Event Handler

        /// <summary>
        /// This, the IP-changed and user-agent-changed handlers and the UPnP-action handler all go
        /// to the same access path, so each produces the same enlist-and-notify work.
        /// </summary>
        void eventAgent_OnClientAccess(string ip, string userAgent, string mac)
        {
            this.eventAgent_OnClientAccess_(ip, userAgent, mac);
        }

        void eventAgent_OnClientIPChanged(string ip, string userAgent,string mac)
        {
            this.eventAgent_OnClientAccess_(ip, userAgent, mac);
        }
        void eventAgent_OnClientUserAgentChanged(string ip, string userAgent, string mac)
        {
            this.eventAgent_OnClientAccess_(ip, userAgent, mac);
        }

        /// <summary>
        /// Packs the three values into one AccessDMC because a ParameterizedThreadStart takes a
        /// single object. A new background thread is started per event so the agent's callback
        /// returns at once without waiting on the lock or configuration work. Being background
        /// threads, they do not keep the process alive on shutdown.
        /// </summary>
        void eventAgent_OnClientAccess_(string ip, string userAgent, string mac)
        {
            Logger.OutputDebugString("[eventAgent_OnClientAccess] UserAgent = " + userAgent + ", IP = " + ip + " , MACAddr = " + mac);
            AccessDMC acc = new AccessDMC();
            acc.UserAgent = userAgent;
            acc.IP = ip;
            acc.MAC = mac;
            Thread accessThread = new Thread(new ParameterizedThreadStart(OnClientAccessThreadProc));
            accessThread.IsBackground = true;
            accessThread.Start(acc);
        }

        /// <summary>
        /// Returns without doing anything if the argument is not an AccessDMC.
        /// </summary>
        void OnClientAccessThreadProc(object arg)
        {
            if (arg is AccessDMC == false) return;
            AccessDMC access = arg as AccessDMC;
            string ip = access.IP;
            string userAgent = access.UserAgent;
            string mac = access.MAC;
            // Concurrent access threads are serialized here, so clients are enlisted in the
            // configuration one at a time. Any exception is swallowed, and in that case no
            // ClientAccess message is queued for that event.
            lock (this.ClientAccessLock)
            {
                try
                {
                    // The client is enlisted before the message is built, so a failure here means
                    // no message is queued for the event.
                    this.configManager.EnlistAccessedClientInDMS(ip, userAgent, mac);
                    DmsEventMessage message = new DmsEventMessage();
                    message.DestinationType = E_DestinationType.AllShareAgent;
                    message.EventType = E_EventType.ClientAccess;
                    // The receiver reads these parameters by the keys "IP", "UserAgent" and "MAC".
                    message.parameters.Add("IP", ip);
                    message.parameters.Add("UserAgent", userAgent);
                    message.parameters.Add("MAC", mac);
                    DmsEventAgent.Instance.AddMessage(message);
                }
                catch (Exception e)
                {
                }
            }
        }

        // scan
        void eventAgent_OnScanStarted(string s)
        {
            try
            {
                DmsEventMessage message = new DmsEventMessage();
                message.DestinationType = E_DestinationType.AllShareAgent;
                message.EventType = E_EventType.ScanStarted;
                message.parameters.Add("Message", s);
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch{}
            Console.WriteLine("ScanStarted!");
        }

        void eventAgent_OnScanCompleted(string s)
        {
            try
            {
                DmsEventMessage message = new DmsEventMessage();
                message.DestinationType = E_DestinationType.AllShareAgent;
                message.EventType = E_EventType.ScanCompleted;
                message.parameters.Add("Message", s);
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { }
            Console.WriteLine("ScanCompleted!!!");
        }

        void eventAgent_OnScanCanceled(string s)
        {
            try
            {
                DmsEventMessage message = new DmsEventMessage();
                message.DestinationType = E_DestinationType.AllShareAgent;
                message.EventType = E_EventType.ScanCanceled;
                message.parameters.Add("Message", s);
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { }
            Console.WriteLine("ScanCanceled!!!");
        }

        /// <summary>
        /// Carries no parameters; the receiver learns only that progress changed.
        /// </summary>
        void eventAgent_ScanProgressChanged()
        {
            try
            {
                DmsEventMessage message = new DmsEventMessage();
                message.DestinationType = E_DestinationType.AllShareAgent;
                message.EventType = E_EventType.ScanProgressChanged;
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { }
        }

        // autobackup
        void eventAgent_OnAutoBackupStarted(UploadGroup arg)
        {
            Logger.OutputDebugString(string.Format("[Autobackup:Started] {0} : {1} : {2} : {3} : {4}", arg.IPAddress, arg.PortNum, arg.Off, arg.ContentCount, arg.Element));
            try
            {
                AutoBackupStartedEvent message = new AutoBackupStartedEvent();
                message.DestinationType = E_DestinationType.AllShareMainUI;
                message.IP = arg.IPAddress;
                message.PORT = arg.PortNum;
                message.ContentCount = arg.ContentCount;
                message.SystemOff = arg.Off;
                message.Element = arg.Element;
                DmsEventAgent.Instance.AddMessage(message);

                // The leading true and the trailing 0 are passed to this overload of SetInfo as
                // is.
                this.AutobackupState.SetInfo(true, arg.IPAddress, arg.PortNum, arg.Element, arg.ContentCount, arg.Off, 0);
            }
            catch { }
        }

        /// <summary>
        /// Mirrors the started handler with ErrorCode fixed at 0, then calls the five-argument
        /// SetInfo with false as its first argument.
        /// </summary>
        void eventAgent_OnAutoBackupCompleted(UploadGroup arg)
        {
            Logger.OutputDebugString(string.Format("[Autobackup:Completed] {0} : {1} : {2} : {3} : {4}", arg.IPAddress, arg.PortNum, arg.Off, arg.ContentCount, arg.Element));
            try
            {
                AutoBackupCompletedEvent message = new AutoBackupCompletedEvent();
                message.DestinationType = E_DestinationType.AllShareMainUI;
                message.IP = arg.IPAddress;
                message.PORT = arg.PortNum;
                message.ContentCount = arg.ContentCount;
                message.SystemOff = arg.Off;
                message.ErrorCode = 0;
                DmsEventAgent.Instance.AddMessage(message);

                this.AutobackupState.SetInfo(false, arg.IPAddress, arg.PortNum, arg.ContentCount, arg.Off);
            }
            catch { }
        }

        /// <summary>
        /// Forwards the HTTP POST status, path and length to the main UI; no state is recorded.
        /// </summary>
        void eventAgent_OnAutoBackupHttpPost(int status, string filePath, int contentLength)
        {
            Logger.OutputDebugString(string.Format("[Autobackup:HttpPost] {0} : {1} : {2}", status, filePath, contentLength));
            try
            {
                AutoBackupHttpPostEvent message = new AutoBackupHttpPostEvent();
                message.DestinationType = E_DestinationType.AllShareMainUI;
                message.Status = status;
                message.FilePath = filePath;
                message.ContentLength = contentLength;
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { }
        }

        /// <summary>
        /// Copies all ten values into the message and into AutobackupState. The log line is written
        /// before the try, so it appears even when queueing fails.
        /// </summary>
        void eventAgent_OnAutoBackupCreateObject(string ip, int port, string filePath, string size, string title, string date, string upnpClass, string uploadItemID, string uploadDeviceType, string uploadDeviceName)
        {
            Logger.OutputDebugString(string.Format("[Autobackup:CreateObject] {0} : {1} : {2} : {3} : {4} : {5} : {6} : {7} : {8} : {9}", ip, port, filePath, size, title, date, upnpClass, uploadItemID, uploadDeviceType, uploadDeviceName));
            try
            {
                AutoBackupCreateObjectEvent message = new AutoBackupCreateObjectEvent();
                message.DestinationType = E_DestinationType.AllShareMainUI;
                message.IP = ip;
                message.Port = port;
                message.FilePath = filePath;
                message.Size = size;
                message.Title = title;
                message.Data = date;
                message.UPNPClass = upnpClass;
                message.UploadItemID = uploadItemID;
                message.UploadDeviceType = uploadDeviceType;
                message.UploadDeviceName = uploadDeviceName;
                DmsEventAgent.Instance.AddMessage(message);

                this.AutobackupState.SetInfo(true, ip, port, filePath, size, title, date, upnpClass, uploadItemID, uploadDeviceType, uploadDeviceName);
            }
            catch { }
        }

        /// <summary>
        /// The two time strings are passed through unparsed. No DestinationType is set here, unlike
        /// the autobackup handlers.
        /// </summary>
        void eventAgent_WakeUpStarted(string systemTime, string wakeUpTime)
        {
            Logger.OutputDebugString(string.Format("[Autobackup:WakeUpStarted] SystemTime: {0}, WakeUpTime: {1}", systemTime, wakeUpTime));
            try
            {
                WakeUpStartedEvent message = new WakeUpStartedEvent(systemTime, wakeUpTime);
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { }
        }

        // download
        void eventAgent_DownloadCompleted(UploadGroup arg)
        {
            Logger.OutputDebugString(string.Format("[Autobackup:DownloadCompleted] {0} : {1} : {2} : {3} : {4}", arg.IPAddress, arg.PortNum, arg.Off, arg.ContentCount, arg.Element));
            try
            {
                DownloadCompletedEvent message = new DownloadCompletedEvent(arg.IPAddress, arg.PortNum, arg.ContentCount, arg.Off, arg.Element);
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { }
        }

        void eventAgent_DownloadStarted(UploadGroup arg)
        {
            Logger.OutputDebugString(string.Format("[Autobackup:DownloadStarted] {0} : {1} : {2} : {3} : {4}", arg.IPAddress, arg.PortNum, arg.Off, arg.ContentCount, arg.Element));
            try
            {
                DownloadStartedEvent message = new DownloadStartedEvent(arg.IPAddress, arg.PortNum, arg.ContentCount, arg.Off, arg.Element);
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { }
        }


        // stream
        void eventAgent_HttpGetRequestReceived()
        {
            try
            {
                HttpGetRequestReceivedEvent message = new HttpGetRequestReceivedEvent();
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { }
        }

        void eventAgent_HttpGetResponsed()
        {
            try
            {
                HttpGetResponsedEvent message = new HttpGetResponsedEvent();
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { }
        }

        // upnp action
        void eventAgent_UpnpActionReceived(string ip, string userAgent, string mac)
        {
            Logger.OutputDebugString("UPnP Action Received");
            this.eventAgent_OnClientAccess_(ip, userAgent, mac);
        }

        void eventAgent_UpnpActionResponsed()
        {
            Logger.OutputDebugString("UPnP Action Responsed");
            try
            {
                UpnpActionResponsedEvent message = new UpnpActionResponsedEvent();
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { } 
        }

        /// <summary>
        /// Passes the count from the agent straight to the message.
        /// </summary>
        void eventAgent_SystemOffStarted(int count)
        {
            try
            {
                SystemOffStartedEvent message = new SystemOffStartedEvent(count);
                DmsEventAgent.Instance.AddMessage(message);
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// Private lock object used only by the access threads, so waiting for it cannot block the
        /// event accessors, which lock on the instance.
        /// </summary>
        private Object ClientAccessLock = new Object();

        /// <summary>
        /// Returns the stored state object that the autobackup handlers update.
        /// </summary>
        public AutobackupStateInfo GetAutobackupState()
        {
            return this.AutobackupState;
        }

        /// <summary>
        /// Holds the latest autobackup details; only the started, completed and create-object
        /// handlers change it.
        /// </summary>
        AutobackupStateInfo AutobackupState = new AutobackupStateInfo();
    }

    /// <summary>
    /// Holds the IP, user agent and MAC of one access event so they can cross to the background
    /// thread as a single argument.
    /// </summary>
    class AccessDMC
    {
        public string UserAgent;
        public string IP;
        public string MAC;
    }
}
