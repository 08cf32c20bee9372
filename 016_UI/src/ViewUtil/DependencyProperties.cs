/*
 * Declares WPF dependency properties registered with Window as owner, holding per-window UI state:
 * a full-screen flag, two saved window states, the last modal window and several Boolean run
 * flags. Each is a plain Register rather than an attached property, so values are read and written
 * through GetValue and SetValue on a Window.
 */
using System;
using System.Windows;

namespace UI.ViewUtil
{
    public class DependencyProperties
    {
        /// <summary>
        /// The private constructor keeps the class a holder of static fields only.
        /// </summary>
        private DependencyProperties()
        {
        }

        /// <summary>
        /// DependencyProperty definition for IsFullScreenProperty
        /// </summary>
        public static readonly DependencyProperty IsFullScreenProperty =

            DependencyProperty.Register("IsFullScreen", typeof(Boolean), typeof(Window), new PropertyMetadata(false));

        /// <summary>
        /// DependencyProperty definition for LastWindowStateProperty
        /// </summary>
        public static readonly DependencyProperty LastWindowStateProperty =
            DependencyProperty.Register("LastWindowState", typeof(WindowState), typeof(Window), new PropertyMetadata(WindowState.Normal));

        /// <summary>
        /// Same type and Normal default as LastWindowStateProperty, under its own name so the two
        /// saved states are kept apart.
        /// </summary>
        public static readonly DependencyProperty LastWindowStateMainFrameProperty =
            DependencyProperty.Register("LastWindowStateMainFrame", typeof(WindowState), typeof(Window), new PropertyMetadata(WindowState.Normal));

        /// <summary>
        /// Null metadata leaves the default value null, meaning no window is recorded yet.
        /// </summary>
        public static readonly DependencyProperty LastModalWindowProperty =
            DependencyProperty.Register("LastModalWindow", typeof(Window), typeof(Window), null);

        /// <summary>
        /// Registered names must be unique for the Window owner; a repeated name would make
        /// Register throw when this class is first used.
        /// </summary>
        public static readonly DependencyProperty IsRTLModeProperty =

            DependencyProperty.Register("IsRTLMode", typeof(Boolean), typeof(Window), new PropertyMetadata(false));

        public static readonly DependencyProperty IsFirstAllShareExecutionProperty =

           DependencyProperty.Register("IsFirstAllShareExecution", typeof(Boolean), typeof(Window), new PropertyMetadata(false));

        /// <summary>
        ///  When running AllShareplayer
        /// </summary>
        public static readonly DependencyProperty IsRunPlayerWindowProperty =

           DependencyProperty.Register("IsRunPlayerWindow", typeof(Boolean), typeof(Window), new PropertyMetadata(false));

        /// <summary>
        /// Unlike the other fields, this one and the next are named exactly as their registered
        /// property, without the Property suffix.
        /// </summary>
        public static readonly DependencyProperty IsDeviceConnectionWizardRunning =

           DependencyProperty.Register("IsDeviceConnectionWizardRunning", typeof(Boolean), typeof(Window), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDeviceConnectionWizardRunOnceOrMore =

            DependencyProperty.Register("IsDeviceConnectionWizardRunOnceOrMore", typeof(Boolean), typeof(Window), new PropertyMetadata(false));
    }
}
