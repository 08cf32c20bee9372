/*
 * WPF binding converters for a media player popup. They turn media types, player states and flags
 * into icons, title text, Visibility values and enable flags. Each Convert checks how many bound
 * values it got and their runtime types. On any mismatch or thrown exception it falls back to a
 * neutral result such as Collapsed, false, empty text or null, so no exception reaches the
 * binding. The multi-value converters read their inputs by position, so the order of a
 * MultiBinding's child bindings must match the indexes used here. Every ConvertBack returns null,
 * so these converters only work one way.
 */
using AllShare.Media;
using AllShare.Media.Player;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace AllShareContents.View.Popup
{
    /// <summary>
    /// Maps a single MediaType value to a file-type icon image loaded from the AllShareUI
    /// assembly's resources.
    /// </summary>
    public class IconConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultrue)
        {
            try
            {
                if (value == null)
                {
                    return new Uri("", UriKind.RelativeOrAbsolute);
                }

                // The unboxing cast throws if the value is not a MediaType, and the catch below
                // handles that case.
                MediaType type = (MediaType)value;

                switch (type)
                {
                    case MediaType.AUDIO:
                        return new BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypeMusic.png", UriKind.RelativeOrAbsolute));

                    case MediaType.VIDEO:
                        return new BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypeVideo.png", UriKind.RelativeOrAbsolute));

                    case MediaType.IMAGE:
                        return new BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypePhoto.png", UriKind.RelativeOrAbsolute));
                }

                // Any MediaType other than AUDIO, VIDEO or IMAGE gets the photo icon, the same as
                // IMAGE.
                return new BitmapImage(new Uri("/AllShareUI;Component/Images/Icons/iconFileTypePhoto.png", UriKind.RelativeOrAbsolute));
            }
            catch (Exception e)
            {
                return new Uri("", UriKind.RelativeOrAbsolute);
            }
        }
        #endregion

        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultrue)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Expects exactly two values: [0] is a ready flag and [1] is the title. The result is the
    /// ready text, the title, or an empty string.
    /// </summary>
    public class TitleConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo cultrue)
        {
            try
            {
                bool isReady = false;
                // TryParse runs on ToString, so both a boxed bool and the strings "True" or
                // "False" are accepted. A null value[0] throws here and ends in the catch, which
                // returns an empty string.
                if ((value.Length == 2) && (Boolean.TryParse(value[0].ToString(), out isReady) == true))
                {
                    if (isReady == true)
                    {
                        // The ready flag wins over the title: when it is true, the localized ready
                        // text is shown even if a title is bound.
                        return Common.Resources.Res.ASH_Player_ReadyForPlaying;
                    }
                    else
                    {
                        if (value[1] == null || String.IsNullOrEmpty(value[1].ToString()))
                        {
                            return "";
                        }
                        else
                        {
                            return value[1].ToString();
                        }
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo cultrue)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Expects [0] as an int chapter total and [1] as a PlayerState. Any other count or type
    /// collapses the element.
    /// </summary>
    public class ChapterVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null || value.Length != 2)
                {
                    return Visibility.Collapsed;
                }

                if ((value[0] is int == false) || (value[1] is PlayerState == false))
                {
                    return Visibility.Collapsed;
                }

                int totalCount = (int)value[0];
                // For example, a total of 4 collapses the element whatever the state, while a
                // total of 5 with PLAYING makes it visible.
                if (totalCount < 5)
                {
                    return Visibility.Collapsed;
                }

                PlayerState State = (PlayerState)value[1];
                // Every state other than PAUSED and STOPPED shows the element, including BUFFERING
                // and TRANSITIONING.
                if ((State == PlayerState.PAUSED) || (State == PlayerState.STOPPED))
                {
                    return Visibility.Collapsed;
                }
                else
                    return Visibility.Visible;
            }
            catch (System.Exception)
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Expects [0] as an existing image and [1] as a MediaType. Returns the image, a default
    /// album-art image for audio, or null.
    /// </summary>
    public class ImageConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo cultrue)
        {
            try
            {
                if (value.Length == 2)
                {
                    if (value[0] != null)
                    {
                        // A non-null first value is passed through unchanged, so real album art
                        // always takes priority over the default.
                        return value[0];
                    }
                    else if (value[1] != null)
                    {
                        // Only AUDIO gets the default artwork. Other media types, a non-MediaType
                        // value or a null pair all fall through to null.
                        if (value[1] is MediaType)
                        {
                            if ((MediaType)value[1] == MediaType.AUDIO)
                            {
                                return new BitmapImage(new Uri("/AllSharePlayer;component/Images/imgLocalPlayerAlbumArtDefault.png", UriKind.RelativeOrAbsolute));
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        #endregion

        #region IMultiValueConverter Members

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo cultrue)
        {
            return null;
        }

        #endregion
    }


    /// <summary>
    /// Decides whether Stop is enabled. Inputs are [0] a PlayerState and [1] and [2] as two bool
    /// flags, plus an optional [3] bool. The converter parameter "SlideShow" or "Exit" widens the
    /// rules.
    /// </summary>
    public class StopEnableConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return false;
                }

                if (value.Length == 4)
                {
                    // A fourth value that is a false bool disables Stop before anything else is
                    // checked. A non-bool fourth value is ignored.
                    if (value[3] is bool && (bool)value[3] == false)
                    {
                        return false;
                    }
                }

                // Fewer than three values always yields false through the else branch.
                if (value.Length >= 3)
                {
                    if ((value[0] is PlayerState == false) || (value[1] is bool == false) || (value[2] is bool == false))
                    {
                        return false;
                    }
                    
                    bool isSlideShow = false;
                    // The parameter is matched with case-sensitive Equals, unlike
                    // PlayControlEnableConverter, which upper-cases it.
                    if (parameter != null && parameter.ToString().Equals("SlideShow"))
                    {
                        isSlideShow = true;
                    }

                    //SlideShow 가 Enable 인 상태일때 이벤트 항상 제거 되야함.
                    if (isSlideShow && (bool)value[2])
                    {
                        // With "SlideShow" and value[2] true, the result is true before the player
                        // state is even read.
                        return true;
                    }

                    PlayerState playerState = (PlayerState)value[0];
                    

                    //플레이 관련 이벤트를 모두 제거하는 상황.
                    if ((bool)value[2])
                    {
                        // value[2] is tested before value[1], so when both are true the value[2]
                        // branch decides. Both branches apply the same rules.
                        if ((playerState == PlayerState.BUFFERING) || (playerState == PlayerState.PLAYING)
                            || (playerState == PlayerState.TRANSITIONING))
                        {
                            return true;
                        }

                        // Gif 보기 상태 종료하려는 상황에 대한 조건 추가
                        if (parameter != null && parameter.ToString().Equals("Exit"))
                        {
                            // Paused or stopped states count as enabled only with parameter
                            // "Exit". For example, value[2] true and STOPPED give true with "Exit"
                            // but false with no parameter.
                            if ((playerState == PlayerState.PAUSED) || (playerState == PlayerState.STOPPED))
                            {
                                return true;
                            }
                        }

                        return false;
                    }

                    //플레이 관련 이벤트를 모두 제거하는 상황.
                    if ((bool)value[1])
                    {
                        // Same rule as the value[2] branch, reached only when value[2] is false
                        // and value[1] is true.
                        if ((playerState == PlayerState.BUFFERING) || (playerState == PlayerState.PLAYING)
                            || (playerState == PlayerState.TRANSITIONING))
                        {
                            return true;
                        }

                        // Gif 보기 상태 종료하려는 상황에 대한 조건 추가
                        if (parameter != null && parameter.ToString().Equals("Exit"))
                        {
                            if ((playerState == PlayerState.PAUSED) || (playerState == PlayerState.STOPPED))
                            {
                                return true;
                            }
                        }

                        return false;
                    }

                    //플레이 관련 이벤트를 모두 제거하는 상황이 아니라면,
                    //Stop가능한 상황
                    if ((playerState == PlayerState.PAUSED) || (playerState == PlayerState.STOPPED))
                    {
                        // With both flags false, Stop is enabled in every state except PAUSED and
                        // STOPPED, so SEEKING counts as enabled too.
                        return false;
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Expects exactly three values. [0] must be a bool but its value is not otherwise read, [1] is
    /// a PlayerState and [2] is a share flag.
    /// </summary>
    public class DeviceInfoVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null || value.Length != 3)
                {
                    return Visibility.Collapsed;
                }

                if ((value[0] is bool == false) || (value[1] is PlayerState == false))
                {
                    return Visibility.Collapsed;
                }

                PlayerState playerState = (PlayerState)value[1];

                bool isShare = false;
                // value[2] is not type-checked before this unboxing. A non-bool or null value
                // throws, and the catch turns that into Collapsed.
                isShare = (bool)value[2];

                if (isShare == true)
                {
                    return Visibility.Collapsed;
                }

                // 디바이스 선택 팝업을 열기 전 일 경우 빈 값을 갖고 있다.
                if (string.IsNullOrEmpty(ViewModel.ContentsMainViewModel.Instance.LocalPlayerPopupVM.OtherDeviceName))
                {
                    // This reads the device name from the singleton view model instead of from the
                    // bound values. If Instance or LocalPlayerPopupVM is null, the exception is
                    // caught and the element collapses.
                    return Visibility.Collapsed;
                }
                   
                // Only PLAYING, SEEKING and BUFFERING show device info. TRANSITIONING stays
                // collapsed here.
                if (playerState == AllShare.Media.Player.PlayerState.PLAYING
                    || playerState == AllShare.Media.Player.PlayerState.SEEKING
                    || playerState == AllShare.Media.Player.PlayerState.BUFFERING)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
            catch (Exception e)
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Enables play controls. Inputs are [0] a bool that disables the controls when true and [1] a
    /// PlayerState that is only type-checked. Optional [2] is a slideshow flag and [3] a bool used
    /// for the PREV/NEXT buttons.
    /// </summary>
    public class PlayControlEnableConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null || (value.Length != 4 && value.Length != 3 && value.Length != 2))
                {
                    return false;
                }

                if ((value[0] is bool == false) || (value[1] is PlayerState == false))
                {
                    return false;
                }

                if ((bool)value[0] == true)
                {
                    return false;
                }

                // With two values the parameter is ignored, and the control is enabled whenever
                // value[0] is false.
                if (value.Length == 2)
                {
                    return true;
                }

                // The parameter is compared after upper-casing, so "prev" matches "PREV". Any
                // non-null parameter other than P, PREV or NEXT disables the control, while a null
                // parameter passes this check.
                if (parameter != null && parameter.ToString().ToUpper() != "P" && parameter.ToString().ToUpper() != "PREV" && parameter.ToString().ToUpper() != "NEXT")
                {
                    return false;
                }

                if (value[2] is bool == false)
                {
                    return false;
                }

                if (parameter != null)
                {
                    if (parameter.ToString().ToUpper() == "PREV" || parameter.ToString().ToUpper() == "NEXT")
                    {
                        bool isSlideShow = (bool)value[2];
                        // With only three values, value[3] is out of range and the catch returns
                        // false. For example, PREV with [false, state, false, true] gives true,
                        // and with [false, state, true, true] gives false.
                        if (isSlideShow == false && (bool)value[3] == true)
                        {
                            return true;
                        }
                        else
                            return false;
                    }
                }

                // For a null parameter or "P", the result is the slideshow flag itself.
                bool isSlide = (bool)value[2];
                return isSlide;
            }
            catch
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Expects exactly two values: [0] a PlayerState and [1] a bool flag. Any other count gives
    /// false.
    /// </summary>
    public class PlayStateToStopEnableConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return false;
                }

                if (value.Length == 2)
                {
                    if ((value[0] is PlayerState == false) || (value[1] is bool == false))
                    {
                        return false;
                    }

                    PlayerState playerState = (PlayerState)value[0];

                    //플레이 관련 이벤트를 모두 제거하는 상황.
                    if ((bool)value[1])
                    {
                        // With the flag set, only PLAYING or TRANSITIONING enable Stop. BUFFERING
                        // does not, unlike in StopEnableConverter.
                        if ((playerState == PlayerState.PLAYING) || (playerState == PlayerState.TRANSITIONING))
                        {
                            return true;
                        }

                        return false;
                    }

                    //플레이 관련 이벤트를 모두 제거하는 상황이 아니라면,
                    //Stop가능한 상황
                    if ((playerState == PlayerState.PAUSED)
                        || (playerState == PlayerState.STOPPED))
                    {
                        // With the flag clear, every state except PAUSED and STOPPED enables Stop.
                        return false;
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
