/*
 * Code-behind for a library user control. The constructor builds the XAML tree, attaches a Loaded
 * handler that only removes itself, and adds a shared command binding for opening the library
 * settings popup. Each radio button Checked event is passed on to listeners as a selection change
 * and then a scroll notification.
 */
using System.Windows;
using System.Windows.Controls;

using AllShareContents.ViewModel.Popup.MainLibraryDMS;


namespace AllShareContents.View
{
    /// <summary>
    /// Interaction logic for MainLibrary.xaml
    /// </summary>
    public partial class MainLibrary : UserControl
    {
        internal delegate void ChangedSelectItemDele(FrameworkElement item);
        internal event ChangedSelectItemDele ChangedSelectItemEvent;

        internal delegate void ChangedScrollDele();
        internal event ChangedScrollDele ChangedScrollEvent;

        public MainLibrary()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(MainLibrary_Loaded);

            CommandBindings.Add(AllShareCore.Commands.AllShareCommandBindings.Instance.cb_CMD_OpenLibrarySettingPopup);
        }

        void MainLibrary_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(MainLibrary_Loaded);
        }

        private void ui_radioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Selection is raised before scroll. The sender is cast with as, so listeners get null
            // if it is not a FrameworkElement.
            if (ChangedSelectItemEvent != null)
            {
                ChangedSelectItemEvent(sender as FrameworkElement);
            }

            if (ChangedScrollEvent != null)
            {
                ChangedScrollEvent();
            }
        }
    }
}
