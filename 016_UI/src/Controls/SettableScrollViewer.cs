/*
 * Extends ScrollViewer with settable scroll-bar visibility and bindable scroll offsets. The static
 * setters for the two attached visibility properties map a value onto this viewer's own bar
 * visibility in reverse, and the two offset properties forward every new value to
 * ScrollToHorizontalOffset or ScrollToVerticalOffset. On Loaded, the viewer ties a ScrollBar
 * inside its template to the computed vertical bar visibility of a sibling viewer in its parent
 * Grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UI.ViewUtil;
using System.Windows.Data;

namespace UI.Controls
{
    public class SettableScrollViewer : ScrollViewer
    {
        public static readonly DependencyProperty VScrollBarVisibilityProperty =
            DependencyProperty.RegisterAttached("VScrollVisiblity", typeof(Visibility),
            typeof(SettableScrollViewer), new FrameworkPropertyMetadata(Visibility.Collapsed,OnVerticalScrollBarVisibilityChanged));
        public static readonly DependencyProperty HscrollBarVisibilityProperty =
            DependencyProperty.RegisterAttached("HScrollVisibility", typeof(Visibility),
                                    typeof(SettableScrollViewer), new FrameworkPropertyMetadata(Visibility.Collapsed, OnHorizontalScrollBarVisibilityChanged));
        public SettableScrollViewer()
        {
            Loaded += new RoutedEventHandler(SettableScrollViewer_Loaded);
        }

        void SettableScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
        	// The bar follows the second child of a Grid parent. Without such a parent and child
        	// there is nothing to follow, and no binding is set.
        	Grid grid = Parent as Grid;
        	if (grid == null || grid.Children.Count < 2)
        		return;
        	// The ScrollBar is searched for inside this viewer's applied template, which exists by
        	// the time Loaded fires.
        	ScrollBar ssender = Helper.FindVisualChild<ScrollBar>(sender as SettableScrollViewer);
			// The source is the Grid's second child cast to ScrollViewer; when that child is not a
			// ScrollViewer, the source is null.
			Binding binding=new Binding("ComputedVerticalScrollBarVisibility")
			{
				Source=grid.Children[1] as ScrollViewer
			};
			if(ssender!=null&&binding!=null)
			ssender.SetBinding(ScrollViewer.VerticalScrollBarVisibilityProperty,binding);

        }
        /// <summary>
        /// A value change does nothing beyond storing the value; only SetVScrollBarVisiblity also
        /// updates the bar.
        /// </summary>
        static void OnVerticalScrollBarVisibilityChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {

        }
        public static Visibility GetVScrollBarVisiblity(UIElement element)
        {
            return (Visibility)element.GetValue(VScrollBarVisibilityProperty);
        }
        /// <summary>
        /// Inverted mapping: Collapsed shows this viewer's vertical bar (Visible), and any other
        /// value, such as Visible, hides it (Hidden). An element that is not a SettableScrollViewer
        /// just stores the value.
        /// </summary>
        public static void SetVScrollBarVisiblity(UIElement element, Visibility value)
        {
            element.SetValue(VScrollBarVisibilityProperty, value);
            SettableScrollViewer ssv = element as SettableScrollViewer;
            if (ssv == null) return;
            if (value == Visibility.Collapsed)
                ssv.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            else
                ssv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }
        static void OnHorizontalScrollBarVisibilityChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {

        }

        public static Visibility GetHscrollBarVisibility(UIElement element)
        {
            return (Visibility)element.GetValue(HscrollBarVisibilityProperty);
        }
        /// <summary>
        /// Same inverted mapping for the horizontal bar: Collapsed gives Visible, and anything else
        /// gives Hidden.
        /// </summary>
        public static void SetHScrollBarVisibility(UIElement element, Visibility value)
        {
            element.SetValue(HscrollBarVisibilityProperty, value);
            SettableScrollViewer ssv = element as SettableScrollViewer;
            if (ssv == null) return;
            if (value == Visibility.Collapsed)
                ssv.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            else
                ssv.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        public double BindableHorizontalOffset
        {
            get { return (double)GetValue(BindableHorizontalOffsetProperty); }
            set { SetValue(BindableHorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// Setting or binding this scrolls the viewer to the value; the viewer's own scrolling is
        /// not copied back into it here, so it works in one direction only.
        /// </summary>
        public static readonly DependencyProperty BindableHorizontalOffsetProperty = DependencyProperty.Register("BindableHorizontalOffset", typeof(double), typeof(SettableScrollViewer), new PropertyMetadata(0.0, OnBindableHorizontalOffsetChanged));

        private static void OnBindableHorizontalOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SettableScrollViewer s = sender as SettableScrollViewer;
            s.ScrollToHorizontalOffset((double)e.NewValue);
        }



        public double BindableVerticalOffset
        {
            get { return (double)GetValue(BindableVerticalOffsetProperty); }
            set { SetValue(BindableVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Vertical counterpart: each new value is passed to ScrollToVerticalOffset.
        /// </summary>
        public static readonly DependencyProperty BindableVerticalOffsetProperty = DependencyProperty.Register("BindableVerticalOffset", typeof(double), typeof(SettableScrollViewer), new PropertyMetadata(0.0, OnBindableVerticalOffsetChanged));
        private static void OnBindableVerticalOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SettableScrollViewer s = sender as SettableScrollViewer;
            s.ScrollToVerticalOffset((double)e.NewValue);
        }
    }
}
