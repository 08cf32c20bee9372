/*
 * Handles the contents-screen commands as WPF routed-command handlers. Each handler works on the
 * shared ContentsMainModel singleton rather than on instance state. Refresh picks its target from
 * CurrnetListType: a reload of the main library plus a SystemUpdateID check of library devices, a
 * rescan of the selected PC share folder, or a refresh of a device or folder. Popup commands build
 * a view model, show it in a ModalWindowFrame and dispose it once the dialog closes. Save queues
 * one download per selected item and then switches the enclosing contents view to its transfer
 * list. Play either queues the selection on the local player or opens the player and plays the
 * first selected item.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Input;

using AllShare;
using AllShareContents;
using AllShareCore;
using AllShareCore.Commands;
using AllShareCore.Models;
using AllShareCore.Models.Transfer;
using AllShareCore.Util;
using AllShareRemote;
using AllShareRemote.Util;
using Common.Util;
using AllShareContents.ViewModel.Popup;
using AllShareContents.View.Popup;

namespace AllShare.CommandHandler
{
    public class ContentsViewCommandHandler
    {
        #region === CONTENTS ==

        static Action offed = null;

        /// <summary>
        /// Delegates the whole device list refresh to the model, passing false.
        /// </summary>
        public void Command_RefreshDMSList(object sender, ExecutedRoutedEventArgs e)
        {
            ContentsMainModel.Instance.RefreshDmsList(false);
        }

        public void Command_RefreshContentsList(object sender, ExecutedRoutedEventArgs e)
        {
            // Reset before the switch, so it is cleared even when the list type matches no case or
            // no folder is selected.
            ContentsMainModel.Instance.IsUpdatedItems = false;

            switch (ContentsMainModel.Instance.CurrnetListType)
            {
                case EContentsListType.MainPhoto:
                case EContentsListType.MainVideo:
                case EContentsListType.MainAudio:
                    ContentsMainModel.Instance.CMD_LoadMainLiraryContents(ContentsMainModel.Instance.CurrnetListType);

                    // The DMS list is locked while it is enumerated, so code holding the same lock
                    // cannot change it mid-loop. Only devices added to the library get their
                    // SystemUpdateID checked, and each check is asynchronous.
                    lock (ContentsMainModel.Instance.DMSList)
                    {
                        foreach (DMSElementModel dms in ContentsMainModel.Instance.DMSList)
                        {
                            if (dms.IsAddedToLibrary == true)
                            {
                                dms.CheckSystemUpdateIDAsync();
                            }
                        }
                    }
                    break;

                case EContentsListType.InMyPCShareShareFolder:
                    MyPCDMSElementModel myPCDMS = ContentsMainModel.Instance.MyPCDMSModel;

                    // With no PC model or no selected folder, nothing is rescanned.
                    if (myPCDMS != null && myPCDMS.SelectedFolder != null)
                    {
                        // If the selected folder's path no longer exists on disk, all folders are
                        // rescanned instead of the single folder.
                        if (System.IO.Directory.Exists(myPCDMS.SelectedFolder.LocalFolderPath))
                        {
                            MyDMSServiceHelper.Instance.ScanSharingFolder(myPCDMS.SelectedFolder.LocalFolderPath, EScanEventType.RefreshSelectedFolder);
                        }
                        else
                        {
                            MyDMSServiceHelper.Instance.ScanAllFolders(EScanEventType.RefreshAll_ByFolderUpdate);
                        }
                    }
                    break;

                case EContentsListType.InDeviceList:
                    DMSElementModel dm = ContentsMainModel.Instance.GetSelectedDevice();
                    if (dm != null)
                    {
                        // When the device itself is selected, the whole device is refreshed by its
                        // UDN through the library view model. Otherwise only the device's selected
                        // folder, if there is one, is refreshed.
                        if (ContentsMainModel.Instance.IsDeviceSelected == true)
                        {
                            AllShareContents.ViewModel.ContentsMainViewModel.Instance.LibraryVM.DeviceListLibraryVM.RefreshDevice(dm.DeviceUDN);
                        }
                        else
                        {
                            FolderElementModel folder = dm.SelectedFolder;
                            if (folder != null)
                            {
                                folder.RefreshFolder();
                            }
                        }
                    }
                    break;
            }
        }

        public void Command_AddContentsToPlayer(object sender, ExecutedRoutedEventArgs e)
        {
            // ShowDialog blocks until the popup closes, so Dispose runs only after the user has
            // finished with the view model.
            AddContentsPopupViewModel vm = new AddContentsPopupViewModel();
            UI.Dialogs.ModalWindowFrame frame = new UI.Dialogs.ModalWindowFrame(UI.ViewUtil.POPUPTYPE.ADDPLAYLIST, 
                                                                                vm, new AllShareContents.View.AddContentsPopup()) 
                                                                                {IsResize = true};

            frame.ShowDialog();
            
            vm.Dispose();
        }

        public void COMMAND_SaveToMyDevice(object sender, ExecutedRoutedEventArgs e)
        {
            // An empty path is taken as a cancelled dialog, and nothing is queued.
            string folderPath = UI.ViewUtil.Helper.OpenFolderDialog(Common.Resources.Res.ASH_Popup_SaveFolder);

            if (folderPath != "")
            {
                ArrayList list = ContentsMainModel.Instance.CurrentContentsList.SelectedItems;
                
                foreach (MediaElementModel media in list)
                {
                    // Each selected item becomes a file-transfer download from its FileLocation
                    // into the chosen folder. It is labelled with the local computer name and the
                    // fixed local UDN.
                    ContentsMainModel.Instance.TransferList.AddTransferItem(new DownloadElementModel(
                       media,
                       ETransferType.FileTransfer,
                       media.FileLocation,
                       Common.Resources.Res.ASH_Common_MyComputer,
                       "udn:local",
                        folderPath));
                }

                // The enclosing ContentsMainView can be found, and switched to its transfer list,
                // only when the sender is a DependencyObject. Any other sender leaves the view as
                // it is.
                if (sender is System.Windows.DependencyObject)
                {
                    var contentsView = UI.ViewUtil.Helper.FindByParentType(
                        sender as System.Windows.DependencyObject, typeof(AllShareContents.View.ContentsMainView))
                        as AllShareContents.View.ContentsMainView;

                    if (contentsView != null)
                    {
                        contentsView.SelectTransferList();
                    }
                }
            }

        }

        public void COMMAND_SendToDevice(object sender, ExecutedRoutedEventArgs e)
        {
            SendToDevicePopupViewModel vm = new SendToDevicePopupViewModel();
            
            UI.Dialogs.ModalWindowFrame modal = new UI.Dialogs.ModalWindowFrame(UI.ViewUtil.POPUPTYPE.SEND_TODEVICE, vm,
                new UI.Dialogs.SelectSendingDevicePopup(Common.Resources.Res.ASH_Popup_SelectSendDevice));

            modal.ShowDialog();
            vm.Dispose();
        }

        public void COMMAND_PlayContentsOnMyComputers(object sender, ExecutedRoutedEventArgs e)
        {
            // In mini-player mode the selection is queued on the local player. Otherwise the local
            // player is opened and only the first selected item is played.
            if (RegistryManager.IsMiniPlayerMode == true)
            {
                PlayerElementModel selectedPlayer = PlayerMainModel.Instance.LocalPlayerM;
                if (selectedPlayer == null) return;
                PlayerMainModel.Instance.PlayerListM.SetSelectedPlayerFromContentsScreen(selectedPlayer.DeviceUDN);
                
                MediaElementListModel mmList = new MediaElementListModel();
                // Only items with CanPlay set are added, each as the result of its Clone call.
                foreach (MediaElementModel media in ContentsMainModel.Instance.CurrentContentsList.SelectedItems)
                {
                    if (media.CanPlay == true)
                    {
                        MediaElementModel mm = media.Clone();
                        mmList.Add(mm);
                    }
                }

                selectedPlayer.AddMediaList(mmList);

                ContentsMainModel.Instance.LoadThumbnailsFromMainLibrary(mmList);
                // If the player is not stopped and at least one item was playable, it is stopped
                // and restarted on the first newly added item. If it is already stopped, the items
                // are only added.
                if (selectedPlayer.PlayControlValues.PlayState != AllShare.Media.Player.PlayerState.STOPPED && mmList.Count > 0)
                {
                    MediaElementModel stop = mmList[0];
                    selectedPlayer.PlayControlValues.Stop();
                    selectedPlayer.PlayControlValues.Play(stop);
                }
            }
            else
            {
                // The work is posted to the dispatcher at Normal priority, so it runs after this
                // handler returns, and the selection is read at that later time.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)(() =>
                    {
                        AllShareCommandBindings.Instance.cb_CMD_OpenLocalPlayer.Command.Execute(null);

                        // Only element 0 is played, and only if it is a MediaElementModel.
                        if (ContentsMainModel.Instance.CurrentContentsList.SelectedItems.Count > 0)
                        {
                            var media = ContentsMainModel.Instance.CurrentContentsList.SelectedItems[0] as MediaElementModel;
                            if (media != null)
                            {
                                PlayerMainModel.Instance.MiniPlayerControllerM.Play(media);
                            }
                        }
                    })
                    );
            }
        }

        public void COMMAND_PlayContentsToPlayerScreen(object sender, ExecutedRoutedEventArgs e)
        {
            // Defaults to the string "false" when no command parameter is given. Otherwise the
            // parameter's text is passed to the popup as is.
            string isLocalContents = "false";

            if (e.Parameter != null)
            {
                isLocalContents = e.Parameter.ToString();
            }
            
            SendContentsToPlayerPopupViewModel vm = new SendContentsToPlayerPopupViewModel();
            UI.Dialogs.ModalWindowFrame frame
                = new UI.Dialogs.ModalWindowFrame(UI.ViewUtil.POPUPTYPE.SEND_CONTENTS_TOPLAYERSCREEN, vm,
                    new UI.Dialogs.SelectSendingDevicePopup(Common.Resources.Res.ASH_Popup_SelectPlayListDevice, isLocalContents));

            frame.ShowDialog();
            vm.Dispose();
        }

        public void COMMAND_OpenLibrarySettingPopup(object sender, ExecutedRoutedEventArgs e)
        {
            LibrarySettingPopupViewModel vm = new LibrarySettingPopupViewModel();
            UI.Dialogs.ModalWindowFrame frame = new UI.Dialogs.ModalWindowFrame(UI.ViewUtil.POPUPTYPE.LIBRARY_SETTING, vm, new AllShareContents.View.Popup.LibrarySetting());
            frame.ShowDialog();
            vm.Dispose();
        }
        #endregion === CONTENTS ==

    }
}
