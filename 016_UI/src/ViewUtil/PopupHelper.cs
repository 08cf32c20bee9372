using System.Windows;
using UI.Dialogs;

namespace UI.ViewUtil
{
    public static class PopupHelper
    {
        /// <summary>
        /// Closes the ModalWindowFrame that is the sender or holds it, handing result to the
        /// caller through ReturnPopupResult.
        /// </summary>
        public static void Close(object sender, MessageBoxResult result)
        {
            ModalWindowFrame frame = sender as ModalWindowFrame;
            if (frame == null && sender is FrameworkElement)
            {
                frame = Helper.FindParent((FrameworkElement)sender, typeof(ModalWindowFrame)) as ModalWindowFrame;
            }
            if (frame == null)
            {
                return;
            }

            frame.ReturnPopupResult = result;
            frame.Close();
        }

        /// <summary>
        /// Closes each open ModalWindowFrame whose Tag its opener set to tag (for example
        /// "AllShare.View.DeviceConnectionWizard").
        /// </summary>
        public static void Close(string tag)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window is ModalWindowFrame && tag.Equals(window.Tag))
                {
                    window.Close();
                }
            }
        }
    }
}
