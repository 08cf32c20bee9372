/*
 * User control that loads its XAML content and, on its first Loaded event, gives keyboard focus to
 * its confirm button.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.Dialogs
{
	/// <summary>
	/// SharingFolderSettingPopup.xaml에 대한 상호 작용 논리 
	/// </summary>
	public partial class SharingFolderSettingPopup : UserControl
	{
		public SharingFolderSettingPopup()
		{
			InitializeComponent();
            this.Loaded += new RoutedEventHandler(SharingFolderSettingPopup_Loaded);
		}

        void SharingFolderSettingPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooking first stops a later reload from moving focus back to the button.
            this.Loaded -= new RoutedEventHandler(SharingFolderSettingPopup_Loaded);
            ui_buttonConfirm.Focus();
        }
    }
}
