using System.Windows;
using System.Windows.Controls;

namespace UI.Controls
{
    /// <summary>
    /// Tree view whose items are TreeViewItemEx containers sharing this view.
    /// </summary>
    public class TreeViewEx : TreeView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemEx(this);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItemEx;
        }
    }
}
