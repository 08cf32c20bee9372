/*
 * Links a bound group-header value to the checked state of a set of group buttons, each of which
 * passes its group name as the converter parameter. Convert reports whether the value names the
 * same group as the parameter. ConvertBack turns a checked button back into the group its
 * parameter names. Names are compared without regard to case. Missing or bad input falls back to
 * false or to EGroupHeader.All, and exceptions are swallowed in the same way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using AllShareCore.Models;

namespace AllShareContents.View
{
    public class GroupHeaderCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A parameter that is not a string also lands here, because `as string` yields
                // null.
                if (parameter == null || string.IsNullOrEmpty(parameter as string))
                {
                    return false;
                }

                string p = parameter as string;

                if (value == null)
                {
                    return false;
                }

                EGroupHeader groupHeader = EGroupHeader.All;

                // A string value is matched to a member by its exact, case-sensitive name. Unknown
                // text such as "year" or "Foo" stays All, so it checks the All button.
                if (value is string)
                {
                    groupHeader = EGroupHeader.All;

                    switch (value.ToString())
                    {
                        case "All":
                            groupHeader = EGroupHeader.All;
                            break;
                        case "Year":
                            groupHeader = EGroupHeader.Year;
                            break;
                        case "Month":
                            groupHeader = EGroupHeader.Month;
                            break;
                        case "Day":
                            groupHeader = EGroupHeader.Day;
                            break;
                        case "Location":
                            groupHeader = EGroupHeader.Location;
                            break;
                        case "Album":
                            groupHeader = EGroupHeader.Album;
                            break;
                        case "Artist":
                            groupHeader = EGroupHeader.Artist;
                            break;
                        case "Genre":
                            groupHeader = EGroupHeader.Genre;
                            break;
                    }
                }
                else
                {
                    // Any other value is cast directly, and a value of the wrong type throws and
                    // is reported as unchecked.
                    groupHeader = (EGroupHeader)value;
                }

                // For example, value EGroupHeader.Month and parameter "month" both become "MONTH",
                // so the button is checked.
                if (groupHeader.ToString().ToUpper() == p.ToUpper())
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
            try
            {
                if (parameter == null || string.IsNullOrEmpty(parameter as string))
                {
                    return EGroupHeader.All;
                }

                string p = parameter as string;

                if (value == null)
                {
                    return EGroupHeader.All;
                }

                // A value that is not a bool makes this cast throw, and the catch returns All.
                if ((bool)value)
                {
                    // For example, a checked button with parameter "Artist" yields
                    // EGroupHeader.Artist, while an unrecognized name yields All.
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
                            return EGroupHeader.All;
                    }
                }

                // An unchecked button also writes All back to the source.
                return EGroupHeader.All;
            }
            catch (Exception)
            {
                return EGroupHeader.All;
            }
        }
    }
}
