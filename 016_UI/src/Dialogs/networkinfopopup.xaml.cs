/*
 * Shows a list of network entries taken from the DataContext, with a confirm button that closes
 * the popup with an OK result and gets keyboard focus on first load.
 */
using System.Windows;
using System.Windows.Controls;
using UI.ViewUtil;

namespace UI.Dialogs
{
    /// <summary>
    /// 네트워크 정보 팝업 클래스
    /// </summary>
    public partial class NetworkInfoPopup : UserControl
    {
        #region constructor

        public NetworkInfoPopup()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(NetworkInfoPopup_DataContextChanged);
            this.Loaded += new RoutedEventHandler(NetworkInfoPopup_Loaded);
        }

        #endregion // constructor

        #region event handler

        void NetworkInfoPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooking first means focus is set on the first load only, not each time the popup
            // re-enters the visual tree.
            this.Loaded -= new RoutedEventHandler(NetworkInfoPopup_Loaded);
            this.ui_buttonConfirm.Focus();
        }

        void NetworkInfoPopup_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext leaves the previous list in place.
            if (e.NewValue != null)
            {
                // Only an ArrayList is shown. With any other type the `as` cast yields null and
                // the list is cleared.
                this.ui_listBoxNetworkInfo.ItemsSource = e.NewValue as System.Collections.ArrayList;
            }
        }

        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Passes this popup and an OK result to PopupHelper.Close.
            PopupHelper.Close(this, MessageBoxResult.OK);
        }

        #endregion // event handler
    }
}
