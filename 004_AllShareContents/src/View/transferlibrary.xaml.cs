/*
 * Relays a checked radio button to listeners, first as the newly selected element and then as a
 * request to update scrolling.
 */
using AllShareContents.ViewModel;
using AllShareContents.ViewModel.Library;
using Linq = System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AllShareContents.View
{
	/// <summary>
	/// Interaction logic for TransferLibrary.xaml
	/// </summary>
	public partial class TransferLibrary : UserControl
	{
		internal delegate void ChangedSelectItemDele(FrameworkElement item);
		internal delegate void ChangedScrollDele();

		internal event ChangedSelectItemDele ChangedSelectItemEvent;
		internal event ChangedScrollDele ChangedScrollEvent;

		/// <summary>
		/// Both events are raised in this order: the selection first, then the scroll notification.
		/// </summary>
		private void RadioButton_Checked(object sender, RoutedEventArgs e)
		{
			ChangedSelectItemEvent(sender as FrameworkElement);
			ChangedScrollEvent();
		}

		#region INITIALIZE FUNCTIONS

		public TransferLibrary()
		{
			InitializeComponent();
		}

		#endregion
	}
}
