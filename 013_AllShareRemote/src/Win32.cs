/*
 * Static helpers that send text to an attached debugger or debug viewer through kernel32's
 * OutputDebugString. The three LogException overloads report the caller's file, method and line.
 * They differ only in whether they append an error message and the inner exception's text. Unlike
 * Logger's overloads they add no timestamp, and they write nothing to a file.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace AllShareRemote
{
    public static class Win32
    {
        /// <summary>
        /// CharSet.Ansi marshals the text through the system ANSI code page, so characters outside
        /// that code page can be lost.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        public static extern int OutputDebugString(string lpOutputString);

        /// <summary>
        /// Log Exception, show File/Method/Line
        /// </summary>
        /// <param name="message"></param>
        public static void LogException(string message)
        {
            // Frame 1 skips this method itself, so the location reported is the caller's. Without
            // debug symbols the file name is null and the line is 0.
            StackFrame frame = new StackFrame(1, true);
            int lineNumber = frame.GetFileLineNumber();
            string fileName = frame.GetFileName();
            string method = frame.GetMethod().ToString();
            string format = "[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}]";

            string str = string.Format(format, message, fileName, method, lineNumber);
            OutputDebugString(str);
        }


        public static void LogException(string message, string errorMsg)
        {
            StackFrame frame = new StackFrame(1, true);
            int lineNumber = frame.GetFileLineNumber();
            string fileName = frame.GetFileName();
            string method = frame.GetMethod().ToString();
            string format = "[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}]";

            string str = string.Format(format, message, fileName, method, lineNumber, errorMsg);
            OutputDebugString(str);
        }

        public static void LogException(string message, string errorMsg, Exception innerException)
        {
            StackFrame frame = new StackFrame(1, true);
            int lineNumber = frame.GetFileLineNumber();
            string fileName = frame.GetFileName();
            string method = frame.GetMethod().ToString();

            string exception = string.Empty;
            // The inner exception's full ToString, including its stack trace, goes inside the
            // parentheses; a null inner exception leaves them empty.
            if ( innerException == null )
                exception = string.Empty;
            else
                exception = innerException.ToString();
            
            string format = "[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}({5})]";
            string str = string.Format(format, message, fileName, method, lineNumber, errorMsg, exception);
            OutputDebugString(str);
        }

    }
}
