/*
 * Starts or stops the loading storyboard, the resource under key key_storyboardLoading, whenever
 * the control is shown or hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace UI.Controls
{
    public partial class ProcessingAlertControl : UserControl
    {
        #region constructor

        public ProcessingAlertControl()
        {
            InitializeComponent();

            // Subscribing in the constructor makes every later show or hide of the control drive
            // the animation.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ProgressCircleSmallBlue_IsVisibleChanged);
        }

        #endregion // constructor

        #region event handler

        void ProgressCircleSmallBlue_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Leaves when there is no new value.
            if ((e.NewValue == null) && !(e.NewValue is Boolean))
            {
                return;
            }

            // FindResource throws when the key is missing. The null check only catches a resource
            // that is not a Storyboard.
            Storyboard storyboard = this.FindResource("key_storyboardLoading") as Storyboard;
            if (storyboard == null)
            {
                return;
            }

            if (((Boolean)e.NewValue) == false)
            {
                // Stopping while hidden keeps the animation from running off screen. Begin then
                // restarts it from the beginning each time the control is shown again.
                storyboard.Stop();
            }
            else
            {
                storyboard.Begin();
            }
        }

        #endregion // event handler
    }

}
