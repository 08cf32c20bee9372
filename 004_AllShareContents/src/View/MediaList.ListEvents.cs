/*
 * Handles the media list's user actions: reordering a user playlist by drag and drop, copying or
 * moving dropped files into the selected PC folder, switching between the two list depths,
 * starting playback in a mini player popup or a local player window, saving and restoring per-list
 * view history, and building grid columns in code. Work is handed to the shared
 * ContentsMainViewModel and ContentsMainModel singletons. Playback checks the item's shared,
 * playable and connected flags, gives the player the visible list, then queues PlayItProc on the
 * thread pool. The ChangeReady handler saves view state into ContentsListHistory and the Ready
 * handler restores or resets it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;

using AllShareCore;
using AllShareCore.Models;
using AllShareContents.ViewModel;
using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareContents.ViewModel.Popup;
using AllShareContents.View.Popup;
using Common.Util;
using UI.ViewUtil;
using UI.Controls;
using UI.Dialogs;

using AllShare.Media.Player;

using Common.Resources;

using AllShareMedia = AllShare.Media;


namespace AllShareContents.View
{
    /// <summary>
    /// MediaList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MediaList : UserControl
    {
        #region Methods
        #region Events
        /// <summary>
        /// Handles a drop onto a list row by moving the currently selected items to a position
        /// derived from that row. The selection is gathered by GetReorderSelectedItems and the move
        /// itself is done by the media list view model.
        /// </summary>
        private void ui_listViewItem_Drop(object sender, DragEventArgs e)
        {
            // Reordering applies only inside a playlist whose playlist type is UserAdded; a drop
            // in any other list or playlist type leaves the order unchanged.
            if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType != EContentsListType.InPlayList
                || ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetPlayListType != EPlayListType.UserAdded)
            {
                return;
            }
            ListViewItem item = sender as ListViewItem;

            // The sender is expected to be the row container; anything else has no index in the
            // list, so the drop is ignored.
            if (item == null)
            {
                return;
            }

            int nIndex = ui_lvContentsList.ItemContainerGenerator.IndexFromContainer(item);

            bool bPointInTopHalf = DragDropHelper.IsPointInTopHalf(ui_lvContentsList, e);

            // A drop on the lower half means insert after the row: dropping below the middle of
            // the row at index 3 gives 4, while its upper half keeps 3.
            if (bPointInTopHalf == false)
            {
                nIndex = nIndex + 1;
            }

            // movedIndex is a field, so the last drop target stays stored after this handler
            // returns.
            movedIndex = nIndex;

            ContentsMainViewModel.Instance.ContentListVM.MediaListVM.MoveSelectedItems(GetReorderSelectedItems(ui_lvContentsList), movedIndex);
        }

        /// <summary>
        /// Tracks, through IsFirstDelete and IsDelete, whether a double click began with a click on
        /// a button inside a row.
        /// </summary>
        private void ui_lvContentsList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)         // ContentsList GridView의 PreviewMouseLeftButtonDown 이벤트 핸들러
        {
            if (e.ClickCount == 1)
            {
                // Walks up from the clicked element looking for an enclosing Button; a click on a
                // button inside a row cell gives a non-null parent and sets IsFirstDelete, any
                // other click clears it.
                DependencyObject parent = UI.ViewUtil.Helper.FindByParentType(e.OriginalSource as DependencyObject, typeof(Button));
                if (parent != null)
                    IsFirstDelete = true;
                else
                    IsFirstDelete = false;
            }
            else if (e.ClickCount == 2)
            {
                // IsDelete is raised only when the first click of the pair was on a button;
                // clearing IsFirstDelete means a later double click needs a new button click
                // first.
                if (IsFirstDelete)
                {
                    IsDelete = true;
                    IsFirstDelete = false;
                }
            }

            if (!ui_lvContentsList.IsFocused)                                           // ContentsList GridView에 포커스가 없는 경우,
            {
                ui_lvContentsList.Focus();                                              // ContentsList GridView에 포커스를 준다.(MediaList 하에 포커스가 있어야 Command Binding이 일어남.)
            }
        }

        void ui_panelListViewItemAddFile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AddFileToCurrentFolder();
        }

        private void ui_buttonAddFile_Click(object sender, RoutedEventArgs e)
        {
            AddFileToCurrentFolder();
        }

        /// <summary>
        /// Shared entry for the add-file row click and the add-file button. It is public, so it can
        /// also be called from outside this control, and it only opens the file dialog through
        /// ShowOpenFileDialog.
        /// </summary>
        public void AddFileToCurrentFolder()
        {
            ShowOpenFileDialog();
        }

        /// <summary>
        /// Builds a file dialog filter pattern from a list of extensions. Each entry gets an
        /// asterisk prefix, and every entry but the last is followed by a semicolon and a space, so
        /// .mp3 and .wav give "*.mp3; *.wav". An empty list gives an empty string, and the foreach
        /// cast throws if an entry is not a string.
        /// </summary>
        private static string GetListFileFormat(ArrayList fileList)
        {
            int Count = 0;
            string plots = "";
            foreach (string addFormat in fileList)
            {
                Count ++;
                plots = plots + "*" + addFormat;
                // Count is the number of entries already written, so no separator follows the last
                // one.
                if (fileList.Count > Count)
                {
                    plots = plots + "; ";
                }
            }
            return plots;
        }

        /// <summary>
        /// Asks the user in a modal notice whether dropped files should be copied or moved, then
        /// applies that choice to the folder selected in the My PC model. Nothing happens when the
        /// dialog does not return OK, when the root model is not a MyPCDMSElementModel, or when no
        /// folder is selected.
        /// </summary>
        private static void PopupAddFileNotice(string[] fileList)
        {
            DragDropNoticePopup popup = new DragDropNoticePopup();

            ModalWindowFrame dragDropNoticePopup = new ModalWindowFrame(POPUPTYPE.ADDFILE_NOTICE, popup);
            dragDropNoticePopup.ShowDialog();

            if (dragDropNoticePopup.ReturnPopupResult == MessageBoxResult.OK)   // Apply 버튼을 클릭한 경우
            {
                MyPCDMSElementModel rootModel = ContentsMainModel.Instance.MyPCDMSModel as MyPCDMSElementModel;
                if (rootModel != null)
                {
                    if (rootModel.SelectedFolder != null)
                    {
                        // IsItemCopy is read from the popup content after ShowDialog returns, so
                        // it reflects the option chosen in the dialog; false means the files are
                        // moved.
                        if (popup.IsItemCopy == true)
                            rootModel.SelectedFolder.CopyFilesToCurrenFolder(fileList);
                        else
                            rootModel.SelectedFolder.MoveFilesToCurrenFolder(fileList);
                    }
                }
            }
        }

        /// <summary>
        /// Ticks the select-all check box once every item of the visible list is selected. In the
        /// first depth it compares the model's current contents count with the contents list
        /// selection. In the second depth it compares the detail list's item and selection counts,
        /// and does so only when the list type text reads MainAudio. It never unticks the box.
        /// </summary>
        private void ui_checkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
            {
                if (AllShareCore.Models.ContentsMainModel.Instance.CurrentContentsList.Count == ui_lvContentsList.SelectedItems.Count)
                {
                    // _checkBocAllSelect is set only when the header check box loads, so it is
                    // null until then.
                    if (_checkBocAllSelect != null)
                    {
                        _checkBocAllSelect.IsChecked = true;
                    }
                }
            }
            else
            {
                if (ui_lvDetailList.Items.Count == ui_lvDetailList.SelectedItems.Count)
                {
                    if (ui_textBlockListType.Text == "MainAudio")
                    {
                        if (_checkBocAllSelect != null)
                        {
                            _checkBocAllSelect.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a reference to the header check box so the Checked handler can tick it.
        /// </summary>
        private void ui_checkboxSelection_Loaded(object sender, RoutedEventArgs e)
        {
            _checkBocAllSelect = sender as CheckBox;
        }

        /// <summary>
        /// Only FileDrop data, a list of file paths, opens the copy or move notice. Other drag data
        /// gives null and returns at once. e.Handled is not set in either case.
        /// </summary>
        private void ui_lvContentsList_PreviewDrop(object sender, DragEventArgs e)
        {
            string[] strArray = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (strArray == null)
            {
                return;
            }
            PopupAddFileNotice(strArray);
        }

        /// <summary>
        /// Switches the view between the first depth (contents list) and the second depth (group
        /// list with detail list), driven by the depth toggle button. Each branch runs only when
        /// the toggle is not already in the requested state, so a repeated call does nothing. Each
        /// switch resets the sort of the list being hidden, selects the given item when it is not
        /// null, and moves focus to the list being shown.
        /// </summary>
        private void ChangeDepth(bool IsFirstDepth, object SelectedItem)
        {
            if (IsFirstDepth)//First Depth
            {
                if (!ui_toggleButtonCurrentDepth1.IsChecked.Value)
                {
                    ui_toggleButtonCurrentDepth1.IsChecked = true;
                    if (SelectedItem != null)
                        ui_lvContentsList.SelectedItem = SelectedItem;
                    ResetSort(ui_lvDetailList);
                    // Returning to the first depth also sets the sort menu's column to Title.
                    ui_ctrlSortMenu.SortColumn = "Title";
                    ui_lvContentsList.Focus();
                }
            }
            else //Second Depth
            {
                if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
                {
                    ui_toggleButtonCurrentDepth1.IsChecked = false;
                    if (SelectedItem != null)
                    {
                        ui_listboxGroupList.SelectedItem = SelectedItem;
                        SetScroll();
                    }
                    ResetSort(ui_lvContentsList);
                    // For MainVideo, when no header has been clicked yet, the detail list starts
                    // sorted ascending by its Title column, and that column is recorded as the
                    // last clicked one so later sort restores find a path.
                    if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.MainVideo)
                    {
                        if (string.IsNullOrEmpty(lastClickedHeaderSortPath))
                        {
                            if (ui_lvDetailList.View is GridView)
                            {
                                GridViewColumn column = GetSortColumn((ui_lvDetailList.View as GridView).Columns, "Title");                                    
                                if (column != null)
                                {
                                    SetHeader(column, ListSortDirection.Ascending);
                                    lastClickedHeaderSortPath = "Title";
                                    lastClickedColumn = column;
                                }

                            }
                        }
                    }
                    ResetImageSort(false);
                    ui_listboxGroupList.Focus();
                }
            }
        }

        /// <summary>
        /// Scrolls the horizontal group list so the selected group is in view, using the selected
        /// index directly as the horizontal offset. An index beyond ScrollableWidth is clamped to
        /// it, so index 7 with a scrollable width of 5 scrolls to 5. When nothing can be scrolled,
        /// both scroll buttons are disabled. Any exception, such as no ScrollViewer being found, is
        /// swallowed.
        /// </summary>
        private void SetScroll()
        {
            try
            {
                // UpdateLayout runs first so the template's ScrollViewer exists and its extents
                // reflect the new selection before they are read.
                ui_listboxGroupList.UpdateLayout();
                ScrollViewer scrollViewer = UI.ViewUtil.Helper.FindVisualChild<ScrollViewer>(ui_listboxGroupList);

                if (scrollViewer.Visibility == Visibility.Visible)
                {
                    if (ui_listboxGroupList.SelectedIndex != scrollViewer.HorizontalOffset)
                    {
                        if (ui_listboxGroupList.SelectedIndex > scrollViewer.ScrollableWidth)
                        {
                            scrollViewer.ScrollToHorizontalOffset(scrollViewer.ScrollableWidth);
                        }
                        else
                        {
                            scrollViewer.ScrollToHorizontalOffset(ui_listboxGroupList.SelectedIndex);
                        }
                    }
                    if (scrollViewer.ScrollableWidth == 0)
                    {
                        ui_buttonRightScroll.IsEnabled = ui_buttonLeftScroll.IsEnabled = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the group list's current horizontal offset, or 0 when the ScrollViewer lookup
        /// throws; SetContentsListView stores this value in the history entry.
        /// </summary>
        private double GetScroll()
        {
            try
            {
                ScrollViewer scrollViewer = UI.ViewUtil.Helper.FindVisualChild<ScrollViewer>(ui_listboxGroupList);
                return scrollViewer.HorizontalOffset;
            }
            catch (Exception){}
            return 0;
        }

        /// <summary>
        /// Forces a GridView column to re-measure to its content. Width NaN means auto size, but
        /// assigning NaN when it is already NaN changes nothing, so the width is first pinned to
        /// ActualWidth and then set back to NaN.
        /// </summary>
        private void ResizeGridViewColumn(GridViewColumn column)
        {
            if (double.IsNaN(column.Width))
            {
                column.Width = column.ActualWidth;
            }
            column.Width = double.NaN;
        }

        /// <summary>
        /// Plays the selected item in the mini player popup when mini player mode is set in the
        /// registry, otherwise hands off to RunLocalPlayerTemp. Selections that are not media
        /// items, or an ejected player, are ignored. An item that is not shared, not playable or
        /// not connected gets a notice instead, and an unshared item is also removed from the list
        /// through CMD_RemoveMediaElement.
        /// </summary>
        private void RunMiniPlayer(object SelectedValue)
        {
            if (!RegistryManager.IsMiniPlayerMode)
            {
                RunLocalPlayerTemp(SelectedValue);
                return;
            }
            if (SelectedValue == null || !(SelectedValue is MediaElementViewModel))
                return;

            if (MiniPlayerVM != null && MiniPlayerVM.PlayState == PlayerState.EJECTED)
                return;
            MediaElementViewModel mediaElementVM = SelectedValue as MediaElementViewModel;

            if (mediaElementVM.IsSharedMedia == false)
            {
                ModalWindowFrame mmVC = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_Notice, Res.ASH_Popup_NoShareContents,
                    POPUPOPTION.OK, new DefaultPopupContent());
                mmVC.ShowDialog();
                ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CMD_RemoveMediaElement.Execute(SelectedValue);
                return;
            }
            else if (mediaElementVM.IsPlayable == false)
            {
                ModalWindowFrame mmVC = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_Notice, Res.ASH_Popup_CannotPlayUnknownFormat,
                    POPUPOPTION.OK, new DefaultPopupContent());
                mmVC.ShowDialog();
                return;
            }
            else if (mediaElementVM.IsConnected == false)
            {
                ModalWindowFrame mmVC = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_Notice, Res.ASH_Popup_PlayFailed_CannotDownloadMedia
                    + "\n" + Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS,
                    POPUPOPTION.OK, new DefaultPopupContent());
                mmVC.ShowDialog();
                return;
            }

            // A popup that was never created, or is no longer loaded after closing, is rebuilt.
            // Its last Left and Top are kept so the new window opens in the same place, and the
            // old view model is disposed before a fresh one is bound.
            if (miniPlayerPopup == null || !miniPlayerPopup.IsLoaded)
            {
                if (miniPlayerPopup != null)
                {
                    leftPosition = miniPlayerPopup.Left;
                    topPosition = miniPlayerPopup.Top;
                }
                if (MiniPlayerVM != null)
                {
                    MiniPlayerVM.Dispose();
                    MiniPlayerVM = null;
                }


                MiniPlayerVM = new MiniPlayerPopupViewModel();

                miniPlayerPopup = new ModalWindowFrame(POPUPTYPE.MINI_PLAYER, MiniPlayerVM, new MiniPlayer(), Res.ASH_Content_Preview, leftPosition, topPosition, isFirst);
                // The close button is wired to the new view model, and the view model is given its
                // window, before Show is called.
                miniPlayerPopup.closeBtnClicked += MiniPlayerVM.OnPlayerClosed;
                MiniPlayerVM.SetPlayerWindow(miniPlayerPopup);

                // isFirst is true only for the first popup created; every later popup gets false.
                if (isFirst == true)
                    isFirst = false;

                miniPlayerPopup.MinHeight = 0;

                miniPlayerPopup.Show();
            }
            else
            {
                // A popup that is still open is reused: current playback is stopped and the title
                // reset before the new item starts.
                if (miniPlayerPopup.IsLoaded)
                {
                    MiniPlayerVM.COMMAND_MiniPlayerStop();
                }
                miniPlayerPopup.Title = Res.ASH_Content_Preview;
            }

            // The player receives the list that is showing: the detail list when it has items,
            // else the contents list, else null.
            if (ui_lvDetailList.Items.Count > 0)
                MiniPlayerVM.SetContentsList(ui_lvDetailList.Items);
            else if (ui_lvContentsList.Items.Count > 0)
                MiniPlayerVM.SetContentsList(ui_lvContentsList.Items);
            else
                MiniPlayerVM.SetContentsList(null);

            // Playback starts on a thread pool thread with the chosen item as state, so this
            // handler returns without waiting for the media to load; Activate then brings the
            // popup to the front.
            ThreadPool.QueueUserWorkItem(MiniPlayerVM.PlayItProc, mediaElementVM);
   
            miniPlayerPopup.Activate();
        }

        /// <summary>
        /// Plays the selected item in the separate local player window, reusing the view model held
        /// by ContentsMainViewModel. It runs the same checks and notices as the mini player path,
        /// but first handles the case where the item is already loaded.
        /// </summary>
        private void RunLocalPlayerTemp(object SelectedValue)
        {
            MiniPlayerVM = ContentsMainViewModel.Instance.LocalPlayerPopupVM;

            if (SelectedValue == null || !(SelectedValue is MediaElementViewModel))
                return;

            if (MiniPlayerVM != null && MiniPlayerVM.PlayState == PlayerState.EJECTED)
                return;
            MediaElementViewModel mediaElementVM = SelectedValue as MediaElementViewModel;

            // When the same object ID is loaded and not stopped, the existing window is activated
            // and paused playback resumed instead of restarting. Any exception here, such as the
            // window field being null, is ignored.
            if (MiniPlayerVM != null && MiniPlayerVM.CurrentMedia != null && MiniPlayerVM.CurrentMedia.ObjectID == mediaElementVM.ObjectID
                && MiniPlayerVM.PlayState != PlayerState.STOPPED)
            {
                try
                {
                    localPlayerWindow.Activate();
                    if (MiniPlayerVM.PlayState == PlayerState.PAUSED)
                        MiniPlayerVM.COMMAND_MiniPlayerPlayPause();
                }
                catch
                { }
                return;
            }

            if (mediaElementVM.IsSharedMedia == false)
            {
                ModalWindowFrame mmVC = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_Notice, Res.ASH_Popup_NoShareContents,
                    POPUPOPTION.OK, new DefaultPopupContent());
                mmVC.ShowDialog();
                ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CMD_RemoveMediaElement.Execute(SelectedValue);
                return;
            }
            else if (mediaElementVM.IsPlayable == false)
            {
                ModalWindowFrame mmVC = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_Notice, Res.ASH_Popup_CannotPlayUnknownFormat,
                    POPUPOPTION.OK, new DefaultPopupContent());
                mmVC.ShowDialog();
                return;
            }
            else if (mediaElementVM.IsConnected == false)
            {
                ModalWindowFrame mmVC = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_Notice, Res.ASH_Popup_PlayFailed_CannotDownloadMedia
                    + "\n" + Res.ASH_Popup_RemotePlayFailed_CHECK_NETWORT_STATUS,
                    POPUPOPTION.OK, new DefaultPopupContent());
                mmVC.ShowDialog();
                return;
            }

            // The main window's IsRunPlayerWindow property tells whether a player window is
            // running. If not, a new window and view model are created; otherwise playback that is
            // not stopped is stopped before the new item is queued.
            if ((bool)Application.Current.MainWindow.GetValue(DependencyProperties.IsRunPlayerWindowProperty) == false)
                OpenLocalPlayer();
            else if(MiniPlayerVM.PlayState != PlayerState.STOPPED)
                MiniPlayerVM.COMMAND_MiniPlayerStop();

            if (ui_lvDetailList.Items.Count > 0)
                MiniPlayerVM.SetContentsList(ui_lvDetailList.Items);
            else if (ui_lvContentsList.Items.Count > 0)
                MiniPlayerVM.SetContentsList(ui_lvContentsList.Items);
            else
                MiniPlayerVM.SetContentsList(null);

            ThreadPool.QueueUserWorkItem(MiniPlayerVM.PlayItProc, mediaElementVM);
        }

        /// <summary>
        /// Replaces the shared local player view model with a new one, disposing the previous one,
        /// then creates and shows a LocalPlayerWindow bound to it. MiniPlayerVM is updated too, so
        /// RunLocalPlayerTemp continues with the new instance.
        /// </summary>
        private void OpenLocalPlayer()
        {
            if (AllShareContents.ViewModel.ContentsMainViewModel.Instance.LocalPlayerPopupVM != null)
            {
                AllShareContents.ViewModel.ContentsMainViewModel.Instance.LocalPlayerPopupVM.Dispose();
                AllShareContents.ViewModel.ContentsMainViewModel.Instance.LocalPlayerPopupVM = null;
            }

            AllShareContents.ViewModel.ContentsMainViewModel.Instance.LocalPlayerPopupVM = new AllShareContents.ViewModel.Popup.MiniPlayerPopupViewModel();
            MiniPlayerVM = AllShareContents.ViewModel.ContentsMainViewModel.Instance.LocalPlayerPopupVM;
            localPlayerWindow = new AllShareContents.View.Popup.LocalPlayerWindow();
            MiniPlayerVM.SetPlayerWindow(localPlayerWindow);
            localPlayerWindow.Show();
        }
        #endregion

        #region Functions

        /// <summary>
        /// Finds the column whose HeaderStringFormat equals the given property path.
        /// AddGridViewColumn stores the property name there, so it works as a column key. The first
        /// match wins, and an empty tag, no match or any exception returns null.
        /// </summary>
        GridViewColumn GetColumn(string Tag, GridViewColumnCollection TargetColumns)
        {
            try
            {
                if (string.IsNullOrEmpty(Tag))
                    return null;
                foreach (GridViewColumn column in TargetColumns)
                {
                    if (!string.IsNullOrEmpty(column.HeaderStringFormat))
                    {
                        if (column.HeaderStringFormat == Tag)
                        {
                            return column;
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reapplies the stored sort arrow in lastDirection to the column matching
        /// lastClickedHeaderSortPath and records it as lastClickedColumn. Returns true even when no
        /// column matches, and false only when something throws.
        /// </summary>
        bool SetSortHeader(GridViewColumnCollection TargetColumns)
        {
            try
            {
                GridViewColumn column = GetColumn(lastClickedHeaderSortPath, TargetColumns);
                if (column != null)
                {
                    SetHeader(column, lastDirection);
                    lastClickedColumn = column;
                }
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }
        #endregion

        #endregion

        #region HistoryManager
        /// <summary>
        /// Saves the current view state into the history entry for the current list type and id
        /// before the list changes. It runs only while the content mode matches this control's
        /// IsContentsManager, and a true IsLoaded flag makes it skip one pass and clear the flag.
        /// The id is the current ID text for shared folders and playlists, and Default for other
        /// types. Only an existing entry is updated; no new entry is added. Both lists' selections
        /// are then cleared.
        /// </summary>
        private void ui_toggleButtonChangeReady_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ContentsMainModel.Instance.IsContentsMode != IsContentsManager)
                    return;
                if (IsLoaded)
                {
                    IsLoaded = false;
                    return;
                }
                EContentsListType type = ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType;
                string id = "Default";
                if (type == EContentsListType.InMyPCShareShareFolder || type == EContentsListType.InPlayList)
                    id = ui_textBlockCurrentID.Text;
                if(ContentsListHistory != null && ContentsListHistory.Count > 0)
                    if (ContentsListHistory.Keys.Contains(type))
                        if (ContentsListHistory[type].Keys.Contains(id))
                            ContentsListHistory[type][id] = SetContentsListView(ContentsListHistory[type][id]);
                ResetSelection(ui_lvContentsList);
                ResetSelection(ui_lvDetailList);
            }
            catch
            {
            }
            finally
            {
                // Re-checking the toggle in finally re-arms it, so the next uncheck raises this
                // handler again even after an early return or an exception.
                ui_toggleButtonChangeReady.IsChecked = true;
                // e is checked for null, so this handler can be called directly without event
                // args.
                if(e != null)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Copies the current view state into the given history entry: sort data, list mode, depth
        /// and group header, the thumbnail size while the list mode toggle is unchecked, and the
        /// selected group and scroll offset in the second depth. Returns the same object, or null
        /// when the entry is null or anything throws; the caller stores that result back into the
        /// history.
        /// </summary>
        private ContentsListView SetContentsListView(ContentsListView currentListView)
        {
            try
            {
                if (currentListView == null)
                {
                    AllShareLogger.OutputDebugString("What's wrong!!!!! currentListView is null in SetContentsListView");
                    return null;
                }
                SetSortData(currentListView);
                EContentsListType type = ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType;
                // Shared folder lists are saved as first depth with all group headers, whatever
                // the depth toggle shows; the log line only notes that a second depth was seen.
                if (type == EContentsListType.InMyPCShareShareFolder)
                {
                    if (!ui_toggleButtonCurrentDepth1.IsChecked.Value)
                    {
                        AllShareLogger.OutputDebugString("What's wrong!!!!! ContentList of SharedFolder couldn't have two depths");
                    }
                    currentListView.Set(ui_toggleButtonCurrentListMode.IsChecked.Value, true, EGroupHeader.All);
                }
                else
                {
                    currentListView.Set(ui_toggleButtonCurrentListMode.IsChecked.Value, ui_toggleButtonCurrentDepth1.IsChecked.Value, ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetGroupHeader);
                }

                if (!ui_toggleButtonCurrentListMode.IsChecked.Value)
                {
                    currentListView.ImageSize = ui_sliderThumbnailSize.Value;
                }

                if (!ui_toggleButtonCurrentDepth1.IsChecked.Value)
                {
                    currentListView.SelectedGroup = ui_listboxGroupList.SelectedValue;
                    currentListView.ScrollOffest = GetScroll();
                }
                return currentListView;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Restores the view for the list now shown. A saved entry for the current type and id is
        /// applied with SetListView. Missing history, type or id falls back to ResetListView with
        /// the current playlist type. It runs only while the content mode matches
        /// IsContentsManager.
        /// </summary>
        private void ui_toggleButtonReady_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ContentsMainModel.Instance.IsContentsMode != IsContentsManager)
                    return;
                EContentsListType type = ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType;
                // For playlists, the sort descriptions of the default view are cleared first, so
                // items show unsorted. The cast assumes a ListCollectionView; any exception is
                // swallowed by the catch below.
                if (type == EContentsListType.InPlayList)
                {
                    ((ListCollectionView)CollectionViewSource.GetDefaultView(ui_lvContentsList.ItemsSource)).SortDescriptions.Clear();
                }
                string id = "Default";
                if (type == EContentsListType.InMyPCShareShareFolder || type == EContentsListType.InPlayList)
                    id = ui_textBlockCurrentID.Text;
                if (ContentsListHistory != null && ContentsListHistory.Count > 0)
                    if (ContentsListHistory.Keys.Contains(type))
                        if (ContentsListHistory[type].Keys.Contains(id))
                            SetListView(ContentsListHistory[type][id]);
                        else
                            ResetListView(type, ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetPlayListType);
                    else
                        ResetListView(type, ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetPlayListType);
                else
                    ResetListView(type, ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetPlayListType);
            }
            catch
            {
            }
            finally
            {
                // As in the ChangeReady handler, re-checking the toggle in finally re-arms it for
                // the next uncheck.
                ui_toggleButtonReady.IsChecked = true;
                e.Handled = true;
            }
        }

        #endregion
        #region CustomeGridView
        /// <summary>
        /// Builds a plain column from caller-supplied templates. The property name goes into
        /// HeaderStringFormat, which GetColumn uses to find the column again.
        /// </summary>
        public GridViewColumn AddGridViewColumn(DataTemplate headerTemplate, DataTemplate cellTemplate, string header, string propertyName)
        {
            return new GridViewColumn { HeaderTemplate = headerTemplate, CellTemplate = cellTemplate, Header = header, HeaderStringFormat = propertyName };
        }
        /// <summary>
        /// MaxWidth is applied only when it is non-negative and not below MinWidth, so 50 with a
        /// MinWidth of 80 is ignored and the column keeps its default maximum.
        /// </summary>
        public GridViewColumnControl AddGridViewColumn(DataTemplate headerTemplate, CellTemplateType cellTemplate, string header, string propertyName, double Width, double MinWidth, double MaxWidth)
        {
            GridViewColumnControl column = AddGridViewColumn(headerTemplate, cellTemplate, header, propertyName, Width, MinWidth);
            if (MaxWidth >= MinWidth && MaxWidth >= 0)
                column.MaxWidth = MaxWidth;
            return column;
        }

        /// <summary>
        /// Creates a GridViewColumnControl with its width limits and a cell template chosen by
        /// type. Fixed types take a named template from this control's resources, and the Common
        /// types build a text cell bound to propertyName with the given alignment. An unmatched
        /// type leaves CellTemplate unset, and a missing resource key gives null.
        /// </summary>
        public GridViewColumnControl AddGridViewColumn(DataTemplate headerTemplate, CellTemplateType cellTemplate, string header, string propertyName, double Width, double MinWidth)
        {
            GridViewColumnControl column = new GridViewColumnControl();
            column.Width = Width;
            column.MinWidth = MinWidth;
            column.HeaderTemplate = headerTemplate;
            switch (cellTemplate)
            {
                case CellTemplateType.FileType:
                    column.CellTemplate = this.Resources["ui_cellTemplateFileType"] as DataTemplate;
                    break;
                case CellTemplateType.Title:
                    column.CellTemplate = this.Resources["ui_cellTemplateTitle"] as DataTemplate;
                    break;
                case CellTemplateType.Rating:
                    column.CellTemplate = this.Resources["ui_cellTemplateFavorite"] as DataTemplate;
                    break;
                case CellTemplateType.CreatedDate:
                    column.CellTemplate = this.Resources["ui_cellTemplateCreatedDate"] as DataTemplate;
                    break;
                case CellTemplateType.Duration:
                    column.CellTemplate = this.Resources["ui_cellTemplatePlayingTime"] as DataTemplate;
                    break;
                case CellTemplateType.FileSize:
                    column.CellTemplate = this.Resources["ui_cellTemplateFileSize"] as DataTemplate;
                    break;
                case CellTemplateType.Selected:
                    column.CellTemplate = this.Resources["ui_cellTemplateCheck"] as DataTemplate;
                    break;
                case CellTemplateType.Delete:
                    column.CellTemplate = this.Resources["ui_cellTemplateDeleteFromList"] as DataTemplate;
                    break;
                case CellTemplateType.CommonLeft:
                    column.CellTemplate = SetCellTemplate(propertyName, HorizontalAlignment.Left);
                    break;
                case CellTemplateType.CommonCenter:
                    column.CellTemplate = SetCellTemplate(propertyName, HorizontalAlignment.Center);
                    break;
                case CellTemplateType.CommonRight:
                    column.CellTemplate = SetCellTemplate(propertyName, HorizontalAlignment.Right);
                    break;

            }
            // The header text is wrapped in a GridViewColumnHeader object, which the Tag overload
            // relies on when it casts Header.
            GridViewColumnHeader header_temp = new GridViewColumnHeader() { Content = header };
            column.Header = header_temp;
            column.HeaderStringFormat = propertyName;
            return column;

        }

        /// <summary>
        /// Adds a Tag to the header made by the base overload; the cast holds because that overload
        /// sets Header to a GridViewColumnHeader.
        /// </summary>
        public GridViewColumnControl AddGridViewColumn(DataTemplate headerTemplate, CellTemplateType cellTemplate, string header, string propertyName, double Width, double MinWidth, string Tag)
        {
            GridViewColumnControl column = AddGridViewColumn(headerTemplate, cellTemplate, header, propertyName, Width, MinWidth);
            ((GridViewColumnHeader)column.Header).Tag = Tag;
            return column;
        }

        /// <summary>
        /// Builds a template in code with one TextBlock whose text and tooltip both bind to
        /// propertyName on the row item. It is aligned as given and trimmed with an ellipsis, so a
        /// cut-off value can be read in full from the tooltip.
        /// </summary>
        private DataTemplate SetCellTemplate(string propertyName, HorizontalAlignment alignment)
        {
            DataTemplate dataTemplate = new DataTemplate();
            FrameworkElementFactory textBlock = new FrameworkElementFactory(typeof(TextBlock));
            textBlock.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(propertyName));
            textBlock.SetBinding(TextBlock.ToolTipProperty, new System.Windows.Data.Binding(propertyName));
            textBlock.SetValue(TextBlock.HorizontalAlignmentProperty, alignment);
            textBlock.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            dataTemplate.VisualTree = textBlock;
            return dataTemplate;
        }
        #endregion

    }
}
