/*
 * Starts the control's loading storyboard when the control becomes visible and stops it when the
 * control is hidden, so the animation runs only while it is shown.
 */
using System.Windows.Controls;

namespace UI.Controls
{
    using System.Windows;
    using System.Windows.Media.Animation;
    public partial class itemLoadingControl_16 : UserControl
    {
        public itemLoadingControl_16()
        {
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ProgressCircleSmallBlue_IsVisibleChanged);
        }

        private void ProgressCircleSmallBlue_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || e.NewValue is bool == false) return;

            // FindResource throws when the key is not found, so the null check only guards against
            // a resource that is not a Storyboard.
            Storyboard storyboard = this.FindResource("key_storyboardLoading") as Storyboard;
            if (storyboard == null) return;

            if ((bool)e.NewValue == false)
            {
                storyboard.Stop();
            }
            else
            {
                storyboard.Begin();
            }
        }
    }
}
