/*
 * Hosts a horizontal ListBox of device thumbnails that mirrors the device list view model's
 * DMR_LIST, adding and removing one item per collection change. The left and right repeat buttons
 * page the list by animating the ScrollOffset dependency property on the inner ScrollViewer. After
 * each scroll, SelectAreaCheck puts a MOVEMODE value in each button's DataContext. On selection,
 * one path selects the player at once and raises DeviceSelectEvent; the other also runs a selector
 * storyboard and selects the player when it completes. newIndex, oldIndex and xPosition carry the
 * selection and selector position from one selection to the next.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Windows.Media.Animation;
using AllSharePlayer.PlayerViewModels;
using AllShareCore.Commands;
using AllShareCore.Models;
using AllShareCore;
using UI.ViewUtil;

namespace AllSharePlayer.View
{
    /// <summary>
    /// DeviceThumbnailList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DeviceThumbnailList : UserControl
    {

        #region _ Delegate _
        /// <summary>
        /// Both delegate types share one signature; the events below pass the selected index,
        /// boxed, as sender and null as the arguments.
        /// </summary>
        public delegate void DeviceSelectDelegate(object sender, System.EventArgs e);
        public delegate void DeviceMoveDelegate(object sender, System.EventArgs e);
        #endregion

        #region _ Event _

        /// <summary>
        /// Found by name in the ListBox's visual tree during Loaded, so they stay null until the
        /// control has loaded.
        /// </summary>
        public RepeatButton ui_buttonDeviceLeft;
        public RepeatButton ui_buttonDeviceRight;
            

        #region Device Select Event Handling        
        /// <summary>
        /// Backing delegate for DeviceSelectEvent; the Synchronized accessors lock on the instance
        /// while a handler is added or removed.
        /// </summary>
        private DeviceSelectDelegate deviceSelectEvent = null;
        public event DeviceSelectDelegate DeviceSelectEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { deviceSelectEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { deviceSelectEvent -= value; }
        }
        #endregion

        #region Device Move Event Handling
        private DeviceMoveDelegate deviceMoveEvent = null;
        public event DeviceMoveDelegate DeviceMoveEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { deviceMoveEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { deviceMoveEvent -= value; }
        }
        #endregion
        #endregion

        #region _ Attribute _
        /// <summary>
        /// 현재 선택된 인덱스.
        /// </summary>
        public int newIndex = -1;
        /// <summary>
        /// Both indexes start at -1, meaning no earlier selection; while oldIndex is -1, the
        /// selection handler sets only the storyboard's end keyframe.
        /// </summary>
        public int oldIndex = -1;

        /// <summary>
        /// ScrollViewer를 찾아두고 페이지 이동 및 애니매이션 처리에 사용.
        /// </summary>
        private ScrollViewer ui_panelScrollViewer;

        /// <summary>
        /// ScrollBar 값을 변경해서 페이지 이동을 함.
        /// </summary>
        private ScrollBar scBar;
        /// <summary>
        /// Registered with ScrollViewer as owner and animated on ui_panelScrollViewer;
        /// OnScrollOffsetChanged turns each animated value into a horizontal scroll, which a plain
        /// ScrollViewer offset cannot be animated to do.
        /// </summary>
        public static readonly DependencyProperty ScrollOffsetProperty = DependencyProperty.Register("ScrollOffset", typeof(double), typeof(ScrollViewer), new FrameworkPropertyMetadata(0.0, OnScrollOffsetChanged));

        public double ScrollOffset
        {
            get { return (double)GetValue(ScrollOffsetProperty); }
            set { SetValue(ScrollOffsetProperty, value); }
        }


        /// <summary>
        /// When true, the next animated selection selects the player directly and skips the
        /// storyboard; DevicePrevReflashEvent sets it and the selection handler clears it.
        /// </summary>
        public bool selectedReflash;
        /// <summary>
        /// While true, the animated selection path does not start the selector storyboard.
        /// </summary>
        public bool IsDeviceRemove;

        /// <summary>
        /// Selector x position relative to the ListBox, kept as the item's x minus 28, so the next
        /// animation can start from where the last one ended.
        /// </summary>
        private double xPosition;
        /// <summary>
        /// False until the first animated selection; that selection hides the selector and sets
        /// this instead of animating.
        /// </summary>
        private bool isLoaded;
        #endregion

        #region _ Constructor _

        /// <summary>
        /// Template parts such as the buttons and the ScrollViewer are looked up later in Loaded,
        /// because they do not exist until the template is applied.
        /// </summary>
        public DeviceThumbnailList()
        {    
            
            InitializeComponent();
            ui_listboxDeviceThumbnail.SelectionChanged += new SelectionChangedEventHandler(ui_listboxDeviceThumbnail_SelectionChanged);        
            this.Loaded += new RoutedEventHandler(DeviceThumbnailList_Loaded);  
            
           
        }

        /// <summary>
        /// Only a ScrollViewer target is scrolled; the value on any other object is stored and has
        /// no further effect.
        /// </summary>
        private static void OnScrollOffsetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ScrollViewer scrollViewer = obj as ScrollViewer;

            if (scrollViewer != null)
            {
                double newValue = Convert.ToDouble(args.NewValue);
                scrollViewer.ScrollToHorizontalOffset(newValue);
            }
        } 
        #endregion

        #region DeviceThumbnailsLoad
        private void DeviceThumbnailList_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Registers the shared refresh-DMR-list command binding on this control.
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_RefreshDMRList);

            ui_buttonDeviceLeft = Helper.FindVisualChild<RepeatButton>(this.ui_listboxDeviceThumbnail, "ui_buttonDeviceLeft");
            ui_buttonDeviceRight = Helper.FindVisualChild<RepeatButton>(this.ui_listboxDeviceThumbnail, "ui_buttonDeviceRight");

            ui_panelScrollViewer = Helper.FindVisualChild<ScrollViewer>(ui_listboxDeviceThumbnail);
            // Takes the first ScrollBar in the ScrollViewer; its Value and Maximum serve as the
            // scroll position throughout the class, and code below uses it without a null check.
            scBar = Helper.FindVisualChild<ScrollBar>(ui_panelScrollViewer as DependencyObject);

            scBar.SizeChanged += new SizeChangedEventHandler(scBar_SizeChanged);
            scBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(scBar_ValueChanged);

            // Click handlers are attached only when both buttons are found.
            if (ui_buttonDeviceLeft != null && ui_buttonDeviceRight != null)
            {
                this.ui_buttonDeviceLeft.Click += new RoutedEventHandler(ui_buttonDeviceLeft_Click);
                this.ui_buttonDeviceRight.Click += new RoutedEventHandler(ui_buttonDeviceRight_Click);
            }

            // Arabic layout or the animation setting turned off means selection never animates, so
            // the selector overlay is hidden.
            if (PlayerMainView.IsLanguageArab || !PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck)
            {
                ui_panelThumbnailSelector.Visibility = Visibility.Collapsed;
            }
            ui_buttonReFresh.Click += new RoutedEventHandler(ui_buttonReFresh_Click);
            
            PlayerMainViewModel.Instance.DeviceListrVM.DevicePrevReflashEvent += new DeviceListViewModel.DeviceAddedRemoveDelegate(DeviceListrVM_DevicePrevReflashEvent);
            PlayerMainViewModel.Instance.DeviceListrVM.DeviceReflashEvent += new DeviceListViewModel.DeviceAddedRemoveDelegate(DeviceListrVM_DeviceReflashEvent);

            // Keeps the ListBox items in step with DMR_LIST by hand rather than by ItemsSource
            // binding.
            PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.CollectionChanged += new NotifyCollectionChangedEventHandler(DMR_LIST_CollectionChanged);
        }

        void DMR_LIST_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // A count of 1 right after an Add means this is the first device, so anything
                    // left in the ListBox is cleared before it is added.
                    if (PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.Count == 1)
                    {
                        ui_listboxDeviceThumbnail.Items.Clear();
                    }

                    // Only the first new or old item is handled; other entries in a multi-item
                    // change are not copied. Actions other than Add, Remove and Reset leave the
                    // ListBox unchanged, and any exception is swallowed.
                    if (e.NewItems == null || e.NewItems[0] == null)
                        return;
                    PlayerElementViewModel obj = e.NewItems[0] as PlayerElementViewModel;
                    if (obj == null)
                        return;

                    ui_listboxDeviceThumbnail.Items.Add(obj);
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    if (e.OldItems == null || e.OldItems[0] == null)
                        return;
                    PlayerElementViewModel obj = e.OldItems[0] as PlayerElementViewModel;
                    if (obj == null)
                        return;

                    ui_listboxDeviceThumbnail.Items.Remove(obj);
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    ui_listboxDeviceThumbnail.Items.Clear();
                }
            }
            catch (Exception err)
            {
            }
        }

        /// <summary>
        /// Runs before the device list is refreshed: both indexes go to 0 and selectedReflash is
        /// set, so the next animated selection selects the player without animating; the device
        /// list panel in the enclosing PlayerMainView is emptied.
        /// </summary>
        void DeviceListrVM_DevicePrevReflashEvent(object sender, PlayerElementModel args)
        {
            this.newIndex = 0;
            this.oldIndex = 0;
            this.selectedReflash = true;

            var playerMainView = Helper.FindParent(this, typeof(PlayerMainView)) as PlayerMainView;

            if (playerMainView != null)
            {
                playerMainView.uc_DeviceList.ui_panelItemContainer.Children.Clear();
            }
        }

        void DeviceListrVM_DeviceReflashEvent(object sender, PlayerElementModel args)
        {
            // Setting index 0 raises SelectionChanged, which selects the first device through the
            // normal selection path.
            this.ui_listboxDeviceThumbnail.SelectedIndex = 0;
        }

        void ui_buttonReFresh_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }
  
        #endregion

        #region Skip Right
        /// <summary>
        /// A resized scrollbar changes Maximum and ScrollableWidth, so the button modes are
        /// recomputed.
        /// </summary>
        public void scBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.SelectAreaCheck();
        }

        private void ui_buttonDeviceRight_Click(object sender, RoutedEventArgs e)
        {        
            var trackValue = this.scBar.Value;
            double smallChange = this.scBar.Track.ActualWidth / this.scBar.Track.Thumb.ActualWidth;
            double width = this.ui_panelScrollViewer.ViewportWidth;

            var stackPanel = Helper.FindVisualChild<VirtualizingStackPanel>(ui_panelScrollViewer);

            // Pages right by one viewport less 4 pixels over 0.7 s; for example Value 100 and
            // ViewportWidth 500 animate to 596. SnapshotAndReplace starts from the current
            // animated value and replaces any scroll still running.
            DoubleAnimation doubleAni = new DoubleAnimation(this.scBar.Value, this.scBar.Value + this.ui_panelScrollViewer.ViewportWidth - 4, TimeSpan.FromSeconds(0.7));
            doubleAni.Completed += new EventHandler(scrollAnimation_Completed);

            this.ui_panelScrollViewer.BeginAnimation(DeviceThumbnailList.ScrollOffsetProperty, doubleAni, HandoffBehavior.SnapshotAndReplace);
        }
        #endregion

        #region Skip left

       
        private void ui_buttonDeviceLeft_Click(object sender, RoutedEventArgs e)
        {           
            var trackValue = this.scBar.Value;
            double smallChange = this.scBar.Track.ActualWidth / this.scBar.Track.Thumb.ActualWidth;
            double width = this.ui_panelScrollViewer.ViewportWidth;

            var stackPanel = Helper.FindVisualChild<VirtualizingStackPanel>(ui_panelScrollViewer);

            // Mirror of the right page: Value 596 with ViewportWidth 500 animates back to 100.
            DoubleAnimation doubleAni = new DoubleAnimation(this.scBar.Value, this.scBar.Value - this.ui_panelScrollViewer.ViewportWidth + 4, TimeSpan.FromSeconds(0.7));
            doubleAni.Completed += new EventHandler(scrollAnimation_Completed);
            this.ui_panelScrollViewer.BeginAnimation(DeviceThumbnailList.ScrollOffsetProperty, doubleAni, HandoffBehavior.SnapshotAndReplace);
        }
        #endregion

        /// <summary>
        /// The sender is the animation's clock; the handler is detached from it, and the button
        /// modes are rechecked at the final offset.
        /// </summary>
        void scrollAnimation_Completed(object sender, EventArgs e)
        {

            (sender as AnimationClock).Completed -= new EventHandler(scrollAnimation_Completed);

            this.SelectAreaCheck();
        }

        /// <summary>
        /// Scrolls by a relative amount, positive to the right, taking 0.7 s like the page buttons.
        /// </summary>
        public void SmallMoveAnimation(double value)
        {
            DoubleAnimation doubleAni = new DoubleAnimation(this.scBar.Value, this.scBar.Value + value, TimeSpan.FromSeconds(0.7));
            doubleAni.Completed += new EventHandler(SmallMoveAnimation_Complated);

            ui_panelScrollViewer.BeginAnimation(DeviceThumbnailList.ScrollOffsetProperty, doubleAni, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// After the nudge, the selected container's new x relative to the ListBox, minus 28,
        /// becomes xPosition so the selector stays aligned with it.
        /// </summary>
        void SmallMoveAnimation_Complated(object sender, EventArgs e)
        {
            (sender as AnimationClock).Completed -= new EventHandler(SmallMoveAnimation_Complated);

            FrameworkElement fe = this.ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(this.ui_listboxDeviceThumbnail.SelectedIndex) as FrameworkElement;
            Point vectorFrom = Helper.AbsolutePosition(this.ui_listboxDeviceThumbnail, fe);

            this.xPosition = (vectorFrom.X - 28);
        }
        /// <summary>
        /// Every scroll step, including each animation frame, recomputes the button modes.
        /// </summary>
        private void scBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.SelectAreaCheck();
        }
        #region Check Position
        /// <summary>
        /// Assumes Loaded found both buttons and the scrollbar. Maximum 0 means there is nothing to
        /// scroll: the left button gets NONE and the right gets MOVE.
        /// </summary>
        public void SelectAreaCheck()
        {
            if (scBar.Maximum == 0)
            {
                ui_buttonDeviceLeft.DataContext = MOVEMODE.NONE;
                ui_buttonDeviceRight.DataContext = MOVEMODE.MOVE;
                return;
            }

            // The mode depends on where the current selection lies: RIGHT when it is cut off on
            // the right, LEFT when it is cut off on the left.
            var mode = this.CheckMode(newIndex);

            if (mode == MOVEMODE.RIGHT)
            {
                if (scBar.Value == 0)
                    ui_buttonDeviceLeft.DataContext = MOVEMODE.NONE;
                else
                    ui_buttonDeviceLeft.DataContext = MOVEMODE.NORMAL;

                // The right button shows MOVE only when the scroll is at its end (Value equals
                // ScrollableWidth); otherwise it shows RIGHT toward the hidden selection.
                if (scBar.Value == this.ui_panelScrollViewer.ScrollableWidth)
                    ui_buttonDeviceRight.DataContext = MOVEMODE.MOVE;
                else
                    ui_buttonDeviceRight.DataContext = MOVEMODE.RIGHT;
            }
            else if (mode == MOVEMODE.LEFT)
            {
                // With the selection hidden on the left, the left button always gets LEFT; the
                // right button gets MOVE at the end and NORMAL otherwise.
                if (scBar.Value == this.ui_panelScrollViewer.ScrollableWidth)
                    ui_buttonDeviceRight.DataContext = MOVEMODE.MOVE;
                else
                    ui_buttonDeviceRight.DataContext = MOVEMODE.NORMAL;
                
                ui_buttonDeviceLeft.DataContext = MOVEMODE.LEFT;
            }
            else
            {
                // With the selection visible, the edges decide: at offset 0 the left button has
                // nothing to scroll back to, and at the end the right button gets MOVE.
                if (scBar.Value == 0)
                {
                    ui_buttonDeviceLeft.DataContext = MOVEMODE.NONE;
                    ui_buttonDeviceRight.DataContext = MOVEMODE.NORMAL;
                }
                else if (scBar.Value == this.ui_panelScrollViewer.ScrollableWidth)
                {
                    ui_buttonDeviceRight.DataContext = MOVEMODE.MOVE;
                    ui_buttonDeviceLeft.DataContext = MOVEMODE.NORMAL;
                }
                else
                {
                    ui_buttonDeviceRight.DataContext = MOVEMODE.NORMAL;
                    ui_buttonDeviceLeft.DataContext = MOVEMODE.NORMAL;
                }
            }
        }

        /// <summary>
        /// Positions are measured against the main window. A container that has not been generated,
        /// for example a virtualized item or index -1, counts as NORMAL.
        /// </summary>
        public MOVEMODE CheckMode(int index)
        {
            //현재 인덱스..
            FrameworkElement fe = this.ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;            

            if (fe == null)
                return MOVEMODE.NORMAL;

            Point vectorFrom = Helper.AbsolutePosition(Application.Current.MainWindow, fe);
            Point vectorToItemContainer = Helper.AbsolutePosition(Application.Current.MainWindow, ui_listboxDeviceThumbnail);

            // RIGHT when the item's right edge passes the ListBox's right edge less a 25-pixel
            // margin; for example ListBox X 100 and width 800 give a limit of 875, so an item at
            // 850 that is 60 wide (edge 910) is RIGHT.
            if (vectorFrom.X + fe.ActualWidth > vectorToItemContainer.X + (ui_listboxDeviceThumbnail.ActualWidth - 25))
            {
                return MOVEMODE.RIGHT;
            }
            else if (vectorFrom.X < vectorToItemContainer.X)
            {
                return MOVEMODE.LEFT;
            }
            return MOVEMODE.NORMAL;
        }

        /// <summary>
        /// Nudges the scroll so that a partly hidden selected item comes into view, leaving a
        /// 160-pixel margin.
        /// </summary>
        public void CheckSCrollMovePosition()
        {
            var mode = this.CheckMode(newIndex);
            FrameworkElement fe = this.ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(newIndex) as FrameworkElement;            

            if (fe == null)
                return;

            Point vectorFrom = Helper.AbsolutePosition(Application.Current.MainWindow, fe);
            Point vectorToItemContainer = Helper.AbsolutePosition(Application.Current.MainWindow, ui_listboxDeviceThumbnail);

            if (mode == MOVEMODE.RIGHT)
            {
                // Scrolls by the overflow plus 160; an item edge of 950 against a ListBox edge of
                // 900 gives a move of 210.
                double move = vectorFrom.X + fe.ActualWidth - (vectorToItemContainer.X + ui_listboxDeviceThumbnail.ActualWidth) + 160; 
                SmallMoveAnimation(move);
            }
            else if (mode == MOVEMODE.LEFT)
            {
                // Uses the item's window x directly: an item at x 40 gives -120, scrolling back
                // 120 pixels.
                double move = (vectorFrom.X) - 160;
                SmallMoveAnimation(move);
            }
        }

        /// <summary>
        /// Raises DeviceMoveEvent with newIndex as sender.
        /// </summary>
        private void animation_Completed(object sender, EventArgs e)
        {
            if (this.deviceMoveEvent != null)
                deviceMoveEvent(this.newIndex, null);
        }
        #endregion

        #region Device Select Event on SelectionChanged
        public void ui_listboxDeviceThumbnail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {            
            // Any selection change marks the enclosing view's playlist as having a selected
            // player.
            var playerMainView = Helper.FindByParentType(this, typeof(PlayerMainView)) as PlayerMainView;
            if (playerMainView != null)
            {
                playerMainView.uc_PlayList.SelectedPlayer = true;
            }

            PlayerElementViewModel selectedViewModel;

            // Non-animated path, used when the selector overlay is hidden: the selection is
            // applied at once and no storyboard runs.
            if (PlayerMainView.IsLanguageArab || !PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck)
            {
                oldIndex = newIndex;
                // No selection, as after the selected item is removed, moves the selection to the
                // item before the last one; setting SelectedIndex raises this handler again.
                if (ui_listboxDeviceThumbnail.SelectedIndex == -1)
                {
                    ui_listboxDeviceThumbnail.SelectedIndex = newIndex - 1;
                    return;   
                }
                newIndex = ui_listboxDeviceThumbnail.SelectedIndex;

                // Clears the shared animation flag so the animated path is not blocked later.
                DeviceList.IsAnimationing = false;

                ui_panelDimLayer.Visibility = Visibility.Collapsed;

                selectedViewModel = this.ui_listboxDeviceThumbnail.Items[ui_listboxDeviceThumbnail.SelectedIndex] as PlayerElementViewModel;
                if (selectedViewModel != null)
                {
                    PlayerMainViewModel.Instance.DeviceListrVM.Command_SetSelectedPlayer(selectedViewModel);
                }

                if(this.deviceSelectEvent != null)
                    deviceSelectEvent(this.ui_listboxDeviceThumbnail.SelectedIndex, null);
                
                return;
            }

            // The shared flag drops selection changes while a selector animation is marked as
            // running.
            if (DeviceList.IsAnimationing || ui_listboxDeviceThumbnail.SelectedIndex == -1)
                return;

            DeviceList.IsAnimationing = true;

            ui_panelDimLayer.Visibility = Visibility.Visible;

            oldIndex = newIndex;
            newIndex = ui_listboxDeviceThumbnail.SelectedIndex;

            // newIndex is updated first because SelectAreaCheck reads it.
            this.SelectAreaCheck();

            // Forces layout so that the container positions measured below reflect the current
            // scroll.
            ui_listboxDeviceThumbnail.UpdateLayout();

            FrameworkElement fe = this.ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(ui_listboxDeviceThumbnail.SelectedIndex) as FrameworkElement;

            //컨텐츠 세팅..
            try
            {
                // Subscriber errors are logged so that they cannot stop the selector animation.
                if (this.deviceSelectEvent != null)
                    this.deviceSelectEvent(ui_listboxDeviceThumbnail.SelectedIndex, null);
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, ex.StackTrace, ex); 
            }
            
            var storyboard = this.Resources["Key_StoryboardMoveSelector"] as Storyboard;
            // The storyboard is a shared resource, so any earlier handler is removed before one is
            // added on every animated selection. MoveSelector_Completed removes it from the clock group that fired it.
            storyboard.Completed -= new EventHandler(MoveSelector_Completed);
            storyboard.Completed += new EventHandler(MoveSelector_Completed);
            // Relative to the ListBox, unlike the window-based positions used for the visibility
            // checks.
            Point vectorFrom = Helper.AbsolutePosition(this.ui_listboxDeviceThumbnail, fe);
            
            if (oldIndex != -1)
            {
                FrameworkElement feOld = this.ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(oldIndex) as FrameworkElement;
                FrameworkElement feNew = this.ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(newIndex) as FrameworkElement;

                Helper.FindVisualChild<ScrollViewer>(this.ui_listboxDeviceThumbnail);

                if (feOld == null)      // old 번호의 아이템이 화면에 나타나지 않을 경우, old 번호의 아이템을 클릭할 수 없기때문에.
                {
                    this.xPosition = Helper.AbsolutePosition(ui_listboxDeviceThumbnail, feNew).X;
                    return;
                }

                Point vectorFromOld = Helper.AbsolutePosition(Application.Current.MainWindow, feOld);
                Point vectorFromNew = Helper.AbsolutePosition(Application.Current.MainWindow, feNew);
                Point vectorToItemContainer = Helper.AbsolutePosition(Application.Current.MainWindow, this.ui_listboxDeviceThumbnail);
                // The new item is too close to either edge (window x under 130, or right edge plus
                // 20 past the ListBox), so only xPosition is updated and the storyboard is not
                // run.
                if (vectorFromNew.X < 130 || vectorFromNew.X + feNew.ActualWidth + 20 > vectorToItemContainer.X + this.ui_listboxDeviceThumbnail.ActualWidth)  // 해당 아이템을 클릭할 수 없기 때문에
                {
                    this.xPosition = Helper.AbsolutePosition(this.ui_listboxDeviceThumbnail, feNew).X;
                    return;
                }

                // The start keyframe depends on where the old item was: hidden on the left starts
                // the selector at -100, past the right edge starts it at the ListBox's right edge,
                // and otherwise it starts from the last xPosition. The end keyframe is always the
                // new item's x minus 28, also stored in xPosition.
                if (vectorFromOld.X < vectorToItemContainer.X)
                {
                    (((storyboard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame)).Value = -100;
                    (((storyboard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1] as SplineDoubleKeyFrame)).Value = this.xPosition = vectorFrom.X - 28;
                }
                else if (vectorFromOld.X + 50 > vectorToItemContainer.X + this.ui_listboxDeviceThumbnail.ActualWidth)
                {
                    (((storyboard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame)).Value = vectorToItemContainer.X + this.ui_listboxDeviceThumbnail.ActualWidth;
                    (((storyboard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1] as SplineDoubleKeyFrame)).Value = this.xPosition = vectorFrom.X - 28;
                }
                else
                {
                    (((storyboard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame)).Value = this.xPosition;
                    (((storyboard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1] as SplineDoubleKeyFrame)).Value = this.xPosition = vectorFrom.X - 28;
                }
            }
            else
            {
                (((storyboard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1] as SplineDoubleKeyFrame)).Value = xPosition = vectorFrom.X - 28;
            }

            // Writes the chosen start keyframe value to the console.
            Console.WriteLine((((storyboard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame)).Value);

            // The first animated selection only hides the selector and records that it happened;
            // no storyboard runs.
            if (!this.isLoaded)
            {
                ui_panelThumbnailSelector.Visibility = Visibility.Collapsed;
                this.isLoaded = true;

                return;
            }

            PlayerElementViewModel psv;
            // After a refresh, the player is selected directly and the flag is cleared; otherwise
            // the storyboard runs, unless a device removal is in progress, and selection happens
            // in MoveSelector_Completed.
            if(this.selectedReflash)
            {
                selectedReflash = false;
                psv = this.ui_listboxDeviceThumbnail.Items[ui_listboxDeviceThumbnail.SelectedIndex] as PlayerElementViewModel;
                if (psv != null)
                {
                    PlayerMainViewModel.Instance.DeviceListrVM.Command_SetSelectedPlayer(psv);
                }
            }
            else if (!this.IsDeviceRemove)
                storyboard.Begin();
        }
        
        /// <summary>
        /// The sender is the storyboard's clock group; the handler is detached from it, and the
        /// selected player is set only if something is still selected.
        /// </summary>
        private void MoveSelector_Completed(object sender, EventArgs e)
        {           
            (sender as ClockGroup).Completed -= new EventHandler(MoveSelector_Completed);
            if (ui_listboxDeviceThumbnail.SelectedIndex == -1)
                return;

            var psv = this.ui_listboxDeviceThumbnail.Items[ui_listboxDeviceThumbnail.SelectedIndex] as PlayerElementViewModel;
            if (psv != null)
            {
                PlayerMainViewModel.Instance.DeviceListrVM.Command_SetSelectedPlayer(psv);
            }
        }
        #endregion

        #region Event Bindings
        /// <summary>
        /// Switches the main view to the contents manager page with contents mode turned on.
        /// </summary>
        private void ui_buttonContentmanagement_Click(object sender, RoutedEventArgs e)
        {
            ContentsMainModel.Instance.IsContentsMode = true;
            Helper.ChangedVisibleControlFromMainView(PAGETYPE.CONTENTSMANAGER);
        }

        private void ui_stackPanelDeviceToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            StackPanel sp = sender as StackPanel;

            // Loaded can fire more than once; the child count check builds the tooltip content
            // only the first time. The DataContext is taken to be a PlayerElementViewModel.
            if (sp == null || sp.Children.Count > 0)
                return;

            TextBlock tbName = new TextBlock();
            tbName.Text = (sp.DataContext as PlayerElementViewModel).GetModel.FriendlyName.ToString();
            // The device name is forced left-to-right, so it is not mirrored in a right-to-left
            // layout.
            tbName.FlowDirection = FlowDirection.LeftToRight;
            TextBlock tbIP = new TextBlock();
            tbIP.Text = (sp.DataContext as PlayerElementViewModel).GetModel.IPAddress.ToString();
            sp.Children.Add(tbName);
            sp.Children.Add(tbIP);
        }

        private void ui_listboxDeviceThumbnail_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Left and right arrow keys are consumed, so the keyboard cannot move the selection or
            // scroll the list; only the buttons and clicks can.
            if (e.Key == Key.Left || e.Key == Key.Right)
                e.Handled = true;
        }
        #endregion
    }
}
