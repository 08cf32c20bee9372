/*
 * Backs the playlist area of the library screen, turning list clicks, menu choices and
 * drag-and-drop into calls on ICommand properties that PlayList_Loaded binds to paths on the
 * DataContext. Loaded hooks the list's item collection and the inner ScrollViewer's wheel, and
 * Unloaded removes both hooks. Renaming happens in place: ReName swaps an item's TextBlock for its
 * TextBox, and losing focus sends the item and the new text to the rename command. Rename, remove
 * and drop-onto-item act only when the item's PlayListType reads "UserAdded". Dropped content
 * waits in dragData until the add-contents command takes it.
 */
using AllShareContents.ViewModel.Library;
using AllShareContents.ViewModel.Popup;
using System.Windows.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using UI.Controls;
using UI.ViewUtil;
using AllShareCore.Commands;
using AllShareCore.Models;
using Common.Util;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

namespace AllShareContents.View
{
    ///<summary>
    ///PlayListLibrary.xaml
    ///서재화면 플레이리스트영역 UI
    /// </summary>
    public partial class PlayListLibrary : UserControl
    {
        #region field
        /// <summary>
        /// Background saved by DragEnter and put back by DragLeave or Drop; one field serves every
        /// item border, so it holds whatever the last entered border had.
        /// </summary>
        private Brush _lastBrush;
        /// <summary>
        /// Items taken from the drag payload by SetDragData; set back to null once
        /// AddContentsToPlayListCommand has run with it.
        /// </summary>
        private ArrayList dragData;
        /// <summary>
        /// Set when content is dropped on the list's empty area and a new playlist is created; the
        /// LostFocus that ends the new playlist's rename then sends any dragData still pending and
        /// clears this flag.
        /// </summary>
        private bool _isDrop = false;

        #endregion

        #region Dependency Properties

        #region CMD_ChangeName (ICommand)

        /// <summary>
        /// CMD_ChangeName Command
        /// </summary>
        public static readonly DependencyProperty ChangeNameProperty =
            DependencyProperty.Register("CMD_ChangeName", typeof(ICommand), typeof(PlayListLibrary), null);

        /// <summary>
        /// The dependency property is registered under the name "CMD_ChangeName", not this
        /// wrapper's name; PlayList_Loaded binds through the static field, so the wrapper's name
        /// plays no part in binding.
        /// </summary>
        public ICommand ChangeNameCommand
        {
            get { return (ICommand)GetValue(ChangeNameProperty); }
            set { SetValue(ChangeNameProperty, value); }
        }

        #endregion

        #region CMD_RemovePlayList (ICommand)

        /// <summary>
        /// CMD_RemovePlayList Command
        /// </summary>
        public static readonly DependencyProperty RemovePlayListProperty =
            DependencyProperty.Register("CMD_RemovePlayList", typeof(ICommand), typeof(PlayListLibrary), null);

        public ICommand RemovePlayListCommand
        {
            get { return (ICommand)GetValue(RemovePlayListProperty); }
            set { SetValue(RemovePlayListProperty, value); }
        }

        #endregion

        #region CMD_AddSelectedItemsToPlayer (ICommand)

        /// <summary>
        /// CMD_AddSelectedItemsToPlayer Command
        /// </summary>
        public static readonly DependencyProperty AddSelectedItemsToPlayerProperty =
            DependencyProperty.Register("CMD_AddSelectedItemsToPlayer", typeof(ICommand), typeof(PlayListLibrary), null);

        public ICommand AddSelectedItemsToPlayerCommand
        {
            get { return (ICommand)GetValue(AddSelectedItemsToPlayerProperty); }
            set { SetValue(AddSelectedItemsToPlayerProperty, value); }
        }

        #endregion

        #region CMD_LoadSelectedPlayList (ICommand)

        /// <summary>
        /// CMD_LoadSelectedPlayList Command
        /// </summary>
        public static readonly DependencyProperty LoadSelectedPlayListProperty =
            DependencyProperty.Register("CMD_LoadSelectedPlayList", typeof(ICommand), typeof(PlayListLibrary), null);

        public ICommand LoadSelectedPlayListCommand
        {
            get { return (ICommand)GetValue(LoadSelectedPlayListProperty); }
            set { SetValue(LoadSelectedPlayListProperty, value); }
        }

        #endregion

        #region CMD_AddContentsToPlayList (ICommand)

        /// <summary>
        /// CMD_AddContentsToPlayList Command
        /// </summary>
        public static readonly DependencyProperty AddContentsToPlayListProperty =
            DependencyProperty.Register("CMD_AddContentsToPlayList", typeof(ICommand), typeof(PlayListLibrary), null);

        public ICommand AddContentsToPlayListCommand
        {
            get { return (ICommand)GetValue(AddContentsToPlayListProperty); }
            set { SetValue(AddContentsToPlayListProperty, value); }
        }

        #endregion

        #region CMD_AddPlayList (ICommand)

        /// <summary>
        /// CMD_AddPlayList Command
        /// </summary>
        public static readonly DependencyProperty AddPlayListProperty =
            DependencyProperty.Register("CMD_AddPlayList", typeof(ICommand), typeof(PlayListLibrary), null);

        /// <summary>
        /// Run by the add button and by a drop on the list area; each run is expected to add a new
        /// item to the list, which starts its rename through the collection hook.
        /// </summary>
        public ICommand AddPlayLisCommand
        {
            get { return (ICommand)GetValue(AddPlayListProperty); }
            set { SetValue(AddPlayListProperty, value); }
        }

        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// 생성자
        /// </summary>
        public PlayListLibrary()
        {
            InitializeComponent();

            // Loaded hooks the list and Unloaded unhooks it, so each reload sets the hooks again.
            this.Loaded += new RoutedEventHandler(PlayList_Loaded);
            this.Unloaded += new RoutedEventHandler(PlayList_Unloaded);

            // Attaches the shared binding for the play-contents routed command, so that command is
            // handled when it is raised in this control's tree.
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayContentsToPlayerScreen);
        }
        
        #endregion
        #region Events 플레이리스트

        internal delegate void ChangedSelectItemDele(FrameworkElement item);
        /// <summary>
        /// Raised from SelectionChanged with the newly selected container; Synchronized on an
        /// instance accessor locks on this control while the handler list changes.
        /// </summary>
        internal event ChangedSelectItemDele ChangedSelectItemEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { bd += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { bd -= value; }
        }

        internal delegate void ChangedScrollDele();
        /// <summary>
        /// Raised right after ChangedSelectItemEvent, and only when a selection handler is present.
        /// </summary>
        internal event ChangedScrollDele ChangedScrollEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { be += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { be -= value; }
        }

        /// <summary>
        /// Runs on every load, so hooks taken off by Unloaded are attached again after the control
        /// is re-added to the tree.
        /// </summary>
        private void PlayList_Loaded(object sender, RoutedEventArgs e)
        {
            ((INotifyCollectionChanged)ui_listBoxPlayList.Items).CollectionChanged += new NotifyCollectionChangedEventHandler(ui_listBoxPlayList_CollectionChanged);
            
            // The ScrollViewer comes from the ListBox template; if none is found, wheel forwarding
            // is skipped.
            ScrollViewer sv = Helper.FindChild(this.ui_listBoxPlayList, typeof(ScrollViewer)) as ScrollViewer;

            if (sv != null)
            {
                sv.PreviewMouseWheel += new MouseWheelEventHandler(scrollViewer_PreviewMouseWheel);
            }

            #region CMD Binding
            // Each binding gives only a path, so it resolves against this control's DataContext;
            // if that object has no such property, the command stays null, and most callers check
            // for that.
            Binding CMD_ChangeName = new Binding("CMD_ChangeName");
            this.SetBinding(PlayListLibrary.ChangeNameProperty, CMD_ChangeName);

            Binding CMD_RemovePlayList = new Binding("CMD_RemovePlayList");
            this.SetBinding(PlayListLibrary.RemovePlayListProperty, CMD_RemovePlayList);

            Binding CMD_AddSelectedItemsToPlayer = new Binding("CMD_AddSelectedItemsToPlayer");
            this.SetBinding(PlayListLibrary.AddSelectedItemsToPlayerProperty, CMD_AddSelectedItemsToPlayer);

            Binding CMD_LoadSelectedPlayList = new Binding("CMD_LoadSelectedPlayList");
            this.SetBinding(PlayListLibrary.LoadSelectedPlayListProperty, CMD_LoadSelectedPlayList);

            Binding CMD_AddContentsToPlayList = new Binding("CMD_AddContentsToPlayList");
            this.SetBinding(PlayListLibrary.AddContentsToPlayListProperty, CMD_AddContentsToPlayList);

            Binding CMD_AddPlayList = new Binding("CMD_AddPlayList");
            this.SetBinding(PlayListLibrary.AddPlayListProperty, CMD_AddPlayList);
            #endregion
        }

        /// <summary>
        /// Removing with a new delegate works because delegates compare equal by target and method.
        /// </summary>
        private void PlayList_Unloaded(object sender, RoutedEventArgs e)
        {
            ((INotifyCollectionChanged)ui_listBoxPlayList.Items).CollectionChanged -= new NotifyCollectionChangedEventHandler(ui_listBoxPlayList_CollectionChanged);
            ScrollViewer sv = Helper.FindChild(this.ui_listBoxPlayList, typeof(ScrollViewer)) as ScrollViewer;

            if (sv != null)
            {
                sv.PreviewMouseWheel -= new MouseWheelEventHandler(scrollViewer_PreviewMouseWheel);
            }
        }

        /// <summary>
        /// Passes the wheel on to the outer library ScrollViewer once the list reaches an end. For
        /// example, scrolling down (Delta -120) while VerticalOffset equals ScrollableHeight calls
        /// LineDown on the outer viewer. The event is not marked handled, so the list still sees
        /// it.
        /// </summary>
        private void scrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer sender_sv = sender as ScrollViewer;
            if (sender_sv != null)
            {
                // The outer viewer is matched by both type and the name "ui_scrollViewerLibrary";
                // without it the wheel stays in the list.
                ScrollViewer sv = Helper.FindParent(this, typeof(ScrollViewer), "ui_scrollViewerLibrary") as ScrollViewer;

                if (sv == null)
                {
                    return;
                }

                // A list too short to scroll has ScrollableHeight 0 and VerticalOffset 0, so both
                // wheel directions are passed on.
                if (e.Delta < 0 && sender_sv.ScrollableHeight == sender_sv.VerticalOffset)
                {
                    sv.LineDown();
                }

                if (e.Delta > 0 && sender_sv.VerticalOffset == 0)
                {
                    sv.LineUp();
                }
            }
        }

        private void ui_buttonPlayListAdd_Click(object sender, RoutedEventArgs e)
        {
            // The expander is opened first so the new playlist is visible when the collection hook
            // selects it and starts its rename.
            this.ui_expanderPlayList.IsExpanded = true;

            this.AddPlayLisCommand.Execute(null);
        }

        void ui_listBoxPlayList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Deferred to ContextIdle so the ListBox has made the container for the new item
            // before it is looked up; read earlier, ContainerFromIndex could return null.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                                (Action)(() =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Add)
                    {
                        // Takes the new item to be the last one in the list; selecting it raises
                        // SelectionChanged, which loads that playlist.
                        ListBoxItem lItem = this.ui_listBoxPlayList.ItemContainerGenerator.ContainerFromIndex(this.ui_listBoxPlayList.Items.Count - 1) as ListBoxItem;
                        if (lItem != null)
                        {
                            lItem.IsSelected = true;

                            TextBlock tb = Helper.FindChild(lItem, typeof(TextBlock)) as TextBlock;
                            TextBox tbox = Helper.FindChild(lItem, typeof(TextBox)) as TextBox;

                            if (tb != null && tbox != null)
                            {
                                ReName(tb, tbox);
                            }
                        }
                    }
                }));
        }

        private void ui_listBoxPlayListTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Ends rename mode first, so PlayListTextBoxLostFocus does nothing from here on.
            this.isReName = false;
            TextBox tb = sender as TextBox;
            if (tb != null && ChangeNameCommand != null)
            {
                // Empty text sends nothing to the rename command, but the editor below is still
                // closed.
                if (tb.Text.Length > 0)
                {
                    ListBoxItem lbitem = Helper.FindByParentType(tb, typeof(ListBoxItem)) as ListBoxItem;

                    if (lbitem != null)
                    {
                        // Rename payload, in order: index 0 is the item's DataContext and index 1
                        // is the new name.
                        ArrayList list = new ArrayList();
                        list.Add(lbitem.DataContext);
                        list.Add(tb.Text);

                        ChangeNameCommand.Execute(list);
                    }
                }

                // The TextBox's parent also holds the TextBlock; the first TextBlock found under
                // it is shown again.
                DependencyObject parent = tb.Parent;
                if (parent != null)
                {
                    TextBlock textblock = Helper.FindChild(parent, typeof(TextBlock)) as TextBlock;
                    if (textblock != null)
                    {
                        textblock.Visibility = System.Windows.Visibility.Visible;

                        tb.Visibility = System.Windows.Visibility.Collapsed;

                        // Unhooked so that later focus changes do not send the rename again;
                        // ReName hooks it afresh each time.
                        tb.LostFocus -= ui_listBoxPlayListTextBox_LostFocus;

                        // Sends content kept from a drop on the list area once the new playlist
                        // has been named.
                        if (_isDrop)
                        {
                            ExecuteAddContentsToPlayListCommand();
                            _isDrop = false;
                        }
                    }
                }
            }
        }

        private void ui_listBoxPlayListTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                // Return moves focus to the expander, which raises LostFocus and so commits the
                // rename.
                if (e.Key == Key.Return || e.Key == Key.Return)
                {
                    tb.Focusable = false;
                    ui_expanderPlayList.Focus();
                }
            }
        }

        /// <summary>
        /// A click on the name of an item that is already selected starts renaming it, so the first
        /// click selects and the second edits; built-in playlists are skipped.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            // PlayListType is read by name through reflection; null means the DataContext has no
            // such value, and the click is left alone.
            if (ReflectionHelper.GetPropertyValue(tb.DataContext, "PlayListType") == null)
                return;

            if (ReflectionHelper.GetPropertyValue(tb.DataContext, "PlayListType").ToString() != "UserAdded")
                return;

            ListBoxItem lbitem = Helper.FindByParentType(tb, typeof(ListBoxItem)) as ListBoxItem;
            if (lbitem != null)
            {
                if (lbitem.IsSelected)
                {
                    TextBox tbox = Helper.FindChild(tb.Parent, typeof(TextBox)) as TextBox;
                    ReName(tb, tbox);

                    // Marked handled so the ListBox does not process this click as well.
                    e.Handled = true;
                }
            }
        }

        private ChangedSelectItemDele bd;
        private ChangedScrollDele be;
        /// <summary>
        /// True from ReName until the editor loses focus; PlayListTextBoxLostFocus acts only while
        /// it is set.
        /// </summary>
        private bool isReName = false;

        private void ui_listBoxPlayList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Deselection alone adds no items and is ignored.
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            ListBoxItem lItem = this.ui_listBoxPlayList.ItemContainerGenerator.ContainerFromItem(this.ui_listBoxPlayList.SelectedItem) as ListBoxItem;

            // ChangedScrollEvent is raised only when a selection handler is present.
            if (bd != null)
            {
                bd(lItem as FrameworkElement);
                be();
            }

            PlayListItemViewModel selModel = ui_listBoxPlayList.SelectedItem as PlayListItemViewModel;
            // Puts the selection into the shared model before the load command runs.
            ContentsMainModel.Instance.PlayListM.SelectedPlayListItem = selModel.GetModel;

            if (LoadSelectedPlayListCommand != null) {
                LoadSelectedPlayListCommand.Execute(ui_listBoxPlayList.SelectedItem);
            }
                
            ui_expanderPlayList.Focus();
        }

        /// <summary>
        /// Only a user playlist's border lights up; the earlier background is kept in _lastBrush.
        /// </summary>
        private void ui_panelPlayList_DragEnter(object sender, DragEventArgs e)
        {
            if (ReflectionHelper.GetPropertyValue((sender as Border).DataContext, "PlayListType") == null)
                return;

            if (ReflectionHelper.GetPropertyValue((sender as Border).DataContext, "PlayListType").ToString() != "UserAdded")
                return;

            Border border = sender as Border;

            _lastBrush = border.Background;
            // Highlight is opaque light grey, with R, G and B all 220.
            border.Background = new SolidColorBrush(Color.FromArgb(255, 220, 220, 220));
        }

        /// <summary>
        /// Undoes DragEnter for user playlists: puts back the saved background and clears the
        /// border thickness.
        /// </summary>
        private void ui_panelPlayList_DragLeave(object sender, DragEventArgs e)
        {
            if (ReflectionHelper.GetPropertyValue((sender as Border).DataContext, "PlayListType") == null)
                return;

            if (ReflectionHelper.GetPropertyValue((sender as Border).DataContext, "PlayListType").ToString() != "UserAdded")
                return;

            Border border = sender as Border;

            border.Background = _lastBrush;
            border.BorderThickness = new Thickness(0.0);
        }

        /// <summary>
        /// A drop onto a single playlist's border adds the dragged content to that playlist.
        /// </summary>
        private void ui_panelPlayList_Drop(object sender, DragEventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
                return;

            PlayListItemViewModel selModel = border.DataContext as PlayListItemViewModel;
            // Runs before the type check, so a drop on a built-in playlist still changes the
            // shared selection even though nothing is added.
            ContentsMainModel.Instance.PlayListM.SelectedPlayListItem = selModel.GetModel;

            if (ReflectionHelper.GetPropertyValue(border.DataContext, "PlayListType") == null)
                return;

            if (ReflectionHelper.GetPropertyValue(border.DataContext, "PlayListType").ToString() != "UserAdded")
                return;

            border.Background = _lastBrush;
            border.BorderThickness = new Thickness(0.0);

            SetDragData(e);
            ExecuteAddContentsToPlayListCommand();
        }

        /// <summary>
        /// A drop on the list area creates a new playlist and fills it with the dragged content.
        /// </summary>
        private void ui_listBoxPlayList_Drop(object sender, DragEventArgs e)
        {
            Border border = e.OriginalSource as Border;
            if (border != null)
            {
                // Acts only when the drop lands on the border named "ui_panelDragDrop"; drops
                // elsewhere in the list are ignored here.
                if (border.Name != "ui_panelDragDrop")
                    return;

                SetDragData(e);

                // If no known drag format was present and nothing was kept from before, dragData
                // is null and no playlist is created.
                if (dragData == null)
                    return;

                _isDrop = true;

                if (AddPlayLisCommand != null)
                {
                    ui_expanderPlayList.IsExpanded = true;
                    AddPlayLisCommand.Execute(null);

                    // If AddContentsToPlayListCommand is bound, this sends and clears dragData
                    // now, and the later LostFocus finds nothing left to send.
                    ExecuteAddContentsToPlayListCommand();
                }
            }
        }

        void ui_menuItemRename_Click(object sender, RoutedEventArgs e)
        {
            this.RenamePlayList();
        }

        void ui_menuItemRemove_Click(object sender, RoutedEventArgs e)
        {
            this.RemovePlayList();
        }

        #endregion

        /// <summary>
        /// TextBox that ReName most recently opened for editing; PlayListTextBoxLostFocus makes it
        /// non-focusable.
        /// </summary>
        TextBox lastTextBox = null;

        #region 함수
        /// <summary>
        /// Starts editing: copies the current name into the TextBox, hides the TextBlock, focuses
        /// and selects all text, and hooks the handlers that commit the change.
        /// </summary>
        private void ReName(TextBlock textBlock, TextBox textBox)
        {
            this.isReName = true;
            // Focusable is set back to true here because KeyDown and PlayListTextBoxLostFocus set
            // it to false when editing ends.
            textBox.Focusable = true;
            textBox.Text = textBlock.Text;
            textBlock.Visibility = System.Windows.Visibility.Collapsed;
            textBox.Visibility = System.Windows.Visibility.Visible;

            textBox.Focus();
            textBox.SelectAll();

            this.lastTextBox = textBox;

            textBox.LostFocus += new RoutedEventHandler(ui_listBoxPlayListTextBox_LostFocus);
            textBox.KeyDown += new KeyEventHandler(ui_listBoxPlayListTextBox_KeyDown);
        }

        /// <summary>
        /// Reached from the context menu and the "LibraryPlayListRename" routed command; acts only
        /// on a user playlist whose container exists.
        /// </summary>
        private void RenamePlayList()
        {
            if (ReflectionHelper.GetPropertyValue(ui_listBoxPlayList.SelectedItem, "PlayListType") == null)
                return;

            if (ReflectionHelper.GetPropertyValue(ui_listBoxPlayList.SelectedItem, "PlayListType").ToString() != "UserAdded")
                return;

            // The container is looked up by SelectedIndex; a container that was never made gives
            // null, and nothing happens.
            ListBoxItem lItem = this.ui_listBoxPlayList.ItemContainerGenerator.ContainerFromIndex(this.ui_listBoxPlayList.SelectedIndex) as ListBoxItem;
            if (lItem != null)
            {
                TextBlock tb = Helper.FindChild(lItem, typeof(TextBlock)) as TextBlock;
                TextBox tbox = Helper.FindChild(lItem, typeof(TextBox)) as TextBox;

                if (tb != null && tbox != null)
                {
                    ReName(tb, tbox);
                }
            }
        }

        /// <summary>
        /// Sends the selected item to the remove command only when something is selected and it is
        /// a user playlist.
        /// </summary>
        private void RemovePlayList()
        {
            if (this.ui_listBoxPlayList.SelectedItem != null)
            {
                if (ReflectionHelper.GetPropertyValue(ui_listBoxPlayList.SelectedItem, "PlayListType") == null)
                    return;

                if (ReflectionHelper.GetPropertyValue(ui_listBoxPlayList.SelectedItem, "PlayListType").ToString() != "UserAdded")
                    return;
                
                if (RemovePlayListCommand != null)
                {
                    RemovePlayListCommand.Execute(this.ui_listBoxPlayList.SelectedItem);
                }
            }
        }

        /// <summary>
        /// Formats are checked in a fixed order: MainLibrary, MyPC, Device, PlayList; the first one
        /// present wins. If none is present, dragData keeps its previous value. A payload whose
        /// Data is not an ArrayList sets dragData to null.
        /// </summary>
        private void SetDragData(DragEventArgs e)
        {
            //가로 파일 리스트에서 Drag해 왔을 때..
            if (e.Data.GetDataPresent("MainLibrary"))
            {
                dragData = (e.Data.GetData("MainLibrary") as DraggedData).Data as ArrayList;
            }
            else if (e.Data.GetDataPresent("MyPC")) //내 PC에서 Drag 해 왔을 때..
            {
                dragData = (e.Data.GetData("MyPC") as DraggedData).Data as ArrayList;
            }
            else if (e.Data.GetDataPresent("Device"))
            {
                dragData = (e.Data.GetData("Device") as DraggedData).Data as ArrayList;
            }
            else if (e.Data.GetDataPresent("PlayList"))
            {
                dragData = (e.Data.GetData("PlayList") as DraggedData).Data as ArrayList;
            }
        }

        /// <summary>
        /// Consumes dragData only when the command is bound; if it is not, the data stays for a
        /// later call.
        /// </summary>
        private void ExecuteAddContentsToPlayListCommand()
        {
            if (dragData != null)
            {
                if (AddContentsToPlayListCommand != null)
                {
                    AddContentsToPlayListCommand.Execute(dragData);
                    dragData = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the submenu from the current player list each time, with one item per player
        /// labelled with its FriendlyName, and hides the menu when there are no players.
        /// </summary>
        private void OnSendPlayListToPlayer(object sender, RoutedEventArgs e)
        {
            MenuItem senderMenu = sender as MenuItem;
            PlayerListModel playerDevice = PlayerMainModel.Instance.PlayerListM;
            if (senderMenu != null && playerDevice != null)
            {
                senderMenu.Items.Clear();
                if (playerDevice.Count > 0)
                {
                    foreach (PlayerElementModel dev in playerDevice)
                    {
                        MenuItem addDevice = new MenuItem();
                        addDevice.Header = dev.FriendlyName;
                        addDevice.DataContext = dev;
                        addDevice.Click += new RoutedEventHandler(AddToDeviceListClick);
                        senderMenu.Items.Add(addDevice);
                    }

                    senderMenu.Visibility = Visibility.Visible;
                }
                else
                {
                    senderMenu.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void AddToDeviceListClick(object sender, RoutedEventArgs e)
        {
            MenuItem senderMenu = sender as MenuItem;
            // The DataContext is the PlayerElementModel attached in OnSendPlayListToPlayer.
            PlayerElementModel devModel = (PlayerElementModel)senderMenu.DataContext;

            ListBox listPlayList = ui_listBoxPlayList;
            PlayListItemModel playListModel = listPlayList.SelectedItem as PlayListItemModel;
        }

        #endregion

        #region LostFocus 이벤트 전달 메서드

        /// <summary>
        /// Public entry for focus loss reported from outside this control; while a rename is open
        /// it moves focus to the expander, which ends the edit through LostFocus.
        /// </summary>
        public void PlayListTextBoxLostFocus(object originalSource)
        {
            //Rename중이면
            if (this.isReName)
            {
                // Matches on the type name, so a focus change that comes from inside a text box's
                // own view moves focus without touching lastTextBox.
                if (originalSource.GetType().ToString().Contains("TextBoxView"))
                {
                    ui_expanderPlayList.Focus();
                }
                else
                {
                    if (lastTextBox != null)
                    {
                        lastTextBox.Focusable = false;
                    }
                    ui_expanderPlayList.Focus();
                }
            }
        } 

        #endregion

        /// <summary>
        /// Dispatches routed commands by their Name; null commands, empty names and unknown names
        /// are ignored.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RoutedCommand command = e.Command as RoutedCommand;

            if (command == null)
            {
                return;
            }

            string commandName = (e.Command as RoutedCommand).Name;

            if (string.IsNullOrEmpty(commandName))
            {
                return;
            }

            switch (commandName)
            {
                case "LibraryPlayListRemove":
                    RemovePlayList();
                    break;
                case "LibraryPlayListRename":
                    RenamePlayList();
                    break;
            }
        }

        /// <summary>
        /// The context menu is blocked unless the parent Library reports IsContentsManager; with no
        /// Library ancestor the menu opens as usual.
        /// </summary>
        private void ui_listBoxPlayList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Library lib = Helper.FindByParentType(this, typeof(Library)) as Library;
            if (lib != null)
            {
                if (!lib.IsContentsManager)
                {
                    e.Handled = true;
                }
            }
        }

        #region Contextmenu device setting
        /// <summary>
        /// Each time the menu opens, the "Play" entry's submenu is rebuilt from the device list of
        /// a new popup view model.
        /// </summary>
        private void ui_contextMenuPlayListUser_Opened(object sender, RoutedEventArgs e)
        {
            if (sender is ContextMenu)
            {
                //Opened 된 시점에서 선택된 아이템에 따라서 보여져야하는 메뉴를 결정함
                foreach (object item in (sender as ContextMenu).Items)
                {
                    if (item is MenuItem)
                    {
                        MenuItem mitem = (MenuItem)item;

                        if (mitem != null)
                        {
                            if (mitem.Tag != null)
                            {
                                string tag = mitem.Tag.ToString();

                                switch (tag)
                                {
                                    case "Play":
                                        {
                                            mitem.Items.Clear();

                                            SendContentsToPlayerPopupViewModel popupViewModel = new SendContentsToPlayerPopupViewModel();
                                            ObservableCollection<DeviceItem> deviceItemList = popupViewModel.DeviceList;
                                            ContextMenu FindResource = new ContextMenu();

                                            if (deviceItemList.Count > 0)
                                            {
                                                // Counts from 1, so the first device gets 1 and the
                                                // last gets deviceItemList.Count; both numbers go to
                                                // Helper.SetMenuItemDevice.
                                                int currentIndex = 0;
                                                foreach (DeviceItem deviceItem in deviceItemList)
                                                {
                                                    currentIndex++;

                                                    MenuItem deviceMenuItem = new MenuItem();

                                                    deviceMenuItem.Click += new RoutedEventHandler(SendContentsToPlayerMenuItem_Click);

                                                    Helper.SetMenuItemDevice(mitem, deviceMenuItem, deviceItemList.Count, currentIndex, deviceItem,
                                                        deviceItem.DeviceIcon, deviceItem.Name, this.FindResource("key_styleSubMenuItem"));
                                                }
                                            }
                                            else
                                            {
                                                // With no devices, a single placeholder entry is
                                                // built using the two styles named here.
                                                Helper.SetMenuItemNoDevice(mitem, this.FindResource("key_styleButtonOrangeMenuItem"), this.FindResource("key_styleSubMenuItem_NoDevice"));
                                            }
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Contents 재생 이벤트
        /// <summary>
        /// Removes its own handler, then runs the confirm command of a new popup view model with
        /// the clicked item's DataContext.
        /// </summary>
        private void SendContentsToPlayerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).Click -= SendContentsToPlayerMenuItem_Click;
            SendContentsToPlayerPopupViewModel viewModel = new SendContentsToPlayerPopupViewModel();
            viewModel.CMD_ConfirmFromLibrary.Execute((sender as MenuItem).DataContext);
        }
        #endregion
    }
}
