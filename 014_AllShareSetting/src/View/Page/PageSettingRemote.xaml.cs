/*
 * Code-behind for the remote-device page. It catches clicks that bubble up from the option panel
 * and from the device list, and writes the results into the SettingRemoteViewModel held in
 * DataContext. For a click in the list, the clicked ListBoxItem is turned into an index. A plain
 * Button removes that entry from the view-model list, and a radio button sets the entry's IsAllow
 * and marks the settings as changed. In the option panel, the checked radio button is turned into
 * an AllowPlay value. The delete handler removes a device through the model instead.
 */
using System.Windows;
using System.Windows.Controls;
using AllShareCore.Models.Setting;
using UI.ViewUtil;
using AllShareSetting.SettingViewModels;

namespace AllShareSetting.View.Page
{
    /// <summary>
    /// PageSettingRemote.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PageSettingRemote : UserControl
    {
        public PageSettingRemote()
        {
            InitializeComponent();
            // Button.ClickEvent is the routed ButtonBase click and RadioButton derives from
            // ButtonBase, so one handler per container sees clicks from every button and radio
            // button inside it.
            ui_borderOptionPanel.AddHandler(Button.ClickEvent, new RoutedEventHandler(RadioButton_Click));
            ui_listboxDevice.AddHandler(Button.ClickEvent, new RoutedEventHandler(Allow_Click));
        }

        private void Allow_Click(object sender, RoutedEventArgs e)
        {
            var tempSource = e.OriginalSource as FrameworkElement;

            if (tempSource == null)
            {
                return;
            }

            // Walks up from the clicked element to its ListBoxItem; clicks outside an item are
            // ignored.
            var lbItem = Helper.FindParent(e.OriginalSource as FrameworkElement, typeof(ListBoxItem)) as ListBoxItem;

            if (lbItem == null)
            {
                return;
            }

            // The index comes from the ListBox items but is applied to RemoteDeviceList, so both
            // must hold the same entries in the same order.
            int idx = ui_listboxDevice.Items.IndexOf(lbItem.Content);

            if (e.OriginalSource is Button)
            {
                SettingRemoteViewModel _o = this.DataContext as SettingRemoteViewModel;
                if (_o == null)
                {
                    return;
                }
                // Removes only the view-model entry; the model's device list is not touched here.
                _o.RemoteDeviceList.RemoveAt(idx);
            }
            else
            {
                SettingRemoteViewModel _o = this.DataContext as SettingRemoteViewModel;
                if (_o == null)
                {
                    return;
                }

                // Every radio button not named ui_radiobuttonOK counts as deny.
                if ((e.OriginalSource as RadioButton).Name == "ui_radiobuttonOK")
                {
                    _o.RemoteDeviceList[idx].IsAllow = true;
                    _o.SettingRemoteTemp.IsChanged = true;
                }
                else
                {
                    _o.RemoteDeviceList[idx].IsAllow = false;
                    _o.SettingRemoteTemp.IsChanged = true;
                }
            }
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            SettingRemoteViewModel _o = this.DataContext as SettingRemoteViewModel;
            if (_o == null)
            {
                return;
            }
            // Checked in this order; if no radio button is checked, AllowPlay keeps its current
            // value.
            if (ui_radiobuttonAllowPlayAlways.IsChecked == true)
            {
                _o.AllowPlay = WhenPlayRequestedToAllShare.PlayAlways;
            }
            else if (ui_radiobuttonDoNotAllowPlay.IsChecked == true)
            {
                _o.AllowPlay = WhenPlayRequestedToAllShare.NeverPlay;
            }
            else if (ui_radiobuttonAskPopup.IsChecked == true)
            {
                _o.AllowPlay = WhenPlayRequestedToAllShare.AskMe;
            }
        }

        private void Button_DeleteClick(object sender,RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement) || (sender as FrameworkElement).DataContext == null || !((sender as FrameworkElement).DataContext is DeviceViewModel))
            {
                return;
            }
            var device = (sender as FrameworkElement).DataContext as DeviceViewModel;

            if (device != null)
            {
                SettingRemoteViewModel _o = this.DataContext as SettingRemoteViewModel;
                if (_o != null)
                {
                  // Removes through the model by its underlying device; the list entry disappears
                  // through OnRemoteDeviceRemoved if the model raises RemoteDeviceRemoved.
                  _o.COMMAND_RemoveRemoteDevice(device.GetModel);
                }
            }
        }
    }
}
