using System.Windows;
using System.Windows.Controls;
using UI.ViewUtil;

namespace AllShare.View
{
    public partial class AllShareDownloader : UserControl
    {
        public AllShareDownloader()
        {
            // Builds the controls declared in the paired XAML markup, which wires up the cancel
            // handler below.
            InitializeComponent();
        }

        private void ui_buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Hands this control and a Cancel result to PopupHelper.Close.
            PopupHelper.Close(this,MessageBoxResult.Cancel);
        }
    }
}
