using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using AllShare.Media;
using AllShareContents.ViewModel;
using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareCore.Models;
using AllShareCore.Util.XMLDataConverter;
using UI.Controls;
using UI.ViewUtil;

namespace AllShareContents.View
{
    /// <summary>
    /// MediaList: selection, delete, reorder and add-file members that the menus, the main window
    /// and the popups call (TransferList holds the same for its list).
    /// </summary>
    public partial class MediaList : UserControl
    {
        #region Selection
        private void ui_lvContentsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetReorderSelectedItems();
        }

        private void ui_lvDetailList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetReorderSelectedItems();
        }

        private void ui_listboxGroupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MediaListViewModel mediaListVM = this.DataContext as MediaListViewModel;
            if (mediaListVM != null && ui_listboxGroupList.SelectedItem != null)
            {
                mediaListVM.CMD_SelectGroupElement.Execute(ui_listboxGroupList.SelectedItem);
            }
        }

        /// <summary>
        /// Hands the selection of the list on screen to the model in list order: groups of the
        /// first depth as their contents, media of the second depth as the detail selection.
        /// </summary>
        public void SetReorderSelectedItems()
        {
            MediaListViewModel mediaListVM = this.DataContext as MediaListViewModel;
            if (mediaListVM == null)
                return;

            // indexList may hold a pending delete or move for SelectItem; it is kept.
            List<int> pendingIndexList = indexList;
            if (ui_toggleButtonCurrentDepth1.IsChecked == true)
            {
                ArrayList selected = GetReorderSelectedItems(ui_lvContentsList);
                if (selected == null)
                    return;
                if (selected.Count > 0 && selected[0] is GroupElementViewModel)
                    mediaListVM.SetSelectedItemsFromGroup(selected);
                else
                    mediaListVM.SetSelectedItems(selected, false);
            }
            else
            {
                ArrayList selected = GetReorderSelectedItems(ui_lvDetailList);
                if (selected != null)
                    mediaListVM.SetSelectedItems(selected, true);
            }
            indexList = pendingIndexList;
        }

        /// <summary>
        /// Clears the selection of the given list and of the model.
        /// </summary>
        private void ResetSelection(ListView targetList)
        {
            if (targetList.SelectedItems.Count > 0)
            {
                targetList.UnselectAll();
            }
        }

        /// <summary>
        /// Maps each selected item to its index in Items, in selection order. Any exception returns
        /// null.
        /// </summary>
        private List<int> GetSelectedIndex(IList selectedItems, IList items)
        {
            try
            {
                List<int> orginalList = new List<int>();
                for (int i = 0; i < selectedItems.Count; i++)
                {
                    orginalList.Add(items.IndexOf(selectedItems[i]));
                }
                return orginalList;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the selected items sorted by row index and leaves the sorted indexes in
        /// indexList for SelectItem. It returns null on failure.
        /// </summary>
        private ArrayList GetReorderSelectedItems(ListView targetList)
        {
            try
            {
                ArrayList copyList = new ArrayList();
                indexList = GetSelectedIndex(targetList.SelectedItems, targetList.Items);
                indexList.Sort();
                for (int i = 0; i < indexList.Count; i++)
                {
                    copyList.Add(targetList.Items[indexList[i]]);
                }
                return copyList;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Insertion index for a move: one above the topmost selected row going up, two past the
        /// bottommost going down, clamped to 0..Count. An empty selection gives 0.
        /// </summary>
        private int GetIndex(IList selectedItems, IList items, bool isPrev)
        {
            int obj = 0;
            if (selectedItems.Count > 0)
            {
                obj = items.IndexOf(selectedItems[0]);
                for (int i = 1; i < selectedItems.Count; i++)
                {
                    int index = items.IndexOf(selectedItems[i]);
                    if (isPrev ? index < obj : index > obj)
                    {
                        obj = index;
                    }
                }
                obj = isPrev ? obj - 1 : obj + 2;
                if (obj < 0)
                {
                    obj = 0;
                }
                else if (obj > items.Count)
                {
                    obj = items.Count;
                }
            }
            return obj;
        }

        /// <summary>
        /// Restores the selection after a delete or move once the list has been rebuilt, then
        /// clears the pending state.
        /// </summary>
        private void SelectItem()
        {
            try
            {
                int count = ui_lvContentsList.Items.Count;
                if (count > 0 && indexList != null)
                {
                    if (deletedIndex != -1)
                    {
                        ui_lvContentsList.SelectedItems.Add(ui_lvContentsList.Items[Math.Min(deletedIndex, count - 1)]);
                    }
                    else if (movedIndex != -1)
                    {
                        // Rows moved from above the insertion point shift the block up by their number.
                        int preMovedCount = indexList.Count(i => i < movedIndex);
                        for (int i = movedIndex - preMovedCount; i < movedIndex + (indexList.Count - preMovedCount) && i < count; i++)
                        {
                            ui_lvContentsList.SelectedItems.Add(ui_lvContentsList.Items[i]);
                        }
                    }
                }
            }
            catch
            {
            }
            movedIndex = -1;
            deletedIndex = -1;
            indexList = null;
        }
        #endregion

        #region Screen switch
        /// <summary>
        /// Called when the main window leaves the contents screen: keeps the indexes of the
        /// selected items of the visible list and its scroll offset.
        /// </summary>
        public void SaveScrollSelectItemInfo()
        {
            ListView list = ui_toggleButtonCurrentDepth1.IsChecked == true ? (ListView)ui_lvContentsList : ui_lvDetailList;
            selectItemsIndex.Clear();
            foreach (object item in list.SelectedItems)
            {
                int index = list.Items.IndexOf(item);
                if (index >= 0)
                    selectItemsIndex.Add(index);
            }
            ScrollViewer scrollViewer = Helper.FindChild(list, typeof(EventScrollViewer)) as ScrollViewer;
            _scrollVeticalOffset = scrollViewer != null ? scrollViewer.VerticalOffset : 0;
        }

        /// <summary>
        /// Called when the main window comes back to the contents screen: scrolls back; the next
        /// list-ready pass reselects the kept indexes (IsChangedView).
        /// </summary>
        public void SetScrollSelectItemInfo()
        {
            ListView list = ui_toggleButtonCurrentDepth1.IsChecked == true ? (ListView)ui_lvContentsList : ui_lvDetailList;
            ScrollViewer scrollViewer = Helper.FindChild(list, typeof(EventScrollViewer)) as ScrollViewer;
            if (scrollViewer != null)
                scrollViewer.ScrollToVerticalOffset(_scrollVeticalOffset);
        }
        #endregion

        #region Delete
        public void DeleteItems()
        {
            DeleteItems(false);
        }

        /// <summary>
        /// Removes the selected items (or every item) from the current playlist; the row after the
        /// removed block is selected once the list is rebuilt.
        /// </summary>
        public void DeleteItems(bool isAll)
        {
            MediaListViewModel mediaListVM = this.DataContext as MediaListViewModel;
            if (mediaListVM == null)
                return;

            ArrayList items = new ArrayList();
            if (isAll)
            {
                items.AddRange(ui_lvContentsList.Items);
            }
            else
            {
                items.AddRange(ui_lvContentsList.SelectedItems);
                indexList = GetSelectedIndex(ui_lvContentsList.SelectedItems, ui_lvContentsList.Items);
                if (indexList != null && indexList.Count > 0)
                {
                    indexList.Sort();
                    deletedIndex = indexList[indexList.Count - 1] + 1 - indexList.Count;
                }
            }
            if (items.Count > 0)
            {
                mediaListVM.RemoveSelectedContents(items);
            }
        }

        /// <summary>
        /// Only media of a playlist can be removed from the list.
        /// </summary>
        public bool CanDeleteItems()
        {
            MediaListViewModel mediaListVM = this.DataContext as MediaListViewModel;
            if (mediaListVM == null || mediaListVM.CurrnetListType != EContentsListType.InPlayList)
                return false;
            foreach (object item in ui_lvContentsList.SelectedItems)
            {
                if (item is MediaElementViewModel)
                    return true;
            }
            return false;
        }
        #endregion

        #region Add file
        private const int OFN_ALLOWMULTISELECT = 0x00000200;
        private const int OFN_EXPLORER = 0x00080000;
        private const int OFN_FILEMUSTEXIST = 0x00001000;
        private const int MAX_FILE_BUFFER = 32 * 1024;

        /// <summary>
        /// Asks for media files with the server's supported extensions and offers to copy or move
        /// them into the selected My PC folder.
        /// </summary>
        public void ShowOpenFileDialog()
        {
            ArrayList formats = new ArrayList();
            formats.AddRange(SupportedFormatParser.GetSupportedFormatList(MediaType.VIDEO));
            formats.AddRange(SupportedFormatParser.GetSupportedFormatList(MediaType.IMAGE));
            formats.AddRange(SupportedFormatParser.GetSupportedFormatList(MediaType.AUDIO));
            string pattern = formats.Count > 0 ? GetListFileFormat(formats) : "*.*";

            _fileDialog = new IOpenFileName();
            _fileDialog.structSize = Marshal.SizeOf(_fileDialog);
            Window owner = Window.GetWindow(this);
            if (owner != null)
                _fileDialog.dlgOwner = new WindowInteropHelper(owner).Handle;
            _fileDialog.filter = pattern + "\0" + pattern + "\0\0";
            _fileDialog.file = Marshal.AllocHGlobal(MAX_FILE_BUFFER * 2);
            _fileDialog.maxFile = MAX_FILE_BUFFER;
            _fileDialog.flags = OFN_ALLOWMULTISELECT | OFN_EXPLORER | OFN_FILEMUSTEXIST;
            try
            {
                Marshal.WriteInt16(_fileDialog.file, 0);
                if (!GetOpenFileName(_fileDialog))
                    return;

                // The buffer holds the folder, then each file name, each ended by \0; a single
                // selection holds only the full path.
                string[] parts = Marshal.PtrToStringUni(_fileDialog.file, MAX_FILE_BUFFER).Split('\0');
                List<string> files = new List<string>();
                for (int i = 1; i < parts.Length && parts[i].Length > 0; i++)
                {
                    files.Add(System.IO.Path.Combine(parts[0], parts[i]));
                }
                if (files.Count == 0 && parts[0].Length > 0)
                {
                    files.Add(parts[0]);
                }
                if (files.Count > 0)
                {
                    PopupAddFileNotice(files.ToArray());
                }
            }
            finally
            {
                Marshal.FreeHGlobal(_fileDialog.file);
                _fileDialog = null;
            }
        }
        #endregion
    }
}
