/*
 * Passes a bound value through to an image target only when it is a BitmapSource, and returns null
 * for null or any other type. Binding back is not supported, since ConvertBack always returns
 * null.
 */
using System;
using System.Windows.Data;

namespace AllSharePlayer.View
{
    public class ImageSourceConverter : IValueConverter
    {
        #region IValueConverter 멤버

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            try
            {
                if( value == null )
                {
                    return null;
                }

                if( value is System.Windows.Media.Imaging.BitmapSource )
                {
                    return value;
                }

                return null;
            }
            catch( Exception ex )
            {
                // Any exception is written to the console, and null is returned so the binding
                // shows no image.
                System.Console.WriteLine( ex.Message );
                return null;
            }
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            return null;
        }

        #endregion
    }
}
