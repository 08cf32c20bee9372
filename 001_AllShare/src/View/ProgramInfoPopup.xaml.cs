using System.Windows.Controls;

namespace AllShare.View
{
    /// <summary>
    /// Help > Program Information: the program's name and the installed version (HKLM LocalVer).
    /// </summary>
    public partial class ProgramInfoPopup : UserControl
    {
        public ProgramInfoPopup()
        {
            InitializeComponent();
        }
    }
}
