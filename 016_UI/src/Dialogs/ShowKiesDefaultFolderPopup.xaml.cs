/*
 * Single-button confirmation popup: on its first load it focuses the confirm button, and clicking
 * that button closes the popup through PopupHelper with OK.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace UI.Dialogs
{
    public partial class ShowKiesDefaultFolderPopup : UserControl
    {
        public ShowKiesDefaultFolderPopup()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(ShowKiesDefaultFolderPopup_Loaded);
        }

        void ShowKiesDefaultFolderPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching here keeps the focus call from repeating if the control raises Loaded
            // again, for instance after being re-parented.
            Loaded -= new RoutedEventHandler(ShowKiesDefaultFolderPopup_Loaded);
            ui_buttonConfirm.Focus();
        }

 

        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
        }



    }
}
