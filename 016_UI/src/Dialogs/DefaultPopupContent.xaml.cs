/*
 * Content of a message popup whose properties write straight into named XAML elements rather than
 * through bindings. PopupOption picks which button group is visible. The Loaded handler focuses a
 * default button, applies any preset IsChecked to the option check box and then starts copying the
 * box's changes into IsChecked. Each button closes the popup through PopupHelper.Close with a
 * MessageBoxResult, and Yes also passes the check box state to the enclosing ModalWindowFrame.
 */
using System.Windows;
using System.Windows.Controls;

using UI.ViewUtil;

namespace UI.Dialogs
{
    public partial class DefaultPopupContent : UserControl
    {
        #region Members

        // Field
        private string _mainMessage;
        private string _subMessage;
        /// <summary>
        /// Null until set by a caller or until the user toggles the box after Loaded; a non-null
        /// value set before Loaded is pushed into the box at that point.
        /// </summary>
        private bool? _IsChecked = null;
        private POPUPOPTION _popupOption;
        private bool _useDefaultCheckBox;
        /// <summary>
        /// Stored and returned only; nothing in this class reads it.
        /// </summary>
        private bool? _refCheckBox = null;
        private string _checkBoxMessage;
        private bool _isUseMessageIcon;

        #endregion Members

        #region Properties

        public string MainMessage
        {
            get
            {
                return _mainMessage;
            }
            set
            {
                _mainMessage = value;
                // Pushes the text into the element at once, so later changes to the field alone
                // would not show.
                ui_textBlockMainMessage.Text = _mainMessage;
            }
        }

        public string SubMessage
        {
            get
            {
                return _subMessage;
            }
            set
            {
                _subMessage = value;
                ui_textBlockSubMessage.Text = _subMessage;
                // The sub message row is shown on any assignment, including null or empty text.
                ui_textBlockSubMessage.Visibility = Visibility.Visible;
            }
        }

        public POPUPOPTION PopupOption
        {
            get
            {
                return _popupOption;
            }
            set
            {
                _popupOption = value;
                // Each listed option leaves exactly one button group visible; a value outside
                // these cases changes no visibility.
                switch (_popupOption)
                {
                    case POPUPOPTION.OK:
                        ui_buttonConfirm.Visibility = Visibility.Visible;
                        sp_OKCANCEL.Visibility = Visibility.Collapsed;
                        sp_YESNO.Visibility = Visibility.Collapsed;
                        break;
                    case POPUPOPTION.YESNO:
                        ui_buttonConfirm.Visibility = Visibility.Collapsed;
                        sp_OKCANCEL.Visibility = Visibility.Collapsed;
                        sp_YESNO.Visibility = Visibility.Visible;
                        break;
                    case POPUPOPTION.OKCANCEL:
                        ui_buttonConfirm.Visibility = Visibility.Collapsed;
                        sp_OKCANCEL.Visibility = Visibility.Visible;
                        sp_YESNO.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }

        public bool UseDefaultCheckBox
        {
            get
            {
                return _useDefaultCheckBox;
            }
            set
            {
                _useDefaultCheckBox = value;
                // Showing the box also checks it, and hiding it unchecks it.
                ui_checkBoxOption.Visibility = _useDefaultCheckBox ? Visibility.Visible : Visibility.Collapsed;
                ui_checkBoxOption.IsChecked = _useDefaultCheckBox;
            }
        }

        public bool? IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                // Plain storage: setting IsChecked after Loaded does not update the check box.
                _IsChecked = value;
            }
        }

        public bool? RefCheckBox
        {
            get
            {
                return _refCheckBox;
            }
            set
            {
                _refCheckBox = value;
            }
        }

        public string CheckBoxMessage
        {
            get
            {
                return _checkBoxMessage;
            }
            set
            {
                _checkBoxMessage = value;
                ui_checkBoxOption.Content = _checkBoxMessage;
            }
        }

        public bool IsUseMessageIcon
        {
            get
            {
                return _isUseMessageIcon;
            }
            set
            {
                _isUseMessageIcon = value;
                ui_panelMessageIcon.Visibility = Visibility.Visible;
            }
        }

        #endregion Properties

        public DefaultPopupContent()
        {
            // Must run before any property setter is used, because the setters reach into the
            // elements it creates.
            this.InitializeComponent();

            this.Loaded += PopupWindowDefault_Loaded;
            this.Unloaded += PopupWindowDefault_Unloaded;
        }

        private void PopupWindowDefault_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached on first run so reattaching the control does not move focus again or
            // subscribe the check box handlers twice.
            this.Loaded -= PopupWindowDefault_Loaded;

            // Confirm is focused when PopupOption made it visible; otherwise Yes is tried.
            if (ui_buttonConfirm.Visibility == Visibility.Visible)
            {
                ui_buttonConfirm.Focus();
            }
            else if (ui_buttonYes.Visibility == Visibility.Visible)
            {
                ui_buttonYes.Focus();
            }

            // Applied before the handlers are attached, so this preset does not raise them; a null
            // IsChecked keeps whatever UseDefaultCheckBox set.
            if (IsChecked != null)
                ui_checkBoxOption.IsChecked = IsChecked;

            // From here on each toggle copies into IsChecked, which callers can read after the
            // popup closes.
            ui_checkBoxOption.Checked += ui_checkBoxOption_Checked;
            ui_checkBoxOption.Unchecked += ui_checkBoxOption_Unchecked;
        }

        private void ui_checkBoxOption_Unchecked(object sender, RoutedEventArgs e)
        {
            IsChecked = false;
        }

        private void ui_checkBoxOption_Checked(object sender, RoutedEventArgs e)
        {
            IsChecked = true;
        }


        void PopupWindowDefault_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only detaches itself; nothing else is released on unload.
            this.Unloaded -= PopupWindowDefault_Unloaded;
        }

        #region Event Handler
        /// <summary>
        /// OK button event handler
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">Event parameter</param>
        private void ui_buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
        }

        private void ui_buttonYes_Click(object sender, RoutedEventArgs e)
        {
            // IsVisible is false when the box or any ancestor is hidden, so the value is passed on
            // only when the user could see the option.
            if (ui_checkBoxOption.IsVisible)
            {
                // Walks up to the hosting frame; if that returns null the value is dropped and the
                // popup still closes with Yes.
                ModalWindowFrame modalWindowFrame = Helper.FindParent(this, typeof(ModalWindowFrame)) as ModalWindowFrame;
                if (modalWindowFrame != null)
                {
                    // May be null for a three-state check box.
                    modalWindowFrame.ReturnCheckValue = ui_checkBoxOption.IsChecked;
                }
            }

            ViewUtil.PopupHelper.Close(this, MessageBoxResult.Yes);
        }

        private void ui_buttonNo_Click(object sender, RoutedEventArgs e)
        {
            // No, OK and Cancel close without setting ReturnCheckValue.
            ViewUtil.PopupHelper.Close(this, MessageBoxResult.No);
        }

        private void ui_buttonOK_Click(object sender, RoutedEventArgs e)
        {
            ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
        }

        private void ui_buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            ViewUtil.PopupHelper.Close(this, MessageBoxResult.Cancel);
        }

        #endregion Event Handler
    }
}
