/*
 * Produces an EGroupHeader from the converter parameter alone and ignores the bound value, so a
 * binding can carry a fixed group. The name match ignores case. An unknown, empty or non-string
 * parameter gives null, as does any exception.
 */
using System;
using System.Windows;
using System.Windows.Data;
using AllShareCore.Models;

namespace AllShareContents.View
{
    public class GroupHeaderConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (parameter == null || string.IsNullOrEmpty(parameter as string))
                {
                    return null;
                }

                string p = parameter as string;

                // For example, "album", "Album" and "ALBUM" all become EGroupHeader.Album.
                switch (p.ToUpper())
                {
                    case "ALL":
                        return EGroupHeader.All;
                    case "YEAR":
                        return EGroupHeader.Year;
                    case "MONTH":
                        return EGroupHeader.Month;
                    case "DAY":
                        return EGroupHeader.Day;
                    case "LOCATION":
                        return EGroupHeader.Location;
                    case "ALBUM":
                        return EGroupHeader.Album;
                    case "ARTIST":
                        return EGroupHeader.Artist;
                    case "GENRE":
                        return EGroupHeader.Genre;
                    default:
                        return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// One-way only: nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
