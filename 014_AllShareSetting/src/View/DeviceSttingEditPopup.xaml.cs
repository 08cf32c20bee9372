/*
 * Code-behind for an edit popup whose mode, set at construction, picks which of two name text
 * boxes is shown when it first loads. Confirm pushes ui_textboxName's text to its binding source
 * and closes the popup with OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AllShareSetting.SettingViewModels;
using UI.ViewUtil;
using AllShareCore.Util;
namespace AllShareSetting.View {
	/// <summary>
	/// DeviceSettingEditPopup.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class DeviceSttingEditPopup : UserControl {
		public UI.ViewUtil.SETTIONPOPUPMODE mode;
		public DeviceSttingEditPopup(UI.ViewUtil.SETTIONPOPUPMODE mode) {
			InitializeComponent();
			this.mode = mode;
			this.Loaded += new RoutedEventHandler(ServerSettingPopup_Loaded);
			this.DataContextChanged += new DependencyPropertyChangedEventHandler(ServerSettingPopup_DataContextChanged);
			ui_buttonConfirm.Click += new RoutedEventHandler(ui_buttonConfirm_Click);
			
		}

		private void ServerSettingPopup_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
			
		}

		private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e) {
			// Writes the box's current text into its bound source before closing; the ?. skips
			// this when Text has no binding.
			this.ui_textboxName.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
			PopupHelper.Close(this, MessageBoxResult.OK);
		}

		#region EventHandler
		private void ServerSettingPopup_Loaded(object sender, RoutedEventArgs e) {
			// Unhooked at once, so the visibility setup runs only on the first Loaded even if the
			// control is loaded again.
			this.Loaded -= ServerSettingPopup_Loaded;
			// MODE_EDITSERVERNAME shows ui_textboxName; any other mode shows ui_textboxName1
			// instead.
			if (mode == SETTIONPOPUPMODE.MODE_EDITSERVERNAME)
			{
				ui_textboxName.Visibility = Visibility.Visible;
				ui_textboxName1.Visibility = Visibility.Collapsed;
			}
			else
			{
				ui_textboxName.Visibility = Visibility.Collapsed;
				ui_textboxName1.Visibility = Visibility.Visible;
			}
			ui_buttonConfirm.Focus();
		}
		#endregion EventHandler
	}
}
