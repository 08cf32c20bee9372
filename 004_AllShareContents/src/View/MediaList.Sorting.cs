/*
 * Saves and restores how a media list is shown and sorted, and runs the column header context menu
 * for two grids: ui_lvContentsList, the first-depth list, and ui_lvDetailList, the detail list.
 * When the list-ready toggle is unchecked, the current view is stored in ContentsListHistory,
 * keyed by list type and then by an ID, and the saved grouping is applied. When the group-ready
 * toggle is unchecked, the saved group selection, scroll offset and sort are put back from that
 * same history. Sorting goes through SetColumnSort and then SetSavedSort. A user playlist is
 * sorted by the view model. Other lists are sorted on the default collection view, with
 * SortDescriptions or a custom comparer. The last sort is kept in shared fields
 * (lastClickedColumn, lastClickedHeaderSortPath, lastDirection, SortMediaType), and SetSortData
 * copies these into a history entry. Both toggle handlers set their toggle back to checked, so
 * each uncheck works as a one-shot trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using AllShareContents.ViewModel;
using AllShareCore.Models;
using AllShareCore.Commands;

using System.IO;
using AllShare.Media;
using System.ComponentModel;
using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareCore;
using UI.Controls;

namespace AllShareContents.View
{
    public partial class MediaList : UserControl
    {
        #region UI COMPONENT EVENT

        /// <summary>
        /// Stores or reads the history entry for the list now shown and then applies its grouping.
        /// The return statements sit inside the try, so the finally block still runs on them: it
        /// re-checks the toggle and puts back any selection indexes saved before the view changed.
        /// </summary>
        private void ui_toggleButtonListReady_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectItem();
                
                // Only the instance whose IsContentsManager matches the current contents mode does
                // the history work. Any other instance goes straight to the finally block.
                if (ContentsMainModel.Instance.IsContentsMode != IsContentsManager) return;
                if (DataContext == null) return;

                EContentsListType currentListType = ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType;
                // 현재 리스트의 타입에 따른 리스트뷰 各 data contents list viemodel에 세팅

                // Only the My PC folder, device and playlist lists keep a separate history entry
                // for each shown ID. Every other list type shares the single "Default" entry.
                string CurrentID = "Default";
                if (currentListType == EContentsListType.InMyPCShareShareFolder
                    || currentListType == EContentsListType.InDeviceList
                    || currentListType == EContentsListType.InPlayList)
                {
                    CurrentID = ui_textBlockCurrentID.Text;
                }
                // Day is used when no entry exists yet, when a new entry is created below, or when
                // the saved entry is in text mode.
                EGroupHeader SelectedGroupType = EGroupHeader.Day;
                // There are three cases. If an entry exists for this type and ID, its grouping is
                // read. If the type exists but the ID does not, the current view is added under
                // the ID. If the type is missing, or the history is null or empty, a new inner
                // dictionary is created for the type.
                if (ContentsListHistory != null && ContentsListHistory.Count > 0)
                {
                    if (ContentsListHistory.Keys.Contains(currentListType))
                    {
                        if (ContentsListHistory[currentListType].Keys.Contains(CurrentID))
                        {
                            if (!ContentsListHistory[currentListType][CurrentID].IsTextMode)
                            {
                                SelectedGroupType = ContentsListHistory[currentListType][CurrentID].GroupedHeader;
                            }
                        }
                        else
                        {

                            // The entry stored is the grid's current View object itself, tagged
                            // with its ID and type. If the View is not a ContentsListView, nothing
                            // is recorded.
                            ContentsListView item = ui_lvContentsList.View as ContentsListView;
                            if (item != null)
                            {
                                item.ID = CurrentID;
                                item.Type = currentListType;
                                ContentsListHistory[currentListType].Add(CurrentID, item);
                            }
                        }
                    }
                    else
                    {
                        ContentsListView item = ui_lvContentsList.View as ContentsListView;
                        if (item != null)
                        {
                            item.ID = CurrentID;
                            item.Type = currentListType;
                            Dictionary<string, ContentsListView> SaveValue = new Dictionary<string, ContentsListView>();
                            SaveValue.Add(CurrentID, item);
                            ContentsListHistory.Add(currentListType, SaveValue);
                        }
                    }
                }
                else
                {
                    // An empty but non-null history is also replaced here by a new dictionary
                    // before the first entry is added.
                    ContentsListHistory = new Dictionary<EContentsListType, Dictionary<string, ContentsListView>>();
                    ContentsListView item = ui_lvContentsList.View as ContentsListView;
                    if (item != null)
                    {
                        item.ID = CurrentID;
                        item.Type = currentListType;
                        Dictionary<string, ContentsListView> SaveValue = new Dictionary<string, ContentsListView>();
                        SaveValue.Add(CurrentID, item);
                        ContentsListHistory.Add(currentListType, SaveValue);
                    }
                }
                // The grouping is applied only after the history has been updated. It receives Day
                // or the header read from a saved non-text entry.
                ContentsMainViewModel.Instance.ContentListVM.MediaListVM.COMMAND_ApplyGroup(SelectedGroupType);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Re-checking the toggle here lets the next uncheck fire this handler again, even
                // after an early return or an exception.
                ui_toggleButtonListReady.IsChecked = true;
                // The saved indexes are applied to whichever grid is visible. IsChangedView is
                // cleared only once they have been applied, or when there is nothing to apply.
                if (IsChangedView)
                {
                    // 선택된 항목 인덱스가 없으면 쓸데없이 실행하지 않도록 처리한다.
                    if (selectItemsIndex.Count == 0)
                    {
                        IsChangedView = false;
                    }
                    else if (ui_lvContentsList.Visibility == Visibility.Visible)
                    {
                        // If there are fewer items than saved indexes, nothing is selected and
                        // IsChangedView stays true, so a later pass can try again. For example, 3
                        // saved indexes with 2 items loaded are skipped.
                        int ListCount = ui_lvContentsList.Items.Count;
                        if (selectItemsIndex.Count > 0 && ListCount > 0 && ListCount >= selectItemsIndex.Count)
                        {

                            // A DummyElementViewModel in the first slot means the real items are
                            // not in place yet. The indexes are kept for a later pass.
                            if (ui_lvContentsList.Items[0].GetType() != typeof(DummyElementViewModel)) //for 미선택되는 문제
                            {
                                foreach (int i in selectItemsIndex)
                                {
                                    // Indexes outside the list are ignored. For example, saved
                                    // indexes {0, 5} in a 4-item list select only item 0.
                                    if (i < ListCount)
                                    {
                                        ui_lvContentsList.SelectedItems.Add(ui_lvContentsList.Items[i]);
                                    }
                                }

                                // 동적타입에서 선택하고 전체선택했을때 선택 상태인 동적타입은 선택은 되지 않지만 저장되므로 메뉴동작하지 않기 때문에 이를 수정한다.
                                selectItemsIndex.Clear();
                                IsChangedView = false;
                            }
                        }
                    }
                    else if (ui_lvDetailList.Visibility == Visibility.Visible)
                    {
                        // This is the same restore as above, applied to the detail list when it is
                        // the visible grid.
                        int DetailCount = ui_lvDetailList.Items.Count;
                        if (selectItemsIndex.Count > 0 && DetailCount > 0 && DetailCount >= selectItemsIndex.Count)
                        {

                            // As in the contents list, a dummy first item postpones the restore
                            // and keeps the indexes.
                            if (ui_lvDetailList.Items[0].GetType() != typeof(DummyElementViewModel)) //for 미선택되는 문제
                            {
                                foreach (int i in selectItemsIndex)
                                {
                                    if (i < DetailCount)
                                    {
                                        ui_lvDetailList.SelectedItems.Add(ui_lvDetailList.Items[i]);
                                    }
                                }

                                // 동적타입에서 선택하고 전체선택했을때 선택 상태인 동적타입은 선택은 되지 않지만 저장되므로 메뉴동작하지 않기 때문에 이를 수정한다.
                                selectItemsIndex.Clear();
                                IsChangedView = false;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Puts back the saved group selection, the group list's horizontal scroll offset and the
        /// sort for the current list. The restore happens only while no group is selected, so a
        /// selection the user has already made is not overwritten.
        /// </summary>
        private void ui_toggleButtonGroupReady_Unchecked(object sender, RoutedEventArgs e)
        {
            // On a mode mismatch the toggle is re-checked before returning. When the DataContext
            // is null, the return below leaves the toggle unchecked.
            if (ContentsMainModel.Instance.IsContentsMode != IsContentsManager)
            {
                ui_toggleButtonGroupReady.IsChecked = true; return;
            }
            if (DataContext == null)
            {
                return;
            }
            if (ui_listboxGroupList.SelectedItem == null)
            {
                EContentsListType currentListType = ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType;
                // Here the ID comes from the view model. The list-ready handler reads it from
                // ui_textBlockCurrentID instead.
                String CurrentID = ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListID;
                Object LoadData = null;
                if (ContentsListHistory != null && ContentsListHistory.Count > 0 && ContentsListHistory.Keys.Contains(currentListType))
                {
                    if (currentListType != EContentsListType.InMyPCShareShareFolder
                     && currentListType != EContentsListType.InDeviceList
                     && currentListType != EContentsListType.InPlayList)
                    {
                        // This matches the save rule in ui_toggleButtonListReady_Unchecked: only
                        // the My PC folder, device and playlist lists use their real ID as the key. Every
                        // other list type reads the "Default" entry.
                        CurrentID = "Default";
                    }
                    if (ContentsListHistory[currentListType].Keys.Contains(CurrentID))
                    {
                        // A group is restored only for an entry that is neither in text mode nor
                        // at the first depth. Otherwise LoadData stays null and the group list is
                        // left alone.
                        if (!ContentsListHistory[currentListType][CurrentID].IsTextMode &&
                            !ContentsListHistory[currentListType][CurrentID].IsFirstDepth)
                        {
                            LoadData = ContentsListHistory[currentListType][CurrentID].SelectedGroup;
                        }

                        if (LoadData != null)
                        {
                            ui_listboxGroupList.SelectedValue = LoadData;
                            // A zero offset is skipped, so the scroll position is changed only
                            // when a non-zero offset was saved.
                            if (ContentsListHistory[currentListType][CurrentID].ScrollOffest != 0)
                            {
                                ScrollViewer scrollViewer = UI.ViewUtil.Helper.FindVisualChild<ScrollViewer>(ui_listboxGroupList);
                                if (scrollViewer != null)
                                    scrollViewer.ScrollToHorizontalOffset(ContentsListHistory[currentListType][CurrentID].ScrollOffest);
                            }
                        }

                        // The sort is restored only when the first-depth toggle is not checked and
                        // the entry holds a sort path.
                        if (ui_toggleButtonCurrentDepth1.IsChecked != true
                            && !string.IsNullOrEmpty(ContentsListHistory[currentListType][CurrentID].SortedHeaderBindingPath))
                        {
                            ContentsListView ListHistory = ContentsListHistory[currentListType][CurrentID];
                            // In the audio list the sort is restored directly on the detail grid
                            // column. The other list types restore it through the sort menu, whose
                            // SortChanged handler then applies the sort.
                            if (currentListType == EContentsListType.MainAudio)
                            {
                                if (!string.IsNullOrEmpty(ListHistory.SortedHeaderBindingPath))
                                {
                                    // The saved path is matched against each detail column's
                                    // HeaderStringFormat. If no column matches, no sort is applied
                                    // here.
                                    GridViewColumn item = GetSortColumn((ui_lvDetailList.View as GridView).Columns, ListHistory.SortedHeaderBindingPath);
                                    if (item != null)
                                    {
                                        SetColumnSort(ListHistory.SortedHeaderBindingPath, ListHistory.SortDirection, item, ListHistory.SortMediaType);
                                    }
                                }
                            }
                            else
                            {
                                // The saved direction's ToString gives "Ascending" or
                                // "Descending", which is the form the menu's SortDescription is
                                // compared in. When the menu already holds both saved values, the
                                // handler is called directly. Otherwise the two assignments below
                                // set the new values.
                                if (ui_ctrlSortMenu.SortColumn == ListHistory.SortedHeaderBindingPath &&
                                    ui_ctrlSortMenu.SortDescription == ListHistory.SortDirection.ToString())
                                {
                                    // to prevent duplicated sort
                                    ui_ctrlSortMenu_SortChanged(this, null);
                                }
                                else
                                {
                                    // Two calls move the three-state cycle forward by two steps.
                                    // IMAGE becomes UNKNOWN, UNKNOWN becomes VIDEO and VIDEO
                                    // becomes IMAGE.
                                    SortMediaType = ListHistory.SortMediaType;
                                    SetMediaTypeSort(); SetMediaTypeSort();
                                    ui_ctrlSortMenu.SortColumn = ListHistory.SortedHeaderBindingPath;
                                    ui_ctrlSortMenu.SortDescription = ListHistory.SortDirection.ToString();
                                }
                            }
                        }
                    }
                }
            }

            // Reached on every path except the null DataContext return, so the toggle can fire
            // again.
            ui_toggleButtonGroupReady.IsChecked = true;
        }
        #endregion
        #region Sort
        /// <summary>
        /// Returns the first column whose HeaderStringFormat equals the given sort path, because
        /// that string serves as each column's sort key. Columns with no format are skipped. Null
        /// is returned when nothing matches or when the enumeration throws.
        /// </summary>
        private GridViewColumn GetSortColumn(GridViewColumnCollection ColumnCollection, string SortProperty)
        {
            try
            {
                foreach (GridViewColumn i in ColumnCollection)
                {
                    if (!string.IsNullOrEmpty(i.HeaderStringFormat))
                    {
                        if (i.HeaderStringFormat == SortProperty)
                        {
                            return i;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Copies the current sort state into a history entry. A null path is stored as an empty
        /// string. Unless isChangeMode is set, the live state is then reset: the arrow and column
        /// are cleared, the direction goes back to Ascending and the media type to UNKNOWN. The
        /// values must therefore be copied first.
        /// </summary>
        private void SetSortData(ContentsListView item)
        {
            if (string.IsNullOrEmpty(lastClickedHeaderSortPath))
            {
                item.SortedHeaderBindingPath = "";
            }
            else
            {
                item.SortedHeaderBindingPath = lastClickedHeaderSortPath;
            }
            item.SortDirection = lastDirection;
            item.SortMediaType = SortMediaType;// 기존 Sort 정보 초기화 하면 날라가니 반드시 아래에서 실행해야함.
            if (!isChangeMode)
            {
                ClearSort();
                lastDirection = ListSortDirection.Ascending;
                SortMediaType = MediaType.UNKNOWN;
            }

          
        }
        /// <summary>
        /// Wires the grid's column header context menu. Every checkable item adds or removes a
        /// column through menuItem_Click. Items tagged "AutoWidth" or "Reset" get their own
        /// handlers, and other tags are ignored. Each call attaches the handlers again, so a menu
        /// wired twice runs each handler twice.
        /// </summary>
        private void SetContextMenu(ListView listview)
        {
            foreach (var item in (listview.View as GridView).ColumnHeaderContextMenu.Items)
            {
                if (item is MenuItem)
                {
                    MenuItem MenuItem = item as MenuItem;
                    if (MenuItem.IsCheckable)
                    {
                        MenuItem.Click += new RoutedEventHandler(menuItem_Click);
                    }
                    else if (MenuItem.Tag != null && !string.IsNullOrEmpty(MenuItem.Tag.ToString()))
                    {
                        switch (MenuItem.Tag.ToString())
                        {
                            case "AutoWidth":
                                MenuItem.Click += new RoutedEventHandler(menuItemAutoWidth_Click);
                                break;
                            case "Reset":
                                MenuItem.Click += new RoutedEventHandler(menuItemReset_Click);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the media type sort one step around the cycle UNKNOWN to IMAGE to VIDEO and back
        /// to UNKNOWN. Any other MediaType value is left as it is. The "MediaElementType" column
        /// uses this cycle in place of an ascending or descending direction.
        /// </summary>
        private void SetMediaTypeSort()
        {
            if (SortMediaType == MediaType.UNKNOWN)
            {
                SortMediaType = MediaType.IMAGE;
            }
            else if (SortMediaType == MediaType.VIDEO)
            {
                SortMediaType = MediaType.UNKNOWN;
            }
            else if (SortMediaType == MediaType.IMAGE)
            {
                SortMediaType = MediaType.VIDEO;
            }
        }
        /// <summary>
        /// Turns a header click into a sort. A new column starts Ascending, and clicking the same
        /// column again flips the direction. For example, Title, then Title, then Artist gives
        /// Ascending, Descending, Ascending. The media type column advances the media cycle
        /// instead, and its direction stays Ascending.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            ListSortDirection direction = ListSortDirection.Ascending;
            // Padding headers are ignored, because they belong to no real column.
            if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                if (string.IsNullOrEmpty(headerClicked.Column.HeaderStringFormat)
                 || headerClicked.Column.HeaderStringFormat == "Selection")
                {
                    // Sort 불가능한 Header click시 동작하지 않도록 처리
                    // 아래에서 마지막 GridView 컬럼 사이즈 조절시 HeaderGripper -> GridViewColumnDisplay Role 발생
                    // Padding은 텅빈 column
                    return;
                }
                String SortPath = headerClicked.Column.HeaderStringFormat;
                switch (SortPath)
                {
                    case "MediaElementType": SetMediaTypeSort(); break;
                    default:
                        {
                            if (SortPath != lastClickedHeaderSortPath)
                                direction = ListSortDirection.Ascending;
                            else
                            {
                                if (lastDirection == ListSortDirection.Ascending)
                                    direction = ListSortDirection.Descending;
                                else
                                    direction = ListSortDirection.Ascending;
                            }
                        } break;
                }
                // lastClickedHeader is updated only when the sort succeeded.
                if (SetColumnSort(SortPath, direction, headerClicked.Column, SortMediaType))
                {
                    this.lastClickedHeader = headerClicked;
                }
            }
        }
        /// <summary>
        /// Applies a sort and, for folder, device and playlist lists in list mode, also mirrors it
        /// in the sort menu. Returns true only when SetSavedSort succeeds. Any exception gives
        /// false.
        /// </summary>
        private bool SetColumnSort(string SortProperty, ListSortDirection Direction, GridViewColumn Column, MediaType MediaType)
        {
            try
            {
                // When the sort moves to another path, the previous column's arrow is removed. The
                // new arrow is set inside SetSavedSort.
                if (lastClickedColumn != null && lastClickedHeaderSortPath != SortProperty)
                    lastClickedColumn.HeaderTemplate = null;
                if (SetSavedSort(Column, SortProperty, Direction, MediaType))
                {
                    if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InMyPCShareShareFolder
                     || ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InDeviceList
                     || ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InPlayList)
                    {
                        // IsChecked.Value assumes the list-mode toggle is never in the
                        // indeterminate state. A null value would throw and make this method
                        // return false.
                        if (ui_toggleButtonCurrentListMode.IsChecked.Value)
                        {
                            ui_ctrlSortMenu.SortColumn = SortProperty;
                            ui_ctrlSortMenu.SortDescription = Direction.ToString();
                        }
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Applies the sort itself and records it as the current state. A user playlist is sorted
        /// by the view model. Other lists use the default collection view of whichever grid the
        /// first-depth toggle selects. The result is false only when an exception occurs or no
        /// target list exists.
        /// </summary>
        private bool SetSavedSort(GridViewColumn SavedColumn, string SavedSortPath, ListSortDirection SavedDirection, MediaType SavedType)
        {
            try
            {
                // A user playlist is sorted by the view model, not through the
                // collection view. "Rating" and "MediaElementType" are mapped to the names that
                // SortPlayList expects.
                if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InPlayList
                 && ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetPlayListType == EPlayListType.UserAdded)
                {
                    IsPlayListCollectionChanged = false;
                    switch (SavedSortPath)
                    {
                        case "Rating":
                            ContentsMainViewModel.Instance.ContentListVM.MediaListVM.SortPlayList("Preference", SavedDirection);
                            break;
                        case "MediaElementType":
                            ContentsMainViewModel.Instance.ContentListVM.MediaListVM.SortPlayList("MediaType", SavedDirection);
                            break;
                        default:
                            ContentsMainViewModel.Instance.ContentListVM.MediaListVM.SortPlayList(SavedSortPath, SavedDirection);
                            break;
                    }
                }
                else
                {
                    // When the first-depth toggle is checked, the contents list is sorted. In
                    // every other state, including null, the detail list is sorted.
                    ListView targetList = null;
                    if (ui_toggleButtonCurrentDepth1.IsChecked == true)
                    {
                        targetList = ui_lvContentsList;
                    }
                    else
                    {
                        targetList = ui_lvDetailList;
                    }
                    if (targetList == null) return false;

                    switch (SavedSortPath)
                    {
                        case "MediaElementType":
                            // The media type sort clears any SortDescriptions and applies a
                            // comparer built from the saved media type. The direction is not used.
                            ListCollectionView Livew = System.Windows.Data.CollectionViewSource.GetDefaultView(targetList.ItemsSource) as ListCollectionView;
                            if (Livew.SortDescriptions.Count > 0)
                            {
                                Livew.SortDescriptions.Clear();
                            }
                            // CustomSort is replaced and Refresh is called, so the new order is
                            // applied right away.
                            Livew.CustomSort = new CustomSort(SavedType);
                            Livew.Refresh();
                            break;
                        case "Rating":
                            ListCollectionView Livew1 = System.Windows.Data.CollectionViewSource.GetDefaultView(targetList.ItemsSource) as ListCollectionView;
                            if (Livew1.SortDescriptions.Count > 0)
                            {
                                Livew1.SortDescriptions.Clear();
                            }
                            // Rating uses a comparer built from the direction, in place of
                            // SortDescriptions.
                            Livew1.CustomSort = new RatingSort(SavedDirection);
                            Livew1.Refresh();
                            break;
                        case "Album":
                        case "Artist":
                        case "Genre":
                            {
                                // Album, Artist and Genre share a MusicSort comparer. The
                                // direction is passed through static flags on MusicSort, set
                                // before the comparer is created, so it is shared by all MusicSort
                                // instances.
                                ListCollectionView listView = System.Windows.Data.CollectionViewSource.GetDefaultView(targetList.ItemsSource) as ListCollectionView;
                                switch (SavedSortPath)
                                {
                                    case "Album":
                                        {
                                            if (SavedDirection == ListSortDirection.Ascending)
                                            {
                                                MusicSort.IsAlbumDirection = true;
                                                listView.CustomSort = new MusicSort(SORT_TYPE.ALBUM);
                                            }
                                            else
                                            {
                                                MusicSort.IsAlbumDirection = false;
                                                listView.CustomSort = new MusicSort(SORT_TYPE.ALBUM);
                                            }
                                        }
                                        break;
                                    case "Artist":
                                        {
                                            if (SavedDirection == ListSortDirection.Ascending)
                                            {
                                                MusicSort.IsArtistDirection = true;
                                                listView.CustomSort = new MusicSort(SORT_TYPE.ARTIST);
                                            }
                                            else
                                            {
                                                MusicSort.IsArtistDirection = false;
                                                listView.CustomSort = new MusicSort(SORT_TYPE.ARTIST);
                                            }
                                        }
                                        break;
                                    case "Genre":
                                        {
                                            if (SavedDirection == ListSortDirection.Ascending)
                                            {
                                                MusicSort.IsGenreDirection = true;
                                                listView.CustomSort = new MusicSort(SORT_TYPE.GENRE);
                                            }
                                            else
                                            {
                                                MusicSort.IsGenreDirection = false;
                                                listView.CustomSort = new MusicSort(SORT_TYPE.GENRE);
                                            }
                                        }
                                        break;
                                }
                            }
                            break;
                        default:
                            // Every other path goes through Sort, which adds the fixed ordering
                            // keys.
                            Sort(targetList, SavedSortPath, SavedDirection);
                            break;
                    }
                }
                // The media type column never gets an arrow, and a null column is skipped.
                if (SavedSortPath != "MediaElementType")
                {
                    if (SavedColumn != null)
                        SetHeader(SavedColumn, SavedDirection);
                }
                // This state is recorded only after the sort succeeded. SetSortData, ClearSort and
                // the next header click all read it.
                lastClickedColumn = SavedColumn;
                lastClickedHeaderSortPath = SavedSortPath;
                lastDirection = SavedDirection;
                SortMediaType = SavedType;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Sets the column header template to the up arrow for Ascending and to the down arrow
        /// otherwise. If the resource is missing, the template becomes null and no arrow is shown.
        /// </summary>
        private void SetHeader(GridViewColumn column, ListSortDirection direction)
        {
            if (direction == ListSortDirection.Ascending)
            {
                column.HeaderTemplate = Resources["key_TemplateHeaderArrowUp"] as DataTemplate;
            }
            else
            {
                column.HeaderTemplate = Resources["key_TemplateHeaderArrowwDown"] as DataTemplate;
            }
        }
        /// <summary>
        /// Sorts a list through its default collection view in a fixed order of keys. For example,
        /// "Artist" Descending in a device list gives ObjectType asc, IsParentFolder desc, Artist
        /// desc, Title asc, FileSize asc. The Title and FileSize tie-breakers are added only when
        /// that key is not already the main key.
        /// </summary>
        private void Sort(ListView targetList, string sortBy, ListSortDirection direction)
        {
            switch (sortBy)
            {
                // Display columns are mapped to the properties that hold their comparable values,
                // so the sort is done on those values rather than on the shown text.
                case "Resolution":
                    sortBy = "ResolutionValue";
                    break;
                case "DurationString":
                    sortBy = "Duration";
                    break;
            }
            ICollectionView dataView = CollectionViewSource.GetDefaultView(targetList.ItemsSource);
            if (dataView.SortDescriptions.Count > 0)
            {
                dataView.SortDescriptions.Clear();
            }
            // ObjectType always comes first, so each kind of object stays together whatever key is
            // chosen.
            SortDescription sdNone = new SortDescription("ObjectType", ListSortDirection.Ascending);
            dataView.SortDescriptions.Add(sdNone);
            // The list type is read from ui_textBlockListType and compared with enum names. Parent
            // folders are put first only in device and My PC folder lists.
            if (ui_textBlockListType.Text == EContentsListType.InDeviceList.ToString() ||
                ui_textBlockListType.Text == EContentsListType.InMyPCShareShareFolder.ToString())
            {
                SortDescription sd = new SortDescription("IsParentFolder", ListSortDirection.Descending);
                dataView.SortDescriptions.Add(sd);
            }

            SortDescription sd1 = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd1);

            if (sortBy != "Title")
            {
                SortDescription sd2 = new SortDescription("Title", ListSortDirection.Ascending);
                dataView.SortDescriptions.Add(sd2);
            }
            if (sortBy != "FileSize")
            {
                SortDescription sd3 = new SortDescription("FileSize", ListSortDirection.Ascending);
                dataView.SortDescriptions.Add(sd3);
            }

            dataView.Refresh();
        }
        /// <summary>
        /// Clears the arrow and the sort state, resets the direction and the media type, and
        /// removes all SortDescriptions from the list's default view. Any CustomSort set on that
        /// view is left as it is.
        /// </summary>
        private void ResetSort(ListView targetList)
        {
            ClearSort();
            lastDirection = ListSortDirection.Ascending;
            SortMediaType = MediaType.UNKNOWN;

            ICollectionView dataView = CollectionViewSource.GetDefaultView(targetList.ItemsSource);
            if (dataView.SortDescriptions.Count > 0)
            {
                dataView.SortDescriptions.Clear();
            }

            dataView.Refresh();
        }
        /// <summary>
        /// Removes the current arrow and forgets the column, header and path. The direction and
        /// media type are kept; callers reset them when needed.
        /// </summary>
        private void ClearSort()
        {
            lastClickedHeader = null;
            if (lastClickedColumn != null)
                lastClickedColumn.HeaderTemplate = null;
            lastClickedColumn = null;
            lastClickedHeaderSortPath = null;
        }
        #endregion
        #region Sorting With SortMenu

        /// <summary>
        /// Sets the sort menu to Title Ascending. When the menu already holds these values, the
        /// sort handler is called directly. Otherwise the two assignments below set the new values.
        /// </summary>
        private void ResetImageSort(bool IsFirstDepth)
        {
            ListSortDirection direction = ListSortDirection.Ascending;
            if (ui_ctrlSortMenu.SortColumn == "Title" && ui_ctrlSortMenu.SortDescription == direction.ToString())
            {
                // to prevent duplicated sort
                ui_ctrlSortMenu_SortChanged(this, null);
            }
            else
            {
                ui_ctrlSortMenu.SortColumn = "Title";
                ui_ctrlSortMenu.SortDescription = direction.ToString();
            }
        }
        /// <summary>
        /// Applies the sort menu's column and direction. "None" clears only the arrow and the
        /// tracked state, and the current sort order of the list stays as it is.
        /// </summary>
        private void ui_ctrlSortMenu_SortChanged(object sender, EventArgs e)
        {
            if (ui_ctrlSortMenu.SortColumn != "None")
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                // Only the exact text "Ascending" gives Ascending. Any other SortDescription,
                // including null, is treated as Descending.
                direction = (direction.ToString() == ui_ctrlSortMenu.SortDescription) ? ListSortDirection.Ascending : ListSortDirection.Descending;

                // When the first-depth toggle is unchecked, the detail list is sorted directly.
                // Its path and direction are recorded for SetSortData, but no column or arrow is
                // tracked.
                if (!ui_toggleButtonCurrentDepth1.IsChecked.Value)
                {
                    if (ui_ctrlSortMenu.SortColumn == "Rating")
                    {
                        // Rating uses the same direction-aware comparer as in SetSavedSort,
                        // applied here to the detail list.
                        ListCollectionView Livew1 = System.Windows.Data.CollectionViewSource.GetDefaultView(ui_lvDetailList.ItemsSource) as ListCollectionView;
                        if (Livew1.SortDescriptions.Count > 0)
                        {
                            Livew1.SortDescriptions.Clear();
                        }
                        Livew1.CustomSort = new RatingSort(direction);
                        Livew1.Refresh();
                    }
                    else
                    {
                        Sort(ui_lvDetailList, ui_ctrlSortMenu.SortColumn, direction);
                    }
                    // for Sort Save
                    lastClickedHeaderSortPath = ui_ctrlSortMenu.SortColumn;
                    lastDirection = direction;
                }
                else
                {
                    // In the first-depth case, only folder, device and playlist lists are sorted,
                    // and only outside list mode when the view is a GridView.
                    if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InMyPCShareShareFolder
                     || ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InDeviceList
                     || ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InPlayList)
                    {
                        if (!ui_toggleButtonCurrentListMode.IsChecked.Value
                        && ui_lvContentsList.View is GridView)
                        {
                            // The media cycle advances once before the sort. If no column matches
                            // the menu path, the column is null and the sort runs without an
                            // arrow.
                            SetMediaTypeSort();
                            SetColumnSort(ui_ctrlSortMenu.SortColumn, direction, GetSortColumn((ui_lvContentsList.View as GridView).Columns, ui_ctrlSortMenu.SortColumn), SortMediaType);
                        }
                    }
                }
            }
            else
            {
                ClearSort();
            }
        }
        #endregion
        #region Custom Column
        /// <summary>
        /// Adds or removes the column that matches a checkable menu item's Tag. A
        /// HeaderStringFormat of "Detail" on the item selects the detail grid, and any other item
        /// acts on the contents grid. The cell template and the two numbers passed to
        /// AddGridViewColumn are chosen per tag.
        /// </summary>
        private void menuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem Check_MenuItem = sender as MenuItem;
                GridViewColumnCollection gridViewColumnCollection = (ui_lvContentsList.View as GridView).Columns;
                if (!string.IsNullOrEmpty(Check_MenuItem.HeaderStringFormat)
                    && Check_MenuItem.HeaderStringFormat == "Detail")
                {
                    gridViewColumnCollection = (ui_lvDetailList.View as GridView).Columns;
                }
                if (Check_MenuItem.IsChecked)
                {
                    if (Check_MenuItem.Tag != null && !String.IsNullOrEmpty(Check_MenuItem.Tag.ToString()))
                    {
                        GridViewColumn newColumn = null;
                        string Path = Check_MenuItem.Tag.ToString();
                        switch (Path)
                        {
                            case "FileSize":
                                newColumn = AddGridViewColumn(null, CellTemplateType.FileSize, Check_MenuItem.Header.ToString(), Check_MenuItem.Tag.ToString(), 87d, 50d);
                                break;
                            case "MediaElementType":
                                newColumn = AddGridViewColumn(null, CellTemplateType.FileType, Check_MenuItem.Header.ToString(), Check_MenuItem.Tag.ToString(), 42d, 42d);
                                break;
                            case "Artist":
                            case "Genre":
                            case "Album":
                                newColumn = AddGridViewColumn(null, CellTemplateType.CommonLeft, Check_MenuItem.Header.ToString(), Check_MenuItem.Tag.ToString(), 87d, 50d);
                                break;
                            case "Title":
                                newColumn = AddGridViewColumn(null, CellTemplateType.Title, Check_MenuItem.Header.ToString(), Check_MenuItem.Tag.ToString(), 300d, 80d);
                                break;
                            case "PlayCount":
                                newColumn = AddGridViewColumn(null, CellTemplateType.CommonRight, Check_MenuItem.Header.ToString(), Check_MenuItem.Tag.ToString(), 55d, 50d);
                                break;
                            default:
                                newColumn = AddGridViewColumn(null, CellTemplateType.CommonCenter, Check_MenuItem.Header.ToString(), Check_MenuItem.Tag.ToString(), 87d, 50d);
                                break;
                        }
                        // If the added column is the current sort key, it gets the arrow right
                        // away. When no column was tracked yet, it is also remembered, so that a
                        // later sort change can clear its arrow.
                        gridViewColumnCollection.Add(newColumn);
                        if (Path == lastClickedHeaderSortPath)
                        {
                            SetHeader(newColumn, lastDirection);
                            if (lastClickedColumn == null)
                            {
                                lastClickedColumn = newColumn;
                            }
                        }
                    }
                }
                else
                {
                    // Unchecking removes the first column that GetColumn finds for the tag, if
                    // there is one.
                    if (Check_MenuItem.Tag != null)
                    {
                        GridViewColumn item = GetColumn(Check_MenuItem.Tag.ToString(), gridViewColumnCollection);
                        if (item != null)
                        {
                            gridViewColumnCollection.Remove(item);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resizes every column of one grid. A Tag of "Detail" selects the detail grid. Any other
        /// tag acts on the contents grid, and only while ui_panelContentsList has children.
        /// </summary>
        private void menuItemAutoWidth_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag != null && !String.IsNullOrEmpty((sender as MenuItem).Tag.ToString()) && (sender as MenuItem).Tag.ToString() == "Detail")
            {
                GridViewColumnCollection gridViewColumnCollection = (ui_lvDetailList.View as GridView).Columns;
                foreach (GridViewColumn col in gridViewColumnCollection)
                {
                    ResizeGridViewColumn(col);
                }
            }
            else
            {
                if (ui_panelContentsList.Children.Count > 0)
                {
                    GridViewColumnCollection gridViewColumnCollection = (ui_lvContentsList.View as GridView).Columns;
                    foreach (GridViewColumn col in gridViewColumnCollection)
                    {
                        ResizeGridViewColumn(col);
                    }
                }
            }
        }
        /// <summary>
        /// Puts back a grid's default columns. A Tag of "Detail" rebuilds the detail grid as an
        /// audio grid. Otherwise the grid is chosen by list type, and My PC folders and devices
        /// share one layout. For a list type not listed here, Item stays null and the current View
        /// is kept. SetSortHeader still runs on whichever GridView is in place.
        /// </summary>
        private void menuItemReset_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            ContentsListView Item = null;
            if (sender is MenuItem && (sender as MenuItem).Tag != null && !String.IsNullOrEmpty((sender as MenuItem).Tag.ToString()) && (sender as MenuItem).Tag.ToString() == "Detail")
            {
                Item = InitGridViewOfAudio(false);
                if (Item != null)
                {
                    ui_lvDetailList.View = Item;
                }
                if (ui_lvDetailList.View is GridView)
                {
                    SetSortHeader((ui_lvDetailList.View as GridView).Columns);
                }
            }
            else
            {
                switch (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType)
                {
                    case EContentsListType.MainVideo: Item = InitGridViewOfVideo(); break;
                    case EContentsListType.MainPhoto: Item = InitGridViewOfPhoto(); break;
                    case EContentsListType.MainAudio: Item = InitGridViewOfAudio(true); break;
                    case EContentsListType.InMyPCShareShareFolder: Item = InitGridViewOfDeviceList(); break;
                    case EContentsListType.InDeviceList: Item = InitGridViewOfDeviceList(); break;
                    case EContentsListType.InPlayList: Item = InitGridViewOfInPlayList(ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetPlayListType); break;
                }
                if (Item != null)
                {
                    ui_lvContentsList.View = Item;
                }
                if (ui_lvContentsList.View is GridView)
                {
                    SetSortHeader((ui_lvContentsList.View as GridView).Columns);
                }
            }
        }
        #region menu event
        /// <summary>
        /// Passes true to SelectAll, while the handler below passes false.
        /// </summary>
        private void ui_menuItemSelectAll_Click(object sender, RoutedEventArgs e)
        {
            this.SelectAll(true);
        }

        private void ui_menuItemSelectNone_Click(object sender, RoutedEventArgs e)
        {
            this.SelectAll(false);
        }

        private void ui_menuItemRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Focus goes to the contents list before the shared refresh command runs with a null
            // parameter.
            this.ui_lvContentsList.Focus();
            AllShareCommandBindings.Instance.cb_CMD_RefreshContentsList.Command.Execute(null);
        }
        #endregion
        #endregion
    }
}
