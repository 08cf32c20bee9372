/*
 * Drives the per-item controls of a server list page: an information button opens a modal
 * device-details dialog, and a rename toggle swaps an item's TextBlock for an editable TextBox. In
 * the rename flow, ui_buttonRename_Click finds the item's named block and box, and ReName shows
 * and focuses the box and attaches handlers. Enter makes the box unfocusable, and LostFocus
 * restores the block and unchecks the toggle. TextChanged trims the typed name to a UTF-8 byte
 * limit, using a shared flag to ignore the change event raised by its own edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AllShareSetting.SettingViewModels;
using Common;
using Common.Resources;
using UI.ViewUtil;
using System.Text;
using UI.Dialogs;

namespace AllShareSetting.View.Page
{
    public partial class PageSettingServer : UserControl
    {
        /// <summary>
        /// The limit counts UTF-8 bytes, not characters: 60 ASCII letters fit, but only 20
        /// characters that take three bytes each.
        /// </summary>
        private const int serverNameMaxLenth = 60;

        /// <summary>
        /// Set while the trimmed text is written back, so the TextChanged raised by that assignment
        /// returns at once instead of trimming again.
        /// </summary>
        private bool isTextChanged = false;
        private int selectStart;

        public PageSettingServer()
        {
            InitializeComponent();
        }

        private void ui_buttonInfomation_Click(object sender, RoutedEventArgs e)
        {
            DMSElementViewModel viewmodel = (sender as FrameworkElement).DataContext as DMSElementViewModel;

            if (viewmodel != null)
            {
                DeviceInfoPopupViewModel popup = new DeviceInfoPopupViewModel(viewmodel.GetModel.DeviceDetail);

                var modalFrame = new ModalWindowFrame(
                    POPUPTYPE.DEVICE_INFO_POPUP,
                    popup,
                    new View.Dialog.DeviceInfoPopup(),
                    Res.ASH_Popup_DeviceInfo);
                modalFrame.ShowDialog();
            }
        }

        private void ReName(TextBlock textBlock, TextBox textBox)
        {
            textBox.Focusable = true;
            textBlock.Visibility = Visibility.Collapsed;
            textBox.Visibility = Visibility.Visible;
            textBox.Focus();
            textBox.SelectAll();
            // LostFocus removes its own subscription when it runs, so each rename attaches it
            // afresh.
            textBox.LostFocus += ui_listBoxPlayListTextBox_LostFocus;
            textBox.KeyDown += ui_listBoxPlayListTextBox_KeyDown;
        }

        private void ui_listBoxPlayListTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                DependencyObject parent = textBox.Parent;
                if (parent != null)
                {
                    // The display TextBlock is found by type under the box's shared parent, not by
                    // the name used in ui_buttonRename_Click.
                    TextBlock hiddenContainer = Helper.FindChild(parent, typeof(TextBlock)) as TextBlock;
                    if (hiddenContainer != null)
                    {
                        hiddenContainer.Visibility = Visibility.Visible;
                        textBox.Visibility = Visibility.Collapsed;
                        textBox.LostFocus -= ui_listBoxPlayListTextBox_LostFocus;
                        ListBoxItem listBoxItem = Helper.FindByParentType(hiddenContainer, typeof(ListBoxItem)) as ListBoxItem;
                        if (listBoxItem != null)
                        {
                            ToggleButton renameBtn = Helper.FindChild(listBoxItem, "ui_buttonRename") as ToggleButton;
                            if (renameBtn != null)
                            {
                                // Resetting the toggle means the next click checks it again and
                                // starts another rename.
                                renameBtn.IsChecked = false;
                            }
                        }
                    }
                }
            }
        }

        private void ui_listBoxPlayListTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                if (e.Key == Key.Return || e.Key == Key.Enter)
                {
                    // Enter is consumed and the box made unfocusable, which ends typing; ReName
                    // sets Focusable back to true before the next edit.
                    textBox.Focusable = false;
                    e.Handled = true;
                }
            }
        }


        private void ui_buttonRename_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton renameBtn = sender as ToggleButton;
            if (renameBtn != null)
            {
                // Only a click that checks the toggle starts a rename; unchecking happens in the
                // LostFocus handler.
                if (renameBtn.IsChecked == true)
                {
                    ListBoxItem listBoxItem = Helper.FindByParentType(renameBtn, typeof(ListBoxItem)) as ListBoxItem;
                    if (listBoxItem != null)
                    {
                        TextBlock textBlock = Helper.FindChild(listBoxItem, "ui_textBlockRename") as TextBlock;
                        TextBox textBox = Helper.FindChild(listBoxItem, "ui_textBoxRename") as TextBox;
                        if (textBlock != null && textBox != null)
                        {
                            ReName(textBlock, textBox);
                        }
                    }
                }
            }
        }

        private void ui_textBoxRename_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isTextChanged == true) return;
            if (sender == null || (sender is TextBox) == false) return;

            TextBox textBox = sender as TextBox;
            selectStart = textBox.SelectionStart;

            // Example: 59 ASCII letters plus one three-byte character give 62 bytes, which is over
            // 60. The first 60 bytes decode to the 59 letters plus one U+FFFD for the partial
            // byte, which is then dropped.
            int nameSize = Encoding.UTF8.GetByteCount(textBox.Text);

            if (nameSize > serverNameMaxLenth)
            {
                isTextChanged = true;

                char[] cutchars = Encoding.UTF8.GetChars(Encoding.UTF8.GetBytes(textBox.Text), 0, serverNameMaxLenth);

                bool isCEfor1240 = false;
                if (cutchars != null && cutchars.Length > 0 && cutchars[cutchars.Length - 1] == '\uFFFD')
                {
                    // A multi-byte character cut at the limit decodes to U+FFFD; drop it.
                    cutchars[cutchars.Length - 1] = '\0';
                    isCEfor1240 = true;
                }

                string result = new string(cutchars);

                if (isCEfor1240)
                {
                    result = result.TrimEnd('\0');
                }

                textBox.Text = result;
                // Puts the caret back at the position captured before the Text assignment.
                textBox.SelectionStart = selectStart;
                isTextChanged = false;
            }
        }
    }
}
