/*
 * Declares the native debug-output call and builds "[EXCEPTION]" debug lines that add the calling
 * method's file, name and line. The three LogException overloads differ only in how much error
 * text they append.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Forms;

namespace AllShareAgent.Win32API
{
    public static class Win32
    {
        /// <summary>
        /// native function to output system debug.
        /// </summary>
        /// <param name="lpOutputString"></param>
        /// <returns></returns>
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        public static extern int OutputDebugString(string lpOutputString);
		
		public static void LogException(String message)
		{
			// Frame 1 is the method that called LogException, not LogException itself. Passing
			// true asks for file data from debug symbols; without symbols GetFileName gives null
			// and GetFileLineNumber gives 0.
			System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(1, true);

			int line = frame.GetFileLineNumber();
			string file = frame.GetFileName();
			String method = frame.GetMethod().ToString();

			String logMsg = String.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}]",
				message, file, method, line);

			Win32.OutputDebugString(logMsg);
		}

		public static void LogException(String message, String errorMsg)
		{
			// Same caller lookup as above, plus errorMsg in the Error field.
			System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(1, true);

			int line = frame.GetFileLineNumber();
			string file = frame.GetFileName();
			String method = frame.GetMethod().ToString();

			String logMsg = String.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}]",
				message, file, method, line, errorMsg);

			Win32.OutputDebugString(logMsg);
		}

		public static void LogException(String message, String errorMsg, Exception innerException)
		{
			System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(1, true);

			int line = frame.GetFileLineNumber();
			string file = frame.GetFileName();
			String method = frame.GetMethod().ToString();
			String innerMsg = string.Empty;
			// A null inner exception leaves the parentheses empty, for example "Error :
			// timeout()".
			if( innerException == null)
			{
				innerMsg = string.Empty;
			}
			else
			{
				innerMsg = innerException.ToString();
			}
			String logMsg = String.Format("[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}({5})]",
				message, file, method, line, errorMsg, innerMsg);

			Win32.OutputDebugString(logMsg);
		}
	}
}
