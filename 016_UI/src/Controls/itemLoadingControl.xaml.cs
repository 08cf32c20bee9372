/*
 * Runs the key_storyboardLoading storyboard only while the control is visible, starting it when
 * IsVisible turns true and stopping it when it turns false. The handler is attached once in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace UI.Controls
{
    public partial class itemLoadingControl : UserControl
    {
        public itemLoadingControl()
        {
            InitializeComponent();
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(ProgressCircleSmallBlue_IsVisibleChanged);
        }

        private void ProgressCircleSmallBlue_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null && !(e.NewValue is bool))
                return;

            // FindResource throws for a missing key, so null here means the resource is not a
            // Storyboard.
            Storyboard loadingCircle = FindResource("key_storyboardLoading") as Storyboard;

            if (loadingCircle == null)
                return;

            if (!(bool)e.NewValue)
            {
                loadingCircle.Stop();
                return;
            }
            loadingCircle.Begin();
        }
    }
}
