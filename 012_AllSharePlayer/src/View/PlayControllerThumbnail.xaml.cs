/*
 * Code-behind for a thumbnail user control whose GotFocus handler moves focus onto the control
 * itself.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Util;

namespace AllSharePlayer.View
{
    public partial class PlayControllerThumbnail : UserControl
    {
        public PlayControllerThumbnail()
        {
            InitializeComponent();
        }

        private void ui_control_GotFocus(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }
    }
}
