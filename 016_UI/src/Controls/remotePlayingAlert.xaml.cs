/*
 * Plays the control's loading storyboard while the control is visible and stops it when the
 * control is hidden; the handler is attached after InitializeComponent has loaded the control's
 * resources.
 */
namespace UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    public partial class remotePlayingAlert : UserControl
    {
        public remotePlayingAlert()
        {
            this.InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.ProgressCircleSmallBlue_IsVisibleChanged);
        }

        private void ProgressCircleSmallBlue_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Values that are not booleans are ignored; the storyboard is looked up on every
            // change rather than cached, and FindResource throws if the key is absent.
            if ((e.NewValue != null) && (e.NewValue is bool))
            {
                Storyboard resource = this.FindResource("key_storyboardLoading") as Storyboard;
                if (resource != null)
                {
                    if (!((bool) e.NewValue))
                    {
                        resource.Stop();
                    }
                    else
                    {
                        resource.Begin();
                    }
                }
            }
        }
    }
}
