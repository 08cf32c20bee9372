using System;
using System.Windows;
using System.Windows.Controls;

namespace UI.Controls
{
    /// <summary>
    /// Panel shown while the shared-folder lists update. Its close button raises
    /// CloseButtonClick with the button as sender.
    /// </summary>
    public class ListUpdateProcessPanel : UserControl
    {
        public event EventHandler CloseButtonClick;

        public ListUpdateProcessPanel()
        {
            Button closeButton = new Button();
            closeButton.Click += new RoutedEventHandler(closeButton_Click);
            Content = closeButton;
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            if (CloseButtonClick != null)
            {
                CloseButtonClick(sender, e);
            }
        }
    }
}
