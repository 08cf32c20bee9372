/*
 * Turns the bound value's text into a new Binding on the property path of that name, so a bound
 * value can choose which property gets bound. Null or empty text gives null.
 */
using System;
using System.Windows.Data;
using AllShareCore.Models;

namespace AllShareContents.View
{
    public class SortTypeToBindingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return null;
                }

                string property = value.ToString();

                if (string.IsNullOrEmpty(property) == false)
                {
                    // Each call creates a fresh Binding whose path is the value's text. For
                    // example, text "Title" binds to the Title property of the data context. The
                    // path is not checked here.
                    Binding binding = new Binding(property);
                    return binding;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
