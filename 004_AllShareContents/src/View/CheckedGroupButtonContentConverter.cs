/*
 * Turns a bound group-header enum value into the localized label for a grouping button, read from
 * the resource strings. It only works one way, and a null value, an unmatched value or a failed
 * cast all give an empty string.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Common.Resources;
using AllShareCore.Models;

namespace AllShareContents.View
{
    public class CheckedGroupButtonContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return "";
                }

                // The direct cast throws when the bound value is not an EGroupHeader, and the
                // catch below turns that into an empty label.
                EGroupHeader listType = (EGroupHeader)value;

                switch (listType)
                {
                    case EGroupHeader.Year:
                        return Res.ASH_Content_EveryYears;
                    case EGroupHeader.Month:
                        return Res.ASH_Content_EveryMonths;
                    case EGroupHeader.Day:
                        return Res.ASH_Content_EveryDays;
                    case EGroupHeader.Location:
                        return Res.ASH_Content_EveryLocation;
                    case EGroupHeader.Album:
                        return Res.ASH_Content_EveryAlbum;
                    case EGroupHeader.Artist:
                        return Res.ASH_Content_EveryArtist;
                    case EGroupHeader.Genre:
                        return Res.ASH_Content_EveryGenre;
                    // EGroupHeader.All, and any other member without a case above, shows no label.
                    default:
                        return "";
                }

            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returning null means a label can never be written back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
