/*
 * Shows the splash window centred in the desktop work area.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AllShareCore.Models;

namespace AllShare
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
            // Centres against the work area rather than the full screen, so a taskbar is left out;
            // for example, a 1920-wide area and a 400-wide window give Left 760.
            Left = SystemParameters.WorkArea.Width / 2 - this.Width / 2;
            Top = SystemParameters.WorkArea.Height / 2 - this.Height / 2;
        }
    }
}
