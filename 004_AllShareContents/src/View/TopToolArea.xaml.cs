using System;
using System.Windows;
using System.Windows.Controls;

namespace AllShareContents.View
{
    /// <summary>
    /// The contents screen's top bar: the search box and the list mode (text or thumbnail)
    /// buttons. Its DataContext is the TopToolAreaViewModel.
    /// </summary>
    public partial class TopToolArea : UserControl
    {
        public static readonly DependencyProperty IsContentsManagerProperty =
            DependencyProperty.Register("IsContentsManager", typeof(bool), typeof(TopToolArea), new PropertyMetadata(true));

        /// <summary>
        /// True: the main contents screen; false: the add-contents popup.
        /// </summary>
        public bool IsContentsManager
        {
            get { return (bool)GetValue(IsContentsManagerProperty); }
            set { SetValue(IsContentsManagerProperty, value); }
        }

        public event EventHandler OnModeChanged;

        private bool isCurrentModeText;
        private bool isChangeMode;

        public TopToolArea()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OnModeChanged fires only on an actual change of value.
        /// </summary>
        public bool IsCurrentModeText
        {
            get { return isCurrentModeText; }
            set
            {
                if (isCurrentModeText != value)
                {
                    isCurrentModeText = value;
                    if (OnModeChanged != null)
                    {
                        OnModeChanged(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the given mode on the buttons without raising OnModeChanged (the caller has
        /// already switched the list).
        /// </summary>
        public void ChangeMode(bool changeValue)
        {
            if (isCurrentModeText != changeValue)
            {
                isChangeMode = true;
                isCurrentModeText = changeValue;
                ui_radiobuttonText.IsChecked = changeValue;
                ui_radiobuttonImage.IsChecked = !changeValue;
                isChangeMode = false;
            }
        }

        private void ui_radiobuttonMode_Checked(object sender, RoutedEventArgs e)
        {
            if (isChangeMode || ui_radiobuttonText == null)
                return;
            IsCurrentModeText = ui_radiobuttonText.IsChecked == true;
        }
    }
}
