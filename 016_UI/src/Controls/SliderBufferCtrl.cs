/*
 * A Slider with an extra BufferValue dependency property that defaults to 0.0 and is always
 * coerced into the range 0 to 1, separately from the slider's own Minimum and Maximum.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.Controls
{
    public class SliderBufferCtrl : System.Windows.Controls.Slider
    {
        public double BufferValue
        {
            get
            {
                return (double)GetValue(BufferValueProperty);
            }
            set
            {
                SetValue(BufferValueProperty, value);
            }
        }

        public static readonly DependencyProperty BufferValueProperty =
            DependencyProperty.Register("BufferValue", typeof(double), typeof(SliderBufferCtrl), 
                new FrameworkPropertyMetadata(0.0, null, new CoerceValueCallback(CoerceBufferValue)));


        /// <summary>
        /// Clamps each assigned value: -0.2 becomes 0.0, 1.4 becomes 1.0, and 0.5 stays 0.5.
        /// </summary>
        private static object CoerceBufferValue(DependencyObject d, object value)
        {
            double vol = (double)value;
            if (vol < 0.0) vol = 0.0;
            if (vol > 1.0) vol = 1.0;

            return vol;
        }
    }
}
