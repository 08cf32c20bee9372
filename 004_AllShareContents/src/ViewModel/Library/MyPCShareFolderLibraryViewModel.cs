/*
 * Tree view model for the local PC's shared folders, mirroring the folder collection of
 * ContentsMainModel's MyPCDMSModel into SharedFolderList. Once the MyPC DMS model is added, it
 * subscribes to that model's Folders collection, browses the root path and copies the service's
 * sharing list into the share settings. Every later change to Folders is applied on the UI
 * dispatcher: resets and removals dispose view models, and additions create them and choose which
 * folder to select. Commands handle loading a selected folder, removal, file copy/move and
 * selection of an empty folder. The two AddSharedFolder overloads check new paths against the
 * existing sharing list before saving settings and starting a scan.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Common.Resources;

using AllShareCore.Models;
using AllShareCore.Util;
using AllShareCore.Models.Event;

using Common.Util;

using UI;
using UI.Dialogs;
using UI.ViewUtil;

using AllShareContents.ViewModel.ContentsListViewModels;
using System.IO;

namespace AllShareContents.ViewModel.Library
{
    public class MyPCShareFolderLibraryViewModel : TreeViewItemViewModel
    {
        #region fields
        /// <summary>
        /// Built only on the UI thread by Folders_CollectionChanged; it also serves as the lock
        /// object for changes and selections.
        /// </summary>
        private ObservableCollection<FolderElementViewModel> sharedFolderList = new ObservableCollection<FolderElementViewModel>();

        //RelayCommand 관련
        private RelayCommand cmd_LoadSelectedFolderList = null;
        private RelayCommand cmd_RemoveFolder = null;
        private RelayCommand cmd_CopyFilesToCurrenFolder = null;
        private RelayCommand cmd_MoveFilesToCurrenFolder = null;
        private RelayCommand cmd_EmptyFolderSelected = null;
        #endregion

        #region properties
        public ObservableCollection<FolderElementViewModel> SharedFolderList
        {
            get { return sharedFolderList; }
        }
        /// <summary>
        /// Always true, whatever the folder count.
        /// </summary>
        public bool IsSharedFolderExists { get { return true; } }
        public bool IsConnected
        {
            get
            {
                if (GetModel != null && GetModel.IsConnected)
                    return true;

                return false;
            }
        }
        /// <summary>
        /// True while the service's file scan is incomplete or the service is updating;
        /// OnFileScanStateChanged raises the change so bindings re-read it.
        /// </summary>
        public bool IsOnSharedFolderLoading
        {
            get
            {
                if (MyDMSServiceHelper.Instance.IsFileScanCompleted == false ||
                    MyDMSServiceHelper.Instance.UpdatingService == true)             
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Returns null until ContentsMainModel has a MyPC DMS model, so every caller checks it
        /// before use.
        /// </summary>
        public MyPCDMSElementModel GetModel
        {
            get
            {
                if (ContentsMainModel.Instance.MyPCDMSModel != null)
                    return ContentsMainModel.Instance.MyPCDMSModel;

                return null;
            }
        }
        #endregion

        #region

        public MyPCShareFolderLibraryViewModel()
        {
            //MyPC DMS model이 추가된 후에 sharing list를 받아올 수 있기 때문에
            //MyPCDMS model added 이벤트에 onSharingFolderChanged이벤트를 등록한다.
            ContentsMainModel.Instance.MyPCDMSAdded += new OnPropertyChanged(OnMyPCDMSAdded);
            // Both subscriptions are on singletons that outlive this view model, so OnDispose must
            // remove them.
            MyDMSServiceHelper.Instance.FileScanStateChanged += new MyDMSServiceHelper.OnPropertyChanged(OnFileScanStateChanged);
        }

        /// <summary>
        /// Detaches from Folders only if the model exists by then; the subscription itself was made
        /// in OnMyPCDMSAdded.
        /// </summary>
        protected override void OnDispose()
        {
            ContentsMainModel.Instance.MyPCDMSAdded -= new OnPropertyChanged(OnMyPCDMSAdded);
            MyDMSServiceHelper.Instance.FileScanStateChanged -= new MyDMSServiceHelper.OnPropertyChanged(OnFileScanStateChanged);
            if (GetModel != null)
                GetModel.Folders.CollectionChanged -= Folders_CollectionChanged;
        }

        private void OnFileScanStateChanged(object sender, string propertyName)
        {
            this.OnPropertyChanged("IsOnSharedFolderLoading");
        }

        public void OnMyPCDMSAdded(object sender, string propertyName)
        {
            // The handler is attached before BrowseRootPath, so any change that Folders raises
            // from then on reaches Folders_CollectionChanged.
            if (GetModel != null)
            {
                //ui update를 위한 event 등록.
                GetModel.Folders.CollectionChanged += new NotifyCollectionChangedEventHandler(Folders_CollectionChanged);
                //init source
                GetModel.BrowseRootPath();

                // Each folder already shared by the service is copied into the player's share
                // settings.
                ArrayList list = MyDMSServiceHelper.Instance.GetSharingFolderList();
                foreach (string item in list)
                {
                    PlayerMainModel.Instance.SettingInfo.Share.AddSharedFolder(item);
                }
            }
        }

        void Folders_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection events may arrive off the UI thread, so all work on SharedFolderList is
            // queued to the dispatcher and runs later, not inline.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                // Taken on the same object that AddSharedFolder locks before it changes selection.
                lock (SharedFolderList)
                {
                    if (e.Action == NotifyCollectionChangedAction.Reset)
                    {
                        // Reset disposes the base class's Children and then clears the list, so
                        // the old view models release their resources before they are dropped.
                        foreach (TreeViewItemViewModel item in this.Children)
                        {
                            item.Dispose();
                        }
                        sharedFolderList.Clear();
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        // Matches removed models to view models by FolderID; a removed model with
                        // no matching entry is ignored.
                        foreach (FolderElementModel item in e.OldItems)
                        {
                            foreach (FolderElementViewModel itemVM in sharedFolderList)
                            {
                                if (item.FolderID.Equals(itemVM.FolderID))
                                {
                                    itemVM.Dispose();
                                    sharedFolderList.Remove(itemVM);
                                    // Breaking right after Remove leaves the inner foreach before
                                    // it could continue over the changed collection.
                                    break;
                                }

                            }
                        }
                    }
                    else
                    {
                        // Any other action without new items (for example Move) changes nothing.
                        if (e.NewItems == null)
                            return;

                        if (e.Action == NotifyCollectionChangedAction.Add)
                        {

                            // Records whether an added folder was selected because it matched the
                            // remembered LastSelectedFolderID.
                            bool isSelected = false;
                            foreach (FolderElementModel item in e.NewItems)
                            {
                                FolderElementViewModel m = new FolderElementViewModel(item);

                                sharedFolderList.Add(m);

                                //프로그램이 실행되면서 이전에 선택한 폴더의 content list를 보여준다.
                                if (GetModel != null)
                                {
                                    // Restores the selection from the previous run: the added
                                    // folder whose ID equals LastSelectedFolderID is selected as
                                    // it arrives.
                                    if (GetModel.LastSelectedFolderID.Equals(item.FolderID))
                                    {
                                        m.IsSelected = true;
                                        isSelected = true;
                                    }
                                }

                            }

                            // On the very first run, no fallback selection is made;
                            // COMMAND_LoadSelectedFolderList clears this flag.
                            if (AllShareMainModel.Instance.IsFirstAllShareExecution)
                                return;

                            //업데이트후 리스트를 보여주던 디바이스를 보여준다 #10058 <이슈사항.1>
                            if (ContentsMainModel.Instance.CurrnetListType != EContentsListType.InMyPCShareShareFolder)
                                return;
                            
                            // The fallback runs only when nothing was restored and the list has
                            // caught up with the model's ChildCount, i.e. after the last folder of
                            // a batch has arrived.
                            if ((isSelected == false) && GetModel != null && GetModel.ChildCount == sharedFolderList.Count)
                            {
                                bool select_last_added = false;
                                // Prefers the folder whose local path equals the one the service
                                // last added; every match is selected.
                                foreach (FolderElementViewModel item in SharedFolderList)
                                {
                                    if (item.LocalFolderPath.Equals(MyDMSServiceHelper.Instance.LastAddedFolderName))
                                    {
                                        item.IsSelected = true;
                                        select_last_added = true;
                                    }
                                }

                                // Otherwise picks by the remembered index, clamped into range.
                                if ((select_last_added == false) && (SharedFolderList.Count > 0))
                                {
                                    if (GetModel.LastSelectedFolderIndex > 0)
                                    {
                                        // Example: LastSelectedFolderIndex 5 with 3 folders
                                        // selects index 2, the last one; index 1 with 3 folders
                                        // selects index 1.
                                        if (sharedFolderList.Count <= GetModel.LastSelectedFolderIndex)
                                        {
                                            sharedFolderList[sharedFolderList.Count - 1].IsSelected = true;
                                        }
                                        else if (sharedFolderList.Count > GetModel.LastSelectedFolderIndex)
                                        {
                                            sharedFolderList[GetModel.LastSelectedFolderIndex].IsSelected = true;
                                        }
                                    }
                                    else
                                    {
                                        // An index of zero or below selects the first folder.
                                        sharedFolderList[0].IsSelected = true;
                                    }
                                }
                            }                            
                        }
                    }

                }
            }));
        }

        #region Session 변경 완료 처리. 
        public ICommand CMD_LoadSelectedFolderList
        {
            get
            {
                if (cmd_LoadSelectedFolderList == null)
                    cmd_LoadSelectedFolderList = new RelayCommand((param) => COMMAND_LoadSelectedFolderList(param));
                return cmd_LoadSelectedFolderList;
            }
        }
        /// <summary>
        /// Invoked when a shared folder is chosen; stores the folder's ID on the play list entry
        /// that matches its device UDN in the shared-folder list type.
        /// </summary>
        public void COMMAND_LoadSelectedFolderList(object obj)
        {
            ContentsMainModel cont = ContentsMainModel.Instance;

            // Clearing the first-run flag lets later additions in Folders_CollectionChanged make a
            // fallback selection.
            if (AllShareMainModel.Instance.IsFirstAllShareExecution)
                AllShareMainModel.Instance.IsFirstAllShareExecution = false;

            FolderElementViewModel folder = obj as FolderElementViewModel;
            if (folder != null)
            {
                // If no play list entry matches, SelectedPlayListItem becomes null and the folder
                // ID is not stored.
                cont.PlayListM.SelectedPlayListItem = cont.PlayListM.GetPlayListItemtByID
                            (folder.GetModel.DeviceUDN, EContentsListType.InMyPCShareShareFolder);

                if (cont.PlayListM.SelectedPlayListItem != null)
                    cont.PlayListM.SelectedPlayListItem.SelectedFolder = folder.GetModel.FolderID;
            }
        }
        #endregion

        #region Remove shared folder
        public ICommand CMD_RemoveFolder
        {
            get
            {
                if (cmd_RemoveFolder == null)
                    cmd_RemoveFolder = new RelayCommand((param) => COMMAND_RemoveFolder(param));
                return cmd_RemoveFolder;
            }
        }

        /// <summary>
        /// Removal goes through the DMS model by local path; SharedFolderList is updated later,
        /// when Folders raises Remove.
        /// </summary>
        public void COMMAND_RemoveFolder(object obj)
        {
            FolderElementViewModel folder = obj as FolderElementViewModel;
            if (folder != null)
            {
                ContentsMainModel.Instance.MyPCDMSModel.RemoveSharedFolder(folder.LocalFolderPath);
            }
        }
        #endregion

        #region copy/move files to currenFolder
        public ICommand CMD_CopyFilesToCurrenFolder
        {
            get
            {
                if (cmd_CopyFilesToCurrenFolder == null)
                    cmd_CopyFilesToCurrenFolder = new RelayCommand((param) => COMMAND_CopyFilesToCurrenFolder(param));
                return cmd_CopyFilesToCurrenFolder;
            }
        }

        /// <summary>
        /// Expects an ArrayList whose item 0 is the target FolderElementViewModel and whose item 1
        /// is a string array of file names; nothing happens if either has another type.
        /// </summary>
        public void COMMAND_CopyFilesToCurrenFolder(object obj)
        {
            FolderElementViewModel folder = (obj as ArrayList)[0] as FolderElementViewModel;

            if (folder == null)
            {
                return;
            }

            // The same argument layout is used by COMMAND_MoveFilesToCurrenFolder below.
            string[] fileNameArr = (obj as ArrayList)[1] as string[];
            if (fileNameArr != null)
            {
                folder.GetModel.CopyFilesToCurrenFolder(fileNameArr);
            }
        }

        public ICommand CMD_MoveFilesToCurrenFolder
        {
            get
            {
                if (cmd_MoveFilesToCurrenFolder == null)
                    cmd_MoveFilesToCurrenFolder = new RelayCommand((param) => COMMAND_MoveFilesToCurrenFolder(param));
                return cmd_MoveFilesToCurrenFolder;
            }
        }

        public void COMMAND_MoveFilesToCurrenFolder(object obj)
        {
            FolderElementViewModel folder = (obj as ArrayList)[0] as FolderElementViewModel;

            if (folder == null)
            {
                return;
            }

            string[] fileNameArr = (obj as ArrayList)[1] as string[];
            if (fileNameArr != null)
            {
                folder.GetModel.MoveFilesToCurrenFolder(fileNameArr);
            }
        }
        #endregion

        public ICommand CMD_EmptyFolderSelected
        {
            get
            {
                if (cmd_EmptyFolderSelected == null)
                    cmd_EmptyFolderSelected = new RelayCommand((param) => COMMAND_EmptyFolderSelected());
                return cmd_EmptyFolderSelected;
            }
        }
        /// <summary>
        /// The steps run in order: stop thumbnails, clear, refresh, then load the shared-folder
        /// list.
        /// </summary>
        public void COMMAND_EmptyFolderSelected()
        {
            //다른 list에서 thumbnail loading중일 수 있으므로, 먼저 thubnail loading을 중지한다.
            ContentsMainModel.Instance.AbortLoadThumbnailThread();
            ContentsMainModel.Instance.LockClearWithThumbnail();
            
            //reset page index, cancel scan , remove all existing items.
            ContentsMainModel.Instance.RefreshContents(true);

            //scan
            ContentsMainModel.Instance.SetCurrentContents(EContentsListType.InMyPCShareShareFolder);
        }

        //------------------------------------------------------------//
                                        #region File Section
        //------------------------------------------------------------//
        /// <summary>
        /// Used By ContentsMainView.CMD_AddFolderButtonClicked
        /// </summary>
        /// <param name="folderPath"></param>
        public void AddSharedFolder(string folderPath)
        {
            // Returns quietly when the path is empty, the DMS model is missing or the file scan is
            // still running; no popup is shown.
            if (string.IsNullOrEmpty(folderPath))
                return;

            MyPCDMSElementModel dmsModel = ContentsMainModel.Instance.MyPCDMSModel;
            if (dmsModel == null)
                return;

            if (MyDMSServiceHelper.Instance.IsFileScanCompleted == false)
                return;

            // Changes are made only while the DMS service is running and not scanning; otherwise
            // the call does nothing.
            if (MyDMSServiceHelper.Instance.IsDMSServiceRunning() &&
                !MyDMSServiceHelper.Instance.IsOnScanning())
            {
                bool is_duplicated = false;
                bool is_contained = false;
                //이미 존재하는 폴더인지 체크
                ArrayList sharingList = MyDMSServiceHelper.Instance.GetSharingFolderList();
                // Each existing shared path is compared with the new one: an exact match or an
                // existing parent stops the loop, while existing subfolders are removed and the
                // loop continues.
                foreach (string item in sharingList)
                {
                    // Exact match: tells the user and selects the existing entry instead of adding
                    // it again.
                    if (item.Equals(folderPath))
                    {
                        ModalWindowFrame popup = new ModalWindowFrame(
                                   POPUPTYPE.DEFAULT_POPUP,
                                   Res.ASH_Popup_Notice,
                                   Res.ASH_Popup_FolderAlreadyExisted,
                                   POPUPOPTION.OK,
                                   new DefaultPopupContent());
                        popup.ShowDialog();

                        is_duplicated = true;
                        break;
                    }
                    else if (item.Contains(folderPath + @"\"))
                    {
                        // An existing shared folder lies inside the new one, e.g. sharing C:\A\B
                        // and adding C:\A; the subfolder is removed from the settings so the
                        // parent replaces it.
                        is_duplicated = false;
                        is_contained = true;

                        PlayerMainModel.Instance.SettingInfo.Share.RemoveSharedFolder(item);

                    }
                    else if (folderPath.Contains(item + @"\"))
                    {
                        // The new folder lies inside an existing one, e.g. adding C:\A\B while
                        // C:\A is shared; folderPath is switched to the parent so the selection
                        // below picks the parent.
                        ModalWindowFrame popup = new ModalWindowFrame(
                                   POPUPTYPE.DEFAULT_POPUP,
                                   Res.ASH_Popup_Notice,
                                   Res.ASH_Popup_FolderAlreadyExisted,
                                   POPUPOPTION.OK,
                                   new DefaultPopupContent());
                        popup.ShowDialog();

                        //존재하는 folder selected
                        folderPath = item;
                        is_duplicated = true;
                        break;
                    }
                }
                // Shown once after the loop, however many subfolders were removed.
                if (is_contained)
                {
                    ModalWindowFrame popup = new ModalWindowFrame(
                                POPUPTYPE.DEFAULT_POPUP,
                                Res.ASH_Popup_Notice,
                                Res.ASH_Popup_ReplaceToParentFolder,
                                POPUPOPTION.OK,
                                new DefaultPopupContent());
                    popup.ShowDialog();
                }

                // For a duplicate, nothing is added; the matching entry in SharedFolderList is
                // selected instead.
                if (is_duplicated)
                {
                    lock (SharedFolderList)
                    {
                        foreach (FolderElementViewModel item in SharedFolderList)
                        {
                            if (item.LocalFolderPath.Equals(folderPath))
                            {
                                item.IsSelected = true;
                            }
                        }
                    }
                }
                else
                {
                    // Adds the path, applies the share settings and starts a scan; the new entry
                    // appears through Folders_CollectionChanged once the model reports it.
                    PlayerMainModel.Instance.SettingInfo.Share.AddSharedFolder(folderPath);
                    PlayerMainModel.Instance.SettingInfo.Share.UpdateSharedFolder();
                    PlayerMainModel.Instance.SettingInfo.StartScan();
                }
            }
        }

        /// <summary>
        /// Used By ContentsMainView.Cmd_DropShare
        /// </summary>
        /// <param name="folders"></param>
        public void AddSharedFolder(ArrayList folders)
        {
            // Drag-and-drop variant: the same guards as the single-path overload, but it handles
            // many folders and collects the ones to add in paths.
            if (folders == null || folders.Count <= 0)
                return;

            MyPCDMSElementModel dmsModel = ContentsMainModel.Instance.MyPCDMSModel;
            if (dmsModel == null)
                return;

            if (MyDMSServiceHelper.Instance.IsFileScanCompleted == false)
                return;

            ///< 중복 폴더 확인 시작
            if (MyDMSServiceHelper.Instance.IsDMSServiceRunning() &&
                !MyDMSServiceHelper.Instance.IsOnScanning())
            {
                bool is_duplicated = false;
                bool is_duplicated2 = false;
                bool is_contained = false;
                
                //이미 존재하는 폴더인지 체크
                ArrayList sharingList = MyDMSServiceHelper.Instance.GetSharingFolderList();
                // Each dropped path that exists as a directory is added to paths first and removed
                // again if it is already shared or lies inside a shared folder.
                ArrayList paths = new ArrayList();
                foreach(string newFolder in folders)
                {
                    // Dropped files and missing paths are skipped silently.
                    if (!Directory.Exists(newFolder))
                        continue;

                    paths.Add(newFolder);
                    foreach (string item in sharingList)
                    {
                        // The flags are overwritten for each dropped folder, so a later folder's
                        // result can clear one set by an earlier folder.
                        if (item.Equals(newFolder))
                        {
                            is_duplicated = true;
                            is_contained = false;
                            paths.Remove(newFolder);
                            break;
                        }
                        else if (item.Contains(newFolder + @"\"))
                        {
                            //중복된 팝업 표시 x
                            is_contained = true;

                            // As in the single-path overload, existing subfolders of a dropped
                            // folder are dropped from the settings so the parent replaces them.
                            PlayerMainModel.Instance.SettingInfo.Share.RemoveSharedFolder(item);

                        }
                        else if (newFolder.Contains(item + @"\"))
                        {
                            // A dropped folder inside an existing shared folder is left out and
                            // only raises the separate is_duplicated2 notice.
                            is_duplicated = false;
                            is_duplicated2 = true;
                            paths.Remove(newFolder);
                            break;
                        }
                    }

                    ///< 중복 폴더 확인 끝
                }

                // The parent-replacement notice takes priority; when it is shown, neither
                // duplicate notice is.
                if (is_contained == true)
                {
                    //부모폴더로 대체되었다는 팝업창 표시.
                    ModalWindowFrame popup = new ModalWindowFrame(
                                POPUPTYPE.DEFAULT_POPUP,
                                Res.ASH_Popup_Notice,
                                Res.ASH_Popup_ReplaceToParentFolder,
                                POPUPOPTION.OK,
                                new DefaultPopupContent());
                    popup.ShowDialog();   
                }
                else
                {
                    // Both duplicate notices show the same text, so the user can see it twice when
                    // both flags are set.
                    if (is_duplicated == true)
                    {
                        //중복된 폴더가 추가 되었다는 팝업창 표시.
                        ModalWindowFrame popup = new ModalWindowFrame(
                                    POPUPTYPE.DEFAULT_POPUP,
                                    Res.ASH_Popup_Notice,
                                    Res.ASH_Popup_FolderAlreadyExisted,
                                    POPUPOPTION.OK,
                                    new DefaultPopupContent());
                        popup.ShowDialog();   
                    }

                    if (is_duplicated2 == true)
                    {
                        //중복된 폴더가 추가 되었다는 팝업창 표시.
                        ModalWindowFrame popup = new ModalWindowFrame(
                                    POPUPTYPE.DEFAULT_POPUP,
                                    Res.ASH_Popup_Notice,
                                    Res.ASH_Popup_FolderAlreadyExisted,
                                    POPUPOPTION.OK,
                                    new DefaultPopupContent());
                        popup.ShowDialog();   
                    }
                }

                // Only the paths that passed every check are added.
                foreach (string path in paths)
                {
                    PlayerMainModel.Instance.SettingInfo.Share.AddSharedFolder(path);
                }

                // Settings are applied and a scan started even when paths is empty, e.g. when
                // every dropped folder was a duplicate.
                PlayerMainModel.Instance.SettingInfo.Share.UpdateSharedFolder();
                PlayerMainModel.Instance.SettingInfo.StartScan();
            }
        }
        #endregion
        #endregion
    }
}
