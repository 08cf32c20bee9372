/*
 * Code-behind for a WPF playlist control. It copies the ListView selection into the playlist of
 * PlayerMainModel's selected player. It forwards play, move, delete, send and sort actions to
 * PlayerMainViewModel.Instance.PlayListVM. Move and delete handlers share movedIndex, deletedIndex
 * and indexList: they record the affected positions, call the view model, and then call
 * SelectItem, which reselects the matching rows and resets all three fields. Preview mouse
 * handlers set IsFirstDelete and IsDelete so that a double click landing on a button skips the
 * next double-click action once. The context menu is rebuilt at each opening, and sorting runs
 * through column header clicks and uc_sortMenuCtrl, with LastSortHeader holding the current column
 * tag or "None".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.ComponentModel;
using System.Windows.Data;

using AllShareCore.Commands;
using AllSharePlayer.PlayerViewModels;
using AllSharePlayer.PlayerViewModels.Popup;
using AllShareCore.Models;
using UI.ViewUtil;
using UI.Controls;
using UI.Dialogs;

using AllShareSetting.FileInfoViewModels;
using AllShareSetting.View.Dialog;

namespace AllSharePlayer.View
{
    /// <summary>
    /// Interaction logic for PlayList.xaml
    /// </summary>
    public partial class PlayList : UserControl
    {

        /// <summary>
        /// Header that currently carries the arrow template; SortingHeaderTemplate clears its
        /// template before moving the arrow to another header.
        /// </summary>
        GridViewColumnHeader _lastSortHeader;
        /// <summary>
        /// Starts at the enum default, Ascending. Only SortingHeaderTemplate assigns it; it is
        /// passed to SortPlayList, and header clicks read it to choose the next direction.
        /// </summary>
        ListSortDirection _lastSortDirection;
        /// <summary>
        /// Set when the second click of a double click lands on a button. The next double-click
        /// handler that checks it clears it instead of playing or adding content, so it suppresses
        /// exactly one action.
        /// </summary>
        bool IsDelete = false;
        /// <summary>
        /// True when the latest single click started inside a Button; only the following click with
        /// ClickCount 2 reads it.
        /// </summary>
        bool IsFirstDelete = false;
        /// <summary>
        /// Row index of the item being deleted, or -1 when no delete is pending. It is set before
        /// RemoveSelectedPlayItems, and SelectItem resets it.
        /// </summary>
        int deletedIndex = -1;
        /// <summary>
        /// Insert position handed to MoveSelectedPlayItems, or -1 when no move is pending;
        /// SelectItem combines it with indexList to reselect the moved rows.
        /// </summary>
        int movedIndex = -1;        
        /// <summary>
        /// Before a move, the sorted indices of the selection; before a delete, the single index
        /// chosen by CheckDeleteIndex. It is null again after SelectItem runs.
        /// </summary>
        List<int> indexList;

        /// <summary>
        /// Tag of the column the list is sorted by, or "None" when unsorted. The tooltip template
        /// choice and SortPlayList read this value.
        /// </summary>
        public string LastSortHeader
        {
            get { return (string)GetValue(LastSortHeaderProperty); }
            set { SetValue(LastSortHeaderProperty, value); }
        }
        public static readonly DependencyProperty LastSortHeaderProperty =
            DependencyProperty.Register("LastSortHeader", typeof(string), typeof(PlayList), null);

        /// <summary>
        /// Bound with the default one-way mode to the DataContext's IsItemsAdded. While it is true,
        /// Add notifications are ignored by the collection handler.
        /// </summary>
        public bool IsItemsAdded
        {
            get { return (bool)GetValue(IsItemsAddedProperty); }
            set { SetValue(IsItemsAddedProperty, value); }
        }
        public static readonly DependencyProperty IsItemsAddedProperty =
            DependencyProperty.Register("IsItemsAdded", typeof(bool), typeof(PlayList), new FrameworkPropertyMetadata(IsItemsAddedChanged));
        /// <summary>
        /// Property-changed callbacks run only on a real change. A change to true drops the current
        /// ListView selection; a change to false does nothing.
        /// </summary>
        private static void IsItemsAddedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;

            bool newValue = (bool)args.NewValue;

            if (newValue)
            {
                PlayList playList = depObj as PlayList;
                if (playList != null)
                {
                    playList.ui_ListViewPlayList.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// Bound two-way to the DataContext. A change to true resets the sort column to "None".
        /// SortingHeaderTemplate writes false back, so a later true is again a change.
        /// </summary>
        public bool IsPlayListCollectionChanged
        {
            get { return (bool)GetValue(IsPlayListCollectionChangedProperty); }
            set { SetValue(IsPlayListCollectionChangedProperty, value); }
        }
        public static readonly DependencyProperty IsPlayListCollectionChangedProperty =
            DependencyProperty.Register("IsPlayListCollectionChanged", typeof(bool), typeof(PlayList), new FrameworkPropertyMetadata(OnIsPlayListCollectionChanged));

        /// <summary>
        /// Because this fires only when the value changes, it can reset the sort again only after
        /// the property has gone back to false.
        /// </summary>
        private static void OnIsPlayListCollectionChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;

            if ((bool)args.NewValue)
            {
                if (depObj as PlayList != null)
                {
                    (depObj as PlayList).uc_sortMenuCtrl.SortColumn = "None";
                }
            }
        }

        /// <summary>
        /// Not bound in the constructor. While true, the next Add whose last list item reports
        /// PlayState STOPPED selects that item and sets this back to false.
        /// </summary>
        public bool SelectedPlayer
        {
            get { return (bool)GetValue(SelectedPlayerProperty); }
            set { SetValue(SelectedPlayerProperty, value); }
        }
        public static readonly DependencyProperty SelectedPlayerProperty =
            DependencyProperty.Register("SelectedPlayer", typeof(bool), typeof(PlayList), new FrameworkPropertyMetadata(OnSelectedPlayerChanged));

        /// <summary>
        /// A change to true clears the ListView selection, in the same way as IsItemsAddedChanged.
        /// </summary>
        private static void OnSelectedPlayerChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;

            bool newValue = (bool)args.NewValue;

            if (newValue)
            {
                PlayList playList = depObj as PlayList;
                if (playList != null)
                {
                    playList.ui_ListViewPlayList.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// While false, RemoveSelectedItems returns without removing anything; the per-row delete
        /// button handler does not read it.
        /// </summary>
        public bool IsEnabledDelete
        {
            get { return (bool)GetValue(IsEnabledDeleteProperty); }
            set { SetValue(IsEnabledDeleteProperty, value); }
        }
        public static readonly DependencyProperty IsEnabledDeleteProperty =
            DependencyProperty.Register("IsEnabledDelete", typeof(bool), typeof(PlayList), null);

        /// <summary>
        /// Registers command bindings, the radio-button and empty-notice handlers, and two
        /// DataContext bindings. Collection tracking and the initial sort state are set up later,
        /// in PlayList_Loaded.
        /// </summary>
        public PlayList()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(PlayList_Loaded);

            #region Command Bindings

            // Shared CommandBinding instances from the AllShareCommandBindings singleton, so these
            // routed commands are also handled when raised inside this control.
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_Pause);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_AddContentsToPlayer);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendAllContentsToPlayer);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendSelectedContentsToPlayer);

            #endregion

            #region RadioButton / Tooltip types
            ui_RadioButtonTextMode.Click += new RoutedEventHandler(ui_RadioButtonTextMode_Click);
            ui_RadioButtonImageMode.Click += new RoutedEventHandler(ui_RadioButtonImageMode_Click);
            #endregion

            ui_NoContentAlerPanel.MouseDoubleClick += new MouseButtonEventHandler(ui_NoContentAlerPanel_MouseDoubleClick);

            // TwoWay, so the false written by SortingHeaderTemplate also reaches the source
            // property.
            Binding isPlayListCollectionChangedBinding = new Binding("IsPlayListCollectionChanged");
            isPlayListCollectionChangedBinding.Mode = BindingMode.TwoWay;
            SetBinding(IsPlayListCollectionChangedProperty, isPlayListCollectionChangedBinding);

            // Default binding mode for this property, so the control only reads IsItemsAdded from
            // the source.
            SetBinding(IsItemsAddedProperty, new Binding("IsItemsAdded"));
        }

        /// <summary>
        /// A double click on the empty-list notice runs the Add button command of the enclosing
        /// PlayerMainView. That view is found by the name uc_playerMainView, starting from this
        /// control's parent. A pending IsDelete is consumed instead of running the command.
        /// </summary>
        private void ui_NoContentAlerPanel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement container = this.Parent as FrameworkElement;

            if (container == null)
                return;

            // Returns null when no ancestor has that name, in which case nothing happens.
            PlayerMainView playerMainView = UI.ViewUtil.Helper.FindParent(container, "uc_playerMainView") as PlayerMainView;

            if (playerMainView != null)
            {
                if (IsDelete)
                {
                    IsDelete = false;
                }
                else playerMainView.uc_PlayerBottomToolArea.ui_buttonAdd.Command.Execute(null);
            }
        }

        /// <summary>
        /// In image mode, restores the selected item's scroll position the next time the
        /// ScrollViewer raises Loaded. Nothing is done while the empty-list notice is visible.
        /// </summary>
        private void ui_RadioButtonImageMode_Click(object sender, RoutedEventArgs e)
        {
            if (ui_NoContentAlerPanel.Visibility == Visibility.Visible)
            {
                return;
            }

            ScrollViewer _scOut = UI.ViewUtil.Helper.FindVisualChild<ScrollViewer>(ui_ListViewPlayList);
            // sc_Loaded detaches itself the first time it runs.
            _scOut.Loaded += new RoutedEventHandler(sc_Loaded);
        }

        /// <summary>
        /// Scrolls the tile view down by whole rows, measured in the height of the first item
        /// container plus 10.
        /// </summary>
        void sc_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer _scOut = sender as ScrollViewer;

            if (_scOut == null)
            {
                return;
            }
            _scOut.Loaded -= new RoutedEventHandler(sc_Loaded);

            ScrollBar _vScrollBar = UI.ViewUtil.Helper.FindVisualChild<ScrollBar>(_scOut);

            VirtualizingTilePanel _tilePanel = UI.ViewUtil.Helper.FindVisualChild<VirtualizingTilePanel>(ui_ListViewPlayList);

            // The first generated container supplies the row height; when it has not been
            // generated yet, no scrolling is done.
            FrameworkElement _item = ui_ListViewPlayList.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;

            if (_item == null)
            {
                return;
            }
            int _row;
            // The row is SelectedIndex integer-divided by the panel's Row value, plus one when
            // SelectedIndex exceeds Row and the list holds at least Row items. Example: Row 4,
            // SelectedIndex 9 and 20 items give 9 / 4 = 2, then 3, so the offset is 2 × (height +
            // 10). When Row is 0 or less, the offset is 0.
            if (_tilePanel.Row > 0)
            {
                _row = ui_ListViewPlayList.SelectedIndex / _tilePanel.Row;
                if ((this.ui_ListViewPlayList.SelectedIndex > _tilePanel.Row) 
                    && (this.ui_ListViewPlayList.Items.Count / _tilePanel.Row > 0))
                {
                    _row += 1;                
                }
            }
            else
            {
                _row = 1;
            }
            _scOut.ScrollToVerticalOffset((_item.ActualHeight + 10) * (_row-1));
        }

        /// <summary>
        /// Text-mode counterpart of the image-mode handler: it attaches a one-shot Loaded handler
        /// to the ScrollViewer, without the empty-notice check.
        /// </summary>
        private void ui_RadioButtonTextMode_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer _scOut = UI.ViewUtil.Helper.FindVisualChild<ScrollViewer>(ui_ListViewPlayList);

            _scOut.Loaded += new RoutedEventHandler(TextMode_Loaded);
        }

        /// <summary>
        /// Detaches itself, then scrolls to an offset of SelectedIndex minus one. A selection at 5
        /// gives 4; no selection gives -2.
        /// </summary>
        void TextMode_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ScrollViewer).Loaded -= new RoutedEventHandler(TextMode_Loaded);

            ScrollBar _vScrollBar = UI.ViewUtil.Helper.FindVisualChild<ScrollBar>(sender as ScrollViewer);

            VirtualizingStackPanel _virtualStackPanel = UI.ViewUtil.Helper.FindVisualChild<VirtualizingStackPanel>(ui_ListViewPlayList);

            FrameworkElement _item = ui_ListViewPlayList.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
            (sender as ScrollViewer).ScrollToVerticalOffset((ui_ListViewPlayList.SelectedIndex) - 1);
        }

        /// <summary>
        /// Collects the models of the selected rows in list order through GetReorderSelectedItems,
        /// marks each as IsSelected, and stores them as the selected player's playlist selection.
        /// indexList is refreshed as a side effect.
        /// </summary>
        private void ReorderSelectedItems()
        {
            ArrayList playItems = GetReorderSelectedItems();
            ArrayList model = new ArrayList();

            MediaElementModel mediaModel;

            foreach (MediaElementViewModel mediaViewModel in playItems)
            {
                mediaModel = mediaViewModel.GetModel();
                mediaModel.IsSelected = true;

                model.Add(mediaModel);

                ui_ListViewPlayList.Items.IndexOf(mediaViewModel);
            }

            PlayerMainModel.Instance.SelectedPlayer.PlayList.SelectedItems = model;
        }

        /// <summary>
        /// Sets the sort menu to "None"; SortThumbnail then removes the header arrow and sets
        /// LastSortHeader to "None".
        /// </summary>
        private void SortColumnNone()
        {
            this.uc_sortMenuCtrl.SortColumn = "None";
            SortThumbnail();
        }

        /// <summary>
        /// Copies the whole selection to the model, then takes the selected item with the lowest
        /// list index, regardless of click order. Example: selecting row 7 and then row 2 makes row
        /// 2 the first item.
        /// </summary>
        private void PlayList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MediaElementViewModel first = ui_ListViewPlayList.SelectedItem as MediaElementViewModel;

            ArrayList selectedItemsModel = new ArrayList();
            // Starts at int.MaxValue so that the first real index always replaces it.
            int selectedFirstItemIndex = int.MaxValue;
            MediaElementModel selectedFirstItemModel = null;

            foreach (MediaElementViewModel item in ui_ListViewPlayList.SelectedItems)
            {
                MediaElementModel model = item.GetModel();
                model.IsSelected = true;
                selectedItemsModel.Add(model);

                // SelectedItems is in selection order, so the lowest index has to be found by
                // comparison.
                int index = ui_ListViewPlayList.Items.IndexOf(item);
                if (selectedFirstItemIndex > index)
                {
                    selectedFirstItemModel = model;
                    selectedFirstItemIndex = index;
                }
            }
            // The model selection is replaced on every selection change, including with an empty
            // list.
            PlayerMainModel.Instance.SelectedPlayer.PlayList.SelectedItems = selectedItemsModel;

            if (selectedItemsModel.Count > 0)
            {
                // The play position moves with the selection only while the player is paused or
                // playing. PlayIndex becomes the first item's index in the model playlist, and
                // listeners are notified of the new media.
                if ((PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.PlayState == AllShare.Media.Player.PlayerState.PAUSED) ||
                    (PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.PlayState == AllShare.Media.Player.PlayerState.PLAYING))
                {
                    if (selectedFirstItemModel == null)
                    {
                        return;
                    }
                    PlayerMainModel.Instance.SelectedPlayer.PlayIndex = PlayerMainModel.Instance.SelectedPlayer.PlayList.IndexOf(selectedFirstItemModel);

                    PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.NotifySelectedMediaChanged(selectedFirstItemModel);
                }

                // At least one item is selected here, so selectedFirstItemIndex holds a real row
                // index.
                MediaElementViewModel itemSelected = ui_ListViewPlayList.Items[selectedFirstItemIndex] as MediaElementViewModel;

                if (itemSelected != null)
                {
                    PlayerMainViewModel.Instance.PlayListVM.SelectedItem = itemSelected;
                }
                return;
            }
            else PlayerMainViewModel.Instance.PlayListVM.SelectedItem = null;
        }

        /// <summary>
        /// A double click on a row plays the view model's selected item. If the double click began
        /// on a button, only the IsDelete flag is cleared.
        /// </summary>
        private void PlayList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (IsDelete)
            {
                IsDelete = false;
            }
            else
            {
                PlayerMainViewModel.Instance.PlayListVM.PlaySelectedItem();
            }
        }

        /// <summary>
        /// Overload taking RoutedEventArgs; it plays without checking IsDelete.
        /// </summary>
        private void PlayList_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            PlayerMainViewModel.Instance.PlayListVM.PlaySelectedItem();
        }
       
        /// <summary>
        /// Play button inside a row. It plays the item in that row's DataContext, which may differ
        /// from the current selection.
        /// </summary>
        private void ui_buttonPlay_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement rb = sender as FrameworkElement;

            if (rb == null)
                return;

            if (rb.DataContext == null || !(rb.DataContext is MediaElementViewModel))
                return;

            MediaElementViewModel playItem = rb.DataContext as MediaElementViewModel;

            if (playItem == null)
                return;

            PlaySelectedItem(playItem);
        }

        /// <summary>
        /// The clicked menu item's DataContext is the target PlayerElementModel. The selected rows
        /// are copied into a new ArrayList and passed to AddSelectedItemsToPlayer.
        /// </summary>
        void AddToDeviceListClick(object sender, RoutedEventArgs e)
        {

            MenuItem menu = sender as MenuItem;

            PlayerElementModel item = (PlayerElementModel)menu.DataContext;

            ListBox deviceList = ui_ListViewPlayList;

            ArrayList items = new ArrayList();

            items.AddRange(deviceList.SelectedItems);

            PlayerMainViewModel.Instance.PlayListVM.AddSelectedItemsToPlayer(item, items);
        }

        private void OnRemoveSelectedList(object sender, RoutedEventArgs e)
        {
            RemoveSelectedItems();
        }

        /// <summary>
        /// GetIndex reads the selection before GetReorderSelectedItems fills indexList, and
        /// SelectItem needs both values. Example: with rows 3 and 4 selected the target is 2, and
        /// afterwards rows 2 and 3 are reselected.
        /// </summary>
        public void OnMovePlayItemsToUpward(object sender, RoutedEventArgs e)
        {

            movedIndex = GetIndex(ui_ListViewPlayList.SelectedItems, ui_ListViewPlayList.Items, true);
            PlayerMainViewModel.Instance.PlayListVM.MoveSelectedPlayItems(GetReorderSelectedItems(), movedIndex);
            SelectItem();

        }

        /// <summary>
        /// The target is the last selected index plus two, capped at Items.Count. Example: with
        /// rows 2 and 3 of ten selected the target is 5, and SelectItem then reselects rows 3 and
        /// 4.
        /// </summary>
        public void OnMovePlayItemsToDownward(object sender, RoutedEventArgs e)
        {

            movedIndex = GetIndex(ui_ListViewPlayList.SelectedItems, ui_ListViewPlayList.Items, false);
            PlayerMainViewModel.Instance.PlayListVM.MoveSelectedPlayItems(GetReorderSelectedItems(), movedIndex);
            SelectItem();

        }

        /// <summary>
        /// Only handles drops whose sender is a ListViewItem. The target row's index becomes the
        /// insert position for the current selection.
        /// </summary>
        private void ui_ListViewPlayList_Drop(object sender, DragEventArgs e)
        {

            ListViewItem target = sender as ListViewItem;

            if (target == null)
                return;

            int dropIndex = ui_ListViewPlayList.ItemContainerGenerator.IndexFromContainer(target);
            bool isTopHalf = DragDropHelper.IsPointInTopHalf(ui_ListViewPlayList, e);

            if (!isTopHalf)
            {
                // A drop on the lower half inserts after the target row; for example, the lower
                // half of row 6 gives position 7.
                dropIndex += 1;
            }

            movedIndex = dropIndex;

            // GetReorderSelectedItems runs while the arguments are evaluated, so indexList is
            // filled before SelectItem reads it.
            PlayerMainViewModel.Instance.PlayListVM.MoveSelectedPlayItems(GetReorderSelectedItems(), movedIndex);
            SelectItem();
        }

        

        /// <summary>
        /// The delete button in a row removes only that row's item, even when other rows are
        /// selected. Its index becomes deletedIndex before CheckDeleteIndex sets up the
        /// reselection.
        /// </summary>
        private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
        {

            if (!(sender is FrameworkElement))
            {
                return;
            }

            if ((sender as FrameworkElement).DataContext == null)
            {
                return;
            }

            if (!((sender as FrameworkElement).DataContext is MediaElementViewModel))
            {
                return;
            }

            Button button = sender as Button;

            if (button != null)
            {
                MediaElementViewModel playItem = (sender as FrameworkElement).DataContext as MediaElementViewModel;

                ArrayList items = new ArrayList();

                items.Add(playItem);

                deletedIndex = ui_ListViewPlayList.Items.IndexOf(button.DataContext);

                // Must run before the removal, because it reads row indices from the current
                // Items.
                CheckDeleteIndex();

                PlayerMainViewModel.Instance.PlayListVM.RemoveSelectedPlayItems(items, false);
                SelectItem();
            }
        }

        /// <summary>
        /// Removes every item in the list, passing true where the per-item and per-selection
        /// removals pass false.
        /// </summary>
        private void OnRemoveAllPlayList(object sender, RoutedEventArgs e)
        {
            ListBox playList = ui_ListViewPlayList;

            ArrayList items = new ArrayList();

            items.AddRange(playList.Items);

            PlayerMainViewModel.Instance.PlayListVM.RemoveSelectedPlayItems(items, true);
        }

        /// <summary>
        /// Each time the control loads, it subscribes to the Items collection changes and applies
        /// the initial Title sort state.
        /// </summary>
        private void PlayList_Loaded(object sender, RoutedEventArgs e)
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)ui_ListViewPlayList.Items).CollectionChanged += ui_ListViewPlayList_CollectionChanged;
            InitSort();
        }
       
        /// <summary>
        /// Only Add notifications matter here; every other action falls through without effect.
        /// </summary>
        private void ui_ListViewPlayList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            // While the bound IsItemsAdded is true, additions never trigger auto-selection.
            if (IsItemsAdded && (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add))
            {
                return;
            }

            if (SelectedPlayer && (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add))
            {
                // Only the last item in the list is examined. Its PlayState is read by reflection
                // and cast to PlayerState.
                AllShare.Media.Player.PlayerState playerState = (AllShare.Media.Player.PlayerState)ReflectionHelper.GetPropertyValue(ui_ListViewPlayList.Items[ui_ListViewPlayList.Items.Count - 1], "PlayState");

                if (playerState == AllShare.Media.Player.PlayerState.STOPPED)
                {
                    // The item is added to the existing selection, and SelectedPlayer is cleared
                    // so that later additions do not auto-select.
                    this.ui_ListViewPlayList.SelectedItems.Add(ui_ListViewPlayList.Items[ui_ListViewPlayList.Items.Count - 1]);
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
        /// On the first click, records whether the click hit a Button or something inside one. On
        /// the second click of a double click, it sets IsDelete if the first click did. Clicks
        /// counted beyond two leave both flags unchanged.
        /// </summary>
        private void PlayList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                DependencyObject src = Helper.FindByParentType((DependencyObject)e.OriginalSource, typeof(Button));
                if (src != null)
                {
                    IsFirstDelete = true;
                }
                else
                {
                    IsFirstDelete = false;
                }
            }
            else
            {
                if (e.ClickCount == 2)
                {
                    if (IsFirstDelete)
                    {
                        IsDelete = true;
                    }
                    IsFirstDelete = false;
                }
            }
        }

        /// <summary>
        /// Same flag logic as PlayList_PreviewMouseLeftButtonDown, for the ListView's own preview
        /// event.
        /// </summary>
        private void ui_ListViewPlayList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                DependencyObject src = Helper.FindByParentType((DependencyObject)e.OriginalSource, typeof(Button));
                if (src != null)
                {
                    IsFirstDelete = true;
                }
                else
                {
                    IsFirstDelete = false;
                }
            }
            else
            {

                if (e.ClickCount == 2)
                {
                    if (IsFirstDelete)
                    {
                        IsDelete = true;
                    }
                    IsFirstDelete = false;
                }
            }
        }

        /// <summary>
        /// Adjusts the context menu for four cases: over a column header, no menu at all; over
        /// empty panel space, only SelectAll and Refresh after clearing the selection; one selected
        /// item; several selected items. With no selection and a source other than a Panel, the
        /// items keep their previous state.
        /// </summary>
        private void ui_ListViewPlayList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

            object element = Helper.FindByParentType(e.OriginalSource as DependencyObject, typeof(GridViewColumnHeader));
            if (element != null)
            {
                e.Handled = true;
                ui_ListViewPlayList.ContextMenu.IsOpen = false;
                return;
            }

            if (e.OriginalSource is Panel)
            {
                this.ui_ListViewPlayList.UnselectAll();
                // Separators and any other non-MenuItem controls are hidden in the empty-space
                // case.
                foreach (Control control in ui_ListViewPlayList.ContextMenu.Items)
                {
                    if (control is MenuItem)
                    {
                        string path = (control as MenuItem).Tag.ToString();
                        if (path == "SelectAll" || path == "Refresh")
                        {
                            control.IsEnabled = true;
                            control.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            control.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        control.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else if (this.ui_ListViewPlayList.SelectedItems.Count == 1)
            {
                // If any of the four properties is missing or null on the selected item, the menu
                // is suppressed. PlayState is unboxed to PlayerState below.
                if (ReflectionHelper.GetPropertyValue(ui_ListViewPlayList.SelectedItem, "CanPlay") == null ||
                    ReflectionHelper.GetPropertyValue(ui_ListViewPlayList.SelectedItem, "IsEditable") == null ||
                    ReflectionHelper.GetPropertyValue(ui_ListViewPlayList.SelectedItem, "IsConnected") == null ||
                    ReflectionHelper.GetPropertyValue(ui_ListViewPlayList.SelectedItem, "PlayState") == null)
                {
                    e.Handled = true;
                    ui_ListViewPlayList.ContextMenu.IsOpen = false;
                    return;
                }


                bool? canPlay = ReflectionHelper.GetPropertyValue(ui_ListViewPlayList.SelectedItem, "CanPlay") as bool?;
                bool? isEditable = ReflectionHelper.GetPropertyValue(ui_ListViewPlayList.SelectedItem, "IsEditable") as bool?;
                bool? isConnected = ReflectionHelper.GetPropertyValue(ui_ListViewPlayList.SelectedItem, "IsConnected") as bool?;
                AllShare.Media.Player.PlayerState playingState = (AllShare.Media.Player.PlayerState)ReflectionHelper.GetPropertyValue(ui_ListViewPlayList.SelectedItem, "PlayState");

                // Every control is made visible first; after that, only the Play and Pause
                // visibility is switched.
                foreach (Control control in ui_ListViewPlayList.ContextMenu.Items)
                {
                    control.Visibility = Visibility.Visible;
                    if (control is MenuItem)
                    {
                        string path = (control as MenuItem).Tag.ToString();

                        // Pause replaces Play only when the item is playing, playable and
                        // editable; otherwise Play is shown.
                        if (playingState == AllShare.Media.Player.PlayerState.PLAYING &&
                            canPlay == true && isEditable == true)
                        {
                            if (path == "Play")
                            {
                                control.Visibility = Visibility.Collapsed;
                            }
                            else if (path == "Pause")
                            {
                                control.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            if (path == "Play")
                            {
                                control.Visibility = Visibility.Visible;
                            }
                            else if (path == "Pause")
                            {
                                control.Visibility = Visibility.Collapsed;
                            }
                        }

                        // The first matching rule wins. Play is disabled when not playable; Rating
                        // when not playable or not editable; send and Info when disconnected.
                        // SelectAll is disabled when everything is selected, UnSelectAll is
                        // enabled when anything is selected, and moving up or down is disabled at
                        // the ends. Any other tag except Delete is enabled, so Delete keeps
                        // whatever IsEnabled it already had.
                        if (canPlay == false & path == "Play")
                        {
                            control.IsEnabled = false;
                        }
                        else if ((canPlay == false || isEditable == false) && path == "Rating")
                        {
                            control.IsEnabled = false;
                        }
                        else if (isConnected == false && (path.Contains("SendToPlayList") || path == "Info"))
                        {
                            control.IsEnabled = false;
                        }
                        else if (path == "SelectAll")
                        {
                            if (this.ui_ListViewPlayList.SelectedItems.Count == ui_ListViewPlayList.Items.Count)
                            {
                                control.IsEnabled = false;
                            }
                            else
                            {
                                control.IsEnabled = true;
                            }
                        }
                        else if (path == "UnSelectAll")
                        {
                            if (this.ui_ListViewPlayList.SelectedItems.Count > 0)
                            {
                                control.IsEnabled = true;
                            }
                            else
                            {
                                control.IsEnabled = false;
                            }
                        }
                        else if (ui_ListViewPlayList.SelectedIndex == 0 && path == "ItemMoveUp")
                        {
                            control.IsEnabled = false;
                        }
                        else if (ui_ListViewPlayList.SelectedIndex == ui_ListViewPlayList.Items.Count - 1 && path == "ItemMoveDown")
                        {
                            control.IsEnabled = false;
                        }
                        else if (path != "Delete")
                        {
                            control.IsEnabled = true;
                        }

                        // Rebuilds the device submenu for send items; other tags pass through
                        // without change.
                        SendToPlayList(control, path);
                    }
                }
            }
            else if (this.ui_ListViewPlayList.SelectedItems.Count > 1)
            {

                // Each flag becomes true if at least one selected item qualifies, so a command
                // stays enabled for a mixed selection when any item supports it.
                bool existPlay = false;
                bool existRating = false;
                bool existSend = false;
                bool existInformation = false;


                foreach (MediaElementViewModel item in this.ui_ListViewPlayList.SelectedItems)
                {
                    if (item != null)
                    {
                        if (item.CanPlay && item.IsEditable)
                        {
                            existRating = true;
                        }
                        if (item.CanPlay)
                        {
                            existPlay = true;
                        }
                        if (item.IsConnected)
                        {
                            existSend = true;
                            existInformation = true;
                        }
                    }

                    // Stops scanning as soon as all four flags are set.
                    if (existRating == true &&
                       existPlay == true &&
                       existSend == true &&
                       existInformation == true)
                    {
                        break;
                    }
                }

                foreach (Control control in ui_ListViewPlayList.ContextMenu.Items)
                {
                    control.Visibility = Visibility.Visible;
                    if (control is MenuItem)
                    {
                        string path = (control as MenuItem).Tag.ToString();

                        // With several items selected, Pause is always hidden and Play is always
                        // shown.
                        if (path == "Play")
                        {
                            control.Visibility = Visibility.Visible;
                        }
                        else if (path == "Pause")
                        {
                            control.Visibility = Visibility.Collapsed;
                        }
                        if (path == "Play")
                        {
                            control.IsEnabled = existPlay;
                        }
                        else if (path == "Rating")
                        {
                            control.IsEnabled = existRating;
                        }
                        else if (path.Contains("SendToPlayList"))
                        {
                            control.IsEnabled = existSend;
                        }
                        else if (path == "Info")
                        {
                            control.IsEnabled = existInformation;
                        }
                        else if (path == "SelectAll")
                        {
                            if (this.ui_ListViewPlayList.SelectedItems.Count == ui_ListViewPlayList.Items.Count)
                            {
                                control.IsEnabled = false;
                            }
                            else
                            {
                                control.IsEnabled = true;
                            }
                        }
                        else if (path == "UnSelectAll")
                        {
                            if (this.ui_ListViewPlayList.SelectedItems.Count > 0)
                            {
                                control.IsEnabled = true;
                            }
                            else
                            {
                                control.IsEnabled = false;
                            }
                        }
                        else if (control.Tag.ToString().Equals("ItemMoveUp"))
                        {

                            if (this.ui_ListViewPlayList.SelectedItems.Count == ui_ListViewPlayList.Items.Count)
                            {
                                control.IsEnabled = false;
                            }
                            else
                            {

                                bool isFirst = false;

                                foreach (object item in this.ui_ListViewPlayList.SelectedItems)
                                {
                                    int index = ui_ListViewPlayList.Items.IndexOf(item);

                                    if (index == 0)
                                    {
                                        isFirst = true;
                                        break;
                                    }
                                }

                                if (isFirst)
                                {
                                    control.IsEnabled = false;
                                }
                                else
                                {
                                    control.IsEnabled = true;
                                }
                            }
                        }
                        else if (control.Tag.ToString().Equals("ItemMoveDown"))
                        {
                            if (this.ui_ListViewPlayList.SelectedItems.Count == ui_ListViewPlayList.Items.Count)
                            {
                                control.IsEnabled = false;
                            }
                            else
                            {

                                bool isLast = false;

                                foreach (object item in this.ui_ListViewPlayList.SelectedItems)
                                {
                                    int index = ui_ListViewPlayList.Items.IndexOf(item);

                                    if (index == ui_ListViewPlayList.Items.Count - 1)
                                    {
                                        isLast = true;
                                        break;
                                    }
                                }

                                if (isLast)
                                {
                                    control.IsEnabled = false;
                                }
                                else
                                {
                                    control.IsEnabled = true;
                                }
                            }
                        }
                        else if (path != "Delete")
                        {
                            control.IsEnabled = true;
                        }
                        SendToPlayList(control, path);
                    }
                }
            }

        }

        /// <summary>
        /// For tags containing "SendToPlayList", clears and refills the item's submenu at each menu
        /// opening. It adds one entry per device, taken from a newly created popup view model. An
        /// empty device list gets the no-device entry instead.
        /// </summary>
        private void SendToPlayList(Control item, string tag)
        {

            MenuItem sendToPlayListItem = (MenuItem)item;


            if (tag.Contains("SendToPlayList"))
            {
                sendToPlayListItem.Items.Clear();

                SendAllContentsToPlayerPopupViewModel sendAllContentsVM = null;
                SendSelectedContentsToPlayerPopupViewModel sendSelectedContentsVM = null;

                ObservableCollection<DeviceItem> tempList = null;
                // The exact tag decides which popup view model supplies the devices and which
                // Click handler the entries get.
                if (tag == "SendToPlayListAllItem")
                {
                    sendAllContentsVM = new SendAllContentsToPlayerPopupViewModel();
                    tempList = sendAllContentsVM.DeviceList;
                }
                else if (tag == "SendToPlayListSelectItem")
                {
                    sendSelectedContentsVM = new SendSelectedContentsToPlayerPopupViewModel();
                    tempList = sendSelectedContentsVM.DeviceList;
                }

                ContextMenu rbMenu = new ContextMenu();

                if (tempList.Count != 0)
                {
                    int deviceCount = 0;

                    foreach (DeviceItem device in tempList)
                    {
                        MenuItem subMenuItem;
                        // The helper receives each entry's 1-based position together with the
                        // total device count.
                        deviceCount++;

                        subMenuItem = new MenuItem();
                        if (tag == "SendToPlayListAllItem")
                        {
                            subMenuItem.Click += SendAllContentsToPlayerMenuItem_Click;
                        }
                        else if (tag == "SendToPlayListSelectItem")
                        {
                            subMenuItem.Click += SendSelectedContentsToPlayerMenuItem_Click;
                        }

                        UI.ViewUtil.Helper.SetMenuItemDevice(sendToPlayListItem, subMenuItem, tempList.Count, deviceCount, (object)device, device.DeviceIcon, device.Name, this.FindResource("key_styleSubMenuItem"));
                    }
                }
                else
                {
                    UI.ViewUtil.Helper.SetMenuItemNoDevice(sendToPlayListItem, this.FindResource("key_styleButtonOrangeMenuItem"), this.FindResource("key_styleSubMenuItem_NoDevice"));
                }
            }
        }

        /// <summary>
        /// Detaches itself, then confirms the send through a new popup view model, passing the
        /// clicked entry's DataContext as the command parameter.
        /// </summary>
        private void SendAllContentsToPlayerMenuItem_Click(Object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).Click -= SendAllContentsToPlayerMenuItem_Click;

            SendAllContentsToPlayerPopupViewModel vm = new SendAllContentsToPlayerPopupViewModel();
            vm.CMD_Confirm.Execute((sender as MenuItem).DataContext);
        }

        /// <summary>
        /// Same pattern as the all-contents handler, for sending only the selected contents.
        /// </summary>
        private void SendSelectedContentsToPlayerMenuItem_Click(Object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).Click -= SendSelectedContentsToPlayerMenuItem_Click;

            SendSelectedContentsToPlayerPopupViewModel vm = new SendSelectedContentsToPlayerPopupViewModel();
            vm.CMD_Confirm.Execute((sender as MenuItem).DataContext);
        }

        /// <summary>
        /// Chooses the tooltip template from the current sort column. MediaType, Title and None
        /// hide the tooltip; the duration, size, location and rating columns each get their own
        /// template.
        /// </summary>
        private void ui_controlToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            ContentControl ui_controlToolTip = sender as ContentControl;

            if (ui_controlToolTip == null)
                return;

            DataTemplate dt = null;


            if (LastSortHeader == "MediaType")
            {
                ui_controlToolTip.Visibility = Visibility.Collapsed;
            }
            else if (LastSortHeader == "Title")
            {
                ui_controlToolTip.Visibility = Visibility.Collapsed;
            }
            else if (LastSortHeader == "DurationString")
            {
                dt = this.FindResource("key_templateDuration") as DataTemplate;
            }
            else if (LastSortHeader == "FileSize")
            {
                dt = this.FindResource("key_templateFileSize") as DataTemplate;
            }
            else if (LastSortHeader == "FileLocation")
            {
                dt = this.FindResource("key_templateItemPath") as DataTemplate;
            }
            else if (LastSortHeader == "Preference")
            {
                dt = this.FindResource("key_templateTooTipRating") as DataTemplate;
            }
            else if (LastSortHeader == "None")
            {
                ui_controlToolTip.Visibility = Visibility.Collapsed;
            }
            // Once collapsed, the tooltip is not made visible again here. An unlisted
            // LastSortHeader leaves it visible with a null template.
            if (ui_controlToolTip.Visibility == Visibility.Visible)
            {
                ui_controlToolTip.ContentTemplate = dt;
            }
        }

        /// <summary>
        /// A double click on empty panel space, not on a column header, runs the add-contents
        /// command with parameter true. A pending IsDelete is cleared instead.
        /// </summary>
        private void ui_ListViewPlayList_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Panel)
            {
                DependencyObject src = Helper.FindByParentType((DependencyObject)e.OriginalSource, typeof(GridViewColumnHeader));
                //Header Column의 자식은 GridViewColumnHeader이다.
                GridViewColumnHeader header = src as GridViewColumnHeader;

                if (header == null)
                {
                    if (IsDelete)
                    {
                        IsDelete = false;
                    }
                    else
                    {
                        AllShareCommands.CMD_AddContentsToPlayer.Execute(true, sender as IInputElement);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the thumbnail slider to its minimum, skipping the write when it is already there.
        /// </summary>
        private void ui_repeatButtonminimum_Click(object sender, RoutedEventArgs e)
        {
            if (ui_sliderThumbnailSize.Value != ui_sliderThumbnailSize.Minimum)
                ui_sliderThumbnailSize.Value = ui_sliderThumbnailSize.Minimum;
        }

        /// <summary>
        /// Moves the thumbnail slider to its maximum, skipping the write when it is already there.
        /// </summary>
        private void ui_repeatButtonmaximum_Click(object sender, RoutedEventArgs e)
        {
            if (ui_sliderThumbnailSize.Value != ui_sliderThumbnailSize.Maximum)
                ui_sliderThumbnailSize.Value = ui_sliderThumbnailSize.Maximum;
        }
        #region Functions

        /// <summary>
        /// Plays the given item through the view model, independent of the current selection.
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
        /// Does nothing when no row is selected or while IsEnabledDelete is false. deletedIndex is
        /// set only for a single selection; for several rows, CheckDeleteIndex derives it.
        /// </summary>
        public void RemoveSelectedItems()
        {
            if (ui_ListViewPlayList.SelectedItems.Count == 0 || IsEnabledDelete == false)
            {
                return;
            }

            ArrayList items = new ArrayList();

            items.AddRange(ui_ListViewPlayList.SelectedItems);

            if (ui_ListViewPlayList.SelectedItems.Count == 1)
            {
                deletedIndex = ui_ListViewPlayList.Items.IndexOf(ui_ListViewPlayList.SelectedItem);
            }
            CheckDeleteIndex();

            // Receives a copy of the selection, taken before the rows disappear.
            PlayerMainViewModel.Instance.PlayListVM.RemoveSelectedPlayItems(items, false);        
            SelectItem();
        }

        /// <summary>
        /// Shows a modal info popup: the multi-file popup for several selected rows, the
        /// single-file popup for one, and nothing for none. The popup view models receive the
        /// model-side selection kept by PlayList_SelectionChanged, while the row count comes from
        /// the ListView.
        /// </summary>
        public void ShowInfoPopup()
        {
            ArrayList items = PlayerMainModel.Instance.SelectedPlayer.PlayList.SelectedItems;
            ModalWindowFrame popup = null;
                if (ui_ListViewPlayList.SelectedItems.Count > 1)
                {
                    MultiFileInfoViewModel multiFileInfo = new MultiFileInfoViewModel(items);
                    popup = new ModalWindowFrame(POPUPTYPE.MULTI_FILE_INFO, multiFileInfo, new MultiFileInfoPopup());
                }
                else if (ui_ListViewPlayList.SelectedItems.Count == 1)
                {
                    FileInfoViewModel fileInfo = new FileInfoViewModel(items);
                    popup = new ModalWindowFrame(POPUPTYPE.FILE_INFO, fileInfo, new FileInfoPopup());
                }

                if (popup == null)
                {
                    return;
                }
                popup.ShowDialog();

        }

        /// <summary>
        /// Stores the selected models in list order, clears sorting, runs the send command, and
        /// then scrolls the list back to the top.
        /// </summary>
        public void SendToPlayListSelectItem()
        {
            ReorderSelectedItems();
            SortColumnNone();
            AllShareCommands.CMD_SendSelectedContentsToPlayer.Execute(null, null);
            ScrollViewer sc = UI.ViewUtil.Helper.FindVisualChild<ScrollViewer>(ui_ListViewPlayList);
            if (sc != null)
            {
                sc.ScrollToVerticalOffset(0);
            }
        }

        /// <summary>
        /// True when the text-mode radio button is checked.
        /// </summary>
        public bool IsCheckedTextMode()
        {
            return ui_RadioButtonTextMode.IsChecked.Value;
        }

        /// <summary>
        /// Setting IsChecked from code does not raise Click, so the scroll-restoring Click handlers
        /// do not run for these calls.
        /// </summary>
        public void SetTextMode(bool isChecked)
        {
            if (isChecked)
            {
                //text mode 
                ui_RadioButtonTextMode.IsChecked = true;
            }
            else
            {
                //image mode 
                ui_RadioButtonImageMode.IsChecked = true;
            }
        }

        private void ui_menuItemProperies_Click(object sender, RoutedEventArgs e)
        {
            ShowInfoPopup();
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// Reduces indexList to the one index SelectItem reselects after a delete. Example: rows 3,
        /// 4 and 5 give 5 + 1 - 3 = 3; rows 1 and 4 give 4 + 1 - 2 = 3. With nothing selected,
        /// indexList stays as it was.
        /// </summary>
        private void CheckDeleteIndex()
        {
            if (this.ui_ListViewPlayList.SelectedItems.Count > 0)
            {
                indexList = GetSelectedIndex(this.ui_ListViewPlayList.SelectedItems, ui_ListViewPlayList.Items);
                
                if (indexList.Count < 0)
                {
                    return;
                }

                // One selected row with deletedIndex pointing elsewhere (a row's delete button):
                // indexList keeps the selected row's index, so SelectItem can shift that row.
                if (indexList.Count == 1)
                {
                    if (deletedIndex != indexList[0])
                    {
                        return;
                    }
                }
                // Sorted so that the last entry is the highest selected index.
                indexList.Sort();
                deletedIndex = indexList[indexList.Count - 1] + 1 - indexList.Count;

                indexList.Clear();
                indexList.Add(deletedIndex);
            }
        }

        /// <summary>
        /// After a move or delete, reselects rows from deletedIndex or movedIndex and indexList,
        /// then resets all three fields. An exception, such as an index out of range, is swallowed,
        /// but the fields are still reset.
        /// </summary>
        private void SelectItem()
        {
            try
            {
                if (ui_ListViewPlayList.Items.Count > 0)
                {

                    // Delete takes priority when both markers are set; an empty list skips
                    // reselection but still resets the fields.
                    if (deletedIndex != -1 && indexList != null)
                    {
                        #region delete

                        // With one index: if it is the deleted row, select the row now at that
                        // position, or the last row when the deleted row was the last one. If the
                        // deleted row came after it, the index is kept; if before, it moves up by
                        // one. Example: selected row 5 with row 2 deleted selects row 4.
                        if (indexList.Count == 1)
                        {
                            if (indexList[0] == deletedIndex)
                            {
                                if (deletedIndex > ui_ListViewPlayList.Items.Count - 1)
                                {
                                    this.ui_ListViewPlayList.SelectedItems.Add(ui_ListViewPlayList.Items[ui_ListViewPlayList.Items.Count - 1]);
                                }
                                else
                                    this.ui_ListViewPlayList.SelectedItems.Add(ui_ListViewPlayList.Items[deletedIndex]);
                            }
                            else if (deletedIndex > indexList[0])
                            {
                                this.ui_ListViewPlayList.SelectedItems.Add(ui_ListViewPlayList.Items[indexList[0]]);
                            }
                            else
                            {
                                this.ui_ListViewPlayList.SelectedItems.Add(ui_ListViewPlayList.Items[indexList[0] - 1]);
                            }
                        }
                        else
                        {
                            // With several indices, rows before the deleted one keep their index,
                            // the deleted row is skipped, and rows after it move up by one.
                            // Negative indices are ignored.
                            indexList.Sort();
                            foreach (int i in indexList)
                            {
                                if (i >= 0)
                                {
                                    if (deletedIndex > i)
                                    {
                                        this.ui_ListViewPlayList.SelectedItems.Add(ui_ListViewPlayList.Items[i]);
                                    }
                                    else if (deletedIndex == i)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        this.ui_ListViewPlayList.SelectedItems.Add(ui_ListViewPlayList.Items[i - 1]);
                                    }
                                }
                            }
                        }

                        #endregion
                    }
                    else if (movedIndex != -1 && indexList != null)
                    {
                        #region move

                        // less counts the selected rows that were above the insert position. Those
                        // rows end just before it and the rest start at it. Example: indexList
                        // [3,4] with movedIndex 2 gives less 0 and selects rows 2 and 3. Example:
                        // indexList [2,3] with movedIndex 5 gives less 2 and selects rows 3 and 4.
                        int less = Convert.ToInt32(indexList.LongCount(i => i < movedIndex));
                        for (int i = (movedIndex - less); i < (movedIndex + (indexList.Count - less)); i++)
                        {
                            this.ui_ListViewPlayList.SelectedItems.Add(ui_ListViewPlayList.Items[i]);
                        }

                        #endregion
                    }
                }

                movedIndex = -1;
                deletedIndex = -1; ;
                indexList = null;

                // Scrolls into view only when exactly one row ends up selected.
                if (this.ui_ListViewPlayList.SelectedItems.Count == 1)
                {
                    this.ui_ListViewPlayList.ScrollIntoView(this.ui_ListViewPlayList.SelectedItem);
                }
            }
            catch
            {
                movedIndex = -1;
                deletedIndex = -1; ;
                indexList = null;
            }
        }

        /// <summary>
        /// 선택한 Index List를 가져옴
        /// </summary>
        /// <param name="selectedItems">선택한 Items</param>
        /// <param name="items">전체 아이템</param>
        /// <returns></returns>
        private List<int> GetSelectedIndex(IList selectedItems, IList items)
        {

            // Indices follow selection order, not list order. An item that is not in items gives
            // -1, and any exception returns null.
            try
            {
                List<int> index = new List<int>();

                for (int inx = 0; inx < selectedItems.Count; inx++)
                {
                    index.Add(items.IndexOf(selectedItems[inx]));
                }
                return index;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 선택한 Item을 돌려준다. Drag & Drop에서 사용
        /// </summary>
        /// <returns></returns>
        private ArrayList GetReorderSelectedItems()
        {
            // Side effect: indexList is set to the sorted selection indices, which SelectItem
            // later reads. The returned items are in list order; any exception returns null.
            try
            {
                ArrayList retItems = new ArrayList();

                indexList = GetSelectedIndex(this.ui_ListViewPlayList.SelectedItems, this.ui_ListViewPlayList.Items);
                indexList.Sort();

                for (int inx = 0; inx < indexList.Count; inx++)
                {
                    retItems.Add(this.ui_ListViewPlayList.Items[indexList[inx]]);
                }
                return retItems;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Player에 선택한 Item 리스트의 이동할 Index를 가져온다. 앞으로이면 true / 뒤로이면 false
        /// </summary>
        /// <param name="selectedItems">선택한 아이템</param>
        /// <param name="items">전체 아이템</param>
        /// <param name="isPrev">앞으로냐 뒤로냐</param>
        /// <returns></returns>
        private int GetIndex(IList selectedItems, IList items, bool isPrev)
        {
            // An empty selection returns 0.
            int retIndex = 0;

            if (selectedItems.Count > 0)
            {
                retIndex = items.IndexOf(selectedItems[0]);

                for (int i = 1; i < selectedItems.Count; i++)
                {
                    int CurrIndex = items.IndexOf(selectedItems[i]);

                    if (isPrev)
                    {
                        if (CurrIndex < retIndex)
                        {
                            retIndex = CurrIndex;
                        }
                    }
                    else
                    {
                        if (CurrIndex > retIndex)
                        {
                            retIndex = CurrIndex;
                        }
                    }
                }

                // Going up gives the smallest selected index minus one; going down gives the
                // largest plus two. The result is clamped to 0..Items.Count. Example: selection
                // {0,3} going up gives -1, clamped to 0; the last of ten rows going down gives 11,
                // clamped to 10.
                if (isPrev)
                {
                    retIndex -= 1;
                }
                else
                {
                    retIndex += 2;
                }

                if (retIndex < 0)
                {
                    retIndex = 0;
                }
                else if (retIndex > items.Count)
                {
                    retIndex = items.Count;
                }
            }
            return retIndex;
        }


        /// <summary>
        /// 초기 리스트 출력시 정렬 초기상태 초기화.
        /// </summary>
        private void InitSort()
        {
            // The Title header becomes the starting sort column, with the direction taken from
            // _lastSortDirection, which is Ascending at first.
            this._lastSortHeader = this.FindName("ui_GridViewColumnHeaderTitle") as GridViewColumnHeader;

            LastSortHeader = this._lastSortHeader.Tag.ToString();
            uc_sortMenuCtrl.SortColumn = this.LastSortHeader;

            uc_sortMenuCtrl.SortDescription = this._lastSortDirection.ToString();            
        }

        /// <summary>
        /// A column change re-sorts only in image mode. A direction change re-sorts in both modes,
        /// and header clicks other than on the MediaType column end by setting SortDescription.
        /// </summary>
        private void uc_sortMenuCtrl_SortColumnChanged(object sender, EventArgs e)
        {
            if (ui_RadioButtonImageMode.IsChecked == true)
            {
                SortThumbnail();
            }
        }

        private void uc_sortMenuCtrl_SortDescriptionChanged(object sender, EventArgs e)
        {
            SortThumbnail();
        }

        /// <summary>
        /// Finds the GridView column whose header Tag matches the sort menu column, moves the arrow
        /// to it, and updates LastSortHeader. It then sorts through SortPlayList with
        /// LastSortHeader and _lastSortDirection. If no tag matches, the previous LastSortHeader is
        /// used. "None" clears the arrow and LastSortHeader without sorting.
        /// </summary>
        public void SortThumbnail()
        {
            if (uc_sortMenuCtrl.SortColumn != "None")
            {
                foreach (GridViewColumn column in (ui_ListViewPlayList.View as GridView).Columns)
                {
                    if ((column.Header as GridViewColumnHeader).Tag != null)
                    {
                        if ((column.Header as GridViewColumnHeader).Tag.ToString() == uc_sortMenuCtrl.SortColumn)
                        {
                            SortingHeaderTemplate(column.Header as GridViewColumnHeader);
                            break;
                        }
                    }
                }

                PlayerMainViewModel.Instance.PlayListVM.SortPlayList(LastSortHeader, this._lastSortDirection);
            }
            else
            {
                SortingHeaderTemplate(null);
            }
        }

        /// <summary>
        /// Resets IsPlayListCollectionChanged first, then moves the arrow template. A null header
        /// means unsorted. For MediaType it returns before the direction or arrow changes, so the
        /// previous direction is used for that sort.
        /// </summary>
        public void SortingHeaderTemplate(GridViewColumnHeader header)
        {
            IsPlayListCollectionChanged = false;
            if (header == null)
            {
                if (_lastSortHeader != null)
                {
                    _lastSortHeader.Column.HeaderTemplate = null;
                }
                LastSortHeader = "None";
                return;
            }

            string sortBy = header.Tag.ToString();

            // Sorting을 위한 초기화.     
            if (_lastSortHeader != null)
            {
                _lastSortHeader.Column.HeaderTemplate = null;
            }

            _lastSortHeader = header;

            // For Thumbnail View index sort
            LastSortHeader = sortBy;

            if (sortBy == "MediaType")
            {
                return;
            }

            // Only the strings "Ascending" and "Descending" from the sort menu set
            // _lastSortDirection and the arrow template.
            if (header.Column != null)
            {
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
        /// Clicking the current column flips its direction, except MediaType, which only re-sorts.
        /// Clicking another column flips the sort menu's current direction. Example: sorted by
        /// Title ascending, clicking FileSize sets Descending.
        /// </summary>
        private void ui_gridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is GridViewColumnHeader))
            {
                return;
            }
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;

            if (header == null || header.Tag == null || string.IsNullOrEmpty(header.Tag.ToString()))
            {
                return;
            }

            uc_sortMenuCtrl.SortColumn = header.Tag.ToString();

            // SortColumn has just been set to the clicked tag, so this compares the clicked column
            // with the previous LastSortHeader.
            if (uc_sortMenuCtrl.SortColumn == LastSortHeader)
            {
                if (LastSortHeader == "MediaType")
                {
                    SortThumbnail();
                    return;
                }

                // The flip uses the direction last applied, not the sort menu's string.
                if (_lastSortDirection == ListSortDirection.Ascending)
                {
                    uc_sortMenuCtrl.SortDescription = "Descending";
                }
                else if (_lastSortDirection == ListSortDirection.Descending)
                {
                    uc_sortMenuCtrl.SortDescription = "Ascending";
                }
            }
            else
            {
                if (uc_sortMenuCtrl.SortDescription == "Ascending")
                {
                    uc_sortMenuCtrl.SortDescription = "Descending";
                }
                else
                {
                    uc_sortMenuCtrl.SortDescription = "Ascending";
                }
            }
        }

        #endregion Functions

    }
}
