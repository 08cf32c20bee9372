/*
 * Decides whether an image header is visible from three bound values: two flags and the current
 * EContentsListType. A wrong count or wrong types collapse the header. A true first flag always
 * hides it. A false second flag hides it only in the InDeviceList list type. Every other
 * combination shows it.
 */
using System;
using System.Windows.Data;
using System.Windows;
using AllShareCore.Models;

namespace AllShareContents.View
{
    public class ImageHeaderVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null || value.Length != 3)
                {
                    return Visibility.Collapsed;
                }

                if (!(value[0] is bool) || !(value[1] is bool) || !(value[2] is EContentsListType))
                {
                    return Visibility.Collapsed;
                }

                // For example, [false, false, InDeviceList] collapses, while [false, false,
                // MainAudio] and [false, true, InDeviceList] are visible.
                if ((bool)value[0] == true)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    if ((bool)value[1] == false && (EContentsListType)value[2] == EContentsListType.InDeviceList)
                    {
                        return Visibility.Collapsed;
                    }
                }

                return Visibility.Visible;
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
