/*
 * Code-behind for the library settings popup. It passes each row's button and checkbox actions to
 * the LibrarySettingPopupViewModel found in DataContext, using the row's own DataContext as the
 * item. Refresh and delete set IsChanged. On confirm, if that flag or the model's IsUpdatedItems
 * is set, both are cleared and the main library for the current list type is reloaded. The popup
 * then closes with OK.
 */
using System.Windows;
using System.Windows.Controls;
using AllShareCore.Models;
using AllShareContents.ViewModel;
using AllShareContents.ViewModel.Popup;
using UI.ViewUtil;

namespace AllShareContents.View.Popup
{
	/// <summary>
	/// LibrarySetting.xaml에 대한 상호 작용 논리
    /// 라이브러리 설정 팝업
	/// </summary>
    public partial class LibrarySetting : UserControl
    {
        /// <summary>
        /// Only refresh and delete set this; stop and the checkbox toggles do not. Confirm reads it
        /// and clears it.
        /// </summary>
        private bool IsChanged = false;
        public LibrarySetting()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(LibrarySetting_Loaded);
        }

        void LibrarySetting_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the focus step run only on the first load, because Loaded fires
            // again if the control is added to the tree again.
            this.Loaded -= new RoutedEventHandler(LibrarySetting_Loaded);
            this.ui_buttonConfirm.Focus();
        }

        private void ui_buttonRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the type check, so a reload is requested even when
            // DataContext is not the expected view model.
            this.IsChanged = true;
            if (this.DataContext is LibrarySettingPopupViewModel)
                (this.DataContext as LibrarySettingPopupViewModel).COMMAND_Rebuilding((sender as Button).DataContext);
        }

        private void ui_buttonStop_Click(object sender, RoutedEventArgs e)
        {
            // Stopping a build leaves IsChanged unchanged, so stopping alone causes no reload on
            // confirm.
            if (this.DataContext is LibrarySettingPopupViewModel)
                (this.DataContext as LibrarySettingPopupViewModel).COMMAND_StopBuilding((sender as Button).DataContext);
        }

        private void ui_buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            this.IsChanged = true;
            if (this.DataContext is LibrarySettingPopupViewModel)
            {
                (this.DataContext as LibrarySettingPopupViewModel).COMMAND_RemoveFromLibrary((sender as Button).DataContext);
                // The same row item is also passed to the CMD_RemoveFromLibrary command.
                var content = (sender as Button).DataContext;
                (this.DataContext as LibrarySettingPopupViewModel).CMD_RemoveFromLibrary.Execute(content);
            }
        }

        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            //리프레쉬 또는 컨텐츠 삭제시 Library목록 Reload
            if (IsChanged || ContentsMainModel.Instance.IsUpdatedItems)
            {
                // Both flags are cleared before the reload, so a later confirm with no new changes
                // skips it.
                IsChanged = false;
                ContentsMainModel.Instance.IsUpdatedItems = false;
                // For example, MainPhoto calls LoadPhotoLibrary; any other list type matches no
                // case and reloads nothing, although the flags are already cleared.
                switch (ContentsMainModel.Instance.CurrnetListType)
                {
                    case EContentsListType.MainVideo:
                        ContentsMainViewModel.Instance.LibraryVM.MainLibraryVM.COMMAND_LoadVideoLibrary();
                        break;
                    case EContentsListType.MainPhoto:
                        ContentsMainViewModel.Instance.LibraryVM.MainLibraryVM.COMMAND_LoadPhotoLibrary();
                        break;
                    case EContentsListType.MainAudio:
                        ContentsMainViewModel.Instance.LibraryVM.MainLibraryVM.COMMAND_LoadAudioLibrary();
                        break;
                }
            }
            // Closes whether or not a reload took place.
            PopupHelper.Close(this, MessageBoxResult.OK);
        }
        
        private void ui_ListItemCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as LibrarySettingPopupViewModel;
            if(viewModel != null)
            {
                // The direct cast requires that this handler is attached only to CheckBox
                // controls.
                var content = ((CheckBox) sender).DataContext;
                viewModel.CMD_LibraryOn.Execute(content);
            }
        }

        private void ui_ListItemCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as LibrarySettingPopupViewModel;
            if (viewModel != null)
            {
                var content = ((CheckBox)sender).DataContext;
                // Mirrors the checked handler and sends the same row item to CMD_LibraryOff.
                viewModel.CMD_LibraryOff.Execute(content);
            }
        }
	}
}
