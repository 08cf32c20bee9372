/*
 * Each internal OnX method forwards one server callback to the matching public event, and every
 * other method reads or edits the access list. The dictionary passed to the constructor is kept
 * and used as is, not copied, so the caller and this agent see the same entries. Every access to
 * it locks the dictionary object itself, and anything else touching the same dictionary has to do
 * the same to stay consistent. GetAccessRight is the only method that also reads native state,
 * through the server observer pointer.
 */
using System.Collections.Generic;

namespace AllShareDMSWrap
{
    /// <summary>
    /// Receives the server's callbacks (the observer holds it through a GCHandle) and raises them as
    /// events; it also keeps the access list, keyed by MAC, that the server checks.
    /// </summary>
    public class AllShareDMSEventAgent
    {
        /// <summary>
        /// Either the caller's dictionary or a fresh empty one. Entries are replaced on Allow or
        /// Deny, edited in place by the Update and All methods, and removed by Remove or Clear.
        /// </summary>
        private Dictionary<string, ClientInfo> accessList;

        public AllShareDMSEventAgent(Dictionary<string, ClientInfo> accessDictionary)
        {
            // A null argument yields an empty private list rather than a null field, so the lock
            // statements below never see null.
            accessList = accessDictionary ?? new Dictionary<string, ClientInfo>();
        }

        public event ClientAccessEventHandler ClientAccess;
        public event ClientIPChangedEventHandler ClientIPChanged;
        public event ClientUserAgentChangedEventHandler ClientUserAgentChanged;
        public event ScanStartedEventHandler ScanStarted;
        public event ScanCompletedEventHandler ScanCompleted;
        public event ScanCanceledEventHandler ScanCanceled;
        public event ScanProgressChangedEventHandler ScanProgressChanged;
        public event AutoBackupStartedEventHandler AutoBackupStarted;
        public event AutoBackupCompletedEventHandler AutoBackupCompleted;
        public event AutoBackupCreateObjectEventHandler AutoBackupCreateObject;
        public event AutoBackupHttpPostEventHandler AutoBackupHttpPost;
        public event DownloadStartedEventhandler DownloadStarted;
        public event DownloadCompletedEventHandler DownloadCompleted;
        public event WakeUpStartedEventHandler WakeUpStarted;
        public event HttpGetRequestReceivedEventHandler HttpGetRequestReceived;
        public event HttpGetResponsedEventHandler HttpGetResponsed;
        public event UpnpActionReceivedEventHandler UpnpActionReceived;
        public event UpnpActionResponsedEventHandler UpnpActionResponsed;
        public event SystemOffStartedEventHandler SystemOffStarted;

        // callbacks from the server
        internal void OnClientAccess(string ip, string userAgent, string macAddr)
        {
            // The delegate is copied to a local first, so a subscriber leaving between the null
            // check and the call cannot make the call hit null. The other OnX methods follow the
            // same pattern.
            ClientAccessEventHandler handler = ClientAccess;
            if (handler != null) handler(ip, userAgent, macAddr);
        }

        internal void OnScanStarted(string path)
        {
            ScanStartedEventHandler handler = ScanStarted;
            if (handler != null) handler(path);
        }

        internal void OnScanCompleted(string path)
        {
            ScanCompletedEventHandler handler = ScanCompleted;
            if (handler != null) handler(path);
        }

        internal void OnScanCanceled(string path)
        {
            ScanCanceledEventHandler handler = ScanCanceled;
            if (handler != null) handler(path);
        }

        internal void OnScanProgressChanged()
        {
            ScanProgressChangedEventHandler handler = ScanProgressChanged;
            if (handler != null) handler();
        }

        // access list
        private bool SetAccess(string mac, string ip, string userAgent, bool allowed)
        {
            // The indexer replaces any entry already under this MAC with a new ClientInfo, so a
            // repeated MAC overwrites the earlier IP, user agent and right instead of failing. The
            // method always returns true.
            lock (accessList)
            {
                accessList[mac] = new ClientInfo(mac, ip, userAgent, allowed);
            }
            return true;
        }

        public bool AllowAccess(string mac, string ip, string useragent)
        {
            return SetAccess(mac, ip, useragent, true);
        }

        public bool DenyAccess(string mac, string ip, string useragent)
        {
            return SetAccess(mac, ip, useragent, false);
        }

        public bool AllowAccessAll()
        {
            lock (accessList)
            {
                // Only MACs already in the list change. A device that is not listed still gets the
                // server default in GetAccessRight.
                foreach (ClientInfo client in accessList.Values) client.IsAllowed = true;
            }
            return true;
        }

        public bool DenyAccessAll()
        {
            lock (accessList)
            {
                foreach (ClientInfo client in accessList.Values) client.IsAllowed = false;
            }
            return true;
        }

        public bool RemoveAccessDevice(List<string> macList)
        {
            lock (accessList)
            {
                // Dictionary.Remove ignores MACs that are not present, so unknown entries in the
                // list are skipped quietly.
                foreach (string mac in macList) accessList.Remove(mac);
            }
            return true;
        }

        public bool ClearAccessList()
        {
            lock (accessList)
            {
                accessList.Clear();
            }
            return true;
        }

        /// <summary>
        /// A listed client has its own right; any other gets the server's default right.
        /// </summary>
        public unsafe bool GetAccessRight(string mac)
        {
            // The lock is released before the native observer is read, so the fallback below runs
            // outside it.
            lock (accessList)
            {
                ClientInfo client;
                if (accessList.TryGetValue(mac, out client)) return client.IsAllowed;
            }
            // For example, an unknown MAC with no observer yet gives false, and with an observer
            // whose isAccessAllByDefault is 1 it gives true.
            return NativeMethods.serverObserver != null && NativeMethods.serverObserver->isAccessAllByDefault != 0;
        }

        public Dictionary<string, ClientInfo> GetCurrentAllowedList()
        {
            lock (accessList)
            {
                // The new dictionary has its own keys, but its ClientInfo values are the same
                // objects as in the live list. Later Update or All calls therefore show through
                // the returned copy.
                return new Dictionary<string, ClientInfo>(accessList);
            }
        }

        public bool UpdateIPAddress(string mac, string ip)
        {
            lock (accessList)
            {
                ClientInfo client;
                // An unknown MAC returns false and adds no entry, so only AllowAccess or
                // DenyAccess can create one.
                if (!accessList.TryGetValue(mac, out client)) return false;
                client.IP = ip;
            }
            return true;
        }

        public bool UpdateUserAgent(string mac, string userAgent)
        {
            lock (accessList)
            {
                ClientInfo client;
                if (!accessList.TryGetValue(mac, out client)) return false;
                client.UserAgent = userAgent;
            }
            return true;
        }

        /// <summary>
        /// Tells the server not to turn the PC off after the current backup.
        /// </summary>
        public void CancelSystemOff()
        {
            // The call goes straight to the native library with no access-list lock.
            NativeMethods.Autobackup_cancelSystemOff();
        }
    }
}
