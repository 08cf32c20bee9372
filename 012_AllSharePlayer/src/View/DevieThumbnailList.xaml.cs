/*
 * Hosts a horizontally scrolling ListBox of device thumbnails, keeps its items in step with the
 * device view model's DMR_LIST, and animates a selector panel to whichever thumbnail is selected.
 * Paging buttons and small corrective moves scroll the list by animating ScrollOffsetProperty on
 * the inner ScrollViewer, and each scroll ends in SelectAreaCheck, which sets a MOVEMODE value on
 * each paging button's DataContext. Selection changes go down one of two paths: an immediate one
 * when the language is Arabic or the screen-animation setting is off, and an animated one that
 * positions the storyboard keyframes from on-screen coordinates. The fields newIndex, oldIndex,
 * xPosition, selectedReflash and IsDeviceRemove carry state between these handlers and the
 * device-refresh events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.Specialized;
using AllShareCore.Models;
using UI.ViewUtil;
using AllSharePlayer.PlayerViewModels;
using AllSharePlayer.PlayerUserControls;
using System.Runtime.CompilerServices;
using System.Windows.Media.Effects;
using System.Diagnostics;
using AllShareDLNADmrStack.ControlPoint;

using System.Windows.Interop;
using AllShareCore.Commands;
using AllSharePlayer.Language;
using Primitives = System.Windows.Controls.Primitives;

namespace AllSharePlayer.View
{
    /// <summary>
    /// DevieThumbnailList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DeviceThumbnailList : UserControl
    {
        /// <summary>
        /// Index of the currently selected thumbnail; oldIndex holds the one before it. Both start
        /// at -1 for no selection and are reset to 0 when a device refresh begins.
        /// </summary>
        public int newIndex = -1;
        public int oldIndex = -1;

        /// <summary>
        /// Backing delegates for DeviceSelectEvent and DeviceMoveEvent. Their add and remove
        /// accessors are marked Synchronized, so they lock on this instance while subscribing.
        /// </summary>
        private DeviceSelectDelegate deviceSelectHandler;
        private DeviceMoveDelegate deviceMoveHandler;

        /// <summary>
        /// Selector position relative to the list box, already shifted 28 units left of the item.
        /// It is used as the last known position when the next selection is animated.
        /// </summary>
        private double xPosition;
        /// <summary>
        /// Stays false until the first selection in the animated path. That selection collapses the
        /// selector instead of sliding it.
        /// </summary>
        private bool isLoaded;

        public event DeviceSelectDelegate DeviceSelectEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                deviceSelectHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                deviceSelectHandler -= value;
            }
        }

        public event DeviceMoveDelegate DeviceMoveEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                deviceMoveHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                deviceMoveHandler -= value;
            }
        }

        public delegate void DeviceSelectDelegate(object sender, EventArgs e);
        public delegate void DeviceMoveDelegate(object sender, EventArgs e);
        /// <summary>
        /// The callback below scrolls only when this property is set on a ScrollViewer, as the
        /// animations here do on ui_panelScrollViewer. Setting this wrapper on the control itself
        /// does not scroll anything.
        /// </summary>
        public double ScrollOffset
        {
            get { return (double)GetValue(ScrollOffsetProperty); }
            set 
            {
                SetValue(ScrollOffsetProperty, value); 
            }
        }

        public Primitives.RepeatButton ui_buttonDeviceLeft;
        public Primitives.RepeatButton ui_buttonDeviceRight;

        ScrollViewer ui_panelScrollViewer;
        Primitives.ScrollBar scBar;

        // Using a DependencyProperty as the backing store for ScrollOffset.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ScrollOffsetProperty =
            DependencyProperty.Register("ScrollOffset", typeof(double), typeof(ScrollViewer), new
            FrameworkPropertyMetadata((double)0.0, new PropertyChangedCallback(OnScrollOffsetChanged)));

        /// <summary>
        /// ScrollViewer.HorizontalOffset is read-only, so a DoubleAnimation cannot drive it.
        /// Animating this property instead makes each animated value pass through here into
        /// ScrollToHorizontalOffset.
        /// </summary>
        private static void OnScrollOffsetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ScrollViewer scrollViewer = obj as ScrollViewer;

            if (scrollViewer != null)
            {
                double newOffset = Convert.ToDouble(args.NewValue);
                scrollViewer.ScrollToHorizontalOffset(newOffset);
            }
        }

        /// <summary>
        /// Template parts such as the paging buttons and scroll bar do not exist yet during
        /// construction. They are looked up later, in the Loaded handler.
        /// </summary>
        public DeviceThumbnailList()
        {
            InitializeComponent();
            ui_listboxDeviceThumbnail.SelectionChanged += new SelectionChangedEventHandler(ui_listboxDeviceThumbnail_SelectionChanged);

            this.Loaded += new RoutedEventHandler(DeviceThumbnailList_Loaded);
            
            
        }

        /// <summary>
        /// Finds the template parts and wires up scrolling, refresh and collection-change handlers.
        /// Every later handler that touches scBar or ui_panelScrollViewer depends on this having
        /// run.
        /// </summary>
        private void DeviceThumbnailList_Loaded(object sender, RoutedEventArgs e)
        {
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_RefreshDMRList);

            ui_buttonDeviceLeft = Helper.FindVisualChild<Primitives.RepeatButton>(ui_listboxDeviceThumbnail, "ui_buttonDeviceLeft");
            ui_buttonDeviceRight = Helper.FindVisualChild<Primitives.RepeatButton>(ui_listboxDeviceThumbnail, "ui_buttonDeviceRight");
            
            ui_panelScrollViewer = Helper.FindVisualChild<ScrollViewer>(ui_listboxDeviceThumbnail);
            scBar = Helper.FindVisualChild<Primitives.ScrollBar>(ui_panelScrollViewer);

            scBar.SizeChanged += new SizeChangedEventHandler(scBar_SizeChanged);
            scBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(scBar_ValueChanged);

            // The click handlers are attached only when both paging buttons are found in the
            // template.
            if (ui_buttonDeviceLeft != null && ui_buttonDeviceRight != null)
            {
                ui_buttonDeviceLeft.Click += new RoutedEventHandler(ui_buttonDeviceLeft_Click);
                ui_buttonDeviceRight.Click += new RoutedEventHandler(ui_buttonDeviceRight_Click);
            }

            // The same condition chooses the immediate, non-animated selection path in the
            // SelectionChanged handler.
            if (PlayerMainView.IsLanguageArab || !PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck)
            {
                this.ui_panelThumbnailSelector.Visibility = Visibility.Collapsed;
            }
            
            this.ui_buttonReFresh.Click += new RoutedEventHandler(ui_buttonReFresh_Click);

            PlayerMainViewModel.Instance.DeviceListrVM.DevicePrevReflashEvent += new DeviceListViewModel.DeviceAddedRemoveDelegate(DeviceListrVM_DevicePrevReflashEvent);
            PlayerMainViewModel.Instance.DeviceListrVM.DeviceReflashEvent += new DeviceListViewModel.DeviceAddedRemoveDelegate(DeviceListrVM_DeviceReflashEvent);

            PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.CollectionChanged += new NotifyCollectionChangedEventHandler(DMR_LIST_CollectionChanged);
        }


        /// <summary>
        /// Mirrors DMR_LIST into ListBox.Items by hand. Only the first item of each Add or Remove
        /// notification is copied, and any exception is swallowed.
        /// </summary>
        void DMR_LIST_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // A count of 1 means this Add is the first device in the list. Items is
                    // cleared first so that no leftover thumbnails sit beside it.
                    if (PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.Count == 1)
                    {
                        ui_listboxDeviceThumbnail.Items.Clear();
                    }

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
        /// Runs before a device refresh. It resets both indexes to 0 and sets selectedReflash, so
        /// the next animated selection updates the player without sliding. It also empties the main
        /// view's device container, and while that container is empty the SelectionChanged handler
        /// forces the selection back to -1.
        /// </summary>
        void DeviceListrVM_DevicePrevReflashEvent(object sender, PlayerElementModel args)
        {
            newIndex = 0;
            oldIndex = 0;
            selectedReflash = true;

            var parent = UI.ViewUtil.Helper.FindParent(this, typeof(PlayerMainView)) as PlayerMainView;
            if (parent != null)
                parent.uc_DeviceList.ui_panelItemContainer.Children.Clear();
        }

        /// <summary>
        /// Runs once the refresh has finished. Selecting index 0 raises SelectionChanged, which
        /// then consumes the selectedReflash flag.
        /// </summary>
        void DeviceListrVM_DeviceReflashEvent(object sender, PlayerElementModel args)
        {
            ui_listboxDeviceThumbnail.SelectedIndex = 0;
        }
        public bool selectedReflash = false;
        private void ui_buttonReFresh_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// When true, the animated selection path skips story.Begin().
        /// </summary>
        public bool IsDeviceRemove = false;
        /// <summary>
        /// UpdateLayout is called first so that Maximum and ScrollableWidth reflect the new size
        /// before the button states are recomputed.
        /// </summary>
        public void scBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            scBar.UpdateLayout();
            SelectAreaCheck();
        }

        /// <summary>
        /// Scrolls one viewport to the right, less 4 units, over 0.7 s. For example, with Value 0
        /// and ViewportWidth 600 the target is 596. The animation starts from scBar.Value, which is
        /// taken as the current horizontal offset. SnapshotAndReplace lets a repeated click take
        /// over from a running scroll.
        /// </summary>
        private void ui_buttonDeviceRight_Click(object sender, RoutedEventArgs e)
        {
            double nowValue = scBar.Value;
            double thumbWidth = scBar.Track.ActualWidth / scBar.Track.Thumb.ActualWidth;
            double viewportWidth = ui_panelScrollViewer.ViewportWidth;

            VirtualizingStackPanel virtualizing = Helper.FindVisualChild<VirtualizingStackPanel>(ui_panelScrollViewer);

            DoubleAnimation animation = new DoubleAnimation(scBar.Value, (scBar.Value + ui_panelScrollViewer.ViewportWidth - 4), TimeSpan.FromSeconds(0.7));
            animation.Completed += new EventHandler(scrollAnimation_Completed);

            ui_panelScrollViewer.BeginAnimation(ScrollOffsetProperty, animation, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// Mirror of the right button: the target is Value minus the viewport plus 4. For example,
        /// Value 596 and ViewportWidth 600 give 0.
        /// </summary>
        private void ui_buttonDeviceLeft_Click(object sender, RoutedEventArgs e)
        {
            double nowValue = scBar.Value;
            double thumbWidth = scBar.Track.ActualWidth / scBar.Track.Thumb.ActualWidth;
            double viewportWidth = ui_panelScrollViewer.ViewportWidth;

            VirtualizingStackPanel virtualizing = Helper.FindVisualChild<VirtualizingStackPanel>(ui_panelScrollViewer);

            DoubleAnimation animation = new DoubleAnimation(scBar.Value, scBar.Value - ui_panelScrollViewer.ViewportWidth + 4, TimeSpan.FromSeconds(0.7));
            animation.Completed += new EventHandler(scrollAnimation_Completed);
            ui_panelScrollViewer.BeginAnimation(ScrollOffsetProperty, animation, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// The sender is the clock created from the animation. Once the scroll settles, the
        /// paging-button states are refreshed.
        /// </summary>
        private void scrollAnimation_Completed(object sender, EventArgs e)
        {
            (sender as AnimationClock).Completed -= new EventHandler(scrollAnimation_Completed);
            SelectAreaCheck();
        }

        /// <summary>
        /// Scrolls by a relative amount: positive values move right and negative values move left.
        /// CheckSCrollMovePosition uses it to bring the selected thumbnail back into view.
        /// </summary>
        public void SmallMoveAnimation(double value)
        {
            DoubleAnimation animation = new DoubleAnimation(scBar.Value, scBar.Value + value, TimeSpan.FromSeconds(0.7));
            animation.Completed += new EventHandler(SmallMoveAnimation_Complated);
            ui_panelScrollViewer.BeginAnimation(ScrollOffsetProperty, animation, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// After the move, xPosition is rebuilt from the selected item's new list-relative X minus
        /// 28. For example, an item at X 200 gives 172, so the next selector slide starts from
        /// where the item now sits.
        /// </summary>
        private void SmallMoveAnimation_Complated(object sender, EventArgs e)
        {
            (sender as AnimationClock).Completed -= new EventHandler(SmallMoveAnimation_Complated);
            FrameworkElement targetItem = ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(ui_listboxDeviceThumbnail.SelectedIndex) as FrameworkElement;
            Point itemPoint = Helper.AbsolutePosition(ui_listboxDeviceThumbnail, targetItem);
            xPosition = itemPoint.X - 28;
        }

        /// <summary>
        /// A scroll bar value change covers manual scrolling and every animated offset step, so the
        /// button states follow the list continuously.
        /// </summary>
        private void scBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SelectAreaCheck();
        }

        /// <summary>
        /// 리스트 스크롤바 버튼이 눌리거나 animation 종료될때 버튼의 Enable 상태를 체크한다.
        /// </summary>
        public void SelectAreaCheck()
        {
            // A Maximum of 0 means there is nothing to scroll. The left button gets ShowButton and
            // the right button gets NoneButton regardless of the selection.
            if (scBar.Maximum == 0)
            {
                ui_buttonDeviceLeft.DataContext = MOVEMODE.ShowButton;
                ui_buttonDeviceRight.DataContext = MOVEMODE.NoneButton;
                return;
            }

            // The position of the selected thumbnail picks the branch. Within each branch, the
            // offset is compared exactly against 0 and ScrollableWidth to detect the start and end
            // of the list.
            MOVEMODE mode = CheckMode(newIndex);
            //삐져나온 곳이 Right라면
            if (mode == MOVEMODE.OutRight)
            {
                // Selected item past the right edge: the right button shows OutRight unless the
                // list is already at its end, and the left button shows ShowButton only at offset
                // 0.
                if (scBar.Value == 0)
                {
                    ui_buttonDeviceLeft.DataContext = MOVEMODE.ShowButton;
                }
                else
                {
                    ui_buttonDeviceLeft.DataContext = MOVEMODE.None;
                }

                if (scBar.Value == ui_panelScrollViewer.ScrollableWidth)
                {
                    ui_buttonDeviceRight.DataContext = MOVEMODE.NoneButton;
                }
                else
                {
                    ui_buttonDeviceRight.DataContext = MOVEMODE.OutRight;
                }
                return;
            }
            else if (mode == MOVEMODE.OutLeft)
            {
                // Selected item past the left edge: the left button always shows OutLeft, and the
                // right button shows NoneButton only at the end of the list.
                if (scBar.Value == ui_panelScrollViewer.ScrollableWidth)
                {
                    ui_buttonDeviceRight.DataContext = MOVEMODE.NoneButton;
                }
                else
                {
                    ui_buttonDeviceRight.DataContext = MOVEMODE.None;
                }

                ui_buttonDeviceLeft.DataContext = MOVEMODE.OutLeft;
                return;
            }
            else
            {
                // Selected item fully visible: offset 0 gives left ShowButton and right None, the
                // end of the list gives right NoneButton and left None, and anywhere in between
                // gives both None.
                if (scBar.Value == 0)
                {
                    ui_buttonDeviceLeft.DataContext = MOVEMODE.ShowButton;
                    ui_buttonDeviceRight.DataContext = MOVEMODE.None;
                }
                else if (scBar.Value == ui_panelScrollViewer.ScrollableWidth)
                {
                    ui_buttonDeviceRight.DataContext = MOVEMODE.NoneButton;
                    ui_buttonDeviceLeft.DataContext = MOVEMODE.None;
                }
                else
                {
                    ui_buttonDeviceRight.DataContext = MOVEMODE.None;
                    ui_buttonDeviceLeft.DataContext = MOVEMODE.None;
                }
                return;
            }
            
        }

        /// <summary>
        /// 해당 Index의 아이템이 선택 영역 자체를 벗어나는지를 Check한다.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public MOVEMODE CheckMode(int index)
        {
            // The container is null when the index is -1 or no container has been generated for
            // it. In that case the result is None.
            FrameworkElement targetItem = ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
            if (targetItem == null)
                return MOVEMODE.None;
            // Both points are measured in main-window coordinates so the item and the list box can
            // be compared directly.
            Point itemPoint = Helper.AbsolutePosition(Application.Current.MainWindow, targetItem);
            Point scollerPoint = Helper.AbsolutePosition(Application.Current.MainWindow, ui_listboxDeviceThumbnail);

            //앞부분에 Device정보를 보여주는 부분과 뒷부분에 Right 버튼이 존재하기 때문에 부분을 나누어서 체크한다.
            if (itemPoint.X + targetItem.ActualWidth > scollerPoint.X + ui_listboxDeviceThumbnail.ActualWidth - 25)
                return MOVEMODE.OutRight;
            // An item that starts left of the list box's own left edge is OutLeft.
            if (itemPoint.X < scollerPoint.X)
                return MOVEMODE.OutLeft;
            return MOVEMODE.None;
        }

        /// <summary>
        /// 해당 아이템이 화면 우측으로 벗어났는지 아닌지를 체크해서 스크롤바의 값을 변경한다.
        /// </summary>
        public void CheckSCrollMovePosition()
        {
            // CheckMode fetches the same container again. That container is needed here for the
            // point arithmetic.
            MOVEMODE mode = CheckMode(newIndex);

            FrameworkElement targetItem = ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(newIndex) as FrameworkElement;

            if (targetItem == null)
                return;
            Point itemPoint = Helper.AbsolutePosition(Application.Current.MainWindow, targetItem);
            Point scollerPoint = Helper.AbsolutePosition(Application.Current.MainWindow, ui_listboxDeviceThumbnail);
            if (mode == MOVEMODE.OutRight)
            {
                //스크롤 바의 UI.ActualWidth가 적용되기 전 값이기 때문에 160이라는 고정값을 넣어준다.
                double value = (itemPoint.X + targetItem.ActualWidth) - (scollerPoint.X + ui_listboxDeviceThumbnail.ActualWidth) + 160;
                // For example, an item ending at 890 with the list ending at 900 gives -10 + 160 =
                // 150, so the list scrolls 150 units to the right.
                SmallMoveAnimation(value);
            }
            else if (mode == MOVEMODE.OutLeft)
            {
                // The window-relative X of the item is used directly. For example, an item at X 40
                // gives a move of -120, which scrolls left.
                SmallMoveAnimation(itemPoint.X - 160);
            }
            
        }

        /// <summary>
        /// Raises DeviceMoveEvent with the current newIndex as the sender and null arguments.
        /// </summary>
        private void animation_Completed(object sender, EventArgs e)
        {
            if (this.deviceMoveHandler != null)
                this.deviceMoveHandler(newIndex, null);
        }

        /// <summary>
        /// Handles every selection change, including the ones this handler makes itself by setting
        /// SelectedIndex. In the animated path, the player is chosen in the view model only through
        /// the selectedReflash branch or after the selector storyboard completes.
        /// </summary>
        public void ui_listboxDeviceThumbnail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PlayerMainView mainView = UI.ViewUtil.Helper.FindByParentType(this, typeof(PlayerMainView)) as PlayerMainView;
            if (mainView != null)
            {
                mainView.uc_PlayList.SelectedPlayer = true;

                // While the main view's device container is empty, for example just after
                // DevicePrevReflashEvent, any selection is undone by resetting it to -1.
                if (mainView.uc_DeviceList.ui_panelItemContainer.Children.Count == 0)
                {
                    ui_listboxDeviceThumbnail.SelectedIndex = -1;
                    return;
                }
            }
            if (PlayerMainView.IsLanguageArab || !PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck)
            {
                ui_panelThumbnailSelector.Visibility = Visibility.Collapsed;
                oldIndex = newIndex;
                // When the selection is cleared, it moves to the entry before the last selected
                // one. For example, newIndex 3 selects 2, and this re-enters this handler. When
                // newIndex is 0 the target is -1, which does not change the selection.
                if (ui_listboxDeviceThumbnail.SelectedIndex == -1)
                {
                    ui_listboxDeviceThumbnail.SelectedIndex = (newIndex - 1);
                    return;
                }
                newIndex = ui_listboxDeviceThumbnail.SelectedIndex;

                DeviceList.IsAnimationing = false;
                this.ui_panelDimLayer.Visibility = Visibility.Collapsed;
                // Without animation, the player is selected in the view model and
                // DeviceSelectEvent is raised right away. The event's sender is the boxed selected
                // index.
                PlayerElementViewModel PlayerElementVM = ui_listboxDeviceThumbnail.Items[ui_listboxDeviceThumbnail.SelectedIndex] as PlayerElementViewModel;
                if (PlayerElementVM != null)
                    PlayerMainViewModel.Instance.DeviceListrVM.Command_SetSelectedPlayer(PlayerElementVM);
                if (this.deviceSelectHandler != null)
                {
                    this.deviceSelectHandler(ui_listboxDeviceThumbnail.SelectedIndex, null);
                }
                return;
            }
            else
            {
                if (ui_listboxDeviceThumbnail.SelectedIndex == -1)
                    return;
                // The dim layer is shown while the selector is in motion. Only the non-animated
                // path collapses it again.
                DeviceList.IsAnimationing = true;
                this.ui_panelDimLayer.Visibility = Visibility.Visible;
                oldIndex = newIndex;
                newIndex = ui_listboxDeviceThumbnail.SelectedIndex;
                SelectAreaCheck();
                // Forces a layout pass so that the new selection's container and positions are
                // current before they are measured below.
                ui_listboxDeviceThumbnail.UpdateLayout();
                FrameworkElement targetItem = ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(ui_listboxDeviceThumbnail.SelectedIndex) as FrameworkElement;
                
                // Exceptions from DeviceSelectEvent subscribers are logged so that the selector
                // animation below still gets positioned and started.
                try
                {
                    if (this.deviceSelectHandler != null)
                    {
                        this.deviceSelectHandler(ui_listboxDeviceThumbnail.SelectedIndex, null);
                    }
                }
                catch (Exception err)
                {
                    FileLogger.Instance.Log(LogLevel.Error, err.StackTrace, err);
                } 

                Storyboard story = this.Resources["Key_StoryboardMoveSelector"] as Storyboard;

                // Removing the handler before adding it keeps at most one Completed subscription
                // on the shared storyboard across repeated selections.
                story.Completed -= new EventHandler(MoveSelector_Completed);
                story.Completed += new EventHandler(MoveSelector_Completed);

                // The new item's position relative to the list box. The selector keyframes use
                // this value minus 28.
                Point tempPoint = Helper.AbsolutePosition(ui_listboxDeviceThumbnail, targetItem);
                if (oldIndex != -1)
                {
                    FrameworkElement oldItem = ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(oldIndex) as FrameworkElement;
                    FrameworkElement newItem = ui_listboxDeviceThumbnail.ItemContainerGenerator.ContainerFromIndex(newIndex) as FrameworkElement;
                    
                    ScrollViewer scrollViewer = Helper.FindVisualChild<ScrollViewer>(ui_listboxDeviceThumbnail);
                    // When the previous item has no container there is nothing to slide from. Only
                    // xPosition is recorded, and the method returns without animating.
                    if (oldItem == null)
                    {
                        xPosition = Helper.AbsolutePosition(ui_listboxDeviceThumbnail, newItem).X;
                        return;
                    }
                    else
                    {
                        Point oldItemPoint = Helper.AbsolutePosition(Application.Current.MainWindow, oldItem);
                        Point newItemPoint = Helper.AbsolutePosition(Application.Current.MainWindow, newItem);
                        Point scollerPoint = Helper.AbsolutePosition(Application.Current.MainWindow, ui_listboxDeviceThumbnail);

                        // When the new item is left of window X 130, or its right edge plus 20
                        // passes the list's right edge, only xPosition is recorded. No slide plays
                        // in that case, and the view model is not updated here.
                        if (newItemPoint.X < 130 || (newItemPoint.X + (newItem.ActualWidth + 20)) > (scollerPoint.X + ui_listboxDeviceThumbnail.ActualWidth))
                        {
                            xPosition = Helper.AbsolutePosition(ui_listboxDeviceThumbnail, newItem).X;
                            return;
                        }
                        else if (oldItemPoint.X < scollerPoint.X)
                        {
                            ((story.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame).Value = -100;
                            ((story.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1] as SplineDoubleKeyFrame).Value = xPosition = tempPoint.X - 28;
                        }
                        else if ((oldItemPoint.X + 50) > (scollerPoint.X + ui_listboxDeviceThumbnail.ActualWidth))
                        {
                            ((story.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame).Value = scollerPoint.X + ui_listboxDeviceThumbnail.ActualWidth;
                            ((story.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1] as SplineDoubleKeyFrame).Value = xPosition = tempPoint.X - 28;
                        }
                        else
                        {
                            // Normal case: the selector slides from the old item's list-relative X
                            // minus 28 to the new item's. For example, an old item at 100 and a
                            // new one at 300 give keyframes 72 and 272.
                            Point moveBeforePoint = new Point(xPosition, 0);
                            if (oldItem != null)
                               moveBeforePoint = Helper.AbsolutePosition(ui_listboxDeviceThumbnail, oldItem);
                            ((story.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame).Value = moveBeforePoint.X - 28;
                            ((story.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1] as SplineDoubleKeyFrame).Value = xPosition = tempPoint.X - 28;
                        }
                    }
                }
                else
                {
                    ((story.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1] as SplineDoubleKeyFrame).Value = xPosition = tempPoint.X - 28;
                }
                // Writes the start keyframe value to the console.
                System.Console.WriteLine(((story.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame).Value);
                // The first selection to reach this point only collapses the selector and sets
                // isLoaded. Later selections either animate or take the refresh shortcut.
                if (!isLoaded)
                {
                    ui_panelThumbnailSelector.Visibility = Visibility.Collapsed;
                    isLoaded = true;
                }
                else
                {
                    // After a refresh, the flag is cleared once and the player is set directly,
                    // without a slide. The early returns above leave the flag set until a
                    // selection gets this far.
                    if (selectedReflash)
                    {
                        selectedReflash = false;
                        PlayerElementViewModel PlayerElementVM = ui_listboxDeviceThumbnail.Items[ui_listboxDeviceThumbnail.SelectedIndex] as PlayerElementViewModel;
                        if (PlayerElementVM != null)
                            PlayerMainViewModel.Instance.DeviceListrVM.Command_SetSelectedPlayer(PlayerElementVM);
                        return;
                    }
                    if (!IsDeviceRemove)
                        story.Begin();
                }
            }

        }

        /// <summary>
        /// Runs when the selector slide finishes. The sender is the storyboard's ClockGroup. If the
        /// selection has been cleared by then, nothing is chosen.
        /// </summary>
        private void MoveSelector_Completed(object sender, EventArgs e)
        {
            (sender as ClockGroup).Completed -= new EventHandler(MoveSelector_Completed);

            if (ui_listboxDeviceThumbnail.SelectedIndex == -1)
                return;

            PlayerElementViewModel PlayerElementVM = ui_listboxDeviceThumbnail.Items[ui_listboxDeviceThumbnail.SelectedIndex] as PlayerElementViewModel;
            if (PlayerElementVM != null)
                PlayerMainViewModel.Instance.DeviceListrVM.Command_SetSelectedPlayer(PlayerElementVM);
        }

        /// <summary>
        /// Switches the main view to the contents manager page after setting contents mode on its
        /// model.
        /// </summary>
        private void ui_buttonContentmanagement_Click(object sender, RoutedEventArgs e)
        {
            ContentsMainModel.Instance.IsContentsMode = true;
            Helper.ChangedVisibleControlFromMainView(PAGETYPE.Contents_Manager_PAGE);
        }

        /// <summary>
        /// Builds the device tooltip, with the friendly name in one TextBlock and the IP address in
        /// another. The children check stops Loaded from adding them a second time. The code
        /// assumes the DataContext is a PlayerElementViewModel.
        /// </summary>
        private void ui_stackPanelDeviceToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            StackPanel panel = sender as StackPanel;

            if (panel == null || panel.Children.Count > 0)
            {
                return;
            }

            TextBlock deviceName = new TextBlock();
            deviceName.Text = (panel.DataContext as PlayerElementViewModel).GetModel.FriendlyName.ToString();
            // The name is forced to left-to-right, while the IP line keeps the inherited flow
            // direction.
            deviceName.FlowDirection = FlowDirection.LeftToRight;
            TextBlock deviceIpAddress = new TextBlock();
            deviceIpAddress.Text = (panel.DataContext as PlayerElementViewModel).GetModel.IPAddress.ToString();

            panel.Children.Add(deviceName);
            panel.Children.Add(deviceIpAddress);
        }

        /// <summary>
        /// PreviewKeyDown tunnels down before the ListBox handles the key. Marking Left and Right
        /// as handled stops the arrow keys from moving the selection, so selection changes come
        /// only from clicks and code.
        /// </summary>
        private void ui_listboxDeviceThumbnail_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
                e.Handled = true;
        }
    }
}
