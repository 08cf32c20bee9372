/*
 * Sends text to the Windows debug output and formats exception messages tagged with the calling
 * method's file, method name and line number.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
namespace AllShare.SMP
{
    public static class Win32
    {
        /// <summary>
        /// No CharSet is given, so strings marshal as ANSI, which matches the OutputDebugStringA
        /// entry point.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "OutputDebugStringA")]
        public static extern int OutputDebugString(string lpOutputString);

        public static void LogException(string message)
        {
            // get Stack Frame infomation of the caller
            StackFrame stack = new StackFrame(1, true);

            // Frame 1 is the method that called LogException. File and line need debug symbols;
            // without them the file name is null and the line is 0.
            int line = stack.GetFileLineNumber();
            string file = stack.GetFileName();
            string method = stack.GetMethod ().ToString ();

            string log = string.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}]", message, file, method, line);
            OutputDebugString(log);
        }

        public static void LogException(string message, string errorMsg)
        {
            // get Stack Frame infomation of the caller
            StackFrame stack = new StackFrame(1, true);

            int line = stack.GetFileLineNumber();
            string file = stack.GetFileName();
            string method = stack.GetMethod().ToString();
            string log = string.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}]", message, file, method, line, errorMsg);
            OutputDebugString(log);
        }

        public static void LogException(string message, string errorMsg, Exception innerException)
        {
            // get Stack Frame infomation of the caller
            StackFrame stack = new StackFrame(1, true);

            int line = stack.GetFileLineNumber();
            string file = stack.GetFileName();
            string method = stack.GetMethod().ToString();

            string inner = string.Empty;
            // A null inner exception leaves empty parentheses; for example, LogException("x", "y",
            // null) ends in "Error : y()]".
            if (innerException == null)
                inner = string.Empty;
            else
                inner = innerException.ToString();

            string log = string.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}({5})]", message, file, method, line, errorMsg, inner);
            OutputDebugString(log);
        }
    }
}
