/*
 * A WPF user control that lays out one DeviceListItem per entry of the view model's DMR_LIST in
 * ui_panelItemContainer and keeps the selected item centred in the main window by shifting
 * ui_panelTranslateTransform. Selection arrives through SelectedDevice; clicks and SelectDevice
 * only raise DeviceSelectEvent with an index and leave the actual selection to that event's
 * handler. When PlayerMainView.IsLanguageArab is set or IsPlayerScreenAnimationCheck is false,
 * items are resized and recentred at once; otherwise a storyboard chain runs: old item shrinks
 * (oldstart_Completed), panel slides (MovePosition_Animation,
 * Key_StoryboardMovePosition_Completed), new item grows (newstart_Completed), then
 * DeviceListVisibilityEvent fires. The fields oldItem and newItem carry the previous and current
 * selection across every step of that chain. DMR_LIST add, remove and reset notifications are
 * mirrored into the panel only after the first item has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AllSharePlayer.PlayerViewModels;
using AllShareCore.Models.Setting;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using System.Collections.Specialized;

namespace AllSharePlayer.View
{
    public partial class DeviceList : UserControl
    {
        public delegate void wavesAnimationDelegate(object sender, EventArgs e);

        public delegate void DeviceSelectDelegate(object sender, EventArgs e);

        public delegate void DeviceItemLoadedDelegate(object sender, EventArgs e);

        public delegate void DeviceListVisibilityDelegate(object sender, EventArgs e);

        /// <summary>
        /// Raised when the panel slide finishes, just before the new item starts growing.
        /// </summary>
        public event wavesAnimationDelegate wavesAnimationEvent;

        /// <summary>
        /// Raised when a previous selection exists and its shrink animation is about to start.
        /// </summary>
        public event wavesAnimationDelegate wavesAnimationHideEvent;

        /// <summary>
        /// Raised with the target item's panel index boxed in the sender argument and null event
        /// args; used by clicks, SelectDevice and removal of the selected device.
        /// </summary>
        public event DeviceSelectDelegate DeviceSelectEvent;

        /// <summary>
        /// Raised once, with null arguments, when the first item built by InitDeviceListItem has
        /// loaded.
        /// </summary>
        public event DeviceItemLoadedDelegate DeviceItemLoadedEvent;

        /// <summary>
        /// Raised at the very end of the animated selection chain with the new item's panel index
        /// as sender.
        /// </summary>
        public event DeviceListVisibilityDelegate DeviceListVisibilityEvent;

        /// <summary>
        /// Item selected before the latest SelectedDevice call; it is shrunk back to
        /// UI.ViewUtil.DeviceListItemSize.
        /// </summary>
        private FrameworkElement oldItem;

        /// <summary>
        /// Currently selected item; null before the first selection and after a Reset, in which
        /// case every IndexOf(newItem) below yields -1.
        /// </summary>
        private FrameworkElement newItem;

        //플레이중인 컨테츠의 크기
        public static DependencyProperty PlayContentWidthProperty =
            DependencyProperty.Register("PlayContentWidth", typeof(double), typeof(DeviceList), new PropertyMetadata(OnPlayContentWidthChanged));


        //플레이중인 컨텐츠의 크기
        public static DependencyProperty PlayContentHeightProperty =
            DependencyProperty.Register("PlayContentHeight", typeof(double), typeof(DeviceList), new PropertyMetadata(OnPlayContentHeightChanged));

        /// <summary>
        /// Setting this resizes the current selection's width at once through
        /// OnPlayContentWidthChanged; it is also applied in newstart_Completed.
        /// </summary>
        public double PlayContentWidth
        {
            get { return (double)GetValue(PlayContentWidthProperty); }
            set { SetValue(PlayContentWidthProperty, value); }
        }

        /// <summary>
        /// Its change callback does nothing, so the height only reaches the selected item in
        /// newstart_Completed.
        /// </summary>
        public double PlayContentHeight
        {
            get { return (double)GetValue(PlayContentHeightProperty); }
            set { SetValue(PlayContentHeightProperty, value); }
        }

        /// <summary>
        /// 디바이스 리스트의 애니메이션이 실행중인지의 상태
        /// </summary>
        private static bool isAnimationing;

        /// <summary>
        /// Static, so shared by all instances; the setter always keeps
        /// ReverseAnimation.Instance.IsReverseAnimation the negation of this flag.
        /// </summary>
        public static bool IsAnimationing
        {
            get { return isAnimationing; }
            set
            {
                isAnimationing = value;
                ReverseAnimation.Instance.IsReverseAnimation = isAnimationing ? false : true;
            }
        }

        /// <summary>
        /// Makes only the first item built by InitDeviceListItem get IsUserUpdated and the Loaded
        /// hook; it is never reset, so later calls don't hook again.
        /// </summary>
        public bool firstLoaded = false;

        /// <summary>
        /// Size a selected item grows to in the animated path and shrinks from when deselected; set
        /// through SetSize.
        /// </summary>
        public double imageWidth;

        public double imageHeight;


        /// <summary>
        /// PreviewMouseLeftButtonDown tunnels, so this control sees clicks before the child items
        /// can handle them.
        /// </summary>
        public DeviceList()
        {
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(DeviceList_Loaded);
            this.PreviewMouseLeftButtonDown += DeviceList_MouseLeftButtonDown;
        }

        /// <summary>
        /// Only stores the size; existing items are unchanged until the next selection or animation
        /// uses these fields.
        /// </summary>
        public void SetSize(double width, double height)
        {
            imageWidth = width;
            imageHeight = height;
        }

        /// <summary>
        /// 디바이스 발견,해제시 이벤트
        /// </summary>
        private void DMR_LIST_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The parent screen is looked up on every change; outside a PlayerMainView the change
            // is ignored.
            PlayerMainView playerMainView = UI.ViewUtil.Helper.FindParent(this, typeof(PlayerMainView)) as PlayerMainView;
            // Without a PlayerMainView ancestor nothing is mirrored, not even the flag reset at
            // the end.
            if (playerMainView == null)
            {
                return;
            }
            // Runs on every change action, before the panel is updated.
            playerMainView.uc_DeviceThumbNailList.SelectAreaCheck();
            // Only Add, Remove and Reset are handled; Replace and Move fall through to the flag
            // reset at the end of the method.
            if (e.Action == NotifyCollectionChangedAction.Add)//Device발견이벤트
            {
                // Only NewItems[0] is turned into an item, so a multi-item Add adds just one
                // child, appended at the end of the panel.
                DeviceListItem deviceListItem = new DeviceListItem();

                deviceListItem.DataContext = e.NewItems[0];
                deviceListItem.ui_panelModleName.Visibility = System.Windows.Visibility.Visible;

                ui_panelItemContainer.Children.Add(deviceListItem);
                // The new item starts shifted 30 units to the side in its own transform.
                deviceListItem.ui_transform.X = 30;

                int CurrentPlayerIndex = ui_panelItemContainer.Children.IndexOf(newItem);

                // Non-animated path: the panel is recentred directly and the method returns
                // without starting any storyboard.
                if (PlayerMainView.IsLanguageArab || AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck == false)
                {
                    // The first child is used as the reference when selectedReflash is set; a
                    // non-DeviceListItem first child aborts the handler.
                    DeviceListItem deviceItem = ui_panelItemContainer.Children[0] as DeviceListItem;

                    if (deviceItem == null)
                        return;

                    //selected된 디바이스가 없을때
                    Point deviceListItemPosition = new Point();
                    // selectedReflash chooses the reference item: the first child when set,
                    // otherwise the current selection newItem.
                    if (playerMainView.uc_DeviceThumbNailList.selectedReflash)
                    {
                        deviceListItemPosition = UI.ViewUtil.Helper.AbsolutePosition(Application.Current.MainWindow, deviceItem);
                    }
                    else
                    {
                        deviceListItemPosition = UI.ViewUtil.Helper.AbsolutePosition(Application.Current.MainWindow, newItem);
                    }

                    double deviceWidth = (playerMainView.uc_DeviceThumbNailList.selectedReflash ? deviceItem : newItem).ActualWidth / 2;
                    Window mainWindow = Application.Current.MainWindow;

                    if (mainWindow == null)
                        return;

                    double mainWindowWidth = mainWindow.ActualWidth / 2;


                    // Distance that moves the reference item's centre to the window centre; e.g.
                    // window width 1200 (half 600), item at X 400 with width 100 (half 50): 600 -
                    // 450 = 150, and the panel shifts by 150 plus a fixed 66.
                    double resultValue = mainWindowWidth - (deviceWidth + deviceListItemPosition.X);
                    ui_panelTranslateTransform.X = ui_panelTranslateTransform.X + resultValue + 66;


                    // Handles the pending refresh: selects thumbnail 0, replays the first item's
                    // visibility storyboard, hides that item and clears the flag so the next Add
                    // skips this.
                    if (playerMainView.uc_DeviceThumbNailList.selectedReflash)
                    {
                        playerMainView.uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex = 0;
                        Storyboard storyboardAddVisible = deviceItem.Resources["key_storyboardVisibility"] as Storyboard;

                        if (storyboardAddVisible == null)
                            return;

                        storyboardAddVisible.Begin(deviceItem);
                        // Clearing the animation on Visibility lets the local value assigned next
                        // take effect instead of the animated value.
                        deviceItem.BeginAnimation(Grid.VisibilityProperty, null);
                        deviceItem.Visibility = Visibility.Hidden;
                        playerMainView.uc_DeviceThumbNailList.selectedReflash = false;
                    }
                    return;
                }

                // Animated path: the move keyframe's time is set to 0 and its target raised by 64,
                // so the panel jumps by one slot immediately; the value accumulates across adds.
                Storyboard storyboardMoveAnimation = this.Resources["Key_StoryboardMovePosition"] as Storyboard;

                if (storyboardMoveAnimation == null)
                    return;

                DoubleAnimationUsingKeyFrames d = storyboardMoveAnimation.Children[0] as DoubleAnimationUsingKeyFrames;

                if (d == null)
                    return;

                SplineDoubleKeyFrame s = d.KeyFrames[0] as SplineDoubleKeyFrame;

                if (s == null)
                    return;

                s.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
                s.Value = s.Value + 64;
                storyboardMoveAnimation.Begin();

                // The "item added" highlight on the thumbnail list's Bg grid plays only when the
                // right button's DataContext equals MOVEMODE.NONE.
                if (playerMainView.uc_DeviceThumbNailList.ui_buttonDeviceRight.DataContext.Equals(UI.ViewUtil.MOVEMODE.NONE))
                {
                    Grid bg = UI.ViewUtil.Helper.FindVisualChild<Grid>(playerMainView.uc_DeviceThumbNailList.ui_listboxDeviceThumbnail, "Bg");
                    Storyboard seletedbackground = bg.Resources["Key_StoryboardDeviceItemAdded"] as Storyboard;

                    if (seletedbackground != null)
                    {
                        seletedbackground.Begin();
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)//Device해체이벤트
            {
                // Flag stays true while the removal is applied and is cleared at the end of the
                // method.
                playerMainView.uc_DeviceThumbNailList.IsDeviceRemove = true;
                Storyboard storyboardMoveAnimation = this.Resources["Key_StoryboardMovePosition"] as Storyboard;

                // Position of the selection relative to the removed index picks the branch; with
                // no selection (-1) the "less than" branch always runs.
                int selectedIndex = ui_panelItemContainer.Children.IndexOf(newItem);
                // Removed item lies before the selection: the move target is raised by 64 before
                // the child is removed; the keyframe time is left as last set.
                if (selectedIndex > e.OldStartingIndex)
                {
                    (((storyboardMoveAnimation.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame)).Value = ((storyboardMoveAnimation.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame).Value + 64;
                    storyboardMoveAnimation.Begin();
                    ui_panelItemContainer.Children.RemoveAt(e.OldStartingIndex);
                }
                else if (selectedIndex < e.OldStartingIndex)
                {
                    (((storyboardMoveAnimation.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame)).Value = ((storyboardMoveAnimation.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as SplineDoubleKeyFrame).Value - 64;
                    storyboardMoveAnimation.Begin();
                    ui_panelItemContainer.Children.RemoveAt(e.OldStartingIndex);
                }
                else
                {
                    // The removed item is the selected one: the previous neighbour is preferred,
                    // else the next one; with neither, selectDevice stays null.
                    FrameworkElement selectDevice = null;

                    if (selectedIndex - 1 >= 0)
                    {
                        selectDevice = ui_panelItemContainer.Children[ui_panelItemContainer.Children.IndexOf(newItem) - 1] as FrameworkElement;
                    }
                    else if (selectedIndex + 1 < ui_panelItemContainer.Children.Count)
                    {
                        selectDevice = ui_panelItemContainer.Children[ui_panelItemContainer.Children.IndexOf(newItem) + 1] as FrameworkElement;
                    }

                    // The index is taken before the removal, so it counts the removed item too;
                    // e.g. selected 0 removed with three items passes 1, which becomes 0 after
                    // RemoveAt.
                    DeviceSelectEvent(ui_panelItemContainer.Children.IndexOf(selectDevice), null);
                    ui_panelItemContainer.Children.RemoveAt(e.OldStartingIndex);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset drops every child and both remembered selections, so the next selection
                // starts the chain without an old item.
                ui_panelItemContainer.Children.Clear();
                oldItem = null;
                newItem = null;
            }
            // Reached after every branch except the early returns above.
            playerMainView.uc_DeviceThumbNailList.IsDeviceRemove = false;
        }

        private void Key_StoryboardMovePosition_Completed1(object sender, EventArgs e)
        {
            if (!(sender is ClockGroup))
                return;
            (sender as ClockGroup).Completed -= new EventHandler(Key_StoryboardMovePosition_Completed1);
            newItem.Width = imageWidth;
            newItem.Height = imageHeight;
        }

        /// <summary>
        /// Builds the items, hides ui_panelBlock when animation is off, then listens for setting
        /// changes.
        /// </summary>
        private void DeviceList_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            InitDeviceListItem();

            if (PlayerMainView.IsLanguageArab || AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck == false)
            {
                ui_panelBlock.Visibility = System.Windows.Visibility.Collapsed;
            }


            SettingInformation settingInfo = (SettingInformation)PlayerMainModel.Instance.SettingInfo;
            // Setting changes are routed to OnPlayerScreenAnimationPropertyChanged, which acts
            // only on IsPlayerScreenAnimationCheck.
            settingInfo.SettingPropertyChanged += new OnPropertyChanged(OnPlayerScreenAnimationPropertyChanged);
        }

        /// <summary>
        /// When animation is turned off (or IsLanguageArab is set), every item replays its
        /// visibility storyboard and is then shown, except the one at the thumbnail list's selected
        /// index, which is hidden; turning animation on does nothing here.
        /// </summary>
        public void OnPlayerScreenAnimationPropertyChanged(object sender, string propertyName)
        {
            if (propertyName == "IsPlayerScreenAnimationCheck")
            {
                if (PlayerMainView.IsLanguageArab || AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck == false)
                {
                    // Indexes panel children with DMR_LIST positions, so it relies on both lists
                    // having the same count and order.
                    for (int i = 0; i < PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.Count; i++)
                    {
                        PlayerMainView playerMainView = UI.ViewUtil.Helper.FindParent(this, typeof(PlayerMainView)) as PlayerMainView;
                        if (playerMainView != null)
                        {
                            DeviceListItem deviceItem = ui_panelItemContainer.Children[i] as DeviceListItem;
                            if (deviceItem != null)
                            {
                                (deviceItem.Resources["key_storyboardVisibility"] as Storyboard).Begin(deviceItem);
                                deviceItem.BeginAnimation(Grid.VisibilityProperty, null);

                                if (i == playerMainView.uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex)
                                {
                                    deviceItem.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    deviceItem.Visibility = Visibility.Visible;
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends one DeviceListItem per DMR_LIST entry, in list order, after any children already
        /// present.
        /// </summary>
        public void InitDeviceListItem()
        {
            foreach (PlayerElementViewModel device in PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST)
            {
                DeviceListItem deviceListItem = new DeviceListItem();
                deviceListItem.DataContext = device;

                // Only the first device gets IsUserUpdated set and the Loaded hook; with an empty
                // DMR_LIST no hook is made at all.
                if (!firstLoaded)
                {
                    device.IsUserUpdated = true;
                    firstLoaded = true;
                    deviceListItem.Loaded += deviceListItem_Loaded;
                }
                ui_panelItemContainer.Children.Add(deviceListItem);
            }
        }

        /// <summary>
        /// Runs once: it detaches itself, then starts mirroring DMR_LIST changes and announces the
        /// load; with an empty list at load time this never happens.
        /// </summary>
        private void deviceListItem_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DeviceListItem).Loaded -= deviceListItem_Loaded;
            PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.CollectionChanged += DMR_LIST_CollectionChanged;
            if (DeviceItemLoadedEvent != null)
            {
                DeviceItemLoadedEvent(null, null);
            }
        }

        /// <summary>
        /// Step after the old item's shrink: its size is pinned to the default item size, then the
        /// panel slide starts.
        /// </summary>
        private void oldstart_Completed(object sender, EventArgs e)
        {
            (sender as ClockGroup).Completed -= new EventHandler(oldstart_Completed);
            oldItem.Width = UI.ViewUtil.DeviceListItemSize.width;
            oldItem.Height = UI.ViewUtil.DeviceListItemSize.height;

            MovePosition_Animation();
        }

        /// <summary>
        /// Finds the DeviceListItem that contains the clicked element; clicks outside any item
        /// raise nothing.
        /// </summary>
        private void DeviceList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is FrameworkElement))
                return;
            FrameworkElement selectDevice = UI.ViewUtil.Helper.FindParent(e.OriginalSource as FrameworkElement, typeof(DeviceListItem));
            if (selectDevice == null)
                return;

            if (DeviceSelectEvent != null)
            {
                DeviceSelectEvent(ui_panelItemContainer.Children.IndexOf(selectDevice), null);
            }
        }

        /// <summary>
        /// Main selection entry; a null argument is ignored. Every item first gets margin 35 and a
        /// transform X of 0.5.
        /// </summary>
        public void SelectedDevice(FrameworkElement selectDevice)
        {
            if (selectDevice == null)
                return;

            foreach (DeviceListItem item in ui_panelItemContainer.Children)
            {
                item.Margin = new Thickness(35, 0, 35, 0);
                item.ui_transform.X = 0.5;
            }

            // Index of the item selected before this call, read before newItem is replaced.
            int index = ui_panelItemContainer.Children.IndexOf(newItem);

            // Immediate path: old item back to default size, panel recentred with the same formula
            // as the Add branch (without the extra 66), and the new item set to imageWidth x
            // imageHeight.
            if (PlayerMainView.IsLanguageArab || AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck == false)
            {
                oldItem = newItem;
                newItem = selectDevice;


                if (oldItem != null)
                {
                    (oldItem as DeviceListItem).Width = UI.ViewUtil.DeviceListItemSize.width;
                    (oldItem as DeviceListItem).Height = UI.ViewUtil.DeviceListItemSize.height;
                    (oldItem as DeviceListItem).UpdateLayout();
                }

                Point point = UI.ViewUtil.Helper.AbsolutePosition(Application.Current.MainWindow, selectDevice);
                double deviceWidth = selectDevice.ActualWidth / 2;
                double mainWindowWidth = Application.Current.MainWindow.ActualWidth / 2;
                double resultValue = mainWindowWidth - (deviceWidth + point.X);
                ui_panelTranslateTransform.X = ui_panelTranslateTransform.X + resultValue;

                int selectedIndex = ui_panelItemContainer.Children.IndexOf(selectDevice);

                (ui_panelItemContainer.Children[selectedIndex] as DeviceListItem).Width = imageWidth;
                (ui_panelItemContainer.Children[selectedIndex] as DeviceListItem).Height = imageHeight;

                return;
            }

            // Hides the model names next to the previous selection; any exception, such as a
            // neighbour that is not a DeviceListItem, is swallowed.
            try
            {
                if (index + 1 < ui_panelItemContainer.Children.Count)
                {
                    (ui_panelItemContainer.Children[index + 1] as DeviceListItem).ui_panelModleName.Visibility = Visibility.Hidden;
                }
            }
            catch
            {

            }

            try
            {
                if (index - 1 >= 0)
                {
                    (ui_panelItemContainer.Children[index - 1] as DeviceListItem).ui_panelModleName.Visibility = Visibility.Hidden;
                }
            }
            catch
            {

            }

            // ui_panelBlock stays visible for the whole animation and is collapsed again in
            // ChangeVisibility.
            ui_panelBlock.Visibility = Visibility.Visible;

            oldItem = newItem;
            newItem = selectDevice;

            // With a previous selection the chain starts by shrinking it; otherwise it goes
            // straight to the panel slide.
            if (oldItem != null)
            {
                if (wavesAnimationHideEvent != null)
                {
                    wavesAnimationHideEvent(null, null);
                }

                // Children[0] animates width and Children[1] height, each from the image size
                // (keyframe 0) to the default item size (keyframe 1).
                Storyboard deviceReSize = (oldItem as DeviceListItem).Resources["Key_StoryboardSizeChange"] as Storyboard;
                Storyboard.SetTargetName(deviceReSize, "userControl");
                (((deviceReSize.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value = imageWidth;
                (((deviceReSize.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1]) as SplineDoubleKeyFrame).Value = UI.ViewUtil.DeviceListItemSize.width;
                (((deviceReSize.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value = imageHeight;
                (((deviceReSize.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[1]) as SplineDoubleKeyFrame).Value = UI.ViewUtil.DeviceListItemSize.height;

                // Visibility snaps Hidden at 0 ms then Visible at 1 ms, and the margin animates to
                // 35.
                Storyboard deviceVisibility = (oldItem as DeviceListItem).Resources["Key_StoryboardVisibilityAndMargin"] as Storyboard;
                Storyboard.SetTargetName(deviceVisibility, "userControl");
                (((deviceVisibility.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[0]) as DiscreteObjectKeyFrame).KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
                (((deviceVisibility.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[1]) as DiscreteObjectKeyFrame).KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1));
                (((deviceVisibility.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[0]) as DiscreteObjectKeyFrame).Value = System.Windows.Visibility.Hidden;
                (((deviceVisibility.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[1]) as DiscreteObjectKeyFrame).Value = System.Windows.Visibility.Visible;
                (((deviceVisibility.Children[1] as ThicknessAnimationUsingKeyFrames).KeyFrames[1]) as SplineThicknessKeyFrame).Value = new Thickness(35, 0, 35, 0);
                deviceVisibility.Begin(oldItem);
                ((oldItem as DeviceListItem).Resources["Key_StoryboadVisibleOpacity"] as Storyboard).Begin();
                // Completed handlers added to a Storyboard persist on it, so both chain handlers
                // are removed before adding oldstart_Completed; otherwise an earlier run could
                // fire newstart_Completed or a second oldstart_Completed.
                deviceReSize.Completed -= oldstart_Completed;
                deviceReSize.Completed -= newstart_Completed;
                deviceReSize.Completed += oldstart_Completed;
                deviceReSize.Begin(oldItem);
            }
            else
            {
                MovePosition_Animation();
            }
        }

        /// <summary>
        /// Slides the panel so newItem is centred; the duration grows with the distance between old
        /// and new items.
        /// </summary>
        private void MovePosition_Animation()
        {
            Storyboard moveStart = this.Resources["Key_StoryboardMovePosition"] as Storyboard;

            if (moveStart == null)
                return;


            // Forces layout so positions and widths read below reflect the size changes made just
            // before.
            Application.Current.MainWindow.UpdateLayout();

            // Duration in ms: 400 plus 50 per slot between old and new index, e.g. old 1 and new 4
            // gives 400 + 150 = 550; 700 when there is no old item.
            int today = 400;
            if (oldItem != null)
            {
                int oldIndex = ui_panelItemContainer.Children.IndexOf(oldItem);
                int newIndex = ui_panelItemContainer.Children.IndexOf(newItem);
                if (oldIndex >= newIndex)
                {
                    today = today + (50 * (oldIndex - newIndex));
                }
                else
                {
                    today = today + (50 * (newIndex - oldIndex));
                }
            }
            else
            {
                today = 700;
            }

            DoubleAnimationUsingKeyFrames d = moveStart.Children[0] as DoubleAnimationUsingKeyFrames;

            if (d == null)
                return;

            SplineDoubleKeyFrame s = d.KeyFrames[0] as SplineDoubleKeyFrame;

            if (s == null)
                return;

            (((moveStart.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).KeyTime = new TimeSpan(0, 0, 0, 0, today);

            // Same centring offset as elsewhere; the keyframe target is kept as a running total,
            // each move adding its offset to the last target.
            Point deviceListItemPosition = UI.ViewUtil.Helper.AbsolutePosition(Application.Current.MainWindow, newItem);
            double deviceWidth = newItem.ActualWidth / 2;
            double mainWindowWidth = Application.Current.MainWindow.ActualWidth / 2;
            double resultValue = mainWindowWidth - (deviceWidth + deviceListItemPosition.X);
            s.Value = s.Value + resultValue;

            // Removing before adding keeps exactly one Completed handler on the shared move
            // storyboard.
            moveStart.Completed -= Key_StoryboardMovePosition_Completed;
            moveStart.Completed += Key_StoryboardMovePosition_Completed;
            moveStart.Begin();
        }

        /// <summary>
        /// Step after the slide: detaches itself from both the clock and the storyboard, raises
        /// wavesAnimationEvent, then grows newItem.
        /// </summary>
        private void Key_StoryboardMovePosition_Completed(object sender, EventArgs e)
        {
            (sender as ClockGroup).Completed -= new EventHandler(Key_StoryboardMovePosition_Completed);
            (this.Resources["Key_StoryboardMovePosition"] as Storyboard).Completed -= Key_StoryboardMovePosition_Completed;

            if (wavesAnimationEvent != null)
            {
                wavesAnimationEvent(null, null);
            }

            Storyboard.SetTargetName((newItem as DeviceListItem).Resources["Key_StoryboardSizeChangeComplated"] as Storyboard, "userControl");
            (((newItem as DeviceListItem).Resources["Key_StoryboardSizeChangeComplated"] as Storyboard)).Begin();

            // Reverse of the shrink: width and height animate from the default item size to
            // imageWidth and imageHeight.
            Storyboard deviceReSize = (newItem as DeviceListItem).Resources["Key_StoryboardSizeChange"] as Storyboard;
            (((deviceReSize.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value = UI.ViewUtil.DeviceListItemSize.width;
            (((deviceReSize.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1]) as SplineDoubleKeyFrame).Value = imageWidth;
            (((deviceReSize.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value = UI.ViewUtil.DeviceListItemSize.height;
            (((deviceReSize.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[1]) as SplineDoubleKeyFrame).Value = imageHeight;

            Storyboard deviceVisibility = (newItem as DeviceListItem).Resources["Key_StoryboardVisibilityAndMargin"] as Storyboard;
            Storyboard.SetTargetName(deviceVisibility, "userControl");
            (((deviceVisibility.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[0]) as DiscreteObjectKeyFrame).KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
            (((deviceVisibility.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[1]) as DiscreteObjectKeyFrame).KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1));
            (((deviceVisibility.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[0]) as DiscreteObjectKeyFrame).Value = System.Windows.Visibility.Hidden;
            (((deviceVisibility.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[1]) as DiscreteObjectKeyFrame).Value = System.Windows.Visibility.Visible;
            (((deviceVisibility.Children[1] as ThicknessAnimationUsingKeyFrames).KeyFrames[1]) as SplineThicknessKeyFrame).Value = new Thickness(42, 0, 42, 0);
            deviceVisibility.Begin(newItem);


            Storyboard.SetTargetName(deviceReSize, "userControl");
            Storyboard.SetTargetName((newItem as DeviceListItem).Resources["Key_StoryboadOpacity"] as Storyboard, "userControl");

            // Handler clearing as in SelectedDevice, so only newstart_Completed ends this resize.
            deviceReSize.Completed -= oldstart_Completed;
            deviceReSize.Completed -= newstart_Completed;
            deviceReSize.Completed += newstart_Completed;

            ((newItem as DeviceListItem).Resources["Key_StoryboadOpacity"] as Storyboard).Begin();
            deviceReSize.Begin(newItem);
        }

        /// <summary>
        /// Ends an animated selection: plays the selected item's completion storyboard with its
        /// first frame set to Hidden, clears IsAnimationing and ui_panelBlock, and restores the
        /// neighbours' model names; returns early if any storyboard piece is missing.
        /// </summary>
        public void ChangeVisibility()
        {
            DeviceListItem device = newItem as DeviceListItem;
            if (device == null)
                return;

            Storyboard deviceReSize = device.Resources["Key_StoryboardSizeChangeComplated"] as Storyboard;
            if (deviceReSize == null)
                return;

            ObjectAnimationUsingKeyFrames objectAnimation = deviceReSize.Children[0] as ObjectAnimationUsingKeyFrames;
            if (objectAnimation == null)
                return;

            DiscreteObjectKeyFrame discreteObject = objectAnimation.KeyFrames[0] as DiscreteObjectKeyFrame;
            if (discreteObject == null)
                return;

            int selectItemIndex = ui_panelItemContainer.Children.IndexOf(newItem);

            Storyboard.SetTargetName(deviceReSize, "userControl");
            discreteObject.Value = System.Windows.Visibility.Hidden;
            deviceReSize.Begin();

            // Through the setter this also sets ReverseAnimation.Instance.IsReverseAnimation to
            // true.
            IsAnimationing = false;
            ui_panelBlock.Visibility = Visibility.Collapsed;
            
            try
            {
                if (selectItemIndex + 1 < ui_panelItemContainer.Children.Count)
                {
                    DeviceListItem nextDevice = ui_panelItemContainer.Children[selectItemIndex + 1] as DeviceListItem;
                    if (nextDevice != null)
                    {
                        // Neighbours' model names take this control's own visibility, so they stay
                        // hidden while the list is hidden.
                        nextDevice.ui_panelModleName.Visibility = this.Visibility;
                    }
                }
            }
            catch
            {

            }

            try
            {
                if (selectItemIndex - 1 >= 0)
                {
                    DeviceListItem nextDevice = ui_panelItemContainer.Children[selectItemIndex - 1] as DeviceListItem;
                    if (nextDevice != null)
                    {
                        nextDevice.ui_panelModleName.Visibility = this.Visibility;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Last step of the chain: the new item is set to the play content size, replacing the
        /// image size it grew to, and DeviceListVisibilityEvent reports its index.
        /// </summary>
        private void newstart_Completed(object sender, EventArgs e)
        {
            (sender as ClockGroup).Completed -= new EventHandler(newstart_Completed);
            
            newItem.Width = PlayContentWidth;
            newItem.Height = PlayContentHeight;

            if (DeviceListVisibilityEvent != null)
            {
                DeviceListVisibilityEvent(ui_panelItemContainer.Children.IndexOf(newItem), null);
            }
        }

        #region 스토리보드 처리 더럽지만 끝남

        /// <summary>
        /// Resizes the current selection's width as soon as PlayContentWidth changes; nothing
        /// happens while no item is selected.
        /// </summary>
        private static void OnPlayContentWidthChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            DeviceList deviceList = dobj as DeviceList;
            if (deviceList != null)
            {
                DeviceListItem selectDeviceList = deviceList.newItem as DeviceListItem;
                if (selectDeviceList != null)
                {
                    selectDeviceList.SetValue(DeviceListItem.WidthProperty, deviceList.PlayContentWidth);
                }
            }
        }

        private static void OnPlayContentHeightChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {

        }

        #endregion

        /// <summary>
        /// Asks for the next or previous item without wrapping, e.g. three items with the last
        /// selected: next gives 3 &gt; 2, so -1 and no event; with no selection (index -1), next
        /// gives 0 and previous gives -1.
        /// </summary>
        public void SelectDevice(bool IsNext)
        {
            int itemCount = ui_panelItemContainer.Children.Count - 1;
            int index = ui_panelItemContainer.Children.IndexOf(newItem);

            if (IsNext == true)
            {
                index = index + 1 > itemCount ? -1 : index + 1;
            }
            else
            {
                index = index - 1 < 0 ? -1 : index - 1;
            }

            if (DeviceSelectEvent != null && index != -1)
            {
                DeviceSelectEvent(index, null);
            }
        }
    }
}
