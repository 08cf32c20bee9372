/*
 * Code-behind for the player control bar, plus the converters and shared flag object its markup
 * can use. The constructor adds the command bindings taken from the AllShareCommandBindings
 * singleton, so commands raised inside the control find their handlers here. Volume and timeline
 * slider changes are forwarded to the PlayControllerPanelVM reached through the
 * PlayerMainViewModel singleton. Timeline mouse capture toggles IsSliderDragStarted and writes the
 * final position on release. The converters turn media type, message text, player state and busy
 * or capability flags into letter codes, visibility and enabled states.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

using UI.ViewUtil;
using UI.ViewUtil.Extension;
using UI.Controls;
using UI.Dialogs;
using AllSharePlayer.Module;
using AllSharePlayer.ModuleUtil;
using AllShareCore.Commands;
using AllSharePlayer.Localization;



namespace AllSharePlayer.View
{
	/// <summary>
	/// PlayController.xaml에 대한 상호 작용 논리
	/// </summary>
    public partial class PlayController : System.Windows.Controls.UserControl
	{
        public PlayController()
		{
			this.InitializeComponent();

            // Bind AllShare Command for PlayController
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_Pause);
            // Each binding is added to this control's CommandBindings, so a command raised by an
            // element inside the control bubbles up and is handled here. The binding objects come
            // from the shared Instance rather than being created per control.
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_Stop);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_Mute);

            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayPause);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayPrev);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayNext);
            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetRepeatMode);

            CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayCurrentMediaOnTargetPlayer);
		}

        #region Event Handler For Control Update
        /// <summary>
        /// Suppoting the Slider forward backward key input of Volume
        /// When Slider has focus, Sender can be Slider => e.OriginalSource can be Thumb(??)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_sliderSound_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // 동작 순서 idle->ValueChanged-> DragStarted->ValueChanged-> ... ->DragCompleted->ValueChanged->idle
            PlayerViewModels.PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_VOLUME_VALUE_CHANGED(e.NewValue);
        }

        /// <summary>
        /// Workaround For Slider Drag and Drag complete condition
        /// Implemnent Drag, Drag Complete mehanism.
        /// This is not inteened mechanism, but DockPanel has no operation for this event
        /// </summary>
        double SeekPosition = 0;
        /// <summary>
        /// ValueChanged can fire with the same value more than once. SeekPosition holds the last
        /// forwarded value so repeats are not resent; values 10, 10, 12 forward only 10 and 12.
        /// Because it starts at 0, a first change to 0 is not forwarded.
        /// </summary>
        private void ui_playerBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.SeekPosition != e.NewValue)
            {
                PlayerViewModels.PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_POSITION_VALUE_CHANGED(e.NewValue);
                this.SeekPosition = e.NewValue;
            }
        }

        private void ui_textbolckDMRName_Click(object sender, RoutedEventArgs e)
        {
            // The popup view model is built from the detail of the device currently shown in the
            // controller.
            var vm = new AllShareSetting.SettingViewModels.DeviceInfoPopupViewModel(PlayerViewModels.PlayerMainViewModel.Instance.PlayControllerVM.CurrentDeviceInfoVM.GetModel.DeviceDetail);
            var deviceInfoPopup = new ModalWindowFrame(POPUPTYPE.UCPopup_DEVICE_INFO, vm, new AllShareSetting.View.Dialog.DeviceInfoPopup(), Common.Resources.Res.ASH_Popup_DeviceInfo);
            // ShowDialog blocks until the popup closes, so the Dispose on the next line runs only
            // after the dialog has finished with vm.
            deviceInfoPopup.ShowDialog();
            vm.Dispose();
        }
        #endregion

        private void ui_control_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus gained by an inner element is moved onto the PlayController itself.
            this.Focus();   // for workaound of keyboard click binding.
        }

        private void ui_sliderTimeline_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The flag stays true for as long as the slider holds mouse capture, which marks the
            // span of a drag.
            PlayerViewModels.PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.IsSliderDragStarted = true;
        }

        private void ui_sliderTimeline_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            PlayerViewModels.PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.IsSliderDragStarted = false;
            // The flag is cleared before the slider's final value is written to MediaPosition, so
            // the view model receives that write with the drag flag already false.
            PlayerViewModels.PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.MediaPosition = ui_sliderTimeline.Value;
        }
    }
    #region Converter 
    public class MediaTypeToImageConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            try
            {
                if(null == value)   return "N";
                // Unboxing throws InvalidCastException when value is not a MediaType, and the
                // catch turns that into N.
                AllShare.Media.MediaType mediaType = (AllShare.Media.MediaType)value;

                switch (mediaType)
                {
                    case AllShare.Media.MediaType.IMAGE:
                        return "I";
                    case AllShare.Media.MediaType.MUSIC:
                        return "A";
                    case AllShare.Media.MediaType.VIDEO:
                        return "V";
                    default:
                        return "N";
                }
            }
            catch
            {
                return "N";
            }
        }

        /// <summary>
        /// The conversion is one-way; ConvertBack returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class MessageVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Emptiness is tested on value.ToString(), so a null or empty string counts as no
            // message, while whitespace such as " " counts as a message and collapses the element.
            return (null == value || string.IsNullOrEmpty(value.ToString())) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class MessageReverseVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This gives the exact opposite of MessageVisibilityConverter, so the two can show one
            // element or the other from the same message.
            return (null == value || string.IsNullOrEmpty(value.ToString())) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Expects exactly two bound values: a PlayerState followed by a bool. A wrong count or a wrong
    /// type gives false.
    /// </summary>
    public class PlayStateToStopEnableConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if(null == value) return false;
                if (value.Length == 2)
                {
                    if (!(value[0] is AllShare.Media.Player.PlayerState) || !(value[1] is bool)) return false;

                    AllShare.Media.Player.PlayerState playerState = (AllShare.Media.Player.PlayerState)value[0];
                    bool bPlay = (bool)value[1];

                    // When the bool is true, the result is true only in PLAYING or PAUSED. When it
                    // is false, every state except TRANSITIONING and STOPPED enables. For example,
                    // false with PAUSED gives true, while true with STOPPED gives false.
                    if (bPlay)
                    {
                        if (AllShare.Media.Player.PlayerState.PLAYING == playerState ||
                                AllShare.Media.Player.PlayerState.PAUSED == playerState)
                            return true;
                        return false;
                    }
                    else
                    {
                        if (AllShare.Media.Player.PlayerState.TRANSITIONING == playerState ||
                                AllShare.Media.Player.PlayerState.STOPPED == playerState)
                            return false;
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

    /// <summary>
    /// The bound values are read in order: a busy bool, a PlayerState, an optional availability
    /// bool and an optional suppress bool. Any missing or mistyped value disables the control.
    /// </summary>
    public class PlayControlEnableConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Only two to four values are accepted.
                if (null == value || 4 < value.Length || 2 > value.Length)
                {
                    return false;
                }

                //Check player state type and player busy
                if (!(value[0] is bool) || !(value[1] is AllShare.Media.Player.PlayerState))
                {
                    return false;
                }
                // While busy, the result is always false, whatever the remaining values are.
                if ((bool)value[0])
                {
                    return false;
                }

                // With two values, the PlayerState is only type-checked and is never compared, so
                // not busy is enough to enable.
                if (value.Length == 2)
                {
                    return true;
                }

                //Check capability
                if (parameter != null && parameter.ToString().ToUpper() != "P")
                {
                    return false;
                }

                if (!(value[2] is bool)) return false;
                bool isCurrentAvailable = (bool)value[2];

                if (value.Length == 3)
                {
                    // With three values, a null parameter inverts availability and "P" passes it
                    // through. For example, null with available false gives true.
                    return parameter == null ? !isCurrentAvailable : isCurrentAvailable;
                }

                //Check suppress
                if (!(value[3] is bool)) return false;
                // With four values, the parameter no longer inverts anything: the result is true
                // only when the control is available and not suppressed.
                return isCurrentAvailable && !(bool)value[3];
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
    #endregion Converter

    /// <summary>
    /// Holds one bool dependency property, defaulting to false, on a single shared instance created
    /// by the static constructor.
    /// </summary>
    public class ReverseAnimation : DependencyObject
    {
        public static readonly DependencyProperty IsReverseAnimationProperty = DependencyProperty.Register("IsReverseAnimation", typeof(bool), typeof(ReverseAnimation), new UIPropertyMetadata(false));
        public bool IsReverseAnimation
        {
            get { return (bool)GetValue(IsReverseAnimationProperty); }
            set { SetValue(IsReverseAnimationProperty, value); }
        }

        /// <summary>
        /// The private setter leaves the static constructor as the only place that assigns
        /// Instance.
        /// </summary>
        public static ReverseAnimation Instance { get; private set; }

        static ReverseAnimation()
        {
            Instance = new ReverseAnimation();
        }
    }
}
