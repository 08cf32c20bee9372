/*
 * Code-behind for a file information popup. The two radio buttons switch between the basic and
 * option tabs. Confirm and cancel close the popup with OK or Cancel. The file path button opens
 * Explorer with the file selected, or shows a notice if the file is missing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AllShareSetting.View.Dialog
{
    /// <summary>
    /// FileInfoPopup.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FileInfoPopup : UserControl
    {
        public FileInfoPopup()
        {
            InitializeComponent();
            ui_radioButtonBasicInfo.IsChecked = true;

            // The handler removes itself, so focus moves to the confirm button only on the first
            // load.
            Loaded += new RoutedEventHandler(FileInfoPopup_Loaded);
        }

        private void FileInfoPopup_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(FileInfoPopup_Loaded);

            ui_buttonConfirm.Focus();
        }

        private void ui_radioButtonBasicInfo_Checked(object sender, RoutedEventArgs e)
        {
            ui_tabItemBasicInfo.IsSelected = true;
        }

        private void ui_radioButtonOptionInfo_Checked(object sender, RoutedEventArgs e)
        {
            ui_tabItemOptionInfo.IsSelected = true;
        }

        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            UI.ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
        }

        private void ui_buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            UI.ViewUtil.PopupHelper.Close(this, MessageBoxResult.Cancel);
        }

        private void ui_buttonFilePath_Click(object sender, RoutedEventArgs e)
        {
            Button buttonFilePath = sender as Button;
            if (null == buttonFilePath) return;

            // Any exception from the check, the dialog or the process start is caught and dropped,
            // so a failed click does nothing more.
            try
            {
                // Content that is not a string gives null; File.Exists returns false for null, so
                // the notice is shown.
                String strFilePath = buttonFilePath.Content as string;

                if (!System.IO.File.Exists(strFilePath))
                {
                    UI.Dialogs.ModalWindowFrame modalWindowFrame = new UI.Dialogs.ModalWindowFrame(UI.ViewUtil.POPUPTYPE.DEFAULT_POPUP, Common.Resources.Res.ASH_Popup_Notice, Common.Resources.Res.ASH_Popup_RemotePlayFailed_MEDIA_NOT_EXIST, UI.ViewUtil.POPUPOPTION.NONE, new UI.Dialogs.DefaultPopupContent());
                    modalWindowFrame.ShowDialog();
                    return;
                }

                // The /select switch opens Explorer with the file highlighted, and the quotes keep
                // a path containing spaces as one argument.
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + strFilePath + "\"");
            }
            catch
            {
            }
        }
    }
}
