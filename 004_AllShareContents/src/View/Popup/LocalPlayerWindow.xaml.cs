/*
 * Hosts the local media player control in a popup window that sizes itself for the screen's DPI,
 * centres itself on the main window, and switches between normal, maximized and full-screen
 * layouts. Its own state lives on the main window: the IsRunPlayerWindow, IsFullScreen and
 * LastWindowState dependency properties, plus a LocalPlayerPopupSize property read and written by
 * name through ReflectionHelper. The window stays invisible (Opacity 0) until the player control's
 * Loaded handler restores the saved size, position and maximized state. Entering full screen hides
 * the menu panel with one storyboard and shows it again with another when the pointer is over it.
 * On unload it runs the view model's exit command, saves the size unless in full screen, and
 * clears the full-screen flags.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using AllShareCore.Commands;
using Common.Util;
using Common.Resources;
using UI.Controls;
using UI.ViewUtil;
using AllShareContents.ViewModel.Popup;
using AllSharePlayer.View;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Diagnostics;

using Microsoft.Win32;

namespace AllShareContents.View.Popup
{
    /// <summary>
    /// LocalPlayerWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LocalPlayerWindow : Window
    {
        /// <summary>
        /// Local P/Invoke whose insert-after argument is a plain int, so the topmost constants
        /// below can be passed as they are; only SetWindowTopMost uses it, and the other
        /// positioning calls go through Win32Wrap.
        /// </summary>
        [DllImport("user32", SetLastError = true)]
        static extern int SetWindowPos(IntPtr hwnd, int hwndInsertAfter, int x, int y, int cx, int cy, int wFlags);
        /// <summary>
        /// Win32 HWND_TOPMOST and HWND_NOTOPMOST insert-after values.
        /// </summary>
        const Int32 intHWND_TOPMOST = -1;
        const Int32 intHWND_NOTOPMOST = -2;

        /// <summary>
        /// Device pixels per WPF unit, set in uc_player_Loaded from TransformToDevice. Until then
        /// they stay 1, so pixel conversions made earlier are unscaled. For example, at a ratio of
        /// 1.5 a 640-unit width becomes 960 pixels in the Win32 calls.
        /// </summary>
        double _ratioWidth = 1;
        double _ratioHeight = 1;
        /// <summary>
        /// Tracks only the maximize toggle driven by SetWindowState. Full screen also sets
        /// WindowState to Maximized, so WindowState alone cannot tell the two apart.
        /// </summary>
        bool _isMaximize;
        /// <summary>
        /// Looked up by key in the Loaded handler and set to null on unload; the show and hide
        /// handlers check for null before running them.
        /// </summary>
        Storyboard storyboardShowControl;
        Storyboard storyboardHideControl;

        /// <summary>
        /// True while the pointer is over the menu panel in full screen; it stops the show
        /// storyboard's Completed handler from hiding the menu under the pointer.
        /// </summary>
        private bool IsControlOver = false;
        /// <summary>
        /// SetWindowTopMost makes the window topmost only when both IsPlaying and IsTopMost are
        /// true.
        /// </summary>
        public bool IsPlaying = false;
        public bool IsTopMost = false;
        /// <summary>
        /// Set while Window_SizeChanged corrects the size through SetWindowPos, so a size change
        /// raised by that call returns at once instead of correcting again.
        /// </summary>
        private bool _isChangedSize = false;

        public LocalPlayerWindow()
        {
            this.InitializeComponent();
            // Kept transparent until uc_player_Loaded has sized and placed the window, so it does
            // not appear first at its XAML size and position.
            this.Opacity = 0;
            this.Loaded += new RoutedEventHandler(LocalPlayerWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(LocalPlayerWindow_Unloaded);
            this.ui_buttonMinimize.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ui_buttonMinimize_PreviewMouseLeftButtonDown);
            // Hooked on the preview event: the handler marks it handled and flips IsChecked
            // itself, so the button's own toggle does not flip it a second time.
            this.ui_buttonMaximize.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ui_buttonMaximize_PreviewMouseLeftButtonDown);
            this.ui_buttonClose.Click += new RoutedEventHandler(ui_buttonClose_Click);
            this.ui_panelMenu.MouseLeftButtonDown += new MouseButtonEventHandler(ui_panelMenu_MouseLeftButtonDown);

            // The actual switch into and out of the full-screen layout happens in
            // uc_player_ChageFullScreenEvent.
            this.uc_player.ChageFullScreenEvent += new Player.ChageFullScreenDele(uc_player_ChageFullScreenEvent);

            // Lets the play-contents command run from this window; the Drop handler executes it.
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayContentsOnMyComputers);
        }

        void LocalPlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself, so the setup below runs only once.
            this.Loaded -= new RoutedEventHandler(LocalPlayerWindow_Loaded);
            this.Drop += new DragEventHandler(LocalPlayerWindow_Drop);
            this.uc_player.Loaded += new RoutedEventHandler(uc_player_Loaded);

            // Cleared again in the Unloaded handler.
            Application.Current.MainWindow.SetValue(DependencyProperties.IsRunPlayerWindowProperty, true);

            // If a resource is not a Storyboard, the field stays null and the animation handlers
            // skip it.
            this.storyboardHideControl = this.FindResource("key_storyboardHideControl") is Storyboard ? (Storyboard)this.FindResource("key_storyboardHideControl") : null;
            this.storyboardShowControl = this.FindResource("key_storyboardShowControl") is Storyboard ? (Storyboard)this.FindResource("key_storyboardShowControl") : null;

            // The registry value is "width,height". For example, "800,600" sets MinWidth to 800
            // and MinHeight to 600, and grows the window first if it is smaller. A token that does
            // not parse leaves 0, which sets no real minimum.
            if (RegistryManager.IsUsedMinSizeTest && !string.IsNullOrEmpty(RegistryManager.PlayerMinSize))
            {
                string minSize = RegistryManager.PlayerMinSize;
                string[] TokenSize = minSize.Split(',');
                if (TokenSize.Length == 2)
                {
                    double width = 0;
                    double height = 0;

                    double.TryParse(TokenSize[0], out width);
                    double.TryParse(TokenSize[1], out height);
                    // Grows the window before raising the minimums, so the current size already
                    // satisfies them.
                    if (Height < height)
                        this.Height = height;
                    if (Width < width)
                        this.Width = width;

                    this.MinHeight = height;
                    this.MinWidth = width;
                }
            }

            // A static system event; the Unloaded handler removes it again, or the event would
            // keep a reference to this window after it closes.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
        }

        #region request from PQA
        // local player window size fix.
        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // When maximized, SetWindowState flips the maximize state, and a one-shot SizeChanged
            // handler rechecks the size once the new size arrives. In the Normal state the check
            // is queued on the dispatcher instead.
            if (this.WindowState == WindowState.Maximized)
            {
                this.SizeChanged += new SizeChangedEventHandler(LocalPlayerWindow_SizeChanged);    // 최대화 일때 Size변경 이벤트
                SetWindowState();
                ui_buttonMaximize.IsChecked = !(ui_buttonMaximize.IsChecked ?? false);
            }
            else if (this.WindowState == WindowState.Normal)
            {
                // 최소화 상태에서는 사이즈 체크를 하면 안됨.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() =>
                {
                    Helper.CheckWindowSize(this);
                }));
            }
        }

        // display 설정 변경 직후 사이즈 처리.
        void LocalPlayerWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // One-shot: only the first size change after a display change triggers the check.
            this.SizeChanged -= new SizeChangedEventHandler(LocalPlayerWindow_SizeChanged);

            // Queued at Send priority, so the check runs after the current size-change processing
            // rather than inside it.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() =>
            {
                UI.ViewUtil.Helper.CheckWindowSize(this);
            }));
        }
        #endregion

        void LocalPlayerWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // The handlers attached during setup are removed here, and the view model's exit
            // command stops playback before the window state is saved.
            this.Unloaded -= new RoutedEventHandler(LocalPlayerWindow_Unloaded);
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);
            this.Drop -= new DragEventHandler(LocalPlayerWindow_Drop);
            (this.uc_player.DataContext as MiniPlayerPopupViewModel).CMD_LocalPlayer_Exit.Execute(null);

            // Lets the main window know the player is no longer running.
            Application.Current.MainWindow.SetValue(DependencyProperties.IsRunPlayerWindowProperty, false);

            //FullScreen 상태에서 닫으면 처음 플레이어가 뜰 때 전체화면으로가 setsitting의 key값들을 읽어오지 못하므로 full이 아닐떄만 갱신
            if (!(bool)Application.Current.MainWindow.GetValue(DependencyProperties.IsFullScreenProperty))
            {
                // Saved in the SizePosition form that uc_player_Loaded reads back on the next
                // open.
                var sizePos = new SizePosition(ActualWidth, ActualHeight, this.Top, this.Left);
                ReflectionHelper.SetPropertyValue(Application.Current.MainWindow, "LocalPlayerPopupSize", sizePos);
            }
            this.uc_player.SetSizeChangedEvent(true);
            // Full screen is reset on both the main window and the view model, so the next player
            // window opens in a normal layout.
            Application.Current.MainWindow.SetValue(DependencyProperties.IsFullScreenProperty, false);
            (this.uc_player.DataContext as MiniPlayerPopupViewModel).LocalPlayerInfoVM.FullScreen = false;
            // Nulling the storyboards makes any later show or hide handler skip its animation.
            this.storyboardHideControl = null;
            this.storyboardShowControl = null;
        }

        void uc_player_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once; this is where final sizing happens, because a PresentationSource is
            // needed to read the DPI ratios.
            this.uc_player.Loaded -= new RoutedEventHandler(uc_player_Loaded);
            //이 windows interface Window로 접근하면 uc_player에서 playerwindow를 통해 windows함수를 호출할수없음
            this.uc_player.localPalyerWindow = this;
            // The window plays on its view model's controller, which shows video in this player's element.
            (this.uc_player.DataContext as MiniPlayerPopupViewModel).VideoPlayerView = this.uc_player.ui_VideoView;

            // TransformToDevice holds the DPI scale; for example, 120 DPI gives M11 = M22 = 1.25.
            PresentationSource source = PresentationSource.FromVisual(this);
            this._ratioWidth = source.CompositionTarget.TransformToDevice.M11;
            this._ratioHeight = source.CompositionTarget.TransformToDevice.M22;

            double width = 0;
            double height = 0;

            // Uses the size saved by an earlier window if the main window holds one; otherwise
            // uses the XAML size.
            SizePosition sizePos = ReflectionHelper.GetPropertyValue(Application.Current.MainWindow, "LocalPlayerPopupSize") as SizePosition;
            if (sizePos != null)
            {
                width = sizePos.Width;
                height = sizePos.Height;
            }
            else
            {
                width = this.Width;
                height = this.Height;
            }

            // Scaled by the DPI ratio; for example, a saved width of 640 at a ratio of 1.25
            // becomes 800.
            this.Width = width * this._ratioWidth;
            this.Height = height * this._ratioHeight;

            // Centres on the main window in screen pixels. GetWindowRect gives the main window's
            // pixel rectangle, and its ActualWidth is scaled to pixels. For example, left 100,
            // ActualWidth 1000 at ratio 1 and a player width of 600 give x = 100 + 500 − 300 =
            // 300.
            HwndSource windowSource = (HwndSource)PresentationSource.FromVisual(Application.Current.MainWindow);
            UI.Dialogs.RECT rect = new UI.Dialogs.RECT();
            double parentWidthRatio = Application.Current.MainWindow.ActualWidth * this._ratioWidth;
            double parentHeightRatio = Application.Current.MainWindow.ActualHeight * this._ratioHeight;
            int x = 10;
            int y = 10;
            if (windowSource != null)
            {
                UI.Dialogs.Win32Wrap.GetWindowRect(windowSource.Handle, out rect);
                x = (Convert.ToInt32(rect.Left) + (int)(parentWidthRatio / 2) - (int)(this.Width / 2));
                y = (Convert.ToInt32(rect.Top) + (int)(parentHeightRatio / 2) - (int)(this.Height / 2));

                UI.Dialogs.Win32Wrap.SetWindowPos(((HwndSource)PresentationSource.FromVisual(this)).Handle, UI.Dialogs.Win32Wrap.HWND_TOP, x, y,
                    Convert.ToInt32(this.Width), Convert.ToInt32(this.Height), 0);
            }

            // A saved position overrides the centring, so centring holds only when no size has
            // been saved.
            if (sizePos != null)
            {
                this.Top = sizePos.Top;
                this.Left = sizePos.Left;
            }

            // Sizing and placement are done, so the window can now be shown.
            this.Opacity = 1;
            WindowState lastWindowState = (WindowState)Application.Current.MainWindow.GetValue(DependencyProperties.LastWindowStateProperty);

            // Reopens maximized if the window was last left maximized, by calling the maximize
            // handler with null arguments; that handler checks its event argument for null.
            if (lastWindowState == WindowState.Maximized)
            {
                ui_buttonMaximize_PreviewMouseLeftButtonDown(null, null);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

        }

        /// <summary>
        /// Queued on the application dispatcher, so it can be called from a non-UI thread; enables
        /// or disables the close button.
        /// </summary>
        public void SetReady(bool ready)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                this.ui_buttonClose.IsEnabled = ready;
            });
        }

        private void ui_buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.ClosePlayer();
        }

        private void ui_buttonMinimize_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void ui_buttonMaximize_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In full screen, the maximize button leaves full screen through the full-screen
            // button's path; otherwise it toggles maximize and flips the check state by hand.
            if ((bool)Application.Current.MainWindow.GetValue(DependencyProperties.IsFullScreenProperty))
            {
                this.ui_buttonfullscreen_Click(null, null);
            }
            else
            {
                SetWindowState();
                this.ui_buttonMaximize.IsChecked = !(this.ui_buttonMaximize.IsChecked ?? false);
            }

            // Null when called from uc_player_Loaded.
            if (e != null)
            {
                e.Handled = true;
            }
        }

        private void ui_buttonfullscreen_Click(object sender, RoutedEventArgs e)
        {
            this.uc_player.ShowFunctionInfo("PlayerFullScreen");
            // The view model's FullScreen flag is inverted. The tooltip is chosen from the old
            // value: leaving full screen offers "full screen" again, entering it offers "exit full
            // screen".
            bool isfullScreen = (this.uc_player.DataContext as MiniPlayerPopupViewModel).LocalPlayerInfoVM.FullScreen;
            (this.uc_player.DataContext as MiniPlayerPopupViewModel).LocalPlayerInfoVM.FullScreen = !isfullScreen;

            if (isfullScreen)
            {
                this.ui_buttonfullscreen.ToolTip = Res.ASH_Player_FullScreen;
            }
            else
            {
                this.ui_buttonfullscreen.ToolTip = Res.ASH_Player_ExitFullScreen;
            }
        }

        private void SetWindowState()
        {
            // Does nothing in full screen, where the full-screen logic owns WindowState.
            if ((bool)Application.Current.MainWindow.GetValue(DependencyProperties.IsFullScreenProperty))
            {
                return;
            }

            // The toggle follows _isMaximize, not WindowState. The resize grip is hidden while
            // maximized and shown again on restore.
            if (this._isMaximize == false)
            {
                _isMaximize = true;
                this.cc_resizeCtrl.Visibility = Visibility.Collapsed;
                this.ui_buttonMaximize.ToolTip = Res.ASH_Common_Restore;
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                if ((bool)Application.Current.MainWindow.GetValue(DependencyProperties.IsFullScreenProperty))
                {
                    (this.uc_player.DataContext as MiniPlayerPopupViewModel).LocalPlayerInfoVM.FullScreen = false;
                    this.ui_buttonfullscreen.ToolTip = Res.ASH_Player_FullScreen;
                }
                _isMaximize = false;
                this.cc_resizeCtrl.Visibility = Visibility.Visible;
                this.ui_buttonMaximize.ToolTip = Res.ASH_Common_Maximize;
                this.WindowState = WindowState.Normal;
            }

            // The resulting state is stored on the main window; uc_player_Loaded and the exit from
            // full screen both read it back.
            Application.Current.MainWindow.SetValue(DependencyProperties.LastWindowStateProperty, this.WindowState);
        }

        private void uc_player_ChageFullScreenEvent(Boolean isfullScreen)
        {
            if (isfullScreen)
            {
                // Saves the current size, position and window state first, so leaving full screen
                // can restore them.
                var sizePos = new SizePosition(this.Width, this.Height, this.Top, this.Left);
                ReflectionHelper.SetPropertyValue(Application.Current.MainWindow, "LocalPlayerPopupSize", sizePos);
                Application.Current.MainWindow.SetValue(DependencyProperties.LastWindowStateProperty, this.WindowState);
                this.cc_resizeCtrl.Visibility = Visibility.Collapsed;

                Helper.MonitorHandling.IsChangedScreen = false;

                // Setting WindowState to the value it already has does nothing, so an already
                // maximized window is minimized first; the next line then really changes to
                // Maximized with Topmost set.
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Minimized;
                }
                Application.Current.MainWindow.SetValue(DependencyProperties.IsFullScreenProperty, true);
                this.WindowState = WindowState.Maximized;
                this.Topmost = true;
                this.Activate();
                // The menu panel gets a wider margin, and the main content moves to row 0 spanning
                // both rows, so the video also fills the space under the menu.
                this.ui_panelMenuAnimation.Margin = new Thickness(-6.0, 0, -6.0, 0);
                Grid.SetRowSpan(this.ui_panelMainContent, 2);
                Grid.SetRow(this.ui_panelMainContent, 0);

                // The menu starts hidden. Entering the panel shows it, leaving hides it, and the
                // show storyboard's Completed handler hides it again if the pointer has already
                // left.
                if (this.storyboardHideControl != null)
                {
                    this.storyboardHideControl.Begin();
                }

                this.ui_panelMenuAnimation.MouseEnter += new MouseEventHandler(ui_panelMenu_MouseEnter);
                this.ui_panelMenuAnimation.MouseLeave += new MouseEventHandler(ui_panelMenu_MouseLeave);
                this.storyboardShowControl.Completed += new EventHandler(key_storyboardShowControl_Completed);

                // If the user had not maximized the window, the maximize button shows the restore
                // state only for the length of full screen; the exit branch reverts it under the
                // same condition.
                if (!this._isMaximize)
                {
                    this.ui_buttonMaximize.ToolTip = Res.ASH_Common_Restore;
                    this.ui_buttonMaximize.IsChecked = true;
                }
            }
            else if (!(isfullScreen))
            {
                WindowState lastWindowState = (WindowState)Application.Current.MainWindow.GetValue(DependencyProperties.LastWindowStateProperty);

                // Same as on entry: a window going back to Maximized is minimized first so the
                // state change takes effect.
                if (lastWindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Minimized;
                }
                Application.Current.MainWindow.SetValue(DependencyProperties.IsFullScreenProperty, false);
                // Restores the state saved when full screen began, e.g. Normal if the window was
                // not maximized then.
                this.WindowState = (WindowState)Application.Current.MainWindow.GetValue(DependencyProperties.LastWindowStateProperty);

                this.Topmost = false;
                this.Activate();
                if (this.WindowState == WindowState.Maximized)
                    this.cc_resizeCtrl.Visibility = Visibility.Collapsed;
                else if (this.WindowState == WindowState.Normal)
                    this.cc_resizeCtrl.Visibility = Visibility.Visible;
                // Puts the menu margin and the content's grid row back to the normal layout.
                this.ui_panelMenuAnimation.Margin = new Thickness(0);
                Grid.SetRowSpan(this.ui_panelMainContent, 1);
                Grid.SetRow(this.ui_panelMainContent, 1);
                this.ui_panelMenuAnimation.MouseEnter -= new MouseEventHandler(ui_panelMenu_MouseEnter);
                this.ui_panelMenuAnimation.MouseLeave -= new MouseEventHandler(ui_panelMenu_MouseLeave);
                // Detaches the Completed handler and stops the hide storyboard, so the menu
                // returns to its non-animated state.
                ResetHideMode(true);

                if (!this._isMaximize)
                {
                    this.ui_buttonMaximize.ToolTip = Res.ASH_Common_Maximize;
                    this.ui_buttonMaximize.IsChecked = false;
                }
            }
        }

        private void ui_panelMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on the menu bar acts like the maximize button. A single press starts
            // a window drag, which DragMove requires to happen while the left button is down.
            if (e.ClickCount >= 2)
            {
                if ((bool)Application.Current.MainWindow.GetValue(DependencyProperties.IsFullScreenProperty))
                {
                    this.ui_buttonfullscreen_Click(null, null);
                }
                else
                {
                    SetWindowState();
                    this.ui_buttonMaximize.IsChecked = !(this.ui_buttonMaximize.IsChecked ?? false);
                }
                e.Handled = true;
            }
            else
            {
                this.DragMove();
            }
        }

        private void ui_panelMenu_MouseEnter(object sender, MouseEventArgs e)
        {
            // Stops the hide animation and plays the show animation, marking the pointer as over
            // the menu.
            if (this.storyboardHideControl != null && this.storyboardShowControl != null)
            {
                this.IsControlOver = true;
                this.storyboardHideControl.Stop();
                this.storyboardShowControl.Begin();
            }
        }

        private void ui_panelMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            // If the pointer was not marked as over the menu, the menu is hidden directly.
            if (this.IsControlOver == false)
            {
                if (this.storyboardHideControl != null)
                {
                    this.storyboardHideControl.Begin();
                }
            }
            else if (this.IsControlOver)
            {
                this.IsControlOver = false;
                // If the show animation is still running, hiding is left to its Completed handler,
                // which now sees IsControlOver as false.
                if (((this.storyboardShowControl.GetCurrentState() != System.Windows.Media.Animation.ClockState.Active) && (this.storyboardHideControl != null)))
                {
                    this.storyboardHideControl.Begin();
                }
            }
        }

        private Boolean ResetHideMode(Boolean IsExit)
        {
            try
            {
                // Returns false only if detaching or stopping throws; otherwise true.
                if (this.storyboardHideControl != null && this.storyboardShowControl != null)
                {
                    this.storyboardShowControl.Completed -= new EventHandler(key_storyboardShowControl_Completed);
                    this.storyboardHideControl.Stop();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void key_storyboardShowControl_Completed(object sender, EventArgs e)
        {
            // Hides the menu after it has finished showing, but only in full screen and only if
            // the pointer is no longer over it.
            if (((this.uc_player.DataContext as MiniPlayerPopupViewModel).LocalPlayerInfoVM.FullScreen) && (this.storyboardHideControl != null) && (this.IsControlOver == false))
            {
                this.storyboardHideControl.Begin();
            }
        }

        public override void OnApplyTemplate()
        {
            // Centres on the primary screen's full-screen client area as a first placement, which
            // uc_player_Loaded later replaces. For example, width 1920 and Width 800 give Left =
            // 560.
            double height = SystemParameters.FullPrimaryScreenHeight - this.Height;
            this.Top = height / 2;

            double width = SystemParameters.FullPrimaryScreenWidth - this.Width;
            this.Left = width / 2;

            try
            {
                double screen_width = SystemParameters.FullPrimaryScreenWidth;
                double screen_height = SystemParameters.FullPrimaryScreenHeight;

                // A window larger than the screen is pinned to the top-left edge instead of
                // getting a negative offset.
                if (this.Width > screen_width)
                {
                    this.Left = 0;
                }
                if (this.Height > screen_height)
                {
                    this.Top = 0;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message + ex.StackTrace);
            }
            base.OnApplyTemplate();
        }

        /// <summary>
        /// 플레이어 종료하는 함수
        /// Volume control에서 close버튼 눌렸을 때 호출함
        /// </summary>
        public void ClosePlayer()
        {
            (this.uc_player.DataContext as MiniPlayerPopupViewModel).CMD_LocalPlayer_Exit.Execute(null);
            this.Close();
        }

        /// <summary>
        /// Setting값을 보고 Window Top most를 해줄 것인지 만들어줌
        /// </summary>
        public void SetWindowTopMost()
        {
            // Defaults to not topmost, so calling this after either flag turns off removes the
            // topmost state.
            int HWND_Position = intHWND_NOTOPMOST;

            if (IsTopMost && IsPlaying) HWND_Position = intHWND_TOPMOST;

            // Without a PresentationSource there is no window handle yet, so nothing is changed.
            if (PresentationSource.FromVisual(this) == null)
                return;

            IntPtr Ptr = ((HwndSource)PresentationSource.FromVisual(this)).Handle;

            // When maximized, the position comes from GetWindowRect, already in pixels. Otherwise
            // Left and Top are converted from WPF units; for example, Left 200 at ratio 1.5
            // becomes x = 300.
            if (WindowState == WindowState.Maximized)
            {
                UI.Dialogs.RECT rect = new UI.Dialogs.RECT();
                UI.Dialogs.Win32Wrap.GetWindowRect(Ptr, out rect);
                SetWindowPos(Ptr, HWND_Position, rect.Left, rect.Top, (int)(this.ActualWidth * _ratioWidth), (int)(this.ActualHeight * _ratioHeight), 0);
            }
            else
            {
                SetWindowPos(Ptr, HWND_Position, (int)(Left * _ratioWidth), (int)(Top * _ratioHeight), (int)(this.ActualWidth * _ratioWidth), (int)(this.ActualHeight * _ratioHeight), 0);
            }
        }

        private void LocalPlayerWindow_Drop(object sender, DragEventArgs e)
        {
            // Only drops without file-drop data are handled here. The media list is reached
            // through nested named elements on the main window, and the play command runs even if
            // one of those elements is not found.
            if (e.Data.GetData("FileDrop") == null)
            {
                var mainView = Application.Current.MainWindow.FindName("uc_contentsMainView");
                if (mainView != null && mainView is UserControl)
                {
                    mainView = (mainView as UserControl).FindName("ui_ucContentsList");

                    if (mainView != null && mainView is UserControl)
                    {
                        mainView = (mainView as UserControl).FindName("ui_ucMediaList");
                        if (mainView != null && mainView is MediaList)
                        {
                            (mainView as MediaList).SetReorderSelectedItems();
                        }
                    }
                }

                AllShareCommandBindings.Instance.cb_CMD_PlayContentsOnMyComputers.Command.Execute(null);
            }
        }
        #region Size

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Returns at once while this handler is itself resizing through SetWindowPos.
                if (_isChangedSize)
                    return;

                // Everything is converted to screen pixels for SetWindowPos; for example, MinWidth
                // 640 at ratio 1.25 gives minw = 800.
                int x = Convert.ToInt32(Left * _ratioWidth);
                int y = Convert.ToInt32(Top * _ratioHeight);
                int w = Convert.ToInt32(e.NewSize.Width * _ratioWidth);
                int h = Convert.ToInt32(e.NewSize.Height * _ratioHeight);
                int minw = Convert.ToInt32(this.MinWidth * _ratioWidth);
                int minh = Convert.ToInt32(this.MinHeight * _ratioHeight);

                if (e.NewSize.Width < this.MinWidth)
                {
                    w = Convert.ToInt32(minw);

                    IntPtr pPtr = new WindowInteropHelper(this).Handle;
                    System.Windows.Forms.Screen s = System.Windows.Forms.Screen.FromHandle(pPtr);

                    // With x > 0, a window whose right edge would pass the monitor's working area
                    // is moved left to fit. For example, working area X = 0, width 1920, x = 1500
                    // and minw = 800 give 2300 > 1920, so x becomes 1120.
                    if (x > 0)// left
                    {
                        if (x + minw > s.WorkingArea.Location.X + s.WorkingArea.Width) // right
                            x = s.WorkingArea.Location.X + s.WorkingArea.Width - Convert.ToInt32(minw);
                    }
                    else if (x < 0)// right
                    {
                        // With x < 0, x becomes −(minw + |WorkingArea.Right|). For example,
                        // working area X = −1920, Right = 0 and minw = 800 give x = −800, which
                        // puts the right edge at 0.
                        if (x != s.WorkingArea.Location.X)
                            x = s.WorkingArea.Location.X - (s.WorkingArea.Location.X + Convert.ToInt32(minw) + Math.Abs(Convert.ToInt32(s.WorkingArea.Right)));
                    }
                    _isChangedSize = true;
                }
                if (e.NewSize.Height < this.MinHeight)
                {
                    h = Convert.ToInt32(minh);
                    _isChangedSize = true;
                }

                // Applies the corrected width, height and position in one SetWindowPos call, then
                // clears the guard flag.
                if (_isChangedSize)
                {
                    UI.Dialogs.Win32Wrap.SetWindowPos(((HwndSource)PresentationSource.FromVisual(this)).Handle, UI.Dialogs.Win32Wrap.HWND_TOP, x, y, w, h, 0);
                    _isChangedSize = false;
                }
            }
            catch (Exception e2)
            {
                // Any failure is written to debug output and the size is left as it is.
                Debug.WriteLine(e2.Message + e2.StackTrace);
            }
        }

        #endregion
    }
}
