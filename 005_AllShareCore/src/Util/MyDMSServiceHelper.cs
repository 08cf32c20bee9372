/*
 * Wraps the local media server's Windows service, and a remote-client connection to it, in one
 * shared instance. Service control (start, stop, enable, status) goes through a DmsServiceManager.
 * Sharing folders, access lists, server name and scans go through RemoteClient calls, each guarded
 * by a running-service check and a connection check, and each turning a thrown exception into a
 * logged default such as false, an empty string or an empty list. It also holds UI-facing scan and
 * auto-backup state and raises FileScanStateChanged, ScanProgressChanged and the auto-backup
 * events so views can follow it. UpdatingService marks the stretches in which the service is being
 * started, stopped or discovered.
 */
using System;
using System.Collections.Generic;
using Common.Util;
using AllShareCore.Util;
using System.ServiceProcess;
using AllShareCore.Models;
using AllShare;
using System.Collections;
using System.Management;
using AllShareCore.Models.Event;
using AllShareRemote;
using AllShareCore.Remote;

namespace AllShareCore.Util
{
    public class MyDMSServiceHelper
    {
        private static MyDMSServiceHelper instance = null;
        /// <summary>
        /// Lazily creates the single instance; the lock stops two threads that make the first call
        /// together from each building one.
        /// </summary>
        public static MyDMSServiceHelper Instance
        {
            get
            {
                lock (typeof(MyDMSServiceHelper))
                {
                    if (instance == null)
                        instance = new MyDMSServiceHelper();
                    return instance;
                }
            }
        }
        /// <summary>
        /// Connection used by every remote call below; IsRemoteClientConnected checks it and
        /// re-establishes it under xlock.
        /// </summary>
        private RemoteClient RemoteClientObj = new RemoteClient();
        private DmsServiceManager dmsServiceManager = new DmsServiceManager();
        
        /// <summary>
        /// Serializes connection checks and reconnect attempts in IsRemoteClientConnected.
        /// </summary>
        private Object xlock = new Object();

        /// <summary>
        /// Snapshot of the server's system update ID taken by CancelScan; GetSystemUpdateID falls
        /// back to it whenever the server cannot be asked.
        /// </summary>
        public int LastSystemUpdateID
        {
            get;
            set;
        }
        /// <summary>
        /// Kind of scan last requested by ScanSharingFolder or ScanAllFolders; it is reset to NONE
        /// when IsFileScanCompleted becomes true.
        /// </summary>
        public EScanEventType ScanEventType = EScanEventType.NONE;
        /// <summary>
        /// Set by OnScanStarted and OnScanCompleted; IsOnScanning reports it only while the service
        /// runs and the client is connected.
        /// </summary>
        private bool isOnScan = false;
        public void OnScanStarted()
        {
            isOnScan = true;
        }
        public void OnScanCompleted()
        {
            isOnScan = false;
        }
        /// <summary>
        /// Starts true, so ScanProgressCount ignores values until a scan is marked as in progress.
        /// </summary>
        private bool isFileScanCompleted = true;
        
        
        public bool IsFileScanCompleted
        {
            get
            {
                return this.isFileScanCompleted;
            }
            set
            {
                this.isFileScanCompleted = value;
                // While a scan is in progress the status bar shows the update-share-contents
                // message. When it completes, the text is cleared and ScanEventType is reset.
                // Subscribers are notified in both cases, even when the value did not change.
                if (this.isFileScanCompleted == false)
                {
                    ContentsMainModel.Instance.StatusDisplayText = Common.Resources.Res.ASH_Popup_UpdateShareContents;
                }
                else
                {
                    ContentsMainModel.Instance.StatusDisplayText = string.Empty;
                    ScanEventType = EScanEventType.NONE;
                }
                if(FileScanStateChanged != null)
                    FileScanStateChanged(this, "IsFileScanCompleted");
            }
        }

        public BottomStatusBarEventType autoBackupState = BottomStatusBarEventType.None;
        public String AutoBackupDeviceName = string.Empty;
        public String LastAddedFolderName = string.Empty;

        public void OnAutoBackupStateChanged(BottomStatusBarEventType state, string deviceName)
        {
            this.AutoBackupDeviceName = deviceName;
            // Stores the name first so the event raised by the overload below carries it.
            OnAutoBackupStateChanged(state);
        }

        public void OnAutoBackupStateChanged(BottomStatusBarEventType state)
        {
            // A started state keeps the device name, so the matching completed or failed event
            // reports the same device; those two clear the name afterwards. Any other state is
            // ignored.
            switch (state)
            {
                case BottomStatusBarEventType.OnAutoBackupStarted:
                    if (AutoBackupStarted != null)
                        AutoBackupStarted(this, this.AutoBackupDeviceName);
                    break;
                case BottomStatusBarEventType.OnAutoBackupCompleted:
                    if (AutoBackupCompleted != null)
                        AutoBackupCompleted(this, this.AutoBackupDeviceName);
                    this.AutoBackupDeviceName = string.Empty;
                    break;
                case BottomStatusBarEventType.OnAutoBackupFailed:
                    if (AutoBackupFailed != null)
                        AutoBackupFailed(this, this.AutoBackupDeviceName);
                    this.AutoBackupDeviceName = string.Empty;
                    break;
            }

        }

        /// <summary>
        /// Signature shared by every notification here; the second argument is the changed property
        /// or a tag such as ServiceStarted, ServiceStopped or Discovering.
        /// </summary>
        public delegate void OnPropertyChanged(object sender, string PropertyName);

        public event OnPropertyChanged FileScanStateChanged;
        public event OnPropertyChanged AutoBackupStarted;
        public event OnPropertyChanged AutoBackupCompleted;
        public event OnPropertyChanged AutoBackupFailed;

        private int scanProgressCount = 0; // ScanProgressCount
        public event OnPropertyChanged ScanProgressChanged;

        private bool hasScanprogressCount = false;
        public int ScanProgressCount
        {
            get { return scanProgressCount; }
            set
            {
                // Values set while no scan is in progress are dropped without an event. For
                // example, after a scan completes, setting 40 leaves the previous count and stays
                // silent.
                if (isFileScanCompleted == false)
                {
                    this.scanProgressCount = value;
                    if (this.ScanProgressChanged != null)
                        this.ScanProgressChanged(this, "ScanProgressCount");//이벤트 발생.                                
                }
            }
        }
        public bool HasScanProgressCount
        {
            get { return hasScanprogressCount; }
            // Unlike ScanProgressCount, this always stores the value and notifies, on the same
            // ScanProgressChanged event but with a different property name.
            set
            {

                hasScanprogressCount = value;
                if (this.ScanProgressChanged != null)
                    this.ScanProgressChanged(this, "HasScanProgressCount");//이벤트 발생.                                

            }
        }

        #region Public
		public string GetUDN()
		{
			// Returns whatever the manager currently holds without checking the service; UpdateUDN
			// refreshes it only while the service runs.
			return dmsServiceManager.UDN;
		}

        /// <summary>
        /// When the service is not running, the stored UDN is left as it was.
        /// </summary>
        public void UpdateUDN()
        {
            if(IsDMSServiceRunning())
                dmsServiceManager.UpdateUDN();
        }

		public bool IsDMSDisabled()
		{
			return dmsServiceManager.IsDisabled();
		}

		/// <summary>
		/// Passes straight to the service manager, with no running or connection check, since it
		/// acts on the service itself.
		/// </summary>
		public void EnableDMS()
		{
			dmsServiceManager.EnableService();
		}
        public bool StartService(int timeout)
        {
            // When the service is not yet running, listeners see ServiceStarted twice: first with
            // UpdatingService true, before the start attempt, then with it false. If the service
            // already runs there is no first event, and the second fires only if the flag was
            // already set elsewhere, for example by DiscoveringMyDMS.
            if (dmsServiceManager.getServiceStatus() != ServiceControllerStatus.Running)
            {
                UpdatingService = true;
                if(FileScanStateChanged != null)
                    FileScanStateChanged(this, "ServiceStarted");
            }
            // The start result within the given timeout is returned unchanged and does not affect
            // the flag reset below.
            bool req = dmsServiceManager.startService(timeout);
            if (UpdatingService)
            {
                UpdatingService = false;
                if (FileScanStateChanged != null)
                    FileScanStateChanged(this, "ServiceStarted");
            }
            return req;
        }
        public bool StopService(int timeout)
        {
            // Same bracketing as StartService with ServiceStopped, except that the flag is cleared
            // and the event raised again only when stopping fails; after a successful stop
            // UpdatingService stays true until another call clears it.
            if(dmsServiceManager.getServiceStatus() != ServiceControllerStatus.Stopped)
            {
                UpdatingService = true;
                if (FileScanStateChanged != null)
                    FileScanStateChanged(this, "ServiceStopped");
            }
            bool req = dmsServiceManager.stopService(timeout);
            if (req == false && UpdatingService)
            {
                UpdatingService = false;
                if (FileScanStateChanged != null)
                    FileScanStateChanged(this, "ServiceStopped");
            }
            return req;
        }

        /// <summary>
        /// Set and cleared by StartService, StopService and DiscoveringMyDMS around the
        /// FileScanStateChanged events they raise.
        /// </summary>
        public bool UpdatingService = false;

        public string GetServiceName()
        {
            return dmsServiceManager.ServiceName;
        }
        #endregion

        public void DiscoveringMyDMS(bool on)
        {
            // Both directions raise the same Discovering tag, so a listener can tell start from
            // end only by reading UpdatingService.
            if (on)
            {
                UpdatingService = true;
                if (FileScanStateChanged != null)
                    FileScanStateChanged(this, "Discovering");
            }
            else
            {
                UpdatingService = false;
                if (FileScanStateChanged != null)
                    FileScanStateChanged(this, "Discovering");
            }
        }

        public bool IsDMSServiceStarting()
        {
            // A start still in progress counts as starting, unlike IsDMSServiceRunning, which
            // needs Running; any other status logs a line and returns false.
            if (dmsServiceManager.getServiceStatus() == ServiceControllerStatus.Running || dmsServiceManager.getServiceStatus() == ServiceControllerStatus.StartPending)
                return true;

            Common.Util.AllShareLogger.OutputDebugString("DMSService is not running");
            return false;
        }

        public bool IsDMSServiceRunning()
        {
            // Guard in front of every remote call; each false result writes a log line, so calls
            // made while the service is down each log once.
            if (dmsServiceManager.getServiceStatus() == ServiceControllerStatus.Running)
                return true;
            
            Common.Util.AllShareLogger.OutputDebugString("DMSService is not running");
            return false;
        }

        public bool IsRemoteClientConnected()
        {
            // Held across the check and the reconnect so that two threads cannot reconnect at
            // once.
            lock (xlock)
            {
                if (RemoteClientObj.IsConnected == true)
                    return true;
                
                AllShareLogger.OutputDebugString("DMSRemoteAgent is not connected");

                try
                {
					// When not connected, the result of the reconnect attempt becomes the answer,
					// and an exception counts as not connected.
					return RemoteClientObj.GetOjbect();
                }
                catch (Exception ex)
                {
                    AllShareLogger.OutputDebugString("Error " + ex.ToString());
                    return false;
                }
            }
        }


        /// <summary>
        /// Resolves a content URI to a file path on this machine through the server; returns an
        /// empty string when the guard fails, the tail is not a number or the call throws.
        /// </summary>
        public string GetLocalFilePath(string uri)
        {
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    // Keeps only the text after the last slash and treats it as the object ID:
                    // ".../item/42" gives "42" and ID 42. With no slash, LastIndexOf returns -1,
                    // nothing is removed and the whole string is parsed; a non-numeric tail falls
                    // through to the empty result.
                    string converted = uri.Remove(0, uri.LastIndexOf('/') + 1);
                    int id = 0;
                    if (int.TryParse(converted, out id))
                        return RemoteClientObj.GetLocalFilePath(id);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error " + e.ToString());
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        public string GetLocalPathByObjectID(string folderID)
        {
            string folderPath = string.Empty;
            // The path stays empty when the service or connection check fails, as it does on an
            // exception.
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    folderPath = RemoteClientObj.GetLocalFilePathByObjID(folderID);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error " + e.ToString());
                    return string.Empty;
                }
            }
            return folderPath;
        }

        /// <summary>
        /// Forwards the flag to the server; nothing is sent when the guard fails, and exceptions
        /// are only logged.
        /// </summary>
        public void SetDefaultAccessRight(bool right)
        {
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    RemoteClientObj.SetDefaultAccessRight(right);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                }
            }
        }

        public bool GetDefaultAccessRight()
        {
            // A stopped service, a lost connection and a failed call all give false, so callers
            // cannot tell these apart from a real false setting.
            bool right = false;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    right = RemoteClientObj.GetDefaultAccessRight();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return right;
        }

        #region UI Layer에서 구현
        public string GetAudioFolder()
        {
            string audioFolder = "";
            // Same guard and fallback as the other getters: an empty string when the service is
            // down, the client is not connected or the call throws.
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    audioFolder = RemoteClientObj.GetAudioFolder(); ;
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error " + e.ToString());
                    return string.Empty;
                }
            }
            else
                return string.Empty;

            return audioFolder;
        }

        public string GetVideoFolder()
        {
            string videoFolder = "";
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    videoFolder = RemoteClientObj.GetVideoFolder(); 
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return string.Empty;
                }
            }
            else
                return string.Empty;

            return videoFolder;
        }

        public string GetImageFolder()
        {
            string imageFoler = "";
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    imageFoler = RemoteClientObj.GetImageFolder();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return string.Empty;
                }
            }
            else
                return string.Empty;

            return imageFoler;
        }

        public void SetAudioFolder(string folder)
        {
            // Setters report nothing: if the guard fails the folder is silently not sent, and
            // exceptions are only logged.
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    RemoteClientObj.SetAudioFolder(folder);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                }
            }
        }

        public void SetVideoFolder(string folder)
        {
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    RemoteClientObj.SetVideoFolder(folder);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                }
            }
        }

        public void SetImageFolder(string folder)
        {
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    RemoteClientObj.SetImageFolder(folder);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                }
            }
        }

        public ArrayList GetDeviceList()
        {
            ArrayList deviceList;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    // List calls go through the client's msg object; the failure paths return a
                    // new empty ArrayList rather than null.
                    deviceList = RemoteClientObj.msg.GetDeviceList();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return new ArrayList();
                }
            }
            else
                return new ArrayList();

            return deviceList;
        }

        /// <summary>
        /// Forwards the device object unchanged and returns the server's result, or false if the
        /// guard fails or the call throws.
        /// </summary>
        public bool AllowDevice(Object device)
        {
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    res = RemoteClientObj.msg.AllowDevice(device);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        /// <summary>
        /// Acts on all devices in one server call; returns false on a failed guard or an exception.
        /// </summary>
        public bool AllowAllDevice()
        {
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    res = RemoteClientObj.msg.AllowAllDevice();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        public bool DenyDevice(Object device)
        {
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    res = RemoteClientObj.msg.DenyDevice(device);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        public bool DenyAllDevice()
        {
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    res = RemoteClientObj.msg.DenyAllDevice();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        public bool ClearAccessList()
        {
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    res = RemoteClientObj.msg.ClearAccessList();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        public bool RemoveDeviceFromAccessList(ArrayList deviceMAC)
        {
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    res = RemoteClientObj.msg.RemoveDeviceFromAccessList(deviceMAC);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        /// <summary>
        /// Gives no result, and the call is skipped when the guard fails.
        /// </summary>
        public void SendAlive()
        {
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    RemoteClientObj.msg.SendAlive();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Forwards the MAC unchanged; errors are logged and otherwise ignored.
        /// </summary>
        internal void SendDeny(string macAddress)
        {
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    RemoteClientObj.msg.SendDeny(macAddress);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Returns string.Empty both when the name cannot be read and when the server itself
        /// returns an empty one.
        /// </summary>
        public string GetServerName()
        {
            string serverName;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    serverName = RemoteClientObj.GetServerName();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return string.Empty;
                }
            }
            else
                return string.Empty;

            return serverName;
        }

        /// <summary>
        /// Logs before the remote call, so the attempt is recorded even if the call then throws.
        /// </summary>
        public bool SetServerName(string serverName)
        {
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    AllShareLogger.OutputDebugString("MyDMSServiceHelper.SetServerName()");
                    res = RemoteClientObj.msg.SetServerName(serverName);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        public ArrayList GetSharingFolderList()
        {
            ArrayList sharingFolderList;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    sharingFolderList = RemoteClientObj.msg.GetSharingFolderList();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return new ArrayList();
                }
            }
            else
                return new ArrayList();

            return sharingFolderList;
        }

        /// <summary>
        /// Logs the path before the guard, so every request is recorded even while the service is
        /// down.
        /// </summary>
        public bool AddSharingFolder(string path)
        {
            AllShareLogger.OutputDebugString("[MyDMSServiceHelper] AddSharingFolder : "+path);
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    res = RemoteClientObj.msg.AddSharingFolder(path);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        public bool RemoveSharingFolder(string path)
        {
            // Logged before the guard, as in AddSharingFolder.
            AllShareLogger.OutputDebugString("[MyDMSServiceHelper] RemoveSharingFolder : " + path);
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    res = RemoteClientObj.msg.RemoveSharingFolder(path);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        public bool IsOnScanning()
        {
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    // Reports the locally tracked isOnScan flag rather than a value asked from the
                    // server; the guard still makes it false while the service is down or
                    // unreachable.
                    AllShareLogger.OutputDebugString("Value for isOnScan: " + isOnScan.ToString());
                    res = isOnScan;
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        public bool ScanSharingFolder(string folder, EScanEventType scanType)
        {
            // Recorded before the guard, so the scan type is kept even when the request is never
            // sent.
            ScanEventType = scanType;
            bool res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    res = RemoteClientObj.msg.ScanSharingFolder(folder);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            else
                return false;

            return res;
        }

        public void ScanAllFolders(EScanEventType scanType)
        {
            // As in ScanSharingFolder, the scan type is stored first; there is no result, so a
            // skipped or failed request shows only in the log.
            ScanEventType = scanType;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    RemoteClientObj.msg.ScanAllFolders();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                }
            }
        }

        public bool CancelScan()
        {
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    // Order matters here. The update ID is captured before scanning stops.
                    // IsFileScanCompleted is set false before the stop request, which shows the
                    // updating message and lets ScanProgressCount accept values during the cancel.
                    LastSystemUpdateID = RemoteClientObj.msg.GetSUID();
                    IsFileScanCompleted = false;
                    RemoteClientObj.msg.StopScanning();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    return false;
                }
            }
            return false;
        }

        public void RemoveContentsByUpdateID(int systemUpdateID)
        {
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    // Forwards the ID unchanged; nothing happens when the guard fails.
                    RemoteClientObj.msg.RemoveContentsByUpdateID(systemUpdateID);
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                }
            }
        }

        public int GetSystemUpdateID()
        {
            int res;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    res = RemoteClientObj.msg.GetSUID();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    // Falls back to LastSystemUpdateID, which keeps its default of 0 until
                    // something, such as CancelScan, assigns it.
                    return LastSystemUpdateID;
                }
            }
            else
                return LastSystemUpdateID;

            return res;
        }

        public string GetDeviceID()
        {
            string deviceID;
            if (IsDMSServiceRunning() && IsRemoteClientConnected())
            {
                try
                {
                    deviceID = RemoteClientObj.msg.GetDeviceID();
                }
                catch (System.Exception e)
                {
                    AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
                    // An empty string stands for both a failed guard and a thrown call.
                    return "";
                }
            }
            else
                return "";

            return deviceID;
        }           
        #endregion
    }

}
