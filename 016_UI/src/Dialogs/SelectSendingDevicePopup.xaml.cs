/*
 * A popup lets the user pick a device from a list and passes the choice to a command taken from
 * its DataContext. The mode string given at construction decides which command is used. When it is
 * exactly "false", the DataContext's CMD_Confirm path is bound to SelectedDevice; any other value
 * binds CMD_ConfirmFromLibrary instead. The binding is made on each DataContext change, so the
 * mode must be set before the DataContext is assigned. Confirming or double-clicking runs the
 * command and closes with OK, while Cancel closes without running anything.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace UI.Dialogs
{
	public partial class SelectSendingDevicePopup : UserControl
	{
		public static readonly DependencyProperty SelectedDeviceProperty = 
			DependencyProperty.Register("CMD_Confirm", typeof(ICommand), typeof(SelectSendingDevicePopup), null);

        public static readonly DependencyProperty CMD_ConfirmFromLibraryProperty =
            DependencyProperty.Register("CMD_ConfirmFromLibrary", typeof(ICommand), typeof(SelectSendingDevicePopup), null);
        /// <summary>
        /// Compared against the literal "false"; any other text, including null, selects the
        /// library command.
        /// </summary>
        private string _isLibrary = "false";

		public SelectSendingDevicePopup()
		{
			this.InitializeComponent();
			this.DataContextChanged += SelectSendingDevicePopup_DataContextChanged;
            this.Unloaded += SelectSendingDevicePopup_Unloaded;
		}

        public SelectSendingDevicePopup(string message)
            : this()
        {
            ui_textBlockInfo.Text = message;
        }

        public SelectSendingDevicePopup(string message, string isLibrary)
            : this(message)
        {
            // Set inside the constructor, before any DataContext can be assigned from outside, so
            // the first DataContextChanged already sees library mode.
            _isLibrary = isLibrary;
            ui_checkBoxMoveToPlayer.Visibility = Visibility.Visible;
        }

        private void SelectSendingDevicePopup_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= SelectSendingDevicePopup_Loaded;
        }

        private void SelectSendingDevicePopup_Unloaded(object sender, RoutedEventArgs e)
        {
            // With both handlers detached, later DataContext changes no longer rebind a command.
            this.Unloaded -= SelectSendingDevicePopup_Unloaded;
            this.DataContextChanged -= SelectSendingDevicePopup_DataContextChanged;
        }

        private void SelectSendingDevicePopup_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
            if(_isLibrary == "false")
            {
                // The path resolves against the new DataContext. If it has no such property,
                // SelectedDevice stays null and confirming only closes the popup.
                Binding toFolderBinding = new Binding("CMD_Confirm");
                this.SetBinding(SelectedDeviceProperty, toFolderBinding);
            }
            else
            {
                Binding toFolderBinding = new Binding("CMD_ConfirmFromLibrary");
                this.SetBinding(CMD_ConfirmFromLibraryProperty, toFolderBinding);
            }
		}

        public ICommand SelectedDevice
        {
            get
            {
                return (ICommand)GetValue(SelectedDeviceProperty);
            }
        }

        public ICommand CMD_ConfirmFromLibrary
        {
            get
            {
                return (ICommand)GetValue(CMD_ConfirmFromLibraryProperty);
            }
        }

        //Select this device
        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            SetClose();
        }

        private void SetClose()
        {
            // The command runs only when both it and a selected item exist.
            if(_isLibrary == "false")
            {
                if (SelectedDevice != null && ui_listboxDeviceList.SelectedItem != null)
                {
                    SelectedDevice.Execute(ui_listboxDeviceList.SelectedItem);
                }
            }
            else
            {
                if (CMD_ConfirmFromLibrary != null && ui_listboxDeviceList.SelectedItem != null)
                {
                    CMD_ConfirmFromLibrary.Execute(ui_listboxDeviceList.SelectedItem);
                }
            }

            // Closes with OK even when no command ran, for example when nothing was selected.
            UI.ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
        }

        //Cancel
        private void ui_buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            UI.ViewUtil.PopupHelper.Close(this, MessageBoxResult.Cancel);
        }

        //doubleclick
        private void ui_borderDeviceItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount of 2 or more on an item's border acts like pressing Confirm.
            if (e.ClickCount >= 2)
            {
                SetClose();
            }
        }
    }
}
