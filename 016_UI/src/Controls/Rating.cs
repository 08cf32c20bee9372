using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UI.Controls
{
    /// <summary>
    /// Row of RatingItem stars: selecting an item selects it and every item before it.
    /// IsPressed is true while the left button is held down over the row.
    /// </summary>
    public class Rating : ItemsControl
    {
        public bool IsPressed { get; set; }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RatingItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RatingItem;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            IsPressed = true;
            base.OnMouseLeftButtonDown(e);
        }

        public void SelectItems(RatingItem item)
        {
            Mark(ItemContainerGenerator.IndexFromContainer(item));
        }

        public void DeselectItems(RatingItem item)
        {
            Mark(-1);
        }

        private void Mark(int last)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                RatingItem container = ItemContainerGenerator.ContainerFromIndex(i) as RatingItem;
                if (container != null)
                {
                    container.IsSelected = i <= last;
                    container.Highlight(i <= last);
                }
            }
        }
    }
}
