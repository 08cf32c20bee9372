using System;
using System.Windows.Data;
using System.Windows;
using AllShareCore.Models;

namespace AllShareContents.View
{
    /// <summary>
    /// Values: [0] bool, [1] list type. Sorting is shown when [0] is false, and when it is true
    /// only in the audio list (whose groups are album, artist and genre).
    /// </summary>
    public class ImageSortVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null || value.Length != 2)
                {
                    return Visibility.Collapsed;
                }

                if (!(value[0] is bool) || !(value[1] is EContentsListType))
                {
                    return Visibility.Collapsed;
                }

                if (!(bool)value[0])
                {
                    return Visibility.Visible;
                }
                else
                {
                    if ((bool)value[0] && (EContentsListType)value[1] == EContentsListType.MainAudio)
                    {
                        return Visibility.Visible;
                    }
                }

                return Visibility.Collapsed;
            }
            catch
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
