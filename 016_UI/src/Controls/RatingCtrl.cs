/*
 * Turns a CheckBox into a two-state rating bound through an int Value. Value 1 checks the box and
 * any other number unchecks it. Checking writes 1 back to Value and unchecking writes 0.
 */
namespace UI.Controls
{
   public class RatingCtrl : System.Windows.Controls.CheckBox
   {
      /// <summary>
      /// Value defaults to 0, binds two-way by default and is journaled, and ValueValueChanged
      /// keeps IsChecked in step with it.
      /// </summary>
      public static readonly System.Windows.DependencyProperty ValueProperty = 
                  System.Windows.DependencyProperty.Register("Value", typeof(int), typeof(UI.Controls.RatingCtrl), new System.Windows.FrameworkPropertyMetadata(((int)(0)), System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | System.Windows.FrameworkPropertyMetadataOptions.Journal, new System.Windows.PropertyChangedCallback(ValueValueChanged)));

      public int Value
      {
         get
         {
            return ((int)(GetValue(UI.Controls.RatingCtrl.ValueProperty)));
         }
         set
         {
            SetValue(UI.Controls.RatingCtrl.ValueProperty, value);
         }
      }

      private static void ValueValueChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
      {
         if ((e.NewValue == null))
         {
             return;
         }

         System.Windows.Controls.CheckBox checkBox = ((System.Windows.Controls.CheckBox)(d));
         // Only 1 counts as checked: setting Value to 2 on a checked box clears IsChecked and
         // OnUnchecked then writes 0, while on an already unchecked box Value stays 2.
         if (((int)(e.NewValue)) == 1)
         {
            checkBox.IsChecked = true;
         }
         else
         {
            checkBox.IsChecked = false;
         }
      }

      protected override void OnChecked(System.Windows.RoutedEventArgs e)
      {
         Value = 1;
         base.OnChecked(e);
      }

      protected override void OnUnchecked(System.Windows.RoutedEventArgs e)
      {
         Value = 0;
         base.OnUnchecked(e);
      }
   }
}
