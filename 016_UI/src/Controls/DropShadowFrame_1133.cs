/*
 * Code-behind for a WPF user control whose visual content is declared in its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.Controls
{
    /// <summary>
    /// Interaction logic for DropShadowFrame_1133.xaml
    /// </summary>
    public partial class DropShadowFrame_1133 : UserControl
    {
        public DropShadowFrame_1133()
        {
            // Loads the compiled XAML and builds the child elements; without this call the control
            // shows nothing.
            this.InitializeComponent();
        }
    }
}
