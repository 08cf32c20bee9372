/*
 * Hosts the photo slideshow settings; its start button closes the enclosing popup with an OK
 * result through PopupHelper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using UI.ViewUtil;

namespace AllShareSetting.View.Popup
{
    public partial class PhotoSlideSettingPopup : UserControl
    {
        public PhotoSlideSettingPopup()
        {
            InitializeComponent();
        }

        private void ui_buttonSlideshowStart_Click(object sender, RoutedEventArgs e)
        {
            PopupHelper.Close(this, MessageBoxResult.OK);
        }
    }
}
