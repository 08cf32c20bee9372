/*
 * Turns a grid into an invisible resize frame whose eight transparent thumbs, on the edges and
 * corners, move and size a native window when dragged. When the control loads, it chooses the
 * window it controls: either the application main window or the nearest window found up the visual
 * tree. It then reads that window's DPI factor into MainScale, builds the thumbs and defaults the
 * target to its parent. Each drag delta is routed by the thumb's Direction tag to edge methods
 * that convert DIP values to device pixels and call MoveWindow, keeping the opposite edge in
 * place. Rotation detection compares the screen's working-area width with its height, and the size
 * routines re-apply the window's minimum size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using UI.Dialogs;
using System.Windows.Interop;

namespace UI.Controls
{
    /// <summary>
    /// Orientation reported by CalRotate: Rotate90 when the current screen's working area is taller
    /// than it is wide, Rotate0 otherwise.
    /// </summary>
    public enum ScreenRotationDirect
    {
        Rotate0,
        Rotate90,
    }

    /// <summary>
    /// Resize Control
    /// </summary>
    public class ResizeControlBox : Grid
    {
        
        #region enum
        /// <summary>
        /// The Loaded loop casts the numbers 1 to 8 into this enum, so member order matters: NONE
        /// (0) never gets a thumb, and East must stay at value 4 because the IsCanEastSideResize
        /// check compares against that number.
        /// </summary>
        private enum Direction : byte
        {
            NONE,
            North,
            South,
            West,
            East,
            NorthWest,
            NorthEast,
            SouthWest,
            SouthEast
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Element whose size the thumbs manage; when it is left unset, the Loaded handler falls
        /// back to this control's parent.
        /// </summary>
        public static readonly DependencyProperty ResizeTargetUIElementProperty =
            DependencyProperty.Register("ResizeTargetUIElement", typeof(FrameworkElement), typeof(ResizeControlBox),
                new PropertyMetadata(OnResizeTargetUIElementChanged));

        /// <summary>
        /// Drag handling only moves anything when this is true; it is switched on automatically
        /// when the target's type derives directly from Window.
        /// </summary>
        public static readonly DependencyProperty IsWindowControlProperty =
            DependencyProperty.Register("IsWindowControl", typeof(bool), typeof(ResizeControlBox), new PropertyMetadata(false));

        /// <summary>
        /// Together with IsWindowControl, chooses between the application main window (false) and
        /// the nearest Window above this control in the visual tree (true).
        /// </summary>
        public static readonly DependencyProperty IsFindWindowProperty =
            DependencyProperty.Register("IsFindWindow", typeof(bool), typeof(ResizeControlBox), new PropertyMetadata(false));
        /// <summary>
        /// When false, the East thumb is not added at all, so the right edge offers neither a
        /// resize cursor nor a drag.
        /// </summary>
        public static readonly DependencyProperty IsCanEastSideResizeProperty =
            DependencyProperty.Register("IsCanEastSideResize", typeof(bool), typeof(ResizeControlBox), new PropertyMetadata(true));
        /// <summary>
        /// When false, the SouthEast thumb is still placed and shows its cursor, but its drag
        /// handler is detached, so dragging it does nothing.
        /// </summary>
        public static readonly DependencyProperty IsCanSouthEastSideResizeProperty =
           DependencyProperty.Register("IsCanSouthEastSideResize", typeof(bool), typeof(ResizeControlBox), new PropertyMetadata(true));

        /// <summary>
        /// Only the direct base type is compared: a PopupWindow instance, which derives straight
        /// from Window, turns IsWindowControl on, while a plain Window or a class two levels below
        /// Window does not.
        /// </summary>
        private static void OnResizeTargetUIElementChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ResizeControlBox rb = o as ResizeControlBox;
            if (rb != null)
            {
                //리사이징 대상으로 지정된 엘리먼트의 부모가 윈도우인지 확인
                if (e.NewValue.GetType().BaseType.Equals(typeof(Window)))
                {
                    rb.IsWindowControl = true;
                }

                rb.ResizeTargetUIElement = (FrameworkElement)e.NewValue;
            }
        }
        public FrameworkElement ResizeTargetUIElement
        {
            get { return (FrameworkElement)GetValue(ResizeTargetUIElementProperty); }
            set { SetValue(ResizeTargetUIElementProperty, value); }
        }
        public bool IsWindowControl
        {
            get { return (bool)GetValue(IsWindowControlProperty); }
            set { SetValue(IsWindowControlProperty, value); }
        }
        public bool IsFindWindow
        {
            get { return (bool)GetValue(IsFindWindowProperty); }
            set { SetValue(IsFindWindowProperty, value); }
        }
        public bool IsCanEastSideResize
        {
            get { return (bool)GetValue(IsCanEastSideResizeProperty); }
            set { SetValue(IsCanEastSideResizeProperty, value); }
        }
        public bool IsCanSouthEastSideResize
        {
            get { return (bool)GetValue(IsCanSouthEastSideResizeProperty); }
            set { SetValue(IsCanSouthEastSideResizeProperty, value); }
        }

        /// <summary>
        /// Window that drags act on; set in Loaded, and null when IsWindowControl is false or
        /// FindWindow finds none.
        /// </summary>
        public Window ControlWindow { get; set; }
        /// <summary>
        /// Value from DPIFunctions.GetScale, equal to 1 divided by device pixels per DIP, so
        /// dividing a DIP length by it gives device pixels; at 144 DPI it is about 0.667, and a
        /// Left of 100 becomes 150 pixels.
        /// </summary>
        private double MainScale { get; set; }

        #endregion

        #region Screen Rotation Event
        /// <summary>
        /// Last orientation seen by timer_Tick, kept so that ScreenRotationDirectChanged is raised
        /// only when the orientation actually changes.
        /// </summary>
        private ScreenRotationDirect currentScreenRotation;
        private event Action<ScreenRotationDirect> ScreenRotationDirectChanged;
        #endregion

        /// <summary>
        /// Native handle that MoveWindow and GetWindowRect act on; it stays zero until Loaded
        /// resolves a window.
        /// </summary>
        private IntPtr hWindow = IntPtr.Zero;
        public ResizeControlBox()
        {
            // The thumbs are built on Loaded, not in the constructor, because properties set in
            // XAML and the visual tree that FindWindow climbs are in place by then.
            this.Loaded += new RoutedEventHandler(ResizeControlBox_Loaded);
        }

        void ResizeControlBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsWindowControl && !IsFindWindow)
            {
                // The main window's handle is fetched only once, and later Loaded events keep the
                // first handle.
                if (this.hWindow == IntPtr.Zero)
                {
                        this.ControlWindow = Application.Current.MainWindow;
                        hWindow = new WindowInteropHelper(ControlWindow).Handle;
                }
            }
            else if (IsWindowControl && IsFindWindow)
            {
                // FindWindow depends on the visual tree, so a control that is not yet inside a
                // window gets null here and hWindow is cleared.
                this.ControlWindow = FindWindow();
                if (this.ControlWindow != null)
                {
                    hWindow = new WindowInteropHelper(ControlWindow).Handle;
                }
                else
                {
                    hWindow = IntPtr.Zero;
                }
            }
            // Taken from the controlled window when there is one, otherwise from this control;
            // GetScale returns 1 when the visual has no presentation source yet.
            MainScale = DPIFunctions.GetScale(ControlWindow != null ? (Visual)ControlWindow : this);
            Grid contentGrid = new Grid();
            this.Children.Add(contentGrid);

            for (byte I = 1; I < 9; I++)
            {
                Thumb thumb = new Thumb();
                thumb.Tag = (Direction)I;//엄지손가락을 8방향으로 붙여줍니다.
                // Opacity 0 with a Transparent background keeps each thumb invisible but still
                // hit-testable, so it catches the mouse and shows its resize cursor.
                thumb.Opacity = 0;
                thumb.Background = Brushes.Transparent;
                thumb.Focusable = false;
                thumb.DragDelta += new DragDeltaEventHandler(thumb_DragDelta);
                // A thumb given only one alignment stretches along the other axis, so edge thumbs
                // span a whole side, while corner thumbs, with both alignments set, sit in a
                // corner.
                switch ((Direction)I)
                {
                    case Direction.North:
                        thumb.VerticalAlignment = VerticalAlignment.Top;
                        thumb.Cursor = Cursors.SizeNS;
                        break;
                    case Direction.South:
                        thumb.VerticalAlignment = VerticalAlignment.Bottom;
                        thumb.Cursor = Cursors.SizeNS;
                        break;
                    case Direction.West:
                        thumb.HorizontalAlignment = HorizontalAlignment.Left;
                        thumb.Cursor = Cursors.SizeWE;
                        break;
                    case Direction.East:
                        thumb.HorizontalAlignment = HorizontalAlignment.Right;
                        thumb.Cursor = Cursors.SizeWE;
                        break;
                    case Direction.NorthWest:
                        thumb.HorizontalAlignment = HorizontalAlignment.Left;
                        thumb.VerticalAlignment = VerticalAlignment.Top;
                        thumb.Cursor = Cursors.SizeNWSE;
                        break;
                    case Direction.NorthEast:
                        thumb.HorizontalAlignment = HorizontalAlignment.Right;
                        thumb.VerticalAlignment = VerticalAlignment.Top;
                        thumb.Cursor = Cursors.SizeNESW;
                        break;
                    case Direction.SouthWest:
                        thumb.HorizontalAlignment = HorizontalAlignment.Left;
                        thumb.VerticalAlignment = VerticalAlignment.Bottom;
                        thumb.Cursor = Cursors.SizeNESW;
                        break;
                    case Direction.SouthEast:
                        thumb.HorizontalAlignment = HorizontalAlignment.Right;
                        thumb.VerticalAlignment = VerticalAlignment.Bottom;
                        thumb.Cursor = Cursors.SizeNWSE;
                        if (!IsCanSouthEastSideResize)
                        {
                            // Removing works with a new delegate instance because delegates with
                            // the same target and method compare equal.
                            thumb.DragDelta -= new DragDeltaEventHandler(thumb_DragDelta);
                        }
                        break;
                }

                if (IsCanEastSideResize)
                {
                    contentGrid.Children.Add(thumb);
                }
                else
                {
                    // Value 4 is Direction.East, so only the East thumb is dropped.
                    if (I != 4)
                        contentGrid.Children.Add(thumb);
                }
            }

            //온스크린 UI의 크기 조절이 목적이어서, 따로 지정하지 않으면 부모 컨테이너의 크기를 조절
            if (ResizeTargetUIElement == null)
            {
                // By default the control resizes whatever element it is placed in.
                ResizeTargetUIElement = (FrameworkElement)this.Parent;
            }

            //윈도우인 경우에 타겟 대상의 최소 사이즈를 윈도우 최소 사이즈에 맞춰줌
            if (ResizeTargetUIElement != null && IsWindowControl)
            {
                // Copying the window's minimums onto the target lets the edge methods clamp
                // against the target's MinWidth and MinHeight with the same limits the window has.
                ResizeTargetUIElement.MinHeight = ControlWindow.MinHeight;
                ResizeTargetUIElement.MinWidth = ControlWindow.MinWidth;
            }
        }
        /// <summary>
        /// On an orientation change, re-applies the window's minimum size through CalSize.
        /// </summary>
        private void ResizeControlBox_ScreenRotationDirectChanged(ScreenRotationDirect obj)
        {
            CalSize();
        }
        /// <summary>
        /// Polls CalRotate and raises ScreenRotationDirectChanged only on a transition; for
        /// example, Rotate0 to Rotate90 fires once, and repeated Rotate90 results fire nothing.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            ScreenRotationDirect sstatus = CalRotate();

            if (sstatus != currentScreenRotation)
            {
                currentScreenRotation = sstatus;

                if (ScreenRotationDirectChanged != null)
                {
                    ScreenRotationDirectChanged(sstatus);
                }
            }
        }
        /// <summary>
        /// Uses the Windows Forms screen that holds the window: a 1080×1920 working area gives
        /// Rotate90, while 1920×1080 or a square area gives Rotate0.
        /// </summary>
        private ScreenRotationDirect CalRotate()
        {
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this.ControlWindow).Handle);
            ScreenRotationDirect status = ScreenRotationDirect.Rotate0;

            if (screen.WorkingArea.Width < screen.WorkingArea.Height)
            {
                status = ScreenRotationDirect.Rotate90;
            }
            return status;
        }
        /// <summary>
        /// Converts the window's position and size from DIPs to device pixels, raises the width or
        /// height to its minimum when smaller, and applies the result with SetWindowPos; nothing is
        /// sent when both sizes already meet their minimums. Any exception is swallowed, so a
        /// failure just skips the adjustment.
        /// </summary>
        private void CalSize()
        {
            try
            {
                bool isStopRellocateSize = false;
                int left = Convert.ToInt32(ControlWindow.Left / MainScale);
                int top = Convert.ToInt32(ControlWindow.Top / MainScale);
                int actualWidth = Convert.ToInt32(ControlWindow.ActualWidth / MainScale);
                int actualHeight = Convert.ToInt32(ControlWindow.ActualHeight / MainScale);
                int MinWidth = Convert.ToInt32(ControlWindow.MinWidth / MainScale);
                int MinHeight = Convert.ToInt32(ControlWindow.MinHeight / MainScale);

                if (actualWidth < MinWidth)
                {
                    actualWidth = MinWidth;

                    IntPtr handle = new WindowInteropHelper(ControlWindow).Handle;
                    System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(handle);

                    if (left > 0)
                    {
                        // Keeps the widened window inside the working area: if left plus the
                        // minimum width passes the area's right edge, left is pulled back so the
                        // right edge lands on it. For example, with an area of 0 to 1920, left
                        // 1800 and MinWidth 300, left becomes 1620.
                        if (left + MinWidth > screen.WorkingArea.Location.X + screen.WorkingArea.Width) //윈도우 영역 검사
                        {
                            left = screen.WorkingArea.Location.X + screen.WorkingArea.Width - Convert.ToInt32(MinWidth);

                            if (left > 0)
                            {
                                left = (int)(left / MainScale);
                            }
                        }
                    }
                    else if (left < 0)
                    {
                        if (left != screen.WorkingArea.Location.X)
                        {
                            left = screen.WorkingArea.Location.X - (screen.WorkingArea.Location.X + Convert.ToInt32(MinWidth) + Math.Abs(Convert.ToInt32(screen.WorkingArea.Right)));

                            if (left > 0)
                            {
                                left = (int)(left / MainScale);
                            }
                        }
                    }

                    isStopRellocateSize = true;
                }
                if (actualHeight < MinHeight)
                {
                    actualHeight = MinHeight;

                    isStopRellocateSize = true;
                }
                if (isStopRellocateSize)
                {
                    // The handle comes from the HwndSource hosting this control; with flags 0,
                    // both the move and the size are applied and the window is placed at the top
                    // of the Z order.
                    Win32Wrap.SetWindowPos(((HwndSource)PresentationSource.FromVisual(this)).Handle, Win32Wrap.HWND_TOP, left, top, actualWidth, actualHeight, 0);
                    isStopRellocateSize = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Makes the same minimum-size check as CalSize, but in DIPs with no scaling. Instead of
        /// moving the window, it sets this control's Width and Height, queued on the dispatcher at
        /// Render priority, so they change after this call returns.
        /// </summary>
        private void CalSize1()
        {
            try
            {
                bool isStopRellocateSize = false;
                int left = Convert.ToInt32(ControlWindow.Left);
                int top = Convert.ToInt32(ControlWindow.Top);
                int actualWidth = Convert.ToInt32(ControlWindow.ActualWidth);
                int actualHeight = Convert.ToInt32(ControlWindow.ActualHeight);
                int MinWidth = Convert.ToInt32(ControlWindow.MinWidth);
                int MinHeight = Convert.ToInt32(ControlWindow.MinHeight);

                if (actualWidth < MinWidth)
                {
                    actualWidth = MinWidth;

                    IntPtr handle = new WindowInteropHelper(ControlWindow).Handle;
                    System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(handle);

                    if (left > 0)
                    {
                        if (left + MinWidth > screen.WorkingArea.Location.X + screen.WorkingArea.Width) //윈도우 영역 검사
                        {
                            left = screen.WorkingArea.Location.X + screen.WorkingArea.Width - Convert.ToInt32(MinWidth);

                            if (left > 0)
                            {
                                left = (int)(left / MainScale);
                            }
                        }
                    }
                    else if (left < 0)
                    {
                        if (left != screen.WorkingArea.Location.X)
                        {
                            left = screen.WorkingArea.Location.X - (screen.WorkingArea.Location.X + Convert.ToInt32(MinWidth) + Math.Abs(Convert.ToInt32(screen.WorkingArea.Right)));

                            if (left > 0)
                            {
                                left = (int)(left / MainScale);
                            }
                        }
                    }

                    isStopRellocateSize = true;
                }
                if (actualHeight < MinHeight)
                {
                    actualHeight = MinHeight;

                    isStopRellocateSize = true;
                }
                if (isStopRellocateSize)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(
                        () =>
                        {
                            this.Width = actualWidth;
                            this.Height = actualHeight;
                        }));

                    isStopRellocateSize = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Climbs the visual tree from this control and stops at the first ancestor that is a
        /// Window, or whose logical Parent is a Window; it returns null when it reaches the top
        /// with neither found.
        /// </summary>
        private Window FindWindow()
        {
            Window foundWindow = null;
            FrameworkElement feChild = this;
            bool bSearching = true;

            while (bSearching)
            {
                // An ancestor that is not a FrameworkElement also becomes null here, which ends
                // the search.
                feChild = System.Windows.Media.VisualTreeHelper.GetParent(feChild) as FrameworkElement;    // 부모 객체 

                if (feChild == null)
                {
                    bSearching = false;
                }
                else if (feChild is Window)
                {
                    foundWindow = feChild as Window;
                    bSearching = false;
                }
                else if (feChild.Parent is Window)
                {
                    foundWindow = feChild.Parent as Window;
                    bSearching = false;
                }
            }

            return foundWindow;
        }
        #region Window
        /// <summary>
        /// Corner thumbs run the vertical update first and then the horizontal one; each issues its
        /// own MoveWindow, so one corner drag can produce two native moves.
        /// </summary>
        void thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            if (thumb == null)
                return;
            Direction curDir = (Direction)thumb.Tag;

            // Drags on a target that is not a window have no effect.
            if (IsWindowControl)
            {
                switch (curDir)
                {
                    case Direction.North:
                        UpdateTop_Win(e.VerticalChange);
                        break;
                    case Direction.South:
                        UpdateBottom_Win(e.VerticalChange);
                        break;
                    case Direction.West:
                        UpdateLeft_Win(e.HorizontalChange);
                        break;
                    case Direction.East:
                        UpdateRight_Win(e.HorizontalChange);
                        break;
                    case Direction.NorthWest:
                        UpdateTop_Win(e.VerticalChange);
                        UpdateLeft_Win(e.HorizontalChange);
                        break;
                    case Direction.NorthEast:
                        UpdateTop_Win(e.VerticalChange);
                        UpdateRight_Win(e.HorizontalChange);
                        break;
                    case Direction.SouthWest:
                        UpdateBottom_Win(e.VerticalChange);
                        UpdateLeft_Win(e.HorizontalChange);
                        break;
                    case Direction.SouthEast:
                        UpdateBottom_Win(e.VerticalChange);
                        UpdateRight_Win(e.HorizontalChange);
                        break;
                }
            }
        }
        /// <summary>
        /// Works in device pixels: the drag delta and the current left are divided by MainScale,
        /// and the width grows by as much as the left edge moves left, so the right edge stays put.
        /// With MainScale 1, left 100, width 400 and a drag of -10, the window moves to 90 with
        /// width 410. Nothing moves unless the new width exceeds the window's MinWidth, and nothing
        /// moves when it exceeds MaxWidth.
        /// </summary>
        private void UpdateLeft_Win(double ChangedLeft)
        {
            ChangedLeft = ChangedLeft / MainScale;
            double newLeft = (ControlWindow.Left / MainScale) + ChangedLeft;
            // A NaN Width means the size is automatic, so the rendered ActualWidth is used
            // instead.
            double width = double.IsNaN(ResizeTargetUIElement.Width) ? ResizeTargetUIElement.ActualWidth : ResizeTargetUIElement.Width;
            double newWidth = (width / MainScale) + (ChangedLeft * -1);

            int left = 0;
            int top = 0;
            int w = 0;
            int h = 0;

            if (newWidth > (ControlWindow.MinWidth / MainScale))
            {
                if (newLeft > 0)
                {
                    // When the result is narrower than the target's minimum, the width is set to
                    // that minimum and left is recomputed from the right edge (left plus width, in
                    // DIPs), so the right side does not shift.
                    if (newWidth < (ResizeTargetUIElement.MinWidth / MainScale))
                    {
                        double rightAxis = ControlWindow.Left + width;
                        left = (int)((rightAxis - ResizeTargetUIElement.MinWidth) / MainScale);
                        top = (int)(ControlWindow.Top / MainScale);
                        w = (int)(ResizeTargetUIElement.MinWidth / MainScale);
                        h = (int)(ControlWindow.ActualHeight / MainScale);
                    }
                    else if (newWidth > (ControlWindow.MaxWidth / MainScale))
                    {
                        return;
                    }
                    else
                    {
                        left = (int)(newLeft);
                        top = (int)(ControlWindow.Top / MainScale);
                        w = (int)newWidth;
                        h = (int)(ControlWindow.ActualHeight / MainScale);
                    }
                }
                else
                {
                    if (newWidth > (ControlWindow.MaxWidth / MainScale))
                    {
                        return;
                    }
                    else
                    {
                        left = (int)(newLeft);
                        top = (int)(ControlWindow.Top / MainScale);
                        w = (int)(newWidth);
                        h = (int)(ControlWindow.ActualHeight / MainScale);
                    }
                }

                Win32Wrap.MoveWindow(hWindow, left, top, w, h, true);
            }
        }
        /// <summary>
        /// Uses GetWindowRect for the bottom edge in screen pixels, so the new height is measured
        /// from the moved top down to a fixed bottom; a zero change returns at once.
        /// </summary>
        private void UpdateTop_Win(double ChangedTop)
        {
            if (ChangedTop == 0)
            {
                return;
            }

            ChangedTop = ChangedTop / MainScale;
            double newTop = (ControlWindow.Top / MainScale) + ChangedTop;
            double height = double.IsNaN(ResizeTargetUIElement.Height) ? ResizeTargetUIElement.ActualHeight : ResizeTargetUIElement.Height;

            RECT sss;
            Win32Wrap.GetWindowRect(hWindow, out sss);
            // For example, a bottom of 700 and a new top of 150 give a height of 550.
            double newheight = (sss.Bottom - (int)newTop);
            int left = 0;
            int top = 0;
            int w = 0;
            int h = 0;

            if (newheight > (ControlWindow.MinHeight / MainScale))
            {
                if (newTop > 0)
                {
                    if (newheight < (ResizeTargetUIElement.MinHeight / MainScale))
                    {
                        // When the result is too short for the target's minimum, the height is set
                        // to that minimum and top is recomputed from the bottom (top plus height,
                        // in DIPs).
                        double rightaxis = ControlWindow.Top + height;
                        left = (int)(ControlWindow.Left / MainScale);
                        top = (int)((rightaxis - ResizeTargetUIElement.MinHeight) / MainScale);
                        w = (int)(ControlWindow.ActualWidth / MainScale);
                        h = (int)(ResizeTargetUIElement.MinHeight / MainScale);
                    }
                    else if (newheight > (ControlWindow.MaxHeight / MainScale))
                    {
                        return;
                    }
                    else
                    {
                        left = (int)(ControlWindow.Left / MainScale);
                        top = (int)(newTop);
                        w = (int)(ControlWindow.ActualWidth / MainScale);
                        h = (int)newheight;
                    }
                }
                else
                {
                    // When the new top is at or above the screen's top (newTop at most 0), top is
                    // pinned to 0 and the height becomes newheight plus newTop, which is about the
                    // old bottom, so the bottom stays put: a bottom of 700 and a newTop of -5 give
                    // top 0 and height 700.
                    left = (int)(ControlWindow.Left / MainScale);
                    top = 0;
                    w = (int)(ControlWindow.ActualWidth / MainScale);
                    h = (int)(newheight + (int)newTop);
                }

                Win32Wrap.MoveWindow(hWindow, left, top, w, h, true);
            }
        }
        /// <summary>
        /// The right edge moves while left and top stay; the new width is checked in DIPs against
        /// the target's MinWidth and only then converted to pixels. With width 400, a drag of +20
        /// and MainScale 0.8, the window becomes 525 pixels wide.
        /// </summary>
        private void UpdateRight_Win(double ChangedRight)
        {
            double Width = double.IsNaN(ResizeTargetUIElement.Width) ? ResizeTargetUIElement.ActualWidth : ResizeTargetUIElement.Width;
            double newWidth = Width + ChangedRight;

            int left = (int)(ControlWindow.Left / MainScale);
            int top = (int)(ControlWindow.Top / MainScale);
            int height = (int)(ControlWindow.ActualHeight / MainScale);

            if (newWidth > ResizeTargetUIElement.MinWidth && newWidth > 0)
            {
                int width = (int)(newWidth / MainScale);
                Win32Wrap.MoveWindow(hWindow, left, top, width, height, true);
            }
        }
        /// <summary>
        /// Bottom-edge counterpart of UpdateRight_Win: top stays, the new height must exceed the
        /// target's MinHeight and 0, and it is then divided by MainScale to give pixels.
        /// </summary>
        private void UpdateBottom_Win(double ChangedBottom)
        {
            double Height = double.IsNaN(ResizeTargetUIElement.Height) ? ResizeTargetUIElement.ActualHeight : ResizeTargetUIElement.Height;
            double newheight = Height + ChangedBottom;

            int left = (int)(ControlWindow.Left / MainScale);
            int top = (int)(ControlWindow.Top / MainScale);
            int width = (int)(ControlWindow.ActualWidth / MainScale);

            if (newheight > ResizeTargetUIElement.MinHeight && newheight > 0)
            {
                int height = (int)(newheight / MainScale);
                Win32Wrap.MoveWindow(hWindow, left, top, width, height, true);
            }
        }
        #endregion
    }

    public class DPIFunctions
    {
        /// <summary>
        /// Reads the DIP-to-device transform of the visual's presentation source and returns 1/M11,
        /// for example 0.8 at 120 DPI, where M11 is 1.25. It returns 1 when the visual has no
        /// source yet or the transform is identity; only the horizontal factor is returned.
        /// </summary>
        public static double GetScale(System.Windows.Media.Visual MainWindow)
        {
            double M_Scale = 1;
            PresentationSource Pre = PresentationSource.FromVisual(MainWindow);
            if (Pre != null)
            {
                if ((!(Pre.CompositionTarget.TransformToDevice.M11 == 1) || Pre.CompositionTarget.TransformToDevice.M22 != 1))
                {
                    ScaleTransform ST = new ScaleTransform();
                    ST.ScaleX = 1 / Pre.CompositionTarget.TransformToDevice.M11;
                    ST.ScaleY = 1 / Pre.CompositionTarget.TransformToDevice.M22;
                    M_Scale = ST.ScaleX;
                }
            }
            return M_Scale;
        }
    }
}
