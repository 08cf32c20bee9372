/*
 * Handles per-row actions on the player settings page: an info button opens a modal device-detail
 * popup for the row, and a rename toggle swaps the row's label for an editable text box. Renaming
 * is a chain of handlers. The toggle click finds the row's label and box, ReName shows the box and
 * attaches the key and focus handlers, Enter takes focus away, and losing focus restores the label
 * and unchecks the toggle. Controls are found by walking the visual tree up to the row's
 * ListBoxItem and back down by name or type.
 */
using UIControl = UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AllShareSetting.SettingViewModels;

namespace AllShareSetting.View.Page
{
    /// <summary>
    /// PageSettingPlayer.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PageSettingPlayer : UserControl
    {
        public PageSettingPlayer()
        {
            InitializeComponent();
        }

        private void ui_buttonInfomation_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button inherits its row's DataContext, so this yields the player element
            // bound to that row; clicks from rows bound to anything else are ignored.
            SettingPlayerElementViewModel element = (sender as FrameworkElement).DataContext as SettingPlayerElementViewModel;
            if (element == null)
                return;

            DeviceInfoPopupViewModel viewModel = new DeviceInfoPopupViewModel(element.GetModel.DeviceDetail);
            UIControl.Dialogs.ModalWindowFrame popup = new UIControl.Dialogs.ModalWindowFrame(UIControl.ViewUtil.POPUPTYPE.DEVICE_INFO_POPUP, viewModel, new Dialog.DeviceInfoPopup(), Common.Resources.Res.ASH_Popup_DeviceInfo);
            // ShowDialog blocks until the popup closes.
            popup.ShowDialog();
        }

        private void ReName(TextBlock textBlock, TextBox textBox)
        {
            // Focusable is reset here because a previous Enter in this box turned it off.
            textBox.Focusable = true;
            textBlock.Visibility = Visibility.Collapsed;
            textBox.Visibility = Visibility.Visible;
            textBox.Focus();
            textBox.SelectAll();
            // LostFocus is detached again when editing ends, but KeyDown stays attached after each
            // rename.
            textBox.LostFocus += new RoutedEventHandler(ui_listBoxPlayListTextBox_LostFocus);
            textBox.KeyDown += new KeyEventHandler(ui_listBoxPlayListTextBox_KeyDown);
        }

        private void ui_listBoxPlayListTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box != null)
            {
                DependencyObject obj = box.Parent;
                if (obj != null)
                {
                    // The label is located as the first TextBlock under the box's parent
                    // container, so it must share a parent with the box.
                    TextBlock textBlock = UIControl.ViewUtil.Helper.FindChild(obj, typeof(TextBlock)) as TextBlock;
                    if (textBlock != null)
                    {
                        textBlock.Visibility = Visibility.Visible;
                        box.Visibility = Visibility.Collapsed;

                        box.LostFocus -= new RoutedEventHandler(ui_listBoxPlayListTextBox_LostFocus);

                        ListBoxItem item = UIControl.ViewUtil.Helper.FindByParentType(textBlock, typeof(ListBoxItem)) as ListBoxItem;
                        if (item != null)
                        {
                            ToggleButton button = UIControl.ViewUtil.Helper.FindChild(item, "ui_buttonRename") as ToggleButton;
                            if (button != null)
                            {
                                // Unchecking the toggle lets the next click start a new rename.
                                button.IsChecked = false;
                            }
                        }
                    }
                }
            }
        }

        private void ui_listBoxPlayListTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box != null)
            {
                if (e.Key == Key.Return || e.Key == Key.Return)	// 'Enter' 키입력
                {
                    // With focusability turned off, the box gives up keyboard focus, which fires
                    // the LostFocus handler that ends editing.
                    box.Focusable = false;
                    e.Handled = true;
                }
            }
        }

        private void ui_buttonRename_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            if (button != null)
            {
                // Only the click that checks the toggle starts editing; a click that unchecks it
                // does nothing here.
                if (button.IsChecked.GetValueOrDefault() == true && button.IsChecked != null)
                {
                    ListBoxItem item = UIControl.ViewUtil.Helper.FindByParentType(button, typeof(ListBoxItem)) as ListBoxItem;
                    if (item != null)
                    {
                        TextBlock textBlock = UIControl.ViewUtil.Helper.FindChild(item, "ui_textBlockRename") as TextBlock;
                        TextBox textBox = UIControl.ViewUtil.Helper.FindChild(item, "ui_textBoxRename") as TextBox;
                        if (textBlock != null && textBox != null)
                            ReName(textBlock, textBox);
                    }
                }
            }
        }
    }
}
