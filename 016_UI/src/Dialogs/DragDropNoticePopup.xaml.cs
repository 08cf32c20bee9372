/*
 * Asks whether a dragged item should be copied or moved. Copy and Move both close with
 * MessageBoxResult.OK and differ only in IsItemCopy, so callers must read that field after an OK
 * result; Cancel closes with Cancel.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.Dialogs
{
    public partial class DragDropNoticePopup : UserControl
    {
        public bool IsItemCopy = false;

        public DragDropNoticePopup()
        {
            InitializeComponent();

            Loaded += DragDropNoticePopup_Loaded;
        }

        void DragDropNoticePopup_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= DragDropNoticePopup_Loaded;
            // Copy gets keyboard focus on first load; the handler detaches itself so later loads
            // leave focus alone.
            ui_buttonCopy.Focus();
        }

        private void ui_buttonCopy_Click(object sender, RoutedEventArgs e)
        {
            IsItemCopy = true;
            ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
        }

        private void ui_buttonMove_Click(object sender, RoutedEventArgs e)
        {
            IsItemCopy = false;
            ViewUtil.PopupHelper.Close(this, MessageBoxResult.OK);
        }

        private void ui_buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            ViewUtil.PopupHelper.Close(this, MessageBoxResult.Cancel);
        }
    }
}
