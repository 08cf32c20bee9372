/*
 * Hosts the popup's XAML content and, on its first load, moves keyboard focus to the confirm
 * button before detaching the Loaded handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace UI.Dialogs
{
    public partial class UpdatePopup : UserControl
    {
        public UpdatePopup()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UpdatePopup_Loaded);
        }

        private void UpdatePopup_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(UpdatePopup_Loaded);
            ui_buttonConfirm.Focus();
        }
    }
}
