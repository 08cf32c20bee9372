/*
 * Code-behind for the Device user control; its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using UI.resources.device;
using UI.ViewUtil;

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
