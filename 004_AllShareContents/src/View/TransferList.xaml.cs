/*
 * Hosts a list view of transfer or backup rows and turns its context menu, row buttons and command
 * binding into calls on TransferListViewModel, passing the affected row items as an ArrayList.
 * Before a delete or a move it records selected row indices in shared fields (indexList,
 * deletedIndex, movedIndex, deleteItemCount). After the view model has changed the list,
 * SelectItem uses those fields to reselect the rows that now sit at the affected positions, then
 * clears them. For deletes, reselection waits for the last Remove notification, which is counted
 * by a handler hooked once on first load; for moves it runs right after the view model call. The
 * context menu handler shows and enables entries by list type and by each selected row's
 * TransferStatus, read through reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareCore.Models;
using UI;
using UI.Controls;
using UI.ViewUtil;

namespace AllShareContents.View
{
    /// <summary>
    /// TransferList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class TransferList : UserControl
    {
        /// <summary>
        /// Remove notifications still expected for the pending delete, or -1 when none is pending.
        /// When the value is 1, the next Remove triggers reselection.
        /// </summary>
        private int deleteItemCount = -1;
        /// <summary>
        /// Row index where the selection should land after a delete; a row delete button first
        /// stores the clicked row here. The value is -1 when unset and is reset by SelectItem.
        /// </summary>
        private int deletedIndex = -1;
        /// <summary>
        /// Target index handed to the view model for a move, or -1 when no move is pending;
        /// SelectItem reads it and resets it.
        /// </summary>
        private int movedIndex = -1;
        /// <summary>
        /// Set by CheckDeleteIndex so that Remove notifications are counted; the shown code only
        /// ever sets it to true.
        /// </summary>
        private bool isDelete = false;
        /// <summary>
        /// Row indices shared between the step that records a delete or move and SelectItem. It is
        /// null when nothing is pending.
        /// </summary>
        private List<int> indexList;
        
        public TransferList()
        {
            InitializeComponent();
            // The Items collection is hooked only once the control has loaded.
            this.Loaded += new RoutedEventHandler(TransferList_Loaded);
        }

        void TransferList_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler first means CollectionChanged is subscribed once, even though
            // WPF raises Loaded again whenever the control re-enters the visual tree.
            this.Loaded -= new RoutedEventHandler(TransferList_Loaded);
            ((INotifyCollectionChanged)this.ui_lvContentsList.Items).CollectionChanged += new NotifyCollectionChangedEventHandler(TransferList_CollectionChanged);
        }

        void TransferList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Counts down one Remove per notification during a delete. Example: deleting three
            // rows sets the count to 3; the first two Removes take it to 2 and then 1, and the
            // third sees 1, so it reselects and resets the count to -1.
            if(e.Action == NotifyCollectionChangedAction.Remove && isDelete == true && deleteItemCount == 1)
            {
                SelectItem();
                deleteItemCount = -1;
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && isDelete == true)
            {
                deleteItemCount--;
            }            
        }
        #region == Handling Event ==
        private void ui_menuItemSelectAll_Click(object sender, RoutedEventArgs e)
        {
            ui_lvContentsList.SelectAll();
        }

        private void ui_menuItemSelectNone_Click(object sender, RoutedEventArgs e)
        {
            ui_lvContentsList.UnselectAll();
        }

        private void ui_menuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteItems();
        }

        private void ui_menuItemMoveUpward_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as TransferListViewModel;

            if (viewModel != null)
            {
                // GetIndex must read positions before the view model reorders the rows.
                // GetReorderSelectedItems also fills indexList, which SelectItem then uses to
                // reselect the moved rows.
                movedIndex = GetIndex(ui_lvContentsList.SelectedItems, ui_lvContentsList.Items, true);
                viewModel.MoveTransferList(GetReorderSelectedItems(ui_lvContentsList),movedIndex);
                // Reselection runs right away here rather than from CollectionChanged, because the
                // move path is not gated by deleteItemCount.
                SelectItem();
            }
        }

        private void ui_menuItemMoveDownward_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as TransferListViewModel;

            if (viewModel != null)
            {
                // Same sequence as moving up, but the target comes from the lowest selected row.
                movedIndex = GetIndex(ui_lvContentsList.SelectedItems, ui_lvContentsList.Items, false);
                viewModel.MoveTransferList(GetReorderSelectedItems(ui_lvContentsList),movedIndex);
                SelectItem();
            }
        }
        /// <summary>
        /// Computes the move target: upward uses the smallest selected index minus 1, downward the
        /// largest plus 2, clamped to 0..Count. Example with 10 rows: selected 3 and 5 gives 2
        /// going up and 7 going down; selected 9 going down gives 11, clamped to 10; selected 0
        /// going up gives -1, clamped to 0. With an empty selection the result is 0.
        /// </summary>
        private int GetIndex(IList selectedItems,IList items, bool isPrev)
        {
            int obj = 0;
            if (selectedItems.Count > 0)
            {
                obj = items.IndexOf(selectedItems[0]);
                // Scans the remaining selected items for the minimum index (isPrev) or the maximum
                // index. An item missing from items has IndexOf -1, which never beats the minimum
                // test as a valid row.
                for (int i = 1; i < selectedItems.Count; i++)
                {
                    if (isPrev)
                    {
                        if (items.IndexOf(selectedItems[i]) < obj)
                        {
                            obj = items.IndexOf(selectedItems[i]);
                        }
                    }
                    else
                    {
                        if (items.IndexOf(selectedItems[i]) > obj)
                        {
                            obj = items.IndexOf(selectedItems[i]);
                        }
                    }
                }
                if (isPrev)
                {
                    obj -= 1;
                }
                else
                {
                    obj += 2;
                }
                // Clamping keeps the target a valid position between 0 and the row count.
                if(obj < 0)
                {
                    obj = 0;
                }
                else if(obj > items.Count)
                {
                    obj = items.Count;
                }
            }
            return obj;
        }

        private void ui_menuItemTransfer_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as TransferListViewModel;

            if (viewModel != null)
            {
                // Copies the selected references into a new list, so the view model gets a fixed
                // set even if SelectedItems changes while it works.
                ArrayList itemList = new ArrayList();
                itemList.AddRange(ui_lvContentsList.SelectedItems);
                viewModel.COMMAND_RetryTransfer(itemList);
            }
        }

        private void ui_menuItemTransferCancel_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as TransferListViewModel;

            if (viewModel != null)
            {
                // Copies the current selection for the same reason as the retry handler.
                ArrayList itemList = new ArrayList();
                itemList.AddRange(ui_lvContentsList.SelectedItems);
                viewModel.COMMAND_CancleTrasfer(itemList);
            }
        }

        private void ui_lvContentsList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Any exception in this handler is swallowed. The menu then opens with whatever
            // visibility and enabled states were set before the failure.
            try
            {
                // A right-click on a column header marks the event handled, which stops the menu
                // from opening; the code below still runs.
                var parentobj = Helper.FindByParentType(e.OriginalSource as DependencyObject, typeof(GridViewColumnHeader));
                if (parentobj != null)
                {
                    e.Handled = true;
                }

                // Read by reflection so any DataContext exposing CurrnetListType works. The result
                // is null when the value is missing or is not an EContentsListType.
                var currntList = ReflectionHelper.GetPropertyValue(this.DataContext, "CurrnetListType") as EContentsListType?;

                // The click landed on empty panel space, not on a row.
                if (e.OriginalSource is VirtualizingStackPanel || e.OriginalSource is WrapPanel)
                {
                    // With no rows there is nothing to select, so the menu is suppressed.
                    if (ui_lvContentsList.Items.Count <= 0)
                    {
                        e.Handled = true;
                        return;
                    }
                    // The selection is cleared, and only the entry tagged "SelectAll" stays
                    // visible. Separators and every other entry are collapsed.
                    ui_lvContentsList.UnselectAll();
                    foreach (Control c in ui_lvContentsList.ContextMenu.Items)
                    {
                        if (c is MenuItem)
                        {
                            // A MenuItem with a null Tag throws here, and the outer catch ends the
                            // handler.
                            string obj = (c as MenuItem).Tag.ToString();
                            if (obj == "SelectAll")
                            {
                                c.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                c.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                       {
                           c.Visibility = Visibility.Collapsed;
                       }
                    }

                }
                else
                {
                    // One selected row: every menu entry is made visible, then enabled or disabled
                    // by that row's status.
                    if (ui_lvContentsList.SelectedItems.Count == 1)
                    {
                        // Null when the row has no TransferStatus of that enum type. Every status
                        // branch below then falls to its final else.
                        var transferStatus = ReflectionHelper.GetPropertyValue(ui_lvContentsList.SelectedItem,"TransferStatus") as ETransferStatus?;
                        foreach (Control c in ui_lvContentsList.ContextMenu.Items)
                        {
                            if (c is MenuItem)
                            {
                                c.Visibility = Visibility.Visible;
                                var obj = (c as MenuItem).Tag.ToString();
                                var list = currntList;
                                // Upload rules: Ready allows only selection and Cancel Transfer.
                                // Progress allows everything but Transfer. Failed and Cancelled
                                // allow everything but Cancel Transfer. Completed blocks both
                                // transfer actions. Any other status disables all items.
                                if (list == EContentsListType.Transfer && list != null)
                                {
                                    var status = transferStatus;
                                    if (status == ETransferStatus.TransferReady && status != null)
                                    {
                                        if (obj == "SelectAll" || obj == "UnSelectAll" || obj == "TransferCancel")
                                        {
                                            c.IsEnabled = true;
                                        }
                                        else
                                        {
                                            c.IsEnabled = false;
                                        }
                                    }
                                    else if (status == ETransferStatus.Transfering && status != null)
                                    {
                                        if (obj == "Transfer")
                                        {
                                            c.IsEnabled = false;
                                        }
                                        else
                                        {
                                            c.IsEnabled = true;
                                        }
                                    }
                                    else if (status == ETransferStatus.TransferFailed || status == ETransferStatus.TransferCancelled)
                                    {
                                        if (obj == "TransferCancel")
                                        {
                                            c.IsEnabled = false;
                                        }
                                        else
                                        {
                                            c.IsEnabled = true;
                                        }
                                    }
                                    else if (status == ETransferStatus.TransferCompleted && status != null)
                                    {
                                        if (obj == "Transfer" || obj == "TransferCancel")
                                        {
                                            c.IsEnabled = false;
                                        }
                                        else
                                        {
                                            c.IsEnabled = true;
                                        }
                                    }
                                    else
                                    {
                                        c.IsEnabled = false;
                                    }
                                }
                                else if (currntList == EContentsListType.Backup)
                                {
                                    // Backup rules: Ready enables only SelectAll, UnSelectAll and
                                    // BackupCancel. Cancelled and Completed enable all but
                                    // BackupCancel. Any other status, including Transfering and
                                    // Failed, disables every entry. For a list type that is
                                    // neither Transfer nor Backup, entries become visible but keep
                                    // their earlier enabled state.
                                    var status = transferStatus;
                                    if (status == ETransferStatus.TransferReady && status != null)
                                    {
                                        if (obj == "SelectAll" || obj == "UnSelectAll" || obj == "BackupCancel")
                                        {
                                            c.IsEnabled = true;
                                        }
                                        else
                                        {
                                            c.IsEnabled = false;
                                        }
                                    }
                                    else if (status == ETransferStatus.TransferCancelled && status != null)
                                    {
                                        if (obj == "BackupCancel")
                                        {
                                            c.IsEnabled = false;
                                        }
                                        else
                                        {
                                            c.IsEnabled = true;
                                        }
                                    }
                                    else if (status == ETransferStatus.TransferCompleted && status != null)
                                    {
                                        if (obj == "BackupCancel")
                                        {
                                            c.IsEnabled = false;
                                        }
                                        else
                                        {
                                            c.IsEnabled = true;
                                        }
                                    }
                                    else
                                    {
                                        c.IsEnabled = false;
                                    }
                                }
                            }
                            else
                            {
                                // Non-MenuItem controls such as separators are only made visible.
                                c.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    else if (ui_lvContentsList.SelectedItems.Count > 1)
                    {
                        // Several rows selected: the statuses are folded into three flags, then
                        // mapped onto the menu entries by tag.
                        if (currntList == EContentsListType.Transfer)
                        {
                            // IsContainsReadyItem becomes true on any Ready row.
                            // IsAllProgressStatus stays true only while no row is Transfering or
                            // Completed. IsAllCompletedStatus stays true only while no row is
                            // Completed or Cancelled. Failed rows change none of the flags.
                            bool IsContainsReadyItem = false;
                            bool IsAllProgressStatus = true;
                            bool IsAllCompletedStatus = true;
                            if (ui_lvContentsList.SelectedItems.Count >= 1)
                            {
                                foreach (var item in ui_lvContentsList.SelectedItems)
                                {
                                    // The direct cast throws when a row lacks TransferStatus, and
                                    // the outer catch then abandons the menu setup.
                                    var transferStatus = (ETransferStatus)ReflectionHelper.GetPropertyValue(item, "TransferStatus");
                                    switch (transferStatus)
                                    {
                                        case ETransferStatus.TransferReady: IsContainsReadyItem = true;
                                            break;
                                        case ETransferStatus.Transfering: IsAllProgressStatus = false;
                                            break;
                                        case ETransferStatus.TransferCompleted: IsAllProgressStatus =
                                                                     IsAllCompletedStatus = false;
                                            break;
                                        case ETransferStatus.TransferCancelled: IsAllCompletedStatus = false;
                                            break;
                                    }
                                    // Once all three flags have reached their final values,
                                    // further rows cannot change the result, so the scan stops.
                                    if (IsContainsReadyItem && IsAllCompletedStatus == false &&
                                        IsAllProgressStatus == false)
                                    {
                                        break;
                                    }
                                }
                            }

                            // Example: the selection {Failed, Cancelled} gives Ready false,
                            // Progress true and Completed false. Delete, MoveUp, MoveDown and
                            // Transfer are then enabled, and TransferCancel is disabled.
                            foreach (Control c in ui_lvContentsList.ContextMenu.Items)
                            {
                                if (c is MenuItem)
                                {
                                    if (((MenuItem)c).Tag != null)
                                    {
                                        if (!string.IsNullOrEmpty(((MenuItem)c).Tag.ToString()))
                                        {
                                            c.Visibility = Visibility.Visible;
                                            var tag = ((MenuItem)c).Tag.ToString();
                                            // Tags are matched case-insensitively. Entries with a
                                            // null or empty Tag keep both their visibility and
                                            // enabled state.
                                            switch (tag.ToUpper())
                                            {
                                                case "DELETE":
                                                    ((MenuItem)c).IsEnabled = !IsContainsReadyItem;
                                                    break;
                                                case "MOVEUP":
                                                    ((MenuItem)c).IsEnabled = !IsContainsReadyItem;
                                                    break;
                                                case "MOVEDOWN":
                                                    ((MenuItem)c).IsEnabled = !IsContainsReadyItem;
                                                    break;
                                                case "TRANSFER":
                                                    ((MenuItem)c).IsEnabled = !IsContainsReadyItem &&
                                                                              IsAllProgressStatus;
                                                    break;
                                                case "TRANSFERCANCEL":
                                                    ((MenuItem)c).IsEnabled = IsAllCompletedStatus;
                                                    break;
                                                default:
                                                    ((MenuItem) c).IsEnabled = true;
                                                    break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    c.Visibility = Visibility.Visible;
                                }
                            }
                        }
                        else if (currntList == EContentsListType.Backup)
                        {
                            // IsContainsReadyItem starts true and is cleared by any Ready row, so
                            // it is true only when no Ready row is selected. IsAllCompletedStatus
                            // is cleared by any Completed or Cancelled row.
                            bool IsContainsReadyItem = true;
                            bool IsAllCompletedStatus = true;
                            if (ui_lvContentsList.SelectedItems.Count >= 1)
                            {
                                foreach (var item in ui_lvContentsList.SelectedItems)
                                {
                                    var transferStatus = (ETransferStatus)ReflectionHelper.GetPropertyValue(item, "TransferStatus");
                                    switch (transferStatus)
                                    {
                                        case ETransferStatus.TransferReady: IsContainsReadyItem = false;
                                            break;
                                        case ETransferStatus.TransferCompleted: IsAllCompletedStatus = false;
                                            break;
                                        case ETransferStatus.TransferCancelled: IsAllCompletedStatus = false;
                                            break;
                                        default:
                                            break;
                                    }
                                    // Both flags are already false, so later rows cannot change
                                    // the outcome.
                                    if (IsContainsReadyItem == false && IsAllCompletedStatus == false)
                                    {
                                        break;
                                    }
                                }
                            }
                            // Only Delete and BackupCancel change their enabled state here. Other
                            // tagged entries are made visible and keep their earlier state.
                            // Example: {Ready, Completed} disables both Delete and BackupCancel.
                            foreach (Control c in ui_lvContentsList.ContextMenu.Items)
                            {
                                if (c is MenuItem)
                                {
                                    if (((MenuItem)c).Tag != null && !string.IsNullOrEmpty(((MenuItem)c).Tag.ToString()))
                                    {
                                        c.Visibility = Visibility.Visible;
                                        var tag = ((MenuItem)c).Tag.ToString();
                                        switch (tag.ToUpper())
                                        {
                                            case "DELETE":
                                                ((MenuItem)c).IsEnabled = IsContainsReadyItem;
                                                break;
                                            case "BACKUPCANCEL":
                                                ((MenuItem)c).IsEnabled = IsAllCompletedStatus;
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    c.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void ui_buttonRetryTransfer_Click(object sender, RoutedEventArgs e)
        {
            // A row button's DataContext is its row item, so only that row is retried, whatever
            // the current selection is.
            var obj = sender as Button;
            var viewModel = this.DataContext as TransferListViewModel;

            if (obj != null && viewModel != null)
            {
                ArrayList itemList = new ArrayList();
                itemList.Add(obj.DataContext);
                viewModel.COMMAND_RetryTransfer(itemList);
            }
        }

        private void ui_buttonCancleTrasfer_Click(object sender, RoutedEventArgs e)
        {
            var obj = sender as Button;
            var viewModel = this.DataContext as TransferListViewModel;

            if (obj != null && viewModel != null)
            {
                ArrayList itemList = new ArrayList();
                itemList.Add(obj.DataContext);
                viewModel.COMMAND_CancleTrasfer(itemList);
            }
        }
        private void ui_buttonOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // Returns early when the row has no LocalFilePath.
            var localFolderPath = ReflectionHelper.GetPropertyValue((sender as FrameworkElement).DataContext, "LocalFilePath");
            if (localFolderPath == null)
                return;
            
            var p = new ProcessStartInfo {FileName = "explorer.exe"};
            var folder = ReflectionHelper.GetPropertyValue((sender as FrameworkElement).DataContext, "LocalFilePath") as string;
            // A string path is passed to Explorer with a leading quote and a trailing backslash. A
            // non-null value that is not a string falls back to the drive root.
            if (folder != null)
                p.Arguments = "\"" + folder + "\\";
            else
                p.Arguments = "c:\\";
            // Launches Explorer as a separate process; the handler does not wait for it.
            Process.Start(p);
        }
        private void ui_buttonDelete_Click(object sender, RoutedEventArgs e)
        {           
            var obj = sender as Button;
            var viewModel = this.DataContext as TransferListViewModel;

            if (obj != null && viewModel != null)
            {
                // Storing the clicked row first lets CheckDeleteIndex go on when that row is the
                // only one selected. If a different single row is selected, CheckDeleteIndex
                // returns early.
                deletedIndex = ui_lvContentsList.Items.IndexOf(obj.DataContext);
                // Indices must be recorded before the view model removes rows, because afterwards
                // the items are no longer in the list.
                CheckDeleteIndex();
                ArrayList itemList = new ArrayList();
                itemList.Add(obj.DataContext);
                viewModel.COMMAND_RemoveTransferElement(itemList);
            }
        }

        private void ui_buttonAllDelete_Click(object sender, RoutedEventArgs e)
        {
            // Passes every row to the view model but does not call CheckDeleteIndex, so no
            // follow-up selection is computed here.
            ArrayList itemList = new ArrayList();
            itemList.AddRange(ui_lvContentsList.Items);       
            var viewModel = this.DataContext as TransferListViewModel;

            if (viewModel != null)
            {
                viewModel.COMMAND_RemoveTransferElement(itemList);
            }
        }

        /// <summary>
        /// Command-binding execution shares the context menu's delete path.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteItems();
        }

        #endregion

        public void DeleteItems()
        {
            var viewModel = this.DataContext as TransferListViewModel;

            if (viewModel != null)
            {
                // Must run before removal, for the same reason as in the row delete handler.
                CheckDeleteIndex();

                ArrayList itemList = new ArrayList();
                itemList.AddRange(ui_lvContentsList.SelectedItems);
                viewModel.COMMAND_RemoveTransferElement(itemList);
            }
        }

        public bool HasItems()
        {
            if (ui_lvContentsList.Items.Count > 0)
            {
                return true;
            }
            return false;
        }

        public bool IsSelectedItems()
        {
            if (ui_lvContentsList.SelectedItems.Count > 0)
            {
                return true;
            }
            return false;
        }

        public int SelectedItemsCount()
        {
            return ui_lvContentsList.SelectedItems.Count;
        }

        public int ItemsCount()
        {
            return ui_lvContentsList.Items.Count;
        }

        public void SelectAll(bool IsSelect)
        {
            if (IsSelect)
            {
                ui_lvContentsList.SelectAll();
            }
            else
            {
                ui_lvContentsList.UnselectAll();
            }
        }

        /// <summary>
        /// Returns true only when there is a selection and every selected row has a TransferStatus
        /// other than Ready. Example: {Completed, Failed} gives true; {Completed, Ready} or an
        /// empty selection gives false.
        /// </summary>
        public bool CanDeleteItems()
        {
            if (ui_lvContentsList.SelectedItems.Count > 0)
            {
                foreach (var item in ui_lvContentsList.SelectedItems)
                {
                    // A row without the property blocks deletion, and it also keeps the unboxing
                    // cast below from running on null.
                    if (ReflectionHelper.GetPropertyValue(item, "TransferStatus") == null)
                        return false;
                    
                    var transferStatus = (ETransferStatus)ReflectionHelper.GetPropertyValue(item, "TransferStatus");
                    if (transferStatus == ETransferStatus.TransferReady)
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns indices in selection order, not sorted, with -1 for any item missing from items.
        /// It returns null if an exception is raised.
        /// </summary>
        private List<Int32> GetSelectedIndex(IList selectedItems, IList items)
        {
            try
            {
                List<Int32> orginalList = new List<int>();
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
        /// Returns the selected items in list order rather than click order. As a side effect it
        /// stores their indices in indexList for SelectItem. It returns null on any exception,
        /// including a null index list.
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
        /// For a multi-row delete, this reduces the selection to one landing index: the last
        /// selected index + 1 - count. Example: rows 2, 3 and 5 give 5 + 1 - 3 = 3, so indexList
        /// becomes [3] and three Removes are expected. With no selection nothing is recorded.
        /// </summary>
        private void CheckDeleteIndex()
        {
            if (ui_lvContentsList.SelectedItems.Count > 0)
            {
                isDelete = true;

                indexList = GetSelectedIndex(ui_lvContentsList.SelectedItems, ui_lvContentsList.Items);
                if (indexList.Count < 0)
                    return;

                // One selected row that differs from the recorded row stops here. indexList then
                // holds that row, and deletedIndex and deleteItemCount are left unchanged.
                if (indexList.Count == 1 && deletedIndex != indexList[0])
                    return;

                indexList.Sort();
                deleteItemCount = indexList.Count();
                // With a single row that matches deletedIndex, this yields the same index, because
                // the next row slides into its place.
                deletedIndex = indexList[indexList.Count - 1] + 1 - indexList.Count;

                // indexList is replaced by the landing index, so SelectItem takes its equal-index
                // branch.
                indexList.Clear();
                indexList.Add(deletedIndex);
            }
        }

        /// <summary>
        /// Adds rows to the existing selection without clearing it first. The delete state takes
        /// priority over the move state. Index errors are caught, and every path ends by clearing
        /// all pending state.
        /// </summary>
        private void SelectItem()
        {
            try
            {
                if (ui_lvContentsList.Items.Count > 0)
                {
                    // Delete path. With one index equal to deletedIndex, the row now at that index
                    // is selected, or the last row when the index is past the end. Example:
                    // deleting rows 2, 3 and 5 out of 6 gives landing index 3, beyond the 3
                    // remaining rows (0 to 2), so the last row, index 2, is selected.
                    if (deletedIndex != -1 && indexList != null)
                    {
                        if (indexList.Count == 1)
                        {
                            // When the remaining index lies before the deleted row it keeps its
                            // position; when it lies after, it has moved up by one.
                            if (indexList[0] == deletedIndex)
                            {
                                if (deletedIndex > ui_lvContentsList.Items.Count - 1)
                                {
                                    (ui_lvContentsList as ListBox).SelectedItems.Add(ui_lvContentsList.Items[ui_lvContentsList.Items.Count - 1]);
                                }
                                else
                                {
                                    (ui_lvContentsList as ListBox).SelectedItems.Add(ui_lvContentsList.Items[deletedIndex]);
                                }
                            }
                            else if (deletedIndex > indexList[0])
                            {
                                (ui_lvContentsList as ListBox).SelectedItems.Add(ui_lvContentsList.Items[indexList[0]]);
                            }
                            else
                            {
                                (ui_lvContentsList as ListBox).SelectedItems.Add(ui_lvContentsList.Items[indexList[0] - 1]);
                            }
                        }
                        else
                        {
                            // Same shift rule for several indices: indices before deletedIndex are
                            // kept, later ones move down by one, and the deleted index itself and
                            // negative indices are skipped.
                            indexList.Sort();
                            foreach (int i in indexList)
                            {
                                if (i >= 0)
                                {
                                    if (deletedIndex > i)
                                    {
                                        (ui_lvContentsList as ListBox).SelectedItems.Add(ui_lvContentsList.Items[i]);
                                    }
                                    else if (deletedIndex != i)
                                    {
                                        (ui_lvContentsList as ListBox).SelectedItems.Add(ui_lvContentsList.Items[i-1]);
                                    }
                                }
                            }
                        }
                    }
                    else if (movedIndex != -1 && indexList != null)
                    {
                        // Move path. It counts how many moved rows sat before the target and
                        // selects a block of indexList.Count rows starting at movedIndex minus
                        // that count. Example: rows 3 and 5 moved down to 7 give a count of 2 and
                        // select rows 5 and 6; moved up to 2, the count is 0 and rows 2 and 3 are
                        // selected.
                        int preMovedCount = Convert.ToInt32(indexList.LongCount<int>(i => i < movedIndex));
                        for (int i = movedIndex - preMovedCount; i < movedIndex + (indexList.Count - preMovedCount); i++)
                        {
                            (ui_lvContentsList as ListBox).SelectedItems.Add(ui_lvContentsList.Items[i]);
                        }
                    }
                }
                // Clears the pending state, so the next delete or move starts fresh.
                movedIndex = -1;
                deletedIndex =  -1;
                indexList = null;
            }
            catch
            {
                // After a failed reselection the same state is cleared, so stale indices are not
                // reused.
                movedIndex = -1;
                deletedIndex = -1;
                indexList = null;
            }
        }
    }
}
