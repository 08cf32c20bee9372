/*
 * Receives scan, client-access and auto-backup callbacks from the media-server side and applies
 * them to shared singleton models such as MyDMSServiceHelper, ContentsMainModel and
 * PlayerMainModel. Changes to properties bound to the UI are queued onto the WPF UI thread with
 * Application.Current.Dispatcher.BeginInvoke, so every handler returns without waiting for the UI.
 * Scan start, progress and completion run on the calling thread. Client-access, backup and
 * scan-cancel callbacks each start a background thread that parses the event before queuing work
 * for the UI. A scan start resets progress state and clears the folder tree, and each progress
 * event raises the count. Completion rebuilds the library or rediscovers the server, and
 * cancellation rolls back pending shared-folder changes. Exceptions are logged through
 * AllShareLogger and are not rethrown.
 */
namespace AllShare.Remote
{
    using UI.Dialogs;
    using UI.ViewUtil;
    using AllShare.ViewModel;
    using AllShareContents.View.Popup;
    using AllShareCore.Models;
    using AllShareCore.Models.Setting;
    using AllShareCore.Models.Transfer;
    using AllShareCore.Util;
    using AllShareCore.Util.XMLDataConverter;
    using Common.Resources;
    using Common.Util;
    using AllShareRemote;
    using AllShareRemote.Message;
    using AllShareRemote.RemoteObjects;
    using System;
    using System.Collections;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Web;
    using System.Windows.Threading;
    using System.Linq;

    /// <summary>
    /// Auto Backup Event를 UI 쓰레드에서 처리하기 위한 클래스
    /// </summary>
    internal class AllShareUIEventMessage : AllShareUIRemoteObject
    {
        // ..... [BEGIN] Now AllShare UI Thread CallBack .....
        //
        // AllShare UI Thread와 Main Thread를
        // 분리하기 위하여 UI Thread에서 실행되는 함수는 아래 format을 유지하여야한다.
        private static System.Action ac;
        private static System.Action ad;
        private static System.Action ae;
        private static System.Action af;
        
        /// <summary>
        /// DMS Thread Start를 UI Thread에 알려준다.
        /// </summary>
        /// <param name="arg">The argument.</param>
        public override void OnScanStarted(string arg)
        {
            // Runs the handler directly on the calling thread; no new thread is started.
            OnScanStartedThreadProc(arg);
        }

        /// <summary>
        /// Notifies the helper first, then records a baseline update ID and marks the library
        /// unscanned. It then queues the progress reset for the UI and finally clears the folder
        /// tree, except for RefreshSelectedFolder scans.
        /// </summary>
        private void OnScanStartedThreadProc(object arg)
        {
            try
            {
                MyDMSServiceHelper.Instance.OnScanStarted();
                AllShareLogger.OutputDebugString("[DMS UI] ScanStarted message received");

                // The SystemUpdateID taken at scan start is stored as LastSystemUpdateID, which
                // DMSCancelThreadProc reads back if the scan is cancelled.
                MyDMSServiceHelper.Instance.LastSystemUpdateID = MyDMSServiceHelper.Instance.GetSystemUpdateID();
                // Stays false until the completion handler sets it, which it does directly when
                // there is no managed local server or the scan was a folder add.
                ContentsMainModel.Instance.ManagedDMSListM.MyDMSFolderScanned = false;
                // The lambda reads ScanEventType when the dispatcher runs it, not when it is
                // queued, so it sees whatever type is current at that moment.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (System.Action)(() =>
                {
                    // A RefreshSelectedFolder scan leaves the progress state alone, so the UI
                    // keeps showing the previous completed state.
                    if (MyDMSServiceHelper.Instance.ScanEventType != EScanEventType.RefreshSelectedFolder)
                    {
                        MyDMSServiceHelper.Instance.IsFileScanCompleted = false;
                        // A folder-add scan (also the public-folder selection) shows no running count; every other scan
                        // type does, and the count always restarts from zero.
                        if (MyDMSServiceHelper.Instance.ScanEventType == EScanEventType.RefreshAll_ByFolderAdd)
                        {
                            MyDMSServiceHelper.Instance.HasScanProgressCount = false;
                        }
                        else
                        {
                            MyDMSServiceHelper.Instance.HasScanProgressCount = true;
                        }

                        // The count restarts at zero here, and OnScanProgressChanged adds one per
                        // event; after three progress events the UI shows 3.
                        MyDMSServiceHelper.Instance.ScanProgressCount = 0;
                    }
                }));

                MyPCDMSElementModel myPCDMS = ContentsMainModel.Instance.MyPCDMSModel;
                if (myPCDMS != null)
                {
                    if (myPCDMS.SelectedFolder != null)
                    {
                        // The selected folder's ID is saved before ClearFolders empties the tree,
                        // so it is still known after the tree is rebuilt.
                        myPCDMS.LastSelectedFolderID = myPCDMS.SelectedFolder.FolderID;
                    }

                    // The folder tree is emptied only for scans that rebuild it;
                    // RefreshSelectedFolder keeps the existing tree and refreshes it on
                    // completion.
                    if (MyDMSServiceHelper.Instance.ScanEventType != EScanEventType.RefreshSelectedFolder)
                    {
                        try
                        {
                            // An exception from ClearFolders is swallowed, so the browse status
                            // below is still set.
                            myPCDMS.ClearFolders();
                        }
                        catch
                        {
                        }

                        myPCDMS.DeviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is only logged; the caller never sees an exception from a scan
                // start.
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        /// <summary>
        /// DMS Thread 종료를 Main Thread에 알려준다.
        /// </summary>
        /// <param name="arg">The argument.</param>
        public override void OnScanCompleted(string arg)
        {
            // Runs the completion handler directly on the calling thread.
            OnScanCompletedThreadProc(arg);
        }

        private void OnScanCompletedThreadProc(object arg)
        {
            try
            {
                MyDMSServiceHelper.Instance.OnScanCompleted();
                // The event type is read once and used for every branch below, so a type change
                // during the handler does not split its behaviour.
                EScanEventType oldScanEventType = MyDMSServiceHelper.Instance.ScanEventType;
                AllShareLogger.OutputDebugString("[DMS UI] ScanCompleted message received (EventType: " + MyDMSServiceHelper.Instance.ScanEventType.ToString() + ")");

                // The share-folder-changed flag is cleared once the scan that followed the change
                // has finished.
                if (PlayerMainModel.Instance.SettingInfo.Share.IsShareFolderChanged == true)
                {
                    PlayerMainModel.Instance.SettingInfo.Share.IsShareFolderChanged = false;
                }

                // RefreshSelectedFolder refreshes only the selected folder, and only while the
                // share-folder list is shown. The three RefreshAll types clear the tree and browse
                // from the root again. Any other type does nothing here.
                switch (oldScanEventType)
                {
                    case EScanEventType.RefreshSelectedFolder:
                        if (ContentsMainModel.Instance.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
                        {
                            FolderElementModel folder = ContentsMainModel.Instance.MyPCDMSModel.SelectedFolder;
                            if (folder != null) folder.RefreshFolder();
                        }

                        break;

                    case EScanEventType.RefreshAll_ByFolderAdd:
                    case EScanEventType.RefreshAll_ByFolderRemove:
                    case EScanEventType.RefreshAll_ByFolderUpdate:
                        MyPCDMSElementModel myPCDMS = ContentsMainModel.Instance.MyPCDMSModel;
                        if (myPCDMS != null)
                        {
                            try
                            {
                                myPCDMS.ClearFolders();
                            }
                            catch
                            {
                            }

                            myPCDMS.DeviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
                            // Browsing restarts from the root after the tree is cleared, so the
                            // view reflects the new set of shared folders.
                            myPCDMS.BrowseRootPath();
                        }

                        break;
                }

                // After a folder add (also the public-folder selection), the local media server is
                // discovered again instead of being rebuilt below.
                if (oldScanEventType == EScanEventType.RefreshAll_ByFolderAdd)
                {
                    // Rediscovery is started with true for a folder add; the library rebuild below
                    // is skipped in that case.
                    MyDMSServiceHelper.Instance.DiscoveringMyDMS(true);
                }

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (System.Action)(() =>
                {
                    // Once this runs on the UI thread, OnScanProgressChanged stops queueing
                    // increments.
                    MyDMSServiceHelper.Instance.IsFileScanCompleted = true;
                }));

                MainLibraryDMSElement myDMS = ContentsMainModel.Instance.ManagedDMSListM.GetManagedLocalDMS();
                // With no managed local server, or for the folder-add scan that triggers
                // rediscovery above, the library is marked as scanned without a rebuild.
                if (myDMS == null || oldScanEventType == EScanEventType.RefreshAll_ByFolderAdd)
                {
                    ContentsMainModel.Instance.ManagedDMSListM.MyDMSFolderScanned = true;
                    AllShareLogger.OutputDebugString("[LIBRARY BUILD ERROR] Can't start RebuildDMS");
                }
                else
                {
                    // The rebuild is given the server's own SystemUpdateID, with false as the last
                    // argument.
                    ContentsMainModel.Instance.ManagedDMSListM.RebuildDMS(myDMS, myDMS.SystemUpdateID, false);
                }

                // Removed-folder checks are skipped for RefreshSelectedFolder, matching the
                // scan start, which also left that case alone.
                if (oldScanEventType != EScanEventType.RefreshSelectedFolder)
                {
                    PlayerMainModel.Instance.SettingInfo.Share.CheckRemovedFolders();
                }

                // The folder updating thread starts after every completion, whatever the scan
                // type.
                PlayerMainModel.Instance.SettingInfo.StartFolderUpdatingThread();
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        /// <summary>
        /// DMS thread에 변화가 있을 경우 UI Thread에 알려준다.
        /// </summary>
        public override void OnScanProgressChanged()
        {
            // Runs directly on the calling thread.
            OnScanProgressChangedThreadProc();
        }

        private void OnScanProgressChangedThreadProc()
        {
            try
            {
                // The completed flag is checked on this thread while the increment runs later on
                // the UI thread. Events that arrive before completion is applied can still raise
                // the count.
                if (MyDMSServiceHelper.Instance.IsFileScanCompleted == false)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        MyDMSServiceHelper.Instance.ScanProgressCount++;
                    }));
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        /// <summary>
        /// DMS thread에 접근한 Client에 대해서 UI Thread에 알려준다.
        /// </summary>
        public override void OnClientAccess(string ip, string userAgent, string mac)
        {
            // The values are wrapped in a ClientAccessInfo and handled on a background thread so
            // the caller returns at once. A background thread does not keep the process alive at
            // exit.
            try
            {
                ClientAccessInfo ci = new ClientAccessInfo(ip, userAgent, mac);
                Thread thread = new Thread(OnClientAccessedThreadProc);
                thread.IsBackground = true;
                thread.Start(ci);
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        private void OnClientAccessedThreadProc(object obj)
        {
            try
            {
                // An argument that is not a ClientAccessInfo is ignored.
                ClientAccessInfo ci = obj as ClientAccessInfo;
                if (ci == null)
                {
                    return;
                }

                try
                {
                    // Locking the remote device list serializes concurrent access handlers against
                    // each other and against other code that locks the same list.
                    lock (PlayerMainModel.Instance.SettingInfo.Remote.RemoteDeviceList)
                    {
                        // Devices are looked up by MAC address; -1 means the device is not yet in
                        // the list.
                        int index = PlayerMainModel.Instance.SettingInfo.Remote.ExistsAtRemoteDeviceList(ci.mac);
                        if (index == -1)
                        {
                            // An entry for this MAC in the previous-device list is removed before
                            // the device is added as new.
                            PlayerMainModel.Instance.SettingInfo.Remote.RemoveFromPrevRemoteDeviceList(ci.mac);

                            RemoteDeviceModel remoteDevice = new RemoteDeviceModel();
                            remoteDevice.IsNew = true;
                            remoteDevice.IPAddr = ci.ip;
                            // New devices start not allowed and marked IsNew. Their friendly name
                            // is the raw user agent until CheckFriendlyName adjusts it.
                            remoteDevice.IsAllow = false;
                            remoteDevice.FriendlyName = ci.userAgent;
                            remoteDevice.DeviceUDN = "UDN";
                            remoteDevice.MACAddr = ci.mac;
                            remoteDevice.UserAgent = ci.userAgent;

                            PlayerMainModel.Instance.SettingInfo.Remote.CheckFriendlyName(remoteDevice);
                            PlayerMainModel.Instance.SettingInfo.Remote.AddRemoteDevice(remoteDevice);
                            // The notice popup opens only when new devices are not allowed by
                            // default.
                            if (PlayerMainModel.Instance.SettingInfo.Remote.IsDefalutAccessAllow == false)
                            {
                                AllShareLogger.OutputDebugString("#### Try To Open AccessSettingPopup 1" + remoteDevice.FriendlyName + ", " + remoteDevice.IPAddr);
                                OpenAccessSettingPopup(remoteDevice);
                            }
                        }
                        else
                        {
                            RemoteDeviceModel remoteDevice = PlayerMainModel.Instance.SettingInfo.Remote.GetRemoteDevice(index);
                            // A known device always takes the latest IP address, even when its
                            // name is left unchanged below.
                            remoteDevice.IPAddr = ci.ip;
                            // Only a non-empty user agent that does not contain "unknown" in any
                            // letter case can change the stored name.
                            if (remoteDevice != null && !string.IsNullOrEmpty(ci.userAgent) && !ci.userAgent.ToLower().Contains("unknown"))
                            {
                                string deviceName = Common.Util.DeviceNameExtractor.GetDeviceNameFromUserAgent(ci.userAgent);
                                // When the name extracted from the user agent differs from the
                                // stored one and the agent contains "SEC_HHP_", the stored name
                                // becomes the full user agent rather than the extracted name.
                                if (!remoteDevice.FriendlyName.Equals(deviceName))
                                {
                                    if (ci.userAgent.Contains("SEC_HHP_"))
                                    {
                                        remoteDevice.FriendlyName = ci.userAgent;
                                        // For a known device, the popup opens only if default
                                        // access is off and this device has not been allowed.
                                        if ((PlayerMainModel.Instance.SettingInfo.Remote.IsDefalutAccessAllow == false) && (remoteDevice.IsAllow == false))
                                        {
                                            AllShareLogger.OutputDebugString("#### Try To Open AccessSettingPopup 2" + remoteDevice.FriendlyName + ", " + remoteDevice.IPAddr);
                                            OpenAccessSettingPopup(remoteDevice);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors inside the lock are logged here; the lock is released as the block
                    // exits.
                    AllShareLogger.OutputDebugString(e.ToString());
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        /// <summary>
        /// Everything runs later on the UI thread, so the calling thread and its list lock are not
        /// held while the dialog is open.
        /// </summary>
        private void OpenAccessSettingPopup(RemoteDeviceModel remoteDevice)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (System.Action)(() =>
            {
                // While the connect wizard option is on, the popup is suppressed if the wizard is
                // running, or if it has never run and is set to start automatically.
                if (RegistryManager.IsConnectWizardOn == true)
                {
                    if (((bool)Application.Current.MainWindow.GetValue(DependencyProperties.IsDeviceConnectionWizardRunning) == true)
                            || (((bool)Application.Current.MainWindow.GetValue(DependencyProperties.IsDeviceConnectionWizardRunOnceOrMore) == false)
                                    && (RegistryManager.IsExecuteWizardAutomatically == true)))
                    {
                        return;
                    }
                }

                // IsAllow is checked again on the UI thread, because the device may have been
                // allowed after this call was queued.
                if (remoteDevice.IsAllow == true)
                {
                    return;
                }

                // The key is the friendly name followed directly by the IP text, with no
                // separator. CheckAndAddPopupList returns false when that key is already listed,
                // so the same device does not get a second popup while one is open.
                string isItPoppedup = remoteDevice.FriendlyName + remoteDevice.IPAddr.ToString();
                bool popupAddResult = remoteDevice.CheckAndAddPopupList(isItPoppedup);
                if (popupAddResult == false)
                {
                    return;
                }

                AllShareLogger.OutputDebugString("#### OpenAccessSettingPopup" + remoteDevice.FriendlyName + ", " + remoteDevice.IPAddr);
                ModalWindowFrame frame = new ModalWindowFrame(POPUPTYPE.SHARING_SETTING_NOTICE, new SharingSettingNoticePopupViewModel(remoteDevice), new SharingSettingNoticePopup());
                // ShowDialog blocks this dispatcher callback until the user closes the popup. The
                // key is then removed, so a later access can show the popup again.
                frame.ShowDialog();
                remoteDevice.RemovePopupUserAgent(isItPoppedup);
            }));
        }

        /// <summary>
        /// 다른 앱이 백업을 끝냈다는 이벤트를 받으면 해당 폴더를 다시 스캔하도록 표시한다.
        /// </summary>
        public override void OnBackupCompletedByOtherApp(AutoBackupCompletedByOtherAppEvent e)
        {
            try
            {
                // The event is handled on a background thread so the caller is not held up by
                // directory checks.
                Thread backupThread = new Thread(OnBackupCompletedByOtherAppThreadProc);
                backupThread.IsBackground = true;
                backupThread.Start(e);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        private void OnBackupCompletedByOtherAppThreadProc(object arg)
        {
            try
            {
                AutoBackupCompletedByOtherAppEvent e = arg as AutoBackupCompletedByOtherAppEvent;
                if (e != null)
                {
                    AllShareLogger.OutputDebugString("<< AutoBackup Completed By AutoBackupModule (Imaging사) >>");

                    foreach (string folderPath in e.BackupFolders)
                    {
                        // Folders that no longer exist on disk are skipped.
                        if (Directory.Exists(folderPath))
                        {
                            MyPCDMSElementModel myPCDMS = ContentsMainModel.Instance.MyPCDMSModel;
                            if (myPCDMS != null)
                            {
                                FolderElementModel folder = myPCDMS.GetFolderByPath(folderPath);
                                if (folder != null)
                                {
                                    // This only marks the folder as needing a scan; no scan is
                                    // started here.
                                    folder.IsScanRequired = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Auto Backup Module로 부터 백업이 끝났다고 이벤트를 받으면 백업 상태를 갱신한다.
        /// </summary>
        public override void OnBackupCompleted(AutoBackupCompletedEvent e)
        {
            try
            {
                Thread backupThread = new Thread(OnBackupCompletedThreadProc);
                backupThread.IsBackground = true;
                backupThread.Start(e);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Runs on the background thread started by OnBackupCompleted, and calls the helper from
        /// that thread rather than through the dispatcher.
        /// </summary>
        private void OnBackupCompletedThreadProc(object arg)
        {
            try
            {
                AutoBackupCompletedEvent e = arg as AutoBackupCompletedEvent;
                if (e != null)
                {
                    // 오토백업 복원소스 세팅.
                    ContentsMainModel.Instance.AutoBackupList.ResetPreviousList();

                    // ErrorCode 0 (what the media server sends for a finished backup) is reported as
                    // completed, any other code as failed.
                    if (e.ErrorCode == 0)
                    {
                        MyDMSServiceHelper.Instance.OnAutoBackupStateChanged(BottomStatusBarEventType.OnAutoBackupCompleted);
                    }
                    else
                    {
                        MyDMSServiceHelper.Instance.OnAutoBackupStateChanged(BottomStatusBarEventType.OnAutoBackupFailed);
                    }

                    // Logged after the status update, whichever result the error code gave.
                    AllShareLogger.OutputDebugString("<< AutoBackup Completed UI>>");
                }
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Auto Backup Module로 부터 백업이 시작되었다고 이벤트를 받으면 UI Thread에서 백업 목록을 갱신한다.
        /// </summary>
        public override void OnBackupStarted(AutoBackupStartedEvent e)
        {
            try
            {
                Thread backupThread = new Thread(OnBackupStartedThreadProc);
                backupThread.IsBackground = true;
                backupThread.Start(e);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        private void OnBackupStartedThreadProc(object arg)
        {
            try
            {
                AutoBackupStartedEvent e = arg as AutoBackupStartedEvent;
                if (e != null)
                {
                    // Captured by the UI lambda and set to the first non-empty UploadDeviceName.
                    // For items whose names are "", "A" and "B", it ends up as "A".
                    string autobackupDeviceName = string.Empty;

                    AllShareLogger.OutputDebugString("<< AutoBackup Started UI >>");
                    // HtmlDecode turns entity-escaped text such as &lt; back into markup before
                    // the XML converter reads it.
                    string convertedXml = HttpUtility.HtmlDecode(e.Element);
                    // The XML is parsed on the background thread, so only list building and the
                    // status update run on the UI thread.
                    ArrayList backupList = AutoBackupListXMLConverter.LoadAutoBackupList(convertedXml);
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        // Earlier entries are reset before the new items are added, so the list
                        // reflects this backup run.
                        ContentsMainModel.Instance.AutoBackupList.ResetPreviousList();

                        foreach (BackupElement backupElement in backupList)
                        {
                            BackupElementModel outdata = new BackupElementModel(ETransferType.AutoBackup, backupElement.UploadItemID, backupElement.Title, backupElement.UploadDeviceName, backupElement.UpnpClass);
                            ContentsMainModel.Instance.AutoBackupList.AddTransferItem(outdata);

                            if (string.IsNullOrEmpty(autobackupDeviceName))
                            {
                                autobackupDeviceName = backupElement.UploadDeviceName;
                            }
                        }

                        // The status bar gets the started event with the device name, which is
                        // empty when no item named a device.
                        MyDMSServiceHelper.Instance.OnAutoBackupStateChanged(BottomStatusBarEventType.OnAutoBackupStarted, autobackupDeviceName);
                    }));
                }
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Auto Backup Module로 복원할 사진의 진행사항을 HTTP POST Method를 이용하여 이벤트를 받는다.
        /// </summary>
        public override void OnBackupProgressChanged(AutoBackupHttpPostEvent e)
        {
            try
            {
                Thread backupThread = new Thread(OnBackupProgressChangedThreadProc);
                backupThread.IsBackground = true;
                backupThread.Start(e);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        private void OnBackupProgressChangedThreadProc(object arg)
        {
            try
            {
                AutoBackupHttpPostEvent e = arg as AutoBackupHttpPostEvent;
                if (e != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal,
                        new Action(delegate ()
                        {
                            // Items with no local file path are skipped. Only the first item whose
                            // path matches e.FilePath exactly is updated, and the break below ends
                            // the search.
                            foreach (BackupElementModel backupModel in ContentsMainModel.Instance.AutoBackupList)
                            {
                                if (string.IsNullOrEmpty(backupModel.LocalFilePath) == true)
                                {
                                    continue;
                                }

                                if (backupModel.LocalFilePath.Equals(e.FilePath) == true)
                                {
                                    // A status code outside 0 to 4 changes nothing, but still ends
                                    // the search.
                                    switch (e.Status)
                                    {
                                        case 0:// 전송 시작
                                            backupModel.TransferStatus = ETransferStatus.TransferReady;
                                            break;
                                        case 1:// 전송 중
                                            backupModel.OnProgressChanged(e.FilePath, e.ContentLength);
                                            break;
                                        case 2:// 전송 실패
                                            backupModel.TransferStatus = ETransferStatus.TransferFailed;
                                            break;
                                        case 3:// 전송 완료
                                            backupModel.OnCompleted();
                                            break;
                                        case 4:// 전체 전송 완료
                                            // The whole-backup-complete code acts only when its
                                            // FilePath matches some item in the list.
                                            MyDMSServiceHelper.Instance.OnAutoBackupStateChanged(BottomStatusBarEventType.OnAutoBackupCompleted);
                                            ContentsMainModel.Instance.AutoBackupList.ResetPreviousList();
                                            break;
                                    }

                                    break;
                                }
                            }
                        }));
                }
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        public override void OnBackupCreateObject(AutoBackupCreateObjectEvent e)
        {
            try
            {
                Thread backupThread = new Thread(OnBackupreateObjectThreadProc);
                backupThread.IsBackground = true;
                backupThread.Start(e);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Parses the size on this thread, then on the UI thread passes the ID, size and path to
        /// every list item whose TransferID equals the upload item ID.
        /// </summary>
        private void OnBackupreateObjectThreadProc(object arg)
        {
            try
            {
                AutoBackupCreateObjectEvent e = arg as AutoBackupCreateObjectEvent;
                if (e != null)
                {
                    bool isOnBackupList = false;
                    // The Size text goes through Convert.ToInt64 here, on this thread, so a value
                    // that is not a number throws before the UI callback and is logged below.
                    long size = Convert.ToInt64(e.Size);

                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        // The list is locked while it is enumerated, even though this runs on the
                        // UI thread.
                        lock (ContentsMainModel.Instance.AutoBackupList)
                        {
                            foreach (BackupElementModel backupModel in ContentsMainModel.Instance.AutoBackupList)
                            {
                                // There is no break, so duplicate TransferIDs all receive
                                // OnBackupStarted.
                                if (backupModel.TransferID.Equals(e.UploadItemID) == true)
                                {
                                    backupModel.OnBackupStarted(e.UploadItemID, size, e.FilePath);
                                    isOnBackupList = true;
                                }
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        public override void OnWakeUpStarted(WakeUpStartedEvent e)
        {
        }

        public override void OnDownloadCompleted(DownloadCompletedEvent e)
        {
        }

        public override void OnDownloadStarted(DownloadStartedEvent e)
        {
        }

        public override void OnSystemOffStarted(SystemOffStartedEvent e)
        {
        }
        // .....[END] Now AllShare UI Thread CallBack .....

        private static object xlock = new object();

        /// <summary>
        /// The cancel is handled on a background thread, which rolls back pending folder changes
        /// and then rescans or rebrowses.
        /// </summary>
        public override void OnScanCanceled(string arg)
        {
            try
            {
                Thread scanCanceledThread = new Thread(this.DMSCancelThreadProc);
                scanCanceledThread.IsBackground = true;
                scanCanceledThread.Start();
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        private void DMSCancelThreadProc()
        {
            try
            {
                // The baseline from scan start and the current update ID are both read before the
                // UI is told the scan has ended.
                int currentSystemUpdate = MyDMSServiceHelper.Instance.LastSystemUpdateID;
                int updatedSystem = MyDMSServiceHelper.Instance.GetSystemUpdateID();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (System.Action)(() =>
                {
                    // Marking the scan complete stops OnScanProgressChanged from raising the count
                    // further.
                    MyDMSServiceHelper.Instance.IsFileScanCompleted = true;
                }));

                // Pending changes are undone: newly added folders are removed and newly deleted
                // ones are added back. For one added and one deleted folder, that is one removal
                // and one addition.
                foreach (string folderPath in PlayerMainModel.Instance.SettingInfo.Share.NewlyAddedFolderList)
                {
                    PlayerMainModel.Instance.SettingInfo.Share.RemoveSharedFolder(folderPath);
                }

                foreach (string folderPath in PlayerMainModel.Instance.SettingInfo.Share.NewlyDeletedFolderList)
                {
                    PlayerMainModel.Instance.SettingInfo.Share.AddSharedFolder(folderPath);
                }

                // If either pending list had entries, the shared folders are saved and a new scan
                // starts. Otherwise the tree is cleared and browsed from the root, just as a
                // RefreshAll completion does.
                if ((PlayerMainModel.Instance.SettingInfo.Share.NewlyDeletedFolderList.Count > 0) || (PlayerMainModel.Instance.SettingInfo.Share.NewlyAddedFolderList.Count > 0))
                {
                    PlayerMainModel.Instance.SettingInfo.Share.UpdateSharedFolder();
                    PlayerMainModel.Instance.SettingInfo.StartScan();
                }
                else
                {
                    MyPCDMSElementModel myPCDMS = ContentsMainModel.Instance.MyPCDMSModel;
                    if (myPCDMS != null)
                    {
                        try
                        {
                            myPCDMS.ClearFolders();
                        }
                        catch
                        {
                        }

                        myPCDMS.DeviceBrowseStatus = EDeviceBrowseStatus.COMPLETED;
                        myPCDMS.BrowseRootPath();
                    }
                }
            }
            catch (Exception e)
            {
                // A failure anywhere in the cancel handling is only logged.
                AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
            }
        }

        public override void OnHttpGetRequestReceived(HttpGetRequestReceivedEvent e)
        {
        }

        public override void OnHttpGetResponsed(HttpGetResponsedEvent e)
        {
        }

        public override void OnUpnpActionReceived(UpnpActionReceivedEvent e)
        {
        }

        public override void OnUpnpActionResponsed(UpnpActionResponsedEvent e)
        {
        }
    }
}
