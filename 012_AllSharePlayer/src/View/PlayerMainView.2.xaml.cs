/*
 * Code-behind for the player's main screen, tying together a large device list (uc_DeviceList), a
 * thumbnail strip (uc_DeviceThumbNailList), the playlist and the play controller. The constructor
 * chooses a layout from the main window's RTL flag, kept in the static IsLanguageArab, and wires
 * events so that picking a device in one list selects the same index in the other; indexes refer
 * to uc_DeviceList.ui_panelItemContainer.Children. With screen animation on, the controller panel
 * is rendered to a bitmap and shown inside a device item while expand or collapse storyboards run;
 * in RTL mode or with animation off, the live panel is shown instead. Two command handlers map
 * routed command names to playlist, device-switching and playback actions, each gated on
 * view-model state.
 */
using AllSharePlayer.PlayerViewModels;
using AllShareCore;
using AllShareCore.Commands;
using AllShareCore.Models;
using AllShareCore.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using System.Windows.Media.Animation;

using UI.ViewUtil;

using System.Windows.Threading;
using AllShareCore.EventHandler;
namespace AllSharePlayer.View
{
    /// <summary>
    /// Interaction logic for PlayerMainView.xaml
    /// </summary>
    public partial class PlayerMainView : UserControl
    {

        public PlayerMainView()
        {
            InitializeComponent();

            // Reads IsRTLModeProperty from the application's main window, so that window must
            // already exist when this view is built. In RTL mode the large item container is
            // collapsed and the prev/next buttons do the navigating; otherwise those buttons are
            // hidden.
            if (((bool)Application.Current.MainWindow.GetValue(DependencyProperties.IsRTLModeProperty)))
            {
                uc_DeviceList.ui_panelItemContainer.Visibility = Visibility.Collapsed;
                // Because the field is static, the value set here is seen by every instance and by
                // the handlers below that test it.
                IsLanguageArab = true;
            }
            else
            {
                ui_buttonPrevDevice.Visibility = Visibility.Collapsed;
                ui_buttonNextDevice.Visibility = Visibility.Collapsed;
            }

            uc_DeviceList.wavesAnimationEvent += new DeviceList.wavesAnimationDelegate(uc_DeviceList_wavesAnimationEvent);
            uc_DeviceList.wavesAnimationHideEvent += new DeviceList.wavesAnimationDelegate(uc_DeviceList_wavesAnimationHideEvent);
            uc_DeviceList.DeviceSelectEvent += new DeviceList.DeviceSelectDelegate(uc_DeviceList_DeviceSelectEvent);
            uc_DeviceList.DeviceItemLoadedEvent += new DeviceList.DeviceItemLoadedDelegate(uc_DeviceList_DeviceItemLoadedEvent);
            uc_DeviceList.DeviceListVisibilityEvent += new DeviceList.DeviceListVisibilityDelegate(uc_DeviceList_DeviceListVisibilityEvent);
            uc_DeviceThumbNailList.DeviceSelectEvent += new DeviceThumbnailList.DeviceSelectDelegate(uc_DeviceThumbNailList_DeviceSelectEvent);
            uc_DeviceThumbNailList.DeviceMoveEvent += new DeviceThumbnailList.DeviceMoveDelegate(uc_DeviceThumbNailList_DeviceMoveEvent);
            this.Loaded += new RoutedEventHandler(PlayerMainView_Loaded);
            this.ui_panelPlayListController.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ui_panelPlayListController_PreviewMouseLeftButtonDown);           
            // The navigation buttons get Click handlers only in RTL mode, the one layout where
            // they are visible.
            if (IsLanguageArab)
            {

                this.ui_buttonPrevDevice.Click += new RoutedEventHandler(ui_buttonPrevDevice_Click);
                this.ui_buttonNextDevice.Click += new RoutedEventHandler(ui_buttonNextDevice_Click);
            }

            //Forward Command Bidings
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_MovePositionForward);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_MovePositionBackward);
        }
        /// <summary>
        /// Index most recently received from the thumbnail list's selection event; it picks the
        /// device item to select.
        /// </summary>
        private int nIndex;
        public static bool IsLanguageArab = false;
        private void ui_buttonNextDevice_Click(object sender, RoutedEventArgs e)
        {
            // Moves one device forward from the thumbnail list's current index. At the last
            // device nothing happens.
            if (uc_DeviceThumbNailList.newIndex + 1 >= uc_DeviceList.ui_panelItemContainer.Children.Count)
                return;
            // The target index is passed as the sender, boxed, and the select handler casts it
            // back to int. Example: newIndex 2 with 5 items selects 3; at newIndex 4 the check 5
            // >= 5 returns first.
            uc_DeviceList_DeviceSelectEvent(uc_DeviceThumbNailList.newIndex + 1,null);
        }

        private void ui_buttonPrevDevice_Click(object sender, RoutedEventArgs e)
        {
            // Moves one device back; at the first device nothing happens.
            if (uc_DeviceThumbNailList.newIndex - 1 < 0)
                return;
            // Routes through the same select handler, so the thumbnail selection and newIndex stay
            // in step.
            uc_DeviceList_DeviceSelectEvent(uc_DeviceThumbNailList.newIndex - 1, null);
        }

        void ui_panelPlayListController_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // As a Preview (tunnelling) handler, this runs before child controls see the press and
            // moves keyboard focus to the play/pause toggle.
            this.uc_PlayController.ui_togglebuttonPlayPause.Focus();
        }

        void PlayerMainView_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes to the device list view model's add and remove notifications once the
            // view has loaded.
            PlayerMainViewModel.Instance.DeviceListrVM.DeviceAddedEvent += new DeviceListViewModel.DeviceAddedRemoveDelegate(DeviceListrVM_DeviceAddedEvent);
            PlayerMainViewModel.Instance.DeviceListrVM.DeviceRemovedEvent += new DeviceListViewModel.DeviceAddedRemoveDelegate(DeviceListrVM_DeviceRemovedEvent);
           
        }

        void DeviceListrVM_DeviceReflashEvent(object sender, PlayerElementModel args)
        {
           
        }
        void DeviceListrVM_DeviceRemovedEvent(object sender, PlayerElementModel args)
        {

        }
        void DeviceListrVM_DeviceAddedEvent(object sender, PlayerElementModel args)
        {
            Helper.GetTopParent(this);
        }

        void uc_DeviceThumbNailList_DeviceMoveEvent(object sender, EventArgs e)
        {
            // The sender carries the current index as a boxed int, and the following thumbnail is
            // selected: sender 3 gives SelectedIndex 4. Any other sender type throws
            // InvalidCastException.
            this.uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex = (int)sender + 1;
        }

        void uc_DeviceList_DeviceItemLoadedEvent(object sender, EventArgs e)
        {
            // In RTL mode or with animation off there is no snapshot animation, so the live
            // controller panel is shown and expanded directly and the device list is sized to it.
            if (IsLanguageArab || PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck==false)
            {
                // A missing resource yields null through the as-cast, and this block is then
                // skipped.
                Storyboard storyboard = this.Resources["ui_storyBoardPanelExpand"] as Storyboard;
                if (storyboard != null)
                {
                    this.ui_panelPlayListController.Visibility = Visibility.Visible;
                    storyboard.Begin(this);
                    uc_DeviceList.SetSize(this.ui_panelPlayListController.ActualWidth, this.ui_panelPlayListController.ActualHeight);
                }
            }

            // Selects the thumbnail at the index of the first DMR_LIST entry marked
            // IsSelectedPlayer, which treats DMR_LIST positions as thumbnail positions. If no
            // entry is marked, the current selection stays.
            for (int i = 0; i < PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.Count; i++)
            {
                if (PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST[i].IsSelectedPlayer)
                {
                    uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex = i;
                    break;
                }
            }
        }

        private void uc_DeviceList_DeviceSelectEvent(object sender, EventArgs e)
        {
            // Sets both SelectedIndex and newIndex, because the prev/next buttons compute from
            // newIndex; then the strip is asked to check its scroll position.
            uc_DeviceThumbNailList.ui_listboxDeviceThumbnail.SelectedIndex = (int)sender;
            uc_DeviceThumbNailList.newIndex = (int)sender;
            uc_DeviceThumbNailList.CheckSCrollMovePosition();
        }

        void uc_DeviceThumbNailList_DeviceSelectEvent(object sender, EventArgs e)
        {
            // The sender is the chosen index and must be within ui_panelItemContainer.Children, or
            // the indexer throws ArgumentOutOfRangeException.
            nIndex = (int)sender;
            if (IsLanguageArab || PlayerMainModel.Instance.SettingInfo.General.IsPlayerScreenAnimationCheck == false)
            { 
                // Without animation the chosen item is hidden while the live panel is in use, and
                // the previously chosen item (oldIndex) is shown again; oldIndex -1 means there
                // was none.
                uc_DeviceList.ui_panelItemContainer.Children[nIndex].Visibility = Visibility.Hidden;
                if (uc_DeviceThumbNailList.oldIndex != -1)
                {
                    uc_DeviceList.ui_panelItemContainer.Children[uc_DeviceThumbNailList.oldIndex].Visibility = Visibility.Visible;
                }
            }
            uc_DeviceList.SelectedDevice(this.uc_DeviceList.ui_panelItemContainer.Children[nIndex] as FrameworkElement);
            ui_panelPlayerMainView.Focus();
            
        }
        /// <summary>
        /// Renders the live controller panel into the image of a device item so the storyboards can
        /// animate a snapshot. The panel is made visible so it can be rendered, then hidden once
        /// the snapshot is in place.
        /// </summary>
        private void CaptureController(int index)
        {

            this.ui_panelPlayListController.Visibility = Visibility.Visible;

            BitmapImage bi = new BitmapImage();
            // StreamSource must be set between BeginInit and EndInit; EndInit then loads the image
            // from the stream.
            bi.BeginInit();
            // 96 DPI is WPF's device-independent unit, so the bitmap's pixel size matches the
            // panel's ActualWidth and ActualHeight.
            bi.StreamSource = Helper.CreateBitmapFromVisual(this.ui_panelPlayListController, ui_panelPlayListController.ActualWidth,ui_panelPlayListController.ActualHeight, 96d, 96d);

            bi.EndInit();
            // An index past the end, for example 5 when there are 3 items, falls back to the
            // thumbnail list's newIndex.
            if (index > (uc_DeviceList.ui_panelItemContainer.Children.Count - 1))
            {
                index = uc_DeviceThumbNailList.newIndex;
            }
            (this.uc_DeviceList.ui_panelItemContainer.Children[index] as DeviceListItem).ui_imagePlayListControllerCapture.Source = bi;
            uc_DeviceList.SetSize(this.ui_panelPlayListController.ActualWidth, this.ui_panelPlayListController.ActualHeight);
            this.ui_panelPlayListController.Visibility = Visibility.Hidden;

        }
        void uc_DeviceList_DeviceListVisibilityEvent(object sender, EventArgs e)
        {
            // Removes the thumbnail dim layer and shows the live panel before the device list
            // switches its own visibility.
            this.uc_DeviceThumbNailList.ui_panelDimLayer.Visibility = Visibility.Collapsed;
            this.ui_panelPlayListController.Visibility = Visibility.Visible;
            uc_DeviceList.ChangeVisibility();
        }

        void uc_DeviceList_wavesAnimationHideEvent(object sender, EventArgs e)
        {
            // The snapshot goes into the previously selected item (oldIndex), and the collapse
            // storyboard then plays from it.
            CaptureController(uc_DeviceThumbNailList.oldIndex);           
            Storyboard storyboard = this.Resources["ui_storyBoardPanelCollapse"] as Storyboard;
            // The handler is attached before Begin so that the completion of this run is observed.
            storyboard.Completed += wavesStoryboard_Completed;
            storyboard.Begin();
        }
        void wavesStoryboard_Completed(object sender, EventArgs e)
        {
            (sender as ClockGroup).Completed -= wavesStoryboard_Completed;
        }

        void uc_DeviceList_wavesAnimationEvent(object sender, EventArgs e)
        {           
            // Captures into the newly selected item (newIndex) before the expand storyboard
            // starts.
            CaptureController(uc_DeviceThumbNailList.newIndex);  
            Storyboard storyboard = this.Resources["ui_storyBoardPanelExpand"] as Storyboard;
            storyboard.Begin();
        }
        #region >>>>>>>>>>> Command Binding

        /// <summary>
        /// Dispatches on RoutedCommand.Name. Commands that are not RoutedCommands, have no name, or
        /// have a name not listed below do nothing.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RoutedCommand routedCommand = e.Command as RoutedCommand;
            if (routedCommand == null) return;
            string commandName = routedCommand.Name;
            if (string.IsNullOrEmpty(commandName))
                return;
            switch (commandName)
            {
                case CommandName.PlayListPlay:
                    PlayerMainViewModel.Instance.PlayListVM.PlaySelectedItem();
                    break;
                case CommandName.PlayListSelectAll:
                    this.uc_PlayList.SelectAll();
                    break;
                case CommandName.PlayListDelete:
                    this.uc_PlayList.RemoveSelectedItems();
                    break;
                case CommandName.PlayListRefresh:
                    // Runs the refresh button's bound command with a null parameter, so that
                    // button must have a Command set.
                    this.uc_PlayList.ui_buttonReFreshList.Command.Execute(null);
                    break;
                case CommandName.PlayListInfo:
                    this.uc_PlayList.ShowInfoPopup();
                    break;

               

                #region Device Changing
                case CommandName.DeviceListPrev:
                    // Device switching is ignored while DeviceList.IsAnimationing is true.
                    if (DeviceList.IsAnimationing == false)
                        this.uc_DeviceList.SelectDevice(false);
                    break;
                case CommandName.DeviceListNext:
                      if (DeviceList.IsAnimationing == false)
                        this.uc_DeviceList.SelectDevice(true);
                    break;
                #endregion

            }

        }

        /// <summary>
        /// Routes playback commands by name, each gated on the play-controller panel view model.
        /// Play/pause needs items, no slide show, no loading and a playable item; prev/next drop
        /// the playable check; stop needs items, no slide show and a state other than Stop; volume
        /// needs only no slide show; seek needs only no loading.
        /// </summary>
        private void PlayControllerCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RoutedCommand routedCommand = e.Command as RoutedCommand;
            if (routedCommand == null) return;
            string commandName = routedCommand.Name;
            if (string.IsNullOrEmpty(commandName))
                return;
          
            PlayControllerPanelViewModel contentControllerVM = PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM;
            switch (commandName)
            {
                case CommandName.PlayControllerPlayPause:
                    if (contentControllerVM.ExistPlayListItems && contentControllerVM.CurrentItemOnSlideShow==false && contentControllerVM.IsLoading==false && contentControllerVM.IsPlayable)
                        this.uc_PlayController.ui_togglebuttonPlayPause.Command.Execute(null);
                    break;
                case CommandName.PlayControllerPrev:
                    if (contentControllerVM.ExistPlayListItems && contentControllerVM.CurrentItemOnSlideShow == false && contentControllerVM.IsLoading == false)
                        this.uc_PlayController.ui_buttonPrev.Command.Execute(null);
                    break;
                case CommandName.PlayControllerNext:
                    if (contentControllerVM.ExistPlayListItems && contentControllerVM.CurrentItemOnSlideShow == false && contentControllerVM.IsLoading == false)
                        this.uc_PlayController.ui_buttonNext.Command.Execute(null);
                    break;
                case CommandName.PlayControllerStop:
                    if (contentControllerVM.ExistPlayListItems && contentControllerVM.CurrentItemOnSlideShow==false &&  contentControllerVM.PlayState != AllShare.Media.Player.PlayerState.Stop)
                        this.uc_PlayController.ui_buttonStop.Command.Execute(null);
                    break;
                case CommandName.PlayControllerVolumeUp:
                    if (contentControllerVM.CurrentItemOnSlideShow==false)
                        PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_VOLUME_VALUE_CHANGED(this.uc_PlayController.ui_sliderSound.Value + 0.1d);
                    break;
                case CommandName.PlayControllerVolumeDown:
                    if (contentControllerVM.CurrentItemOnSlideShow==false)
                        PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_VOLUME_VALUE_CHANGED(this.uc_PlayController.ui_sliderSound.Value - 0.1d);
                    break;
                
                #region Seek Start
                case CommandName.PlayControllerSeekBack:
                    if (contentControllerVM.IsLoading == false)
                        AllShareCommandBindings.Instance.cb_CMD_MovePositionBackward.Command.Execute(5);
                    break;
                case CommandName.PlayControllerSeekForward:
                    if (contentControllerVM.IsLoading == false)
                        AllShareCommandBindings.Instance.cb_CMD_MovePositionForward.Command.Execute(5);
                    break;
                #endregion
                
            }

        }
   
        #endregion

        /// <summary>
        /// Adds eight placeholder players named "Test" plus the current time and marks the last
        /// DMR_LIST entry as added, which relies on that entry being the one just added. The
        /// default DateTime text stops at whole seconds, so names made within the same second
        /// repeat.
        /// </summary>
        private void Test1_Click(object sender, RoutedEventArgs e)
        {

            for (int i = 0; i < 8; i++)
            {
                string timestemp = "Test" + System.DateTime.Now;
                PlayerElementModel selectedPlayer = new PlayerElementModel(true, false, timestemp, "CellPhone", "Device2", AllShareConfigurationData.DMRDefaultUri, AllShareConfigurationData.DMRDefaultUri_Large);
            PlayerMainModel.Instance.PlayerListM.AddPlayerElement(selectedPlayer);
            PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST[PlayerMainViewModel.Instance.DeviceListrVM.DMR_LIST.Count -1].IsPlayerAdded = true;
            }
        }
        private void Test2_Click(object sender, RoutedEventArgs e)
        {
            // Finds the currently selected player by its UDN before queuing its removal.
            string prevDevice = PlayerMainModel.Instance.SelectedPlayer.DeviceUDN; 
 
            PlayerElementModel removeDevice = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(prevDevice);
            // BeginInvoke queues the removal on the UI dispatcher to run after this handler
            // returns; it acts on the element captured by the lookup above.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                      (Action)delegate()
                      {
                          removeDevice.IsConnectedPlayer = false;
                          PlayerMainModel.Instance.PlayerListM.RemovePlayerElement(removeDevice);
                      });
        }

    }
}
