// Stand-in for the native media-server engine that 010 (AllShareDMSWrap, mixed C++/CLI) linked in:
// folder scan, content directory, SSDP announcements, client access and the backup power-off. It is a
// plain managed stand-in, compiled into AllShareDMSWrap under 010's own managed classes, with the entry
// points they call. It scans the shared folders for the ExtList.xml extensions and raises the scan and
// access events through the observer's GCHandle, keeps the scanned files as the content directory,
// writes the device description with a UDN it keeps at <InstallPath>\xml\DMS\DeviceDescription.xml and
// logs alive/byebye/deny announcements (it sends nothing). It never powers the machine off.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;

namespace ATL
{
    /// <summary>The engine's wide string: a handle into the engine's string table.</summary>
    internal struct WideString
    {
        public int handle;
    }
}

namespace AllShareDMSWrap
{
    internal struct AllShareDMSObserver
    {
        public unsafe void* palEventManager;
        public int isAccessAllByDefault;
    }

    internal struct DMSConfig { public int reserved; }
    internal struct ContentDirectoryPresenter { public int updateID; }
    internal struct FolderCDP { public int reserved; }
    internal struct DCMCDP { public int reserved; }
    internal struct ClientAccessManager { public int reserved; }
    internal struct Autobackup { public int reserved; }

    internal static unsafe class NativeMethods
    {
        /// <summary>A file the engine serves: its object ID, resource ID and the update that added it.</summary>
        internal class ContentItem
        {
            public string ObjectID;
            public int ResourceID;
            public string Path;
            public int UpdateID;
        }

        internal static uint gnDMSProfileID;
        internal static AllShareDMSObserver* serverObserver;

        static readonly object engineLock = new object();
        static readonly List<string> wideStrings = new List<string>();
        static readonly List<string> folders = new List<string>();
        static readonly List<ContentItem> items = new List<ContentItem>();
        static readonly Queue<string> scanQueue = new Queue<string>();
        static List<string> extensions = new List<string>();
        static Thread scanner;
        static volatile bool cancelScan;
        static int systemUpdateID;
        static int nextResourceID;
        static bool running;
        static string descriptionPath;
        static string udn;
        static string friendlyName;
        static ContentDirectoryPresenter* itemRepository;

        [DllImport("kernel32", EntryPoint = "OutputDebugStringW")]
        internal static extern void OutputDebugStringW(char* text);

        static void Log(string text)
        {
            fixed (char* p = text) OutputDebugStringW(p);
        }

        // memory
        internal static void* @new(uint size) { return Marshal.AllocHGlobal((int)size).ToPointer(); }
        internal static void delete(void* p) { if (p != null) Marshal.FreeHGlobal(new IntPtr(p)); }
        internal static void* malloc(uint size) { return @new(size); }
        internal static void free(void* p) { delete(p); }
        internal static void GlobalFree(void* p) { delete(p); }
        internal static void Sleep(uint ms) { Thread.Sleep((int)ms); }

        internal static AllShareDMSObserver* ConstructAllShareDMSObserver(AllShareDMSObserver* memory)
        {
            memory->palEventManager = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToPointer();
            memory->isAccessAllByDefault = 0;
            return memory;
        }

        static AllShareDMSEventAgent EventAgent
        {
            get
            {
                if (serverObserver == null) return null;
                return GCHandle.FromIntPtr(new IntPtr(serverObserver->palEventManager)).Target as AllShareDMSEventAgent;
            }
        }

        internal static ATL.WideString* ConstructWideString(ATL.WideString* memory, char* text)
        {
            lock (engineLock)
            {
                wideStrings.Add(new string(text));
                memory->handle = wideStrings.Count - 1;
            }
            return memory;
        }

        /// <summary>
        /// The module argument is ignored and the entry assembly's location is returned, whereas
        /// Win32 gives the path of the given module, or of the process executable for null. A
        /// longer path is cut to size - 1 characters, and that count is returned.
        /// </summary>
        internal static uint GetModuleFileNameW(void* module, char* buffer, uint size)
        {
            string path = System.Reflection.Assembly.GetEntryAssembly() != null ? System.Reflection.Assembly.GetEntryAssembly().Location : string.Empty;
            int n = (int)Math.Min((uint)path.Length, size - 1);
            for (int i = 0; i < n; i++) buffer[i] = path[i];
            buffer[n] = '\0';
            return (uint)n;
        }

        /// <summary>
        /// Unlike the C wcschr, which finds the terminating null when c is '\0', this loop stops
        /// before the terminator and returns null in that case.
        /// </summary>
        internal static char* wcschr(char* s, char c)
        {
            for (; *s != '\0'; s++) if (*s == c) return s;
            return null;
        }

        // server life
        /// <summary>Starts serving: keeps the extension list and writes the device description.</summary>
        internal static int DMSAppStart(string installPath, string name, List<string> extList)
        {
            lock (engineLock)
            {
                extensions = extList.Select(e => e.Trim().TrimStart('.').ToLowerInvariant()).ToList();
                descriptionPath = Path.Combine(installPath, "xml", "DMS", "DeviceDescription.xml");
                friendlyName = name;
                try
                {
                    if (File.Exists(descriptionPath))
                        udn = (string)XElement.Load(descriptionPath).Descendants().FirstOrDefault(e => e.Name.LocalName == "UDN");
                }
                catch (Exception) { }
                if (string.IsNullOrEmpty(udn)) udn = "uuid:" + Guid.NewGuid();
                WriteDescription();
                running = true;
            }
            Log("[DMS engine] started, UDN " + udn);
            return 1;
        }

        static void WriteDescription()
        {
            XNamespace ns = "urn:schemas-upnp-org:device-1-0";
            XElement root = new XElement(ns + "root",
                new XElement(ns + "specVersion", new XElement(ns + "major", 1), new XElement(ns + "minor", 0)),
                new XElement(ns + "device",
                    new XElement(ns + "deviceType", "urn:schemas-upnp-org:device:MediaServer:1"),
                    new XElement(ns + "friendlyName", friendlyName),
                    new XElement(ns + "UDN", udn)));
            Directory.CreateDirectory(Path.GetDirectoryName(descriptionPath));
            root.Save(descriptionPath);
        }

        internal static void DMSAppStop()
        {
            FS_Cancel();
            lock (engineLock) running = false;
            ContentDirectoryPresenter_sendAlive(ContentDirectoryPresenter_getItemRepository(), 0x65, 0, 0);
        }

        internal static void DMSAppTerminate() { Log("[DMS engine] terminated"); }
        internal static void FreeSMPConfig() { }
        internal static void terminatePresenters() { }
        internal static int TerminateServer() { return running ? 0 : 1; }

        internal static void SetFriendlyName(string name)
        {
            lock (engineLock)
            {
                friendlyName = name;
                if (descriptionPath != null) WriteDescription();
            }
        }

        internal static char* GetDeviceID()
        {
            string id;
            lock (engineLock) id = udn ?? string.Empty;
            char* copy = (char*)malloc((uint)(id.Length + 1) * 2);
            for (int i = 0; i < id.Length; i++) copy[i] = id[i];
            copy[id.Length] = '\0';
            return copy;
        }

        // content directory
        internal static void FolderCDP_addFolder(string path)
        {
            lock (engineLock) if (!folders.Contains(path)) folders.Add(path);
        }

        internal static void FolderCDP_removeFolder(string path)
        {
            lock (engineLock)
            {
                folders.Remove(path);
                if (items.RemoveAll(i => IsUnder(i.Path, path)) > 0) systemUpdateID++;
            }
        }

        internal static List<string> FolderCDP_getFolders()
        {
            lock (engineLock) return new List<string>(folders);
        }

        static bool IsUnder(string file, string folder)
        {
            return file.StartsWith(folder.TrimEnd('\\', '/') + "\\", StringComparison.OrdinalIgnoreCase)
                || file.StartsWith(folder.TrimEnd('\\', '/') + "/", StringComparison.OrdinalIgnoreCase);
        }

        internal static ContentDirectoryPresenter* ContentDirectoryPresenter_getItemRepository()
        {
            lock (engineLock)
            {
                if (itemRepository == null)
                {
                    itemRepository = (ContentDirectoryPresenter*)@new((uint)sizeof(ContentDirectoryPresenter));
                    itemRepository->updateID = 0;
                }
                return itemRepository;
            }
        }

        internal static void ContentDirectoryPresenter_removeContentsByUpdateID(ContentDirectoryPresenter* cdp, int updateID)
        {
            lock (engineLock)
                if (items.RemoveAll(i => i.UpdateID == updateID) > 0) systemUpdateID++;
        }

        internal static int ContentDirectoryPresenter_getSystemUpdateID()
        {
            lock (engineLock) return systemUpdateID;
        }

        internal static string ContentDirectoryPresenter_getLocalPath(int resourceID)
        {
            lock (engineLock)
            {
                ContentItem item = items.FirstOrDefault(i => i.ResourceID == resourceID);
                return item == null ? string.Empty : item.Path;
            }
        }

        internal static string ContentDirectoryPresenter_getLocalPathByObjID(string objectID)
        {
            lock (engineLock)
            {
                ContentItem item = items.FirstOrDefault(i => i.ObjectID == objectID);
                return item == null ? string.Empty : item.Path;
            }
        }

        /// <summary>0x66 announces the server alive, 0x65 says byebye; both are logged, not sent.</summary>
        internal static void ContentDirectoryPresenter_sendAlive(ContentDirectoryPresenter* repository, int type, int p1, int p2)
        {
            string what = type == 0x66 ? "alive" : "byebye";
            Log("[DMS engine] ssdp " + what);
        }

        internal static void ClientAccessManager_sendDeny(string mac)
        {
            Log("[DMS engine] deny " + mac);
        }

        /// <summary>
        /// What the engine's HTTP/SOAP side does when a control point reaches it: raises the access
        /// event and answers whether the client may browse (its entry, else the default right).
        /// </summary>
        internal static bool ClientAccessManager_onRequest(string ip, string userAgent, string mac)
        {
            AllShareDMSEventAgent agent = EventAgent;
            if (agent == null) return false;
            agent.OnClientAccess(ip, userAgent, mac);
            return agent.GetAccessRight(mac);
        }

        internal static void SetIcon(string path)
        {
            Log("[DMS engine] icon " + path);
        }

        /// <summary>Takes the audio, video and image upload folders, making any that is missing; 0 when one cannot be made.</summary>
        internal static int Autobackup_setFolders(string audio, string video, string image)
        {
            try
            {
                foreach (string folder in new[] { audio, video, image })
                    if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            }
            catch (Exception) { return 0; }
            return 1;
        }

        internal static void Autobackup_cancelSystemOff()
        {
            Log("[DMS engine] system off canceled");
        }

        // folder scan
        internal static int FS_Run(char* folder)
        {
            string path = new string(folder);
            lock (engineLock)
            {
                scanQueue.Enqueue(path);
                if (scanner == null || !scanner.IsAlive)
                {
                    cancelScan = false;
                    scanner = new Thread(ScanProc) { IsBackground = true, Name = "DMS scanner" };
                    scanner.Start();
                }
            }
            return 0;
        }

        internal static int FS_IsRunning()
        {
            lock (engineLock) return (scanner != null && scanner.IsAlive) ? 1 : 0;
        }

        /// <summary>0 when a running scan was told to stop, -1 when none was running.</summary>
        internal static int FS_Cancel()
        {
            lock (engineLock)
            {
                if (scanner == null || !scanner.IsAlive) return -1;
                cancelScan = true;
                scanQueue.Clear();
            }
            return 0;
        }

        static void ScanProc()
        {
            while (true)
            {
                string folder;
                lock (engineLock)
                {
                    if (scanQueue.Count == 0) { scanner = null; return; }
                    folder = scanQueue.Dequeue();
                }
                AllShareDMSEventAgent agent = EventAgent;
                if (agent != null) agent.OnScanStarted(folder);
                bool canceled = false;
                IEnumerable<string> files;
                try { files = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories); }
                catch (Exception) { files = new string[0]; }
                foreach (string file in files)
                {
                    if (cancelScan) { canceled = true; break; }
                    string ext = Path.GetExtension(file).TrimStart('.').ToLowerInvariant();
                    bool added = false;
                    lock (engineLock)
                    {
                        if (extensions.Contains(ext) && !items.Any(i => i.Path == file))
                        {
                            systemUpdateID++;
                            nextResourceID++;
                            items.Add(new ContentItem { ObjectID = "0/" + nextResourceID, ResourceID = nextResourceID, Path = file, UpdateID = systemUpdateID });
                            added = true;
                        }
                    }
                    if (added && agent != null) agent.OnScanProgressChanged();
                }
                if (agent != null)
                {
                    if (canceled) agent.OnScanCanceled(folder);
                    else agent.OnScanCompleted(folder);
                }
                if (canceled)
                {
                    lock (engineLock) { cancelScan = false; scanner = null; }
                    return;
                }
            }
        }
    }
}
