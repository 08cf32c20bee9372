/*
 * Code-behind for a WPF list control that shows media content either as thumbnails or as a text
 * list, with a horizontal strip of group headers above the items. Most shared state comes from the
 * ContentsMainViewModel.Instance singleton and this control's DataContext (a MediaListViewModel),
 * while local fields track the display mode, a file count and indexes captured before a delete.
 * Double-clicking an item either opens a folder (and then syncs the selection in the library tree
 * of the enclosing view or popup), drills into a group, or starts playback. The constructor wires
 * command bindings, column-reorder guards and collection listeners, so the XAML-named parts must
 * exist before any handler runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

using AllShareContents.ViewModel.Library;
using AllShareCore.Models;
using AllShareContents.ViewModel.ContentsListViewModels;
using AllShareContents.ViewModel;
using AllShareCore;
using System.Collections;
using AllShareContents.View.Popup;
using AllShareContents.ViewModel.Popup;
using AllShare;
using UI.Dialogs;
using AllShareCore.Commands;
using System.Collections.Specialized;
using System.Windows.Threading;
using UI.Controls;
using UI.ViewUtil;

using System.Windows.Controls.Primitives;

namespace AllShareContents.View
{
	/// <summary>
	/// MediaList.xaml에 대한 상호 작용 논리
	/// </summary>
    public partial class MediaList : UserControl
    {
		#region - scroll opertion
		/// <summary>
		/// Size of one standard Windows mouse-wheel notch; the wheel handler turns each whole
		/// multiple of this in the accumulated delta into one scroll step.
		/// </summary>
		private const int WHEEL_DELTA = 120;
		/// <summary>
		/// Raised only from the IsCurrentModeText setter, and only when the value really changes;
		/// the sender is this control and the event args are null.
		/// </summary>
		public event EventHandler OnModeChanged;

        #region - thumb, text mode
        /// <summary>
        /// Backing field for IsCurrentModeText. ChangeMode writes it directly before updating the
        /// toggle, so if the toggle's Checked handler then sets the property, the setter sees no
        /// change and OnModeChanged is not raised on that path.
        /// </summary>
        private bool isCurrentModeText;
        private bool IsLoaded = false;
        private System.Collections.ArrayList selectItemsIndex = new System.Collections.ArrayList();
        /// <summary>
        /// Select-all checkbox; it is unchecked whenever the item view is reset, provided it has
        /// been assigned.
        /// </summary>
        private CheckBox _checkBocAllSelect = null;
        /// <summary>
        /// True for text (list) mode, false for thumbnail mode.
        /// </summary>
        public bool IsCurrentModeText
        {
            get { return isCurrentModeText; }
            set
            {
                if (isCurrentModeText != value)
                {
                    isCurrentModeText = value;
                    // mode changed event

                    if (OnModeChanged != null)
                    {
                        OnModeChanged(this, null);
                    }
                }
            }
        }
        #endregion

        private Dictionary<EContentsListType, Dictionary<string, AllShareCore.ContentsListView>> ContentsListHistory
            = new Dictionary<EContentsListType, Dictionary<string, AllShareCore.ContentsListView>>();

        /// <summary>
        /// True only while ChangeMode is assigning the mode and change-ready toggles, marking those
        /// toggle changes as programmatic.
        /// </summary>
        private bool isChangeMode;
        private double _scrollVeticalOffset;
        public bool IsChangedViewFor2depth = false;//2depth, 3depth 체크시 리스트에 반영 안되는 문제 해결을 위한 변수 추가 
        public bool IsChangedView;
		#endregion

		#region Variables
        private bool isFirst = true;
        private int iFileCount = 0;
        public AllShare.Media.MediaType SortMediaType;

        private bool IsFirstDelete;
        private double leftPosition;
        private double topPosition;
        private ModalWindowFrame miniPlayerPopup;
        private LocalPlayerWindow localPlayerWindow;
        private MiniPlayerPopupViewModel MiniPlayerVM;
        private IOpenFileName _fileDialog;
        private List<int> indexList;

        [DllImport("comdlg32.dll", EntryPoint = "GetOpenFileName", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetOpenFileName([In, Out] IOpenFileName ofn);

        #endregion

        #region - content list view changed event

        System.Windows.Controls.GridViewColumnHeader lastClickedHeader = null;
        System.Windows.Controls.GridViewColumn lastClickedColumn = null;

        /// <summary>
        /// Switches between text mode (true) and thumbnail mode (false); it does nothing when the
        /// requested mode is already current.
        /// </summary>
        public void ChangeMode(bool changeValue)
        {
            if (isCurrentModeText != changeValue)
            {
                // Leaving text mode for thumbnails in the share-folder or device list, while a
                // group other than All is shown, clears the search text; GroupHeader_Checked
                // disables search in that same case.
                if (changeValue == false)
                {
					if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InMyPCShareShareFolder
						|| ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InDeviceList)
					{
						if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetGroupHeader != EGroupHeader.All)
						{
							ContentsMainViewModel.Instance.TopToolAreaVM.SearchText = "";
						}
					}
                }
                isChangeMode = true;
                // The field is set in the same chained assignment as the toggle, so the mode is
                // already current before any toggle handler runs.
                ui_toggleButtonCurrentListMode.IsChecked = isCurrentModeText = changeValue;
                // Unchecking the change-ready toggle comes before clearing isChangeMode, so that
                // change is still seen as programmatic.
                ui_toggleButtonChangeReady.IsChecked = false;
                isChangeMode = false;

                if (changeValue)
                {
                    // Entering text mode always steps back to the top depth with no group
                    // selected.
                    ChangeDepth(true, null);
                    
                }
                else
                {
                    if ((ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InDeviceList)
                        || (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
                        || (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetListType == EContentsListType.InPlayList
                            && ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetPlayListType != EPlayListType.RecentlyPlayed))
                    {
                        // In thumbnail mode for the device list, the share folder, or any playlist
                        // other than Recently Played, the image sort is reset only when no column
                        // header has been clicked yet.
                        if (lastClickedColumn == null)
                        {
                            ResetImageSort(true);
                        }
                        
                    }

                }
                
            }
        }
        #endregion

        #region - Constructor
        /// <summary>
        /// IsLoaded is set right after InitializeComponent, before any event wiring, so it is true
        /// from construction onward.
        /// </summary>
        public MediaList()
        {
            InitializeComponent();
            IsLoaded = true;

            ui_buttonLeftScroll.Click += new RoutedEventHandler(ui_buttonLeftScroll_Click);
            ui_buttonRightScroll.Click += new RoutedEventHandler(ui_buttonRightScroll_Click);

            // The shared command bindings are added to this control so the commands can execute
            // from inside it.
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SaveToMyDevice);

            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SendToDevice);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayContentsToPlayerScreen);

            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_RefreshContentsList);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_OpenLocalPlayer);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_ResetLocalPlayerPlaylist);


            // Listens for column moves in the detail grid so DetailColumns_CollectionChanged can
            // keep the first column pinned.
            GridView gridViewDetailView = ((ListView)this.ui_lvDetailList).View as GridView;
            if (gridViewDetailView != null)
            {
                gridViewDetailView.Columns.CollectionChanged += DetailColumns_CollectionChanged;
            }
            // All four ready toggles start checked.
            ui_toggleButtonChangeReady.IsChecked = ui_toggleButtonReady.IsChecked = ui_toggleButtonListReady.IsChecked = ui_toggleButtonGroupReady.IsChecked = true;

            IsVisibleChanged += new DependencyPropertyChangedEventHandler(MediaList_IsVisibleChanged);
            
            // The binding path resolves against the DataContext, so the view model's
            // IsPlayListCollectionChanged flows into this control's property, and edits flow back
            // because the mode is two-way.
            Binding binding = new Binding("IsPlayListCollectionChanged");
            binding.Mode = BindingMode.TwoWay;
            SetBinding(MediaList.IsPlayListCollectionChangedProperty, binding);
            
            // The Executed handlers are added to the singleton bindings, so each MediaList
            // instance adds its own handler to the same shared objects.
            AllShareCommandBindings.Instance.cb_CMD_OpenLocalPlayer.Executed += new ExecutedRoutedEventHandler(COMMAND_OpenLocalPlayer);
            AllShareCommandBindings.Instance.cb_CMD_ResetLocalPlayerPlaylist.Executed += new ExecutedRoutedEventHandler(COMMAND_ResetLocalPlayerPlaylist);

            // The ItemCollection of the contents list raises CollectionChanged, which keeps
            // iFileCount in step with the displayed items.
            System.ComponentModel.ICollectionView mediaView = this.ui_lvContentsList.Items;
            if (mediaView != null)
            {
                mediaView.CollectionChanged += new NotifyCollectionChangedEventHandler(collectionView_CollectionChanged);
            }
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Maintains iFileCount, the number of MediaElementViewModel items in the contents list.
        /// </summary>
        private void collectionView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On Reset the count is rebuilt from scratch by scanning every current item.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (_checkBocAllSelect != null)
                    _checkBocAllSelect.IsChecked = false;

                        iFileCount = 0;
                    foreach (var item in ui_lvContentsList.Items)
                    {
                        if (item is AllShareContents.ViewModel.ContentsListViewModels.MediaElementViewModel)
                        {
                            iFileCount++;
                        }
                    }

                    if (iFileCount <= 0) return;
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // On Add only the first new item is inspected; for example, a batch of three added
                // items whose first entry is a media element raises the count by one.
                if (e.NewItems != null && e.NewItems.Count > 0)
                {
                    object ett = e.NewItems[0];
                    if (ett is AllShareContents.ViewModel.ContentsListViewModels.MediaElementViewModel)
                    {
                        iFileCount++;
                    }
                }

            }
        }

        /// <summary>
        /// Raised on a media double-click when this list is not the contents manager and the item's
        /// type name has no "group" in it.
        /// </summary>
        internal event AddContentsDele AddContentsEvent = null;

        public bool IsContentsManager
        {
            get { return (bool)GetValue(IsContentsManagerProperty); }
            set { SetValue(IsContentsManagerProperty, value); }
        }

        public bool IsUseAddToPlay
        {
            get { return (bool)GetValue(IsUseAddToPlayProperty); }
            set { SetValue(IsUseAddToPlayProperty, value); }
        }

        public bool IsPlayListCollectionChanged
        {
            get { return (bool)GetValue(IsPlayListCollectionChangedProperty); }
            set { SetValue(IsPlayListCollectionChangedProperty, value); }
        }

        /// <summary>
        /// Property-changed callback for IsPlayListCollectionChanged; when the new value is true,
        /// it sets the sort menu's column to "None" so no sort stays marked after the playlist
        /// changes.
        /// </summary>
        private static void OnIsPlayListCollectionChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
            {
                return;
            }
            if ((bool)args.NewValue)
            {
                if (depObj is MediaList)
                {
                    (depObj as MediaList).ui_ctrlSortMenu.SortColumn = "None";
                }
            }
        }
        #endregion


        #region - scroll button click Events

        /// <summary>
        /// Pages the group strip right by one viewport plus one unit; for example, Value 200 and
        /// ViewportSize 300 give an offset of 501.
        /// </summary>
        private void ui_buttonRightScroll_Click(object sender, RoutedEventArgs e)
        {
			// The first ScrollViewer under the group list box, and then the first ScrollBar under
			// it, is taken as the horizontal bar.
			ScrollViewer sv = Helper.FindVisualChild<ScrollViewer>(ui_listboxGroupList);
			ScrollBar horizontalBar = Helper.FindVisualChild<ScrollBar>(sv);
			double newPos = horizontalBar.Value + (horizontalBar.ViewportSize + 1);
			sv.ScrollToHorizontalOffset(newPos);

        }

        /// <summary>
        /// Mirror of the right button: it subtracts one viewport plus one unit from the current
        /// offset.
        /// </summary>
        private void ui_buttonLeftScroll_Click(object sender, RoutedEventArgs e)
        {
			ScrollViewer sv = Helper.FindVisualChild<ScrollViewer>(ui_listboxGroupList);
			ScrollBar horizontalBar = Helper.FindVisualChild<ScrollBar>(sv);
			double newPos = horizontalBar.Value - (horizontalBar.ViewportSize + 1);
			sv.ScrollToHorizontalOffset(newPos);
        }

		#endregion


        #region - mouse wheel Events

		/// <summary>
		/// Moves the group strip by the given amount, clamped to the bar's Minimum and Maximum so
		/// the offset never leaves the scroll range.
		/// </summary>
		private void ScrollHorizontal(int amount)
		{
			ScrollViewer sv = Helper.FindVisualChild<ScrollViewer>(ui_listboxGroupList);
			ScrollBar horizontalBar = Helper.FindVisualChild<ScrollBar>(sv);
			var newPos = Math.Max(horizontalBar.Minimum, Math.Min(horizontalBar.Maximum, horizontalBar.Value + amount));
			sv.ScrollToHorizontalOffset(newPos);
		}

		/// <summary>
		/// Wheel delta that has built up but not yet reached a whole notch; it carries over between
		/// events.
		/// </summary>
		private int _wheelHPos = 0;
		/// <summary>
		/// Turns vertical wheel input into horizontal scrolling of the group strip. A delta of +120
		/// makes _wheelHPos -120, which gives one ScrollHorizontal(-1); two events of +60 together
		/// give the same single step.
		/// </summary>
		private void ui_listboxGroupList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			_wheelHPos -= e.Delta;

			while (_wheelHPos >= WHEEL_DELTA)                       // Scroll Up
			{
				ScrollHorizontal(+1);
				_wheelHPos -= WHEEL_DELTA;
			}

			while (_wheelHPos <= -WHEEL_DELTA)                      // Scroll Down
			{
				ScrollHorizontal(-1);
				_wheelHPos += WHEEL_DELTA;
			}
		}
		#endregion

        #region - mode(thumb, text) change event
        /// <summary>
        /// Copies the toggle's state into IsCurrentModeText, which raises OnModeChanged if the mode
        /// differs from the stored one.
        /// </summary>
        private void ui_toggleButtonCurrentListMode_Checked(object sender, RoutedEventArgs e)
        {
            IsCurrentModeText = ui_toggleButtonCurrentListMode.IsChecked.Value;
        }
        #endregion

		#region ContentsMode Event
        /// <summary>
        /// The folder tree node selected when a folder was entered from the list; it is set in
        /// OpenFolder.
        /// </summary>
        private AllShareContents.ViewModel.Library.FolderElementViewModel currentFolderItem;

        /// <summary>
        /// When the control is hidden while the app is in contents mode, it runs the change-ready
        /// toggle's Unchecked handler directly and marks IsLoaded true.
        /// </summary>
        private void MediaList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
			if (!(bool)e.NewValue && ContentsMainModel.Instance.IsContentsMode)
			{
                ui_toggleButtonChangeReady_Unchecked(this, null);
				IsLoaded = true;
			}
        }

        /// <summary>
        /// When true, the next list double-click is swallowed and the flag is cleared.
        /// </summary>
        private bool IsDelete = false;

        /// <summary>
        /// Searches a folder subtree depth-first for the node whose FolderID and DeviceUDN both
        /// match, and marks that node selected. It returns true only for a match at this node or
        /// one of its direct children; the nested call's result is not used, so the loop continues
        /// after it.
        /// </summary>
        private bool OnFolderChildren(AllShareContents.ViewModel.Library.FolderElementViewModel data, string currentID, string deviceUDN)
        {


            if (data.FolderID == currentID && data.DeviceUDN == deviceUDN)
            {
                data.IsSelected = true;
                return true;
            }
            else
            {
                if (data.Children.Count > 0)
                {
                    foreach (AllShareContents.ViewModel.Library.FolderElementViewModel child in data.Children)
                    {
                        if (child.FolderID == currentID && child.DeviceUDN == deviceUDN)
                        {
                            child.IsSelected = true;
                            return true;
                        }
                        OnFolderChildren(child, currentID, deviceUDN);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Same search as OnFolderChildren, but it starts at a device root; each child is treated
        /// as a FolderElementViewModel, and deeper levels go through OnFolderChildren.
        /// </summary>
        private bool OnDeviceChildren(DeviceElementViewModel data, string currentID, string deviceUDN)
        {


            if (data.FolderID == currentID && data.DeviceUDN == deviceUDN)
            {
                data.IsSelected = true;
                return true;
            }
            else 
            {
                if (data.Children.Count > 0)
                {
                    foreach (AllShareContents.ViewModel.Library.FolderElementViewModel child in data.Children)
                    {
                        if (child.FolderID == currentID && child.DeviceUDN == deviceUDN)
                        {
                            child.IsSelected = true;
                            return true;
                        }
                        OnFolderChildren(child, currentID, deviceUDN);
                    }
                }
                return false;
            }
        }

        #region - sorting event

        string lastClickedHeaderSortPath;
        ListSortDirection lastDirection;
        #endregion


        #region - list double clilck event
        #region list view

        /// <summary>
        /// Double-click on a list item: it opens containers, drills into groups, plays media, or
        /// raises AddContentsEvent, depending on the item and the control's state.
        /// </summary>
        private void ui_listViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
                if (IsDelete)
                {
                    IsDelete = false;
                    return;
                }

				// checkbox check 할 경우 리턴 . 
                DependencyObject Check = Helper.FindByParentType(e.OriginalSource as DependencyObject, typeof(CheckBox));
				if (Check != null) return;

				// remove button click할 경우 리턴.
				DependencyObject Button = Helper.FindByParentType(e.OriginalSource as DependencyObject, typeof(Button));
				if (Button != null) return;

				// Only ListViewItem senders are handled; any other sender does nothing.
				ListViewItem senderItem = sender as ListViewItem;

				if (senderItem != null)
				{
					ObjectElementViewModel viewModel = senderItem.DataContext as ObjectElementViewModel;

					if (viewModel != null)
					{
						// Item kinds other than CONTAINER and MEDIA fall through the switch with
						// no action.
						switch (viewModel.ObjectType)
						{
							case MediaObjectType.CONTAINER:
								ContainerElementViewModel containersVM = senderItem.DataContext as ContainerElementViewModel;
								if (containersVM != null)
								{
									OpenFolder(containersVM);
								}
								break;

							case MediaObjectType.MEDIA:

								// The second test matches on the runtime type name, lower-cased,
								// containing "group", so group view models qualify even when this
								// is not the contents manager.
								if (IsContentsManager || (!IsContentsManager && senderItem.DataContext.GetType().ToString().ToLower().Contains("group")))        //기존 Contents 작업
								{
									// In thumbnail mode at depth 1, with a specific group header
									// selected, a double-click on a group item drills into it
									// instead of playing it; in that case the handler returns
									// without playback even when the data context is not a
									// GroupElementViewModel.
									if (!IsCurrentModeText)
									{
										if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
										{
											if (!(senderItem.Content is MediaElementModel))
											{
												if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetGroupHeader != EGroupHeader.All)
												{
													if (senderItem.DataContext is GroupElementViewModel)
													{
														ChangeDepth(false, senderItem.DataContext);

													}
													return;
												}
											}
										}
									}
									
									// Marking the event handled stops the double-click from
									// bubbling further once playback has started.
									RunMiniPlayer(senderItem.DataContext);
									e.Handled = true;
								}
								else
								{
									// Raised for the case with no manager and no group type, to
									// hand the item to the add-contents flow.
									AddContentsEvent();       //Contents 이외의 리스트 과 mypage를 눌른 경우
								}

								break;
						}
					}
					else
					{
						// When the data context is not an ObjectElementViewModel, only the group
						// drill-down applies; there is no playback or container handling on this
						// path.
						if (IsContentsManager || (!IsContentsManager && senderItem.DataContext.GetType().ToString().ToLower().Contains("group")))
						{
							if (!IsCurrentModeText)
							{
								if (ui_toggleButtonCurrentDepth1.IsChecked.Value)
								{
									if (!(senderItem.Content is MediaElementModel))
									{
										if (ContentsMainViewModel.Instance.ContentListVM.MediaListVM.CurrnetGroupHeader != EGroupHeader.All)
										{
											if (senderItem.DataContext is GroupElementViewModel)
											{
												ChangeDepth(false, senderItem.DataContext);
											}
											return;
										}
									}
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

        /// <summary>
        /// Browses into the container, and then mirrors that navigation in the library tree of the
        /// enclosing ContentsMainView (contents mode) or AddContentsPopup. The share-folder list
        /// uses MyPCShareFolderLibrary and the device list uses DeviceLibrary; any other list type
        /// skips the tree sync.
        /// </summary>
        private void OpenFolder(ContainerElementViewModel containerVM)
		{
            containerVM.COMMAND_BrowseContainer();
            ui_toggleButtonChangeReady.IsChecked = false;        //반드시 리스트가 리프레쉬 되야 선택된 폴더를 찾아준다.

            UserControl UserControlExplorer = null;

            MediaListViewModel mediaListVM = this.DataContext as MediaListViewModel;
            if (mediaListVM != null)
            {
                if (mediaListVM.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
                {
                    if (ContentsMainModel.Instance.IsContentsMode)
                    {
                        UserControlExplorer = Helper.FindChild(Helper.FindByParentType(this, typeof(ContentsMainView)), typeof(MyPCShareFolderLibrary)) as UserControl;
                    }
                    else
                    {
                        UserControlExplorer = Helper.FindChild(Helper.FindByParentType(this, typeof(AddContentsPopup)), typeof(MyPCShareFolderLibrary)) as UserControl;
                    }

                }
                else if (mediaListVM.CurrnetListType == EContentsListType.InDeviceList)
                {
                    if (ContentsMainModel.Instance.IsContentsMode)
                    {
                        UserControlExplorer = Helper.FindChild(Helper.FindByParentType(this, typeof(ContentsMainView)), typeof(DeviceLibrary)) as UserControl;
                    }
                    else
                    {
                        UserControlExplorer = Helper.FindChild(Helper.FindByParentType(this, typeof(AddContentsPopup)), typeof(DeviceLibrary)) as UserControl;
                    }

                }
                if (UserControlExplorer != null)
                {
                    // The tree is looked up by name inside the found library control; when it is
                    // missing or empty, the tree is left untouched.
                    TreeViewEx tvTreeView = UserControlExplorer.FindName("ui_treeViewShareDeviceList") as TreeViewEx;
                    if (tvTreeView != null && tvTreeView.Items.Count > 0)
                    {
                        if (containerVM.IsParentContainer)       //상위폴더로 갔을때
                        {
                            if (mediaListVM.CurrnetListType == EContentsListType.InMyPCShareShareFolder)
                            {


                                // Share-folder roots are folder nodes; each root is searched in
                                // turn until one reports a match for the container's ObjectID and
                                // DeviceUDN.
                                foreach (AllShareContents.ViewModel.Library.FolderElementViewModel folderElementViewModel in tvTreeView.Items)
                                {
                                    if (OnFolderChildren(folderElementViewModel, containerVM.ObjectID, containerVM.DeviceUDN))
                                    {
                                        break;
                                    }
                                }
                            }
                            else if (mediaListVM.CurrnetListType == EContentsListType.InDeviceList)
                            {
                                // Device-list roots are device nodes, so the device variant of the
                                // search is used.
                                foreach (AllShareContents.ViewModel.Library.DeviceElementViewModel folderElementViewModel in tvTreeView.Items)
                                {
                                    if (OnDeviceChildren(folderElementViewModel, containerVM.ObjectID, containerVM.DeviceUDN))
                                    {
                                        break;
                                    }
                                }
                            }

                        }
                        else  //폴더를 선택한 상황에서 들어갔을 때 
                        {
                            // When entering a folder, the selected tree folder is expanded and the
                            // child flagged IsCurrentFolder is selected; the first flagged child
                            // wins.
                            if (tvTreeView.SelectedItem != null && tvTreeView.SelectedItem is AllShareContents.ViewModel.Library.FolderElementViewModel)
                            {
                                (tvTreeView.SelectedItem as AllShareContents.ViewModel.Library.FolderElementViewModel).IsExpanded = true;
                                currentFolderItem = tvTreeView.SelectedItem as AllShareContents.ViewModel.Library.FolderElementViewModel;

                                if (currentFolderItem != null)
                                {
                                    if (currentFolderItem.Children != null && currentFolderItem.Children.Count > 0)
                                    {
                                        foreach (AllShareContents.ViewModel.Library.FolderElementViewModel child in currentFolderItem.Children)
                                        {
                                            if (child.IsCurrentFolder)
                                            {
                                                child.IsSelected = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (tvTreeView.SelectedItem != null && tvTreeView.SelectedItem is AllShareContents.ViewModel.Library.DeviceElementViewModel)
                            {
                                (tvTreeView.ItemContainerGenerator.ContainerFromItem(tvTreeView.SelectedItem) as TreeViewItem).IsExpanded = true;

                                DeviceElementViewModel DeviceElementViewModel = tvTreeView.SelectedItem as DeviceElementViewModel;
                                if (DeviceElementViewModel != null)
                                {
                                    if (DeviceElementViewModel.Children != null && DeviceElementViewModel.Children.Count > 0)
                                    {
                                        foreach (AllShareContents.ViewModel.Library.FolderElementViewModel child in DeviceElementViewModel.Children)
                                        {
                                            if (child.IsCurrentFolder)
                                            {
                                                child.IsSelected = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

            }
		}
        #endregion
        #endregion


        /// <summary>
        /// Returns to the top depth, passing the currently selected group.
        /// </summary>
        private void ui_buttonBack_Click(object sender, RoutedEventArgs e)
        {
            ChangeDepth(true, ui_listboxGroupList.SelectedItem);
        }

        /// <summary>
        /// Pins the first column of the detail grid: any Move into or out of index 0 is undone. For
        /// example, dragging column 0 to position 3 gives Move(3, 0), which puts it back.
        /// </summary>
        private void DetailColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Events that touch neither index 0 are ignored.
            if (e.NewStartingIndex != 0 && e.OldStartingIndex != 0)
            {
                return;
            }
            if (e.Action != NotifyCollectionChangedAction.Move)
            {
                return;
            }
            if (((ListView)this.ui_lvDetailList).View == null)
            {
                return;
            }
            GridView gridView = ((ListView)this.ui_lvDetailList).View as GridView;
            if (gridView == null)
            {
                return;
            }
            GridViewColumnCollection gridViewColumnCollection = gridView.Columns;
            if (gridViewColumnCollection == null)
            {
                return;
            }
            // Unsubscribing around the reverse Move stops that Move from re-entering this handler.
            gridViewColumnCollection.CollectionChanged -= DetailColumns_CollectionChanged;
            gridViewColumnCollection.Move(e.NewStartingIndex, e.OldStartingIndex);
            gridViewColumnCollection.CollectionChanged += DetailColumns_CollectionChanged;
        }

        /// <summary>
        /// Same first-column pin as DetailColumns_CollectionChanged, applied to the contents list's
        /// GridView.
        /// </summary>
        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewStartingIndex != 0 && e.OldStartingIndex != 0)
            {
                return;
            }
            if (e.Action != NotifyCollectionChangedAction.Move)
            {
                return;
            }
            if (((ListView)this.ui_lvContentsList).View == null) {
                return;
            }
            GridView gridView = ((ListView)this.ui_lvContentsList).View as GridView;
            if (gridView == null)
            {
                return;
            }
            GridViewColumnCollection gridViewColumnCollection = gridView.Columns;
            if (gridViewColumnCollection == null)
            {
                return;
            }
            // The handler is detached during the corrective Move so the Move does not trigger it
            // again.
            gridViewColumnCollection.CollectionChanged -= Columns_CollectionChanged;
            gridViewColumnCollection.Move(e.NewStartingIndex, e.OldStartingIndex);
            gridViewColumnCollection.CollectionChanged += Columns_CollectionChanged;
        }

        /// <summary>
        /// When a group header is checked, scrolls the contents list to the top and enables the
        /// search box only for the All group.
        /// </summary>
        private void GroupHeader_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without the EventScrollViewer the method returns before the search box is
                // updated.
                EventScrollViewer _scrollViewer = (Helper.FindChild(ui_lvContentsList, typeof(EventScrollViewer)) as EventScrollViewer);
                if (_scrollViewer == null)
                {
                    return;
                }
                _scrollViewer.ScrollToTop();

                //목록일 때, Search 막기
                MediaListViewModel mediaListVM = this.DataContext as MediaListViewModel;
                if (mediaListVM != null)
                {
                    SearchBox searchBox;
                    // The search box is looked up in ContentsMainView for the contents manager and
                    // in AddContentsPopup otherwise.
                    if (IsContentsManager)
                    {
                        searchBox = Helper.FindChild(Helper.FindByParentType(this, typeof(ContentsMainView)), typeof(SearchBox)) as SearchBox;
                    }
                    else
                    {
                        searchBox = Helper.FindChild(Helper.FindByParentType(this, typeof(AddContentsPopup)), typeof(SearchBox)) as SearchBox;
                    }

                    if (searchBox != null)
                    {
                        if (mediaListVM.CurrnetGroupHeader != EGroupHeader.All)
                        {
                            searchBox.IsEnabled = false;
                        }
                        else
                        {
                            searchBox.IsEnabled = true;
                        }
                    }

                }
            }
            catch (Exception)
            {
            }
        }

		#endregion

		/// <summary>
		/// Select-all checkbox: checking it selects every item and unchecking it clears the
		/// selection through SelectAll.
		/// </summary>
		private void ui_checkboxSelection_Click(object sender, RoutedEventArgs e)
		{
			if (sender is CheckBox)
			{
				if ((sender as CheckBox).IsChecked.Value)
				{
					SelectAll(true);
					(sender as CheckBox).IsChecked = true;
				}
				else
				{
					SelectAll(false);
				}
			}
		}

		#region - Delete Items Event

		/// <summary>
		/// Deletes through DeleteItems with true.
		/// </summary>
		private void ui_buttonAllDelete_Click(object sender, RoutedEventArgs e)
		{
            DeleteItems(true);
        }



        /// <summary>
        /// Per-item delete button: it removes the single MediaElementViewModel bound to the button.
        /// </summary>
        private void ui_buttonDelete_Click(object sender, RoutedEventArgs e)
        {
			if (sender is FrameworkElement)
			{
				if ((sender as FrameworkElement).DataContext != null)
				{
					if ((sender as FrameworkElement).DataContext is MediaElementViewModel)
					{
						MediaElementViewModel dataContext = (sender as FrameworkElement).DataContext as MediaElementViewModel;
						ArrayList items = new ArrayList();
						items.Add(dataContext);            
						// The selected indexes and the item's position are captured before
						// removal, while the item is still in Items and IndexOf can find it.
						indexList = GetSelectedIndex(this.ui_lvContentsList.SelectedItems, this.ui_lvContentsList.Items);
						deletedIndex = this.ui_lvContentsList.Items.IndexOf(dataContext);

						// Removal is delegated to the singleton's list view model, which receives
						// a one-element list.
						ContentsMainViewModel.Instance.ContentListVM.MediaListVM.RemoveSelectedContents(items);
					}
				}
			}
        }

        #endregion

        /// <summary>
        /// Position of the last item removed through its delete button; -1 means none has been
        /// recorded.
        /// </summary>
        int deletedIndex = -1;
        /// <summary>
        /// Starts at -1, used in the same way as deletedIndex.
        /// </summary>
        int movedIndex = -1;

		private bool _isRemoveSelectedItem;

		#region - Thumbnail Size Slider
		/// <summary>
		/// Jumps the thumbnail slider to its minimum; the comparison skips the assignment when it
		/// is already there.
		/// </summary>
		private void ui_repeatButtonminimum_Click(object sender, RoutedEventArgs e)
		{
			if (ui_sliderThumbnailSize.Value != ui_sliderThumbnailSize.Minimum)
			{
				ui_sliderThumbnailSize.Value = ui_sliderThumbnailSize.Minimum;
			}
		}

		/// <summary>
		/// Jumps the thumbnail slider to its maximum, with the same already-there check.
		/// </summary>
		private void ui_repeatButtonmaximum_Click(object sender, RoutedEventArgs e)
		{
			if (ui_sliderThumbnailSize.Value != ui_sliderThumbnailSize.Maximum)
			{
				ui_sliderThumbnailSize.Value = ui_sliderThumbnailSize.Maximum;
			}
		}
		#endregion

	}
}
