/*
 * Provides two logging paths. On the static path, Initialize finds an install folder in the
 * registry, falling back to a fixed folder, creates it and opens one log file kept open by a
 * static field; Log then writes timestamped lines to it only while DebugMode is true. The static
 * LogException overloads add the caller's file, method and line and send the text to the debugger.
 * On the instance path, the singleton keeps a list of ILogger observers, and AddLogMessage and
 * AddLogException format a timestamped line and queue it on each observer, such as a FileLogger.
 * DebugMode gates both the static Log and FileLogger.EnqueueMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Win32;
using AllShareRemote.Util;

namespace AllShareRemote.Util
{
    public class Logger
    {
        private static Logger instance = null;
        /// <summary>
        /// Both Log and FileLogger.EnqueueMessage read this shared switch, and both discard
        /// messages while it is false.
        /// </summary>
        public static bool DebugMode = false;
        /// <summary>
        /// Initialize opens this writer, and Log writes nothing until it has.
        /// </summary>
        static StreamWriter log = null;
        private static string LogFile = "";

        List<ILogger> mObservers;
        public static Logger Instance
        {
            get
            {
                lock (typeof(Logger))
                {
                    if (instance == null)
                    {
                        instance = new Logger();
                    }
                    return instance;
                }
            }
        }

        private Logger()
        {
            mObservers = new List<ILogger>();
        }

        /// <summary>
        /// initialize dmsLogger
        /// </summary>
        public static void Initialize()
        {
            string regkeyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\AllShare\DMS";
            string logFileName = @"AllShareDMS.log";

            // GetValue returns null when the key is missing and string.Empty when the value is
            // missing; either way the fixed folder is used. A value that is not a string makes the
            // cast throw.
            string logFolder = (string)Registry.GetValue(regkeyPath, "InstallPath", string.Empty);
            if (string.IsNullOrEmpty(logFolder) == true)
                logFolder = @"C:\AllShare";

            string debugKey = (string)Registry.GetValue(regkeyPath, "DebugMode", string.Empty);
            if ( string.IsNullOrEmpty(logFolder) == true )
                DebugMode = false;

            LogFile = Path.Combine(logFolder, logFileName);

            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }
            if (!File.Exists(LogFile))
            {
                // Either branch leaves the writer at the end of the file: a new file is created,
                // or the existing one is appended to.
                log = new StreamWriter(LogFile);
            }
            else
            {
                log = File.AppendText(LogFile);
            }
            // This line is written only if DebugMode is already true at this point.
            Log("<<<<< AllShare DMS Logger Start >>>>>");
        }

        public static void Log(string strLogText)
        {
            if (DebugMode == true && log != null)
            {
                log.WriteLine("[" + DateTime.Now + "] " + strLogText);
            }
        }

        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        public static extern int OutputDebugString(string lpOutputString);

        /// <summary>
        /// Log Exception, show File/Method/Line
        /// </summary>
        /// <param name="message"></param>
        public static void LogException(string message)
        {
            // Frame 1 is the method that called LogException, so the file, method and line
            // reported are those of the logging code. Without debug symbols the file name is null
            // and the line is 0.
            StackFrame frame = new StackFrame(1, true);
            int lineNumber = frame.GetFileLineNumber();
            string fileName = frame.GetFileName();
            string method = frame.GetMethod().ToString();
            string format = "[" + DateTime.Now + "] " + "[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}]";

            string str = string.Format(format, message, fileName, method, lineNumber);
            OutputDebugString(str);
        }


        public static void LogException(string message, string errorMsg)
        {
            StackFrame frame = new StackFrame(1, true);
            int lineNumber = frame.GetFileLineNumber();
            string fileName = frame.GetFileName();
            string method = frame.GetMethod().ToString();
            string format = "[" + DateTime.Now + "] " + "[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}]";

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
            // A null inner exception leaves the parentheses empty, for example "Error :
            // timeout()".
            if ( innerException == null )
                exception = string.Empty;
            else
                exception = innerException.ToString();
            
            string format = "[" + DateTime.Now + "] " + "[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}({5})]";
            string str = string.Format(format, message, fileName, method, lineNumber, errorMsg, exception);
            OutputDebugString(str);
        }
        /// <summary>
        /// Regster Observer
        /// </summary>
        /// <param name="observer"></param> 
        public void RegisterObserver(ILogger observer)
        {
            // Contains uses Equals, so registering the same observer twice still delivers each
            // message to it once.
            if (!mObservers.Contains(observer))
            {
                mObservers.Add(observer);
            }
        }

        /// <summary>
        /// Add Log Message with time
        /// Date, time
        /// </summary>
        /// <param name="message"></param>
        public void AddLogMessage(string message)
        {
            // The timestamp follows the current culture's format. EnqueueMessage is called on each
            // observer in registration order, on the caller's thread.
            string logMessage = string.Format("{0} - {1}", DateTime.Now.ToString(), message);

            foreach (ILogger observer in mObservers)
            {
                observer.EnqueueMessage(logMessage);
            }
        }

        /// <summary>
        /// Exception Log : File Name, File Line Number, Method, Message
        /// </summary>
        /// <param name="message"></param>
        public void AddLogException(string message)
        {
            // This uses the same caller-frame lookup as the static overloads, but sends the line
            // to the observers instead of the debugger.
            StackFrame frame = new StackFrame(1, true);
            int lineNumber = frame.GetFileLineNumber();
            string fileName = frame.GetFileName();
            string method = frame.GetMethod().ToString();
            string format = "[" + DateTime.Now + "] " + "[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}]";

            string str = string.Format(format, message, fileName, method, lineNumber);

            foreach (ILogger observer in mObservers)
            {
                observer.EnqueueMessage(str);
            }
        }
                 
        public void AddLogException(string message, string errorMsg, Exception innerException)
        {
            StackFrame frame = new StackFrame(1, true);
            int lineNumber = frame.GetFileLineNumber();
            string fileName = frame.GetFileName();
            string method = frame.GetMethod().ToString();
            
            string exception = string.Empty;
            if (innerException == null)
                exception = string.Empty;
            else
                exception = innerException.ToString();

            string format = "[" + DateTime.Now + "] " + "[EXCEPTION] {0} [File : {1}, Method : {2}, Line : {3}, Error : {4}({5})]";
            string str = string.Format(format, message, fileName, method, lineNumber, errorMsg, exception);

            foreach (ILogger observer in mObservers)
            {
                observer.EnqueueMessage(str);
            }
        }     
    }


}
