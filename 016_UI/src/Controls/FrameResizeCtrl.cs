/*
 * Lets a window be resized from its borders: eight transparent Thumbs line the edges and corners
 * of this Grid, and each drag delta becomes a new window size. On Loaded it finds the enclosing
 * Window, swaps corner cursors for right-to-left layout and reads the device-pixel scale. The
 * first drag caches the window handle. Right and bottom edges just set Width or Height, while top
 * and left edges move and resize together through the Win32 MoveWindow call, which works in device
 * pixels. Loaded must run before any drag, since the handlers use the window and scale it sets.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace UI.Controls
{
    public class FrameResizeCtrl : Grid
    {
        /// <summary>
        /// The window being resized. It stays null until Loaded runs, and every resize step reads
        /// it.
        /// </summary>
        private Window _resizeFrame;
        private Thumb _LeftThumb = new Thumb();
        private Thumb _RightThumb = new Thumb();
        private Thumb _TopThumb = new Thumb();
        private Thumb _BottomThumb = new Thumb();
        private Thumb _LeftTopThumb = new Thumb();
        private Thumb _RightTopThumb = new Thumb();
        private Thumb _LeftBottomThumb = new Thumb();
        private Thumb _RightBottomThumb = new Thumb();

        /// <summary>
        /// Device pixels per WPF unit on each axis, read in Loaded and 1.0 until then. Values
        /// passed to MoveWindow are multiplied by these, e.g. 200 units at a ratio of 1.5 become
        /// 300 pixels.
        /// </summary>
        private double _ratioWidth = 1.0;
        private double _ratioHeight = 1.0;

        /// <summary>
        /// window 핸들
        /// </summary>
        private IntPtr hWindow = IntPtr.Zero;

        /// <summary>
        /// Win32 call that sets a window's position and size in one step, in device pixels. It is
        /// used for the top and left edges, where both change at once.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hwnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        public FrameResizeCtrl()
        {
            // Finding the parent Window and the DPI scale needs a visual tree, so that work waits
            // for Loaded.
            this.Loaded += new RoutedEventHandler(FrameResizeCtrl_Loaded);

            // Edge thumbs are 5-unit strips inset 8 units from each end, so they meet, rather than
            // cover, the 8 by 8 corner thumbs.
            _LeftThumb.Margin = new Thickness(0, 8, 0, 8);
            _LeftThumb.Width = 5;
            _LeftThumb.Cursor = Cursors.SizeWE;
            _LeftThumb.HorizontalAlignment = HorizontalAlignment.Left;
            _LeftThumb.Opacity = 0;
            _LeftThumb.DragDelta += new DragDeltaEventHandler(_Thumb_DragDelta);

            _RightThumb.Margin = new Thickness(0, 8, 0, 8);
            _RightThumb.Width = 5;
            _RightThumb.Cursor = Cursors.SizeWE;
            _RightThumb.HorizontalAlignment = HorizontalAlignment.Right;
            _RightThumb.Opacity = 0;
            _RightThumb.DragDelta += new DragDeltaEventHandler(_Thumb_DragDelta);

            _TopThumb.Margin = new Thickness(8, 0, 8, 0);
            _TopThumb.Height = 5;
            _TopThumb.Cursor = Cursors.SizeNS;
            _TopThumb.VerticalAlignment = VerticalAlignment.Top;
            _TopThumb.Opacity = 0;
            _TopThumb.DragDelta += new DragDeltaEventHandler(_Thumb_DragDelta);

            _BottomThumb.Margin = new Thickness(8, 0, 8, 0);
            _BottomThumb.Height = 5;
            _BottomThumb.Cursor = Cursors.SizeNS;
            _BottomThumb.VerticalAlignment = VerticalAlignment.Bottom;
            _BottomThumb.Opacity = 0;
            _BottomThumb.DragDelta += new DragDeltaEventHandler(_Thumb_DragDelta);

            // Each corner thumb's cursor matches its diagonal for left-to-right layout; Loaded
            // swaps these for right-to-left.
            _LeftTopThumb.Height = 8;
            _LeftTopThumb.Width = 8;
            _LeftTopThumb.Cursor = Cursors.SizeNWSE;
            _LeftTopThumb.HorizontalAlignment = HorizontalAlignment.Left;
            _LeftTopThumb.VerticalAlignment = VerticalAlignment.Top;
            _LeftTopThumb.Opacity = 0;
            _LeftTopThumb.DragDelta += new DragDeltaEventHandler(_Thumb_DragDelta);

            _LeftBottomThumb.Height = 8;
            _LeftBottomThumb.Width = 8;
            _LeftBottomThumb.Cursor = Cursors.SizeNESW;
            _LeftBottomThumb.HorizontalAlignment = HorizontalAlignment.Left;
            _LeftBottomThumb.VerticalAlignment = VerticalAlignment.Bottom;
            _LeftBottomThumb.Opacity = 0;
            _LeftBottomThumb.DragDelta += new DragDeltaEventHandler(_Thumb_DragDelta);

            _RightTopThumb.Height = 8;
            _RightTopThumb.Width = 8;
            _RightTopThumb.Cursor = Cursors.SizeNESW;
            _RightTopThumb.HorizontalAlignment = HorizontalAlignment.Right;
            _RightTopThumb.VerticalAlignment = VerticalAlignment.Top;
            _RightTopThumb.Opacity = 0;
            _RightTopThumb.DragDelta += new DragDeltaEventHandler(_Thumb_DragDelta);

            _RightBottomThumb.Height = 8;
            _RightBottomThumb.Width = 8;
            _RightBottomThumb.Cursor = Cursors.SizeNWSE;
            _RightBottomThumb.HorizontalAlignment = HorizontalAlignment.Right;
            _RightBottomThumb.VerticalAlignment = VerticalAlignment.Bottom;
            _RightBottomThumb.Opacity = 0;
            _RightBottomThumb.DragDelta += new DragDeltaEventHandler(_Thumb_DragDelta);

            this.Children.Add(_LeftThumb);
            this.Children.Add(_RightThumb);
            this.Children.Add(_TopThumb);
            this.Children.Add(_BottomThumb);
            this.Children.Add(_LeftTopThumb);
            this.Children.Add(_LeftBottomThumb);
            this.Children.Add(_RightTopThumb);
            this.Children.Add(_RightBottomThumb);
            
        }

        void FrameResizeCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first keeps the setup to a single run even if the control is loaded again.
            this.Loaded -= new RoutedEventHandler(FrameResizeCtrl_Loaded);

            _resizeFrame = ViewUtil.Helper.FindByParentType(this, typeof(Window)) as Window;

            // With right-to-left flow the layout is mirrored, so each corner thumb shows on the
            // opposite side and needs the other diagonal cursor.
            if (System.Windows.Application.Current.MainWindow.FlowDirection == System.Windows.FlowDirection.RightToLeft)
            {
                _LeftTopThumb.Cursor = Cursors.SizeNESW;
                _RightTopThumb.Cursor = Cursors.SizeNWSE;
                _LeftBottomThumb.Cursor = Cursors.SizeNWSE;
                _RightBottomThumb.Cursor = Cursors.SizeNESW;
            }

            // M11 and M22 of the device transform give horizontal and vertical pixels per unit.
            _ratioWidth = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
            _ratioHeight = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M22;
        }

        void _Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The handle is fetched on the first drag and then kept.
            if (hWindow == IntPtr.Zero) hWindow = new WindowInteropHelper(_resizeFrame).Handle;

            // Under right-to-left flow, a thumb aligned Right appears on the screen's left and its
            // horizontal change runs against screen X. Left and right therefore swap and the
            // horizontal delta is negated, while vertical handling is unchanged.
            if (System.Windows.Application.Current.MainWindow.FlowDirection == System.Windows.FlowDirection.RightToLeft)
            {
                if (sender.Equals(_RightThumb))
                    UpdateLeft_Win(-e.HorizontalChange);
                else if (sender.Equals(_BottomThumb))
                    UpdateBottom_Win(e.VerticalChange);
                else if (sender.Equals(_TopThumb))
                    UpdateTop_Win(e.VerticalChange);
                else if (sender.Equals(_LeftThumb))
                    UpdateRight_Win(-e.HorizontalChange);
                else if (sender.Equals(_LeftTopThumb))
                {
                    UpdateTop_Win(e.VerticalChange);
                    UpdateRight_Win(-e.HorizontalChange);
                }
                else if (sender.Equals(_LeftBottomThumb))
                {
                    UpdateBottom_Win(e.VerticalChange);
                    UpdateRight_Win(-e.HorizontalChange);
                }
                else if (sender.Equals(_RightTopThumb))
                {
                    UpdateTop_Win(e.VerticalChange);
                    UpdateLeft_Win(-e.HorizontalChange);
                }
                else if (sender.Equals(_RightBottomThumb))
                {
                    UpdateBottom_Win(e.VerticalChange);
                    UpdateLeft_Win(-e.HorizontalChange);
                }
            }
            else
            {
                if (sender.Equals(_RightThumb))
                    UpdateRight_Win(e.HorizontalChange);
                else if (sender.Equals(_BottomThumb))
                    UpdateBottom_Win(e.VerticalChange);
                else if (sender.Equals(_TopThumb))
                    UpdateTop_Win(e.VerticalChange);
                else if (sender.Equals(_LeftThumb))
                    UpdateLeft_Win(e.HorizontalChange);
                else if (sender.Equals(_LeftTopThumb))
                {
                    UpdateLeft_Win(e.HorizontalChange);
                    UpdateTop_Win(e.VerticalChange);
                }
                else if (sender.Equals(_LeftBottomThumb))
                {
                    UpdateBottom_Win(e.VerticalChange);
                    UpdateLeft_Win(e.HorizontalChange);
                }
                else if (sender.Equals(_RightTopThumb))
                {
                    UpdateTop_Win(e.VerticalChange);
                    UpdateRight_Win(e.HorizontalChange);
                }
                else if (sender.Equals(_RightBottomThumb))
                {
                    UpdateRight_Win(e.HorizontalChange);
                    UpdateBottom_Win(e.VerticalChange);
                }
            }
        }

        /// <summary>
        /// Moves the top edge by changedTop units while keeping the bottom edge fixed, clamping to
        /// MinHeight and to the screen top at y = 0. A zero change returns at once.
        /// </summary>
        private void UpdateTop_Win(double changedTop)
        {
            if (changedTop == 0) return;

            double changedLocationY = _resizeFrame.Top + changedTop;
            double changedSizeY = _resizeFrame.ActualHeight + changedTop * -1;

            double moveX = 0, moveY = 0, sizeX = 0, sizeY = 0;

            // A non-positive height leaves all outputs at zero, and the final check then skips the
            // call.
            if (changedSizeY > 0)
            {
                if (changedLocationY > 0)
                {
                    // Example: Top 100, height 200, MinHeight 150 and a change of +80 give height
                    // 120. The window is pinned to its bottom at 300 and set to top 150, height
                    // 150.
                    if (changedSizeY < _resizeFrame.MinHeight)
                    {
                        double frameBottomPos = _resizeFrame.Top + _resizeFrame.ActualHeight;
                        moveX = _resizeFrame.Left;
                        moveY = frameBottomPos - _resizeFrame.MinHeight;
                        sizeX = _resizeFrame.ActualWidth;
                        sizeY = _resizeFrame.MinHeight;
                    }
                    else
                    {
                        moveX = _resizeFrame.Left;
                        moveY = changedLocationY;
                        sizeX = _resizeFrame.ActualWidth;
                        sizeY = changedSizeY;
                    }
                }
                else
                {
                    // The new top would be at or above 0, so top is clamped to 0 and the height
                    // becomes ActualHeight + Top, keeping the bottom in place. For example, Top
                    // 10, height 300 and a change of -30 give top 0, height 310.
                    moveX = _resizeFrame.Left;
                    moveY = 0;
                    sizeX = _resizeFrame.ActualWidth;
                    sizeY = changedSizeY + (_resizeFrame.Top + changedTop);
                }
            }

            // Units are scaled to device pixels, and the int casts truncate any fraction.
            if (changedSizeY > 0 && sizeY >= _resizeFrame.MinHeight)
                MoveWindow(hWindow, (int)(moveX * _ratioWidth), (int)(moveY * _ratioHeight), (int)(sizeX * _ratioWidth), (int)(sizeY * _ratioHeight), true);
        }

        /// <summary>
        /// Same approach as UpdateTop_Win for the left edge: it keeps the right edge fixed and
        /// clamps to MinWidth and to x = 0, but has no early return for a zero change.
        /// </summary>
        private void UpdateLeft_Win(double changedLeft)
        {
            double changedLocationX = _resizeFrame.Left + changedLeft;
            double changedSizeX = _resizeFrame.ActualWidth + changedLeft * -1;

            double moveX = 0, moveY = 0, sizeX = 0, sizeY = 0;

            if (changedSizeX > 0)
            {
                if (changedLocationX > 0)
                {
                    if (changedSizeX < _resizeFrame.MinWidth)
                    {
                        // Example: Left 50, width 400, MinWidth 300 and a change of +150 give
                        // width 250. The right edge at 450 is kept, so the window becomes left
                        // 150, width 300.
                        double frameRightPos = _resizeFrame.Left + _resizeFrame.ActualWidth;
                        moveX = frameRightPos - _resizeFrame.MinWidth;
                        moveY = _resizeFrame.Top;
                        sizeX = _resizeFrame.MinWidth;
                        sizeY = _resizeFrame.ActualHeight;
                    }
                    else
                    {
                        moveX = changedLocationX;
                        moveY = _resizeFrame.Top;
                        sizeX = changedSizeX;
                        sizeY = _resizeFrame.ActualHeight;
                    }
                }
                else
                {
                    // Clamped to x = 0 with width ActualWidth + Left, so the right edge stays put.
                    moveX = 0;
                    moveY = _resizeFrame.Top;
                    sizeX = changedSizeX + (_resizeFrame.Left + changedLeft);
                    sizeY = _resizeFrame.ActualHeight;
                }

                // Reached only for a positive width; a non-positive width does nothing.
                if (sizeX >= _resizeFrame.MinWidth)
                    MoveWindow(hWindow, (int)(moveX * _ratioWidth), (int)(moveY * _ratioHeight), (int)(sizeX * _ratioWidth), (int)(sizeY * _ratioHeight), true);
            }
        }

        /// <summary>
        /// The right edge only changes the width, since Left stays put, and Width is set in WPF
        /// units with no device scaling. For example, width 400, MinWidth 300 and a change of -150
        /// give 250, which is raised to 300.
        /// </summary>
        private void UpdateRight_Win(double changedRight)
        {
            double newSizeWidth = _resizeFrame.ActualWidth + changedRight;

            if (newSizeWidth > _resizeFrame.MinWidth && newSizeWidth > 0)
            {
                _resizeFrame.Width = newSizeWidth;
            }
            else if (newSizeWidth <= _resizeFrame.MinWidth)
            {
                _resizeFrame.Width = _resizeFrame.MinWidth;
            }
        }

        /// <summary>
        /// Works like UpdateRight_Win, applied to the bottom edge and Height.
        /// </summary>
        private void UpdateBottom_Win(double changedBottom)
        {
            double newSizeHeight = _resizeFrame.ActualHeight + changedBottom;

            if (newSizeHeight > _resizeFrame.MinHeight && newSizeHeight > 0)
            {
                _resizeFrame.Height = newSizeHeight;
            }
            else if (newSizeHeight <= _resizeFrame.MinHeight)
            {
                _resizeFrame.Height = _resizeFrame.MinHeight;
            }
        }
    }
}
