/*
 * Shows or hides the right-hand panel of the bottom status area according to an EventType value
 * bound from whatever object becomes the control's data context.
 */
using System.Windows;
using System.Windows.Controls;
using AllShareCore.Models;

namespace AllShare.View
{
    public partial class BottomInfoArea : UserControl
    {
        /// <summary>
        /// The metadata gives no default, so the property starts at the enum's default value and
        /// the callback does not run for it; the panel keeps its XAML visibility until the bound
        /// value first differs.
        /// </summary>
        public static readonly DependencyProperty EventTypeProperty = DependencyProperty.Register("EventType", typeof(BottomStatusBarEventType), typeof(BottomInfoArea), 
                                                                                                  new FrameworkPropertyMetadata(new PropertyChangedCallback(OnEventTypeChanged)));

        public BottomInfoArea()
        {
            InitializeComponent();
            DataContextChanged += BottomInfoArea_DataContextChanged;
        }

        void BottomInfoArea_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The binding is set only when a non-null context arrives, and its path resolves
            // against that context; clearing the context leaves the existing binding in place.
            if(e.NewValue != null)
                this.SetBinding(BottomInfoArea.EventTypeProperty, new System.Windows.Data.Binding("EventType"));
        }

        public BottomStatusBarEventType EventType    
        {
            get { return (BottomStatusBarEventType)GetValue(EventTypeProperty); }
        }

        private static void OnEventTypeChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;

            BottomStatusBarEventType eventType = (BottomStatusBarEventType)args.NewValue;

            BottomInfoArea bottomInfoArea = depObj as BottomInfoArea;

            if (bottomInfoArea == null)
                return;

            // None collapses the panel; every other event type makes it visible.
            if (eventType == BottomStatusBarEventType.None)
            {
                bottomInfoArea.ui_panelRightContents.Visibility = Visibility.Collapsed;
            }
            else 
            {
                bottomInfoArea.ui_panelRightContents.Visibility = Visibility.Visible;
            }
        }
    }
}
