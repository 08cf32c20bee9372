/*
 * Static helpers for drag and drop over WPF items controls. A pointer position is hit tested, then
 * the visual tree is climbed until ItemContainerGenerator recognizes an item container, which
 * yields either the dragged item or its container. IsPointInTopHalf builds on the container lookup
 * to choose the drop side. RemoveItem edits the bound source when ItemsSource is set and the Items
 * collection otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Collections;
using System.Windows.Media;
using UI.ViewUtil;

namespace UI.Controls
{
    public class DraggedData
    {
        public UIElement SenderElement { get; set; }
        public UIElement Element { get; set; }
        public object Data { get; set; }
        public int DataCount { get; set; }
        public string MediaType { get; set; }

    }


    public class DragDropHelper
    {
        /// <summary>
        /// ItemFromContainer returns DependencyProperty.UnsetValue for elements that are not item
        /// containers, so the loop climbs to the first ancestor that is one and returns that
        /// container's item. Reaching the items control itself, hitting nothing, or meeting a
        /// non-UIElement parent yields null.
        /// </summary>
        public static object GetDataObjectFromItemsControl(ItemsControl itemsControl, Point p)
        {
            UIElement element = itemsControl.InputHitTest(p) as UIElement;

            while (element != null)
            {
                if (element == (UIElement)itemsControl)
                {
                    return null;
                }

                object data = itemsControl.ItemContainerGenerator.ItemFromContainer(element);

                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }

                element = VisualTreeHelper.GetParent(element) as UIElement;
            }

            return null;
        }

        public static UIElement GetItemContainerFromPoint(ItemsControl itemsControl, Point p)
        {
            UIElement element = itemsControl.InputHitTest(p) as UIElement;

            while (element != null)
            {
                if (element == (UIElement)itemsControl)
                {
                    return null;
                }

                object data = itemsControl.ItemContainerGenerator.ItemFromContainer(element);

                if (data != DependencyProperty.UnsetValue)
                {
                    return element;
                }

                element = VisualTreeHelper.GetParent(element) as UIElement;
            }

            return null;
        }

        public static void RemoveItem(ItemsControl itemsControl, object itemToRemove)
        {
            if (itemToRemove != null)
            {
                // IndexOf on Items uses view order, which the index-based overload then maps back
                // to the source.
                int removeIndex = itemsControl.Items.IndexOf(itemToRemove);

                if (removeIndex != -1)
                {
                    RemoveItem(itemsControl, removeIndex);
                }
            }
        }

        public static void RemoveItem(ItemsControl itemsControl, int removeIndex)
        {
            if ((removeIndex != -1) && (removeIndex < itemsControl.Items.Count))
            {
                // While ItemsSource is set, the Items collection cannot be changed directly, so
                // the item is removed from the source instead. IndexOf translates the view index,
                // because sorting or filtering can make the two orders differ.
                if (itemsControl.ItemsSource != null)
                {
                    IList iList = itemsControl.ItemsSource as IList;

                    if (iList != null)
                    {
                        int sourceIndex = iList.IndexOf(itemsControl.Items[removeIndex]);

                        if (sourceIndex != -1)
                        {
                            iList.RemoveAt(sourceIndex);
                        }
                    }
                    else
                    {
                        // Sources that implement only the generic IList<T> are handled by invoking
                        // IndexOf and RemoveAt on the concrete type through reflection.
                        Type type = itemsControl.ItemsSource.GetType();
                        Type interfaceType = type.GetInterface("IList`1");

                        if (interfaceType != null)
                        {
                            type.GetMethod("RemoveAt").Invoke(itemsControl.ItemsSource, new object[] { type.GetMethod("IndexOf").Invoke(itemsControl.ItemsSource, new object[] { itemsControl.Items[removeIndex] }) });
                        }
                    }
                }
                else
                {
                    itemsControl.Items.RemoveAt(removeIndex);
                }
            }
        }


        /// <summary>
        /// With no container under the pointer, the result is true. Otherwise the half is judged
        /// along Y for controls that IsItemControlOrientationHorizontal accepts, and along X for
        /// tile layouts. For an item 40 high, a pointer at Y 15 gives 15 &lt; 20, so the result is
        /// true.
        /// </summary>
        public static bool IsPointInTopHalf(ItemsControl itemsControl, DragEventArgs e)
        {
            UIElement overItem = GetItemContainerFromPoint(itemsControl, e.GetPosition(itemsControl));

            if (overItem == null)
            {
                return true;
            }

            Point pointInItem = e.GetPosition(overItem);

            if (IsItemControlOrientationHorizontal(itemsControl))
            {
                return (pointInItem.Y < (((FrameworkElement)overItem).ActualHeight / 2));
            }
            else
            {
                return (pointInItem.X < (((FrameworkElement)overItem).ActualWidth / 2));
            }
        }

        /// <summary>
        /// Only a ListView in which Helper.FindChild finds a VirtualizingTilePanel counts as not
        /// horizontal; every other items control returns true.
        /// </summary>
        public static bool IsItemControlOrientationHorizontal(ItemsControl itemsControl)
        {
            if (itemsControl is ListView)
            {
                if (Helper.FindChild(itemsControl, typeof(VirtualizingTilePanel)) is VirtualizingTilePanel)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both bands are 25 units deep and exclude the edges. For a height of 300, Y 10 gives
        /// true, Y 290 gives false (290 &gt; 275), and Y 0 or Y 150 gives null.
        /// </summary>
        public static Nullable<bool> IsMousePointerAtTop(ItemsControl itemsControl, Point pt)
        {
            if (pt.Y > 0 && pt.Y < 25)
            {
                return true;
            }
            else if (pt.Y > itemsControl.ActualHeight - 25 && pt.Y < itemsControl.ActualHeight)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Follows only the first child at each level, starting below the control itself, and
        /// returns the first ScrollViewer on that chain. A leaf or a non-UIElement child ends the
        /// search with null.
        /// </summary>
        public static System.Windows.Controls.ScrollViewer FindScrollViewer(ItemsControl itemsControl)
        {
            UIElement currentElement = itemsControl;

            while (currentElement != null)
            {
                if (VisualTreeHelper.GetChildrenCount(currentElement) == 0)
                    currentElement = null;
                else
                {
                    currentElement = VisualTreeHelper.GetChild(currentElement, 0) as UIElement;

                    if (currentElement != null && currentElement is ScrollViewer)
                    {
                        return currentElement as ScrollViewer;
                    }                    
                }
            }

            return null;
        }

        /// <summary>
        /// Tries ListView, then ListBox, then MultiSelectListView as the ancestor type, and keeps
        /// the first match.
        /// </summary>
        public static ItemsControl GetItemsControlFromUIElement(UIElement uiElement)
        {
            ItemsControl itemsControl = Helper.FindByParentType(uiElement, typeof(ListView)) as ItemsControl;

            if (itemsControl == null)
            {
                itemsControl = Helper.FindByParentType(uiElement, typeof(ListBox)) as ItemsControl;

                if (itemsControl == null)
                {
                    itemsControl = Helper.FindByParentType(uiElement, typeof(MultiSelectListView)) as ItemsControl;
                }
            }

            return itemsControl;
        }

        /// <summary>
        /// A VirtualizingStackPanel is preferred. A VirtualizingTilePanel is used only when none is
        /// found, and the result is null when neither exists.
        /// </summary>
        public static Panel GetPanelFromItemsControl(ItemsControl itemsControl)
        {
            Panel panel = Helper.FindChild(itemsControl, typeof(VirtualizingStackPanel)) as Panel;

            if (panel == null)
            {
                panel = Helper.FindChild(itemsControl, typeof(VirtualizingTilePanel)) as Panel;
            }

            return panel;
        }
    }
}
