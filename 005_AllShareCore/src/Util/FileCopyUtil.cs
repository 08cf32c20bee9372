/*
 * Copies, moves and deletes files through the Windows shell by filling a static SHFILEOPSTRUCT and
 * passing it to shell32's SHFileOperation. CopyFiles sets the copy or move function from the
 * operation type and returns without acting for any other type, while DeleteFile uses a separate
 * static struct. Each call overwrites only the fields it sets, so fields it leaves alone keep
 * earlier values. Both methods log the start, and on an exception log it and show its message in a
 * message box.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

using Common.Util;

namespace AllShareCore.Util
{
    public class FileCopyUtil

    {
        /// <summary>
        /// Values are the shell's operation codes and flag bits; FOF_ALLOWUNDO matches the raw 0x40
        /// written into fFlags below.
        /// </summary>
        private enum FO_Func : uint
        {
            FO_MOVE = 0x0001, FO_COPY = 0x0002, FO_DELETE = 0x0003, FO_RENAME = 0x0004,
            FOF_ALLOWUNDO = 0x0040, FOF_FILESONLY = 0x0080,
        };

        /// <summary>
        /// Sequential Unicode layout keeps the fields in the order and character width that the
        /// native function reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public FO_Func wFunc;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pFrom;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern int SHFileOperation([In] ref SHFILEOPSTRUCT lpFileOp);

        private static SHFILEOPSTRUCT _ShCopyFile;
        private static SHFILEOPSTRUCT _ShDeleteFile;

        public static void CopyFiles(string sSource, 
                                     string sTarget,
                                     OperationType opType)
        {
            AllShareLogger.OutputDebugString("Start FileCopyUtil.CopyFiles() from " + sSource + " to " + sTarget);
            try
            {
                // Copy
                if (opType == OperationType.COPY)
                {
                    _ShCopyFile.wFunc = FO_Func.FO_COPY;
                }
                // Move
                else if (opType == OperationType.MOVE)
                {
                    _ShCopyFile.wFunc = FO_Func.FO_MOVE;
                }
                    // Do nothing
                else
                {
                    return;
                }
                _ShCopyFile.fFlags = 0x40;
                // The shell reads a list of paths ended by two nulls; this '\0' plus the
                // marshaller's own terminator gives that, e.g. "C:\a.txt" is passed as
                // "C:\a.txt\0\0".
                _ShCopyFile.pFrom = sSource + '\0';
                _ShCopyFile.pTo = sTarget + '\0';

                // System API (Shell Operation - File)
                SHFileOperation(ref _ShCopyFile);
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("Error at FileCopyUtil.CopyFiles() - " + e.ToString());
                // エラーメッセージの表示
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }

        public static void DeleteFile(string sSource)
        {
            AllShareLogger.OutputDebugString("Start FileCopyUtil.DeleteFile() " + sSource);
            try
            {
                _ShDeleteFile.wFunc = FO_Func.FO_DELETE;
                _ShDeleteFile.fFlags = 0x40;
                _ShDeleteFile.pFrom = sSource + '\0';
                // The int result is not read, so only exceptions, not shell result codes, reach
                // the catch block.
                SHFileOperation(ref _ShDeleteFile);
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString("Error at FileCopyUtil.DeleteFile() - " + e.ToString());
                // エラーメッセージの表示
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }
    }
}
