/*
 * Mirrors the view model's DMR_LIST collection as a row of DeviceListItem controls in
 * ui_panelItemContainer and keeps the selected item centred in the main window by shifting the
 * panel's translate transform. A selection goes out through DeviceSelectEvent, raised by a mouse
 * press or SelectDevice, and comes back in through SelectedDevice. That method either recentres
 * the row at once, when PlayerMainView.IsLanguageArab is set or screen animation is off, or runs a
 * storyboard chain: the old item shrinks, oldstart_Completed starts MovePosition_Animation,
 * Key_StoryboardMovePosition_Completed grows the new item, and newstart_Completed finishes. The
 * fields oldItem and newItem carry the previous and current selection through that chain, and
 * DMR_LIST_CollectionChanged keeps the children and the shared move key frame in step with the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AllShareCore.Models;
using AllSharePlayer.PlayerViewModels;
using UI.ViewUtil;

namespace AllSharePlayer.View
{
    /// <summary>
    /// Interaction logic for DeviceList.xaml
    /// </summary>
    public partial class DeviceList : UserControl
    {
        /// <summary>
        /// wavesAnimationEvent is raised when the row has finished moving to a new selection;
        /// wavesAnimationHideEvent is raised just before the previous item starts shrinking.
        /// </summary>
        public event wavesAnimationDelegate wavesAnimationEvent;
        public event wavesAnimationDelegate wavesAnimationHideEvent;
        /// <summary>
        /// Raised with the chosen child's index as the sender and null arguments, so listeners read
        /// the index from sender. Raising it does not select anything here; the listener is
        /// expected to call SelectedDevice.
        /// </summary>
        public event DeviceSelectDelegate DeviceSelectEvent;
        /// <summary>
        /// Raised once, when the first item built by InitDeviceListItem has loaded, right after the
        /// control subscribes to DMR_LIST changes.
        /// </summary>
        public event DeviceItemLoadedDelegate DeviceItemLoadedEvent;
        /// <summary>
        /// Raised at the end of an animated selection, with the new item's child index as sender.
        /// </summary>
        public event DeviceListVisibilityDelegate DeviceListVisibilityEvent;
        /// <summary>
        /// Raised by InitDeviceListItem only when DMR_LIST is empty at load time.
        /// </summary>
        public event InitPlyerMainViewDelegate InitPlyerMainViewEvent;

        /// <summary>
        /// Each delegate has the EventHandler shape; in this control the sender is a child index or
        /// null and the arguments are always null.
        /// </summary>
        public delegate void wavesAnimationDelegate(object sender, EventArgs e);
        public delegate void DeviceSelectDelegate(object sender, EventArgs e);
        public delegate void DeviceItemLoadedDelegate(object sender, EventArgs e);
        public delegate void DeviceListVisibilityDelegate(object sender, EventArgs e);
        public delegate void InitPlyerMainViewDelegate(object sender, EventArgs e);

        /// <summary>
        /// Setting PlayContentWidth resizes the currently selected item straight away through
        /// OnPlayContentWidthChanged.
        /// </summary>
        public static DependencyProperty PlayContentWidthProperty = DependencyProperty.Register(
    "PlayContentWidth", typeof(double), typeof(DeviceList), new PropertyMetadata(new PropertyChangedCallback(OnPlayContentWidthChanged)));

        /// <summary>
        /// Its change callback does nothing, so PlayContentHeight only reaches an item in
        /// newstart_Completed.
        /// </summary>
        public static DependencyProperty PlayContentHeightProperty = DependencyProperty.Register(
            "PlayContentHeight", typeof(double), typeof(DeviceList), new PropertyMetadata(new PropertyChangedCallback(OnPlayContentHeightChanged)));
        /// <summary>
        /// imageWidth and imageHeight are the size a selected item grows to and the size the
        /// previous item shrinks from; they are filled by SetSize.
        /// </summary>
        public double imageWidth;
        public double imageHeight;
        public double PlayContentWidth
        {
            get { return (double)GetValue(PlayContentWidthProperty); }
            set { SetValue(PlayContentWidthProperty, value); }
        }

        public double PlayContentHeight
        {
            get { return (double)GetValue(PlayContentHeightProperty); }
            set { SetValue(PlayContentHeightProperty, value); }
        }
        /// <summary>
        /// oldItem is the previous selection and newItem the current one. Both are null before the
        /// first SelectedDevice call and after a Reset, and the completion handlers read them after
        /// their storyboards finish.
        /// </summary>
        FrameworkElement oldItem;
        FrameworkElement newItem;
        /// <summary>
        /// Static, so every DeviceList instance shares one flag.
        /// </summary>
        private static bool isAnimationing = false;

        public static bool IsAnimationing
        {
            get { return isAnimationing; }
            set
            {
                isAnimationing = value;
                // Keeps ReverseAnimation.Instance.IsReverseAnimation as the inverse of this flag:
                // setting it true turns reverse animation off, and setting it false turns it back
                // on.
                ReverseAnimation.Instance.IsReverseAnimation = isAnimationing ? false : true;      
            }
        }

        public DeviceList()
        {
            InitializeComponent();
            // The Loaded handler detaches itself, so the items are built only on the first load.
            this.Loaded += new RoutedEventHandler(DeviceList_Loaded);
            // Uses the tunnelling preview event, so the press is seen here before any child item
            // handles it.
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DeviceList_MouseLeftButtonDown);
        }

        /// <summary>
        /// Only stores the size; it takes effect the next time an item is selected or an animation
        /// completes.
        /// </summary>
        public void SetSize(double width, double height)
        {
            imageWidth = width;
            imageHeight = height;
        }

        /// <summary>
        /// Runs once it is subscribed, either by InitDeviceListItem when the list starts empty or
        /// by deviceListItem_Loaded. Nothing is done unless a PlayerMainView ancestor exists.
        /// </summary>
        private void DMR_LIST_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
           PlayerMainView playerMainView =   Helper.FindParent(this,typeof(PlayerMainView)) as PlayerMainView;
           if(playerMainView == null)
           {
               return;
           }
           // The thumbnail list's SelectAreaCheck runs before any change is applied to this row.
           playerMainView.uc_DeviceThumbNailList.SelectAreaCheck();
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                DeviceListItem newDeviceItem = new DeviceListItem();
                // Only the first entry of NewItems is used, so an Add carrying several devices
                // creates one control.
                newDeviceItem.DataContext = e.NewItems[0];
                newDeviceItem.ui_panelModleName.Visibility = Visibility.Visible;
                ui_panelItemContainer.Children.Add(newDeviceItem);
                // The new control starts offset 30 along X.
                newDeviceItem.ui_transform.X = 30;
                int index = ui_panelItemContainer.Children.IndexOf(newItem);

                // When the thumbnail list holds exactly one entry, that first device is selected
                // and the no-device panel is hidden.
                if (playerMainView.uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.Items.Count == 1)
                {
                    playerMainView.uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex = 0;
                    playerMainView.uc_NoDeviceConnected.Visibility = Visibility.Collapsed;
                }
               
                // Non-animated path: recentres the row at once, on the first child when
                // selectedReflash is set and on newItem otherwise.
                if (PlayerMainView.IsLanguageArab || !PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck)//아랍어일때의 방패 애니메이션을 실행하지 않는다.
                {
                    DeviceListItem deviceListItem = ui_panelItemContainer.Children[0] as DeviceListItem;
                    if (deviceListItem == null) return;


                    // pp is the target item's position relative to the main window.
                    Point pp = new Point();
                    if (playerMainView.uc_DeviceThumbNailList.selectedReflash)
                    {
                        pp = Helper.AbsolutePosition(System.Windows.Application.Current.MainWindow, deviceListItem);
                    }
                    else
                    {
                        pp = Helper.AbsolutePosition(System.Windows.Application.Current.MainWindow, newItem);
                    }
                                  
                    double w = (playerMainView.uc_DeviceThumbNailList.selectedReflash ? deviceListItem : newItem).ActualWidth / 2;
                    Window window = System.Windows.Application.Current.MainWindow;
                    if (window == null) return;

                    double mw = window.ActualWidth / 2;
                    // nx is how far the item's centre sits from the window's centre. Example:
                    // window 1000 wide gives mw 500, and an item 200 wide at X 150 gives w 100, so
                    // nx = 500 - 250 = 250 and the panel moves right by 250 plus the fixed 66.
                    double nx = mw - (w + pp.X);

                    ui_panelTranslateTransform.X = ui_panelTranslateTransform.X + nx + 66;

                    // With selectedReflash set, the first thumbnail is selected, the first item
                    // plays its visibility storyboard and is then hidden, and the flag is cleared
                    // so this happens once.
                    if (playerMainView.uc_DeviceThumbNailList.selectedReflash)
                    {
                        playerMainView.uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex = 0;
                        Storyboard aa = deviceListItem.Resources["key_storyboardVisibility"] as Storyboard;
                        if (aa == null) return;
                        aa.Begin(deviceListItem);
                        // Passing null removes the animation on Visibility, so the local value
                        // assigned on the next line is the one that shows.
                        deviceListItem.BeginAnimation(DeviceListItem.VisibilityProperty, null);
                        deviceListItem.Visibility = Visibility.Hidden;
                        playerMainView.uc_DeviceThumbNailList.selectedReflash = false;
                    }
                    return;
                }
                else
                {
                    // Animated path: the first key frame of the shared move storyboard holds the
                    // row's current offset and is adjusted here.
                    Storyboard storyBoard = this.Resources["Key_StoryboardMovePosition"] as Storyboard;
                    if (storyBoard == null) return;

                    DoubleAnimationUsingKeyFrames doubleAniMove = storyBoard.Children[0] as DoubleAnimationUsingKeyFrames;
                    if (doubleAniMove == null) return;

                    SplineDoubleKeyFrame frame = doubleAniMove.KeyFrames[0] as SplineDoubleKeyFrame;
                    if (frame == null) return;

                    // A key time of zero makes the storyboard jump to the new offset without
                    // visible motion.
                    frame.KeyTime = TimeSpan.FromSeconds(0);
                    // With one device the offset resets to 0; otherwise it grows by 64 for each
                    // added device, for example from -128 to -64.
                    if (PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.Count == 1)
                    {
                        frame.Value = 0;
                    }
                    else
                    {
                        frame.Value = (frame.Value + 64);
                    }

                    storyBoard.Begin();
                    // When the right button's DataContext is MOVEMODE.Black, the "Bg" grid inside
                    // the thumbnail list plays its Key_StoryboardDeviceItemAdded storyboard.
                    if ((MOVEMODE)playerMainView.uc_DeviceThumbNailList.ui_buttonDeviceRight.DataContext == MOVEMODE.Black)
                    {
                        Grid g = Helper.FindVisualChild<Grid>(playerMainView.uc_DeviceThumbNailList.ui_listboxDeviceThumbnail, "Bg");
                        Storyboard storyboard1 = g.Resources["Key_StoryboardDeviceItemAdded"] as Storyboard;
                        if (storyboard1 != null)
                        {
                            storyboard1.Begin();
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // IsDeviceRemove stays true while the removal is handled and is cleared at the end
                // of this method.
                playerMainView.uc_DeviceThumbNailList.IsDeviceRemove = true;
                if (playerMainView.uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.Items.Count == 0)
                {
                    playerMainView.uc_NoDeviceConnected.Visibility = System.Windows.Visibility.Visible;
                }

                Storyboard storyBoard = this.Resources["Key_StoryboardMovePosition"] as Storyboard;
                // Compares the selected item's position with the removed index. If the selection
                // sits after the removed item, the offset frame grows by 64; if before, it shrinks
                // by 64. The storyboard starts before the child is removed.
                int index = ui_panelItemContainer.Children.IndexOf(newItem);
                if (index > e.OldStartingIndex)
                {
                    (((storyBoard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value =
                    (((storyBoard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value + 64;
                    storyBoard.Begin();

                    ui_panelItemContainer.Children.RemoveAt(e.OldStartingIndex);
                }
                else if (index < e.OldStartingIndex)
                {
                    (((storyBoard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value =
                                        (((storyBoard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value - 64;
                    storyBoard.Begin();

                    ui_panelItemContainer.Children.RemoveAt(e.OldStartingIndex);
                }
                else
                {
                    // The removed item is the selection itself, so a neighbour is picked before
                    // removal: the previous item if any, else the next. Example: children A, B, C
                    // with B selected and removed picks A, which is reported as index 0; removing
                    // a selected A picks B, also reported as 0.
                    FrameworkElement selectedItem = null;
                    if (index - 1 >= 0)
                    {
                        selectedItem = ui_panelItemContainer.Children[ui_panelItemContainer.Children.IndexOf(newItem) - 1] as FrameworkElement;
                    }
                    else
                    {
                        if (index + 1 < ui_panelItemContainer.Children.Count)
                        {
                            selectedItem = ui_panelItemContainer.Children[ui_panelItemContainer.Children.IndexOf(newItem) + 1] as FrameworkElement;
                        }
                    }

                    // Removal happens after the neighbour is chosen, so the index raised next is
                    // its position after removal.
                    ui_panelItemContainer.Children.RemoveAt(e.OldStartingIndex);

                    if (selectedItem != null)
                    {
                        DeviceSelectEvent(ui_panelItemContainer.Children.IndexOf(selectedItem), null);
                    }
                    else
                    {
                        // With no neighbour left, the play-list controller is hidden instead of
                        // raising a selection.
                        playerMainView.ui_panelPlayListController.Visibility = Visibility.Hidden;
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset clears every child and forgets both selections, so the next SelectedDevice
                // is treated as a first selection, with no shrink step and a 700 ms move.
                playerMainView.ui_panelPlayListController.Visibility = Visibility.Hidden;
                playerMainView.uc_NoDeviceConnected.Visibility = System.Windows.Visibility.Visible;
                ui_panelItemContainer.Children.Clear();
                oldItem = null;
                newItem = null;
            }

            // Clears the flag set by the Remove branch; Add-branch early returns never set it.
            playerMainView.uc_DeviceThumbNailList.IsDeviceRemove = false;
        }

        /// <summary>
        /// Detaches itself from the clock that completed and then sizes newItem to imageWidth by
        /// imageHeight.
        /// </summary>
        void Key_StoryboardMovePosition_Completed1(object sender, EventArgs e)
        {
            
            // Completed is raised with the storyboard's ClockGroup as sender; any other sender is
            // ignored.
            if (!(sender is ClockGroup)) return;
            (sender as ClockGroup).Completed -= Key_StoryboardMovePosition_Completed1;

            newItem.Width = imageWidth;
            newItem.Height = imageHeight;
        }

        private void DeviceList_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(DeviceList_Loaded);
            // Builds one child per device already in DMR_LIST before the setting-change
            // subscription below.
            InitDeviceListItem();
            // In non-animated mode the ui_panelBlock overlay is collapsed from the start.
            if (PlayerMainView.IsLanguageArab || !PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck)
            {
                ui_panelBlock.Visibility = Visibility.Collapsed;
            }

            // Subscribes to setting changes so that turning screen animation off at runtime is
            // handled by OnPlayerScreenAnimationPropertyChanged.
            PlayerMainModel.Instance.SettingInfo.SettingPropertyChanged += new AllShareCore.Models.Event.OnPropertyChanged(OnPlayerScreenAnimationPropertyChanged);
        }

        /// <summary>
        /// Reacts only to IsPlayerScreenAnimationCheck, and only when the result is non-animated
        /// mode. Each item plays its visibility storyboard and has its Visibility animation
        /// cleared; the one at the thumbnail list's selected index is hidden and the rest are
        /// shown. Children are indexed by the DMR_LIST count, so both are expected to have the same
        /// length.
        /// </summary>
        public void OnPlayerScreenAnimationPropertyChanged(object sender, String propertyName)
        {
            if (propertyName == "IsPlayerScreenAnimationCheck")
            {
                if (PlayerMainView.IsLanguageArab || !PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck)
                {
                    for (int i = 0; i < PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.Count; i++)
                    {
                        PlayerMainView playerMainView = Helper.FindParent(this, typeof(PlayerMainView)) as PlayerMainView;
                        if (playerMainView != null)
                        {
                            DeviceListItem item = ui_panelItemContainer.Children[i] as DeviceListItem;
                            if (item != null)
                            {
                                Storyboard aa = item.Resources["key_storyboardVisibility"] as Storyboard;
                                aa.Begin(item);
                                item.BeginAnimation(DeviceListItem.VisibilityProperty, null);
                                if (i == playerMainView.uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex)
                                {
                                    item.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    item.Visibility = Visibility.Visible;
                                }
                            }
                        }

                    }
                }
            }
        }




        /// <summary>
        /// Creates one DeviceListItem per existing device. Only the first gets IsUserUpdated set
        /// and a Loaded handler, and that handler subscribes to DMR_LIST changes. An empty list
        /// subscribes at once and raises InitPlyerMainViewEvent instead.
        /// </summary>
        public void InitDeviceListItem()
        {
            if (PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.Count > 0)
            {
                foreach (PlayerElementViewModel player in PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST)
                {
                    DeviceListItem newDeviceItem = new DeviceListItem();
                    newDeviceItem.DataContext = player;
                    // firstLoaded is never reset, so a later call attaches no Loaded handler and
                    // so makes no second subscription.
                    if (!firstLoaded)
                    {
                        player.IsUserUpdated = true;
                        firstLoaded = true;

                        newDeviceItem.Loaded += new RoutedEventHandler(deviceListItem_Loaded);
                    }

                    ui_panelItemContainer.Children.Add(newDeviceItem);
                }
            }
            else
            {
                 PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.CollectionChanged += new NotifyCollectionChangedEventHandler(DMR_LIST_CollectionChanged);   
                if( InitPlyerMainViewEvent != null)
                {
                    InitPlyerMainViewEvent.Invoke(null,null);
                }
            }
        }
        public bool firstLoaded = false;

        /// <summary>
        /// Detaches itself so it runs once, then subscribes to DMR_LIST changes and raises
        /// DeviceItemLoadedEvent. Collection changes are mirrored only from this point on.
        /// </summary>
        private void deviceListItem_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DeviceListItem).Loaded -= new RoutedEventHandler(deviceListItem_Loaded);
            PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.CollectionChanged += new NotifyCollectionChangedEventHandler(DMR_LIST_CollectionChanged);

            if( DeviceItemLoadedEvent != null)
            {
                DeviceItemLoadedEvent.Invoke(null,null);
            }

        }

        /// <summary>
        /// Second step of the animated chain: after the previous item's shrink storyboard ends, its
        /// size is set to DeviceListItemSize and the row move starts.
        /// </summary>
        void oldstart_Completed(object sender, EventArgs e)
        {
            (sender as ClockGroup).Completed -= new EventHandler(oldstart_Completed);

            oldItem.Width = (int)DeviceListItemSize.width;
            oldItem.Height = (int)DeviceListItemSize.height;

            MovePosition_Animation();
        }

        private void DeviceList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is FrameworkElement)) return;

            // Walks up from the pressed element to its DeviceListItem ancestor; presses outside
            // any item are ignored.
            FrameworkElement element = Helper.FindParent((e.OriginalSource as FrameworkElement), typeof(DeviceListItem));
            if (element == null) return;

            if (DeviceSelectEvent != null)
            {
                // Reports the item's child index; the actual selection happens when a listener
                // calls SelectedDevice.
                DeviceSelectEvent(ui_panelItemContainer.Children.IndexOf(element), null);
            }
        }

        /// <summary>
        /// Applies a selection. Non-animated mode resizes and recentres at once; otherwise it
        /// starts the storyboard chain, with the shrink of the previous item when there is one and
        /// the row move when there is not.
        /// </summary>
        public void SelectedDevice(FrameworkElement selectDevice)
        {
            if (selectDevice == null) return;


            // Every child first gets a margin of 35 on each side and an X offset of 0.5.
            foreach (DeviceListItem item in ui_panelItemContainer.Children)
            {
                item.Margin = new Thickness(35, 0, 35, 0);
                item.ui_transform.X = 0.5;
            }

            // indx is the position of the previous selection and is used to hide its neighbours'
            // model names.
            int indx = ui_panelItemContainer.Children.IndexOf(newItem);

            if (PlayerMainView.IsLanguageArab || !PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck)
            {
                // Non-animated mode: swap selections, give the old item its normal size and call
                // UpdateLayout so the position measured next already reflects that size.
                oldItem = (FrameworkElement)newItem;
                newItem = selectDevice;

                if (oldItem != null)
                {
                    (oldItem as DeviceListItem).Width = (int)DeviceListItemSize.width;
                    (oldItem as DeviceListItem).Height = (int)DeviceListItemSize.height;
                    (oldItem as DeviceListItem).UpdateLayout();
                }

                Point pp = Helper.AbsolutePosition(System.Windows.Application.Current.MainWindow, selectDevice);
                double w = selectDevice.ActualWidth / 2;
                double mw = System.Windows.Application.Current.MainWindow.ActualWidth / 2;
                double nx = mw - (w + pp.X);
                // Same centring formula as in the Add branch, without the extra 66.
                ui_panelTranslateTransform.X = ui_panelTranslateTransform.X + nx;

                int selectedIndex = ui_panelItemContainer.Children.IndexOf(selectDevice);

                (ui_panelItemContainer.Children[selectedIndex] as DeviceListItem).Width = imageWidth;
                (ui_panelItemContainer.Children[selectedIndex] as DeviceListItem).Height = imageHeight;
                return;
            }

            // Hides the model names of the previous selection's neighbours; exceptions are
            // swallowed. With no previous selection indx is -1, so only the first child's name is
            // hidden.
            try
            {
                if (indx + 1 < ui_panelItemContainer.Children.Count)
                {
                    (ui_panelItemContainer.Children[indx + 1] as DeviceListItem).ui_panelModleName.Visibility = Visibility.Hidden;
                }
            }
            catch { }
            try
            {
                if (indx - 1 >= 0)
                {
                    (ui_panelItemContainer.Children[indx - 1] as DeviceListItem).ui_panelModleName.Visibility = Visibility.Hidden;
                }
            }
            catch { }

            // ui_panelBlock stays visible while the animation runs and is collapsed again in
            // ChangeVisibility.
            ui_panelBlock.Visibility = Visibility.Visible;

            oldItem = (FrameworkElement)newItem;

            newItem = selectDevice;
            
            // A previous item exists: hide the waves, set its shrink storyboard to run from
            // imageWidth/imageHeight to DeviceListItemSize, hide it and show it again 1 ms later,
            // animate its margin to 35, fade it with its opacity storyboard, and chain
            // oldstart_Completed.
            if (oldItem != null )
            {
                if (wavesAnimationHideEvent != null)
                {
                    wavesAnimationHideEvent(null, null);
                }

                Storyboard storyBoard = (oldItem as DeviceListItem).Resources["Key_StoryboardSizeChange"] as Storyboard;
                // The target name is resolved inside the item passed to Begin, so one storyboard
                // definition serves whichever item it runs on.
                Storyboard.SetTargetName(storyBoard, "userControl");
                (((storyBoard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value = imageWidth;
                (((storyBoard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1]) as SplineDoubleKeyFrame).Value = (int)DeviceListItemSize.width;
                (((storyBoard.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value = imageHeight;
                (((storyBoard.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[1]) as SplineDoubleKeyFrame).Value = (int)DeviceListItemSize.height;

                Storyboard storyBoard2 = (oldItem as DeviceListItem).Resources["Key_StoryboardVisibilityAndMargin"] as Storyboard;
                Storyboard.SetTargetName(storyBoard2, "userControl");
                ((storyBoard2.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[0] as DiscreteObjectKeyFrame).KeyTime =
                    System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
                ((storyBoard2.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[1] as DiscreteObjectKeyFrame).KeyTime =
                    System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1));
                ((storyBoard2.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[0] as DiscreteObjectKeyFrame).Value = Visibility.Hidden;
                ((storyBoard2.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[1] as DiscreteObjectKeyFrame).Value = Visibility.Visible;
                ((storyBoard2.Children[1] as ThicknessAnimationUsingKeyFrames).KeyFrames[1] as SplineThicknessKeyFrame).Value = new Thickness(35, 0, 35, 0);
                storyBoard2.Begin(oldItem);



                ((Storyboard)((oldItem as DeviceListItem).Resources["Key_StoryboadVisibleOpacity"])).Begin();
                // The same storyboard instance is used for both shrinking and growing, so both
                // handlers are removed before one is added. Otherwise repeated selections would
                // stack handlers or fire the grow handler after a shrink.
                storyBoard.Completed -= new EventHandler(oldstart_Completed);
                storyBoard.Completed -= new EventHandler(newstart_Completed);
                storyBoard.Completed += new EventHandler(oldstart_Completed);
                storyBoard.Begin(oldItem);
            }
            else
            {
                MovePosition_Animation();
            }
        }

        /// <summary>
        /// Sets the move duration from how far the selection jumps: 400 ms plus 50 ms per index
        /// step, or 700 ms with no previous item. Example: from index 1 to index 4 gives 400 + 150
        /// = 550 ms. The centring offset is then added to the frame's current value, so the frame
        /// carries the row's running offset.
        /// </summary>
        private void MovePosition_Animation()
        {
            if (ui_panelItemContainer.Children.Count == 0) return;
            Storyboard storyBoard = this.Resources["Key_StoryboardMovePosition"] as Storyboard;
            if (storyBoard == null) return;

            // Forces layout so the positions measured below reflect the previous item's new size.
            System.Windows.Application.Current.MainWindow.UpdateLayout();

            int time = 400;
            if (oldItem != null)
            {
                int oldIndex = ui_panelItemContainer.Children.IndexOf(oldItem);
                int selectIndex = ui_panelItemContainer.Children.IndexOf(newItem);

                if (oldIndex >= selectIndex)
                {
                    time = time + (50 * (oldIndex - selectIndex));
                }
                else
                {
                    time = time + (50 * (selectIndex - oldIndex));
                }
            }
            else
            {
                time = 700;
            }

            DoubleAnimationUsingKeyFrames doubleAniMove = storyBoard.Children[0] as DoubleAnimationUsingKeyFrames;
            if (doubleAniMove == null) return;

            SplineDoubleKeyFrame frame = doubleAniMove.KeyFrames[0] as SplineDoubleKeyFrame;
            if (frame == null) return;
            (doubleAniMove.KeyFrames[0] as SplineDoubleKeyFrame).KeyTime = new TimeSpan(0, 0, 0, 0, time);

            Point p = Helper.AbsolutePosition(System.Windows.Application.Current.MainWindow, newItem);
            double w = newItem.ActualWidth / 2;
            double mw = System.Windows.Application.Current.MainWindow.ActualWidth / 2;
            double nx = mw - (w + p.X);
            frame.Value = (frame.Value + nx);

            // Removing before adding keeps exactly one completion handler on the shared
            // storyboard.
            storyBoard.Completed -= new EventHandler(Key_StoryboardMovePosition_Completed);
            storyBoard.Completed += new EventHandler(Key_StoryboardMovePosition_Completed);
            storyBoard.Begin();
        }

        /// <summary>
        /// Third step: detaches from both clock and storyboard and stops if the row is empty. It
        /// raises the waves event, plays the new item's size-completed storyboard, then reuses its
        /// shrink storyboard in reverse, from DeviceListItemSize to the image size, with a margin
        /// of 42 and an opacity storyboard, chaining newstart_Completed.
        /// </summary>
        void Key_StoryboardMovePosition_Completed(object sender, EventArgs e)
        {
            (sender as ClockGroup).Completed -= Key_StoryboardMovePosition_Completed;
            (this.Resources["Key_StoryboardMovePosition"] as Storyboard).Completed -= Key_StoryboardMovePosition_Completed;
            if (ui_panelItemContainer.Children.Count == 0) return;

            if (wavesAnimationEvent != null)
            {
                wavesAnimationEvent(null, null);
            }

            Storyboard.SetTargetName((newItem as DeviceListItem).Resources["Key_StoryboardSizeChangeComplated"] as Storyboard, "userControl");
            ((newItem as DeviceListItem).Resources["Key_StoryboardSizeChangeComplated"] as Storyboard).Begin();
            Storyboard storyBoard = (newItem as DeviceListItem).Resources["Key_StoryboardSizeChange"] as Storyboard;

            (((storyBoard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value = (int)DeviceListItemSize.width;
            (((storyBoard.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1]) as SplineDoubleKeyFrame).Value = imageWidth;
            (((storyBoard.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as SplineDoubleKeyFrame).Value = (int)DeviceListItemSize.height;
            (((storyBoard.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[1]) as SplineDoubleKeyFrame).Value = imageHeight;

            Storyboard storyBoard2 = (newItem as DeviceListItem).Resources["Key_StoryboardVisibilityAndMargin"] as Storyboard;
            Storyboard.SetTargetName(storyBoard2, "userControl");
            ((storyBoard2.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[0] as DiscreteObjectKeyFrame).KeyTime =
                            System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
            ((storyBoard2.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[1] as DiscreteObjectKeyFrame).KeyTime =
                System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1));
            ((storyBoard2.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[0] as DiscreteObjectKeyFrame).Value = Visibility.Hidden;
            ((storyBoard2.Children[0] as ObjectAnimationUsingKeyFrames).KeyFrames[1] as DiscreteObjectKeyFrame).Value = Visibility.Visible;
            ((storyBoard2.Children[1] as ThicknessAnimationUsingKeyFrames).KeyFrames[1] as SplineThicknessKeyFrame).Value = new Thickness(42, 0, 42, 0);
            storyBoard2.Begin(newItem);


            Storyboard.SetTargetName(storyBoard, "userControl");
            Storyboard.SetTargetName((newItem as DeviceListItem).Resources["Key_StoryboadOpacity"] as Storyboard, "userControl");
            storyBoard.Completed -= new EventHandler(oldstart_Completed);
            storyBoard.Completed -= new EventHandler(newstart_Completed);
            storyBoard.Completed += new EventHandler(newstart_Completed);

            ((Storyboard)((newItem as DeviceListItem).Resources["Key_StoryboadOpacity"])).Begin();
            storyBoard.Begin(newItem);
        }

        /// <summary>
        /// Sets the first key frame of the selected item's size-completed storyboard to Hidden and
        /// plays it, clears IsAnimationing, collapses the block overlay, and gives both neighbours'
        /// model names this control's own Visibility. Exceptions from the neighbour updates are
        /// swallowed.
        /// </summary>
        public void ChangeVisibility()
        {
            DeviceListItem item = newItem as DeviceListItem;
            if (item == null) return;

            Storyboard storyBoard = item.Resources["Key_StoryboardSizeChangeComplated"] as Storyboard;
            if (storyBoard == null) return;

            ObjectAnimationUsingKeyFrames objAnimation = storyBoard.Children[0] as ObjectAnimationUsingKeyFrames;
            if (objAnimation == null) return;

            DiscreteObjectKeyFrame objKeyFrame = objAnimation.KeyFrames[0] as DiscreteObjectKeyFrame;
            if (objKeyFrame == null) return;

            int index = ui_panelItemContainer.Children.IndexOf(newItem);

            Storyboard.SetTargetName(storyBoard, "userControl");
            objKeyFrame.Value = Visibility.Hidden;
            storyBoard.Begin();
            IsAnimationing = false;
            ui_panelBlock.Visibility = Visibility.Collapsed;

            try
            {
                if (index + 1 < ui_panelItemContainer.Children.Count)
                {
                    DeviceListItem subItem = (ui_panelItemContainer.Children[index + 1] as DeviceListItem);
                    if (subItem != null)
                    {
                        subItem.ui_panelModleName.Visibility = this.Visibility;
                    }
                }
            }
            catch { }

            try
            {
                if (index - 1 >= 0)
                {
                    DeviceListItem subItem = (ui_panelItemContainer.Children[index - 1] as DeviceListItem);
                    if (subItem != null)
                    {
                        subItem.ui_panelModleName.Visibility = this.Visibility;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Last step of the chain: the new item takes PlayContentWidth by PlayContentHeight, and
        /// its index is reported through DeviceListVisibilityEvent.
        /// </summary>
        void newstart_Completed(object sender, EventArgs e)
        {
            (sender as ClockGroup).Completed -= new EventHandler(newstart_Completed);
            newItem.Width = PlayContentWidth;
            newItem.Height = PlayContentHeight;
            if (DeviceListVisibilityEvent != null)
            {
                DeviceListVisibilityEvent(ui_panelItemContainer.Children.IndexOf(newItem), null);
            }
        }

        /// <summary>
        /// Pushes the new width onto the current selection only; with no selection the value is
        /// just stored.
        /// </summary>
        private static void OnPlayContentWidthChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            DeviceList d = dobj as DeviceList;
            if (d != null)
            {
                DeviceListItem selectedItem = d.newItem as DeviceListItem;
                if (selectedItem != null)
                {
                    selectedItem.SetValue(DeviceListItem.WidthProperty, d.PlayContentWidth);
                }
            }
        }

        private static void OnPlayContentHeightChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Moves the selection one step without wrapping: stepping past either end gives -1 and no
        /// event is raised. Example: three children with the selection at 2 and IsNext true gives
        /// 3, which is above max_children 2, so -1. With no selection IndexOf gives -1, so next
        /// picks 0 and previous picks nothing.
        /// </summary>
        public void SelectDevice(bool IsNext)
        {
            int max_children = ui_panelItemContainer.Children.Count - 1;
            int indx = ui_panelItemContainer.Children.IndexOf(newItem);
            if(IsNext)
            {
                indx = ((indx + 1) > max_children) ? -1 : indx+1;
            }
            else
            {
                indx = ((indx - 1) < 0) ? -1 : indx-1;
            }


            if (DeviceSelectEvent != null && indx != -1)
            {
                DeviceSelectEvent(indx, null);
            }
        }
    }
}
