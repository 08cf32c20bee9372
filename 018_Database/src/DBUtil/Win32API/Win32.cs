/*
 * Writes exception trace lines to the Windows debug output through the ANSI OutputDebugStringA
 * call, where an attached debugger or a debug-output viewer can read them. Each LogException
 * overload reads the stack frame of its immediate caller and formats the caller's file, method and
 * line with the message. It then sends one line per call. The three overloads differ only in how
 * much error detail they append after the line number.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DBUtil.Win32API
{
    public static class Win32
    {
        /// <summary>
        /// Bound to the ANSI entry point, so the managed string is marshalled as single-byte text
        /// in the system code page before it reaches the debug output.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "OutputDebugStringA")]
        public static extern int OutputDebugString(string lpOutputString);

        public static void LogException(String message)
        {
            // Frame 1 is the method that called LogException, not LogException itself. Passing
            // true requests file and line data, which are filled only when debug symbols are
            // available; without them the file is null and the line is 0.
            StackFrame sf = new StackFrame(1, true);
            int line = sf.GetFileLineNumber();
            String file = sf.GetFileName();
            String method = sf.GetMethod().ToString();

            String traceMsg = String.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}]", message, file, method, line);

            OutputDebugString(traceMsg);
        }
        public static void LogException(String message, String errorMsg)
        {
            StackFrame sf = new StackFrame(1, true);
            int line = sf.GetFileLineNumber();
            String file = sf.GetFileName();
            String method = sf.GetMethod().ToString();

            String traceMsg = String.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}]", message, file, method, line,errorMsg);

            OutputDebugString(traceMsg);
        }
        public static void LogException(String message, String errorMsg,Exception innerException)
        {
            StackFrame sf = new StackFrame(1, true);
            int line = sf.GetFileLineNumber();
            String file = sf.GetFileName();
            String method = sf.GetMethod().ToString();
            String innerErrorMsg = String.Empty;
            // A null inner exception leaves the parentheses empty, so the text ends like "Error :
            // timeout()]".
            if(innerException != null)
            {
                innerErrorMsg = innerException.ToString();
            }
            else
            {
                innerErrorMsg = String.Empty;
            }
            String traceMsg = String.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}({5})]", message, file, method, line, errorMsg,innerErrorMsg);

            OutputDebugString(traceMsg);
        }
    }
}
