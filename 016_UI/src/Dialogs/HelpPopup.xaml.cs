/*
 * Code-behind for a user control whose constructor loads its XAML-defined content so the control
 * can be placed inside a popup.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using UI.ViewUtil;
using UI.Controls;

namespace UI.Dialogs
{
	/// <summary>
	/// HelpPopup.xaml에 대한 상호 작용 논리 
	/// </summary>
	public partial class HelpPopup : UserControl
	{
        #region public contructors
        public HelpPopup()
        {
            InitializeComponent();
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
	}
}
