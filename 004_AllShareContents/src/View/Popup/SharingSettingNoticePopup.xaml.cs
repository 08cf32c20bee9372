using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using AllShareContents.ViewModel;

namespace AllShareContents.View.Popup
{
    public partial class SharingSettingNoticePopup : UserControl
    {
        public SharingSettingNoticePopup()
        {
            InitializeComponent();

            // The message text is filled from DataContext, so it is refreshed each time the
            // context changes rather than once at construction.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(SharingSettingNoticePopup_DataContextChanged);
            this.Loaded += new RoutedEventHandler(SharingSettingNoticePopup_Loaded);
        }

        void SharingSettingNoticePopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching after the first Loaded keeps focus from jumping back to Yes if the control
            // is reloaded.
            this.Loaded -= new RoutedEventHandler(SharingSettingNoticePopup_Loaded);

            ui_buttonYes.Focus();
        }

        void SharingSettingNoticePopup_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NotifyContents is read by reflection. A context without that property, or with a
            // non-string value, leaves the message unchanged.
            if ((UI.ViewUtil.ReflectionHelper.GetPropertyValue(this.DataContext, "NotifyContents") as string) == null)
            {
                return;
            }
            string comment = UI.ViewUtil.ReflectionHelper.GetPropertyValue(this.DataContext, "NotifyContents") as string;
            if (comment != null)
            {
                // The resource string is a format string, and the contents fill its placeholder.
                this.ui_textBlockMessage.Text = string.Format(Common.Resources.Res.ASH_Setting_ShareMyPCSharedFolder, comment);
            }
        }

        /// <summary>
        /// SET_02_00 Setting 팝업 호출
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSettingShare_Click(object sender, RoutedEventArgs e)
        {
            // Setting Popup 의 View Model 초기화와, 초기화 직후 DataContext 설정을
            // 동일한 Thread 에서 처리하기 위해서 생성자에서 View Model 을 초기화 하도록 수정.
            UI.Dialogs.ModalWindowFrame frame = new UI.Dialogs.ModalWindowFrame(
                UI.ViewUtil.POPUPTYPE.SETTING, new AllShareSetting.View.SettingPopup(true));
            // ShowDialog blocks until the settings dialog closes. This popup stays open and its
            // result is not set.
            frame.ShowDialog();
        }

        /// <summary>
        /// Yes 버튼 이벤트 핸들러.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_buttonYes_Click(object sender, RoutedEventArgs e)
        {
            // The result given to PopupHelper.Close is what the caller receives as this popup's
            // answer.
            UI.ViewUtil.PopupHelper.Close(this, MessageBoxResult.Yes);
        }

        /// <summary>
        /// NO 버튼 이벤트 핸들러.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_buttonNo_Click(object sender, RoutedEventArgs e)
        {
            UI.ViewUtil.PopupHelper.Close(this, MessageBoxResult.No);
        }
    }
}
