/*
 * Turns a two-value WPF multi-binding into a display position. If the element's
 * CurrentPositionFormat is MediaTime, the long is scaled to seconds; otherwise it is passed
 * through.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AllShare.Media.DirectShow.Controls
{
    public class MediaTimeToSeconds : IMultiValueConverter
    {
        protected const long DSHOW_ONE_SECOND_UNIT = 10000000L;

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value count, or a first value that is not a MediaSeekingElement, yields
            // the integer 0.
            if (values.Length != 2)
                return 0;

            MediaSeekingElement mediaSeekingElement = values[0] as MediaSeekingElement;
            if (mediaSeekingElement == null)
                return 0;

            long displayTime;
            try
            {
                // Unboxing to long throws for anything but a boxed long, even a boxed int, and
                // such a value is returned unchanged.
                displayTime = (long)values[1];
            }
            catch (Exception)
            {
                return values[1];
            }

            if (mediaSeekingElement.CurrentPositionFormat == MediaPositionFormat.MediaTime)
            {
                // Example: 25000000 / 10000000 gives 2.5 seconds.
                return (double)displayTime / DSHOW_ONE_SECOND_UNIT;
            }

            return displayTime;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

}
