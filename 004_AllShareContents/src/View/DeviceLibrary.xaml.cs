/*
 * Code-behind for a control that shows devices and their folders as a tree. Selecting a node
 * updates the ContentsMainModel and ContentsMainViewModel singletons with the selected device and
 * list type, starts a contents refresh, and raises ChangedSelectItemEvent and ChangedScrollEvent
 * for the parent view. Loaded hooks wheel forwarding on the tree's inner ScrollViewer and a
 * watcher on the tree's items, and Unloaded removes them. A "no item" radio button stands for the
 * state with no device. It is checked when the only selected device disappears. Dropping onto a
 * device or folder queues the list's selected contents for upload to that device.
 * IsContentsManager decides whether the main view or the add-contents popup receives the UI
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AllShareContents.ViewModel;
using AllShareContents.ViewModel.Library;
using AllShareCore.Commands;
using AllShareCore.Models;
using AllShareCore.Models.Transfer;
using AllShareSetting.SettingViewModels;
using AllShareSetting.View.Dialog;
using Common.Resources;
using UI;
using UI.Controls;
using UI.Dialogs;
using UI.ViewUtil;

namespace AllShareContents.View
{
    /// <summary>
    /// DeviceLibrary.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DeviceLibrary : UserControl
    {
        /// <summary>
        /// This flag is set when a selection happens while the tree holds exactly one top-level
        /// item. CollectionChanged reads it so that removing that sole item checks the "no item"
        /// radio button. Unselection or that removal clears it.
        /// </summary>
        bool _isSelectedLastItem = false;

        public static bool _isSelected = false;

        /// <summary>
        /// TreeViewItem을 선택했을 경우
        /// </summary>
        internal event ChangedSelectItemDele ChangedSelectItemEvent;

        /// <summary>
        /// 스크롤 변경됬을 경우
        /// </summary>
        internal event ChangedScrollDele ChangedScrollEvent;

        /// <summary>
        /// The refresh and send-to-device command bindings come from the shared
        /// AllShareCommandBindings instance, so this control handles those commands while focus is
        /// inside it.
        /// </summary>
        public DeviceLibrary()
        {
            InitializeComponent();

            /// CommandBinding Setting
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_RefreshDMSList);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendToDevice);

            Loaded += DeviceLibrary_Loaded;
            Unloaded += DeviceLibrary_Unloaded;
        }

        #region Dependency Property

        /// <summary>
        /// The property is registered under the name "CMD_LoadSelectedFolderList", and its CLR
        /// wrapper is LoadSelectedFolderList. It has no metadata, so it stays null until Loaded
        /// binds it to the DataContext's CMD_LoadSelectedFolderList.
        /// </summary>
        public static readonly DependencyProperty LoadSelectedFolderListProperty = DependencyProperty.Register("CMD_LoadSelectedFolderList", typeof(ICommand), typeof(DeviceLibrary), null);
        public ICommand LoadSelectedFolderList
        {
            get
            {
                return (ICommand)GetValue(LoadSelectedFolderListProperty);
            }

            set
            {
                SetValue(LoadSelectedFolderListProperty, value);
            }
        }

        /// <summary>
        /// The default is true. SetContentsListEmptyArea and both radio-button handlers branch on
        /// it to reach either the main view or the popup.
        /// </summary>
        public static readonly DependencyProperty IsContentsManagerProperty = DependencyProperty.Register("IsContentsManager", typeof(bool), typeof(DeviceLibrary), new PropertyMetadata(true));
        /// <summary>
        /// True : 메인
        /// False : 콘텐츠 추가창(팝업)
        /// </summary>
        public bool IsContentsManager
        {
            get
            {
                return (bool)GetValue(IsContentsManagerProperty);
            }
            set
            {
                SetValue(IsContentsManagerProperty, value);
            }
        }

        /// <summary>
        /// SetShareFolderButton writes this flag. Its default is true.
        /// </summary>
        public bool IsEnabledButtonFolderShare
        {
            get { return (bool)GetValue(IsEnabledButtonFolderShareProperty); }
            set { SetValue(IsEnabledButtonFolderShareProperty, value); }
        }

        public static readonly DependencyProperty IsEnabledButtonFolderShareProperty = DependencyProperty.Register("IsEnabledButtonFolderShare", typeof(bool), typeof(DeviceLibrary), new PropertyMetadata(true));
        #endregion

        #region TreeView Event

        /// <summary>
        /// The routed Selected event reaches this handler from any tree item, including nested
        /// folders. The current selection is then either undone, while a device removal is in
        /// progress, or applied to the global model.
        /// </summary>
        private void ui_treeViewShareDeviceList_Selected(object sender, RoutedEventArgs e)
        {
            // Items.Count counts only top-level nodes, so this marks the case where the one
            // visible device is being selected.
            if (ui_treeViewShareDeviceList.Items.Count == 1)
            {
                _isSelectedLastItem = true;
            }

            DeviceLibraryViewModel libraryVM = DataContext as DeviceLibraryViewModel;
            // While the view model reports a device removal, the selection is reverted instead of
            // applied. The empty-list panel is shown only if the parent Library's last selected
            // item is a TreeViewItem.
            if (libraryVM.OnDeviceRemoved)
            {
                // The tree's own ItemContainerGenerator creates containers only for top-level
                // items, so a selected nested folder yields null here and stays selected.
                var item = ui_treeViewShareDeviceList.ItemContainerGenerator.ContainerFromItem(ui_treeViewShareDeviceList.SelectedItem) as TreeViewItem;
                if (item != null)
                {
                    item.IsSelected = false;
                }

                Library library = UI.ViewUtil.Helper.FindByParentType(this, typeof(Library)) as Library;
                if (library.LastSelectedItem is TreeViewItem)
                {
                    SetContentsListEmptyArea(Visibility.Visible);
                }
            }
            else
            {
                // In the normal path the empty-list panel is hidden before the new selection is
                // loaded.
                SetContentsListEmptyArea(Visibility.Collapsed);

                // The parent is notified only when the event came from a TreeViewItemEx and
                // someone subscribes to ChangedSelectItemEvent. The folder-load command then gets
                // the selected data item.
                if (e.OriginalSource is TreeViewItemEx && ChangedSelectItemEvent != null)
                {
                    FrameworkElement fe = e.OriginalSource as FrameworkElement;
                    if (fe != null)
                        ChangedSelectItemEvent(e.OriginalSource as FrameworkElement);

                    ChangedScrollEvent();
                    if (LoadSelectedFolderList != null)
                    {
                        LoadSelectedFolderList.Execute(ui_treeViewShareDeviceList.SelectedItem);
                    }
                }

                TreeViewEx sndr = sender as TreeViewEx;
                if (sndr == null)
                    return;

				// SelectedItem is the bound view model, not the container, and its ItemType
				// selects the folder or device path.
				TreeViewItemViewModel item = sndr.SelectedItem as TreeViewItemViewModel;

				if (item != null)
				{
                    if (item.ItemType == TreeViewItemType.FOLDER)
                    {
                        FolderElementModel folderModel = ((FolderElementViewModel)item).GetModel;
                        // The folder's owning device is looked up by UDN. If that device is
                        // unknown, the handler returns before it changes any global state.
                        DMSElementModel dmsModel = ContentsMainModel.Instance.GetDMSElementByUDN(folderModel.DeviceUDN);

                        if (dmsModel == null)
                            return;

                        // The folder path refreshes the folder, hides the device info panel,
                        // selects the owning device and switches to InDeviceList with false. The
                        // device path passes true instead.
                        folderModel.UpdateContentsFromDeviceLibrary();
                        ContentsMainViewModel.Instance.ContentListVM.DeviceInfoVisibility = Visibility.Collapsed;
                        ContentsMainModel.Instance.SetSelectedDevice(folderModel.DeviceUDN);
                        ContentsMainModel.Instance.SetCurrentContents(EContentsListType.InDeviceList, false);
                    }
                    else if (item.ItemType == TreeViewItemType.DEVICE)
                    {
                        DeviceElementViewModel deviceVM = item as DeviceElementViewModel;

                        if (deviceVM == null)
                            return;

                        DMSElementModel device = deviceVM.GetModel;

                        if (device != null)
                        {
                            // The search-result flag is copied from the device so that the
                            // contents list reflects whether this device holds a search result.
                            ContentsMainViewModel.Instance.ContentListVM.HasSearchResult = device.HasSearchResult;
                        }

                        ContentsMainModel.Instance.SetSelectedDevice(deviceVM.DeviceUDN);
                        ContentsMainModel.Instance.SetCurrentContents(EContentsListType.InDeviceList, true);

                        //DMS는 ContetnsList초기화 -> 다른 UDN일 경우 다른 DMS로 변경
                        if (device != null)
                        {
                            // The device's contents are refreshed only after the selected device
                            // and list type are set, so the refreshed contents arrive for the
                            // device that is now selected.
                            device.UpdateContents();
                        }
                    }
                }
            }
        }

        private void ui_treeViewShareDeviceList_Unselected(object sender, RoutedEventArgs e)
        {
            _isSelectedLastItem = false;
        }

        /// <summary>
        /// In main mode the empty panel of the ContentsMainView ancestor's list is set. Otherwise
        /// the panel of the AddContentsPopup ancestor is set. If IsContentsManager is true but no
        /// ContentsMainView is found, the else branch changes nothing, because its own check fails.
        /// </summary>
        private void SetContentsListEmptyArea(Visibility visibility)
        {
            ContentsMainView view = UI.ViewUtil.Helper.FindByParentType(this, typeof(ContentsMainView)) as ContentsMainView;
            if (IsContentsManager && view != null)
            {
                view.ui_ucContentsList.ui_panelEmptyArea.Visibility = visibility;
            }
            else
            {
                AddContentsPopup addView = UI.ViewUtil.Helper.FindByParentType(this, typeof(AddContentsPopup)) as AddContentsPopup;
                
                if (!IsContentsManager && addView != null)
                {
                    addView.ui_ucContentsList.ui_panelEmptyArea.Visibility = visibility;
                }
            }
        }

        #endregion

        #region Event Function

        /// <summary>
        /// The handler unsubscribes itself first, so the hooks below are added only on the first
        /// Loaded event of this instance.
        /// </summary>
        void DeviceLibrary_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= DeviceLibrary_Loaded;
            // The ScrollViewer inside the tree's template is found by searching its children. If
            // none exists, wheel forwarding is not installed.
            ScrollViewer scrollViewer = UI.ViewUtil.Helper.FindChild(ui_treeViewShareDeviceList, typeof(ScrollViewer)) as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.PreviewMouseWheel += new MouseWheelEventHandler(scrollViewer_PreviewMouseWheel);
            }

            ((INotifyCollectionChanged)ui_treeViewShareDeviceList.Items).CollectionChanged += new NotifyCollectionChangedEventHandler(DeviceLibrary_CollectionChanged);

            // The binding has no source, so it resolves against the DataContext. It links the view
            // model's command to LoadSelectedFolderList, which the Selected handler executes.
            Binding treeReloadBinding = new Binding("CMD_LoadSelectedFolderList");
            SetBinding(LoadSelectedFolderListProperty, treeReloadBinding);
        }

        /// <summary>
        /// View가 Unload될 때, 이벤트 핸들러를 제거한다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DeviceLibrary_Unloaded(object sender, RoutedEventArgs e)
        {
            // This undoes what Loaded did. It also removes the Selected handler, so selections are
            // no longer processed after the control unloads.
            Unloaded -= DeviceLibrary_Unloaded;
            ScrollViewer scrollViewer = UI.ViewUtil.Helper.FindChild(ui_treeViewShareDeviceList, typeof(ScrollViewer)) as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.PreviewMouseWheel -= scrollViewer_PreviewMouseWheel;
            }

            ((INotifyCollectionChanged)ui_treeViewShareDeviceList.Items).CollectionChanged -= DeviceLibrary_CollectionChanged;

            ui_treeViewShareDeviceList.RemoveHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(ui_treeViewShareDeviceList_Selected));
        }

        /// <summary>
        /// This watches the top-level items. Removing the device that was the sole selected item
        /// checks the "no item" radio button, and that runs its Checked handler.
        /// </summary>
        void DeviceLibrary_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_isSelectedLastItem && e.Action == NotifyCollectionChangedAction.Remove)
            {
                ui_radioButtonDeviceNoItem.IsChecked = true;
                _isSelectedLastItem = false;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // When the first device appears while the device list is showing, it is selected
                // automatically. The container can be null if it is not generated yet, and the
                // selection is then skipped.
                if (ContentsMainViewModel.Instance.CurrnetListType == EContentsListType.InDeviceList && ui_treeViewShareDeviceList.Items.Count == 1)
                {
                    TreeViewItem firstItem = ui_treeViewShareDeviceList.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
                    if (firstItem != null)
                    {
                        firstItem.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// TreeView => deviceItem들이 리스트되어 있는ScrollViewer에 마우스가 올라가 있을 때
        /// ScrollViewer의 PreviewMouseWheel event추가하여, 메인ScrollViewer의 enableScrollingOnActivity를false시켜
        /// TreeView만 scroll시킴
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void scrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The inner tree keeps handling the wheel, because e.Handled is never set. At either
            // end the outer "ui_scrollViewerLibrary" also moves one line. For example, with
            // ScrollableHeight 120, VerticalOffset 120 and Delta -120, the outer viewer gets
            // LineDown. If that outer viewer is not found, nothing is forwarded.
            ScrollViewer sv = sender as ScrollViewer;
            if (sv != null)
            {
                //해당 ScrollViewer에서의 scroll이 top or bottom에 닿았을 경우 메인ScrollViewer의 line단위 스크롤되도록 함.
                ScrollViewer treeScroll = UI.ViewUtil.Helper.FindParent(this, typeof(System.Windows.Controls.ScrollViewer), "ui_scrollViewerLibrary") as ScrollViewer;
                if (treeScroll == null)
                {
                    return;
                }

                if (e.Delta < 0 && sv.ScrollableHeight == sv.VerticalOffset)  //마우스 휠 아래로(-), 해당 목록이 바닥에 닿았을 때, 
                    treeScroll.LineDown();

                if (e.Delta > 0 && sv.VerticalOffset == 0) //마우스 휠 위로(+), 해당 목록이 꼭대기에 있을때
                    treeScroll.LineUp();
            }
        }

        /// <summary>
        /// The menu item's DataContext is the right-clicked node's view model. A folder is
        /// refreshed through its model, and a device through the library view model by UDN. This
        /// does the same work as the ContentListRefresh command.
        /// </summary>
        private void ui_menuItemRefresh_Click(object sender, RoutedEventArgs e)
        {
            FolderElementViewModel folderVM = null;
            DeviceElementViewModel deviceVM = null;

            MenuItem mu = sender as MenuItem;
            if (mu != null)
            {
                folderVM = mu.DataContext as FolderElementViewModel;
                deviceVM = mu.DataContext as DeviceElementViewModel;

            }

            if (folderVM != null)
            {
                folderVM.GetModel.RefreshFolder();
            }
            if (deviceVM != null)
            {
                ContentsMainViewModel.Instance.LibraryVM.DeviceListLibraryVM.RefreshDevice(deviceVM.DeviceUDN);
            }
        }

        /// <summary>
        /// The popup is built from the device's DeviceDetail. ShowDialog blocks until the user
        /// closes it.
        /// </summary>
        private void ui_menuItemInfomation_Click(object sender, RoutedEventArgs e)
        {
            DeviceElementViewModel deviceVM = (sender as FrameworkElement).DataContext as DeviceElementViewModel;
            if (deviceVM != null)
            {
                DeviceInfoPopupViewModel popup = new DeviceInfoPopupViewModel(deviceVM.GetModel.DeviceDetail);
                ModalWindowFrame frame = new ModalWindowFrame(POPUPTYPE.DEVICE_INFO_POPUP, popup, new DeviceInfoPopup(), Res.ASH_Popup_DeviceInfo);
                frame.ShowDialog();
            }
        }

        /// <summary>
        /// The right-clicked item is selected first, so the Selected handler runs and later menu
        /// actions act on that node. The "Infomation" entry is visible only for top-level nodes
        /// (ItemLevel 0). The loop stops at the first item whose Tag matches.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu cm = sender as ContextMenu;
            if (cm != null)
            {
                ((TreeViewItem)(cm.PlacementTarget as TreeViewItemEx)).IsSelected = true;


                foreach (MenuItem mu in cm.Items)
                {
                    if (mu.Tag.ToString().Equals("Infomation"))
                    {
                        mu.Visibility = (cm.PlacementTarget as TreeViewItemEx).ItemLevel > 0 ? Visibility.Collapsed : Visibility.Visible;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// DragEnter saves this brush, and DragLeave and the finally block in Drop restore it.
        /// </summary>
        SolidColorBrush _oldDragEnterBrush;

        private void ui_treeViewShareDeviceList_DragEnter(object sender, DragEventArgs e)
        {
            Border border = sender as Border;
            if (border != null)
            {
                _oldDragEnterBrush = (SolidColorBrush)border.Background;
                border.Background = new SolidColorBrush(Color.FromArgb(255, 220, 220, 220));
            }
        }

        private void ui_treeViewShareDeviceList_DragLeave(object sender, DragEventArgs e)
        {
            Border border = sender as Border;
            if (border != null)
            {
                border.Background = _oldDragEnterBrush;
            }
        }

        /// <summary>
        /// The target device comes from the drop border's DataContext: a device node directly, or a
        /// folder node through its DeviceUDN. A device without upload support gets a notice and
        /// nothing is queued. Otherwise each selected list item becomes a file-transfer upload to
        /// that device, and the main view then switches to the transfer list. Any exception is
        /// swallowed, and the border background is restored in every case.
        /// </summary>
        private void ui_treeViewShareDeviceList_Drop(object sender, DragEventArgs e)
        {
            Border border = sender as Border;
            if (border != null)
            {
                try
                {
                    DMSElementModel dmsModel = null;

                    // Dropping onto a folder uses the device that owns the folder.
                    if (border.DataContext is DeviceElementViewModel)
                    {
                        dmsModel = ContentsMainModel.Instance.GetDMSElementByUDN((border.DataContext as DeviceElementViewModel).DeviceUDN);
                    }
                    else if (border.DataContext is FolderElementViewModel)
                    {
                        dmsModel = ContentsMainModel.Instance.GetDMSElementByUDN((border.DataContext as FolderElementViewModel).GetModel.DeviceUDN);
                    }

                    //폴더 전송 지원 불가능 디바이스 체크
                    if (dmsModel != null)
                    {
                        //폴더 선택 CASE(폴더 전송 지원 유무 체크)
                        if (!dmsModel.IsUploadSupport)
                        {
                            // The notice is queued on the dispatcher, so the drop handler returns
                            // before the modal dialog's loop starts. The return below still runs
                            // the finally block.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate()
                            {

                                ModalWindowFrame informFrame = new ModalWindowFrame(UI.ViewUtil.POPUPTYPE.DEFAULT_POPUP,
                                       Common.Resources.Res.ASH_Popup_Notice,
                                       Common.Resources.Res.ASH_Popup_UploadFailed_NotSupport,
                                       UI.ViewUtil.POPUPOPTION.NONE,
                                       new DefaultPopupContent());

                                informFrame.Owner = Application.Current.MainWindow;
                                informFrame.ShowDialog();

                            }));
                            return;
                        }
                    }

                    // List에서 콘텐츠를 선택한 상태에서 Drag 했을 경우
                    ArrayList cl = ContentsMainModel.Instance.CurrentContentsList.SelectedItems;
                    // If no selection list exists, nothing is queued and the view does not switch.
                    // Each selected entry is cast to MediaElementModel as it is enumerated.
                    if (cl != null)
                    {
                        foreach (MediaElementModel mediaElement in cl)
                        {
                            ContentsMainModel.Instance.TransferList.AddTransferItem(new UploadElementModel(
                                                                                        mediaElement,
                                                                                        ETransferType.FileTransfer,
                                                                                        mediaElement.FileLocation,
                                                                                        dmsModel.FriendlyName, dmsModel.DeviceUDN));
                        }

                        // The search starts from the main window and not from this control, so it
                        // finds the main view even when this control is hosted in the popup.
                        ContentsMainView view = UI.ViewUtil.Helper.FindChild(Application.Current.MainWindow, typeof(ContentsMainView)) as ContentsMainView;
                        if (view != null)
                        {
                            view.SelectTransferList();
                        }
                    }
                }
                catch (System.Exception) { }
                finally
                {
                    border.Background = _oldDragEnterBrush;
                }
            }
        }
        #endregion

        #region Command Binding

        /// <summary>
        /// Commands are dispatched by RoutedCommand.Name. A command that is not a RoutedCommand, or
        /// has an empty name, is ignored.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string operation = "";
            if (e.Command is RoutedCommand)
            {
                operation = ((RoutedCommand)e.Command).Name;
            }

            if (string.IsNullOrEmpty(operation))
                return;

            switch (operation)
            {
                // This refreshes the current tree selection the same way the Refresh context-menu
                // item does. Without a selection it does nothing.
                case "ContentListRefresh":
                    {
                        if (ui_treeViewShareDeviceList.SelectedItem != null)
                        {
                            var folderVM = ui_treeViewShareDeviceList.SelectedItem as FolderElementViewModel;
                            var deviceVM = ui_treeViewShareDeviceList.SelectedItem as DeviceElementViewModel;

                            if (folderVM != null)
                            {
                                folderVM.GetModel.RefreshFolder();
                            }
                            if (deviceVM != null)
                            {
                                ContentsMainViewModel.Instance.LibraryVM.DeviceListLibraryVM.RefreshDevice(deviceVM.DeviceUDN);
                            }
                        }
                    }
                    break;

                // This restores HasSearchResult from the selected device. With a folder selected,
                // or no selection, nothing changes.
                case "BackToSearch":
                    {
                        if (ui_treeViewShareDeviceList.SelectedItem != null)
                        {
                            var deviceVM = ui_treeViewShareDeviceList.SelectedItem as DeviceElementViewModel;
                            if (deviceVM != null)
                            {
                                DMSElementModel dms = deviceVM.GetModel;
                                if (dms != null)
                                {
                                    ContentsMainViewModel.Instance.ContentListVM.HasSearchResult = dms.HasSearchResult;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        #endregion


        /// <summary>
        /// The radio button itself is reported as the selected element. In main mode the no-device
        /// panel becomes visible; in the popup the view model's empty-folder command runs instead.
        /// </summary>
        private void ui_radioButtonDeviceNoItem_Checked(object sender, RoutedEventArgs e)
        {
            if (ChangedSelectItemEvent != null)
            {
                ChangedSelectItemEvent(sender as FrameworkElement);
            }

            if (ChangedScrollEvent != null)
            {
                ChangedScrollEvent();
            }

            if (IsContentsManager)
            {
                ContentsMainView view = UI.ViewUtil.Helper.FindByParentType(this, typeof(ContentsMainView)) as ContentsMainView;
                if (view != null)
                {
                    view.ui_panelNoDeviceConnected.Visibility = Visibility.Visible;
                }
            }
            else
            {
                DeviceLibraryViewModel libraryVM = DataContext as DeviceLibraryViewModel;
                if (libraryVM != null)
                {
                    libraryVM.COMMAND_EmptyFolderSelected();
                }
            }
        }

        /// <summary>
        /// Only the main view's no-device panel is hidden here. In popup mode unchecking changes
        /// nothing.
        /// </summary>
        private void ui_radioButtonDeviceNoItem_Unchecked(object sender, RoutedEventArgs e)
        {
            if (IsContentsManager)
            {
                ContentsMainView view = UI.ViewUtil.Helper.FindByParentType(this, typeof(ContentsMainView)) as ContentsMainView;
                if (view != null)
                {
                    view.ui_panelNoDeviceConnected.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The write is skipped when the value is already equal.
        /// </summary>
        public void SetShareFolderButton(bool isEnabled)
        {
            if (IsEnabledButtonFolderShare != isEnabled)
            {
                IsEnabledButtonFolderShare = isEnabled;
            }
        }

        #region Delegate
        /// <summary>
        /// These are the signatures of ChangedScrollEvent, which has no arguments, and
        /// ChangedSelectItemEvent, which carries the element that became selected.
        /// </summary>
        internal delegate void ChangedScrollDele();
        internal delegate void ChangedSelectItemDele(FrameworkElement item);
        #endregion
    }

}
