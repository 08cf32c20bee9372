/*
 * Works out which edge of which monitor holds the Windows taskbar by comparing each Screen's full
 * bounds with its working area. It then rewrites a native MINMAXINFO so the main window, when
 * maximized, gets the position and size wanted for normal or full-screen mode. SetMonitorPosition
 * reads the structure from an unmanaged pointer, edits it and writes it back, calling
 * GetTaskBarPosition only on some paths. In full-screen mode the static IsTest flag alternates, so
 * successive maximized calls behave differently.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;
using System.Runtime.InteropServices;
using AllShare.UI.ViewUtil;
using System.Windows.Interop;

namespace AllShare
{
    public class MonitorHandleing
    {
        /// <summary>
        /// Side and monitor of the taskbar; TASKBAR_NONE stays when no screen shows a reduced
        /// working area.
        /// </summary>
        public enum TASKBAR_POSITION
        {
            TASKBAR_PRIMARY_TOP = 0,
            TASKBAR_PRIMARY_LEFT,
            TASKBAR_PRIMARY_RIGHT,
            TASKBAR_PRIMARY_BOTTOM,
            TASKBAR_SECOND_TOP,
            TASKBAR_SECOND_LEFT,
            TASKBAR_SECOND_RIGHT,
            TASKBAR_SECOND_BOTTOM,
            TASKBAR_NONE
        }

        /// <summary>
        /// Result of GetTaskBarPosition; taskbarSize holds pixel counts, stored in a WPF Size.
        /// </summary>
        public struct TaskbarInfo
        {
            public TASKBAR_POSITION taskbarPosition;
            public System.Windows.Size taskbarSize;
            public Screen taskBarScreen;
        }

        /// <summary>
        /// Sequential layout of two 32-bit integers so it marshals as a Win32 POINT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Win32POINT
        {
            public Int32 X;
            public Int32 Y;

            public Win32POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }

        /// <summary>
        /// Field order must match the native MINMAXINFO, because Marshal copies fields by position;
        /// reordering them would corrupt every value read or written.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public Win32POINT Reserved;
            public Win32POINT MaxSize;
            public Win32POINT MaxPosition;
            public Win32POINT MinTrackSize;
            public Win32POINT MaxTrackSize;
        };

        /// <summary>
        /// Shared across calls: a maximized full-screen call that applies changes sets it, and the
        /// next such call clears it and returns without changes.
        /// </summary>
        public static bool IsTest = false;

        /// <summary>
        /// The primary screen ends the loop once it yields a side. Each non-primary screen that is
        /// reached overwrites the result, so the outcome depends on the order of Screen.AllScreens.
        /// </summary>
        public static TaskbarInfo GetTaskBarPosition()
        {
            Screen[] screens = Screen.AllScreens;
            TaskbarInfo taskBarInfo = new TaskbarInfo();

            taskBarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_NONE;
            taskBarInfo.taskbarSize = new System.Windows.Size(0, 0);

            foreach (Screen screen in screens)
            {

                if (screen.Primary == true)
                {

                    taskBarInfo.taskBarScreen = screen;

                    // A working area starting right of the primary's origin means a left taskbar;
                    // e.g. WorkingArea.X 60 gives a size of 60 by WorkingArea.Bottom.
                    if (screen.WorkingArea.X > 0)
                    {
                        taskBarInfo.taskbarSize = new System.Windows.Size(screen.WorkingArea.Left, screen.WorkingArea.Bottom);
                        taskBarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_PRIMARY_LEFT;

                        break;

                    }
                    else if (screen.Bounds.Width > screen.WorkingArea.Width)
                    {
                        // Right edge: bounds width 1920 minus working width 1860 gives a
                        // 60-pixel-wide taskbar.
                        int width = screen.Bounds.Width - screen.WorkingArea.Width;

                        taskBarInfo.taskbarSize = new System.Windows.Size(width, screen.WorkingArea.Bottom);

                        taskBarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_PRIMARY_RIGHT;

                        break;
                    }
                    else if (screen.WorkingArea.Y > 0)
                    {
                        taskBarInfo.taskbarSize = new System.Windows.Size(screen.WorkingArea.Width, screen.WorkingArea.Top);
                        taskBarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_PRIMARY_TOP;

                        break;
                    }
                    else if (screen.Bounds.Height > screen.WorkingArea.Height)
                    {
                        // Bottom edge: bounds height 1080 minus working height 1040 gives a 1920
                        // by 40 taskbar when the working width is 1920.
                        int height = screen.Bounds.Height - screen.WorkingArea.Height;

                        taskBarInfo.taskbarSize = new System.Windows.Size(screen.WorkingArea.Width, height);
                        taskBarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_PRIMARY_BOTTOM;

                        break;
                    }
                    // A primary with no reduced side keeps TASKBAR_NONE but stays as
                    // taskBarScreen; a later non-primary screen may still set a side.
                    continue;
                }



                // Non-primary screens do not break the loop, so a later screen replaces this one.
                taskBarInfo.taskBarScreen = screen;
                Screen primary = Screen.PrimaryScreen;

                // Tested in desktop coordinates: e.g. a primary working width of 1920 and a
                // secondary working area starting at X 1980 mean the secondary's left 60 pixels
                // are taken.
                if (primary.WorkingArea.Width < screen.WorkingArea.X)
                {
                    taskBarInfo.taskbarSize = new System.Windows.Size(screen.Bounds.Width - screen.WorkingArea.Width, screen.WorkingArea.Bottom);
                    taskBarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_SECOND_LEFT;

                }
                else if (screen.Bounds.Width > screen.WorkingArea.Width)
                {
                    taskBarInfo.taskbarSize = new System.Windows.Size(screen.Bounds.Width - screen.WorkingArea.Width, screen.WorkingArea.Bottom);
                    taskBarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_SECOND_RIGHT;

                }
                else if (primary.Bounds.Height - screen.Bounds.Height <= screen.WorkingArea.Top)
                {
                    taskBarInfo.taskbarSize = new System.Windows.Size(screen.WorkingArea.Width, screen.Bounds.Height - screen.WorkingArea.Height);
                    taskBarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_SECOND_TOP;
                }
                else if (screen.Bounds.Height > screen.WorkingArea.Height)
                {
                    // Only the side is set here; taskbarSize keeps whatever an earlier branch or
                    // the initial zero size stored.
                    taskBarInfo.taskbarPosition = TASKBAR_POSITION.TASKBAR_SECOND_BOTTOM;
                }
            }


            return taskBarInfo;
        }

        /// <summary>
        /// lParam must point to a native MINMAXINFO, the layout sent with WM_GETMINMAXINFO, and
        /// hwnd selects the monitor to fit. The application's main window must exist, since its
        /// IsFullScreen property and WindowState are read.
        /// </summary>
        public static void SetMonitorPosition(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            Screen primaryMonitor = Screen.PrimaryScreen;
            Screen currentMonitor = Screen.FromHandle(hwnd);


            // Normal mode maximizes into the monitor's working area. MaxPosition is relative to
            // the monitor, so a working area starting 60 pixels inside the bounds gives X 60.
            if ((bool)System.Windows.Application.Current.MainWindow.GetValue(DependencyProperties.IsFullScreenProperty) == false)
            {
                mmi.MaxPosition.X = Math.Abs(currentMonitor.WorkingArea.Left - currentMonitor.Bounds.Left);
                mmi.MaxPosition.Y = Math.Abs(currentMonitor.WorkingArea.Top - currentMonitor.Bounds.Top);
                mmi.MaxSize.X = currentMonitor.WorkingArea.Width;
                mmi.MaxSize.Y = currentMonitor.WorkingArea.Height;

                if (primaryMonitor != currentMonitor)
                {

                    // Only a secondary whose working area is wider than the primary's gets a
                    // primary-sized MaxSize and a track limit reduced by the taskbar size from
                    // GetTaskBarPosition.
                    if (currentMonitor.WorkingArea.Width > primaryMonitor.WorkingArea.Width)
                    {
                        TaskbarInfo taskBarInfo = GetTaskBarPosition();

                        mmi.MaxSize.X = primaryMonitor.Bounds.Width;
                        mmi.MaxSize.Y = primaryMonitor.Bounds.Height;

                        if (taskBarInfo.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_LEFT || taskBarInfo.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_RIGHT)
                        {
                            // E.g. bounds width 2560 with a 60-pixel side taskbar gives a maximum
                            // track width of 2500.
                            mmi.MaxTrackSize.X = Math.Abs(currentMonitor.Bounds.Width - (int)taskBarInfo.taskbarSize.Width);

                        }
                        else if (taskBarInfo.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_TOP || taskBarInfo.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_BOTTOM)
                        {
                            mmi.MaxTrackSize.Y = Math.Abs(currentMonitor.Bounds.Height - (int)taskBarInfo.taskbarSize.Height);
                        }
                    }
                }
            }
            else
            {
                // In full-screen mode nothing changes unless the window is maximized.
                if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    // Every second maximized call returns before the write-back, which leaves the
                    // native structure as received.
                    if (IsTest == true)
                    {
                        IsTest = false;
                        return;
                    }

                    IsTest = true;

                    // On a monitor not left of the desktop origin, the window covers the full
                    // bounds of the screen GetTaskBarPosition last recorded, starting at 0,0.
                    if (currentMonitor.WorkingArea.Left >= 0)
                    {
                        mmi.MaxPosition.X = 0;
                        mmi.MaxPosition.Y = 0;

                        TaskbarInfo taskBarInfo = GetTaskBarPosition();

                        mmi.MaxSize.X = taskBarInfo.taskBarScreen.Bounds.Width;
                        mmi.MaxSize.Y = taskBarInfo.taskBarScreen.Bounds.Height;

                        mmi.MaxTrackSize.X = currentMonitor.Bounds.Width;


                        // With the taskbar on a secondary, the sizes fall back to the primary's
                        // working area, and a zero minimum track size lets the window shrink
                        // freely.
                        if (taskBarInfo.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_LEFT || taskBarInfo.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_RIGHT)
                        {
                            mmi.MaxSize.X = primaryMonitor.WorkingArea.Width;
                            mmi.MaxTrackSize.X = primaryMonitor.WorkingArea.Width;
                            mmi.MaxSize.Y = primaryMonitor.WorkingArea.Height;
                            mmi.MaxTrackSize.Y = primaryMonitor.WorkingArea.Height;

                            mmi.MinTrackSize.X = 0;
                            mmi.MinTrackSize.Y = 0;
                        }
                        else if (taskBarInfo.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_TOP || taskBarInfo.taskbarPosition == TASKBAR_POSITION.TASKBAR_SECOND_BOTTOM)
                        {
                            mmi.MaxSize.X = primaryMonitor.WorkingArea.Width;
                            mmi.MaxTrackSize.X = primaryMonitor.WorkingArea.Width;
                            mmi.MaxSize.Y = primaryMonitor.WorkingArea.Height;
                            mmi.MaxTrackSize.Y = primaryMonitor.WorkingArea.Height;

                        }

                    }
                    else
                    {
                        // On a monitor left of the origin, the width is taken from the primary's
                        // full bounds.
                        mmi.MaxPosition.X = 0;
                        mmi.MaxSize.X = Math.Abs(primaryMonitor.Bounds.Width - mmi.MaxPosition.X);
                    }

                    // Runs after both branches and overrides any MaxSize.Y set above with the
                    // primary's full bounds height.
                    mmi.MaxPosition.Y = 0;
                    mmi.MaxSize.Y = Math.Abs(primaryMonitor.Bounds.Height);


                }

            }


            // Copying the edited structure back is what makes the changes reach the caller;
            // without it the edits stay in the managed copy.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

    }
}
