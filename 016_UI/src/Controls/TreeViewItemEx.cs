/*
 * Tree item whose generated children are also TreeViewItemEx instances sharing the same view
 * reference, so every level of the tree uses this type. When a template is applied, each item
 * takes the next number from a static counter as ItemIndex and derives ItemLevel and depth from an
 * enclosing item's depth.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI.ViewUtil;

namespace UI.Controls
{
    public class TreeViewItemEx : TreeViewItem
    {
        private TreeViewEx view;
        /// <summary>
        /// Shared by all instances and never reset, so ItemIndex counts template applications
        /// across every tree: the first item gets 1, the second 2, and so on.
        /// </summary>
        public static int Index = 0;
        public static readonly DependencyProperty ItemLevelProperty = DependencyProperty.Register("ItemLevel", typeof(int), typeof(TreeViewItemEx));
        public static readonly DependencyProperty ItemIndexProperty = DependencyProperty.Register("ItemIndex", typeof(int), typeof(TreeViewItemEx));

        static TreeViewItemEx()
        {
            //resource dictionary에서 스타일을 찾도록 한다
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeViewItemEx), new FrameworkPropertyMetadata(typeof(TreeViewItemEx)));
        }

        public int ItemIndex
        {
            get { return (int)GetValue(ItemIndexProperty); }
            set { SetValue(ItemIndexProperty, value); }
        }

        public int ItemLevel
        {
            get { return (int)GetValue(ItemLevelProperty); }
            set { SetValue(ItemLevelProperty, value); }
        }

        /// <summary>
        /// Counts TreeViewItem ancestors in the visual tree up to the owning TreeView; a top-level
        /// item gives 0 and its child gives 1.
        /// </summary>
        public int GetDepth(System.Windows.Controls.TreeViewItem item)
        {
            DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(item);
            int depth = 0;
            while (parent != null && !(parent is System.Windows.Controls.TreeView))
            {
                if (parent is System.Windows.Controls.TreeViewItem)
                {
                    depth++;
                }
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }
            return depth;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ItemIndex = ++Index;
            FrameworkElement fe = this;
            if (fe == null) return;
            // Climbs to the nearest TreeViewItemEx ancestor; a top-level item returns here with
            // ItemLevel left at its default of 0.
            TreeViewItemEx pitem = Helper.FindParent(fe, typeof(TreeViewItemEx)) as TreeViewItemEx;
            if (pitem == null) return;
            // The body runs at most once: starting above pitem, it looks for the next
            // TreeViewItemEx ancestor and sets ItemLevel to that item's depth plus 1, for example
            // 1 when that depth is 0; without such an ancestor, ItemLevel keeps its value.
            for (var vParent = System.Windows.Media.VisualTreeHelper.GetParent(pitem); ; vParent = VisualTreeHelper.GetParent(vParent))
            {
                if (vParent is FrameworkElement)
                {
                    TreeViewItemEx p2item = Helper.FindParent(vParent as FrameworkElement, typeof(TreeViewItemEx)) as TreeViewItemEx;
                    if (p2item == null) break;
                    ItemLevel = p2item.depth + 1;

                    depth = ItemLevel;
                }

                break;
            }
        }

        /// <summary>
        /// Copied from ItemLevel in OnApplyTemplate and read by descendant items when they compute
        /// their own level.
        /// </summary>
        public int depth;
        public TreeViewItemEx(TreeViewEx view)
        {
            this.view = view;
        }
        /// <summary>
        /// Every generated child container is a TreeViewItemEx carrying the same view, so nested
        /// items use this type too.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemEx(view);
        }

    }
}
