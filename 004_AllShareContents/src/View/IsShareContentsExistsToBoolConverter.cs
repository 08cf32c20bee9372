/*
 * Combines a shared-contents flag and a page mode into one bool. The result is false only when no
 * shared contents exist and the page mode's text is not "InMyPCShareShareFolder". Null, a wrong
 * count, or a null page mode return true.
 */
using System;
using System.Windows.Data;
using System.Windows;
using AllShareCore.Models;

namespace AllShareContents.View
{
    public class IsShareContentsExistsToBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isExists = true;

            if (values == null || values.Length != 2 || values[1] == null)
            {
                return isExists;
            }

            bool isSharedContentsExists = false;
            // The page mode is compared by its ToString text, so any value whose text matches
            // counts as that mode.
            string pageMode = values[1].ToString();

            // A first value that is not a bool counts as no shared contents.
            if (values[0] is bool)
            {
                isSharedContentsExists = (bool)values[0];
            }

            if (!isSharedContentsExists && pageMode != "InMyPCShareShareFolder")
            {
                isExists = false;
            }

            return isExists;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
