/*
 * Popup with allow and block buttons, which close it through PopupHelper with OK and Cancel
 * respectively; on its first load it fills in the message text and moves focus to the allow
 * button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace UI.Dialogs
{
    public partial class RemoteRequestPopup : UserControl
    {
        public RemoteRequestPopup()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(RemoteRequestPopup_Loaded);
        }

        void RemoteRequestPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing with a new delegate works because delegates for the same method and
            // target compare equal, so this setup runs only on the first Loaded.
            Loaded -= new RoutedEventHandler(RemoteRequestPopup_Loaded);
            this.ui_textBlockMessage.Text = String.Format(Common.Resources.Res.ASH_SlidingPopup_AccessRequested, "");
            ui_buttonAllow.Focus();
        }

        private void ui_buttonAllow_Click(object sender, RoutedEventArgs e)
        {
            ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
        }

        private void ui_buttonBlock_Click(object sender, RoutedEventArgs e)
        {
            ViewUtil.PopupHelper.Close(this, MessageBoxResult.Cancel);
        }
    }

 
}
