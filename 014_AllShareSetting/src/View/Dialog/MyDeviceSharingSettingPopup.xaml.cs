/*
 * Code-behind for the first-run dialog that sets up sharing from this PC. Folder add and delete
 * events from the sharing control go to the share model of the SettingMyPCShareViewModel data
 * context. Confirm and No both close the hosting modal window and write the share settings back
 * marked as changed. Both then end first-run mode and switch to the contents manager page. The
 * device name box is kept to 60 UTF-8 bytes by two handlers: PreviewTextInput blocks typing at the
 * limit, and TextChanged reverts any edit that goes over it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Util;
using UI.Controls;
using UI.Dialogs;
using UI.ViewUtil;
using AllShareCore;
using AllShareCore.Models.Setting;
using AllShareCore.Models;
using AllShareSetting.SettingViewModels;
using System.Text;
using System.Windows.Input;

namespace AllShareSetting.View.Dialog
{
    public partial class MyDeviceSharingSettingPopup : UserControl
    {
        /// <summary>
        /// A clone of the shared share settings taken when the dialog is created; it feeds the
        /// media-folder command and the IP text, while Confirm and No work on other instances.
        /// </summary>
        SettingShareModel SettingShareTemp = (SettingShareModel)AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share.Clone();
        /// <summary>
        /// The limit counts UTF-8 bytes, not characters: 60 ASCII letters fit, but only 20
        /// three-byte characters such as Korean syllables.
        /// </summary>
        private const int dmsNameMaxLenth = 60;
        /// <summary>
        /// The last name text that fit the limit; TextChanged restores it when an edit goes over.
        /// </summary>
        private string dmsName = "";
        private int selectStart;
        /// <summary>
        /// Set while TextChanged rewrites the text, because that assignment raises TextChanged
        /// again and the re-entered call must return at once.
        /// </summary>
        private Boolean isdmsNameChanged = false;

        public MyDeviceSharingSettingPopup()
        {
            InitializeComponent();

            ui_ControlFolderSharing.AddFolderEvent +=new ControlFolderSharing.SelectFolderDelegate(ui_ControlFolderSharing_AddFolderEvent);
            ui_ControlFolderSharing.DeleteFolderEvent +=new ControlFolderSharing.SelectFolderDelegate(ui_ControlFolderSharing_DeleteFolderEvent);

            this.ui_buttonConfirm.Click +=new RoutedEventHandler(ui_buttonConfirm_Click);
            this.ui_buttonNo.Click +=new RoutedEventHandler(ui_buttonNo_Click);

            Loaded += new RoutedEventHandler(MyDeviceSharingSettingPopup_Loaded);

            ui_buttonGetMediaFolder.Click += new RoutedEventHandler(ui_buttonGetMediaFolder_Click);
        }

        private void ui_buttonGetMediaFolder_Click(object sender, RoutedEventArgs e)
        {
            // The view model is created only to run its command against SettingShareTemp.
            FirstMyPCShareSettingViewModel settingVM = new FirstMyPCShareSettingViewModel(SettingShareTemp);  // 뷰모델을 강제 생성한다.
            settingVM.CMD_GetKiesMediaFolders.Execute(null);
        }

        private void MyDeviceSharingSettingPopup_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(MyDeviceSharingSettingPopup_Loaded);

            ui_textBlockIPAddress.Text = SettingShareTemp.IPAddress;

            this.ui_buttonConfirm.Focus();
        }


        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            // The window is closed first; the settings are written and the page is switched after
            // it is gone.
            Window parentWindow = Helper.FindParent(this, typeof(ModalWindowFrame)) as Window;
            if (parentWindow != null)
            {
                PopupHelper.Close(parentWindow, MessageBoxResult.OK);
            }
            
            // Without a SettingMyPCShareViewModel data context nothing is written and
            // FinishFirstDMSSetting is skipped.
            SettingMyPCShareViewModel settingVM = this.DataContext as SettingMyPCShareViewModel;
            if (null == settingVM) return;

            settingVM.SettingShareTemp.IsChanged = true;

            PlayerMainModel.Instance.SettingInfo.Share = settingVM.SettingShareTemp;

            FinishFirstDMSSetting();
        }
        private void ui_buttonNo_Click(object sender, RoutedEventArgs e)
        {
            Window parentWindow = Helper.FindParent(this, typeof(ModalWindowFrame)) as Window;
            if (parentWindow != null)
            {
                PopupHelper.Close(parentWindow, MessageBoxResult.No);
            }

			// Builds a view model from the current shared settings rather than from the data
			// context, and writes its SettingShareTemp back marked as changed.
			SettingMyPCShareViewModel settingVM = new SettingMyPCShareViewModel(AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share);
            settingVM.SettingShareTemp.IsChanged = true;

            PlayerMainModel.Instance.SettingInfo.Share = settingVM.SettingShareTemp;

            FinishFirstDMSSetting();
        }

        /// <summary>
        /// Clears the first-run flag, turns on contents mode and shows the contents manager; both
        /// buttons end here.
        /// </summary>
        static private void FinishFirstDMSSetting()
        {
            AllShareCore.Models.PlayerMainModel.Instance.SettingInfo.Share.IsFirstAllShareExecution = false;
            AllShareCore.Models.ContentsMainModel.Instance.IsContentsMode = true;

            Helper.ChangedVisibleControlFromMainView(PAGETYPE.CONTENTSMANAGER);
        }



        private void ui_ControlFolderSharing_DeleteFolderEvent(object sender, EventArgsEx e)
        {
            SettingMyPCShareViewModel settingMyPCShareVM = this.DataContext as SettingMyPCShareViewModel;
            if (null == settingMyPCShareVM) return;

            SettingShareModel settingShareModel = settingMyPCShareVM.SettingShareTemp;

            // The sharing control passes the folder path as the sender.
            settingShareModel.RemoveSharedFolder((string)sender);
        }

        private void ui_ControlFolderSharing_AddFolderEvent(object sender, EventArgsEx e)
        {
            SettingMyPCShareViewModel settingMyPCShareVM = this.DataContext as SettingMyPCShareViewModel;
            if (null == settingMyPCShareVM) return;

            SettingShareModel settingShareModel = settingMyPCShareVM.SettingShareTemp;

            settingShareModel.AddSharedFolder((string)sender);
        }

        /// <summary>
        /// Example: the text is 59 bytes, a three-byte character is typed and gives 62 bytes, so
        /// the text is set back to the saved 59-byte name and the caret is put back one place.
        /// </summary>
        private void ui_textboxMyDMSName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (isdmsNameChanged) return;

            selectStart = ui_textboxMyDMSName.SelectionStart;

        

            int mangedStringByteCount = System.Text.Encoding.UTF8.GetByteCount(ui_textboxMyDMSName.Text);

            if (mangedStringByteCount > dmsNameMaxLenth)
            {
                isdmsNameChanged = true;

                // With no selection, or a selection of one byte or less, the caret is moved back
                // one place, but never below 0.
                if (ui_textboxMyDMSName.SelectedText == "" || System.Text.Encoding.UTF8.GetByteCount(ui_textboxMyDMSName.SelectedText) <= 1)
                {
                    selectStart = selectStart == 0 ? 0 : selectStart - 1;
                }

                ui_textboxMyDMSName.Text = dmsName;
                ui_textboxMyDMSName.SelectionStart = selectStart;
                isdmsNameChanged = false;
            }

            else
                dmsName = ui_textboxMyDMSName.Text;
        }



        /// <summary>
        /// Blocks typing only once the text is already 60 bytes or more; a character typed at 59
        /// bytes still gets through, and TextChanged then reverts it.
        /// </summary>
        private void ui_textboxMyDMSName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int mangedStringByteCount = System.Text.Encoding.UTF8.GetByteCount(ui_textboxMyDMSName.Text);

            if (mangedStringByteCount >= dmsNameMaxLenth)
            {
                e.Handled = true;
            }
        }


   

    }
}
