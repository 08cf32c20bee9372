/*
 * Value converters for player views. IconConverter picks a file-type icon from a media type, and
 * the multi-value converters derive a title, chapter visibility, an album art image, a stop or
 * exit button's enabled state and device info visibility from bound values. Each Convert checks
 * the count and types of its inputs and returns a neutral result (an empty Uri or text, Collapsed,
 * null or false) on unexpected input, and its try/catch does the same on any exception.
 * ConvertBack returns null in every converter.
 */
using System;
using System.Windows.Data;

using AllShareSetting;

namespace AllSharePlayer.View
{
    public class IconConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultrue)
        {
            try
            {
                if (value == null)
                {
                    // A null value yields an empty relative Uri rather than an image. A value that
                    // is not a MediaType fails the cast below, and the catch returns the same
                    // empty Uri.
                    return new Uri("", UriKind.RelativeOrAbsolute);
                }

                AllShare.Media.MediaType type = (AllShare.Media.MediaType)value;
                switch (type)
                {
                    case AllShare.Media.MediaType.AUDIO:
                        return new System.Windows.Media.Imaging.BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypeMusic.png", UriKind.RelativeOrAbsolute));
                    case AllShare.Media.MediaType.VIDEO:
                        return new System.Windows.Media.Imaging.BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypeVideo.png", UriKind.RelativeOrAbsolute));
                    case AllShare.Media.MediaType.IMAGE:
                        return new System.Windows.Media.Imaging.BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypePhoto.png", UriKind.RelativeOrAbsolute));
                    // Any other media type falls back to the photo icon.
                    default:
                        return new System.Windows.Media.Imaging.BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypePhoto.png", UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception)
            {
                return new Uri("", UriKind.RelativeOrAbsolute);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultrue)
        {
            return null;
        }

        #endregion
    }

    public class TitleConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo cultrue)
        {
            try
            {
                bool isAvailablePlayer = false;
                // value[0] is read through ToString and parsed, so either a bool or the text
                // "True" or "False" works. For example, true gives the ready-for-playing resource
                // string; false with value[1] "Movie" gives "Movie"; false with a null value[1]
                // gives "". A null value[0] throws in ToString, and the catch returns "".
                if (value.Length == 2)
                {
                    if (bool.TryParse(value[0].ToString(), out isAvailablePlayer))
                    {
                        if (isAvailablePlayer)
                        {
                            return Common.Resources.Res.ASH_Player_ReadyForPlaying;
                        }
                        else
                        {
                            if (value[1] == null || String.IsNullOrEmpty(value[1].ToString()))
                            {
                                return "";
                            }
                            return value[1].ToString();
                        }
                    }
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo cultrue)
        {
            return null;
        }
    }

    public class ChapterVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null || value.Length != 2)
                {
                    return System.Windows.Visibility.Collapsed;
                }

                // An exact type test is used, so value[0] must be a boxed int; a long or double
                // duration counts as invalid and collapses.
                if (!(value[0] is int) ||
                    !(value[1] is AllShare.Media.Player.PlayerState))
                {
                    return System.Windows.Visibility.Collapsed;
                }

                // Visible only for a value of at least 5 while the state is neither PLAYING nor
                // PAUSED. For example, 10 with STOPPED gives Visible, while 4 with STOPPED or 10
                // with PLAYING gives Collapsed.
                int duration = (int)value[0];
                if (duration < 5)
                {
                    return System.Windows.Visibility.Collapsed;
                }

                if ((AllShare.Media.Player.PlayerState)value[1] == AllShare.Media.Player.PlayerState.PLAYING ||
                    (AllShare.Media.Player.PlayerState)value[1] == AllShare.Media.Player.PlayerState.PAUSED)
                {
                    return System.Windows.Visibility.Collapsed;
                }

                return System.Windows.Visibility.Visible;
            }
            catch (Exception)
            {
                return System.Windows.Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    public class ImageConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo cultrue)
        {
            try
            {
                //value[0] == AlbumArt, value[1] == MediaType
                if (value.Length == 2)
                {
                    // Album art wins whenever it is present, whatever the media type.
                    if (value[0] != null)
                    {
                        return value[0];
                    }
                    else
                    {
                        if (value[1] == null)
                        {
                            return null;
                        }

                        if (!(value[1] is AllShare.Media.MediaType))
                        {
                            return null;
                        }

                        // Only audio gets the default album art; video, image and other types with
                        // no art return null.
                        if ((AllShare.Media.MediaType)value[1] == AllShare.Media.MediaType.AUDIO)
                        {
                            return new System.Windows.Media.Imaging.BitmapImage(new Uri("/AllSharePlayer;component/Images/imgLocalPlayerAlbumArtDefault.png", UriKind.RelativeOrAbsolute));
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo cultrue)
        {
            return null;
        }

        #endregion
    }

    public class StopEnableConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return false;
                }

                //value[0] : Playstate
                //value[1] : NeedMouseEvent
                //value[2] : MouseOnForegroundVideo
                //value[3] : Visibility

                if (value.Length == 4 && value[3] is Boolean)
                {
                    // This visibility check applies only with exactly four values and a Boolean
                    // value[3]. With three values, or a non-Boolean value[3], it is skipped and
                    // the rules below decide.
                    if (!(Boolean)value[3])
                    {
                        return false;
                    }
                }

                // Fewer than three values gives false. With three or more, value[1] and value[2]
                // lead to the same rules. If either is true, the result is true for STOPPED, and
                // also for PLAYING and PAUSED when the parameter is "Exit". If both are false, the
                // result is true for any state other than PLAYING or PAUSED.
                if (value.Length >= 3)
                {
                    if (!(value[0] is AllShare.Media.Player.PlayerState) ||
                        !(value[1] is Boolean) ||
                        !(value[2] is Boolean))
                    {
                        return false;
                    }

                    Boolean isSlideShow = false;

                    if (parameter != null && parameter.ToString().Equals("SlideShow"))
                    {
                        isSlideShow = true;
                    }

                    // With the parameter "SlideShow", a true value[2] enables the button
                    // regardless of play state. A false value[2] falls through to the common
                    // rules.
                    if (isSlideShow)
                    {
                        if ((Boolean)value[2])
                        {
                            return true;
                        }
                    }

                    AllShare.Media.Player.PlayerState playstate = (AllShare.Media.Player.PlayerState)value[0];

                    if ((Boolean)value[2])
                    {
                        if (playstate == AllShare.Media.Player.PlayerState.STOPPED)
                        {
                            return true;
                        }

                        if (parameter != null && parameter.ToString().Equals("Exit"))
                        {
                            if (playstate == AllShare.Media.Player.PlayerState.PLAYING ||
                                playstate == AllShare.Media.Player.PlayerState.PAUSED)
                            {
                                return true;
                            }
                        }

                        return false;
                    }
                    else if ((Boolean)value[1])
                    {
                        if (playstate == AllShare.Media.Player.PlayerState.STOPPED)
                        {
                            return true;
                        }

                        if (parameter != null && parameter.ToString().Equals("Exit"))
                        {
                            if (playstate == AllShare.Media.Player.PlayerState.PLAYING ||
                                playstate == AllShare.Media.Player.PlayerState.PAUSED)
                            {
                                return true;
                            }
                        }

                        return false;
                    }
                    else
                    {
                        // For example, with both flags false, state PLAYING gives false and state
                        // STOPPED gives true.
                        if (playstate == AllShare.Media.Player.PlayerState.PLAYING ||
                            playstate == AllShare.Media.Player.PlayerState.PAUSED)
                        {
                            return false;
                        }
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class DeviceInfoVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null || value.Length != 2)
                {
                    return System.Windows.Visibility.Collapsed;
                }

                if (!(value[0] is Boolean) ||
                    !(value[1] is AllShare.Media.Player.PlayerState))
                {
                    return System.Windows.Visibility.Collapsed;
                }

                Boolean OnSlideShow = (Boolean)value[0];

                AllShare.Media.Player.PlayerState playstate = (AllShare.Media.Player.PlayerState)value[1];

                // Visible only when no slide show is running and the player is STOPPED. For
                // example, false with STOPPED gives Visible, while true with STOPPED or false with
                // PAUSED gives Collapsed.
                if (!OnSlideShow &&
                    playstate == AllShare.Media.Player.PlayerState.STOPPED)
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
            catch (Exception)
            {
                return System.Windows.Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
