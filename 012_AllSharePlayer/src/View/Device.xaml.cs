/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace AllSharePlayer.View
{
    public partial class Device : UserControl
    {
        public Device()
        {
            InitializeComponent();
        }
    }
}
