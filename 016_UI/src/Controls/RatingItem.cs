/*
 * Container item for a Rating control that forwards mouse and keyboard input to the owning
 * Rating's SelectItems and DeselectItems. While the Rating's IsPressed is true, entering or moving
 * over an item selects up to it. The item's own IsPressed is set on left button down and cleared
 * on leave or up. A button up selects only if the press began on this item, and it also ends the
 * Rating's press. Double-click and Escape deselect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;


namespace UI.Controls
{
   [ContentProperty("Content")]
   public class RatingItem : ComboBoxItem
   {
      static RatingItem()
      {
         // Makes the control look up a style keyed by RatingItem instead of reusing
         // ComboBoxItem's.
         DefaultStyleKeyProperty.OverrideMetadata(typeof(RatingItem), new FrameworkPropertyMetadata(typeof(RatingItem)));
      }

      /// <summary>
      /// Set by a left press on this item and cleared when the mouse leaves it, so a button up here
      /// selects only when the press started on this item and stayed on it.
      /// </summary>
      public bool IsPressed { get; set; }

      protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
      {
         e.Handled = true;
         Rating rating = ItemsControl.ItemsControlFromItemContainer(this) as Rating;

         if (rating != null)
         {
            if (rating.IsPressed == true)
            {
               rating.SelectItems(this);
            }
         }

         base.OnMouseEnter(e);
      }

      protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
      {
         e.Handled = true;

         // Skipped when already selected, so repeated move events during a drag do not select
         // again.
         if (IsSelected != true)
         {
            Rating rating = ItemsControl.ItemsControlFromItemContainer(this) as Rating;

            if (rating != null)
            {
               if (rating.IsPressed == true)
               {
                  rating.SelectItems(this);
               }
            }
         }

         base.OnMouseMove(e);
      }


      /// <summary>
      /// Base is not called, so ComboBoxItem's own press handling does not run and only the flag is
      /// recorded.
      /// </summary>
      protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
      {
         IsPressed = true;
      }

      protected override void OnMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
      {
         e.Handled = true;

         Rating rating = ItemsControl.ItemsControlFromItemContainer(this) as Rating;
         if (rating != null)
         {
            rating.DeselectItems(this);
         }

         base.OnMouseDoubleClick(e);
      }

      protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
      {
         e.Handled = true;

         Rating rating = ItemsControl.ItemsControlFromItemContainer(this) as Rating;

         if (rating != null)
         {
            if (IsPressed == true)
            {
               rating.SelectItems(this);
            }

            // Ends any drag on the Rating so later enter and move events stop selecting.
            if (rating.IsPressed == true)
            {
               rating.IsPressed = false;
            }
         }

         if (IsPressed == true)
         {
             IsPressed = false;
         }

         base.OnMouseLeftButtonUp(e);
      }

      protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
      {
         if (IsPressed == true)
         {
             IsPressed = false;
         }
      }

      protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
      {
         // Only unmodified keys act: Space, Return or Enter select up to this item, Escape
         // deselects, and other keys pass on unhandled.
         if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
         {
            bool accessKeyPressed = (e.Key == Key.Space || e.Key == Key.Return || e.Key == Key.Enter);
            bool escapePressed = e.Key == Key.Escape;
            e.Handled = accessKeyPressed || escapePressed;

            if (e.Handled == true)
            {
               Rating rating = ItemsControl.ItemsControlFromItemContainer(this) as Rating;

               if (rating != null)
               {
                  if (accessKeyPressed == true)
                  {
                     rating.SelectItems(this);
                  }
                  else
                  {
                     rating.DeselectItems(this);
                  }
               }
            }
         }

         base.OnKeyDown(e);
      }

      internal void Highlight(bool p)
      {
         IsHighlighted = p;
      }
   }
}
