/*
 * Value converters turn a media type, and for some an image's raw size, into popup binding values:
 * a file-type icon, minimum and maximum widths, a title string, and a fitted width and height.
 * Every Convert catches its own exceptions and returns a fixed default, so a bad binding value
 * yields a default size or an empty result. WidthConverter and HeightConverter use the same
 * fitting formulas and limits, and each returns one side of the fitted box. Every ConvertBack
 * returns null, so these bindings only flow one way.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;

using AllShareMedia;
using Common.Resources;

namespace AllShareContents.View.Popup
{
    /// <summary>
    /// IconConverterClass
    /// </summary>
    public class IconConverter_old : IValueConverter
    {
        /// <summary>
        /// MediaTypeBitmapClass
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultrue)
        {
            try
            {
                // For a null type the result is a Uri built from an empty string, the same value
                // the catch block returns.
                if (value == null)
                {
                    return new Uri("", UriKind.RelativeOrAbsolute);
                }

                // A value that cannot be unboxed to MediaType throws here and ends in the catch
                // fallback.
                AllShare.Media.MediaType mediaType = (AllShare.Media.MediaType)value;

                switch (mediaType)
                {
                    case AllShare.Media.MediaType.Audio:
                        return new BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypeMusic.png", UriKind.RelativeOrAbsolute));
                    case AllShare.Media.MediaType.Video:
                        return new BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypeVideo.png", UriKind.RelativeOrAbsolute));
                    case AllShare.Media.MediaType.Image:
                        return new BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypePhoto.png", UriKind.RelativeOrAbsolute));
                    // Image and any other type share the photo icon.
                    default:
                        return new BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypePhoto.png", UriKind.RelativeOrAbsolute));
                }

                
            }
            catch (Exception)
            {
                return new Uri("", UriKind.RelativeOrAbsolute);
            }
        }

        /// <summary>
        /// 사용하는 역할이 없어서 null로 return.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultrue)
        {
            return null;
        }
    }

    /// <summary>
    /// MinWidthClass
    /// </summary>
    public class MinWidthConverter : IValueConverter
    {
        /// <summary>
        /// MinWidth
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultrue)
        {
            try
            {
                // Null, and through the catch any value not unboxable to MediaType, gives 314.
                if (value == null)
                {
                    return 314;
                }

                AllShare.Media.MediaType mediaType = (AllShare.Media.MediaType)value;

                switch (mediaType)
                {
                    // Audio and Video both get a minimum of 394; Image and other types get 314.
                    case AllShare.Media.MediaType.Audio:
                        return 394.0;
                    case AllShare.Media.MediaType.Video:
                        return 394;
                    case AllShare.Media.MediaType.Image:
                        return 314;
                    default:
                        return 314;
                }


            }
            catch (Exception)
            {
                return 314;
            }
        }

        /// <summary>
        /// 사용하는 역할이 없어서 null로 return.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultrue)
        {
            return null;
        }
    }

    /// <summary>
    /// MaxWidthClass
    /// </summary>
    public class MaxWidthConverter : IValueConverter
    {
        /// <summary>
        /// MaxWidth
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultrue)
        {
            try
            {
                if (value == null)
                {
                    // Null, Video, Image, other types and the catch path all give 694, so only
                    // Audio narrows the maximum.
                    return 694.0;
                }

                AllShare.Media.MediaType mediaType = (AllShare.Media.MediaType)value;

                switch (mediaType)
                {
                    // Audio's maximum of 394 equals the Audio minimum that MinWidthConverter
                    // returns.
                    case AllShare.Media.MediaType.Audio:
                        return 394.0;
                    case AllShare.Media.MediaType.Video:
                        return 694.0;
                    case AllShare.Media.MediaType.Image:
                        return 694.0;
                    default:
                        return 694.0;
                }


            }
            catch (Exception)
            {
                return 694.0;
            }
        }

        /// <summary>
        /// 사용하는 역할이 없어서 null로 return.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultrue)
        {
            return null;
        }
    }

    /// <summary>
    /// TitleConverterClass_old
    /// </summary>
    public class TitleConverter_old : IMultiValueConverter
    {
        /// <summary>
        /// TitleShow
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Expects exactly two values, a first-play flag and a title; any other count gives
                // an empty string.
                if (value.Length == 2)
                {
                    bool bFirstPlay = false;
                    // The flag is parsed from its string form, so a bool true or the text "True"
                    // both count, and anything unparsable leaves it false. A null first value
                    // throws instead, and the catch returns an empty string.
                    bool.TryParse(value[0].ToString(), out bFirstPlay);

                    if (bFirstPlay)
                    {
                        //value[0] == true이면 첫 재생시
                        return Res.ASH_Player_ReadyForPlaying;
                    }
                    else
                    {
                        // A null second value throws here, and the catch returns an empty string.
                        return value[1].ToString();
                    }

                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 사용하는 역할이 없어서 null로 return.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// WidthConverterClass
    /// </summary>
    public class WidthConverter : IMultiValueConverter
    {
        /// <summary>
        /// MediaWidth
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Layout limits: width is kept between 314 and 694 and height between 202 and 468.
            // tagYHeight is the strip added under the image, 70 by default and 27 for Image.
            double photoDefaultWidth = 314;
            double minWidth = 314;
            double maxWidth = 694;
            double defaultYHeight = 202;
            double maxYHeight = 468;
            double tagYHeight = 70;

            try
            {
                // Values are read as media type, raw width and raw height; any other count gives
                // 314.
                if (values.Length == 3)
                {
                    if (values[0] == null)
                    {
                        // A null type returns null, not a number.
                        return null;
                    }

                    AllShare.Media.MediaType mediaType = (AllShare.Media.MediaType)values[0];

                    // Audio skips fitting and gets the fixed 394 width that MinWidthConverter and
                    // MaxWidthConverter also give it.
                    if (mediaType == AllShare.Media.MediaType.Audio)
                    {
                        return 394.0;
                    }

                    // A non-double width returns 314. The height is unboxed below without this
                    // check, so a non-double height throws and the catch also returns 314.
                    if (!(values[1] is double))
                    {
                        return photoDefaultWidth;
                    }

                    double imageSourceWidth = (double)values[1];
                    double imageSourceHeight = (double)values[2];

                    // Equals is used because NaN == NaN is false. A NaN width becomes 314 and then
                    // takes the early return below.
                    if (imageSourceWidth.Equals(double.NaN))
                    {
                        imageSourceWidth = minWidth;
                    }

                    // Wide sources are capped at 694 and continue. Sources of 314 or less return
                    // 314 at once, so past this point the raw width is above 314.
                    if (maxWidth <= imageSourceWidth)
                    {
                        imageSourceWidth = maxWidth;
                    }
                    else if (minWidth >= imageSourceWidth)
                    {
                        return minWidth;
                    }

                    // Images reserve a 27 strip instead of the 70 used for other types.
                    if (mediaType == AllShare.Media.MediaType.Image)
                    {
                        tagYHeight = 27;
                    }

                    if (!(values[1] is double))
                    {
                        imageSourceHeight = defaultYHeight;
                    }

                    // The height is clamped into 202 to 468, with NaN treated as 202; the portrait
                    // branch fits to this clamped height.
                    if (imageSourceHeight.Equals(double.NaN))
                    {
                        imageSourceHeight = defaultYHeight;
                    }
                    else if (maxYHeight <= imageSourceHeight)
                    {
                        imageSourceHeight = maxYHeight;
                    }
                    else if (defaultYHeight >= imageSourceHeight)
                    {
                        imageSourceHeight = defaultYHeight;
                    }

                    if (!double.IsNaN(imageSourceWidth) && !double.IsNaN(imageSourceHeight))
                    {
                        // Landscape: scale the raw height to the clamped width and add the strip,
                        // with a floor of 202 plus the strip. If that reaches 468, the height is
                        // fixed at 468 and the width is derived from the space above the strip,
                        // with a floor of 314. Example, Video 700x600: width caps at 694, height
                        // 600*694/700+70 = 664.9 exceeds 468, so the width becomes 700*398/600 =
                        // 464.3.
                        if ((double)values[1] > (double)values[2])
                        {
                            imageSourceHeight = ((double)values[2] * imageSourceWidth / (double)values[1]) + tagYHeight;

                            if (imageSourceHeight <= defaultYHeight + tagYHeight)
                            {
                                imageSourceHeight = defaultYHeight + tagYHeight;
                            }

                            if (imageSourceHeight >= maxYHeight)
                            {
                                imageSourceHeight = maxYHeight;
                                imageSourceWidth = (double)values[1] * (imageSourceHeight - tagYHeight) / (double)values[2];
                                if (imageSourceWidth <= photoDefaultWidth)
                                {
                                    imageSourceWidth = photoDefaultWidth;
                                }
                            }
                        }
                        else if ((double)values[2] >= (double)values[1])
                        {
                            // Portrait or square: derive the width from the clamped height minus
                            // the strip, then clamp it to 314..694. Example, Image 400x800: height
                            // clamps to 468, width 400*(468-27)/800 = 220.5, raised to 314. A NaN
                            // raw height fails both comparisons, so neither branch runs and the
                            // clamped width is returned.
                            imageSourceWidth = (double)values[1] * (imageSourceHeight - tagYHeight) / (double)values[2];

                            if (imageSourceWidth < photoDefaultWidth)
                            {
                                imageSourceWidth = photoDefaultWidth;
                            }
                            else if (imageSourceWidth >= maxWidth)
                            {
                                imageSourceWidth = maxWidth;

                                // The height is recomputed to match the capped width, but only the
                                // width is returned.
                                imageSourceHeight = (double)values[2] * imageSourceWidth / (double)values[1] + tagYHeight;
                                if (imageSourceHeight <= defaultYHeight)
                                {
                                    imageSourceHeight = defaultYHeight;
                                }
                            }
                        }
                    }

                    // Example, Video 1920x1080: width caps at 694, landscape height
                    // 1080*694/1920+70 = 460.4 stays under 468, so 694 is returned.
                    return imageSourceWidth;
                }

                return photoDefaultWidth;
            }
            catch
            {
                return photoDefaultWidth;
            }
            
        }

        /// <summary>
        /// Conversion is one way; null is returned for any value.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// HeightConverterClass
    /// </summary>
    public class HeightConverter : IMultiValueConverter
    {
        /// <summary>
        /// Same limits as WidthConverter, but the strip stays 70 for every type, Image included.
        /// </summary>
        private double photoDefaultWidth = 314;
        private double maxWidth = 694;
        private double defaultYHeight = 202;
        private double maxYHeight = 468;
        private double tagYHeight = 70;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Reads values[1] as the raw height and values[2] as the raw width, the reverse of
                // WidthConverter's positions. Any count other than three gives 202.
                if (values.Length == 3)
                {
                    if (values[0] == null)
                    {
                        // A null type yields NaN.
                        return double.NaN;
                    }

                    AllShare.Media.MediaType mediaType = (AllShare.Media.MediaType)values[0];

                    if (mediaType == AllShare.Media.MediaType.Audio)
                    {
                        // Audio gets only the 70 strip height.
                        return tagYHeight;
                    }

                    // Both values are unboxed before any type check, so a non-double in either
                    // throws and the catch returns 202.
                    double imageSourceHeight = (double)values[1];
                    double imageSourceWidth = (double)values[2];

                    if (!(values[1] is double))
                    {
                        imageSourceHeight = defaultYHeight;
                    }

                    // The height is clamped into 202..468 with NaN as 202. The width is capped at
                    // 694 with NaN as 314, and unlike WidthConverter there is no early return for
                    // narrow sources.
                    if (imageSourceHeight.Equals(double.NaN))
                    {
                        imageSourceHeight = defaultYHeight;
                    }
                    else if (maxYHeight <= imageSourceHeight)
                    {
                        imageSourceHeight = maxYHeight;
                    }
                    else if (defaultYHeight >= imageSourceHeight)
                    {
                        imageSourceHeight = defaultYHeight;
                    }

                    if (imageSourceWidth.Equals(double.NaN))
                    {
                        imageSourceWidth = photoDefaultWidth;
                    }

                    if (maxWidth <= imageSourceWidth)
                    {
                        imageSourceWidth = maxWidth;
                    }

                    // A NaN raw value still fails both comparisons below, which leaves the clamped
                    // height as the result.
                    if (!double.IsNaN(imageSourceWidth) && !double.IsNaN(imageSourceHeight))
                    {
                        // Landscape, raw width over raw height: the height is the raw height
                        // scaled to the capped width plus 70, with a floor of 272 and a cap of
                        // 468. Example, 1080 high by 1920 wide: width caps at 694, height
                        // 1080*694/1920+70 = 460.4, which is returned.
                        if ((double)values[2] > (double)values[1])
                        {
                            imageSourceHeight = ((double)values[1] * imageSourceWidth / (double)values[2]) + tagYHeight;
                            if (imageSourceHeight <= defaultYHeight + tagYHeight)
                            {
                                imageSourceHeight = defaultYHeight + tagYHeight;
                            }

                            if (imageSourceHeight >= maxYHeight)
                            {
                                imageSourceHeight = maxYHeight;
                                imageSourceWidth = (double)values[2] * (imageSourceHeight - tagYHeight) / (double)values[1];
                                if (imageSourceWidth <= photoDefaultWidth)
                                {
                                    imageSourceWidth = photoDefaultWidth;
                                }
                            }
                        }
                        else if ((double)values[1] >= (double)values[2])
                        {
                            // Portrait or square: the clamped height is kept. The width is derived
                            // only so that, if it reaches 694, the height is recomputed from that
                            // width plus 70 with a floor of 202. Example, 800 high by 400 wide:
                            // height clamps to 468, width 400*398/800 = 199, so 468 is returned.
                            imageSourceWidth = (double)values[2] * (imageSourceHeight - tagYHeight) / (double)values[1];

                            if (imageSourceWidth < photoDefaultWidth)
                            {
                                imageSourceWidth = photoDefaultWidth;
                            }
                            else if (imageSourceWidth >= maxWidth)
                            {
                                imageSourceWidth = maxWidth;

                                imageSourceHeight = (double)values[1] * imageSourceWidth / (double)values[2] + tagYHeight;

                                if (imageSourceHeight <= defaultYHeight)
                                {
                                    imageSourceHeight = defaultYHeight;
                                }
                            }
                        }
                    }

                    // The fitting above already reserves the strip height for every type.
                    return imageSourceHeight;
                }

                // A wrong value count and any exception both fall back to the 202 default height.
                return defaultYHeight;
            }
            catch
            {
                return defaultYHeight;
            }
        }

        /// <summary>
        /// Conversion is one way; null is returned for any value.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
