/*
 * Reports whether a bound EContentsListType matches the converter parameter. The parameter holds
 * one list type name or several names joined by '#', and the comparison ignores case. A missing
 * parameter, a null value or a value that is not an EContentsListType gives false.
 */
using System;
using System.Windows;
using System.Windows.Data;
using AllShareCore.Models;

namespace AllShareContents.View
{
    public class ListTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (parameter == null || string.IsNullOrEmpty(parameter as string))
                {
                    return false;
                }

                string p = parameter as string;

                if (value == null)
                {
                    return false;
                }

                EContentsListType listType = (EContentsListType)value;

                // For example, the parameter "MainAudio#InDeviceList" splits into two names, and
                // either list type returns true. Empty pieces such as those from "MainAudio##" are
                // dropped.
                if (p.Contains("#"))
                {
                    string[] param = p.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string str in param)
                    {
                        if (listType.ToString().ToUpper() == str.ToUpper())
                        {
                            return true;
                        }
                    }
                }
                
                // This whole-string test decides only when there is no '#'. After a split it
                // cannot match, because an enum name never contains '#'.
                if (listType.ToString().ToUpper() == p.ToUpper())
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          return null;
        }
    }
}
