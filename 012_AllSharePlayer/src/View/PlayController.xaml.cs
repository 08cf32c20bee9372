/*
 * Code-behind for the play-controller control: it forwards UI events to the shared
 * PlayerMainViewModel.Instance.PlayControllerVM rather than holding playback state itself. The
 * constructor registers shared command bindings. Slider handlers push volume and seek values, and
 * mouse capture marks when a timeline drag starts and ends. The send-to-device button fills a
 * device context menu from a popup view model stored in a field, which a menu-item click then
 * consumes and clears. Changes to the play-state text block's IsEnabled are pushed to the delete
 * controls of the enclosing PlayerMainView and to the main window.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AllSharePlayer.PlayerViewModels;
using AllShareCore.Models;
using UI.ViewUtil;
using Common;
using Common.Resources;
using AllSharePlayer.PlayerViewModels.Popup;

namespace AllSharePlayer.View
{
	/// <summary>
	///	Popup창에서 다른 Player로 컨텐츠 전송 - Play controller가 DMR을 포함하는 UI에 들어 있으므로
	/// 다른 DMR에게 컨텐츠를 전송 시킬 수 있다.
	/// 컨텐츠 영역의 클릭, play controller의 title, thumbnail 클릭)
	/// </summary>
	/// 
	public partial class PlayController : UserControl
	{
        /// <summary>
        /// Last position sent to the view model, so a ValueChanged that repeats it is not sent
        /// again; it starts at 0.0, so a first change to 0 is skipped.
        /// </summary>
        private double SeekPosition;

        /// <summary>
        /// Created on each send-to-device click and cleared by the next menu-item click.
        /// </summary>
        private PlayCurrentMediaOnTargetPlayerPopupViewModel _playCurrentMediaVM = null;

		/// <summary>
		/// Found lazily on the first play-state change; while it stays null, the lookup is retried
		/// on every change.
		/// </summary>
		private PlayerMainView _playerMainView = null;

		public PlayController()
		{
			InitializeComponent();

			// PlayController에서 필요한 명령 구성 
			this.CommandBindings.Add(AllShareCore.Commands.AllShareCommandBindings.Instance.cb_CMD_Pause);
			this.CommandBindings.Add(AllShareCore.Commands.AllShareCommandBindings.Instance.cb_CMD_Stop);
			this.CommandBindings.Add(AllShareCore.Commands.AllShareCommandBindings.Instance.cb_CMD_Mute);

			this.CommandBindings.Add(AllShareCore.Commands.AllShareCommandBindings.Instance.cb_CMD_PlayPause);
			this.CommandBindings.Add(AllShareCore.Commands.AllShareCommandBindings.Instance.cb_CMD_PlayPrev);
			this.CommandBindings.Add(AllShareCore.Commands.AllShareCommandBindings.Instance.cb_CMD_PlayNext);

			this.CommandBindings.Add(AllShareCore.Commands.AllShareCommandBindings.Instance.cb_CMD_SetRepeatMode);
			this.CommandBindings.Add(AllShareCore.Commands.AllShareCommandBindings.Instance.cb_CMD_PlayCurrentMediaOnTargetPlayer);
		}

        // PlayerBar
        private void ui_sliderSound_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Each volume slider change is forwarded at once, with no duplicate check.
            PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_VOLUME_VALUE_CHANGED(e.NewValue);
        }

        private void ui_playerBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (SeekPosition != e.NewValue)
            {
                // For example, values 10, 10, 12 send a position change only for the first 10 and
                // for 12.
                PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_POSITION_VALUE_CHANGED(e.NewValue);
                SeekPosition = e.NewValue;
            }
        }

        private void ui_textbolckDMRName_Click(object sender, RoutedEventArgs e)
        {
            // The dialog shows the DeviceDetail of the device currently shown in the controller.
            AllShareSetting.SettingViewModels.DeviceInfoPopupViewModel popupVM = new AllShareSetting.SettingViewModels.DeviceInfoPopupViewModel(PlayerMainViewModel.Instance.PlayControllerVM.CurrentDeviceInfoVM.GetModel.DeviceDetail);

            UI.Dialogs.ModalWindowFrame mb = new UI.Dialogs.ModalWindowFrame(UI.ViewUtil.POPUPTYPE.DEVICE_INFO_POPUP, popupVM, new AllShareSetting.View.Dialog.DeviceInfoPopup(), Res.ASH_Popup_DeviceInfo);
            mb.ShowDialog();
        }

		private void ui_control_GotFocus(object sender, RoutedEventArgs e)
		{
			// PlayController에 focus 가 가야 하는데 포커스가 들어온 control들이 있으면 
			// stoppercation에 전달 해야 한다. 그렇지 않으면 밑으로 계속 전달 되면서 
			// spatial navigation 에서 다른 control로 이동하게 된다.
			//
			this.Focus();
		}

		private void ui_buttonSendToDevice_Click(object sender, RoutedEventArgs e)
		{
            MediaElementModel displayItem = PlayerMainViewModel.Instance.PlayControllerVM.DisplayItem;
            // With nothing displayed, no device menu is built.
            if (displayItem == null)
            {
                return;
            }

			Button b = sender as Button;
            if (b != null)
            {
                // A new view model replaces any earlier one, even if that earlier menu was closed
                // without a choice.
                _playCurrentMediaVM = new PlayCurrentMediaOnTargetPlayerPopupViewModel(displayItem);
                if (_playCurrentMediaVM == null)
                {
                    return;
                }

				ObservableCollection<DeviceItem> deviceList = _playCurrentMediaVM.DeviceList;
				ContextMenu menu = new ContextMenu();

                if (deviceList != null && deviceList.Count != 0)
                {
                    // The 1-based position and the total count go to the helper for each item;
                    // with three devices it gets 1, 2 and 3 of 3.
                    int menuCount = 0;

						foreach (DeviceItem item in deviceList)
                        {
                            menuCount++;

                            MenuItem mi = new MenuItem();
                            mi.Click += new RoutedEventHandler(SendToDeviceMenuItem_Click);
                            UI.ViewUtil.Helper.SetMenuItemDevice(menu, mi, deviceList.Count, menuCount, item, item.DeviceIcon, item.Name, this.FindResource("key_styleSubMenuItem"));
                        }
                }
                else  // NoDevice
                {
                    // An empty or null device list still opens a menu, built by the no-device
                    // helper.
                    UI.ViewUtil.Helper.SetMenuItemNoDevice(menu, this.FindResource("key_styleButtonOrangeMenuItem"), this.FindResource("key_styleSubMenuItem_NoDevice"));
                }

                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                menu.PlacementRectangle = new Rect(57, 28, 0, 0);
                // The menu is attached and opened from code, so a left click shows it at the
                // button.
                b.ContextMenu = menu;
                b.ContextMenu.PlacementTarget = b;
                b.ContextMenu.IsOpen = true;
            }
		}

		private void SendToDeviceMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// to prevent from firing this event twice
			MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
			mi.Click -= SendToDeviceMenuItem_Click;

            // Only a menu item whose DataContext is a DeviceItem triggers the confirm command,
            // which receives that DeviceItem.
            if (_playCurrentMediaVM != null && mi.DataContext != null && mi.DataContext is DeviceItem)
            {
					_playCurrentMediaVM.CMD_Confirm.Execute(mi.DataContext as DeviceItem);
            }

            // Cleared in every case, so a later click on a stale item of an old menu does nothing.
            _playCurrentMediaVM = null;
		}

		// PlayController에서 play state를 변경하면 play controller를 포함하고 있는 UI들(Player, content sharing popup)의
		// delete/edit 버튼의 enable 여부를 바꾸어 준다.
		private void ui_textBlockPlayState_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// NewValue is the boxed bool of IsEnabled and is cast to bool only after this null
			// check.
			if (e.NewValue == null)
			{
				return;
			}
			SetReflectionValue((bool)e.NewValue, sender as Control);
		}

		private void SetReflectionValue(bool isEnabled, Control control)
		{
			// 플레이어에서 DMR에서 플레이 컨트롤을 활성화 시킬 때, 플레이 모드가 변경 되면서 수정/삭제 버튼이 활성화, 비활성화 되버린다.
			// Player

			if (_playerMainView == null)
			{
				_playerMainView = UI.ViewUtil.Helper.FindParent(this, typeof(PlayerMainView)) as PlayerMainView;
			}

			if (_playerMainView == null)
			{
                return;
			}
			
			// PlayerList의 Edit로직은 키가 내려간 상태에서는 Enable되지 말아야한다.
			_playerMainView.uc_PlayList.IsEnabledDelete = isEnabled;
			// PlayerBottomToolArea 내부로직 노출에 대한 외부이벤트 처리
			if (_playerMainView.uc_PlayList.ui_ListViewPlayList.SelectedItems.Count == 0)
            {
				_playerMainView.uc_PlayerBottomToolArea.ui_buttonDelete.IsEnabled = false;
			}
			else 
            {
				_playerMainView.uc_PlayerBottomToolArea.ui_buttonDelete.IsEnabled = isEnabled;
			}
			// The main window receives the same value through a property named IsEnabledDelete,
			// set by reflection.
			ReflectionHelper.SetPropertyValue(Application.Current.MainWindow, "IsEnabledDelete", isEnabled);
		}

		private void ui_sliderTimeline_GotMouseCapture(object sender, MouseEventArgs e)
		{
			// The drag flag stays set for as long as the slider holds mouse capture.
			PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.IsSliderDragStarted = true;
		}

		private void ui_sliderTimeline_LostMouseCapture(object sender, MouseEventArgs e)
		{
			PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.IsSliderDragStarted = false;
			// The flag is cleared before the final slider value is written to MediaPosition, once,
			// when capture is released.
			PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.MediaPosition = ui_sliderTimeline.Value;
		}
	}
}
