/*
 * Code-behind for a permission page that handles clicks bubbling up from its option panel and
 * device list. Option-panel radio buttons set the view model's IsAllowRemotePlay. Clicks inside a
 * device list item either remove that device or set its IsAllow flag, depending on whether the
 * source is a Button or a radio button. Each click handler reads a SettingPermissionViewModel from
 * DataContext and does nothing when there is none. The device list's scroll viewer moves one page
 * per wheel event.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AllShareSetting.SettingViewModels;
using UI.ViewUtil;
using System;
using System.Windows.Media.Animation;

namespace AllShareSetting.View.Page {
	/// <summary>
	/// PageSettingPermission.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class PageSettingPermission : UserControl {
		public PageSettingPermission() {
			InitializeComponent();
			// Click is a bubbling routed event, so these handlers see clicks from any ButtonBase
			// descendant, radio buttons included.
			ui_borderOptionPanel.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(RadioButton_Click));
			ui_listboxDevice.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(Allow_Click));
		}

		#region EventHandler
		private void Allow_Click(object sender, RoutedEventArgs e)
		{
			FrameworkElement fe = e.OriginalSource as FrameworkElement;
			if (fe == null)
				return;

			// Climbs from the clicked element to its ListBoxItem; clicks outside an item are
			// ignored.
			ListBoxItem item = Helper.FindParent(e.OriginalSource as FrameworkElement, typeof(ListBoxItem)) as ListBoxItem;
			if (item == null) return;
			// pos indexes RemoteDeviceList below, which relies on the list box items coming from
			// that collection in the same order.
			int pos = ui_listboxDevice.Items.IndexOf(item.Content);
			if (e.OriginalSource is Button)
			{
				SettingPermissionViewModel model = this.DataContext as SettingPermissionViewModel;
				if (model == null)
					return;
				model.RemoteDeviceList.RemoveAt(pos);
			}
			else
			{
			
				SettingPermissionViewModel model = this.DataContext as SettingPermissionViewModel;
				if (model == null)
					return;
				// The radio button named ui_radiobuttonOK allows the device and any other denies
				// it; both branches flag the settings as changed.
				if ((e.OriginalSource as RadioButton).Name == "ui_radiobuttonOK") {
					model.RemoteDeviceList[pos].IsAllow = true;
					model.SettingRemoteTemp.IsChanged = true;
				} else {
					model.RemoteDeviceList[pos].IsAllow = false;
					model.SettingRemoteTemp.IsChanged = true;
				}

			}
				
		}

		private void RadioButton_Click(object sender, RoutedEventArgs e) {
			SettingPermissionViewModel model = this.DataContext as SettingPermissionViewModel;
			if (model == null)
				return;

			// If neither radio button is checked, IsAllowRemotePlay keeps its value.
			if (this.ui_radiobuttonAllowPlayAlways.IsChecked == true) {
				model.IsAllowRemotePlay = true;
			} else if (this.ui_radiobuttonDoNotAllowPlay.IsChecked == true) {
				model.IsAllowRemotePlay = false;
			}
		}

		private void Button_DeleteClick(object sender, RoutedEventArgs e) {
			// Returns unless the sender carries a DeviceViewModel as its DataContext; the wrapped
			// model is then passed to the removal command.
			if (!(sender is FrameworkElement) || (sender as FrameworkElement).DataContext == null || !((sender as FrameworkElement).DataContext is DeviceViewModel)) {
				return;
			}
			DeviceViewModel deviceVM = (sender as FrameworkElement).DataContext as DeviceViewModel;

			if (deviceVM != null) {
				SettingPermissionViewModel model = this.DataContext as SettingPermissionViewModel;
				if (model != null) {
					model.COMMAND_RemoveRemoteDevice(deviceVM.GetModel);
				}
			}
		}

		private void ui_listboxDevice_Loaded(object sender, RoutedEventArgs e) {
			// The wheel hook goes on the ScrollViewer inside the list box, found by searching its
			// visual children.
			ScrollViewer sv = Helper.FindChild(sender as DependencyObject, typeof(ScrollViewer)) as ScrollViewer;
			if (sv != null) {
				sv.PreviewMouseWheel += new MouseWheelEventHandler(ui_scrollViewerDevice_PreviewMouseWheel);
			}
		}

		private void ui_scrollViewerDevice_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
			ScrollViewer sv = sender as ScrollViewer;

			if (sv != null) {
				// A negative Delta, a roll toward the user, pages down; marking the event handled
				// stops the default line scrolling.
				if (e.Delta < 0) {
					sv.PageDown();
				} else {
					sv.PageUp();
				}

				e.Handled = true;
			}
		}
		#endregion EventHandler
	}
}
