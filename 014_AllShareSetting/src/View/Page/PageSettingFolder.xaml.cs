/*
 * Code-behind for the folder sharing settings page. Its button handlers pick video, photo and
 * music save folders through a folder dialog and reject paths that are not on a local fixed or
 * removable drive. Accepted paths are written both to the folder view model and to the temporary
 * share settings. The sharing control's add and delete events change that same temporary settings
 * model, with a confirmation popup before a save folder is removed. A dependency property, bound
 * when the data context changes, forwards the server state-change flag to the enclosing
 * SettingPopup, and two text handlers hold the server name box to a UTF-8 byte limit.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using UI.Controls;
using AllShareCore.Util;
using AllShareCore.Models.Setting;
using Common.Resources;
using UI.Dialogs;
using UI.ViewUtil;
using System.Windows.Interop;


using Common.Util;
using AllShareSetting.SettingViewModels;

namespace AllShareSetting.View.Page
{
    /// <summary>
    /// PageSettingFolder.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PageSettingFolder : UserControl
    {
        public bool OnMyDMSStateChanging
        {
            // Read-only from code; its value arrives only through the binding set up when the data
            // context changes.
            get { return (bool)GetValue(OnMyDMSStateChangingProperty); }
        }

        public static readonly DependencyProperty OnMyDMSStateChangingProperty =
            DependencyProperty.Register("OnMyDMSStateChanging", typeof(bool), typeof(PageSettingFolder),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(IsOnMyDMSStateChangingChanged)));

        private static void IsOnMyDMSStateChangingChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            // Runs on every change of the bound value and passes the new flag to the instance
            // method; null values and targets that are not this page type are dropped.
            if (args.NewValue == null)
            {
                return;
            }

            PageSettingFolder control = depObj as PageSettingFolder;
            if (control == null)
            {
                return;
            }

            control.onMyDMSStateChanging((bool)args.NewValue);			
        }

        public PageSettingFolder()
        {
            InitializeComponent();

            // Handlers are attached after InitializeComponent, because the named controls exist
            // only once the XAML has been loaded.
            ui_buttonVideoSaveFolder.Click += new RoutedEventHandler(ui_buttonVideoSaveFolder_Click);
            ui_buttonPhotoSaveFolder.Click += new RoutedEventHandler(ui_buttonPhotoSaveFolder_Click);
            ui_buttonSoundSaveFolder.Click += new RoutedEventHandler(ui_buttonSoundSaveFolder_Click);
            ui_buttonKiesSaveFolder.Click += new RoutedEventHandler(ui_buttonKiesSaveFolder_Click);            
            ui_controlFolderSharing.AddFolderEvent += new ControlFolderSharing.SelectFolderDelegate(ui_controlFolderSharing_AddFolderEvent);
            ui_controlFolderSharing.DeleteFolderEvent += new ControlFolderSharing.SelectFolderDelegate(ui_controlFolderSharing_DeleteFolderEvent);

            DataContextChanged += new DependencyPropertyChangedEventHandler(PageSettingFolder_DataContextChanged);
            
        }

        #region DataContextChanged

        void PageSettingFolder_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SettingMyPCShareViewModel settingVM = DataContext as SettingMyPCShareViewModel;
            // Contexts other than SettingMyPCShareViewModel are ignored, which leaves the IP text
            // and the binding untouched.
            if (settingVM == null)
            {
                return;
            }

            ui_textblockIPAddress.Text = string.Format(Res.ASH_Popup_IpAddress, settingVM.IPAddress);
            // Binds the dependency property to the new view model's OnMyDMSStateChanging, so later
            // changes there reach IsOnMyDMSStateChangingChanged.
            SetBinding(OnMyDMSStateChangingProperty, "OnMyDMSStateChanging");
        }
        
        #endregion
     
        #region Dialog Events
        
        void ui_controlFolderSharing_DeleteFolderEvent(object sender, EventArgsEx e)
        {
            // The sender carries the folder path as a string.
            SettingMyPCShareViewModel settingViewModel = DataContext as SettingMyPCShareViewModel;
            if (settingViewModel == null)
            {
                return;                
            }


            SettingFolderViewModel folderVM = DataContext as SettingFolderViewModel;
            // 기본 보관 폴더 삭제이면 확인 팝업 표시
            if (folderVM.IsSaveFolder((string)sender))
            {
                // The message is made of three resource lines, with a blank line before the third.
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(Res.ASH_Popup_DeleteSharedFolder1);
                sb.AppendLine(Res.ASH_Popup_DeleteSharedFolder2);
                sb.Append("\n");
                sb.Append(Res.ASH_Popup_DeleteSharedFolder3);

                ModalWindowFrame frame = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Common_Confirm, sb.ToString(), POPUPOPTION.OKCANCEL,
                new DefaultPopupContent());
                frame.ShowDialog();
                // Any result other than OK, such as cancel or closing the dialog, leaves the
                // folder shared.
                if (frame.ReturnPopupResult != MessageBoxResult.OK)
                {
                    return;
                }
            }


            SettingShareModel temp = settingViewModel.SettingShareTemp;
            // The removal acts on the temporary settings copy held by the view model.
            temp.RemoveSharedFolder((string)sender);
        }

        void ui_controlFolderSharing_AddFolderEvent(object sender, EventArgsEx e)
        {
            SettingMyPCShareViewModel settingViewModel = DataContext as SettingMyPCShareViewModel;
            if (settingViewModel == null)
            {
                return;                
            }

            SettingShareModel temp = settingViewModel.SettingShareTemp;
            // The added folder path also arrives as the sender string and goes to the same
            // temporary settings copy.
            temp.UpdateReplacableFolder((string)sender);
        }

        private void onMyDMSStateChanging(bool isView)
        {
            // Walks up the parent chain to the hosting SettingPopup; when the page is not inside
            // one, the flag is dropped.
            SettingPopup settingPopup = Helper.FindByParentType(this, typeof(SettingPopup)) as SettingPopup;
            if (settingPopup != null)
            {
                settingPopup.LoadingShareSetting(isView);
            }
        }

        #endregion

        # region private 함수

        /// <summary>
        /// The limit is counted in UTF-8 bytes, not characters. dmsName keeps the last text that
        /// fit, and isdmsNameChanged marks this handler's own text reset so the TextChanged it
        /// raises returns at once.
        /// </summary>
        int dmsNameMaxLenth = 60; // dms name max lengh   
        int selectStart = 0;
        string dmsName = "";
        bool isdmsNameChanged = false;
        private void ui_textboxMyDMSName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isdmsNameChanged)
            {
                return;
            }
            selectStart = ui_textboxMyDMSName.SelectionStart;
            // Example: a name of 59 ASCII characters is 59 bytes. Typing one Hangul syllable adds
            // 3 bytes in UTF-8, giving 62, which is more than 60, so the text is put back to the
            // stored 59 characters.
            int byteCount = Encoding.UTF8.GetByteCount(ui_textboxMyDMSName.Text);
            if (byteCount > dmsNameMaxLenth)
            {
                isdmsNameChanged = true;
                // 문자열 잘림의 경우에 2 byte인 한글의 경우 앞에서 삭제를 하면 
                // string -1 값 에러 발생을 방지하기 위하서 
                if (ui_textboxMyDMSName.SelectedText == "" || Encoding.UTF8.GetByteCount(ui_textboxMyDMSName.SelectedText) <= 1)
                {
                    // With no selection, or a selection of at most 1 byte, the caret moves back
                    // one place to where it was before the rejected character; in the example it
                    // goes from 60 to 59. It never goes below 0.
                    selectStart = selectStart == 0 ? 0 : selectStart - 1;
                }

                // Assigning Text raises TextChanged again, and the flag set above makes that call
                // return at once.
                ui_textboxMyDMSName.Text = dmsName;
                ui_textboxMyDMSName.SelectionStart = selectStart;
                isdmsNameChanged = false;
            }
            else
            {
                // Text within the limit becomes the fallback for later rejections.
                dmsName = ui_textboxMyDMSName.Text;
            }
        }

        /// <summary>
        /// 문자 입력전에 byte 계산을 할 수 없기 때문에 max length에 도달 시 입력 방지
        /// </summary>
        private void ui_textboxMyDMSName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks input only once the text is already at or over 60 bytes. A character that
            // takes the text from below the limit to above it passes here and is undone by the
            // TextChanged handler.
            int byteCount = Encoding.UTF8.GetByteCount(ui_textboxMyDMSName.Text);
            if (byteCount >= dmsNameMaxLenth)
            {
                //true면 입력 불가능
                e.Handled = true;
            }
        }
       
        private void ui_buttonKiesSaveFolder_Click(object sender, RoutedEventArgs e)
        {
            // Creating the view model creates the Kies base folder if it is missing, before the
            // popup shows the folders.
            ShowKiesDefaultFolderPopupViewModel viewModel = new ShowKiesDefaultFolderPopupViewModel();

            ModalWindowFrame frame = new ModalWindowFrame(POPUPTYPE.KIES_MEDIA_FOLDER, viewModel,
                new ShowKiesDefaultFolderPopup());
            frame.ShowDialog();
        }
        
        private void ui_buttonPhotoSaveFolder_Click(object sender, RoutedEventArgs e)
        {
            String title = String.Format(Res.ASH_Popup_ContentsFolder, Res.ASH_Meta_Photos);
            String saveFolder = Helper.OpenFolderDialog(title);

            // A null or empty result is treated as a cancelled dialog and does nothing.
            if (!String.IsNullOrEmpty(saveFolder))
            {
                // Paths starting with \\ are network shares and get no DriveInfo. They, and any
                // drive that is not fixed or removable, get the notice popup and are not saved.
                DriveInfo drive = saveFolder.StartsWith(@"\\") ? null : new DriveInfo(saveFolder);
                if (drive == null || (drive.DriveType != DriveType.Fixed && drive.DriveType != DriveType.Removable))
                {
                    ModalWindowFrame frame = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_Notice, Res.ASH_POPUP_NotiCannotSelectAsSharedFolder, POPUPOPTION.NONE,
                       new DefaultPopupContent());
                    frame.ShowDialog();
                    return;
                }
                // If the context is not a SettingFolderViewModel, the chosen folder is dropped
                // without a message.
                SettingFolderViewModel folderVM = DataContext as SettingFolderViewModel;
                if (folderVM != null)
                {
                    // The folder is set on the view model and also added to the temporary shared
                    // folder list, so in this handler a chosen save folder is shared as well.
                    folderVM.PhotoSaveFolder = saveFolder;

                    //보관하는 폴더 경로 임시 저장
                    var settingTemp = folderVM.SettingShareTemp;
                    settingTemp.AddSharedFolder(saveFolder);
                }
            }
        }

        /// <summary>
        /// Same flow as the photo handler, for the video save folder.
        /// </summary>
        private void ui_buttonVideoSaveFolder_Click(object sender, RoutedEventArgs e)
        {
            String title = String.Format(Res.ASH_Popup_ContentsFolder, Res.ASH_Meta_Videos);
            String saveFolder = Helper.OpenFolderDialog(title);

            if (!String.IsNullOrEmpty(saveFolder))
            {
                DriveInfo drive = saveFolder.StartsWith(@"\\") ? null : new DriveInfo(saveFolder);
                if (drive == null || (drive.DriveType != DriveType.Fixed && drive.DriveType != DriveType.Removable))
                {
                    ModalWindowFrame frame = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_Notice, Res.ASH_POPUP_NotiCannotSelectAsSharedFolder, POPUPOPTION.NONE,
                       new DefaultPopupContent());
                    frame.ShowDialog();
                    return;
                }
                SettingFolderViewModel folderVM = DataContext as SettingFolderViewModel;
                if (folderVM != null)
                {
                    folderVM.VideoSaveFolder = saveFolder;

                    //보관하는 폴더 경로 임시 저장
                    var settingTemp = folderVM.SettingShareTemp;
                    settingTemp.AddSharedFolder(saveFolder);
                }
            }
        }

        /// <summary>
        /// Same flow as the photo handler, for the music save folder, which is stored as
        /// AudioSaveFolder.
        /// </summary>
        private void ui_buttonSoundSaveFolder_Click(object sender, RoutedEventArgs e)
        {
            String title = String.Format(Res.ASH_Popup_ContentsFolder, Res.ASH_Meta_Music);
            String saveFolder = Helper.OpenFolderDialog(title);

            if (!String.IsNullOrEmpty(saveFolder))
            {
                DriveInfo drive = saveFolder.StartsWith(@"\\") ? null : new DriveInfo(saveFolder);
                if (drive == null || (drive.DriveType != DriveType.Fixed && drive.DriveType != DriveType.Removable))
                {
                    ModalWindowFrame frame = new ModalWindowFrame(POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_Notice, Res.ASH_POPUP_NotiCannotSelectAsSharedFolder, POPUPOPTION.NONE,
                        new DefaultPopupContent());
                    frame.ShowDialog();
                    return;
                }
                SettingFolderViewModel folderVM = DataContext as SettingFolderViewModel;
                if (folderVM != null)
                {
                    folderVM.AudioSaveFolder = saveFolder;

                    //보관하는 폴더 경로 임시 저장
                    var settingTemp = folderVM.SettingShareTemp;
                    settingTemp.AddSharedFolder(saveFolder);
                }
            }
        }

        private void ui_buttonWindowView_Click(object sender, RoutedEventArgs e)
        {

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "explorer.exe";
            // Explorer opens at c:\ unless the sender is a Button, in which case the button's
            // Content is used as the folder.
            startInfo.Arguments = @"c:\";
            Button button = sender as Button;
            if (button != null)
            {
                startInfo.Arguments = "\"" + button.Content + "\\";

            }
            // Launches explorer.exe with the built argument and does not wait for it to exit.
            Process.Start(startInfo);

        }

        private void ui_buttonWindowsView_Click(object sender, RoutedEventArgs e)
        {

            Button button = sender as Button;

            // Unlike the handler above, this one returns when the sender is not a Button, and it
            // keeps the c:\ default when the button has no Content.
            if (button == null) return;



            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "explorer.exe";
            startInfo.Arguments = @"c:\";


            string content = button.Content == null ? null : button.Content.ToString();
            if (content != null)
            {
                startInfo.Arguments = "\"" + content + "\\";
            }
            Process.Start(startInfo);

        }

        #endregion
    }
}
