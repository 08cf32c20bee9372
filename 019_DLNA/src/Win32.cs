/*
 * Debug logging helpers that write text through the Windows OutputDebugStringA call, where an
 * attached debugger or a debug output viewer can see it. The LogException overloads add the
 * calling method, and where symbols allow its file and line, to the message before passing it on.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DLNA
{
    public static class Win32
    {
        #region Logging

        /// <summary>
        /// ANSI entry point, so the text is converted to the system code page before output.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "OutputDebugStringA")]
        private static extern int OutputDebugString(string lpOutputString);

        public static void LogMessage(string log)
        {
            OutputDebugString(log);
        }

        public static void LogException(string message)
        {
            // Frame 1 is the method that called LogException; without debug symbols the file name
            // is null and the line is 0.
            var m = new StackFrame(1, true);
            var line = m.GetFileLineNumber();
            var filename = m.GetFileName();
            var method = m.GetMethod().ToString();
            string error = string.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}]", message, filename, method, line);
            LogMessage(error);
        }

        public static void LogException(string message, string errorMsg)
        {
            var m = new StackFrame(1, true);
            var line = m.GetFileLineNumber();
            var filename = m.GetFileName();
            var method = m.GetMethod().ToString();
            string error = string.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}]", message, filename, method, line, errorMsg);
            LogMessage(error);
        }

        public static void LogException(string message, string errorMsg, Exception innerException)
        {
            var m = new StackFrame(1, true);
            var line = m.GetFileLineNumber();
            string filename = m.GetFileName();
            string method = m.GetMethod().ToString();
            string exceptionMsg = string.Empty;

            if (innerException == null)
            {
                exceptionMsg = string.Empty;
            }
            else
            {
                exceptionMsg = innerException.ToString();
            }

            // The inner exception text goes in parentheses after the error message, so with no
            // inner exception the message ends in an empty pair, e.g. "Error : timed out()".
            string error = string.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}({5})]", 
                                            message, filename, method, line, errorMsg, exceptionMsg);

            LogMessage(error);
        }

        #endregion
    }
}
