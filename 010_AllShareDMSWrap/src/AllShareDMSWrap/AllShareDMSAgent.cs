/*
 * Wraps a native media server for managed callers. The constructor resets the server state fields,
 * creates an event agent from the caller's access dictionary, and builds a native observer. It
 * stores the observer in NativeMethods.serverObserver and sets the observer's handle to the event
 * agent, so access checks and native notifications reach the managed agent. Access-control calls
 * are forwarded to that agent. Shutdown runs Dispose, then StopServer, then DmsStop and
 * TerminateServer, and the state fields decide which native calls are made.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Data;
using Microsoft.Win32;
using static AllShareDMSWrap.NativeMethods;

namespace AllShareDMSWrap
{
    public partial class AllShareDMSAgent : IDisposable
    {
        public AllShareDMSAgent(Dictionary<string, ClientInfo> accessDictionary, List<string> extensions)
        {
            // The fields reset here are what StopServer and DmsStop read later; g_smpFlag starts
            // at 1, so a later DmsStop runs the full application stop sequence.
            unsafe
            {
                bTempUpdated = 0;
                bLogLock = 0;
                gServerOnFlag = 0;
                gServerStartCount = 0;
                gScannerRunning = 0;
                NativeMethods.gnDMSProfileID = 20u;
                gpConfig = null;
                gabsProfileDescFilePath = null;
                gProfileDescFilePath = null;
                gpConfigFilePath = null;
                maincdp = null;
                foldercdp = null;
                dcmcdp = null;
                camanager = null;
                autobu = null;
                g_isConfigInitialized = 0;
                g_foldercdpFlag = 1;
                g_dcmcdpFlag = 1;
                g_smpFlag = 1;
                g_autobuFlag = 1;

                ExtensionList = extensions;

                eventAgent = new AllShareDMSEventAgent(accessDictionary);

                AllShareDMSObserver * observer;
                // The observer is allocated as a raw 32-byte native block and then constructed in
                // place. If construction throws, constructed stays false and the finally block
                // releases the block.
                AllShareDMSObserver * observerMemory = (AllShareDMSObserver *)NativeMethods.@new(32u);
                bool constructed = false;
                try
                {
                    if (observerMemory != null)
                    {
                        observer = NativeMethods.ConstructAllShareDMSObserver(observerMemory);
                    }
                    else
                    {
                        observer = null;
                    }
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        NativeMethods.delete(observerMemory);
                    }
                }
                NativeMethods.serverObserver = observer;
                // The observer's palEventManager value is treated as an existing GCHandle, and its
                // target is pointed at eventAgent so native code can reach the managed agent
                // through it.
                GCHandle eventAgentPtr = (GCHandle)(new IntPtr(observer->palEventManager));
                eventAgentPtr.Target = eventAgent;
                
            }
        }

        private static string MyAudio;
        private static string MyVideo;
        private static string MyImage;
        private int bTempUpdated;
        private int bLogLock;
        private int gServerOnFlag;
        private int gServerStartCount;
        private int gScannerRunning;
        private unsafe DMSConfig* gpConfig;
        private unsafe ATL.WideString* gabsProfileDescFilePath;
        private unsafe ATL.WideString* gProfileDescFilePath;
        private unsafe char * gpConfigFilePath;
        private unsafe ContentDirectoryPresenter* maincdp;
        private unsafe FolderCDP* foldercdp;
        private unsafe DCMCDP* dcmcdp;
        private unsafe ClientAccessManager* camanager;
        private unsafe Autobackup* autobu;
        private int g_isConfigInitialized;
        private int g_foldercdpFlag;
        private int g_dcmcdpFlag;
        private int g_smpFlag;
        private int g_autobuFlag;

        private static string DmsRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\AllShare\DMS";
        private static string UploadAudioKeyName = "UploadAudio";
        private static string UploadImageKeyName = "UploadImage";
        private static string UploadVideoKeyName = "UploadVideo";

        private string m_FRNAME;

        private static bool m_isRunning = false;

        private List<string> ExtensionList;

        private string _AudioFolder;
        public string AudioFolder
        {
            get
            {
                return _AudioFolder;
            }
            set
            {
                // Each folder setter stores the new value before calling UpdateFolders, so the
                // update sees it, and restores the previous value if UpdateFolders returns false.
                string oldvalue = _AudioFolder;
                _AudioFolder = value;
                if (!UpdateFolders())
                {
                    _AudioFolder = oldvalue;
                }
            }
        }

        private string _VideoFolder;
        public string VideoFolder
        {
            get
            {
                return _VideoFolder;
            }
            set
            {
                string oldvalue = _VideoFolder;
                _VideoFolder = value;
                if (!UpdateFolders())
                {
                    _VideoFolder = oldvalue;
                }
            }
        }

        private string _ImageFolder;
        public string ImageFolder
        {
            get
            {
                return _ImageFolder;
            }
            set
            {
                string oldvalue = _ImageFolder;
                _ImageFolder = value;
                if (!UpdateFolders())
                {
                    _ImageFolder = oldvalue;
                }
            }
        }

        public AllShareDMSEventAgent eventAgent;

        /// <summary>
        /// When g_smpFlag is nonzero, this stops the application, waits one second, terminates it,
        /// clears the config-initialized flag and frees the configuration, in that order.
        /// terminatePresenters runs in every case, and the method always returns 1.
        /// </summary>
        public int DmsStop()
        {

            if (g_smpFlag != 0)
            {
                DMSAppStop();
                Sleep(1000u);
                DMSAppTerminate();
                g_isConfigInitialized = 0;
                FreeSMPConfig();
            }
            terminatePresenters();
            return 1;
        }

        public void SetDmsIcons(string smallIconJpeg, string largeIconJpeg, string smallIconPng, string largeIconPng)
        {
            // Passes the four icons to SetDmsIcon one at a time, in the order small JPEG, large
            // JPEG, small PNG, large PNG.
            SetDmsIcon(smallIconJpeg);
            SetDmsIcon(largeIconJpeg);
            SetDmsIcon(smallIconPng);
            SetDmsIcon(largeIconPng);
        }

        public bool AllowAccess(string mac, string ip, string useragent)
        {
            return eventAgent.AllowAccess(mac, ip, useragent);
        }

        public bool DenyAccess(string mac, string ip, string useragent)
        {
            return eventAgent.DenyAccess(mac, ip, useragent);
        }

        public bool AllowAccessAll()
        {
            return eventAgent.AllowAccessAll();
        }

        public bool DenyAccessAll()
        {
            return eventAgent.DenyAccessAll();
        }

        public bool RemoveAccessDevice(List<string> macList)
        {
            return eventAgent.RemoveAccessDevice(macList);
        }

        public bool ClearAccessList()
        {
            return eventAgent.ClearAccessList();
        }

        public bool IsAllowedToAccess(string mac)
        {
            return eventAgent.GetAccessRight(mac);
        }

        public unsafe void SetDefaultAccessRight(bool right)
        {
            // Does nothing before the observer exists; otherwise it stores true as 1 and false as
            // 0 in the native observer.
            if (NativeMethods.serverObserver != null)
            {
                int isDefault = (right == true) ? 1 : 0;
                NativeMethods.serverObserver->isAccessAllByDefault = isDefault;
            }
        }

        public Dictionary<string, ClientInfo> GetAccessList()
        {
            return eventAgent.GetCurrentAllowedList();
        }

        public bool UpdateIPAddress(string mac, string ip)
        {
            return eventAgent.UpdateIPAddress(mac, ip);
        }

        public bool UpdateUserAgent(string mac, string userAgent)
        {
            return eventAgent.UpdateUserAgent(mac, userAgent);
        }

        /// <summary>
        /// If the server is on, this stops it and then terminates it. If it is off, it terminates
        /// only when gServerStartCount is positive. For example, with gServerOnFlag 0 and a start
        /// count of 0, it returns without any native call. gServerOnFlag is cleared only when
        /// TerminateServer returns nonzero.
        /// </summary>
        private void StopServer()
        {
            int terminateResult;
            if (gServerOnFlag != 0)
            {
                DmsStop();
                terminateResult = TerminateServer();
            }
            else
            {
                if (gServerStartCount <= 0)
                {
                    return;
                }
                terminateResult = TerminateServer();
            }
            if (terminateResult != 0)
            {
                gServerOnFlag = 0;
            }
        }

        public unsafe void RemoveContentsByUpdateID(int updateID)
        {
            ContentDirectoryPresenter_removeContentsByUpdateID(maincdp, updateID);
        }

        public unsafe string GetDMSDeviceID()
        {
            string result;
            // The native ID string is copied into a managed string first, then logged through
            // OutputDebugStringW, and only after that released with free.
            char* deviceID = GetDeviceID();
            result = Marshal.PtrToStringUni((System.IntPtr)(void*)deviceID);

            var debugData = Marshal.StringToHGlobalUni("[DMSWrap] AllShareDMSAgent::GetDMSDeviceID  GetDeviceID: " + result);
            NativeMethods.OutputDebugStringW((char*)debugData.ToPointer());
            Marshal.FreeHGlobal(debugData);
            free(deviceID);

            return result;
        }

        /// <summary>
        /// Returns the directory of the running executable as a native WideString, or null if the
        /// buffer allocation fails.
        /// </summary>
        private static unsafe ATL.WideString* GetAbsPathMA()
        {
            char* str_value;
            void * mem;
            char* pstrThisExepath;
            char* nextSP;
            ATL.WideString* pabsProfileDescFilePath;

            // The 256 bytes hold 128 wide characters, which matches the length passed to
            // GetModuleFileNameW.
            mem = malloc(256u);
            if (mem == null)
            {
                return null;
            }
            pstrThisExepath = (char*)mem;

            GetModuleFileNameW(null, (char*)mem, 128u);
            str_value = NativeMethods.wcschr((char*)mem, '\\');
            if (str_value != null)
            {
                // The loop leaves nextSP on the last backslash; writing a terminator there cuts
                // off the file name. For example, C:\App\dms.exe becomes C:\App. A path with no
                // backslash is left unchanged.
                do
                {
                    nextSP = str_value;
                    str_value = NativeMethods.wcschr(str_value + 1, '\\');
                }
                while (str_value != null);
                if (nextSP != null)
                {
                    *nextSP = '\0';
                }
            }

            ATL.WideString * tempval = (ATL.WideString *)NativeMethods.@new(4u);
            bool constructed = false;
            try
            {
                if (tempval != null) { pabsProfileDescFilePath = NativeMethods.ConstructWideString(tempval, pstrThisExepath); } else { pabsProfileDescFilePath = null; }
                constructed = true;
            }
            finally { if (!constructed) { NativeMethods.delete(tempval); } }
            // The path buffer is freed only after the WideString has been constructed from it.
            free(pstrThisExepath);
            return pabsProfileDescFilePath;
        }

        /// <summary>
        /// Reads a value under DmsRoot. Registry.GetValue returns null when the key is missing and
        /// defaultValue when only the value is missing. Any exception, including an invalid cast
        /// from a non-string value, is caught and yields an empty string.
        /// </summary>
        private string GetValueFromReg(string regKey, string defaultValue)
        {
            string rtnStr = null;
            rtnStr = string.Empty;
            try
            {
                rtnStr = (string)Registry.GetValue(DmsRoot, regKey, defaultValue);
            }
            catch (Exception e)
            {
            }

            return rtnStr;
        }

        public bool IsRunning
        {
            get
            {
                // m_isRunning is static, so every instance reports the same state.
                return m_isRunning;
            }
        }

        /// <summary>
        /// A call with p_Disposing false does nothing; only an explicit Dispose stops the server.
        /// </summary>
        protected virtual void Dispose(bool p_Disposing)
        {
            if (p_Disposing == true)
            {
                this.StopServer();
            }
        }

        public void Dispose()
        {
            // 파괴자에서 코드를 실행합니다.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
