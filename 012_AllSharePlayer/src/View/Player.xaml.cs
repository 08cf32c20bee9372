/*
 * Hosts the local media playback view as a WPF user control. It attaches the shared AllShare
 * command bindings and maps keyboard shortcuts to view-model commands. It switches to full screen
 * by stretching its margins over the main window and hides the control bar automatically with
 * storyboards. It scales images to fit (rate 0), half size (50) or original size (100), with
 * dragging and an ImageNavigator overlay when the image overflows. The toggle button's
 * Checked/Unchecked handlers lead to InitFullScreen/InitNormalScreen and then ChangeScreen. The
 * rate radio buttons and menu items set CurrentRate and call SetScreenSize, which resizes the
 * image and calls CheckImageMap; drags and resizes all end in SetCheckMargin, which clamps the
 * image margin. Storyboard fields stay null until UserControl_Loaded resolves them, so every use
 * checks them first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using  AllShare;
using  AllShare.Media;
using  AllShare.Media.DirectShow;
using  AllShareCore;
using  AllShareCore.Commands;
using  AllShareCore.Models;
using AllSharePlayer.PlayerViewModels;
using AllShareSetting;
using AllShareSetting.FileInfoViewModels;
using AllShareSetting.View.Dialog;
using  Common.Resources;
using Common.Util;
using  UI;
using  UI.Controls;
using  UI.Dialogs;
using  UI.ViewUtil;
using  Common;
using AllSharePlayer.Properties;

namespace AllSharePlayer.View
{
    public partial class Player : UserControl
    {
        /// <summary>
        /// Signature for listeners told whether the player has just entered (true) or left (false)
        /// full screen.
        /// </summary>
        public delegate void ChageFullScreenDele(bool isfullScreen);
        /// <summary>
        /// Stores subscribers in the private field an; ChangeScreen invokes that field with true
        /// when entering full screen and false when leaving.
        /// </summary>
        public event ChageFullScreenDele ChageFullScreenEvent
        {
            add { an += value; }
            remove { an -= value; }
        }

        /// <summary>
        /// True while the control bar is shown or being shown in full screen, so further mouse
        /// moves do not restart the show storyboard each time.
        /// </summary>
        bool IsShowingControl = false;      
        /// <summary>
        /// Tracks whether the pointer is over ui_panelControl, so the enter and leave handlers act
        /// once per crossing.
        /// </summary>
        bool IsControlOver = false;
        bool IsFullScreen = false;
        /// <summary>
        /// True while the info reveal storyboard is running; key_storyboardShowInfo_Completed
        /// clears it again.
        /// </summary>
        bool IsShowingInfo = false;
        /// <summary>
        /// Gates the info reveal: set when the file-info storyboard completes, cleared when a new
        /// item is loaded.
        /// </summary>
        bool IsShowInfo = false; 
      
        /// <summary>
        /// Resolved by key from the control's resources in UserControl_Loaded; null before that.
        /// </summary>
        Storyboard storyboardHideControl;
        Storyboard storyboardShowControl;
        Storyboard storyboardExitFullScreen;
        Storyboard storyboardShowMessage;
        Storyboard storyboardHideChapter;
        Storyboard storyboardShowChapter;
        Storyboard storyboardFileInfo;
        Storyboard storyboardHideInfo;
        Storyboard storyboardShowInfo;

        /// <summary>
        /// Backing delegate for ChageFullScreenEvent, called directly from ChangeScreen.
        /// </summary>
        ChageFullScreenDele an;
        /// <summary>
        /// Rate in effect before entering full screen, restored on leaving, because full screen
        /// forces Stretch (rate 0).
        /// </summary>
        int SavedRate;
		/// <summary>
		/// Navigator overlay for oversized images; null until SetImageMap creates it and again
		/// after RemoveImageMap. While the image fits, it is hidden but kept.
		/// </summary>
		ImageNavigator ImageMap;
        /// <summary>
        /// Last pointer position during an image drag, in ui_panelImageMap coordinates; each move
        /// computes its delta from it.
        /// </summary>
        Point DragPoint = new Point();
        /// <summary>
        /// Both cursors are built in the constructor from resource byte arrays; HandCursor marks a
        /// draggable image and GripCursor shows while dragging.
        /// </summary>
        Cursor GripCursor;
        Cursor HandCursor;      
        /// <summary>
        /// Whether ui_panelImageMap_SizeChanged is currently attached, so SetSizeChangedEvent never
        /// adds or removes it twice.
        /// </summary>
        bool IsEnabledSizeChanged;

        /// <summary>
        /// Scale percentage of the shown media: 0 means fit/stretch, 50 half size, 100 original
        /// size. It is a dependency property so ImageNavigator.RateProperty can bind to it.
        /// </summary>
        public static readonly DependencyProperty CurrentRateProperty = DependencyProperty.Register("CurrentRate", typeof(int), typeof(Player), new UIPropertyMetadata(0));

        #region CONSTRCUTOR
        /// <summary>
        /// Wires every command and event this view relies on; storyboards are not available yet and
        /// are loaded later in UserControl_Loaded.
        /// </summary>
        public Player()
        {
            InitializeComponent();

            // The shared bindings from the AllShareCommandBindings singleton are added here, so
            // commands raised by controls inside this view find their handlers.
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_Pause);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_Stop);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_Mute);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayPause);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayPrev);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayNext);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetRepeatMode);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_ChangeFullScreenMode);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_LocalPlayer_Exit);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetPlayTime);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_MoveToSelectedChapter);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_AdjustScreenToHalfSize);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_AdjustScreenToNormalSize);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_FitToScreenSize);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetScreenRatioDefault);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetScreenRatioNormal);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetScreenRatioWide);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetSubtitleFontLarger);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetSubtitleFontSmaller);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetSubtitleSyncFaster);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetSubtitleSyncSlower);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_SetDefaultSubtitle);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PlayCurrentMediaOnTargetPlayer);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_PauseByContenxtMenu);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_ResumeByContextMenu);

            // Only the volume up/down shortcuts are bound to the local dispatcher here; the other
            // seek bindings come from the shared singleton.
            this.CommandBindings.Add(new CommandBinding(ShortcutsKey.PlayControllerVolumeUp, this.PlayControllerCommandBinding_Executed));
            this.CommandBindings.Add(new CommandBinding(ShortcutsKey.PlayControllerVolumeDown, this.PlayControllerCommandBinding_Executed));
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_MovePositionForward);
            this.CommandBindings.Add(AllShareCommandBindings.Instance.cb_CMD_MovePositionBackward);
            // Player_IsVisibleChanged restores focus and resets the screen mode whenever the view
            // is shown or collapsed.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Player_IsVisibleChanged);

            // Load MouseCursor
            MemoryStream handStream = new MemoryStream(Properties.Resources.mouseCursor_Hand);
            // Cursor reads the cursor data from the stream, so each resource is wrapped in a
            // MemoryStream first.
            MemoryStream gripStream = new MemoryStream(Properties.Resources.mouseCursor_Grip);
            GripCursor = new Cursor(gripStream);
            HandCursor = new Cursor(handStream);
        }     
        #endregion

        /// <summary>
        /// Reads this.Visibility rather than the event's new value. A Hidden state matches neither
        /// branch and does nothing.
        /// </summary>
        void Player_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                // Taking keyboard focus on show lets the shortcut command bindings on this control
                // receive key input.
                this.Focus();
            }
            else if (this.Visibility == System.Windows.Visibility.Collapsed)
            {
                // Checking Stretch runs ui_radiobuttonStretch_Checked, which sets CurrentRate to 0
                // and reapplies the size, so the next show starts in fit mode.
                ui_radiobuttonStretch.IsChecked = true;                
            }
        }                       

        #region UserControl_Loaded
        /// <summary>
        /// Binds the layout to the local player view model and hands ui_VideoView to the shared
        /// play-control values, so video renders into this view.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ui_panelLayoutRoot.DataContext = PlayerMainViewModel.Instance.LocalPlayerVM; 
            PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.VideoPlayerView = this.ui_VideoView;

            // A missing key or wrong type yields null through "as", which the null checks
            // elsewhere tolerate.
            storyboardHideControl = this.FindResource("key_storyboardHideControl") as Storyboard;
            storyboardShowControl = this.FindResource("key_storyboardShowControl") as Storyboard;
            storyboardExitFullScreen = this.FindResource("key_storyboardExitFullScreen") as Storyboard;
            storyboardShowMessage = this.FindResource("key_storyboardShowMessage") as Storyboard;
            storyboardHideChapter = this.FindResource("key_storyboardHideChapter") as Storyboard;
            storyboardShowChapter = this.FindResource("key_storyboardShowChapter") as Storyboard;
            storyboardFileInfo = this.FindResource("key_storyboardFileInfo") as Storyboard;
            storyboardHideInfo = this.FindResource("key_storyboardHideInfo") as Storyboard;
            storyboardShowInfo = this.FindResource("key_storyboardShowInfo") as Storyboard;
        } 
        #endregion

        #region FullScreen
        /// <summary>
        /// The window that hosts this player when it runs in the contents screen's local player
        /// window (004's LocalPlayerWindow sets it on load).
        /// </summary>
        public Window localPalyerWindow { get; set; }

        /// <summary>
        /// Called by the hosting window when one of its functions (e.g. "PlayerFullScreen") is
        /// used: starts the same info reveal as a mouse move over the player.
        /// </summary>
        public void ShowFunctionInfo(string functionName)
        {
            // Same gate as in Player_MouseMove: the reveal runs only once the file-info storyboard
            // has finished and no reveal is already running.
            if (IsShowInfo && !IsShowingInfo)
            {
                IsShowingInfo = true;
                if (storyboardHideInfo != null && storyboardShowInfo != null)
                {
                    storyboardHideInfo.Stop();
                    storyboardShowInfo.Begin();
                }
            }
        }

        /// <summary>
        /// Entering full screen expands this control over the whole main window through negative
        /// margins instead of moving it to another window.
        /// </summary>
        public void ChangeScreen(bool IsFullScreen)
        {
            if (IsFullScreen)
            {
                // Passing null to TranslatePoint maps to the root visual. This gives the control's
                // top-left and bottom-right corners in window coordinates.
                Point PanelLoc = this.TranslatePoint(new Point(0, 0), null);
                Point ActualLoc = this.TranslatePoint(new Point(this.ActualWidth, this.ActualHeight), null);

                // Example: with the control at (200,100)-(1000,700) in a 1280x800 window, the
                // margin becomes (-200,-100,-280,-100), so the control covers the window edge to
                // edge.
                this.Margin = new Thickness(-1 * PanelLoc.X, -1 * PanelLoc.Y, -1 * (Application.Current.MainWindow.ActualWidth - ActualLoc.X), -1 * (Application.Current.MainWindow.ActualHeight - ActualLoc.Y));
                // Z-index 1 draws the enlarged control above its sibling panels.
                this.SetValue(Panel.ZIndexProperty, 1);
               
                // The window is minimized before the IsFullScreen flag is set and then maximized,
                // so the maximize happens with the flag already in place. Topmost keeps it above
                // other windows.
                Application.Current.MainWindow.WindowState = WindowState.Minimized;
                Application.Current.MainWindow.SetValue(DependencyProperties.IsFullScreenProperty, true);
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
                Application.Current.MainWindow.Topmost = true;
                
                an(true);
            }
            else
            {
                // Leaving full screen puts the control back in its layout slot at normal z-order.
                this.Margin = new Thickness(0);
                this.SetValue(Panel.ZIndexProperty, 0);

                // In full screen the window is already Maximized. Without this minimize step,
                // assigning a saved Maximized state below would not change the window state at
                // all.
                if (((WindowState)Application.Current.MainWindow.GetValue(DependencyProperties.LastWindowStateProperty)) == WindowState.Maximized)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Minimized;
                }
                Application.Current.MainWindow.SetValue(DependencyProperties.IsFullScreenProperty, false);
                // Restores whatever state was stored in LastWindowStateProperty, which is read
                // through the window's attached property.
                Application.Current.MainWindow.WindowState = (WindowState)Application.Current.MainWindow.GetValue(DependencyProperties.LastWindowStateProperty);
                Application.Current.MainWindow.Topmost = false;

                an(false);
            }
        }

        /// <summary>
        /// Runs when the full-screen toggle becomes checked, and also from outside since it is
        /// public.
        /// </summary>
        public void InitFullScreen()
        {
            // The image-panel resize handler is detached before ChangeScreen resizes the panel, so
            // the jump in size does not shift the image margins.
            SetSizeChangedEvent(false);
            ChangeScreen(true);

            IsFullScreen = true;
            // These hover handlers exist only in full screen; InitNormalScreen removes them with
            // equal delegates.
            ui_panelControl.MouseEnter += new MouseEventHandler(ui_panelControl_MouseEnter);
            ui_panelControl.MouseLeave += new MouseEventHandler(ui_panelControl_MouseLeave);
            this.MouseLeave += new MouseEventHandler(Player_MouseLeave);
            this.MouseEnter += new MouseEventHandler(Player_MouseEnter);
            ui_menuitemFullScreen.Header = Res.ASH_Player_ExitFullScreen;
           
            ui_buttonFullScreen.IsChecked = true;            
            // A negative top margin equal to the bar's height and zero-height rows let the play
            // control overlay the video instead of taking its own row.
            ui_panelPlayControl.Margin = new Thickness(0, -1 * ui_panelPlayControl.ActualHeight, 0, 0);
            ui_rowdefinitionControl.Height = new GridLength(0);
            ui_rowdefinitionMargin.Height = new GridLength(0);
            if (storyboardShowMessage != null)
            {
                storyboardShowMessage.Begin();
            }
           
            // Raises the chapter strip to 84 above the bottom in full screen, against 17 in normal
            // mode.
            ui_panelChapterMotion.Margin = new Thickness(0, 0, 0, 84);

            // Saves the rate before disabling half/normal sizes. Checking Stretch then sets
            // CurrentRate to 0 through its Checked handler.
            SavedRate = this.CurrentRate;
            ui_radiobuttonUniform.IsEnabled = 
                ui_menuitemScreenSizeHalf.IsEnabled = ui_menuitemScreenSizeNormal.IsEnabled = false;
            ui_radiobuttonUniform.IsChecked = ui_menuitemScreenSizeHalf.IsChecked = ui_menuitemScreenSizeNormal.IsChecked = false;
            ui_radiobuttonStretch.IsChecked = true;

            MediaElementModel SelectedItem = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.CurrentMedia;
            if (SelectedItem == null)
            {
                // With no current media this returns before the control-bar hide/show setup below,
                // leaving IsShowingControl unchanged.
                return;
            }

            if (SelectedItem.MediaElementType == MediaType.IMAGE)
            {                
                // Fit mode in full screen makes CheckNeedImageMap return false, so CheckImageMap
                // hides any navigator.
                this.SetImageFitToScreen();
                this.CheckImageMap();
            }
            else if (SelectedItem.MediaElementType == MediaType.VIDEO)
            {             
                AllShareCommandBindings.Instance.cb_CMD_FitToScreenSize.Command.Execute(null);
            }

            // Decides from the pointer's position whether the bar starts visible. Example: bar
            // height 67 and pointer Y -300 means outside, so auto-hide is armed and the bar slides
            // away.
            IsShowingControl = false;
            Point MovePoint = Mouse.GetPosition(ui_panelPlayControl);
            if (MovePoint.Y < 0 || MovePoint.Y > ui_panelPlayControl.ActualHeight)
            {
                SetHideMode();
                if (storyboardHideControl != null)
                {
                    storyboardHideControl.Begin();
                }
            }
            else
            {
                if (storyboardShowControl != null)
                {
                    storyboardShowControl.Begin();
                }
                // With the pointer already on the bar, IsControlOver is set so the later
                // MouseLeave arms auto-hide.
                IsControlOver = true;
            }
        }

        /// <summary>
        /// Runs when the full-screen toggle is unchecked; it reverses InitFullScreen.
        /// </summary>
        private void InitNormalScreen()
        {
            ChangeScreen(false);

            IsFullScreen = false;
            // Removing a freshly created delegate works because delegates compare equal by target
            // and method.
            ui_panelControl.MouseEnter -= new MouseEventHandler(ui_panelControl_MouseEnter);
            ui_panelControl.MouseLeave -= new MouseEventHandler(ui_panelControl_MouseLeave);            
            this.MouseLeave -= new MouseEventHandler(Player_MouseLeave);
            this.MouseEnter -= new MouseEventHandler(Player_MouseEnter);
            ui_menuitemFullScreen.Header = Res.ASH_Player_FullScreen;
           
            ui_buttonFullScreen.IsChecked = false;     
            ui_panelPlayControl.Margin = new Thickness(0, 0, 0, 0);
            // Restores the 67-pixel control row and margin row that full screen collapsed to zero.
            ui_rowdefinitionControl.Height = new GridLength(67, GridUnitType.Pixel);
            ui_rowdefinitionMargin.Height = new GridLength(67);

            ui_panelChapterMotion.Margin = new Thickness(0, 0, 0, 17);

            // Restores the saved rate and unchecks Stretch, so re-checking the matching control
            // below actually raises its Checked event.
            this.CurrentRate = SavedRate;
            ui_radiobuttonUniform.IsEnabled =
                ui_menuitemScreenSizeHalf.IsEnabled = ui_menuitemScreenSizeNormal.IsEnabled = true;
            ui_radiobuttonStretch.IsChecked = ui_menuitemScreenSizeStretch.IsChecked = false;

            MediaElementModel SelectedItem = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.CurrentMedia;
            // Runs before the null check, so the exit storyboard plays even when no media is
            // loaded.
            ResetHideMode(true);

            if (SelectedItem == null)
            {
                return;
            }

            if (SelectedItem.MediaElementType == MediaType.IMAGE ||
                SelectedItem.MediaElementType == MediaType.VIDEO)
            {                               
                
                // Rate 0 and 100 go through the radio buttons' Checked handlers, which reapply the
                // size. Checking the half menu item raises no handler, so rate 50 calls
                // SetScreenSize directly.
                if (CurrentRate == 0)
                {  
                    ui_radiobuttonStretch.IsChecked = true;
                }
                else if (CurrentRate == 50)
                {
                    ui_menuitemScreenSizeHalf.IsChecked = true;
                    SetScreenSize();
                }
                else if (CurrentRate == 100)
                {
                    ui_radiobuttonUniform.IsChecked = true;
                }                
            }
        }
        #endregion        

        #region show, hide controller animation
        /// <summary>
        /// Arms auto-hide: when the show storyboard completes, key_storyboardShowControl_Completed
        /// starts the hide storyboard while still in full screen.
        /// </summary>
        private void SetHideMode()
        {
            if (storyboardShowControl != null)
            {
                storyboardShowControl.Completed += new EventHandler(key_storyboardShowControl_Completed);
            }
        }

        /// <summary>
        /// Disarms auto-hide and stops any hide in progress, then jumps straight to a final state.
        /// With IsExit it uses the exit storyboard's end values for normal layout; otherwise it
        /// uses the fully shown bar.
        /// </summary>
        private bool ResetHideMode(bool IsExit)
        {
            try
            {
                if (storyboardHideControl != null && storyboardShowControl != null)
                {
                    storyboardShowControl.Completed -= new EventHandler(key_storyboardShowControl_Completed);
                    storyboardHideControl.Stop();
                }
                if (IsExit)
                {
                    if (storyboardExitFullScreen != null)
                    {
                        storyboardExitFullScreen.Begin();
                        // SkipToFill moves the just-begun storyboard to its end at once, so no
                        // animation runs.
                        storyboardExitFullScreen.SkipToFill();
                    }
                }
                else
                {
                    if (storyboardShowControl != null)
                    {
                        storyboardShowControl.SkipToFill();
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Any exception from the storyboard calls is reported as false.
                return false;
            }
        }

        /// <summary>
        /// Together with SetHideMode this makes each reveal show the bar and then hide it again,
        /// unless the pointer entered the bar and disarmed it.
        /// </summary>
        void key_storyboardShowControl_Completed(object sender, EventArgs e)
        {
            if (IsFullScreen)
            {
                IsShowingControl = false;
                if (storyboardHideControl != null)
                {
                    storyboardHideControl.Begin();
                }
            }
        }

        /// <summary>
        /// In full screen any pointer motion over the player reveals the bar once; the
        /// IsShowingControl flag stops repeated restarts until the hide begins.
        /// </summary>
        private void Player_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsFullScreen && !IsShowingControl)
            {
                IsShowingControl = true;

                if (storyboardHideControl != null && storyboardShowControl != null)
                {
                    storyboardHideControl.Stop();
                    storyboardShowControl.Begin();
                }
            }

            // Info reveal, allowed only after the file-info storyboard has completed for the
            // current item.
            if (IsShowInfo && !IsShowingInfo)
            {
                IsShowingInfo = true;
                if (storyboardHideInfo != null && storyboardShowInfo != null)
                {
                    storyboardHideInfo.Stop();
                    storyboardShowInfo.Begin();
                }
            }
        }

        /// <summary>
        /// Entering the bar keeps it shown: ResetHideMode(false) disarms auto-hide and snaps the
        /// show storyboard to its end.
        /// </summary>
        private void ui_panelControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!IsControlOver)
            {
                IsControlOver = true;
                IsShowingControl = true;
                ResetHideMode(false);
            }
        }

        /// <summary>
        /// Leaving the bar re-arms auto-hide; the next mouse move shows it and then hides it again.
        /// </summary>
        private void ui_panelControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsControlOver)
            {
                IsControlOver = false;
                IsShowingControl = false;
                SetHideMode();
            }
        }

        /// <summary>
        /// Leaving the whole player in full screen hides the bar, and entering shows it (subscribed
        /// only in full-screen mode).
        /// </summary>
        void Player_MouseLeave(object sender, MouseEventArgs e)
        {
            if (storyboardHideControl != null)
            {
                storyboardHideControl.Begin();
            }
        }

        void Player_MouseEnter(object sender, MouseEventArgs e)
        {
            if (storyboardHideControl != null && storyboardShowControl != null)
            {
                storyboardHideControl.Stop();
                storyboardShowControl.Begin();
            }
        }

        #endregion         

        /// <summary>
        /// Plays the change-device storyboard while ui_panelDevice is visible and stops it when it
        /// is not; the resource is looked up on each change.
        /// </summary>
        private void ui_panelDevice_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.FindResource("key_storyboardChangeMachine") is Storyboard)
            {
                Storyboard storyboardChangeMachine = (Storyboard)FindResource("key_storyboardChangeMachine");
                if (ui_panelDevice.Visibility == Visibility.Visible)
                {
                    storyboardChangeMachine.Begin();
                }
                else
                {
                    storyboardChangeMachine.Stop();
                }
            }
        }

        /// <summary>
        /// After the info reveal finishes, the info is hidden again and IsShowingInfo is cleared so
        /// the next trigger can reveal it.
        /// </summary>
        private void key_storyboardShowInfo_Completed(object sender, EventArgs e)
        {
            if (IsShowInfo)
            {
                IsShowingInfo = false;
                if (storyboardHideInfo != null)
                {
                    storyboardHideInfo.Begin();
                }
            }
        }

        /// <summary>
        /// Completion of the file-info storyboard enables later info reveals.
        /// ui_togglebuttonItemChange_Checked disables them and restarts this storyboard for each
        /// new item.
        /// </summary>
        private void key_storyboardFileInfo_Completed(object sender, EventArgs e)
        {
            this.IsShowInfo = true;
            this.IsShowingInfo = false;
        }
       
        /// <summary>
        /// Unchecking the toggle first runs InitNormalScreen, so the window leaves full screen
        /// before the page switches to the main view.
        /// </summary>
        private void ui_buttonClose_Click(object sender, RoutedEventArgs e)
        {
            if (IsFullScreen)
            {
                ui_buttonFullScreen.IsChecked = false;
            }
            PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.SetPageMode(PAGETYPE.PLAYER_MAIN_VIEW, MediaType.UNKNOWN);
        }

        #region ScreenRatio        
        /// <summary>
        /// Selecting original size syncs the menu items to Normal, then applies rate 100.
        /// </summary>
        private void ui_radiobuttonUniform_Checked(object sender, RoutedEventArgs e)
        {
            ui_menuitemScreenSizeNormal.IsChecked = true;
            ui_menuitemScreenSizeHalf.IsChecked = ui_menuitemScreenSizeStretch.IsChecked = false;

            CurrentRate = 100;
            SetScreenSize();
        }

        /// <summary>
        /// Selecting fit syncs the menu items to Stretch, then applies rate 0.
        /// </summary>
        private void ui_radiobuttonStretch_Checked(object sender, RoutedEventArgs e)
        {
            ui_menuitemScreenSizeStretch.IsChecked = true;
            ui_menuitemScreenSizeHalf.IsChecked = ui_menuitemScreenSizeNormal.IsChecked = false;

            CurrentRate = 0;
            SetScreenSize();
        }
        #endregion

        #region ScreenSize
        /// <summary>
        /// Only flips the toggle button; its Checked/Unchecked handlers do the actual screen
        /// change.
        /// </summary>
        private void ui_menuitemFullScreen_Click(object sender, RoutedEventArgs e)
        {
            if (IsFullScreen)
            {
                ui_buttonFullScreen.IsChecked = false;
            }
            else
            {
                ui_buttonFullScreen.IsChecked = true;
            }
        }

        private void ui_togglebuttonFullScreen_Unchecked(object sender, RoutedEventArgs e)
        {
            InitNormalScreen();
        }

        private void ui_togglebuttonFullScreen_Checked(object sender, RoutedEventArgs e)
        {
            InitFullScreen();
        }
        #endregion  

        #region Command
        private void ui_imageElement_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
           
        }
      
        #endregion

        #region CAPTION INFO
        /// <summary>
        /// Moves keyboard focus from a child control back to the player, so this control's shortcut
        /// bindings stay in the focus path.
        /// </summary>
        private void ui_control_GotFocus(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }
        
        #endregion

        #region INFO 
        /// <summary>
        /// FileInfoViewModel takes a list, so the single current media item is wrapped in one.
        /// ShowDialog blocks until the popup closes, and only then is the view model disposed.
        /// </summary>
        public void ShowInfoDialog()
        {
            ArrayList InfoList = new System.Collections.ArrayList();

            InfoList.Add(PlayerMainViewModel.Instance.LocalPlayerVM.CurrentMedia);

            FileInfoViewModel vm = new FileInfoViewModel(InfoList);
            ModalWindowFrame dlg = new ModalWindowFrame(POPUPTYPE.FILE_INFO, vm, new FileInfoPopup());
            dlg.ShowDialog();
            vm.Dispose();
        }
        #endregion

        #region MENUS       
        /// <summary>
        /// Caption and shadow text get the same weight so the shadow keeps matching the caption's
        /// glyphs. The PlayerBoldFont shortcut also calls this directly with a null event argument.
        /// </summary>
        private void ui_buttonCaptionBold_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is MenuItem)
                {
                    MenuItem tmp = sender as MenuItem;                    

                    if (tmp.IsChecked)
                    {
                        this.ui_textbolckCaption.FontWeight = this.ui_textbolckCaptionShadow.FontWeight = FontWeights.Bold;
                    }
                    else
                    {
                        this.ui_textbolckCaption.FontWeight = this.ui_textbolckCaptionShadow.FontWeight = FontWeights.Normal;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void ui_buttonRatio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is MenuItem)
                {
                    MenuItem tmp = sender as MenuItem;
                    // The menu Tag is parsed as a double; a non-numeric Tag throws and the catch
                    // ignores the click.
                    double ratioValue = Convert.ToDouble(tmp.Tag);

                    // 1, 0.75 and 0.5625 are exactly representable in binary, so == is reliable
                    // here. Each branch unchecks the other two items so only the clicked one stays
                    // checked; any other value changes nothing.
                    if (ratioValue == 1)
                    {
                        ui_menuitemRatioCommon.IsChecked = ui_menuitemRatioWide.IsChecked = false;
                    }
                    else if (ratioValue == 0.75)
                    {
                        ui_menuitemRatioDefault.IsChecked = ui_menuitemRatioWide.IsChecked = false;
                    }
                    else if (ratioValue == 0.5625)
                    {
                        ui_menuitemRatioDefault.IsChecked = ui_menuitemRatioCommon.IsChecked = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void ui_buttonScreenSize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is MenuItem)
                {
                    MenuItem tmp = sender as MenuItem;
                    // The Tag is one of "0.5", "1" or "Stretch". A null Tag throws and is
                    // swallowed by the catch.
                    string tag = tmp.Tag.ToString();

                    if (tmp.IsChecked)
                    {
                        // Half size has no radio button, so it sets rate 50 itself. "1" and
                        // "Stretch" go through the radio buttons, whose Checked handlers set the
                        // rate and sync the menu.
                        if (tag == "0.5")
                        {
                            ui_radiobuttonUniform.IsChecked = ui_radiobuttonStretch.IsChecked =
                                ui_menuitemScreenSizeNormal.IsChecked = ui_menuitemScreenSizeStretch.IsChecked = false;
                            CurrentRate = 50;
                            SetScreenSize();
                        }
                        else if (tag == "1")
                        {
                            ui_radiobuttonUniform.IsChecked = true;
                        }
                        else if (tag == "Stretch")
                        {
                            ui_radiobuttonStretch.IsChecked = true;
                        }
                    }
                    else
                    {
                        // The click unchecked an already-checked item; checking it again makes the
                        // menu behave like a radio group that cannot be emptied.
                        if (tag == "0.5")
                        {
                            ui_menuitemScreenSizeHalf.IsChecked = true;
                        }
                        else if (tag == "1")
                        {
                            ui_menuitemScreenSizeNormal.IsChecked = true;
                        }
                        else if (tag == "Stretch")
                        {
                            ui_menuitemScreenSizeStretch.IsChecked = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void ui_menuItemVolume_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is MenuItem)
                {
                    MenuItem tmp = sender as MenuItem;
                    string tag = tmp.Tag.ToString();
                    // Tag "P" raises and "N" lowers the volume by 0.1 from the slider's current
                    // value, compared case-insensitively.
                    if (tag.ToUpper() == "P")
                    {
                        PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_VOLUME_VALUE_CHANGED(ui_sliderVolume.Value + 0.1);
                    }
                    else if (tag.ToUpper() == "N")
                    {
                        PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_VOLUME_VALUE_CHANGED(ui_sliderVolume.Value - 0.1);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Dispatches shortcut commands by RoutedCommand.Name; commands that are not RoutedCommand
        /// are ignored, as are names not listed.
        /// </summary>
        private void PlayControllerCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string command = "";

            if (e.Command is RoutedCommand)
            {
                command = (e.Command as RoutedCommand).Name;
            }
            else
            {
                return;
            }

            LocalPlayerViewModel vm = PlayerMainViewModel.Instance.LocalPlayerVM;
            switch (command)
            {
                case "PlayControllerPlayPause":
                    // Each playback case checks the view model's state (playlist present, not
                    // loading, action allowed) before running the button's own command, so a
                    // shortcut cannot act where the button would be disabled.
                    if (vm.PlayControllerPanelVM.ExistPlayListItems &&
                        !vm.IsLoading && vm.IsPlayable)
                    {
                        ui_togglebuttonPlayPause.Command.Execute(null);
                    }
                    break;
                case "PlayerPrev":
                    if (vm.PlayControllerPanelVM.ExistPlayListItems && vm.IsPrevEnabled &&
                         !vm.IsLoading && !vm.IsOtherDeviceRequest)
                    {
                        ui_buttonPrev.Command.Execute(null);
                    }
                    break;
                case "PlayerNext":
                    if (vm.PlayControllerPanelVM.ExistPlayListItems && vm.IsNextEnabled &&
                         !vm.IsLoading && !vm.IsOtherDeviceRequest)
                    {
                        ui_buttonNext.Command.Execute(null);
                    }
                    break;
                case "PlayControllerStop":
                    if (vm.PlayControllerPanelVM.ExistPlayListItems
                        && vm.PlayControllerPanelVM.PlayState != AllShare.Media.Player.PlayerState.STOPPED)
                    {
                        ui_buttonStop.Command.Execute(null);
                    }
                    break;
                case "PlayControllerSeekBack":
                    if (!vm.IsLoading)
                    {
                        // The 5 is passed as the command parameter to the shared seek commands.
                        AllShareCommandBindings.Instance.cb_CMD_MovePositionBackward.Command.Execute(5);
                    }
                    break;
                case "PlayControllerSeekForward":
                    if (!vm.IsLoading)
                    {
                        AllShareCommandBindings.Instance.cb_CMD_MovePositionForward.Command.Execute(5);
                    }
                    break;
                case "PlayerVolumeUp":
                    PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_VOLUME_VALUE_CHANGED(ui_sliderVolume.Value + 0.1);
                    break;
                case "PlayerVolumeDown":
                    PlayerMainViewModel.Instance.PlayControllerVM.PlayControllerPanelVM.COMMAND_VOLUME_VALUE_CHANGED(ui_sliderVolume.Value - 0.1);
                    break;
                // Toggles through the button, the same path as the menu item, so
                // InitFullScreen/InitNormalScreen run from its Checked handlers.
                case "PlayerFullScreen":
                    if (IsFullScreen)
                    {
                        ui_buttonFullScreen.IsChecked = false;
                    }
                    else
                    {
                        ui_buttonFullScreen.IsChecked = true;
                    }
                    break;
                case "PlayerFullScreenExit":
                    ui_buttonFullScreen.IsChecked = false;
                    break;
                // Subtitle shortcuts apply only to video. Setting IsChecked raises no Click, so
                // the bold handler is called directly after flipping the item.
                case "PlayerBoldFont":
                    if (vm.CurrentItemMediaType == MediaType.VIDEO)
                    {
                        this.ui_menuitemFontBold.IsChecked = !this.ui_menuitemFontBold.IsChecked;
                        this.ui_buttonCaptionBold_Click(this.ui_menuitemFontBold, null);
                    }
                    break;
                case "PlayerLargerFont":
                    if (vm.CurrentItemMediaType == MediaType.VIDEO)
                    {
                        this.ui_menuitemFontLarger.Command.Execute(null);
                    }
                    break;
                case "PlayerSmallerFont":
                    if (vm.CurrentItemMediaType == MediaType.VIDEO)
                    {
                        this.ui_menuitemFontSmaller.Command.Execute(null);
                    }
                    break;
                case "PlayerSyncFaster":
                    if (vm.CurrentItemMediaType == MediaType.VIDEO)
                    {
                        this.ui_menuitemSyncFaster.Command.Execute(null);
                    }
                    break;
                case "PlayerSyncSlower":
                    if (vm.CurrentItemMediaType == MediaType.VIDEO)
                    {
                        this.ui_menuitemSyncSlower.Command.Execute(null);
                    }
                    break;
                case "PlayerSyncDefault":
                    if (vm.CurrentItemMediaType == MediaType.VIDEO)
                    {
                        this.ui_menuitemSyncDefault.Command.Execute(null);
                    }
                    break;

            }
        }

        /// <summary>
        /// Playback pauses while the context menu is open and resumes when it closes, through the
        /// shared pause/resume commands.
        /// </summary>
        private void ContextMenu_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            AllShareCommandBindings.Instance.cb_CMD_ResumeByContextMenu.Command.Execute(null);
        }

        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            AllShareCommandBindings.Instance.cb_CMD_PauseByContenxtMenu.Command.Execute(null);

            // Finds the menu item tagged "Volume" and enables its two subitems by slider value. At
            // exactly 1 Items[0] is disabled, at exactly 0 Items[1] is disabled, and otherwise
            // both are enabled.
            foreach (Control control in ui_panelLayoutRoot.ContextMenu.Items)
            {
                if (control is MenuItem && control.Tag != null && control.Tag.ToString() == "Volume")
                {
                    if (ui_sliderVolume.Value == 1)
                    {
                        (((control as MenuItem).Items[0]) as MenuItem).IsEnabled = false;
                        (((control as MenuItem).Items[1]) as MenuItem).IsEnabled = true;
                    }
                    else if (ui_sliderVolume.Value == 0)
                    {
                        (((control as MenuItem).Items[0]) as MenuItem).IsEnabled = true;
                        (((control as MenuItem).Items[1]) as MenuItem).IsEnabled = false;
                    }
                    else
                    {
                        (((control as MenuItem).Items[0]) as MenuItem).IsEnabled = true;
                        (((control as MenuItem).Items[1]) as MenuItem).IsEnabled = true;
                    }

                    // Only the first "Volume" item is updated.
                    break;
                }
            }
        }
        #endregion       
         
        #region ImageControl

        /// <summary>
        /// Uniform stretch with NaN (auto) width/height and zero margin lets the image scale into
        /// the panel; nothing changes when Stretch is already Uniform.
        /// </summary>
        private void SetImageFitToScreen()
        {
            if (ui_imageElement.Stretch != Stretch.Uniform)
            {
                ui_imageElement.Stretch = Stretch.Uniform;
                ui_imageElement.Width = double.NaN;
                ui_imageElement.Height = double.NaN;
                ui_imageElement.Margin = new Thickness();
            }
        }

        /// <summary>
        /// Applies CurrentRate to the current media. Video uses the shared size commands; images
        /// are resized locally. Other media types and a null item are left untouched.
        /// </summary>
        private void SetScreenSize()
        {
            MediaElementModel SelectedItem = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.CurrentMedia;
            
            if (SelectedItem == null)
            {
                return;
            }
            if (SelectedItem.MediaElementType == MediaType.VIDEO)
            {
                if (CurrentRate == 0)
                {
                    AllShareCommandBindings.Instance.cb_CMD_FitToScreenSize.Command.Execute(null);
                }
                else if (CurrentRate == 50)
                {
                    AllShareCommandBindings.Instance.cb_CMD_AdjustScreenToHalfSize.Command.Execute(null);
                }
                else if (CurrentRate == 100)
                {
                    AllShareCommandBindings.Instance.cb_CMD_AdjustScreenToNormalSize.Command.Execute(null);
                }
            }
            else if (SelectedItem.MediaElementType == MediaType.IMAGE)
            {
                // In fit mode the resize handler is detached, since Uniform stretch follows the
                // panel by itself.
                if (CurrentRate == 0)
                {
                    this.SetImageFitToScreen();
                    this.SetSizeChangedEvent(false);                    
                }
                else
                {
                    if (CurrentRate == 50)
                    {
                        // At 50 or 100 the image gets an explicit size, so Fill just fills that
                        // size. The resize handler is attached only when SetImageSize succeeds.
                        ui_imageElement.Stretch = Stretch.Fill;
                    }
                    else if (CurrentRate == 100)
                    {
                        ui_imageElement.Stretch = Stretch.Fill;
                    }

                    // A null DataContext means no image is bound yet, so sizing is skipped.
                    if (ui_imageElement.DataContext != null)
                    {
                        if (SetImageSize(PlayerMainViewModel.Instance.LocalPlayerVM.CurrentItemImageWidth, PlayerMainViewModel.Instance.LocalPlayerVM.CurrentItemImageHeight))
                        {
                            SetSizeChangedEvent(true);
                        }
                    }                 
                }

                // 이미지 맵 체크
                this.CheckImageMap();
            }           
        }

        /// <summary>
        /// Wrapper over CurrentRateProperty; setting it does not apply the size by itself, and
        /// callers follow it with SetScreenSize.
        /// </summary>
        public int CurrentRate
        {
            get { return (int)GetValue(CurrentRateProperty); }
            set
            {
                SetValue(CurrentRateProperty, value);
            }
        }
      
        /// <summary>
        /// Idempotent attach/detach of the image-panel resize handler, guarded by
        /// IsEnabledSizeChanged.
        /// </summary>
        public void SetSizeChangedEvent(bool IsEnabled)
        {
            if (IsEnabled && !this.IsEnabledSizeChanged)
            {
                this.ui_panelImageMap.SizeChanged += new SizeChangedEventHandler(ui_panelImageMap_SizeChanged);
                this.IsEnabledSizeChanged = true;
            }
            else if (!IsEnabled && this.IsEnabledSizeChanged)
            {
                this.ui_panelImageMap.SizeChanged -= new SizeChangedEventHandler(ui_panelImageMap_SizeChanged);
                this.IsEnabledSizeChanged = false;
            }
        }

        /// <summary>
        /// Gives the image an explicit scaled size and a margin, and returns false when the
        /// dimensions are unknown (NaN), falling back to fit mode.
        /// </summary>
        private bool SetImageSize(double ImageWidth, double ImageHeigh)
        {
            if ((double.IsNaN(ImageWidth)) || (double.IsNaN(ImageHeigh)))
            {
                this.SetImageFitToScreen();
                this.SetSizeChangedEvent(false);
                return false;
            }

            // Example: a 1600x1200 image at rate 50 becomes 800x600.
            ui_imageElement.Width = ImageWidth * this.CurrentRate / 100;
            ui_imageElement.Height = ImageHeigh * this.CurrentRate / 100;

            double HoriMargin1 = 0;
            double HoriMargin2 = ui_panelImageMap.ActualWidth - ui_imageElement.Width;
            double VertMargin1 = 0;
            double VertMargin2 = ui_panelImageMap.ActualHeight - ui_imageElement.Height;

            // On an axis that fits, both margins are half the leftover space; in a 1000x700 panel
            // the 800x600 image gets (100,50,100,50). On an axis that overflows, the first margin
            // is 0 and the second is negative (1600 wide at 100 gives right -600), so the image
            // starts at the top-left.
            if (ui_panelImageMap.ActualWidth - ui_imageElement.Width >= 0)
            {
                HoriMargin1 = HoriMargin2 = (ui_panelImageMap.ActualWidth - ui_imageElement.Width) / 2;
            }
            if (ui_panelImageMap.ActualHeight - ui_imageElement.Height >= 0)
            {
                VertMargin1 = VertMargin2 = (ui_panelImageMap.ActualHeight - ui_imageElement.Height) / 2;
            }

            ui_imageElement.Margin = new Thickness(HoriMargin1, VertMargin1, HoriMargin2, VertMargin2);
            return true;
        }

        /// <summary>
        /// The navigator is needed only when a fixed rate is active, the view is not full screen,
        /// and the image exceeds the panel in width or height.
        /// </summary>
        private bool CheckNeedImageMap()
        {
            if (CurrentRate == 0)
            {
                return false;
            }
            if (this.IsFullScreen)
            {
                return false;
            }
            if (ui_imageElement.Width <= ui_panelImageMap.ActualWidth && ui_imageElement.Height <= ui_panelImageMap.ActualHeight)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the navigator once. It gives up while the image width or height is NaN, which is
        /// the case in fit mode.
        /// </summary>
        private void SetImageMap()
        {
            if (ImageMap == null)
            {
                {
                    double MovableWidth = ui_imageElement.Width;
                    if ((double.IsNaN(MovableWidth)) || (double.IsNaN(ui_imageElement.Height)))
                    {
                        return;
                    }

                    // Dragging is enabled together with the navigator, and ResetImageHandle
                    // removes it when the map is hidden or removed.
                    this.SetImageHandle();
                    ImageMap = new ImageNavigator(
                        ui_imageElement.Width, ui_imageElement.Height,
                        ui_panelImageMap.ActualWidth, ui_panelImageMap.ActualHeight,                        
                        ui_imageElement.Source,
                        ui_imageElement.Margin);
                    ui_panelImageMap.Children.Add(ImageMap);
                    ImageMap.marginChanged += new MarginChangedEventHandler(ImageMap_marginChanged);
                    ImageMap.navigatorClose += new RoutedEventHandler(ImageMap_navigatorClose);
                    // The navigator follows CurrentRate through a binding instead of being updated
                    // by hand.
                    ImageMap.SetBinding(ImageNavigator.RateProperty, new Binding("CurrentRate") { Source = this });
                }
            }
        }

        /// <summary>
        /// Creates, shows and refreshes, or hides the navigator to match CheckNeedImageMap, and
        /// returns whether it is needed. A hidden navigator is reused later.
        /// </summary>
        private bool CheckImageMap()
        {
            bool IsNeed = CheckNeedImageMap();

            if (ImageMap == null)
            {
                if (IsNeed)
                {
                    SetImageMap();
                }
            }
            else
            {
                if (IsNeed)
                {
                    if (ImageMap.Visibility == Visibility.Hidden)
                    {
                        this.SetImageHandle();
                        ImageMap.Visibility = Visibility.Visible;
                        // Repositions a re-shown map, since the panel may have resized while it
                        // was hidden.
                        SetImageMapPosition();
                    }
                    this.RefreschImageMap();                    
                }
                else
                {
                    if (!IsNeed && ImageMap.Visibility == Visibility.Visible)
                    {
                        this.ResetImageHandle();
                        ImageMap.Visibility = Visibility.Hidden;
                    }
                }
            }

            return IsNeed;
        }

        /// <summary>
        /// Removes the cursor and drag handlers added by SetImageHandle. The two calls must stay
        /// paired or handlers stack up.
        /// </summary>
        private void ResetImageHandle()
        {
            ui_imageElement.Cursor = null;
            ui_imageElement.MouseDown -= new MouseButtonEventHandler(ui_imageElement_MouseDown);
            ui_imageElement.MouseMove -= new MouseEventHandler(ui_imageElement_MouseMove);
            ui_imageElement.MouseUp -= new MouseButtonEventHandler(ui_imageElement_MouseUp);
        }

        private void SetImageHandle()
        {
            ui_imageElement.Cursor = HandCursor;
            ui_imageElement.MouseDown += new MouseButtonEventHandler(ui_imageElement_MouseDown);
            ui_imageElement.MouseMove += new MouseEventHandler(ui_imageElement_MouseMove);
            ui_imageElement.MouseUp += new MouseButtonEventHandler(ui_imageElement_MouseUp);
        }

        /// <summary>
        /// Passes the current image size and margin to the navigator so its viewport matches.
        /// </summary>
        private void RefreschImageMap()
        {
            ImageMap.NaviReFresh(ui_imageElement.Width, ui_imageElement.Height, ui_imageElement.Margin);
        }

        /// <summary>
        /// Mouse capture keeps move and up events coming to the image even when the pointer leaves
        /// it during a drag.
        /// </summary>
        private void ui_imageElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragPoint = e.GetPosition(ui_panelImageMap);

            e.MouseDevice.Capture(ui_imageElement);
            ui_imageElement.Cursor = GripCursor;
        }

        /// <summary>
        /// Moves only while this image holds capture with the left button down.
        /// </summary>
        private void ui_imageElement_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.MouseDevice.Captured == ui_imageElement && e.LeftButton == MouseButtonState.Pressed)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    Point OrigineDragPoint = DragPoint;

                    DragPoint = e.GetPosition(ui_panelImageMap);

                    // Adding the delta to left/top and subtracting it from right/bottom shifts the
                    // image without resizing it. Example: a 30 px drag right turns (0,0,-600,0)
                    // into (30,0,-630,0). SetCheckMargin then clamps it back to (0,0,-600,0),
                    // because the left edge would leave a gap.
                    double moveX = DragPoint.X - OrigineDragPoint.X;
                    double moveY = DragPoint.Y - OrigineDragPoint.Y;

                    double newLeft = ui_imageElement.Margin.Left + moveX;
                    double newRight = ui_imageElement.Margin.Right - moveX;
                    double newTop = ui_imageElement.Margin.Top + moveY;
                    double newBottom = ui_imageElement.Margin.Bottom - moveY;

                    this.SetCheckMargin(newLeft, newTop, newRight, newBottom);
                }));
            }
        }

        /// <summary>
        /// Ends the drag: capture is released, the hand cursor returns, and DragPoint is reset.
        /// </summary>
        private void ui_imageElement_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.MouseDevice.Capture(null);
            ui_imageElement.Cursor = HandCursor;
            DragPoint = new Point();
        }

        /// <summary>
        /// Adding half of each size change to all four margins keeps the image centred relative to
        /// the resized panel. Example: growing 200 px wider adds 100 to left and right.
        /// </summary>
        private void ui_panelImageMap_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double horiOffset = (e.NewSize.Width - e.PreviousSize.Width) / 2;
            double vertOffset = (e.NewSize.Height - e.PreviousSize.Height) / 2;

            double newLeft = ui_imageElement.Margin.Left + horiOffset;
            double newTop = ui_imageElement.Margin.Top + vertOffset;
            double newRight = ui_imageElement.Margin.Right + horiOffset;
            double newBottom = ui_imageElement.Margin.Bottom + vertOffset;

            // A resize can make an image overflow, so the navigator may be created here. An
            // existing one is shifted with the panel instead.
            if (ImageMap == null)
            {
                if (CheckNeedImageMap())
                {
                    SetImageMap();
                }
            }
            else
            {
                SetImageMapMargin(e.PreviousSize.Width, e.PreviousSize.Height, e.NewSize.Width, e.NewSize.Height);
            }        

            this.SetCheckMargin(newLeft, newTop, newRight, newBottom);
        }

        /// <summary>
        /// Shifts the navigator by half the size change unless it sits on the left or top edge,
        /// then clamps it inside the panel. Right/bottom margins are set so that margins plus
        /// navigator size equal the panel size. Example: 1000 px panel, 200 px map at left 500;
        /// widening by 100 moves it to 550, capped at the new width minus 200.
        /// </summary>
        private void SetImageMapMargin(double originWidth, double originHeight, double newWidth, double newHeight)
        {
            double horizontalOffset = newWidth - originWidth;
            double verticalOffset = newHeight - originHeight;
            double newLeft = ImageMap.Margin.Left == 0 ? ImageMap.Margin.Left : ImageMap.Margin.Left + (horizontalOffset / 2);
            if (newLeft <= 0)
            {
                newLeft = 0;
            }
            else if (newLeft >= ui_panelImageMap.ActualWidth - ImageMap.ActualWidth)
            {
                newLeft = ui_panelImageMap.ActualWidth - ImageMap.ActualWidth;
            }

            double newTop = ImageMap.Margin.Top == 0 ? ImageMap.Margin.Top : ImageMap.Margin.Top + (verticalOffset / 2);
            if (newTop <= 0)
            {
                newTop = 0;
            }
            else if (newTop >= ui_panelImageMap.ActualHeight - ImageMap.ActualHeight)
            {
                newTop = ui_panelImageMap.ActualHeight - ImageMap.ActualHeight;
            }

            ImageMap.Margin = new Thickness(newLeft, newTop,
                ui_panelImageMap.ActualWidth - newLeft - ImageMap.ActualWidth, ui_panelImageMap.ActualHeight - newTop - ImageMap.ActualHeight);
        }

        private void SetImageMapPosition()
        {
            // Rebuilds the panel size the navigator last saw from its margins plus its size, so a
            // map re-shown after a resize is moved as if it had been visible during it.
            double originWidth = ImageMap.Margin.Left + ImageMap.Width + ImageMap.Margin.Right;
            double originHeight = ImageMap.Margin.Top + ImageMap.Height + ImageMap.Margin.Bottom;

            SetImageMapMargin(originWidth, originHeight, ui_panelImageMap.ActualWidth, ui_panelImageMap.ActualHeight);

            // Then sends the navigator the image's current margin and the panel size.
            ImageMap.NaviViewerSizeChanged(ui_imageElement.Margin, ui_panelImageMap.ActualWidth, ui_panelImageMap.ActualHeight);
        }

        /// <summary>
        /// Closing the navigator also returns the view to fit mode through RemoveImageMap(true).
        /// </summary>
        void ImageMap_navigatorClose(object sender, RoutedEventArgs e)
        {
            this.RemoveImageMap(true);
        }

        /// <summary>
        /// Detaches the navigator, its events and the drag handlers, and nulls the field so the
        /// next SetImageMap builds a new one. IsChangeRate false keeps the current rate, as on item
        /// change.
        /// </summary>
        private void RemoveImageMap(bool IsChangeRate)
        {
            if (ImageMap != null)
            {
                ui_panelImageMap.Children.Remove(ImageMap);
                ImageMap.marginChanged -= new MarginChangedEventHandler(ImageMap_marginChanged);
                ImageMap.navigatorClose -= new RoutedEventHandler(ImageMap_navigatorClose);
                this.ResetImageHandle();
                ImageMap = null;
            }
            if (IsChangeRate)
            {
                ui_radiobuttonStretch.IsChecked = true;
            }
        }

        /// <summary>
        /// The navigator reports a moved viewport as a new image margin, which goes through the
        /// same clamping as a drag.
        /// </summary>
        void ImageMap_marginChanged(object sender, MarginChangedEventArgs args)
        {
            Thickness MovedMargin = args.margin;
            this.SetCheckMargin(MovedMargin.Left, MovedMargin.Top, MovedMargin.Right, MovedMargin.Bottom);
        }

        /// <summary>
        /// Final step for every image move or resize. When no navigator is needed the image is
        /// centred on both axes. Otherwise each axis that fits is centred, and each overflowing
        /// axis is clamped so neither edge shows a gap inside the panel.
        /// </summary>
        private void SetCheckMargin(double newLeft, double newTop, double newRight, double newBottom)
        {
            if (!CheckImageMap())
            {
                ui_imageElement.Margin = new Thickness((ui_panelImageMap.ActualWidth - ui_imageElement.Width) / 2,
                    (ui_panelImageMap.ActualHeight - ui_imageElement.Height) / 2,
                    (ui_panelImageMap.ActualWidth - ui_imageElement.Width) / 2,
                    (ui_panelImageMap.ActualHeight - ui_imageElement.Height) / 2);
            }
            else
            {
                if (ui_imageElement.Width <= ui_panelImageMap.ActualWidth) { newLeft = newRight = (ui_panelImageMap.ActualWidth - ui_imageElement.Width) / 2; }
                if (ui_imageElement.Height <= ui_panelImageMap.ActualHeight) { newTop = newBottom = (ui_panelImageMap.ActualHeight - ui_imageElement.ActualHeight) / 2; }

                Thickness FinalMargin = new Thickness(newLeft, newTop, newRight, newBottom);

                // Example in a 1000 px panel with a 1600 px image: a margin of left 40, right -640
                // becomes left 0, right -600. A margin of left -700, right 100 becomes right 0,
                // left -600.
                if (FinalMargin.Left >= 0 && FinalMargin.Right < 0)
                {
                    FinalMargin.Left = 0;
                    FinalMargin.Right = ui_panelImageMap.ActualWidth - ui_imageElement.Width;
                }
                if (FinalMargin.Right >= 0 && FinalMargin.Left < 0)
                {
                    FinalMargin.Right = 0;
                    FinalMargin.Left = ui_panelImageMap.ActualWidth - ui_imageElement.Width;
                }

                if (FinalMargin.Top >= 0 && FinalMargin.Bottom < 0)
                {
                    FinalMargin.Top = 0;
                    FinalMargin.Bottom = ui_panelImageMap.ActualHeight - ui_imageElement.Height;
                }
                if (FinalMargin.Bottom >= 0 && FinalMargin.Top < 0)
                {
                    FinalMargin.Bottom = 0;
                    FinalMargin.Top = ui_panelImageMap.ActualHeight - ui_imageElement.Height;
                }

                // Assigning only on change avoids an extra layout pass when the margin is already
                // correct.
                if (ui_imageElement.Margin != FinalMargin) { ui_imageElement.Margin = FinalMargin; }
            }

            // The navigator is informed after every change, so its viewport follows drags and
            // resizes.
            if (ImageMap != null)
            {
                ImageMap.NaviViewerSizeChanged(ui_imageElement.Margin, ui_panelImageMap.ActualWidth, ui_panelImageMap.ActualHeight);
            }
        }
        #endregion

        /// <summary>
        /// Hovering the chapter strip swaps the hide animation for the show animation, and leaving
        /// reverses it.
        /// </summary>
        private void ui_panelChapterMotion_MouseEnter(object sender, MouseEventArgs e)
        {
            if (storyboardHideChapter != null && storyboardShowChapter != null)
            {
                storyboardHideChapter.Stop();
                storyboardShowChapter.Begin();
            }
        }

        private void ui_panelChapterMotion_MouseLeave(object sender, MouseEventArgs e)
        {
            if (storyboardHideChapter != null && storyboardShowChapter != null)
            {
                storyboardShowChapter.Stop();
                storyboardHideChapter.Begin();
            }
        }

        #region Animation
        /// <summary>
        /// Reset for a newly loaded item. It clears the view model's change flag, replays the
        /// file-info storyboard (info reveals stay off until it completes), closes the context
        /// menu, and removes any navigator without changing the rate.
        /// </summary>
        private void ui_togglebuttonItemChange_Checked(object sender, RoutedEventArgs e)
        {
            PlayerMainViewModel.Instance.LocalPlayerVM.IsItemChanged = false;
            IsShowInfo = false;

            if (ui_contextMenuPlayer.IsOpen)
            {
                ui_contextMenuPlayer.IsOpen = false;
            }

            if (storyboardFileInfo != null)
            {
                storyboardFileInfo.Begin();
            }

            this.RemoveImageMap(false);
            this.SetSizeChangedEvent(false);

            // Removes the size cap that an earlier audio item may have set.
            if (ui_imageElement.MaxWidth != double.PositiveInfinity)
            {
                ui_imageElement.MaxWidth = double.PositiveInfinity;
                ui_imageElement.MaxHeight = double.PositiveInfinity;
            }

            MediaElementModel SelectedItem = PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.CurrentMedia;
            if (SelectedItem == null)
            {
                return;
            }

            if (SelectedItem.MediaElementType == MediaType.IMAGE)
            {
                this.SetScreenSize();
            }
            else if (SelectedItem.MediaElementType == MediaType.AUDIO)
            {
                // Audio art is fitted but capped at its own pixel size, or at 250x250 when there
                // is no image.
                this.SetImageFitToScreen();
                if (PlayerMainViewModel.Instance.LocalPlayerVM.CurrentItemImage != null)
                {
                    ui_imageElement.MaxWidth = PlayerMainViewModel.Instance.LocalPlayerVM.CurrentItemImageWidth;
                    ui_imageElement.MaxHeight = PlayerMainViewModel.Instance.LocalPlayerVM.CurrentItemImageHeight;
                }
                else
                {
                    ui_imageElement.MaxWidth = 250;
                    ui_imageElement.MaxHeight = 250;
                }
            }
            else if (SelectedItem.MediaElementType == MediaType.VIDEO)
            {
                this.SetScreenSize();
            }
        }        

        /// <summary>
        /// Runs when the current item's image dimensions change; nothing happens while either
        /// dimension is NaN.
        /// </summary>
        private void ui_togglebuttonImageChange_Checked(object sender, RoutedEventArgs e)
        {
            PlayerMainViewModel.Instance.LocalPlayerVM.IsImageChanged = false;
            if (double.IsNaN(PlayerMainViewModel.Instance.LocalPlayerVM.CurrentItemImageWidth) ||
                double.IsNaN(PlayerMainViewModel.Instance.LocalPlayerVM.CurrentItemImageHeight))
            {
                return;
            }

            // Reapplies the size only when the element differs from what CurrentRate implies.
            // Example: rate 50 and a 1600 px wide image expect Fill stretch and width 800; any
            // mismatch calls SetScreenSize.
            if (this.CurrentRate == 0)
            {
                if (ui_imageElement.Stretch != Stretch.Uniform)
                {
                    this.SetScreenSize();
                }
            }
            else if (this.CurrentRate == 50 || this.CurrentRate == 100)
            {
                if (ui_imageElement.Stretch != Stretch.Fill ||
                    ui_imageElement.Width != PlayerMainViewModel.Instance.LocalPlayerVM.CurrentItemImageWidth * this.CurrentRate / 100 ||
                    ui_imageElement.Height != PlayerMainViewModel.Instance.LocalPlayerVM.CurrentItemImageHeight * this.CurrentRate / 100)
                {
                    this.SetScreenSize();

                }
            }
        }
        #endregion

        /// <summary>
        /// Puts menus and radio buttons into Stretch, sets rate 0, and runs the shared fit command.
        /// </summary>
        private void SetToDefaultScreen()
        {
            ui_menuitemScreenSizeStretch.IsChecked = true;
            ui_menuitemScreenSizeHalf.IsChecked = ui_menuitemScreenSizeNormal.IsChecked = false;
            ui_radiobuttonStretch.IsChecked = true;
            ui_radiobuttonUniform.IsChecked = false;

            this.CurrentRate = 0;
            AllShareCommandBindings.Instance.cb_CMD_FitToScreenSize.Command.Execute(null);
        }

        #region VideoControl

        /// <summary>
        /// When the local player is selected, the stored screen ratio is reapplied to the video
        /// view on each resize, cast to int.
        /// </summary>
        private void ui_VideoView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (PlayerMainModel.Instance.SelectedPlayer.IsLocalPlayer)
            {
                int ratioValue = (int)PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.LocalPlayerValues.ScreenRatio;
                ui_VideoView.UpdateRatio(ratioValue);
            }
        }
        #endregion

        /// <summary>
        /// Moves to the chosen chapter and then clears the selection, so picking the same chapter
        /// again raises SelectionChanged. The null check skips the event raised by that clearing.
        /// </summary>
        private void ui_listboxChapter_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (ui_listboxChapter.SelectedItem != null)
            {
                AllShareCommands.CMD_MoveToSelectedChapter.Execute(ui_listboxChapter.SelectedValue, null);
                ui_listboxChapter.SelectedItem = null;
            }
        }

        #region SliderBuffer Event
        /// <summary>
        /// IsSliderDragStarted marks a timeline drag in progress.
        /// </summary>
        private void ui_sliderTimeline_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            PlayerMainViewModel.Instance.LocalPlayerVM.PlayControllerPanelVM.IsSliderDragStarted = true;
        }

        private void ui_sliderTimeline_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // On release, the slider's value is written to MediaPosition, so the seek happens once
            // at the end of the drag.
            PlayerMainViewModel.Instance.LocalPlayerVM.PlayControllerPanelVM.IsSliderDragStarted = false;
            PlayerMainViewModel.Instance.LocalPlayerVM.PlayControllerPanelVM.MediaPosition = ui_sliderTimeline.Value;
        }
        #endregion SliderBuffer Event
    }
}
