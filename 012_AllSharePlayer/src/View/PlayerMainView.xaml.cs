/*
 * Code-behind for the player's main view. It keeps a DeviceList of full device panels in step with
 * a DeviceThumbnailList strip, and both report the chosen device as a boxed int index in the event
 * sender. It shows or hides the play-list controller panel and runs its expand and collapse
 * storyboards. It also sends keyboard commands, by RoutedCommand name, to the play list, the
 * device list and the play controller. The view shares the thumbnail list's oldIndex and newIndex,
 * the static IsLanguageArab flag and the player screen animation setting, which together decide
 * whether panels are switched directly or by animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using AllSharePlayer.PlayerViewModels;
using UI.Controls;
using AllSharePlayer.View;
using AllShareCore.Models;
using AllShareCore.Commands;
using UI.ViewUtil;

namespace AllSharePlayer.View
{
    public partial class PlayerMainView : UserControl
    {
        #region Variables

        /// <summary>
        /// Device index from the last thumbnail selection, taken from the event sender and used to
        /// pick the matching DeviceList child.
        /// </summary>
        private int nIndex;
        /// <summary>
        /// Static, so every PlayerMainView shares it. The constructor sets it to true when the main
        /// window is in RTL mode, and nothing in this class sets it back to false.
        /// </summary>
        public static bool IsLanguageArab = false;

        /// <summary>Device list steps, bound in PlayerMainView.xaml and handled by name in CommandBinding_Executed.</summary>
        public static readonly RoutedCommand DeviceListPrev = new RoutedCommand("DeviceListPrev", typeof(PlayerMainView));
        public static readonly RoutedCommand DeviceListNext = new RoutedCommand("DeviceListNext", typeof(PlayerMainView));

        #endregion

        #region Constructor

        /// <summary>
        /// The unboxing cast below needs Application.Current.MainWindow to exist and hold a bool in
        /// IsRTLModeProperty when this view is built; otherwise it throws.
        /// </summary>
        public PlayerMainView()
        {
            InitializeComponent();
            
            // In RTL mode the full device panels are collapsed and the prev/next buttons step
            // through devices. Otherwise the buttons are collapsed instead.
            if ((bool)Application.Current.MainWindow.GetValue(UI.ViewUtil.DependencyProperties.IsRTLModeProperty))
            {
                uc_DeviceList.ui_panelItemContainer.Visibility = Visibility.Collapsed;
                IsLanguageArab = true;
            }
            else
            {                
                ui_buttonPrevDevice.Visibility = Visibility.Collapsed;
                ui_buttonNextDevice.Visibility = Visibility.Collapsed;
            }
            
            
            /* event 추가  */
            uc_DeviceList.wavesAnimationEvent += new DeviceList.wavesAnimationDelegate(uc_DeviceList_wavesAnimationEvent);
            uc_DeviceList.wavesAnimationHideEvent += new DeviceList.wavesAnimationDelegate(uc_DeviceList_wavesAnimationHideEvent);
            uc_DeviceList.DeviceSelectEvent += new DeviceList.DeviceSelectDelegate(uc_DeviceList_DeviceSelectEvent);
            uc_DeviceList.DeviceItemLoadedEvent += new DeviceList.DeviceItemLoadedDelegate(uc_DeviceList_DeviceItemLoadedEvent);
            uc_DeviceList.DeviceListVisibilityEvent += new DeviceList.DeviceListVisibilityDelegate(uc_DeviceList_DeviceListVisibilityEvent);
            uc_DeviceList.InitPlyerMainViewEvent += new DeviceList.InitPlyerMainViewDelegate(uc_DeviceList_InitPlyerMainViewEvent);

            // The thumbnail strip reports both a direct selection and a move; each handler reads
            // the device index from the sender.
            uc_DeviceThumbNailList.DeviceSelectEvent += new DeviceThumbnailList.DeviceSelectDelegate(uc_DeviceThumbNailList_DeviceSelectEvent);
            uc_DeviceThumbNailList.DeviceMoveEvent += new DeviceThumbnailList.DeviceMoveDelegate(uc_DeviceThumbNailList_DeviceMoveEvent);
            // View-model device events are subscribed on Loaded rather than here. WPF can raise
            // Loaded more than once, and each raise adds the handlers again.
            this.Loaded += new RoutedEventHandler(PlayerMainView_Loaded);
            ui_panelPlayListController.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ui_panelPlayListController_PreviewMouseLeftButtonDown);
            
            // The click handlers are wired only in the same RTL case that leaves the buttons
            // visible.
            if (IsLanguageArab)
            {
                ui_buttonPrevDevice.Click += new RoutedEventHandler(ui_buttonPrevDevice_Click);
                ui_buttonNextDevice.Click += new RoutedEventHandler(ui_buttonNextDevice_Click);
            }

            // Puts the shared forward and backward seek bindings on this view, so those commands
            // are handled for elements inside it.
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_MovePositionForward);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_MovePositionBackward);
        }        
        /// <summary>
        /// Steps forward from the thumbnail list's newIndex. With 3 device children and newIndex 2,
        /// 2 + 1 &gt;= 3, so it returns and stays on the last device.
        /// </summary>
        private void ui_buttonNextDevice_Click(object sender, RoutedEventArgs e)
        {
           if (uc_DeviceThumbNailList.newIndex + 1 >= uc_DeviceList.ui_panelItemContainer.Children.Count)
               return;
           uc_DeviceList_DeviceSelectEvent(uc_DeviceThumbNailList.newIndex + 1, null);
        }

        /// <summary>
        /// At newIndex 0 the index would become -1, so it returns and the step never goes below the
        /// first device.
        /// </summary>
        private void ui_buttonPrevDevice_Click(object sender, RoutedEventArgs e)
        {
            if (uc_DeviceThumbNailList.newIndex - 1 < 0)
                return;
            uc_DeviceList_DeviceSelectEvent(uc_DeviceThumbNailList.newIndex - 1, null);
        }

        /// <summary>
        /// In the tunnelling preview phase, a left click anywhere in the controller panel first
        /// moves keyboard focus to the play/pause toggle.
        /// </summary>
        private void ui_panelPlayListController_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            uc_PlayController.ui_togglebuttonPlayPause.Focus();
        }
        #endregion

        #region Event Functions

        /// <summary>
        /// The handlers attach to the singleton view model's device list, so they stay subscribed
        /// for as long as that instance holds them.
        /// </summary>
        private void PlayerMainView_Loaded(object sender, RoutedEventArgs e)
        {
            /* 플레이어 장비 등록 이벤트 */
            PlayerMainViewModel.Instance.DeviceListrVM.DeviceAddedEvent += new DeviceListViewModel.DeviceAddedRemoveDelegate(DeviceListrVM_DeviceAddedEvent);
            /* 플레이어 장비 제거 이벤트 */
            PlayerMainViewModel.Instance.DeviceListrVM.DeviceRemovedEvent += new DeviceListViewModel.DeviceAddedRemoveDelegate(DeviceListrVM_DeviceRemovedEvent);
        }

        private void DeviceListrVM_DeviceReflashEvent(object sender, PlayerElementModel args)
        {
        }

        private void DeviceListrVM_DeviceRemovedEvent(object sender, PlayerElementModel args)
        {
        }

        private void DeviceListrVM_DeviceAddedEvent(object sender, PlayerElementModel args)
        {
            UI.ViewUtil.Helper.GetTopParent(this);
        }

        /// <summary>
        /// The sender must be a boxed int. The thumbnail selection moves to the item after it, so
        /// sender 1 selects item 2.
        /// </summary>
        private void uc_DeviceThumbNailList_DeviceMoveEvent(object sender, EventArgs e)
        {
            uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex = (int)sender + 1;
            return;
        }

        /// <summary>
        /// When the view is in RTL mode or screen animation is off, this shows the controller
        /// panel, runs the expand storyboard and sizes the device list to the panel; a missing
        /// storyboard skips all three. In every mode it then selects the thumbnail of the first
        /// DMR_LIST entry flagged IsSelectedPlayer. The selection is left unchanged if no entry is
        /// flagged.
        /// </summary>
        private void uc_DeviceList_DeviceItemLoadedEvent(object sender, EventArgs e)
        {
            if (IsLanguageArab || PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck == false)
            {
                Storyboard PannelExpand = Resources["ui_storyBoardPanelExpand"] as Storyboard;

                if (PannelExpand != null)
                {
                    this.ui_panelPlayListController.Visibility = Visibility.Visible;
                    PannelExpand.Begin(this);

                    // SetSize receives the controller panel's current ActualWidth and
                    // ActualHeight, so the device panels follow its laid-out size.
                    uc_DeviceList.SetSize(ui_panelPlayListController.ActualWidth, ui_panelPlayListController.ActualHeight);
                }
            }

            for (int i = 0; i < PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.Count; i++)
            {
                if (PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST[i].IsSelectedPlayer)
                {
                    uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex = i;
                    break;
                }
            }
        }

        /** CP.ListBox 의 SelectedItem 변경 시 접속기기 화면전환  이벤트
         *  - CP.ListBox : 현재 재생중인 기기에 대한 썸내일 리스트
         */
        private void uc_DeviceList_DeviceSelectEvent(object sender, EventArgs e)
        {
            // The sender is a device index; the prev/next buttons pass it directly with null args.
            // It becomes both the thumbnail SelectedIndex and newIndex before
            // CheckSCrollMovePosition runs.
            uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex = (int)sender;
            uc_DeviceThumbNailList.newIndex = (int)sender;
            uc_DeviceThumbNailList.CheckSCrollMovePosition();
        }

        /** CP.ListBox 의 SelectedItem 변경 시 접속기기 화면전환  이벤트
         */
        private void uc_DeviceThumbNailList_DeviceSelectEvent(object sender, EventArgs e)
        {
            // The sender must be a boxed int that is a valid child index of the device container,
            // or the indexing below throws.
            nIndex = (int)sender;
            if (IsLanguageArab || PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck == false)
            {
                // With no animation, the chosen device's panel is hidden and the panel at oldIndex
                // is made visible again. oldIndex -1 means there was no earlier selection, so
                // nothing is restored.
                uc_DeviceList.ui_panelItemContainer.Children[nIndex].Visibility = Visibility.Hidden;

                if (uc_DeviceThumbNailList.oldIndex != -1)
                {
                    uc_DeviceList.ui_panelItemContainer.Children[uc_DeviceThumbNailList.oldIndex].Visibility = Visibility.Visible;
                }
            }
            // The child is cast with as, so a child that is not a FrameworkElement reaches
            // SelectedDevice as null.
            uc_DeviceList.SelectedDevice(uc_DeviceList.ui_panelItemContainer.Children[nIndex] as FrameworkElement);

            //  Device List 열려있으면 자동 Focus 이동
            this.ui_panelPlayerMainView.Focus();

            // In these modes the controller panel is kept visible. With animation on, its
            // visibility is left to CaptureController and the storyboards.
            if (IsLanguageArab || PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck == false)
                this.ui_panelPlayListController.Visibility = Visibility.Visible;
        }

        /** DeviceList의 Device가 선택되었을때 매인의 플레이어 뷰에 적용시켜줌.
         */
        private void CaptureController(int index)
        {
            // Makes the controller panel visible before rendering it to a 96 dpi bitmap at its
            // actual size. The bitmap becomes the capture image of the device item at index.
            this.ui_panelPlayListController.Visibility = Visibility.Visible;

            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.StreamSource = UI.ViewUtil.Helper.CreateBitmapFromVisual(this.ui_panelPlayListController,
                this.ui_panelPlayListController.ActualWidth, this.ui_panelPlayListController.ActualHeight, 96, 96);
            bmp.EndInit();

            // An index past the last child falls back to newIndex; for example, index 4 with 3
            // children uses newIndex. An index of -1 is kept, and the range check below then skips
            // the image.
            if (index > uc_DeviceList.ui_panelItemContainer.Children.Count - 1)
                index = uc_DeviceThumbNailList.newIndex;

            // With no device children the panel stays visible, and no size is set.
            if (uc_DeviceList.ui_panelItemContainer.Children.Count > 0)
            {
                // The child is cast with as to DeviceListItem; a child of another type makes the
                // assignment throw.
                if (index >= 0 && index < uc_DeviceList.ui_panelItemContainer.Children.Count)
                {
                    (uc_DeviceList.ui_panelItemContainer.Children[index] as DeviceListItem).ui_imagePlayListControllerCapture.Source = bmp;
                }

                // Sizing and hiding still happen when the index was out of range and no image was
                // set.
                uc_DeviceList.SetSize(ui_panelPlayListController.ActualWidth, ui_panelPlayListController.ActualHeight);
                this.ui_panelPlayListController.Visibility = Visibility.Hidden;
            }
        }

        /** Add On 버튼이 눌러지면 DmrList를 보여주고 Player화면을 Hide 시켜준다.
         * */
        private void uc_DeviceList_DeviceListVisibilityEvent(object sender, EventArgs e)
        {
            // Removes the thumbnail strip's dim layer and shows the controller panel before
            // ChangeVisibility toggles the device list.
            this.uc_DeviceThumbNailList.ui_panelDimLayer.Visibility = Visibility.Collapsed;
            this.ui_panelPlayListController.Visibility = Visibility.Visible;
            uc_DeviceList.ChangeVisibility();
        }

        private void uc_DeviceList_wavesAnimationHideEvent(object sender, EventArgs e)
        {
            // The collapse path captures the item at oldIndex, while the expand path in
            // uc_DeviceList_wavesAnimationEvent captures newIndex.
            CaptureController(uc_DeviceThumbNailList.oldIndex);

            Storyboard wavesStoryboard = Resources["ui_storyBoardPanelCollapse"] as Storyboard;

            // A Completed handler is added on every collapse, because the storyboard is a shared
            // resource looked up each time.
            wavesStoryboard.Completed += wavesStoryboard_Completed;
            wavesStoryboard.Begin();
        }

        /// <summary>
        /// The sender is the finished clock, cast with as to ClockGroup, and the handler is removed
        /// from that clock's Completed event.
        /// </summary>
        private void wavesStoryboard_Completed(object sender, EventArgs e)
        {
            (sender as ClockGroup).Completed -= wavesStoryboard_Completed;
        }

        private void uc_DeviceList_wavesAnimationEvent(object sender, EventArgs e)
        {
            // The capture runs before the expand storyboard starts, so the device item receives
            // the controller image first.
            CaptureController(uc_DeviceThumbNailList.newIndex);

            Storyboard wavesStoryboard = Resources["ui_storyBoardPanelExpand"] as Storyboard;

            wavesStoryboard.Begin();
        }

        #endregion

        #region Game Loading View
        /// <summary>
        /// Runs the expand storyboard, shows the no-device-connected control and removes the
        /// thumbnail dim layer.
        /// </summary>
        private void uc_DeviceList_InitPlyerMainViewEvent(object sender, EventArgs e)
        {
            Storyboard wavesStoryboard = Resources["ui_storyBoardPanelExpand"] as Storyboard;

            wavesStoryboard.Begin();
            this.uc_NoDeviceConnected.Visibility = Visibility.Visible;

            this.uc_DeviceThumbNailList.ui_panelDimLayer.Visibility = Visibility.Collapsed;

         
        }

        #endregion

        #region Keyboard Handling

        /// <summary>
        /// Dispatch is by RoutedCommand.Name, so a case runs only when the name matches exactly.
        /// Non-routed and unnamed commands return early, and unknown names fall through the switch
        /// with no effect.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RoutedCommand rc = e.Command as RoutedCommand;

            if (rc == null)
            {
                return;
            }

            string CommandString = rc.Name;

            if (string.IsNullOrEmpty(CommandString))
            {
                return;
            }

            switch (CommandString)
            {
                case "PlayListPlay":
                    {
                        PlayerMainViewModel.Instance.PlayListVM.PlaySelectedItem();
                    }
                    break;


                case "PlayListSelectAll":
                    {
                        uc_PlayList.SelectAll();
                    }
                    break;

                case "PlayListDelete":
                    {
                        uc_PlayList.RemoveSelectedItems();
                    }
                    break;

                case "PlayListInfo":
                    {
                        uc_PlayList.ShowInfoPopup();
                    }
                    break;
                // Device stepping is dropped, not queued, while the static
                // DeviceList.IsAnimationing flag is set. SelectDevice(false) steps back and
                // SelectDevice(true) steps forward.
                case "DeviceListPrev":
                    if (!DeviceList.IsAnimationing)
                        uc_DeviceList.SelectDevice(false);
                    break;
                case "DeviceListNext":
                    if (!DeviceList.IsAnimationing)
                        uc_DeviceList.SelectDevice(true);
                    break;
                    
            }
        }

        /// <summary>
        /// Uses the same name-based dispatch, but each case first checks the play controller panel
        /// view model. It then runs the matching button's Command with null, so keys reach the same
        /// commands as the buttons.
        /// </summary>
        private void PlayControllerCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RoutedCommand rc = e.Command as RoutedCommand;

            if (rc == null)
                return;

            string CommandString = rc.Name;

            if (string.IsNullOrEmpty(CommandString))
                return;

            PlayControllerPanelViewModel vm = PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM;

            switch (CommandString)
            {

                case "PlayControllerPlayPause":
                    // Play/pause also requires IsPlayable, while prev and next only need items, no
                    // slide show and no loading.
                    if (vm.ExistPlayListItems && !vm.CurrentItemOnSlideShow && !vm.IsLoading && vm.IsPlayable)
                    {
                        uc_PlayController.ui_togglebuttonPlayPause.Command.Execute(null);
                    }
                    break;

                case "PlayControllerPrev":
                    if (vm.ExistPlayListItems && !vm.CurrentItemOnSlideShow && !vm.IsLoading)
                    {
                        uc_PlayController.ui_buttonPrev.Command.Execute(null);
                    }
                    break;

                case "PlayControllerNext":
                    if (vm.ExistPlayListItems && !vm.CurrentItemOnSlideShow && !vm.IsLoading)
                    {
                        uc_PlayController.ui_buttonNext.Command.Execute(null);
                    }
                    break;

                case "PlayControllerStop":
                    // Stop does not check IsLoading; instead it is skipped when the player is
                    // already STOPPED.
                    if (vm.ExistPlayListItems && !vm.CurrentItemOnSlideShow && vm.PlayState != AllShare.Media.Player.PlayerState.STOPPED)
                    {
                        uc_PlayController.ui_buttonStop.Command.Execute(null);
                    }
                    break;

                case "PlayControllerVolumeUp":
                    if (!vm.CurrentItemOnSlideShow)
                    {
                        // Volume changes by 0.1 from the slider's current value, so 0.5 becomes
                        // 0.6. The value is not clamped here before it is passed on.
                        PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_VOLUME_VALUE_CHANGED(this.uc_PlayController.ui_sliderSound.Value + 0.1);
                    }
                    break;

                case "PlayControllerVolumeDown":
                    if (!vm.CurrentItemOnSlideShow)
                    {
                        PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_VOLUME_VALUE_CHANGED(this.uc_PlayController.ui_sliderSound.Value - 0.1);
                    }
                    break;

                case "PlayControllerSeekBack":
                    if (!vm.IsLoading)
                    {
                        // Both seeks pass the literal 5 as the command parameter. They are blocked
                        // only while loading, not during a slide show.
                        AllShareCommandBindings.Instance.cb_CMD_MovePositionBackward.Command.Execute(5);
                    }
                    break;

                case "PlayControllerSeekForward":
                    if (!vm.IsLoading)
                    {
                        AllShareCommandBindings.Instance.cb_CMD_MovePositionForward.Command.Execute(5);
                    }
                    break;
            }
        }
        #endregion

        #region Test Function

        private void Test1_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Test2_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
