using System.Windows;

namespace AllSharePlayer.View
{
    // The flag DeviceList switches off while its strip animates (taken from playcontroller.2.xaml.cs, which stays out of the build).
    public class ReverseAnimation : DependencyObject
    {
        public static readonly DependencyProperty IsReverseAnimationProperty = DependencyProperty.Register("IsReverseAnimation", typeof(bool), typeof(ReverseAnimation), new UIPropertyMetadata(false));
        public bool IsReverseAnimation
        {
            get { return (bool)GetValue(IsReverseAnimationProperty); }
            set { SetValue(IsReverseAnimationProperty, value); }
        }

        public static ReverseAnimation Instance { get; private set; }

        /// <summary>
        /// The static constructor creates the single shared Instance before the type is first used.
        /// </summary>
        static ReverseAnimation()
        {
            Instance = new ReverseAnimation();
        }
    }
}
