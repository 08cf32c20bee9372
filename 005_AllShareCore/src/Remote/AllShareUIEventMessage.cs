/*
 * Turns remote events about scans, client access and automatic backup into changes to the shared
 * model singletons (MyDMSServiceHelper, ContentsMainModel, PlayerMainModel). Scan start,
 * completion and progress callbacks do their work directly on the calling thread. Client access,
 * backup and scan-cancel callbacks start a background thread each, and every change to UI-bound
 * state is queued through Application.Current.Dispatcher.BeginInvoke.
 * MyDMSServiceHelper.Instance.ScanEventType, set elsewhere, decides how much of the folder view a
 * scan resets and rebuilds. A scan runs in this order: start resets IsFileScanCompleted and
 * ScanProgressCount, progress increments the count while the scan is open, and completion marks it
 * done. Each handler catches and logs its own exceptions, so none reach the caller.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using AllShareRemote;
using Common.Util;
using AllShareCore.Util;
using AllShareCore.Models;
using AllShareCore.Commands;
using AllShareCore.Models.Setting;
using AllShareRemote.Message;
using AllShareRemote.RemoteObjects;
using System.Windows.Threading;
using System.Threading;
using AllShareCore.Util.XMLDataConverter;
using AllShareCore.Models.Transfer;

namespace AllShareCore.Remote
{
	/// <summary>
	/// Overrides the AllShareUIRemoteObject callbacks; the overrides with empty bodies ignore their
	/// events.
	/// </summary>
	public class AllShareUIEventMessage : AllShareUIRemoteObject
	{
        /// <summary>
        /// Runs on the callback thread, because OnScanStarted calls it directly. The folder tree is
        /// torn down only for scan types other than FileAdded.
        /// </summary>
        void OnScanStartedThreadProc(object arg)
        {
            try
            {
                AllShareLogger.OutputDebugString("[DMS UI] ScanStarted message received");
                // Keeps the update ID read at scan start; DMSCancelThreadProc reads it again but
                // does not store it.
                MyDMSServiceHelper.Instance.LastSystemUpdateID = MyDMSServiceHelper.Instance.GetSystemUpdateID();
                // OnScanCompletedThreadProc sets this back to true directly only on the paths
                // where RebuildDMS is not started.
                ContentsMainModel.Instance.ManagedDMSListM.MyDMSFolderScanned = false;
                // IsFileScanCompleted only becomes false when this queued action runs, so
                // OnScanProgressChangedThreadProc skips any progress event that it checks before
                // then.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // A FileAdded scan keeps the current progress state and folder tree; on
                    // completion only the selected folder is refreshed.
                    if (MyDMSServiceHelper.Instance.ScanEventType != EScanEventType.FileAdded)
                    {
                        MyDMSServiceHelper.Instance.IsFileScanCompleted = false;
                        // FolderRemoved is the one type that sets HasScanProgressCount to false;
                        // every other type except FileAdded sets it to true.
                        if (MyDMSServiceHelper.Instance.ScanEventType == EScanEventType.FolderRemoved)
                        {
                            MyDMSServiceHelper.Instance.HasScanProgressCount = false;
                        }
                        else
                        {
                            MyDMSServiceHelper.Instance.HasScanProgressCount = true;
                        }
                        // The counter restarts at 0, and each later progress event queues a +1 on
                        // the same dispatcher at the same priority. Those increments run after
                        // this reset in queue order, so three progress events after a FolderAdded
                        // start give a count of 3.
                        MyDMSServiceHelper.Instance.ScanProgressCount = 0;
                    }
                }));

                MyPCDMSElementModel myDms = ContentsMainModel.Instance.MyPCDMSModel;
                if (myDms != null)
                {
                    // The selected folder's ID is saved before the folder models are disposed and
                    // cleared below.
                    if (myDms.SelectedFolder != null)
                    {
                        myDms.LastSelectedFolderID = myDms.SelectedFolder.FolderID;
                    }

                    if (MyDMSServiceHelper.Instance.ScanEventType != EScanEventType.FileAdded)
                    {
                        // Each folder model is disposed before Clear drops it from the list.
                        foreach (FolderElementModel folder in myDms.Folders)
                        {
                            folder.Dispose();
                        }
                        myDms.Folders.Clear();
                        myDms.DeviceBrowseStatus = EDeviceBrowseStatus.NONE; //  스캔 시작하면 이 값을 무조건 NONE 으로 돌려 놓음. 어디서 호출하든.
                    }
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        /// <summary>
        /// Runs on the callback thread. It rebuilds the folder view according to ScanEventType,
        /// marks the scan complete on the UI thread, then either calls RebuildDMS or sets
        /// MyDMSFolderScanned to true directly. It ends by starting the settings update thread.
        /// </summary>
        void OnScanCompletedThreadProc(object arg)
        {
            try
            {
                AllShareLogger.OutputDebugString("[DMS UI] ScanCompleted message received");
                // Only clears the flag; nothing else here depends on its value.
                if (PlayerMainModel.Instance.SettingInfo.Share.IsShareFolderChanged)
                {
                    PlayerMainModel.Instance.SettingInfo.Share.IsShareFolderChanged = false;
                }

                switch (MyDMSServiceHelper.Instance.ScanEventType)
                {
                    case EScanEventType.FileAdded:
                        // The refresh happens only while the shared-folder list is on screen; in
                        // any other view, a FileAdded scan changes nothing here.
                        if (ContentsMainModel.Instance.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
                        {
                            FolderElementModel folderM = ContentsMainModel.Instance.MyPCDMSModel.SelectedFolder;
                            if (folderM != null)
                            {
                                folderM.RefreshFolder();
                            }
                        }
                        break;
                    // These types dispose the folder models, clear the list and browse again from
                    // the root. Scan types not listed fall out of the switch with no change to the
                    // view.
                    case EScanEventType.NONE:
                    case EScanEventType.UpdateFolders:
                    case EScanEventType.FolderAdded:
                    case EScanEventType.FolderRemoved:
                        MyPCDMSElementModel myDms = ContentsMainModel.Instance.MyPCDMSModel;
                        if (myDms != null)
                        {
                            foreach (FolderElementModel folder in myDms.Folders)
                            {
                                folder.Dispose();
                            }
                            myDms.Folders.Clear();
                            myDms.DeviceBrowseStatus = EDeviceBrowseStatus.NONE;

                            myDms.BrowseRootPath();
                        }
                        break;
                }

                // Rediscovery is requested only for FolderRemoved and NONE, the same two types
                // that skip RebuildDMS below.
                if (MyDMSServiceHelper.Instance.ScanEventType == EScanEventType.FolderRemoved || MyDMSServiceHelper.Instance.ScanEventType == EScanEventType.NONE)
                {
                    MyDMSServiceHelper.Instance.DiscoveringMyDMS(true);
                }

                // Once this queued action runs, OnScanProgressChangedThreadProc stops queuing
                // increments.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MyDMSServiceHelper.Instance.IsFileScanCompleted = true;
                }));

                MainLibraryDMSElement localDms = ContentsMainModel.Instance.ManagedDMSListM.GetManagedLocalDMS();
                
                // Without a managed local DMS no rebuild can start, so the flag is set to true
                // here instead.
                if(null == localDms)
                {
                    ContentsMainModel.Instance.ManagedDMSListM.MyDMSFolderScanned = true;
                    AllShareLogger.OutputDebugString("[LIBRARY BUILD ERROR] Can't start RebuildDMS");
                }
                else if (MyDMSServiceHelper.Instance.ScanEventType == EScanEventType.FolderRemoved || MyDMSServiceHelper.Instance.ScanEventType == EScanEventType.NONE)
                {
                    // FolderRemoved and NONE were already handled by rediscovery above, so the
                    // flag is set directly. For example, a FolderAdded scan with a local DMS
                    // present goes on to RebuildDMS instead.
                    ContentsMainModel.Instance.ManagedDMSListM.MyDMSFolderScanned = true;
                    AllShareLogger.OutputDebugString("[LIBRARY BUILD ERROR] Can't start RebuildDMS");
                }
                else
                {
                    // Passes the local DMS's own SystemUpdateID, with false as the last argument.
                    ContentsMainModel.Instance.ManagedDMSListM.RebuildDMS(localDms, localDms.SystemUpdateID, false);
                }
                // Reached on every path through the checks above, but skipped if an earlier step
                // threw.
                PlayerMainModel.Instance.SettingInfo.StartUpdatingThread();
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }
        /// <summary>
        /// Called directly, so scan-start work runs on the thread that delivered the callback. The
        /// client and backup handlers start their own threads instead.
        /// </summary>
        public override void OnScanStarted(string arg)
        {
            OnScanStartedThreadProc(arg);
        }

        public override void OnScanCompleted(string arg)
        {
            OnScanCompletedThreadProc(arg);
        }

        /// <summary>
        /// Runs on the callback thread and only queues the increment.
        /// </summary>
        public override void OnScanProgressChanged()
        {
            OnScanProgressChangedThreadProc();
        }

        void OnScanProgressChangedThreadProc()
        {
            try
            {
                // The check reads IsFileScanCompleted off the UI thread, while the increment
                // itself runs on the UI thread.
                if (!MyDMSServiceHelper.Instance.IsFileScanCompleted)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MyDMSServiceHelper.Instance.ScanProgressCount += 1;
                    }));
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        /// <summary>
        /// Wraps the IP and user agent into one object, because Thread.Start passes a single
        /// argument. A background thread does not keep the process alive at exit.
        /// </summary>
        public override void OnClientAccess(string ip, string userAgent)
        {
            try
            {
                ClientAccessInfo clientInfo = new ClientAccessInfo(ip, userAgent);
                Thread t = new Thread(OnClientAccessedThreadProc);
                t.IsBackground = true;
                t.Start(clientInfo);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// The device name is extracted on the background thread; only the device-list update is
        /// queued to the UI thread.
        /// </summary>
        void OnClientAccessedThreadProc(object obj)
        {
            try
            {
                ClientAccessInfo clientInfo = obj as ClientAccessInfo;
                if (clientInfo == null)
                {
                    return;
                }
                // From here on, userAgent holds the extracted device name rather than the raw
                // header.
                clientInfo.userAgent = DeviceNameExtractor.GetDeviceNameFromUserAgent(clientInfo.userAgent);
                // The queued action has its own try because it runs later on the UI thread,
                // outside the outer try.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    try
                    {
                        SettingRemoteInfo settingInfo = PlayerMainModel.Instance.SettingInfo.Remote;
                        int index = settingInfo.ExistsAtRemoteDeviceList(clientInfo.ip);

                        // An index of -1 means the IP is not yet in the remote device list, so a
                        // new entry is created.
                        if (index == -1)
                        {
                            // The IP is taken off the previous-device list before it is added as a
                            // new device.
                            settingInfo.RemoveFromPrevRemoteDeviceList(clientInfo.ip);
                            RemoteDeviceModel remoteDevice = new RemoteDeviceModel();
                            // A new device starts flagged as new and not allowed.
                            remoteDevice.IsNew = true;
                            remoteDevice.IPAddr = clientInfo.ip;
                            remoteDevice.IsAllow = false;
                            remoteDevice.FriendlyName = clientInfo.userAgent;
                            remoteDevice.DeviceUDN = "UDN";
                            // CheckFriendlyName runs before AddRemoteDevice, so the name check
                            // happens before the device enters the list.
                            settingInfo.CheckFriendlyName(remoteDevice);

                            settingInfo.AddRemoteDevice(remoteDevice);

                            // The access-setting popup opens for the new device only when default
                            // access is not allowed.
                            if (settingInfo.IsDefalutAccessAllow == false)
                            {
                                AllShareCommandBindings.Instance.cb_CMD_OpenAccessSettingPopup.Command.Execute(remoteDevice);
                            }
                        }
                        else
                        {
                            // A known IP keeps its stored name when the extracted name contains
                            // "unknown device". For example, a name of "unknown device" leaves the
                            // old FriendlyName unchanged, while any other name replaces it.
                            if (!clientInfo.userAgent.Contains("unknown device"))
                            {
                                RemoteDeviceModel remoteDevice = settingInfo.GetRemoteDevice(index);
                                remoteDevice.FriendlyName = clientInfo.userAgent;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AllShareLogger.OutputDebugString(ex.ToString());
                    }
                }));
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        /// <summary>
        /// Hands the event to a background thread, so the caller returns at once.
        /// </summary>
        public override void OnBackupCompleted(AutoBackupCompletedEvent e)
        {
            try
            {
                Thread t = new Thread(OnBackupCompletedThreadProc);
                t.IsBackground = true;
                t.Start(e);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Unlike OnBackupStartedThreadProc, this calls ResetPreviousList and
        /// OnAutoBackupStateChanged on the background thread itself, not through the dispatcher.
        /// </summary>
        void OnBackupCompletedThreadProc(object arg)
        {
            try
            {
                AutoBackupCompletedEvent backupEvent = arg as AutoBackupCompletedEvent;

                if (backupEvent != null)
                {
                    ContentsMainModel.Instance.AutoBackupList.ResetPreviousList();
                    // An ErrorCode of 0 reports completion; any other value, negative ones
                    // included, reports failure.
                    if (backupEvent.ErrorCode != 0)
                    {
                        MyDMSServiceHelper.Instance.OnAutoBackupStateChanged(BottomStatusBarEventType.OnAutoBackupFailed);
                    }
                    else
                    {
                        MyDMSServiceHelper.Instance.OnAutoBackupStateChanged(BottomStatusBarEventType.OnAutoBackupCompleted);
                    }
                    AllShareLogger.OutputDebugString("<< AutoBackup Completed UI>>");
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        public override void OnBackupStarted(AutoBackupStartedEvent e)
        {
            try
            {
                Thread t = new Thread(OnBackupStartedThreadProc);
                t.IsBackground = true;
                t.Start(e);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// HTML-decodes the event's Element and parses it into backup entries on the background
        /// thread. It then rebuilds AutoBackupList and reports the start on the UI thread.
        /// </summary>
        void OnBackupStartedThreadProc(object arg)
        {
            try
            {
                AutoBackupStartedEvent backupEvent = arg as AutoBackupStartedEvent;
                if (backupEvent != null)
                {
                    // The lambda captures this local, which ends up holding the first non-empty
                    // UploadDeviceName. For example, entries named "", "A" and "B" give "A".
                    string autobackupDeviceName = string.Empty;
                    AllShareLogger.OutputDebugString("<< AutoBackup Started UI >>");
                    string decodedBackupList = System.Web.HttpUtility.HtmlDecode(backupEvent.Element);
                    ArrayList backupList = AutoBackupListXMLConverter.LoadAutoBackupList(decodedBackupList);
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // The previous list is reset first, so the list holds only this run's
                        // entries.
                        ContentsMainModel.Instance.AutoBackupList.ResetPreviousList();

                        // The foreach casts each ArrayList entry to BackupElement; an entry of
                        // another type throws inside the queued action.
                        foreach (BackupElement backupItem in backupList)
                        {
                            BackupElementModel autoBackupModel = new BackupElementModel(ETransferType.AutoBackup, backupItem.UploadItemID, backupItem.Title, backupItem.UploadDeviceName, backupItem.UpnpClass);
                            ContentsMainModel.Instance.AutoBackupList.AddTransferItem(autoBackupModel);
                            if (string.IsNullOrEmpty(autobackupDeviceName))
                            {
                                autobackupDeviceName = backupItem.UploadDeviceName;
                            }
                        }
                        // The status change is reported after all entries have been added, with an
                        // empty name when no entry had one.
                        MyDMSServiceHelper.Instance.OnAutoBackupStateChanged(BottomStatusBarEventType.OnAutoBackupStarted, autobackupDeviceName);
                    }));
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        public override void OnBackupProgressChanged(AutoBackupHttpPostEvent e)
        {
            try
            {
                Thread t = new Thread(OnBackupProgressChangedThreadProc);
                t.IsBackground = true;
                t.Start(e);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Finds the backup model whose LocalFilePath equals the event's FilePath and applies the
        /// event's Status to it on the UI thread.
        /// </summary>
        void OnBackupProgressChangedThreadProc(object arg)
        {
            try
            {
                Action doByUIThreadAction = null;
                AutoBackupHttpPostEvent backupEvent = arg as AutoBackupHttpPostEvent;
                if (backupEvent != null)
                {
                    Dispatcher dispatcher = Application.Current.Dispatcher;
                    DispatcherPriority priority = DispatcherPriority.Normal;
                    if(doByUIThreadAction == null)
                    {
                        doByUIThreadAction = new Action(() =>
                        {
                            // Models with a null or empty LocalFilePath are skipped. String.Equals
                            // compares paths ordinally, so case must match exactly.
                            foreach (BackupElementModel bm in ContentsMainModel.Instance.AutoBackupList)
                            {
                                if (string.IsNullOrEmpty(bm.LocalFilePath) == false)
                                {
                                    if (bm.LocalFilePath.Equals(backupEvent.FilePath))
                                    {
                                        // Status is an int compared against the EHttpPostEventCode
                                        // values; any value not listed leaves the model unchanged.
                                        switch (backupEvent.Status)
                                        {
                                            case (int)EHttpPostEventCode.STARTED:
                                                bm.TransferStatus = ETransferStatus.Transfering;
                                                break;
                                            case (int)EHttpPostEventCode.PROGRESSED:
                                                // Hands the reported ContentLength to the model,
                                                // which handles the progress itself.
                                                bm.OnProgressChanged(backupEvent.FilePath, backupEvent.ContentLength);
                                                break;
                                            case (int)EHttpPostEventCode.FAILED:
                                                bm.TransferStatus = ETransferStatus.TransferFailed;
                                                break;
                                            case (int)EHttpPostEventCode.COMPLETED:
                                                bm.OnCompleted();
                                                break;
                                            // Reports the whole backup as failed and resets the
                                            // list, instead of changing only the matched model.
                                            case (int)EHttpPostEventCode.AUTOBACKUP_FAILED:
                                                MyDMSServiceHelper.Instance.OnAutoBackupStateChanged(BottomStatusBarEventType.OnAutoBackupFailed);
                                                ContentsMainModel.Instance.AutoBackupList.ResetPreviousList();

                                                break;
                                        }
                                        // Leaves the foreach at the first matching model, so each
                                        // event updates at most one model.
                                        break;
                                    }
                                }
                            }
                        });

                    }
                    dispatcher.BeginInvoke(priority, doByUIThreadAction);
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        /// <summary>
        /// Hands the event to a background thread, which only queues the matching work to the UI
        /// thread.
        /// </summary>
        public override void OnBackupCreateObject(AutoBackupCreateObjectEvent e)
        {
            try
            {
                Thread t = new Thread(OnBackupreateObjectThreadProc);
                t.IsBackground = true;
                t.Start(e);
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Unlike the progress handler, this matches on TransferID against UploadItemID and does
        /// not stop at the first match. Every model with that ID receives the size and file path.
        /// </summary>
        void OnBackupreateObjectThreadProc(object arg)
        {
            try
            {
                AutoBackupCreateObjectEvent createObjEvent = arg as AutoBackupCreateObjectEvent;
                if (createObjEvent != null)
                {
                    bool isOnBackupList = false;
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // Locks on the AutoBackupList instance while iterating, inside the
                        // UI-thread action.
                        lock (ContentsMainModel.Instance.AutoBackupList)
                        {
                            foreach (BackupElementModel autoBackupModel in ContentsMainModel.Instance.AutoBackupList)
                            {
                                if (autoBackupModel.TransferID.Equals(createObjEvent.UploadItemID))
                                {
                                    // Size is converted to a 64-bit integer before it is passed to
                                    // the model.
                                    autoBackupModel.OnBackupStarted(createObjEvent.UploadItemID,
                                        Convert.ToInt64(createObjEvent.Size),
                                        createObjEvent.FilePath);
                                    isOnBackupList = true;
                                }
                            }
                        }
                    }));
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }

        /// <summary>
        /// Ignored: the wake-up, download and system-off events have empty overrides.
        /// </summary>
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

        /// <summary>
        /// The string argument is not used; cancel handling runs on a background thread.
        /// </summary>
        public override void OnScanCanceled(string arg)
        {
            try
            {
                Thread t = new Thread(DMSCancelThreadProc);
                t.IsBackground = true;
                t.Start();
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Marks the scan complete, then reverts pending share changes: newly added folders are
        /// removed and newly deleted folders are added back. If either list had entries, the share
        /// is updated and a new scan starts; otherwise the folder view is rebuilt from the root.
        /// </summary>
        private void DMSCancelThreadProc()
        {
            try
            {
                // The result is not kept here, unlike scan start, which stores it in
                // LastSystemUpdateID.
                MyDMSServiceHelper.Instance.GetSystemUpdateID();

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MyDMSServiceHelper.Instance.IsFileScanCompleted = true;
                }));

                foreach (string folder in PlayerMainModel.Instance.SettingInfo.Share.NewlyAddedFolderList)
                {
                    PlayerMainModel.Instance.SettingInfo.Share.RemoveSharedFolder(folder);
                }
                foreach (string folder in PlayerMainModel.Instance.SettingInfo.Share.NewlyDeletedFolderList)
                {
                    PlayerMainModel.Instance.SettingInfo.Share.AddSharedFolder(folder);
                }
                // The two counts are read after the loops above. For example, one newly added
                // folder leads to its removal, UpdateSharedFolder and StartScan.
                if (PlayerMainModel.Instance.SettingInfo.Share.NewlyDeletedFolderList.Count > 0 || PlayerMainModel.Instance.SettingInfo.Share.NewlyAddedFolderList.Count > 0)
                {
                    PlayerMainModel.Instance.SettingInfo.Share.UpdateSharedFolder();
                    PlayerMainModel.Instance.SettingInfo.StartScan();
                }
                else
                {
                    // When nothing was pending, only the folder view is disposed, cleared and
                    // browsed again from the root.
                    MyPCDMSElementModel myDms = ContentsMainModel.Instance.MyPCDMSModel;
                    if (myDms != null)
                    {
                        foreach (FolderElementModel folder in myDms.Folders)
                        {
                            folder.Dispose();
                        }
                        myDms.Folders.Clear();
                        myDms.DeviceBrowseStatus = EDeviceBrowseStatus.NONE;

                        myDms.BrowseRootPath();
                    }
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("Error at MyDMSServiceHelper " + e.ToString());
            }
        }

        #region Default Implementation
        /// <summary>
        /// The HTTP and UPnP traffic events are accepted and ignored.
        /// </summary>
        public override void OnHttpGetRequestReceived(HttpGetRequestReceivedEvent e)
        {
        }

        public override void OnHttpGetResponsed(HttpGetResponsedEvent e)
        {
        }

        public override void OnUpnpActionRecevied(UpnpActionReceviedEvent e)
        {
        }

        public override void OnUpnpActionResponsed(UpnpActionResponsedEvent e)
        {
        }

        #endregion
    }
}
