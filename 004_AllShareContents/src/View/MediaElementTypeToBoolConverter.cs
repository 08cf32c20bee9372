/*
 * Returns true when the bound value's ToString text equals the string parameter. A null value, or
 * a missing, empty or non-string parameter, gives false. It only converts one way.
 */
using System;
using System.Windows.Data;

namespace AllShareContents.View
{
    public class MediaElementTypeToBoolConverter : IValueConverter
    {
        #region IValueConverter 멤버

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null || string.IsNullOrEmpty(parameter as string))
            {
                return false;
            }

            if (value == null)
            {
                return false;
            }

            // This match is case-sensitive, unlike the name matches in the other converters here,
            // so "video" does not match a value whose text is "Video".
            if (parameter.Equals(value.ToString()))
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
