/*
 * Starts the key_storyBoardProcessAlert storyboard when the control becomes visible and stops it
 * when it is hidden. The constructor subscribes to IsVisibleChanged and Unloaded, and the Unloaded
 * handler removes both subscriptions, so after the first unload, visibility changes no longer
 * drive the animation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace UI.Controls
{
    public partial class BackupProgressAlertControl : UserControl
    {
        public BackupProgressAlertControl()
        {
            InitializeComponent();
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(BackupProgressAni_IsVisibleChanged);
            Unloaded += new RoutedEventHandler(BackupProgressAlertControl_Unloaded);
        }

        private void BackupProgressAlertControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= new RoutedEventHandler(BackupProgressAlertControl_Unloaded);
            IsVisibleChanged -= new DependencyPropertyChangedEventHandler(BackupProgressAni_IsVisibleChanged);
        }

        private void BackupProgressAni_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null && !(e.NewValue is bool))
                return;

            // FindResource throws when the key cannot be found, so the null check only catches a
            // resource that is not a Storyboard.
            Storyboard storyboard = FindResource("key_storyBoardProcessAlert") as Storyboard;

            if (storyboard == null)
                return;

            if (!(bool)e.NewValue)
            {
                storyboard.Stop();
                return;
            }
            storyboard.Begin();
        }
    }
}
