/*
 * Code-behind for the sharing settings page. Folder add and delete events from the folder control
 * pass folder paths to the SettingShareModel of the SettingMyPCShareViewModel in DataContext. When
 * DataContext becomes such a view model, the page shows its IP address and binds
 * OnMyDMSStateChanging to it. Each change of that bound value calls LoadingShareSetting on the
 * enclosing SettingPopup. The name box limits the UTF-8 byte length to 60. It blocks typed input
 * once the limit is reached and restores the last accepted text when an edit goes over it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AllShareSetting.SettingViewModels;
using UI.ViewUtil;
using Common.Resources;

namespace AllShareSetting.View.Page
{
    /// <summary>
    /// PageSettingShare.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PageSettingShare : UserControl
    {
        /// <summary>
        /// Only a getter is exposed, so the value comes from the binding set in the
        /// DataContextChanged handler; the registered callback runs on each change.
        /// </summary>
        public static readonly DependencyProperty OnMyDMSStateChangingProperty = DependencyProperty.Register("OnMyDMSStateChanging", typeof(bool), typeof(PageSettingShare), new FrameworkPropertyMetadata(IsOnMyDMSStateChangingChanged));
        public bool OnMyDMSStateChanging
        {
            get { return (bool)GetValue(OnMyDMSStateChangingProperty); }
        }
        private static void IsOnMyDMSStateChangingChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
            {
                return;
            }
            // The callback is static, so it casts back to the page; for any other owner it does
            // nothing.
            PageSettingShare pageShare = depObj as PageSettingShare;
            if (pageShare == null)
            {
                return;
            }
            pageShare.onMyDMSStateChanging((bool)args.NewValue);
        }
        /// <summary>
        /// Counted in UTF-8 bytes, not characters: twenty three-byte characters already fill it.
        /// </summary>
        private const int dmsNameMaxLenth = 60;
        /// <summary>
        /// Last text known to fit the limit; it is put back when an edit goes over.
        /// </summary>
        private string dmsName = "";
        /// <summary>
        /// Caret position captured before the text is restored, so it can be put back afterwards.
        /// </summary>
        private int selectStart;
        /// <summary>
        /// Setting Text inside TextChanged raises TextChanged again; this flag makes that nested
        /// call return at once.
        /// </summary>
        private bool isdmsNameChanged;
        public PageSettingShare()
        {
            InitializeComponent();

            //Control Loaded시 메모리 효율상 폴더의 데이터를 로드하는데 좀 더 효율적이라, Contorl event 로 처리 함.
            ui_controlFolderSharing.AddFolderEvent += new UI.Controls.ControlFolderSharing.SelectFolderDelegate(ui_controlFolderSharing_AddFolderEvent);
            ui_controlFolderSharing.DeleteFolderEvent += new UI.Controls.ControlFolderSharing.SelectFolderDelegate(ui_controlFolderSharing_DeleteFolderEvent);

            this.DataContextChanged += PageSettingShare_DataContextChanged;
        }

        void PageSettingShare_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SettingMyPCShareViewModel _o = this.DataContext as SettingMyPCShareViewModel;
            if (_o == null)
            {
                return;
            }
            ui_textblockIPAddress.Text = String.Format(Common.Resources.Res.ASH_Popup_IpAddress, _o.IPAddress);

            // The path is resolved against the new DataContext, so the page follows the view model
            // now in DataContext.
            this.SetBinding(OnMyDMSStateChangingProperty, "OnMyDMSStateChanging");
        }

        #region Event Handler
        void ui_controlFolderSharing_DeleteFolderEvent(object sender, UI.ViewUtil.EventArgsEx e)
        {
            SettingMyPCShareViewModel _o = this.DataContext as SettingMyPCShareViewModel;
            if (_o == null)
            {
                return;
            }

            AllShareCore.Models.Setting.SettingShareModel shareModel = _o.SettingShareTemp;

            // The folder control passes the folder path in sender, not in the event args.
            shareModel.RemoveSharedFolder((string)sender);
        }

        void ui_controlFolderSharing_AddFolderEvent(object sender, UI.ViewUtil.EventArgsEx e)
        {
            SettingMyPCShareViewModel _o = this.DataContext as SettingMyPCShareViewModel;
            if (_o == null)
            {
                return;
            }

            AllShareCore.Models.Setting.SettingShareModel shareModel = _o.SettingShareTemp;

            shareModel.AddSharedFolder((string)sender);
        }
        #endregion

        #region OnMyDMSStateChanging
        private void onMyDMSStateChanging(bool isView)
        {
            // Searches up the tree for a SettingPopup ancestor; if the page is not inside one,
            // nothing happens.
            SettingPopup _o = Helper.FindByParentType(this, typeof(SettingPopup)) as SettingPopup;
            if (_o != null)
            {
                _o.LoadingShareSetting(isView);
            }
        }

        #endregion OnMyDMSStateChanging


        #region TextBox UIElement - MyDMSName
        /// <summary>
        /// DMSName text는 string ReadOnly 유지하자. 그렇지 않을 경우 한쪽이 변경시 양쪽에 영향을 준다.
        /// </summary>
        void ui_textboxMyDMSName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isdmsNameChanged)
            {
                return;
            }

            selectStart = ui_textboxMyDMSName.SelectionStart;
            int nameLength = System.Text.Encoding.UTF8.GetByteCount(ui_textboxMyDMSName.Text);

            if (nameLength > dmsNameMaxLenth)
            {
                isdmsNameChanged = true;
                // With no selection, or a selection of one byte at most, the caret steps back one
                // place (not below 0). Example: the name is 59 bytes, which passes
                // PreviewTextInput. A three-byte character typed at position 5 makes it 62 bytes
                // and moves the caret to 6. The old text is restored and the caret goes back to 5.
                if (ui_textboxMyDMSName.SelectedText == "" || System.Text.Encoding.UTF8.GetByteCount(ui_textboxMyDMSName.SelectedText) <= 1)
                {
                    selectStart = selectStart == 0 ? 0 : selectStart - 1;
                }
                ui_textboxMyDMSName.Text = dmsName;
                ui_textboxMyDMSName.SelectionStart = selectStart;
                isdmsNameChanged = false;
            }
            else
            {
                // Remembered as the fallback for the next edit that goes over the limit.
                dmsName = ui_textboxMyDMSName.Text;
            }
        }

        private void ui_textboxMyDMSName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int nameLength = System.Text.Encoding.UTF8.GetByteCount(ui_textboxMyDMSName.Text);

            // At or above the limit, typed input is rejected before it reaches the text, so the
            // text box never goes past 60 bytes through typing.
            if (nameLength >= dmsNameMaxLenth)
            {
                e.Handled = true;
            }
        }
        #endregion
    }
}
