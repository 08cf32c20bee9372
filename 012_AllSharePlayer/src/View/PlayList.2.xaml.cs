/*
 * Code-behind for the playlist view: it keeps the list's selection in step with the shared player
 * model and view model, and routes play, delete, move, drag-drop, rating and send actions to
 * PlayListVM. Delete and move handlers use a fixed call order. They first record the affected
 * position in deletedIndex or movedIndex and the selected positions in indexList, then call the
 * view model, then call SelectItem, which reselects rows from those fields and resets them. The
 * preview mouse handlers set the IsDelete flag, and the double-click handlers read and clear it,
 * so a double-click that begins on a button is not also treated as play or add. Sorting goes
 * through uc_sortMenuCtrl and the column headers, and the chosen column and direction live in
 * LastSortHeader and _lastSortDirection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AllShareCore.Commands;
using AllSharePlayer.PlayerViewModels;
using AllShareCore.Models;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using AllShare.Media.Player;
using System.Windows.Input;
using System.Windows;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using UI.ViewUtil;
using UI.Controls;
using Common.Debug;
using UI.Dialogs;

namespace AllSharePlayer.View
{
    /// <summary>
    /// PlayList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PlayList : UserControl
    {
        /// <summary>
        /// Position of the row removed by a delete, or a position derived from the selection by
        /// CheckDeleteIndex; -1 means no delete is pending, and SelectItem resets it to -1 after
        /// every pass.
        /// </summary>
        int deletedIndex = -1;
        /// <summary>
        /// Insertion position handed to MoveSelectedPlayItems for a move or a drop; -1 means no
        /// move is pending, and SelectItem resets it after use.
        /// </summary>
        int movedIndex = -1;
        /// <summary>
        /// Header that currently shows the sort arrow, so its arrow template can be removed when
        /// another column or no column becomes the sort key.
        /// </summary>
        private GridViewColumnHeader _lastSortHeader;
        /// <summary>
        /// Starts as the enum's default value, Ascending, until SortingHeaderTemplate or
        /// PreferenceSortingHeaderTemplate reads the sort control's description.
        /// </summary>
        private ListSortDirection _lastSortDirection;
        /// <summary>
        /// Set when the second click of a double-click lands on a button; each double-click handler
        /// that sees it clears it and returns without acting.
        /// </summary>
        bool IsDelete = false;
        /// <summary>
        /// True when the last single click began inside a Button, so a following second click can
        /// be turned into IsDelete.
        /// </summary>
        bool IsFirstDelete = false;

        /// <summary>
        /// Selected row positions shared between the gather step (GetReorderSelectedItems or
        /// CheckDeleteIndex) and SelectItem; null means no reselection is pending.
        /// </summary>
        List<int> indexList = null;

        /// <summary>
        /// Tag of the active sort column ("None" when unsorted); the tooltip loader reads it to
        /// pick which detail template to show.
        /// </summary>
        public static readonly DependencyProperty LastSortHeaderProperty =
            DependencyProperty.Register("LastSortHeader", typeof(string),
            typeof(PlayList), null);

        /// <summary>
        /// When this flips to true, the callback clears the list's selection; it is bound to the
        /// DataContext property of the same name in the constructor.
        /// </summary>
        public static readonly DependencyProperty IsItemsAddedProperty =
            DependencyProperty.Register("IsItemsAdded", typeof(bool),
            typeof(PlayList), new FrameworkPropertyMetadata(IsItemsAddedChanged));


        /// <summary>
        /// Bound TwoWay in the constructor, so SortingHeaderTemplate can reset it to false; that
        /// reset lets the next true from the view model raise the callback again.
        /// </summary>
        public static readonly DependencyProperty IsPlayListCollectionChangedProperty =
            DependencyProperty.Register("IsPlayListCollectionChanged", typeof(bool),
            typeof(PlayList), new FrameworkPropertyMetadata(OnIsPlayListCollectionChanged));

        /// <summary>
        /// When this becomes true, the selection is cleared, and the collection-changed handler
        /// then selects the next added item that is stopped.
        /// </summary>
        public static readonly DependencyProperty SelectedPlayerProperty =
            DependencyProperty.Register("SelectedPlayer", typeof(bool),
            typeof(PlayList), new FrameworkPropertyMetadata(OnSelectedPlayerChanged));

        public string LastSortHeader
        {
            get { return (string)GetValue(LastSortHeaderProperty); }
            set { SetValue(LastSortHeaderProperty, value); }
        }

        public bool IsItemsAdded
        {
            get { return (bool)base.GetValue(IsItemsAddedProperty); }
            set { SetValue(IsItemsAddedProperty, value); }
        }

        public bool IsPlayListCollectionChanged
        {
            get { return (bool)base.GetValue(IsPlayListCollectionChangedProperty); }
            set { SetValue(IsPlayListCollectionChangedProperty, value); }
        }

        public bool SelectedPlayer
        {
            get { return (bool)base.GetValue(SelectedPlayerProperty); }
            set { SetValue(SelectedPlayerProperty, value); }
        }

        /// <summary>
        /// Only a change to true matters: it resets the sort control to "None", so the header arrow
        /// no longer claims an order after the playlist content changed.
        /// </summary>
        private static void OnIsPlayListCollectionChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;

            if ((bool)args.NewValue && depObj is PlayList)
            {
                (depObj as PlayList).uc_sortMenuCtrl.SortColumn = "None";
            }
        }
        /// <summary>
        /// Clearing the selection on true keeps newly added items from joining an older selection.
        /// </summary>
        private static void IsItemsAddedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;

            bool isItemsAdded = (bool)args.NewValue;
            if (isItemsAdded)
            {
                PlayList list = depObj as PlayList;

                if (list != null)
                {
                    list.ui_ListViewPlayList.SelectedItems.Clear();
                }                    
            }
        }

        /// <summary>
        /// Clearing the selection here lets ui_ListViewPlayList_CollectionChanged select the newly
        /// added stopped item on its own.
        /// </summary>
        private static void OnSelectedPlayerChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;

            bool selectedPlayer = (bool)args.NewValue;
            if (selectedPlayer)
            {
                PlayList list = depObj as PlayList;
                if (list != null)
                {
                    list.ui_ListViewPlayList.SelectedItems.Clear();
                }
                   
            }
        }

        /// <summary>
        /// Wires the shared command bindings, the mode radio buttons and the empty-list panel, and
        /// binds two dependency properties to the DataContext.
        /// </summary>
        public PlayList()
        {
            InitializeComponent();

            // Collection-change tracking and the initial sort state are set up on Loaded, because
            // ui_ListViewPlayList.Items and the header lookup are used there.
            Loaded += PlayList_Loaded;

            // These bindings come from one shared AllShareCommandBindings instance, so Pause, add
            // and send commands raised inside this control reach the same handlers as elsewhere.
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_Pause);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_AddContentsToPlayer);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendAllContentsToPlayer);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendSelectedContentsToPlayer);

            ui_RadioButtonTextMode.Click += ui_RadioButtonTextMode_Click;
            ui_RadioButtonImageMode.Click += ui_RadioButtonImageMode_Click;
            this.ui_NoContentAlerPanel.MouseDoubleClick += ui_NoContentAlerPanel_MouseDoubleClick;

            // TwoWay, so the false written by SortingHeaderTemplate is pushed back to the source
            // property.
            Binding b = new Binding("IsPlayListCollectionChanged");
            b.Mode = BindingMode.TwoWay;
            SetBinding(PlayList.IsPlayListCollectionChangedProperty,b);
            // One-way default binding: the view model drives IsItemsAdded, and this control only
            // reacts to it.
            SetBinding(PlayList.IsItemsAddedProperty, new Binding("IsItemsAdded"));
            
        }

        /// <summary>
        /// Double-clicking the "no content" panel runs the add button's command of the enclosing
        /// PlayerMainView, which is found by walking up to the element named uc_playerMainView.
        /// </summary>
        void ui_NoContentAlerPanel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement view= this.Parent as FrameworkElement;
            if (view == null) return;
            PlayerMainView mainView = Helper.FindParent(view, "uc_playerMainView") as PlayerMainView;
            if (mainView != null)
            {
                // A double-click that started on a button only clears the flag, so the add dialog
                // is not opened as a side effect.
                if (IsDelete)
                {
                    IsDelete = false;
                    return;
                }
                mainView.uc_PlayerBottomToolArea.ui_buttonAdd.Command.Execute(null);
            }
        }


        /// <summary>
        /// Does nothing while the empty-list panel is shown; otherwise it hooks the list's
        /// ScrollViewer so the selected item is scrolled into view once the tile layout has loaded.
        /// </summary>
        void ui_RadioButtonImageMode_Click(object sender, RoutedEventArgs e)
        {

            if (this.ui_NoContentAlerPanel.Visibility == Visibility.Visible)
                return;

            // The handler is attached at click time and removed in sc_Loaded on its first call, so
            // it runs once per switch to image mode.
            ScrollViewer sr = Helper.FindVisualChild<ScrollViewer>(this.ui_ListViewPlayList);
            sr.Loaded += new RoutedEventHandler(sc_Loaded);
        }
        /// <summary>
        /// Estimates the vertical offset of the selected tile's row from the first container's
        /// height. Example with tilePanel.Row 4, SelectedIndex 9 and at least 4 items: cnt = 9/4 =
        /// 2, then 9 &gt; 4 adds 1 to give 3, and the offset is (height + 10) * 2.
        /// </summary>
        void sc_Loaded(object sender, RoutedEventArgs e)
        {
            
            ScrollViewer sr =sender as ScrollViewer;
            if (sr == null) return;
            // Unsubscribing first keeps later loads of this ScrollViewer from re-scrolling.
            sr.Loaded -= new RoutedEventHandler(sc_Loaded);
            
            ScrollBar sb = Helper.FindVisualChild<ScrollBar>(sr);
            
            VirtualizingTilePanel tilePanel = Helper.FindVisualChild<VirtualizingTilePanel>(this.ui_ListViewPlayList);

            // Without a realized first container there is no row height to measure, so nothing is
            // scrolled.
            FrameworkElement container = (ui_ListViewPlayList.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement);
            if (container == null) return;
            
            int cnt;
            // A Row of 0 would divide by zero, so that case uses cnt 1, which gives offset 0, the
            // top of the list.
            if (tilePanel.Row > 0)
            {
                cnt = this.ui_ListViewPlayList.SelectedIndex / tilePanel.Row;

                if (this.ui_ListViewPlayList.SelectedIndex > tilePanel.Row)
                {
                    if((ui_ListViewPlayList.Items.Count/tilePanel.Row)>0)
                        cnt = cnt +1;
                }
            }
            else
            {
                cnt = 1;
            }

            // Each row is taken as the container height plus 10; cnt - 1 rows are skipped above
            // the target.
            sr.ScrollToVerticalOffset(((container.ActualHeight + 10) * (cnt - 1)));
        }

        /// <summary>
        /// Text mode uses the same one-shot Loaded hook on the ScrollViewer as image mode.
        /// </summary>
        void ui_RadioButtonTextMode_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer sr = Helper.FindVisualChild<ScrollViewer>(this.ui_ListViewPlayList);
            sr.Loaded += new RoutedEventHandler(TextMode_Loaded);
        }
        /// <summary>
        /// Scrolls to SelectedIndex - 1 as a direct offset and unhooks itself after the first call.
        /// </summary>
        void TextMode_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ScrollViewer).Loaded -= new RoutedEventHandler(TextMode_Loaded);
            
            ScrollBar sb = Helper.FindVisualChild<ScrollBar>(sender as ScrollViewer);
            VirtualizingStackPanel stackPanel = Helper.FindVisualChild<VirtualizingStackPanel>(this.ui_ListViewPlayList);
            FrameworkElement container = (ui_ListViewPlayList.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement);
            (sender as ScrollViewer).ScrollToVerticalOffset(this.ui_ListViewPlayList.SelectedIndex - 1);
        }

        /// <summary>
        /// Pushes the selection to the player model in on-screen order rather than the order the
        /// items were selected. It marks each model IsSelected and also refreshes the indexList
        /// field through GetReorderSelectedItems.
        /// </summary>
        private void ReorderSelectedItems()
        {
            ArrayList list = GetReorderSelectedItems();
            ArrayList arrList = new ArrayList();
            foreach (MediaElementViewModel item in list)
            {
                MediaElementModel itemModel = item.GetModel();
                itemModel.IsSelected = true;
                arrList.Add(itemModel);
                int index = this.ui_ListViewPlayList.Items.IndexOf(item);
            }
            PlayerMainModel.Instance.SelectedPlayer.PlayList.SelectedItems = arrList;
        }

        /// <summary>
        /// Clears the sort column and applies it at once, so SortThumbnail removes the header arrow
        /// and sets LastSortHeader to "None".
        /// </summary>
        private void SortColumnNone()
        {
            uc_sortMenuCtrl.SortColumn = "None";
            SortThumbnail();
        }

        /// <summary>
        /// Mirrors the list selection into PlayList.SelectedItems and finds the selected item with
        /// the lowest row index. While a track is playing or paused, that topmost item becomes the
        /// new PlayIndex if it can play, and it is also published as PlayListVM.SelectedItem.
        /// </summary>
        void PlayList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = this.ui_ListViewPlayList.SelectedItem;

            ArrayList list = new ArrayList();

            // Starts at Int32.MaxValue so the first selected item always wins the lowest-index
            // comparison. Example: selecting rows 7, 2 and 5 leaves idx 2.
            int idx = Int32.MaxValue;
            MediaElementModel itemSelect = null;
            MediaElementModel itemModel;
            int index;

            foreach (MediaElementViewModel item in this.ui_ListViewPlayList.SelectedItems)
            {
                itemModel = item.GetModel();
                itemModel.IsSelected = true;
                list.Add(itemModel);
                index = this.ui_ListViewPlayList.Items.IndexOf(item);

                if (idx > index)
                {
                    itemSelect = itemModel;
                    idx = index;
                }
                
                
            }

           

            // Assigned even when empty, so a cleared selection also clears the model's selection.
            PlayerMainModel.Instance.SelectedPlayer.PlayList.SelectedItems = list;

            if (list.Count > 0)
            {
                if (PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.PlayState == PlayerState.PLAYING
                    || PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.PlayState == PlayerState.PAUSED)
                {
                    // Returning here also skips the PlayListVM.SelectedItem update below, so a
                    // non-playable top item during playback leaves the view model's selected item
                    // unchanged.
                    if (itemSelect == null || !itemSelect.CanPlay)
                        return;
                    PlayerMainModel.Instance.SelectedPlayer.PlayIndex = PlayerMainModel.Instance.SelectedPlayer.PlayList.IndexOf(itemSelect);
                    PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.NotifySelectedMediaChanged(itemSelect);
                }

                // idx is a row found in the loop above, so it is a valid index whenever list is
                // not empty.
                var mediaItem = ui_ListViewPlayList.Items[idx] as MediaElementViewModel;
                if (mediaItem != null)
                    PlayerMainViewModel.Instance.PlayListVM.SelectedItem = mediaItem;

            }
            else
            {
                PlayerMainViewModel.Instance.PlayListVM.SelectedItem = null;
            }
        }

        /// <summary>
        /// Double-clicking a row plays the view model's selected item, unless the double-click
        /// began on a button.
        /// </summary>
        void PlayList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (IsDelete)
            {
                IsDelete = false;
                return;
            }

            PlayerMainViewModel.Instance.PlayListVM.PlaySelectedItem();
        }
        /// <summary>
        /// Variant with RoutedEventArgs that plays without the IsDelete check.
        /// </summary>
        void PlayList_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            PlayerMainViewModel.Instance.PlayListVM.PlaySelectedItem();
        }

        /// <summary>
        /// Play button inside a row template: the row's MediaElementViewModel comes from the
        /// button's DataContext, and any other DataContext is ignored.
        /// </summary>
        private void ui_buttonPlay_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement ui_button = sender as FrameworkElement;
            if (ui_button == null)
                return;

            if (ui_button.DataContext == null || !(ui_button.DataContext is MediaElementViewModel))
                return;

            MediaElementViewModel item = ui_button.DataContext as MediaElementViewModel;
            if (item == null)
                return;

            PlaySelectedItem(item);
        }
        /// <summary>
        /// Context-menu target whose DataContext is the destination PlayerElementModel; the current
        /// selection is copied and sent to that player.
        /// </summary>
        private void AddToDeviceListClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            PlayerElementModel playerModel = (PlayerElementModel)menuItem.DataContext;
          
            ArrayList arrList = new ArrayList();
            ListBox selectorBox = this.ui_ListViewPlayList;
            arrList.AddRange(selectorBox.SelectedItems);

            PlayerMainViewModel.Instance.PlayListVM.AddSelectedItemsToPlayer(playerModel, arrList);
        }

        private void OnRemoveSelectedList(object sender, RoutedEventArgs e)
        {
            RemoveSelectedItems();
        }

        /// <summary>
        /// Moves the selection up one place: GetIndex gives one above the topmost selected row.
        /// Example: rows 1 and 2 give insertion index 0.
        /// </summary>
        private void OnMovePlayItemsToUpward(object sender, RoutedEventArgs e)
        {
            // movedIndex and the indexList filled inside GetReorderSelectedItems are both read by
            // SelectItem, so the assignment, the move call and SelectItem must stay in this order.
            movedIndex = GetIndex(this.ui_ListViewPlayList.SelectedItems, this.ui_ListViewPlayList.Items, true);
            PlayerMainViewModel.Instance.PlayListVM.MoveSelectedPlayItems(GetReorderSelectedItems(), movedIndex);
            SelectItem();
        }

        /// <summary>
        /// Moves the selection down one place: GetIndex gives the bottom-most selected row plus 2,
        /// capped at the item count. Example: rows 1 and 2 give 4.
        /// </summary>
        private void OnMovePlayItemsToDownward(object sender, RoutedEventArgs e)
        {
            movedIndex = GetIndex(this.ui_ListViewPlayList.SelectedItems, this.ui_ListViewPlayList.Items, false);
            PlayerMainViewModel.Instance.PlayListVM.MoveSelectedPlayItems(GetReorderSelectedItems(), movedIndex);
            SelectItem();
        }

        /// <summary>
        /// The sender is the ListViewItem under the drop; dropping on its lower half inserts after
        /// it. Example: a drop on the lower half of row 3 gives movedIndex 4.
        /// </summary>
        private void ui_ListViewPlayList_Drop(object sender, DragEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;

            if (item == null)
                return;

            int index = this.ui_ListViewPlayList.ItemContainerGenerator.IndexFromContainer(item);
            bool isTopHalf = DragDropHelper.IsPointInTopHalf(this.ui_ListViewPlayList, e);
            if (!isTopHalf)
            {
                index++;
            }
            movedIndex = index;
            PlayerMainViewModel.Instance.PlayListVM.MoveSelectedPlayItems(GetReorderSelectedItems(), movedIndex);
            SelectItem();
        }

        /// <summary>
        /// Delete button inside a row. It removes only that row, but it first records the row's
        /// position so SelectItem can restore a suitable selection afterwards.
        /// </summary>
        private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement) || (sender as FrameworkElement).DataContext == null
                || !((sender as FrameworkElement).DataContext is MediaElementViewModel))
            {
                return;
            }

            Button button = sender as Button;
            if (button != null)
            {
                MediaElementViewModel data = (sender as FrameworkElement).DataContext as MediaElementViewModel;
                ArrayList list = new ArrayList();
                list.Add(data);
                // Taken before removal, while the row is still in Items.
                deletedIndex = ui_ListViewPlayList.Items.IndexOf(button.DataContext);
                // With exactly one other row selected, the clicked row's index is kept and
                // SelectItem later shifts that selection. With the clicked row selected, or with
                // several rows selected, the index is replaced by the value CheckDeleteIndex
                // derives from the selection.
                CheckDeleteIndex();
                PlayerMainViewModel.Instance.PlayListVM.RemoveSelectedPlayItems(list,false);
                SelectItem();
            }
        }

        /// <summary>
        /// Copies every row and calls RemoveSelectedPlayItems with true. No reselection follows,
        /// since nothing stays selected.
        /// </summary>
        private void OnRemoveAllPlayList(object sender, RoutedEventArgs e)
        {
            ListBox listbox = ui_ListViewPlayList;
            ArrayList list = new ArrayList();
            list.AddRange(listbox.Items);
            PlayerMainViewModel.Instance.PlayListVM.RemoveSelectedPlayItems(list, true);
        }
       
        /// <summary>
        /// Subscribes to Items.CollectionChanged on each Loaded and then sets the initial sort
        /// state.
        /// </summary>
        void PlayList_Loaded(object sender, RoutedEventArgs e)
        {
            ui_ListViewPlayList.Items.CollectionChanged+=new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ui_ListViewPlayList_CollectionChanged);
            InitSort();
        }
        /// <summary>
        /// Reacts only to Add actions. Nothing is done while IsItemsAdded is true; otherwise, when
        /// SelectedPlayer is set, the last row in Items is selected if its PlayState is STOPPED.
        /// </summary>
        private void ui_ListViewPlayList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (IsItemsAdded && e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {

                return;
            }

            if (SelectedPlayer && e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {                
                // The last item in Items is read as the newly added one, and its PlayState is read
                // by reflection.
                AllShare.Media.Player.PlayerState state = (PlayerState)ReflectionHelper.GetPropertyValue(this.ui_ListViewPlayList.Items[this.ui_ListViewPlayList.Items.Count - 1], "PlayState");
                if (state == PlayerState.STOPPED)
                {
                    this.ui_ListViewPlayList.SelectedItems.Add(this.ui_ListViewPlayList.Items[this.ui_ListViewPlayList.Items.Count - 1]);
                    // Resetting the flag makes this auto-select happen once per SelectedPlayer
                    // change to true.
                    SelectedPlayer = false;
                    
                }
            }
        }

        private void OnUnSelectionMenuItemClick(object sender, RoutedEventArgs e)
        {
            this.ui_ListViewPlayList.UnselectAll();
        }

        private void OnSelectionMenuItemClick(object sender, RoutedEventArgs e)
        {
            this.ui_ListViewPlayList.SelectAll();
        }

        /// <summary>
        /// Records whether a single click began inside a Button, so the second click of the same
        /// double-click sets IsDelete. Any later single click overwrites IsFirstDelete, so the flag
        /// only links clicks that Windows counts as one double-click.
        /// </summary>
        private void PlayList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                DependencyObject ObjSource = Helper.FindByParentType((DependencyObject)e.OriginalSource, typeof(Button));
                if (ObjSource != null)
                    IsFirstDelete = true;
                else
                    IsFirstDelete = false;
            }
            else if (e.ClickCount == 2 && IsFirstDelete)
            {
                IsDelete = true;
                IsFirstDelete = false;
            }
        }

        /// <summary>
        /// Same logic as PlayList_PreviewMouseLeftButtonDown, attached to the list itself.
        /// </summary>
        private void ui_ListViewPlayList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                DependencyObject ObjSource = Helper.FindByParentType((DependencyObject)e.OriginalSource, typeof(Button));
                if (ObjSource != null)
                    IsFirstDelete = true;
                else
                    IsFirstDelete = false;
            }
            else if (e.ClickCount == 2 && IsFirstDelete)
            {
                IsDelete = true;
                IsFirstDelete = false;
            }
        }

        private void ui_menuItemSendToPlayListSelectItem_Click(object sender, RoutedEventArgs e)
        {
            SendToPlayListSelectItem();
        }

        /// <summary>
        /// The menu item's Tag holds the rating as text or a number; Convert.ToInt32 turns it into
        /// the value written to each selected item.
        /// </summary>
        private void ui_menuItemPreference_Click(object sender, RoutedEventArgs e)
        {
            int rating = Convert.ToInt32((e.OriginalSource as MenuItem).Tag);

            foreach (MediaElementViewModel item in ui_ListViewPlayList.SelectedItems)
            {
                if (item == null)
                    continue;

                // Only items that can both play and be edited get the Rating property set, by
                // reflection; the rest are skipped silently.
                if (item.CanPlay == true && item.IsEditable == true)
                    ReflectionHelper.SetPropertyValue(item, "Rating", rating);
            }
        }

        /// <summary>
        /// Sets which context-menu entries are visible and enabled from the click target and the
        /// selection. With no selection and a target that is not a Panel, the menu is left as last
        /// set.
        /// </summary>
        private void ui_ListViewPlayList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Right-clicking a column header shows no menu at all.
            if (Helper.FindByParentType(e.OriginalSource as DependencyObject, typeof(GridViewColumnHeader)) != null)
            {
                e.Handled = true;
                ui_ListViewPlayList.ContextMenu.IsOpen = false;
                return;
            }

            // A Panel source means empty space was clicked: the selection is cleared and only the
            // SelectAll and Refresh items stay visible. Non-MenuItem controls such as separators
            // are hidden.
            if (e.OriginalSource is Panel)
            {
                this.ui_ListViewPlayList.UnselectAll();
                foreach (Control item in this.ui_ListViewPlayList.ContextMenu.Items)
                {
                    if (item is MenuItem)
                    {
                        // Every MenuItem here must have a Tag; its string value identifies the
                        // entry.
                        string Tag = (item as MenuItem).Tag.ToString();
                        if (Tag == "SelectAll" || Tag == "Refresh")
                            item.Visibility = Visibility.Visible;
                        else
                            item.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        item.Visibility = Visibility.Hidden;
                    }
                }
                return;
            }

            bool? canPlay;
            PlayerState state;
            bool? isEditable;
            bool? isConnected;

            // One selected item: its flags are read by reflection, and each MenuItem is first made
            // visible and then possibly hidden or disabled.
            if (this.ui_ListViewPlayList.SelectedItems.Count == 1)
            {
                canPlay = ReflectionHelper.GetPropertyValue(this.ui_ListViewPlayList.SelectedItem, "CanPlay") as bool?;
                isEditable = ReflectionHelper.GetPropertyValue(this.ui_ListViewPlayList.SelectedItem, "IsEditable") as bool?;
                isConnected = ReflectionHelper.GetPropertyValue(this.ui_ListViewPlayList.SelectedItem, "IsConnected") as bool?;
                state = (PlayerState)ReflectionHelper.GetPropertyValue(this.ui_ListViewPlayList.SelectedItem, "PlayState");
                foreach (Control item in this.ui_ListViewPlayList.ContextMenu.Items)
                {
                    item.Visibility = Visibility.Visible;

                    if (item is MenuItem)
                    {
                        string Tag = (item as MenuItem).Tag.ToString();

                        // Pause is shown instead of Play only when the item is PLAYING, playable
                        // and editable. Otherwise Play is shown.
                        if (state == PlayerState.PLAYING && canPlay == true && isEditable == true)
                        {
                            if (Tag == "Play")
                                item.Visibility = Visibility.Hidden;
                            else if (Tag == "Pause")
                                item.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            if (Tag == "Play")
                                item.Visibility = Visibility.Visible;
                            else if (Tag == "Pause")
                                item.Visibility = Visibility.Hidden;
                        }


                        // The first matching branch wins. SendToPlayList needs a connected item
                        // and an available player. Info is disabled only when isConnected is
                        // false. ItemMoveUp is off on row 0 and ItemMoveDown on the last row. Any
                        // other entry is enabled.
                        if (canPlay == false && Tag == "Play")
                            item.IsEnabled = false;
                        else if ((canPlay == false || isEditable == false) && Tag == "Rating")
                            item.IsEnabled = false;
                        else if (Tag == "SendToPlayList")
                        {
                            if (isConnected == false
                                || false == PlayerMainViewModel.Instance.PlayListVM.IsAvailablePlayer)
                                item.IsEnabled = false;
                            else
                                item.IsEnabled = true;
                        }
                        else if (isConnected == false && (Tag == "SendToPlayList" || Tag == "Info"))
                            item.IsEnabled = false;
                        else if (Tag == "SelectAll")
                        {
                            // SelectAll is disabled once every row is already selected.
                            if (this.ui_ListViewPlayList.SelectedItems.Count == this.ui_ListViewPlayList.Items.Count)
                                item.IsEnabled = false;
                            else
                                item.IsEnabled = true;
                        }
                        else if (Tag == "UnSelectAll")
                        {
                            if (this.ui_ListViewPlayList.SelectedItems.Count > 0)
                                item.IsEnabled = true;
                            else
                                item.IsEnabled = false;
                        }
                        else if (this.ui_ListViewPlayList.SelectedIndex == 0 && Tag == "ItemMoveUp")
                            item.IsEnabled = false;
                        else if (this.ui_ListViewPlayList.SelectedIndex == (this.ui_ListViewPlayList.Items.Count - 1) && Tag == "ItemMoveDown")
                            item.IsEnabled = false;
                        else
                            item.IsEnabled = true;
                    }
                }
            }
            else if (this.ui_ListViewPlayList.SelectedItems.Count > 1)
            {
                // Several items selected: each flag becomes true if any selected item qualifies,
                // so an entry stays enabled while at least one item can use it.
                bool isVisiblePlay = false;
                bool isEditPlay = false;
                bool isAvaliableWriting = false;
                bool isFileInfo = false;
                foreach (MediaElementViewModel item in this.ui_ListViewPlayList.SelectedItems)
                {
                    if (item != null)
                    {
                        if (item.CanPlay == true && item.IsEditable == true)
                            isEditPlay = true;
                        if (item.CanPlay)
                            isVisiblePlay = true;
                        if (item.IsConnected)
                        {
                            isAvaliableWriting = true;
                            isFileInfo = true;
                        }

                    }
                    // Once all four flags are true, no later item can change the result, so the
                    // scan stops early.
                    if (isEditPlay == true && isVisiblePlay == true && isAvaliableWriting == true && isFileInfo == true)
                        break;
                }
                foreach (Control item in this.ui_ListViewPlayList.ContextMenu.Items)
                {
                    item.Visibility = Visibility.Visible;
                    if (item is MenuItem)
                    {
                        string Tag = (item as MenuItem).Tag.ToString();
                        // Pause is always hidden when several items are selected, and Play is
                        // shown.
                        if (Tag == "Play")
                            item.Visibility = Visibility.Visible;
                        else if (Tag == "Pause")
                            item.Visibility = Visibility.Hidden;
                        
                        if (Tag == "Play")
                            item.IsEnabled = isVisiblePlay ;
                        else if (Tag == "Rating")
                            item.IsEnabled = isEditPlay ;
                        else if (Tag == "SendToPlayList")
                        {
                            // SendToPlayList also needs an available player; this check overrides
                            // the per-item flag.
                            if (!PlayerMainViewModel.Instance.PlayListVM.IsAvailablePlayer)
                                isAvaliableWriting = false;
                            item.IsEnabled = isAvaliableWriting ;
                        }
                        else if (Tag == "Info")
                            item.IsEnabled = isFileInfo ;
                        else if (Tag == "SelectAll")
                        {
                            if (this.ui_ListViewPlayList.SelectedItems.Count == this.ui_ListViewPlayList.Items.Count)
                                item.IsEnabled = false;
                            else
                                item.IsEnabled = true;
                        }
                        else if (Tag == "UnSelectAll")
                        {
                            if (this.ui_ListViewPlayList.SelectedItems.Count > 0)
                                item.IsEnabled = true;
                            else
                                item.IsEnabled = false;
                        }
                        else
                            item.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the tooltip template from the active sort column: duration, size, path or rating.
        /// The tooltip is hidden for MediaType, Title and None. For other values it stays visible
        /// and gets a null template.
        /// </summary>
        private void ui_controlToolTip_Loaded(object sender, RoutedEventArgs e)
        {

            ContentControl content = sender as ContentControl;
            if (content == null)
                return;

            DataTemplate template = null;

            if (LastSortHeader == "MediaType")
            {
                content.Visibility = Visibility.Hidden;
            }
            else if (LastSortHeader == "Title")
            {
                content.Visibility = Visibility.Hidden;
            }
            else if (LastSortHeader == "DurationString")
            {
                template = this.FindResource("key_templateDuration") as DataTemplate;
            }
            else if (LastSortHeader == "FileSize")
            {
                template = this.FindResource("key_templateFileSize") as DataTemplate;
            }
            else if (LastSortHeader == "FileLocation")
            {
                template = this.FindResource("key_templateItemPath") as DataTemplate;

            }
            else if (LastSortHeader == "Preference")
            {
                template = this.FindResource("key_templateTooTipRating") as DataTemplate;
            }
            else if (LastSortHeader == "None")
            {
                content.Visibility = Visibility.Hidden;
            }

            // Hidden tooltips keep their previous template; only visible ones get the new one.
            if(content.Visibility== Visibility.Visible)
                content.ContentTemplate = template;
        }
        /// <summary>
        /// A double-click on empty space (a Panel) outside any column header runs
        /// CMD_AddContentsToPlayer with parameter true, unless the double-click began on a button.
        /// </summary>
        private void ui_ListViewPlayList_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Panel)
            {

                GridViewColumnHeader _orgSen = Helper.FindByParentType(e.OriginalSource as DependencyObject, typeof(GridViewColumnHeader)) as GridViewColumnHeader;
                if (_orgSen == null)
                {
                    if (IsDelete)
                    {
                        IsDelete = false;
                        return;
                    }
                    AllShareCommands.CMD_AddContentsToPlayer.Execute(true, sender as IInputElement);
                }
            }
        }



        /// <summary>
        /// Snaps the thumbnail size slider to its minimum; the value is written only when it
        /// differs.
        /// </summary>
        private void ui_repeatButtonminimum_Click(object sender, RoutedEventArgs e)
        {
            if (ui_sliderThumbnailSize.Value != ui_sliderThumbnailSize.Minimum)
                ui_sliderThumbnailSize.Value = ui_sliderThumbnailSize.Minimum;
        }

        private void ui_repeatButtonmaximum_Click(object sender, RoutedEventArgs e)
        {
            if (ui_sliderThumbnailSize.Value != ui_sliderThumbnailSize.Maximum)
                ui_sliderThumbnailSize.Value = ui_sliderThumbnailSize.Maximum;
        }

        /// <summary>
        /// Public entry point so other views can start playback of a given item through PlayListVM.
        /// </summary>
        public void PlaySelectedItem(MediaElementViewModel playItem)
        {
            PlayerMainViewModel.Instance.PlayListVM.PlaySelectedItem(playItem);
        }

        public void SelectAll()
        {
            ui_ListViewPlayList.SelectAll();
        }

        /// <summary>
        /// Removes the current selection and then reselects a neighbour. With no selection, nothing
        /// happens.
        /// </summary>
        public void RemoveSelectedItems()
        {
            if (this.ui_ListViewPlayList.SelectedItems.Count == 0)
                return;

            // The selection is copied first, so the removal call works on a fixed list rather than
            // on the live SelectedItems.
            ArrayList arrList = new ArrayList();
            arrList.AddRange(this.ui_ListViewPlayList.SelectedItems);

            // With one selected row, deletedIndex is its position. With several, CheckDeleteIndex
            // computes it from all selected positions.
            if (this.ui_ListViewPlayList.SelectedItems.Count == 1)
            {
                deletedIndex = this.ui_ListViewPlayList.Items.IndexOf(this.ui_ListViewPlayList.SelectedItems[0]);

            }



            // Must run before the removal, because it reads positions from the live selection and
            // Items.
            CheckDeleteIndex();
            PlayerMainViewModel.Instance.PlayListVM.RemoveSelectedPlayItems(arrList,false);
            SelectItem();
        }

        /// <summary>
        /// Shows file info for the model's selection, which PlayList_SelectionChanged keeps in step
        /// with the list. More than one selected item opens the multi-file popup, exactly one opens
        /// the single-file popup, and none shows nothing.
        /// </summary>
        public void ShowInfoPopup()
        {
            ArrayList list = PlayerMainModel.Instance.SelectedPlayer.PlayList.SelectedItems;
            ModalWindowFrame popup = null;
            if (this.ui_ListViewPlayList.SelectedItems.Count > 1)
            {
                AllShareSetting.FileInfoViewModels.MultiFileInfoViewModel viewModel = new AllShareSetting.FileInfoViewModels.MultiFileInfoViewModel(list);
                popup = new ModalWindowFrame(POPUPTYPE.MULTIFILEINFO, viewModel, new AllShareSetting.View.Dialog.MultiFileInfoPopup());
                if (popup == null)
                {                    
                    return;
                }
                popup.ShowDialog();
                // ShowDialog blocks until the popup closes, so the view model is disposed only
                // after it is no longer shown.
                viewModel.Dispose();
            }
            else if (this.ui_ListViewPlayList.SelectedItems.Count == 1)
            {
                AllShareSetting.FileInfoViewModels.FileInfoViewModel viewModel1 = new AllShareSetting.FileInfoViewModels.FileInfoViewModel(list);
                popup = new ModalWindowFrame(POPUPTYPE.FILEINFO, viewModel1, new AllShareSetting.View.Dialog.FileInfoPopup());
                if (popup == null)
                {                    
                    return;
                }
                popup.ShowDialog();
                viewModel1.Dispose();
            }
        }
        /// <summary>
        /// The steps run in this order: push the selection to the model in on-screen order, drop
        /// the sort column, send the selection, then scroll the list back to the top.
        /// </summary>
        public void SendToPlayListSelectItem()
        {
            ReorderSelectedItems();
            SortColumnNone();
            AllShareCommands.CMD_SendSelectedContentsToPlayer.Execute(null, null);
            ScrollViewer sr = Helper.FindVisualChild<ScrollViewer>(this.ui_ListViewPlayList);
            if (sr != null)
                sr.ScrollToVerticalOffset(0);

        }

        private void ui_menuItemProperies_Click(object sender, RoutedEventArgs e)
        {
            ShowInfoPopup();
        }

        /// <summary>
        /// Turns the selected positions into indexList and a single deletedIndex for SelectItem. If
        /// exactly one row is selected and it differs from deletedIndex, both are kept as they are.
        /// Otherwise the list is reduced to one position: the last selected index + 1 - count.
        /// Example: rows 2, 3 and 5 give 5 + 1 - 3 = 3, and indexList becomes [3].
        /// </summary>
        void CheckDeleteIndex()
        {
            if (this.ui_ListViewPlayList.SelectedItems.Count > 0)
            {
                indexList = GetSelectedIndex(this.ui_ListViewPlayList.SelectedItems, this.ui_ListViewPlayList.Items);
                if (indexList.Count < 0)
                {
                    return;
                }
                // This case arises when a row's delete button is pressed while a different single
                // row is selected.
                if (indexList.Count == 1 && deletedIndex != indexList[0])
                {
                    return;
                }
                else
                {
                    indexList.Sort();
                    deletedIndex = indexList[indexList.Count - 1] + 1 - indexList.Count;
                    indexList.Clear();
                    indexList.Add(deletedIndex);

                }
            }
        }
        /// <summary>
        /// Restores a selection after a delete or a move, using deletedIndex or movedIndex together
        /// with indexList, then resets all three fields. The catch resets them as well, so a failed
        /// pass never leaves stale state for the next action.
        /// </summary>
        void SelectItem()
        {
            try
            {
                if (ui_ListViewPlayList.Items.Count > 0)
                {
                    if (deletedIndex != -1 && indexList != null)
                    {
                        if (indexList.Count == 1)
                        {
                            // The deleted row held the selection: the row that now sits at its
                            // position is selected, or the last row if the deletion was at the
                            // end. Example: 5 rows, row 4 deleted, 4 rows left, so 4 > 3 and row 3
                            // is selected.
                            if (indexList[0] == deletedIndex)
                            {
                                if (deletedIndex > this.ui_ListViewPlayList.Items.Count - 1)
                                {
                                    this.ui_ListViewPlayList.SelectedItems.Add(this.ui_ListViewPlayList.Items[this.ui_ListViewPlayList.Items.Count - 1]);
                                }
                                else
                                {
                                    this.ui_ListViewPlayList.SelectedItems.Add(this.ui_ListViewPlayList.Items[deletedIndex]);
                                }
                            }
                            else if (deletedIndex > indexList[0])
                            {
                                // The selected row was above the deleted one, so its index has not
                                // changed.
                                this.ui_ListViewPlayList.SelectedItems.Add(this.ui_ListViewPlayList.Items[indexList[0]]);
                            }
                            else
                            {
                                // The selected row was below the deleted one and moved up one
                                // place after the removal.
                                this.ui_ListViewPlayList.SelectedItems.Add(this.ui_ListViewPlayList.Items[indexList[0] - 1]);
                            }
                        }
                        else
                        {
                            // Several positions: each is kept if it is above deletedIndex, shifted
                            // up one if it is below, and skipped if equal. Entries of -1 from
                            // IndexOf are skipped.
                            indexList.Sort();
                            foreach (int i in indexList)
                            {
                                if (i >= 0)
                                {
                                    if (deletedIndex > i)
                                    {
                                        this.ui_ListViewPlayList.SelectedItems.Add(this.ui_ListViewPlayList.Items[i]);
                                    }
                                    else if (deletedIndex != i)
                                        this.ui_ListViewPlayList.SelectedItems.Add(this.ui_ListViewPlayList.Items[i - 1]);
                                }
                            }
                        }
                    }
                    else if (movedIndex != -1 && indexList != null)
                    {
                        // j counts selected rows above the insertion point. The moved block of
                        // indexList.Count rows is selected starting at movedIndex - j, where a
                        // block lands when it is taken out and put back before the row that was at
                        // movedIndex. Example: rows 1 and 2 with movedIndex 4 give j = 2, so rows
                        // 2 and 3 are selected.
                        int j;
                        int k;
                        j = Convert.ToInt32(indexList.LongCount(i => i < movedIndex));
                        for (k = movedIndex - j; k < movedIndex + (indexList.Count - j); ++k)
                        {
                            this.ui_ListViewPlayList.SelectedItems.Add(this.ui_ListViewPlayList.Items[k]);
                        }
                    }
                }
                movedIndex = -1;
                deletedIndex = -1;
                indexList = null;
            }
            catch (Exception ex)
            {
                movedIndex = -1;
                deletedIndex = -1;
                indexList = null;
            }
        }



        /// <summary>
        /// Maps each selected item to its position in items, in selection order. An item that is
        /// not found gives -1, and an exception gives null.
        /// </summary>
        List<int> GetSelectedIndex(IList selectedItems, IList items)
        {
            try
            {
                List<int> indexList = new List<int>();
                for (int i = 0; i < selectedItems.Count; i++)
                {
                    indexList.Add(items.IndexOf(selectedItems[i]));
                }
                return indexList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the selected items sorted by on-screen position and, as a side effect, stores
        /// those sorted positions in indexList for SelectItem. It returns null if anything throws.
        /// </summary>
        ArrayList GetReorderSelectedItems()
        {
            try
            {
                ArrayList arrList = new ArrayList();
                indexList = GetSelectedIndex(this.ui_ListViewPlayList.SelectedItems, this.ui_ListViewPlayList.Items);
                indexList.Sort();
                for (int i = 0; i < indexList.Count; i++)
                {
                    arrList.Add(this.ui_ListViewPlayList.Items[indexList[i]]);
                }
                return arrList;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Insertion index for a move. When moving up, it is the smallest selected position minus
        /// 1. When moving down, it is the largest plus 2, which is one row past the item that
        /// follows the block. The result is clamped to 0..items.Count. Example: rows 3, 5 and 4
        /// give 2 upward and 7 downward. An empty selection gives 0.
        /// </summary>
        int GetIndex(IList selectedItems, IList items, bool isPrev)
        {
            int index = 0;
            if (selectedItems.Count > 0)
            {
                index = items.IndexOf(selectedItems[0]);
                for (int i = 1; i < selectedItems.Count; i++)
                {
                    int temp = items.IndexOf(selectedItems[i]);
                    if (isPrev)
                    {
                        if (temp < index)
                        {
                            index = temp;
                        }
                    }
                    else
                    {
                        if (temp > index)
                        {
                            index = temp;
                        }
                    }
                }
                if (isPrev)
                {
                    index--;
                }
                else
                {
                    index += 2;
                }
                if (index < 0)
                {
                    index = 0;
                }
                else if (index > items.Count)
                {
                    index = items.Count;
                }
            }
            return index;
        }


        #region * Sort
        /// <summary>
        /// The Title header becomes the first sort column, and its Tag and the current direction
        /// are pushed into the sort control.
        /// </summary>
        void InitSort()
        {
            _lastSortHeader = this.FindName("ui_GridViewColumnHeaderTitle") as GridViewColumnHeader;
            LastSortHeader = _lastSortHeader.Tag.ToString();
            this.uc_sortMenuCtrl.SortColumn = LastSortHeader;
            this.uc_sortMenuCtrl.SortDescription = _lastSortDirection.ToString();
        }
        /// <summary>
        /// A column change re-sorts at once only in image mode.
        /// </summary>
        private void uc_sortMenuCtrl_SortColumnChanged(object sender, EventArgs e)
        {
            if (this.ui_RadioButtonImageMode.IsChecked == true)
            { 
               SortThumbnail();
            }
        }

        /// <summary>
        /// A direction change always re-sorts.
        /// </summary>
        private void uc_sortMenuCtrl_SortDescriptionChanged(object sender, EventArgs e)
        {
            SortThumbnail();
        }

        /// <summary>
        /// Applies the sort control's column and direction. A real column updates the header arrow
        /// and calls SortPlayList. Preference has no header, so only the direction is updated
        /// before sorting. "None" clears the arrow and does not call SortPlayList.
        /// </summary>
        public void SortThumbnail()
        {
            if (uc_sortMenuCtrl.SortColumn != "None" && uc_sortMenuCtrl.SortColumn != "Preference")
            {
                GridView gridView = (this.ui_ListViewPlayList.View as GridView);
                foreach (GridViewColumn column in gridView.Columns)
                {
                    if (column.Header == null || (column.Header as GridViewColumnHeader).Tag == null)
                        continue;

                    // When no header's Tag matches, LastSortHeader keeps its previous value, and
                    // SortPlayList below sorts by that value.
                    if ((column.Header as GridViewColumnHeader).Tag.ToString() == uc_sortMenuCtrl.SortColumn)
                    {
                        SortingHeaderTemplate(column.Header as GridViewColumnHeader);
                        break;
                    }
                }                
                PlayerMainViewModel.Instance.PlayListVM.SortPlayList(LastSortHeader, _lastSortDirection);
            }
            else if (uc_sortMenuCtrl.SortColumn == "Preference")
            {
                PreferenceSortingHeaderTemplate();
                PlayerMainViewModel.Instance.PlayListVM.SortPlayList(LastSortHeader, _lastSortDirection);
            }
            else
            {
                SortingHeaderTemplate(null);
            }
        }

        /// <summary>
        /// Moves the arrow to the given header and records its Tag and direction. The first step
        /// resets the two-way bound IsPlayListCollectionChanged, so the next change to true calls
        /// OnIsPlayListCollectionChanged again.
        /// </summary>
        private void SortingHeaderTemplate(GridViewColumnHeader header)
        {
            IsPlayListCollectionChanged = false;

            // A null header means "no sort": the old arrow is removed and LastSortHeader becomes
            // "None".
            if (header == null)
            {
                if (this._lastSortHeader != null)
                    this._lastSortHeader.Column.HeaderTemplate = null;
                LastSortHeader = "None";
                return;
            }

            string Tag = header.Tag.ToString();
          
            if (this._lastSortHeader != null && this._lastSortHeader.Column != null)
                this._lastSortHeader.Column.HeaderTemplate = null;

            _lastSortHeader = header;
            LastSortHeader = Tag;

            // MediaType gets no arrow and returns before _lastSortDirection is read, so the
            // previous direction stays in effect.
            if (Tag == "MediaType")
                return;

            if (header.Column != null)
            {
                // Only the exact strings "Ascending" and "Descending" change the direction; any
                // other description leaves it, and the arrow, as they were.
                if (uc_sortMenuCtrl.SortDescription == "Ascending")
                {
                    _lastSortDirection = ListSortDirection.Ascending;
                    header.Column.HeaderTemplate = this.Resources["key_TemplateHeaderArrowUp"] as DataTemplate;
                }
                else if (uc_sortMenuCtrl.SortDescription == "Descending")
                {
                    _lastSortDirection = ListSortDirection.Descending;
                    header.Column.HeaderTemplate = this.Resources["key_TemplateHeaderArrowwDown"] as DataTemplate;
                }
            }
        }

        /// <summary>
        /// Preference has no column header, so only the previous arrow is removed. _lastSortHeader
        /// is left pointing at that header, so a later clear still targets it.
        /// </summary>
        private void PreferenceSortingHeaderTemplate()
        {
            if (this._lastSortHeader != null && this._lastSortHeader.Column != null)
                this._lastSortHeader.Column.HeaderTemplate = null;

            LastSortHeader = "Preference";

            if (uc_sortMenuCtrl.SortDescription == "Ascending")
            {
                _lastSortDirection = ListSortDirection.Ascending;
            }
            else if (uc_sortMenuCtrl.SortDescription == "Descending")
            {
                _lastSortDirection = ListSortDirection.Descending;
            }
        }

        /// <summary>
        /// A header click only updates the sort control's column and description; SortThumbnail is
        /// called here directly only for MediaType.
        /// </summary>
        private void ui_gridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is GridViewColumnHeader)) return;
            
            GridViewColumnHeader column = (e.OriginalSource as GridViewColumnHeader);
            if (column != null && column.Tag != null && !string.IsNullOrEmpty(column.Tag.ToString()))
            {
                uc_sortMenuCtrl.SortColumn = column.Tag.ToString();
                // Clicking the current sort column reverses the direction. Clicking MediaType
                // again instead re-sorts with the direction unchanged.
                if (uc_sortMenuCtrl.SortColumn == LastSortHeader)
                {
                    if (LastSortHeader == "MediaType")
                        SortThumbnail();
                    else if (_lastSortDirection == ListSortDirection.Ascending)
                        uc_sortMenuCtrl.SortDescription = "Descending";
                    else if (_lastSortDirection == ListSortDirection.Descending)
                        uc_sortMenuCtrl.SortDescription = "Ascending";
                }
                else
                {
                    // For a newly chosen column, the control's current description is flipped as
                    // well.
                    if (uc_sortMenuCtrl.SortDescription == "Ascending")
                        uc_sortMenuCtrl.SortDescription = "Descending";
                    else
                        uc_sortMenuCtrl.SortDescription = "Ascending";
                }
            }
        }

        #endregion

    }
}
