/*
 * Code-behind for a WPF user control whose visual content is declared in its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.Controls
{
    /// <summary>
    /// Interaction logic for DropShadowFrame_3234.xaml
    /// </summary>
    public partial class DropShadowFrame_3234 : UserControl
    {
        public DropShadowFrame_3234()
        {
            // Loads the compiled XAML and builds the child elements; without this call the control
            // shows nothing.
            this.InitializeComponent();
        }
    }
}
