/*
 * Hosts a sliding notification panel whose show and hide animation follows an EventType value
 * taken from its data context. When a non-null data context arrives, EventType is bound to that
 * context's EventType path. Every change then runs a static callback that starts the main window's
 * hide storyboard for None and its show storyboard for any other value. The same callback also
 * shows or collapses the remote-play text. The storyboards come from the main window's resources,
 * so nothing animates until a main window exists. The popup also forwards clicks on its setting
 * text to the setting button's command and opens a modal sharing-settings dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using AllShareCore;
using AllShareCore.Commands;
using AllShareContents.ViewModel;
using AllShareCore.Util;
using AllShareCore.Models;
using AllShareSetting.View;

namespace AllShare.View
{
    public partial class SlidingPopup : UserControl
    {
        #region Constructor
        public SlidingPopup()
        {
            InitializeComponent();

            // Adds the shared refresh-contents-list command binding so that this control can
            // handle that routed command when it is executed within it.
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_RefreshContentsList);
            DataContextChanged += new DependencyPropertyChangedEventHandler(SlidingPopup_DataContextChanged);
        }

        void SlidingPopup_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue != null)
            {
                // The binding is set only when a data context is present; the path "EventType"
                // resolves against the new data context, and each value it produces goes through
                // OnEventTypeChanged.
                Binding myBinding = new Binding("EventType");
                this.SetBinding(SlidingPopup.EventTypeProperty, myBinding);

            }


        }
        #endregion

        #region Attached Properties

        /// <summary>
        /// The wrapper has no setter, so values come through the binding set in the data context
        /// handler.
        /// </summary>
        public BottomStatusBarEventType EventType
        {
            get { return (BottomStatusBarEventType)GetValue(EventTypeProperty); }

        }
        public static readonly DependencyProperty EventTypeProperty =
            DependencyProperty.Register("EventType", typeof(BottomStatusBarEventType), typeof(SlidingPopup),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnEventTypeChanged)));

        /// <summary>
        /// The change is ignored unless the popup, a main window and both storyboards are all
        /// found; a value that arrives before the main window exists is not applied again later.
        /// </summary>
        private static void OnEventTypeChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {

            if (args.NewValue == null)
                return;


            if (Application.Current.MainWindow == null)
                return;

            SlidingPopup popup = depObj as SlidingPopup;
            Storyboard sb = Application.Current.MainWindow.Resources["ui_storyboardSlidingPopupHide"] as Storyboard;
            Storyboard sb_show = Application.Current.MainWindow.Resources["ui_storyboardSlidingPopupShow"] as Storyboard;

            if (popup == null || sb == null || sb_show == null)
                return;

            // The boxed new value is read as a nullable enum: None starts the hide storyboard and
            // any other event type starts the show storyboard.
            if (
                args.NewValue as BottomStatusBarEventType? == BottomStatusBarEventType.None

                )
            {
                sb.Begin();
            }
            else
            {
                sb_show.Begin();
            }



            // Only a remote-play request shows the extra remote-play text block and turns off
            // wrapping of the main content; every other type collapses that block and restores
            // wrapping.
            if (args.NewValue as BottomStatusBarEventType? == BottomStatusBarEventType.OnRemotePlayRequest)
            {
                popup.ui_textBlockContent_RemotePlay.Visibility = System.Windows.Visibility.Visible;
                popup.ui_textBlockContent.TextWrapping = TextWrapping.NoWrap;
            }
            else
            {
                popup.ui_textBlockContent_RemotePlay.Visibility = System.Windows.Visibility.Collapsed;
                popup.ui_textBlockContent.TextWrapping = TextWrapping.Wrap;
            }

        }

        #endregion

        /// <summary>
        /// Reuses the setting button's command so that clicking the text acts like pressing the
        /// button; Execute is called directly with a null parameter.
        /// </summary>
        private void ui_textBlockPopupSetting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ui_buttonSetting.Command.Execute(null);
        }

        private void OnSettingShare_Click(object sender, RoutedEventArgs e)
        {
            // Opens the settings popup inside a modal frame of SETTING type; ShowDialog blocks
            // this handler until the dialog closes.
            UI.Dialogs.ModalWindowFrame modalWindow = new UI.Dialogs.ModalWindowFrame(UI.ViewUtil.POPUPTYPE.SETTING, new SettingPopup(true));
            modalWindow.ShowDialog();
        }
    }
}
