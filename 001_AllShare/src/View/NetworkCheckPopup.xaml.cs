using System.Windows.Controls;

namespace AllShare.View
{
    /// <summary>
    /// Shown when no network adapter is enabled; its data context is the adapter list of
    /// NetworkManager.GetAdaptors.
    /// </summary>
    public partial class NetworkCheckPopup : UserControl
    {
        public NetworkCheckPopup()
        {
            InitializeComponent();
        }
    }
}
