/*
 * Drives the right-click menus and menu commands of a media list that shows one of two list views:
 * the top-level ui_lvContentsList when the depth-1 toggle is checked, otherwise ui_lvDetailList.
 * Each time a menu opens, its handler first scans the current selection for playable, connected
 * and editable items. It then uses each menu entry's string Tag to enable, hide or rebuild that
 * entry, including device and playlist submenus that are created fresh on every opening. Click
 * handlers pass the selection on to the ContentsMainViewModel and ContentsMainModel singletons, to
 * command bindings or to modal info dialogs. The query helpers at the end read the same depth
 * toggle, so callers act on whichever list is visible.
 */
using AllShareContents.ViewModel;
using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareContents.ViewModel.Library;
using AllShareContents.ViewModel.Popup;
using AllShareCore.Commands;
using AllShareCore.Models;
using AllShareSetting.FileInfoViewModels;
using AllShareSetting.View.Dialog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using UI.Dialogs;
using UI.ViewUtil;
using System.Collections.ObjectModel;

namespace AllShareContents.View
{
    /// <summary>
    /// MediaList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MediaList : UserControl
    {

        #region UI Event Handler

        /// <summary>
        /// A menu item whose Tag reads exactly "DetailGroup" gets the group dialog, built from
        /// every entry in the detail list. Any other sender, including one that is not a MenuItem,
        /// gets the dialog built from the current selection.
        /// </summary>
        private void ui_menuItemInfo_Click(object sender, RoutedEventArgs e)
        {
            // The null and empty checks only protect the ToString call on a missing Tag. The
            // equality test alone decides which branch runs.
            if (sender is MenuItem && (sender as MenuItem).Tag != null && !string.IsNullOrEmpty((sender as MenuItem).Tag.ToString())
                && (sender as MenuItem).Tag.ToString() == "DetailGroup")
            {
                ShowInfoDialog(true);
            }
            else
            {
                ShowInfoDialog(false);
            }
        }
        private void ui_menuItemOpen_Click(object sender, RoutedEventArgs e)
        {
            // Only SelectedItem is used, which is the first selected item. ContextMenu_Opened
            // disables the Open entry when more than one item is selected, so a multi-selection
            // cannot reach here from the menu.
            ChangeDepth(false, ui_lvContentsList.SelectedItem);
        }
        #region Context Menu

        /// <summary>
        /// Recomputes every tagged entry on each opening, so the menu reflects the current
        /// selection and list mode rather than the state left from the last opening.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Any exception raised while preparing the menu is swallowed by the empty catch at the
            // end. Entries already updated keep their new state, and the rest keep their old one.
            try
            {
            if (sender is ContextMenu)
            {
                int selectedItemCount = 0;
                ListView selectedListViewControl;

                // The depth toggle picks the list that drives the menu. Selection counts and item
                // casts below all follow this choice.
                if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
                {
                    selectedItemCount = ui_lvContentsList.SelectedItems.Count;
                    selectedListViewControl = ui_lvContentsList;
                }
                else
                {
                    selectedItemCount = ui_lvDetailList.SelectedItems.Count;
                    selectedListViewControl = ui_lvDetailList;
                }

                // With nothing selected, the method returns before the entry loop, so every entry
                // keeps whatever state it had from the previous opening.
                if (selectedItemCount == 0)
                {
                    // 리스트에 아이템이 없거나 선택되지않은 경우
                    return;
                }

                // 다중 선택인 경우
                bool bIsMultiSelect = (selectedItemCount > 1);

                // Each flag is an OR across the selection. For example, selecting a playable item
                // whose server is offline together with an unplayable item on a connected server
                // sets both bHaveMultiplay and bHaveServer to true.
                bool bHaveMultiplay = false;
                bool bHaveServer = false;
                bool bHaveEditable = false;


                if (selectedListViewControl != null)
                {
                    // The group branch runs only when the header is not All, the top list is
                    // visible and the list-mode toggle is unchecked. In that view the selected
                    // items are cast to GroupElementViewModel. A selected item of another type
                    // would throw InvalidCastException, which the outer catch absorbs.
                    if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetGroupHeader != EGroupHeader.All &&
                        ui_toggleButtonCurrentDepth1.IsChecked.Value &&
                        ui_toggleButtonCurrentListMode.IsChecked.Value == false)
                    {
                        // 그룹 컨텐츠일 경우
                        foreach (GroupElementViewModel item in selectedListViewControl.SelectedItems)
                        {
                            // Null entries in the selection are skipped and leave the flags
                            // unchanged.
                            if (item != null)
                            {
                                bHaveMultiplay = bHaveMultiplay || item.CanPlay;
                                bHaveServer = bHaveServer || item.IsConnected;
                                bHaveEditable = bHaveEditable || item.IsEditable;
                            }
                            // The loop stops early only once every flag the menu needs is set.
                            if (bIsMultiSelect && bHaveMultiplay && bHaveServer && bHaveEditable)
                            {
                                // With a single selection, bIsMultiSelect is false and this break
                                // never fires. The loop ends on its own after the one item.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // 미디어 컨텐츠일 경우
                        foreach (MediaElementViewModel item in selectedListViewControl.SelectedItems)
                        {
                            if (item != null)
                            {
                                bHaveMultiplay = bHaveMultiplay || item.CanPlay;
                                bHaveServer = bHaveServer || item.IsConnected;
                                bHaveEditable = bHaveEditable || item.IsEditable;
                                AllShare.Media.MediaType type = item.MediaElementType;
                            }
                            // This is the same early exit as the group branch. The server flag is
                            // part of the exit condition.
                            if (bIsMultiSelect && bHaveMultiplay && bHaveServer && bHaveEditable)
                            {
                                break;
                            }
                        }
                    }
                }


                // 선택 Item들 중에 하나라도 PLAY 가능한 항목이 존재하면 Enable
                // 선택 Item들 중에 하나라도 Server가 Connect된 항목이 존재하면 Enable
                // 선택 Item들 중에 하나라도 Edit 가능한 항목이 존재하면 Enable
                foreach (object o in (sender as ContextMenu).Items)
                {
                    // Separators and other non-MenuItem entries are skipped. Only entries carrying
                    // a Tag are touched.
                    if (o is MenuItem)
                    {
                        MenuItem item = (MenuItem)o;
                        if (item != null)
                        {
                            if (item.Tag != null)
                            {
                                // The Tag text is the dispatch key. Most branches need an exact
                                // match, but the move and add-to-playlist branches use Contains,
                                // so one branch serves several tags, such as a tag containing both
                                // "ItemMove" and "Up".
                                string data = item.Tag.ToString();
                                if (data == "Preview")
                                {
                                    // The header is reset to the localized play string on every
                                    // opening, whatever text it held before.
                                    item.Header = Common.Resources.Res.ASH_Player_Play;
                                    item.IsEnabled = bHaveMultiplay;
                                }
                                else if (data == "Open")
                                {
                                    // Open works on a single item only, so it is disabled for any
                                    // multi-selection.
                                    item.IsEnabled = (!bIsMultiSelect);
                                }
                                else if (data == "SelectAll")
                                {
                                    // SelectAll is disabled only when every row in the visible
                                    // list is already selected. For example, 5 of 5 selected
                                    // disables it, while 3 of 5 selected enables it.
                                    if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
                                    {
                                        if (ui_lvContentsList.SelectedItems.Count == ui_lvContentsList.Items.Count)
                                        {
                                            item.IsEnabled = false;
                                        }
                                        else
                                        {
                                            item.IsEnabled = true;
                                        }
                                    }
                                    else
                                    {
                                        if (ui_lvDetailList.SelectedItems.Count == ui_lvDetailList.Items.Count)
                                        {
                                            item.IsEnabled = false;
                                        }
                                        else
                                        {
                                            item.IsEnabled = true;
                                        }
                                    }
                                }
                                else if (data == "UnSelectAll")
                                {
                                    // The early return on an empty selection means this point is
                                    // reached only with at least one item selected in the same
                                    // list, so UnSelectAll ends up enabled.
                                    if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
                                    {
                                        if (ui_lvContentsList.SelectedItems.Count > 0)
                                        {
                                            item.IsEnabled = true;
                                        }
                                        else
                                        {
                                            item.IsEnabled = false;
                                        }
                                    }
                                    else
                                    {
                                        if (ui_lvDetailList.SelectedItems.Count > 0)
                                        {
                                            item.IsEnabled = true;
                                        }
                                        else
                                        {
                                            item.IsEnabled = false;
                                        }
                                    }
                                }
                                else if (data == "Delete")
                                {
                                    // Delete starts hidden and disabled. It is shown and enabled
                                    // only while a user-added playlist is being viewed.
                                    item.Visibility = Visibility.Collapsed;
                                    item.IsEnabled = false;
                                    if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InPlayList &&
                                            ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetPlayListType == EPlayListType.UserAdded)
                                    {
                                        item.Visibility = Visibility.Visible;
                                        item.IsEnabled = true;
                                    }
                                }
                                else if (data == "Preference")
                                {
                                    // The two flags may come from different items. A playable but
                                    // uneditable item selected together with an editable but
                                    // unplayable one still enables Preference.
                                    item.IsEnabled = (bHaveMultiplay && bHaveEditable);
                                }
                                else if (data.Contains("ItemMove"))
                                {
                                   // The move entries start disabled. They are enabled inside a
                                   // user-added playlist, then disabled again when the selection
                                   // cannot move any further in that direction.
                                   item.IsEnabled = false;
                                    if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InPlayList &&
                                            ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetPlayListType == EPlayListType.UserAdded)
                                    {
                                        item.IsEnabled = true;

                                        // 이동시 가능성 체크
                                        List<int> selectedIndex = GetSelectedIndex(ui_lvContentsList.SelectedItems, ui_lvContentsList.Items);
                                        selectedIndex.Sort();   // 정렬

                                        if (data.Contains("Up"))
                                        {
                                            // Up is disabled when the selection is a gap-free
                                            // block that starts at row 0. For example, {0,1,2}
                                            // passes i=1 and i=2 and disables it. {0,2} breaks at
                                            // i=1 because 2 is not 1, so the entry stays enabled
                                            // and row 2 can still move up. A single item at row 0
                                            // disables it directly.
                                            if (selectedIndex[0] == 0)
                                            {
                                                if (bIsMultiSelect)
                                                {
                                                    // 연속성 탐색
                                                    for (int i = 1; i < selectedIndex.Count; i++)
                                                    {
                                                        if (selectedIndex[i] != i) break;
                                                        if (i == selectedIndex.Count - 1)
                                                        {
                                                            item.IsEnabled = false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    item.IsEnabled = false;
                                                }
                                            }
                                            
                                        }
                                        else if (data.Contains("Down"))
                                        {
                                            // Down is disabled when the selection is a gap-free
                                            // block ending at the last row. Each position i must
                                            // equal lastIndex - (count - (i + 1)). With 10 rows
                                            // and {7,8,9}, the expected values are 7, 8 and 9, so
                                            // the entry is disabled. With {5,9}, position 0
                                            // expects 8, sees 5 and breaks, so the entry stays
                                            // enabled.
                                            int lastIndex = selectedIndex.Last();
                                            if (lastIndex == ui_lvContentsList.Items.Count - 1)
                                            {
                                                if (bIsMultiSelect)
                                                {
                                                    // 연속성 탐색
                                                    for (int i = 0; i < selectedIndex.Count; i++)
                                                    {
                                                        if (selectedIndex[i] != lastIndex - (selectedIndex.Count - (i + 1))) break;
                                                        if (i == selectedIndex.Count - 1)
                                                        {
                                                            item.IsEnabled = false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    item.IsEnabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (data.Contains("AddToPlayList"))
                                {
                                    // Adding to a playlist needs at least one selected item on a
                                    // connected server. The playlist submenu itself is filled
                                    // separately below.
                                    item.IsEnabled = bHaveServer;

                                    ObservableCollection<PlayListItemViewModel> playlist = ContentsMainViewModel.Instance.LibraryVM.PlayListLibraryVM.PlayList;
                                    // When no playlists exist, IsUseAddToPlay is set to false and
                                    // the submenu children are not cleared on this path.
                                    if (playlist == null || (playlist != null && playlist.Count == 0))
                                    {
                                        IsUseAddToPlay = false;
                                    }
                                    else
                                    {
                                        item.Items.Clear();

                                        // This check reads ContentsMainModel rather than
                                        // MediaListVM. Inside a playlist, when only one playlist
                                        // exists, the submenu is left empty and the flag set to
                                        // false, instead of calling setMenuItemPlayList, which
                                        // would skip the playlist whose ID matches the current
                                        // list.
                                        if(ContentsMainModel.Instance.CurrnetListType == EContentsListType.InPlayList &&
                                            playlist.Count == 1 )
                                        {
                                            IsUseAddToPlay = false;
                                        }
                                        else
                                        {
                                            // setMenuItemPlayList sets IsUseAddToPlay to true and
                                            // adds one child per playlist.
                                            setMenuItemPlayList(item, playlist);
                                        }
                                    }
                                }
                                else if (data == "Info")
                                {
                                    item.IsEnabled = bHaveServer;
                                }
                                else if (data == "Send" || data == "Play")
                                {
                                    // The device submenu is cleared and rebuilt on every opening.
                                    // Only one of the two popup view models below is created, and
                                    // it serves here only as the source of DeviceList. The click
                                    // handlers create their own new instance when an item is
                                    // chosen.
                                    item.IsEnabled = bHaveServer;
                                    item.Items.Clear();

                                    SendToDevicePopupViewModel sendToDevicePopupVM = null;
                                    SendContentsToPlayerPopupViewModel sendContentsToPlayerPopupVM = null;
                                    ObservableCollection<DeviceItem> list = null;

                                    if (data == "Send")
                                    {
                                        sendToDevicePopupVM = new SendToDevicePopupViewModel();
                                        list = sendToDevicePopupVM.DeviceList;
                                    }
                                    else if (data == "Play")
                                    {
                                        sendContentsToPlayerPopupVM = new SendContentsToPlayerPopupViewModel();
                                        list = sendContentsToPlayerPopupVM.DeviceList;
                                    }

                                    ContextMenu subContextMenu = new ContextMenu();
                                    // With no devices, Helper builds a placeholder "no device"
                                    // entry with the orange and no-device styles. The continue
                                    // then moves on to the next menu entry, skipping the device
                                    // loop.
                                    if (list.Count == 0) 
                                    {
                                        Helper.SetMenuItemNoDevice(item, FindResource("key_styleButtonOrangeMenuItem"), FindResource("key_styleSubMenuItem_NoDevice"));
                                        continue;
                                    }

                                    // loop is a 1-based position that Helper receives together
                                    // with list.Count. For three devices, it passes positions 1, 2
                                    // and 3 with a count of 3.
                                    int loop = 0;
                                    foreach (DeviceItem device in list)
                                    {
                                        loop++;
                                        MenuItem subItem = new MenuItem();
                                        if (data == "Send")
                                        {
                                            // Each new sub item gets its own handler. The handler
                                            // detaches itself when clicked.
                                            subItem.Click += new RoutedEventHandler(SendToDeviceMenuItem_Click);
                                        }
                                        else if (data == "Play")
                                        {
                                            subItem.Click += new RoutedEventHandler(SendContentsToPlayerMenuItem_Click);
                                        }


                                        Helper.SetMenuItemDevice(item, subItem, list.Count, loop, device, device.DeviceIcon, device.Name, FindResource("key_styleSubMenuItem"));


                                    }
                                }
                            }
                        }
                    }
                }
            }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Opens the local player only when the main window's IsRunPlayerWindow attached property
        /// is false. The player's contents list is then replaced either way.
        /// </summary>
        public void COMMAND_OpenLocalPlayer(object sender, ExecutedRoutedEventArgs e)
        {
            if ((bool)Application.Current.MainWindow.GetValue(UI.ViewUtil.DependencyProperties.IsRunPlayerWindowProperty) == false)
            {
                OpenLocalPlayer();
            }
            // The detail list wins whenever it has items, regardless of the depth toggle. The top
            // list is used only when the detail list is empty, and null is passed when both lists
            // are empty.
            if (this.ui_lvDetailList.Items.Count > 0)
            {
                ContentsMainViewModel.Instance.LocalPlayerPopupVM.SetContentsList(this.ui_lvDetailList.Items);
            }
            else if (this.ui_lvContentsList.Items.Count > 0)
            {
                ContentsMainViewModel.Instance.LocalPlayerPopupVM.SetContentsList(this.ui_lvContentsList.Items);
            }
            else
            {
                ContentsMainViewModel.Instance.LocalPlayerPopupVM.SetContentsList(null);
            }
        }

        public void COMMAND_ResetLocalPlayerPlaylist(object sender, ExecutedRoutedEventArgs e)
        {
            // Passing null is the reset, the same value COMMAND_OpenLocalPlayer passes when both
            // lists are empty.
            ContentsMainViewModel.Instance.LocalPlayerPopupVM.SetContentsList(null);
        }

        private void setMenuItemPlayList(MenuItem subMenuItem, ObservableCollection<PlayListItemViewModel> playList)
        {
            // The flag becomes true even when every playlist is skipped by the filter below and no
            // child is added.
            IsUseAddToPlay = true;
            foreach (PlayListItemViewModel item in playList)
            {
                //If current list type is PlayList, PlayList is not be displayed
                if (AllShareCore.Models.ContentsMainModel.Instance.CurrnetListType == EContentsListType.InPlayList &&
                    ((this.DataContext as MediaListViewModel).CurrnetListID == item.PlayListID))
                {
                    continue;
                }
                MenuItem addToPlayListMenuItem = new MenuItem();
                addToPlayListMenuItem.Style = FindResource("key_styleSubMenuItem") as Style;

                // The header template is built in code with FrameworkElementFactory. The name is
                // set as a fixed value, not a binding, so renaming a playlist shows up only after
                // the submenu is rebuilt on the next opening. Long names are trimmed with an
                // ellipsis, and the full name is shown as a tooltip.
                DataTemplate template = new DataTemplate();
                FrameworkElementFactory textBlockFact = new FrameworkElementFactory(typeof(TextBlock));
                textBlockFact.SetValue(TextBlock.TextProperty, item.PlayListName);
                textBlockFact.SetValue(TextBlock.ToolTipProperty, item.PlayListName);
                textBlockFact.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                template.VisualTree = textBlockFact;
                addToPlayListMenuItem.HeaderTemplate = template;
                addToPlayListMenuItem.Click += new RoutedEventHandler(ui_menuItemAddToPlayList_Click);
                // The click handler reads this DataContext back to learn which playlist was
                // chosen.
                addToPlayListMenuItem.DataContext = item;   // to PlayListItemViewModel

                subMenuItem.Items.Add(addToPlayListMenuItem);
                
            }
        }

        private void ui_menuItemAddToPlayList_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null) return;

            // The order matters: the chosen playlist's model must be stored as
            // SelectedPlayListItem before the add command runs, because the command is executed
            // with a null parameter.
            PlayListItemViewModel item = menuItem.DataContext as PlayListItemViewModel;
            ContentsMainModel.Instance.PlayListM.SelectedPlayListItem = item.GetModel;

            ContentsMainViewModel.Instance.LibraryVM.PlayListLibraryVM.COMMAND_AddContentsToPlayList(null);
        }
        
        private void SendToDeviceMenuItem_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).Click -= new RoutedEventHandler(SendToDeviceMenuItem_Click);

            SendToDevicePopupViewModel sendToDevicePopupVM = new SendToDevicePopupViewModel();
            if (sendToDevicePopupVM != null)
            {
                // A new popup view model is created for each click. Its confirm command receives
                // the DataContext carried by the clicked sub item.
                sendToDevicePopupVM.CMD_Confirm.Execute((sender as MenuItem).DataContext);
            }
        }

        private void SendContentsToPlayerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).Click -= new RoutedEventHandler(SendContentsToPlayerMenuItem_Click);

            SendContentsToPlayerPopupViewModel sendContentsToPlayerPopupVM = new SendContentsToPlayerPopupViewModel();
            if (sendContentsToPlayerPopupVM != null)
            {
                sendContentsToPlayerPopupVM.CMD_Confirm.Execute((sender as MenuItem).DataContext);
            }
        }

        /// <summary>
        /// Menu for a group in ui_listboxGroupList. The flags come only from that list's single
        /// SelectedItem. When that item is not a GroupElementViewModel, all flags stay false and
        /// every tagged entry below is disabled.
        /// </summary>
        private void key_contextMenuDetailGroupItem_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
            if (sender is ContextMenu)
            {
                // 선택 Item들 중에 하나라도 PLAY 가능한 항목이 존재하면 Enable
                bool bHaveMultiplay = false;
                bool bHaveServer = false;
                bool bHaveEditable = false;


                if (ui_listboxGroupList.SelectedItem is GroupElementViewModel)
                {
                    GroupElementViewModel item = (GroupElementViewModel)ui_listboxGroupList.SelectedItem;
                    bHaveMultiplay = item.CanPlay;
                    bHaveServer = item.IsConnected;
                    bHaveEditable = item.IsEditable;
                }

                foreach (object o in (sender as ContextMenu).Items)
                {
                    if (o is MenuItem)
                    {
                        MenuItem item = (MenuItem)o;
                        if (item != null)
                        {
                            if (item.Tag != null)
                            {
                                string data = item.Tag.ToString();
                                if (data == "Play")
                                {
                                    item.IsEnabled = bHaveServer;
                                }
                                else if (data == "SendMyPc")
                                {
                                    item.IsEnabled = bHaveServer;
                                }
                                else if (data == "Preference")
                                {
                                    item.IsEnabled = (bHaveMultiplay && bHaveEditable);
                                }
                                else if (data == "DetailGroup")
                                {
                                    item.IsEnabled = bHaveServer;
                                }

                                // This second test is kept apart from the enabling branches above.
                                // The Play submenu is rebuilt on every opening, even when the
                                // entry itself was just disabled.
                                if (data == "Play")
                                {
                                    item.Items.Clear();

                                    SendContentsToPlayerPopupViewModel sendContentsToPlayerPopupVM = null;
                                    ObservableCollection<DeviceItem> list = null;

                                    sendContentsToPlayerPopupVM = new SendContentsToPlayerPopupViewModel();
                                    list = sendContentsToPlayerPopupVM.DeviceList;

                                    ContextMenu subContextMenu = new ContextMenu();
                                    // With no player devices, a placeholder entry is shown and the
                                    // loop moves on to the next menu entry.
                                    if (list.Count == 0)
                                    {
                                        Helper.SetMenuItemNoDevice(item, FindResource("key_styleButtonOrangeMenuItem"), FindResource("key_styleSubMenuItem_NoDevice"));
                                        continue;
                                    }

                                    int loop = 0;
                                    foreach (DeviceItem device in list)
                                    {
                                        loop++;
                                        MenuItem subItem = new MenuItem();
                                        subItem.Click += new RoutedEventHandler(SendContentsToPlayerMenuItem_Click);

                                        Helper.SetMenuItemDevice(item, subItem, list.Count, loop, device, device.DeviceIcon, device.Name, FindResource("key_styleSubMenuItem"));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            }
            catch
            {
            }
        }
        

        private void key_contextMenuItemsPanel_Opened(object sender, RoutedEventArgs e)
        {
            // Opening the menu on the items panel first clears the selection in the visible list.
            SelectAll(false);

            foreach (object o in (sender as ContextMenu).Items)
            {
                if (o is MenuItem)
                {
                    MenuItem item = (MenuItem)o;
                    if (item != null)
                    {
                        if (item.Tag != null)
                        {
                            string data = item.Tag.ToString();
                            if (data == "SelectAll")
                            {
                                // SelectAll is disabled when the list holds no media items.
                                // HasOnlyFolderItem returns false for the detail list, so the
                                // entry stays enabled there.
                                item.IsEnabled = !HasOnlyFolderItem();
                            }
                        }
                    }
                }
            }
        }

        private void ui_menuItemPreview_Click(object sender, RoutedEventArgs e)
        {
            // A selection in the visible list is required, but the player gets the DataContext of
            // the menu item that raised the event, not the list's selected value. If
            // OriginalSource is not a MenuItem, or its DataContext is not a MediaElementViewModel,
            // nothing happens.
            if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
            {
                if (ui_lvContentsList.SelectedValue != null)
                {
                    MenuItem item = e.OriginalSource as MenuItem;
                    if (item != null && item.DataContext is MediaElementViewModel)
                    {
                        RunMiniPlayer(item.DataContext);
                    }
                }
            }
            else
            {
                if (ui_lvDetailList.SelectedValue != null)
                {
                    MenuItem item = e.OriginalSource as MenuItem;
                    if (item != null && item.DataContext is MediaElementViewModel)
                    {
                        RunMiniPlayer(item.DataContext);
                    }
                }
            }
        }
        private void ui_menuItemSaveToPC_Click(object sender, RoutedEventArgs e)
        {
            // SetReorderSelectedItems must run first, because the save command is executed with a
            // null parameter and depends on what that call prepares.
            SetReorderSelectedItems();
            AllShareCommandBindings.Instance.cb_CMD_SaveToMyDevice.Command.Execute(null);
        }
        private void ui_menuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteItems(false);
        }
        private void ui_menuItemMoveUp_Click(object sender, RoutedEventArgs e)
        {
            // GetIndex is called with true for up. The result is kept in movedIndex and passed,
            // together with the reordered selection of the top list, to the view model's
            // MoveSelectedItems.
            movedIndex = GetIndex(ui_lvContentsList.SelectedItems, ui_lvContentsList.Items, true);
            ContentsMainViewModel.Instance.ContentListVM.MediaListVM.MoveSelectedItems(GetReorderSelectedItems(ui_lvContentsList), movedIndex);
        }
        private void ui_menuItemMoveDown_Click(object sender, RoutedEventArgs e)
        {
            // Same as moving up, but GetIndex is called with false. Moves always act on
            // ui_lvContentsList, matching the index checks in ContextMenu_Opened.
            movedIndex = GetIndex(ui_lvContentsList.SelectedItems, ui_lvContentsList.Items, false);
            ContentsMainViewModel.Instance.ContentListVM.MediaListVM.MoveSelectedItems(GetReorderSelectedItems(ui_lvContentsList), movedIndex);
        }
        private void ui_menuItemFolderOpen_Click(object sender, RoutedEventArgs e)
        {
            // Only a ContainerElementViewModel selection opens a folder. Any other selected type
            // is ignored.
            ContainerElementViewModel containerElement = ui_lvContentsList.SelectedItem as ContainerElementViewModel;

            if (containerElement != null)
            {
                OpenFolder(containerElement);
            }
        }

        private void ui_menuItemWindowsView_Click(object sender, RoutedEventArgs e)
        {
            this.OnWindowsView();
        }

        public void OnWindowsView()
        {
            // Explorer starts at c:\ unless the top list's SelectedItem is a media or container
            // element.
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "explorer.exe";
            startInfo.Arguments = "c:\\";

            if (ui_lvContentsList.SelectedItem != null && ui_lvContentsList.SelectedItems.Count > 0)
            {
                if (ui_lvContentsList.SelectedItem is MediaElementViewModel)
                {
                    MediaElementViewModel element = ui_lvContentsList.SelectedItem as MediaElementViewModel;
                    if (element != null)
                    {
                        // The argument is a leading quote plus the folder path plus a backslash.
                        // For example, a LocalFolderPath of D:\My Music produces the argument
                        // "D:\My Music\ with the opening quote only.
                        startInfo.Arguments = "\""
                            + element.LocalFolderPath
                            + "\\";
                    }
                }
                else if (ui_lvContentsList.SelectedItem is ContainerElementViewModel)
                {
                    ContainerElementViewModel containerElement = ui_lvContentsList.SelectedItem as ContainerElementViewModel;
                    if (containerElement != null)
                    {
                        startInfo.Arguments = "\""
                            + containerElement.LocalFolderPath
                            + "\\";
                    }
                }
            }
            // Only ui_lvContentsList is consulted here, even when the detail list is the one
            // shown.
            Process.Start(startInfo);
        }
        private void ui_menuItemFileAdd_Click(object sender, RoutedEventArgs e)
        {
            AddFileToCurrentFolder();
        }
        private void ui_lvContentsList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement senderElement = sender as FrameworkElement;

            // Marking the event handled stops the menu from opening for placeholder rows. The test
            // compares exact types, so a subclass of DummyElementViewModel would still get a menu.
            if (senderElement != null && senderElement.DataContext != null
                && senderElement.DataContext.GetType().Equals(typeof(DummyElementViewModel)) == true)
            {
                e.Handled = true;
            }
        }

        #endregion

        public bool CheckEnableInfoDialog()
        {
            // Returns true when the visible list has a selection, meaning SelectedIndex is not -1.
            if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
            {
                if (ui_lvContentsList.SelectedIndex == -1)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                if (ui_lvDetailList.SelectedIndex == -1)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public void ShowInfoDialog()
        {
            // In the top list the dialog is requested even with nothing selected.
            // ShowInfoDialog(false) then gathers no models and shows nothing.
            if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
            {
                ShowInfoDialog(false);
                return;
            }

            // In the detail list the method returns early when nothing is selected.
            if (ui_lvDetailList.SelectedIndex == -1)
                return;

            ShowInfoDialog(false);
        }

        private void ShowInfoDialog(bool IsDetailGroup)
        {
            ModalWindowFrame modalWindowFrame = null;
            ArrayList medialist = new ArrayList();
            // Group mode takes every row of the detail list, not only the selected rows, and keeps
            // all types except CONTAINER and UNKNOWN. It always opens the multi-file dialog, even
            // when zero or one models are collected.
            if (IsDetailGroup == true)
            {
                foreach (ObjectElementViewModel item in ui_lvDetailList.Items)
                {
                    if (item.ObjectType != MediaObjectType.CONTAINER &&
                        item.ObjectType != MediaObjectType.UNKNOWN)
                    {
                        medialist.Add(item.GetModel());
                    }


                }
                MultiFileInfoViewModel multiFileInfoViewModel = new MultiFileInfoViewModel(medialist);

                modalWindowFrame = new ModalWindowFrame(POPUPTYPE.MULTI_FILE_INFO, multiFileInfoViewModel, new MultiFileInfoPopup());
                if (modalWindowFrame == null)
                {
                    return;
                }
                modalWindowFrame.ShowDialog();
                return;
            }

            MediaElementModel ml;
            IEnumerable<MediaElementModel> enu;

            if (ui_toggleButtonCurrentDepth1.IsChecked == true)
            {
                // Only SelectedItem is type-tested. The loops that follow cast every selected item
                // to that same type, so a mixed selection would throw.
                if (ui_lvContentsList.SelectedItem is MediaElementViewModel)
                {
                    //  Select일 경우만 info표시    

                    foreach (MediaElementViewModel item in ui_lvContentsList.SelectedItems)
                    {
                        ml = item.GetModel();
                        // Models taken from a direct selection are marked IsSelected before being
                        // handed to the dialog.
                        ml.IsSelected = true;
                        medialist.Add(ml);
                    }
                }
                else if (ui_lvContentsList.SelectedItem is GroupElementViewModel)
                {
                    foreach (GroupElementViewModel item in ui_lvContentsList.SelectedItems)
                    {
                        // Each selected group is expanded into its contents. For example, groups
                        // holding 3 and 0 items give 3 models and the multi-file dialog, while one
                        // group holding a single item gives the single-file dialog. Models
                        // gathered this way are not marked IsSelected.
                        enu = ContentsMainViewModel.Instance.ContentListVM.MediaListVM.GetContentsInSelectedGroup(item.GetModel);
                        medialist.AddRange(enu.ToList<MediaElementModel>());
                    }
                }
            }
            else
            {
                foreach (MediaElementViewModel item in ui_lvDetailList.SelectedItems)
                {
                    ml = item.GetModel();
                    ml.IsSelected = true;
                    medialist.Add(ml);
                }
            }

            // The count picks the dialog: more than one model opens MultiFileInfo, exactly one
            // opens FileInfo, and zero leaves modalWindowFrame null so no dialog appears.
            if (medialist.Count > 1)
            {
                MultiFileInfoViewModel multiFileInfoViewModel = new MultiFileInfoViewModel(medialist);
                modalWindowFrame = new ModalWindowFrame(POPUPTYPE.MULTI_FILE_INFO, multiFileInfoViewModel, new MultiFileInfoPopup());
            }
            else if (medialist.Count == 1)
            {
                FileInfoViewModel fileInfoViewModel = new FileInfoViewModel(medialist);
                modalWindowFrame = new ModalWindowFrame(POPUPTYPE.FILE_INFO, fileInfoViewModel, new FileInfoPopup());
            }
            if (modalWindowFrame == null)
            {
                return;
            }
            modalWindowFrame.ShowDialog();
        }

        public bool HasItems()
        {
            // Reports whether the visible list has any rows, selected or not.
            if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
            {
                if (ui_lvContentsList.Items.Count > 0)
                    return true;
            }
            else
            {
                if (ui_lvDetailList.Items.Count > 0)
                    return true;
            }
            return false;
        }

        public bool IsSelectedItems()
        {
            // Reports whether the visible list has at least one selected row.
            if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
            {
                if (ui_lvContentsList.SelectedItems.Count > 0)
                    return true;

            }
            else
            {
                if (ui_lvDetailList.SelectedItems.Count > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 추가된 아이템이 폴더밖에 없는지 판단하는 함수
        /// </summary>
        public bool HasOnlyFolderItem()
        {
            // In the top list, the method returns false at the first item whose ObjectType
            // property, read by reflection, is MEDIA. It returns true if no such item exists, if
            // the list is empty, or if reading the property throws. For example, [CONTAINER,
            // CONTAINER] gives true and [CONTAINER, MEDIA] gives false. The detail list always
            // gives false.
            if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
            {
                try
                {
                    foreach (object tmp in ui_lvContentsList.Items)
                    {
                        MediaObjectType type = (MediaObjectType)ReflectionHelper.GetPropertyValue(tmp, "ObjectType");
                        if (type == MediaObjectType.MEDIA)
                        {
                            return false;
                        }
                    }
                }
                catch (Exception)
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        public int SelectedItemsCount()
        {
            // Counts the selected rows of the list chosen by the depth toggle.
            if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
            {
                return ui_lvContentsList.SelectedItems.Count;
            }
            else
            {
                return ui_lvDetailList.SelectedItems.Count;
            }
        }

        public int ItemsCount()
        {
            // Counts all rows of the list chosen by the depth toggle.
            if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
            {
                return ui_lvContentsList.Items.Count;
            }
            else
            {
                return ui_lvDetailList.Items.Count;
            }
        }

        public void SelectAll(bool IsSelect)
        {
            // Selecting all also moves keyboard focus to that list. Clearing the selection leaves
            // focus where it was.
            if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
            {
                if (IsSelect == true)
                {
                    ui_lvContentsList.SelectAll();
                    ui_lvContentsList.Focus();
                }
                else
                {
                    ui_lvContentsList.UnselectAll();
                }
            }
            else
            {
                if (IsSelect == true)
                {
                    ui_lvDetailList.SelectAll();
                    ui_lvDetailList.Focus();
                }
                else
                {
                    ui_lvDetailList.UnselectAll();
                }
            }
        }
        #endregion
    }
}
