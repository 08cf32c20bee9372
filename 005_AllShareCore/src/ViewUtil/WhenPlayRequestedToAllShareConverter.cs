/*
 * Turns a bool binding value into a bool chosen by the converter parameter: 0 passes the value
 * through, 1 negates it, and any other number gives false.
 */
using System;
using System.Windows.Data;

namespace AllShareCore.ViewUtil
{
    public class WhenPlayRequestedToAllShareConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {

            // The parameter goes through Convert.ToInt32, so a XAML string such as "1" works.
            if (System.Convert.ToInt32(parameter) == 0)
            {
                return (bool)value;
            }	
            else
            {
                if (System.Convert.ToInt32(parameter) == 1)
                    return !(bool)value;	
            }

            return false;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
