using System.Windows;

namespace AllShare.View
{
    /// <summary>
    /// The main window marks itself as the shell that drag and drop of files runs over.
    /// </summary>
    public static class DragDropManager
    {
        public static readonly DependencyProperty DropTargetShellStyleProperty =
            DependencyProperty.RegisterAttached("DropTargetShellStyle", typeof(object), typeof(DragDropManager));
    }
}
