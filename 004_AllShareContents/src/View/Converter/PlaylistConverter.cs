/*
 * WPF value converters for one-way bindings. Two of them turn a contents list type into a
 * Visibility and one turns a play state into a font weight. ConvertBack returns null in all three.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using AllShareCore.Models;

namespace AllShareContents.View.Converter
{
    class ListTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The parameter must be a non-empty string; a parameter of any other type is
                // treated like a missing one and hides the element.
                if (parameter == null || string.IsNullOrEmpty(parameter as string))
                {
                    return Visibility.Collapsed;
                }

                string strParameter = parameter as string;
                if (value == null)
                {
                    return Visibility.Collapsed;
                }

                // If the value is not an EContentsListType this cast throws, and the catch below
                // turns that into Collapsed.
                EContentsListType type = (EContentsListType)value;

                //parameter에 2개 이상이 전달될 경우, 구분자 '#'으로 구분
                if (strParameter.Contains("#"))
                {
                    // A parameter such as "InDeviceList#InMyPCShareShareFolder" splits into two
                    // names, and the element is visible if the type's name matches either one,
                    // ignoring case.
                    string[] arrParam = strParameter.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string param in arrParam)
                    {
                        if (type.ToString().ToUpper() == param.ToUpper())
                            return Visibility.Visible;
                    }
                }

                // A parameter with one name is compared whole, ignoring case. A '#' list that had
                // no match in the loop also reaches this line, but it cannot equal an enum name,
                // so it ends in Collapsed.
                if (type.ToString().ToUpper() == strParameter.ToUpper())
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    class ListTypeMyDMSToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter picks the list: "true" shows the element only for
            // InMyPCShareShareFolder, and "false" only for InDeviceList. The match on the value is
            // case-sensitive.
            if (value.ToString().Equals("InMyPCShareShareFolder") && parameter.ToString().ToLower().Equals("true"))
            {
                return Visibility.Visible;
            }
            if (value.ToString().Equals("InDeviceList") && parameter.ToString().ToLower().Equals("false"))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    class PlayItemFontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value == null)
            {
                return FontWeights.Normal;
            }

            // The check compares ToString() text, so it matches an enum member or a string equal
            // to PLAYING or PAUSED; every other state is Normal.
            if (value.ToString() == "PLAYING" || value.ToString() == "PAUSED")
            {
                return FontWeights.Bold;
            }

            return FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
