/*
 * Decides, for a WPF binding, whether a metadata field is shown for a media item. The value's
 * string form is read as a media type and the converter parameter as a field name. Visible is
 * returned only for pairs in fixed lists, and Collapsed otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace UI.ViewUtil
{
    public class MediaTypeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or parameter hides the field.
            if (value == null || parameter == null)
            {
                return Visibility.Collapsed;
            }

            // ToString lets a string or enum value work, but matching is exact and case-sensitive,
            // so "Audio" gives Collapsed.
            string mediaItemTypeStr = value.ToString();
            string parameterStr = parameter.ToString();

            // Collapsed stays for unknown media types and for field names not listed under the
            // matched type.
            Visibility resultVisibility = Visibility.Collapsed;

            // Example: value "AUDIO" with parameter "Genre" gives Visible, while parameter
            // "Resolution" stays Collapsed.
            if (mediaItemTypeStr == "AUDIO")
            {
                switch (parameterStr)
                {
                    case "RecordedDate":
                    case "Duration":
                    case "Bitrate":
                    case "Artist":
                    case "Album":
                    case "AlbumArtist":
                    case "Genre":
                    case "Year":
                    case "Composer":
                    case "Track":
                        {
                            resultVisibility = Visibility.Visible;
                            break;
                        }
                }
            }
            else if (mediaItemTypeStr == "IMAGE")
            {
                switch (parameterStr)
                {
                    case "CreatedDate":
                    case "Resolution":
                    case "CameraModel":
                    case "Latitude":
                    case "Longitude":
                        {
                            resultVisibility = Visibility.Visible;
                            break;
                        }
                }
            }
            else if (mediaItemTypeStr == "VIDEO")
            {
                // VIDEO shares RecordedDate and Duration with AUDIO, and Resolution with IMAGE.
                switch (parameterStr)
                {
                    case "RecordedDate":
                    case "Duration":
                    case "Resolution":
                    case "VideoCodec":
                    case "AudioCodec":
                        {
                            resultVisibility = Visibility.Visible;
                            break;
                        }
                }
            }
            return resultVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any input gives Collapsed here, so a two-way binding never gets a usable value back.
            return Visibility.Collapsed;
        }
    }
}
