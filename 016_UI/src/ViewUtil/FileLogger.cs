/*
 * Buffers log lines in memory and writes them to a per-process text file on a background thread.
 * WriteLog appends a timestamped line under a lock on the buffer and signals an AutoResetEvent.
 * The flush thread wakes, takes and clears the buffer under the same lock, then appends the text
 * to the file outside the lock, so callers are not blocked by disk I/O. Because the event
 * auto-resets, several writes made before one wake are flushed together. Stop ends the loop after
 * one more flush.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace UI.ViewUtil
{
    /// <summary>
    /// Simple log class
    /// </summary>
    public sealed class FileLogger : ILog
    {
        /// <summary>
        /// The single shared instance; its constructor starts the flush thread.
        /// </summary>
        private static readonly FileLogger instance = new FileLogger();
        private const int InitialBufferSize = 2048;

        private LogLevel currentLevel;
        private string fileName;
        private StringBuilder localBuffer;

        private AutoResetEvent evtWrite;
        private Thread thread;
        private bool run = true;


        /// <summary>
        /// Instance property (Singleton)
        /// </summary>
        public static FileLogger Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// LogFile
        /// </summary>
        public string LogFile
        {
            get
            {
                return fileName;
            }
        }

        private FileLogger()
        {
            currentLevel = LogLevel.ALL;

            // The name combines the start-up folder, the date at construction as yyyyMMdd, and the
            // process id, so two running processes get separate files and one process keeps the
            // same file even past midnight.
            fileName = Path.Combine(
                Application.StartupPath,
                string.Format("AllShareLog_{0:yyyyMMdd}_{1}.txt", DateTime.Now.Date, Process.GetCurrentProcess().Id));

            localBuffer = new StringBuilder(InitialBufferSize);

            evtWrite = new AutoResetEvent(false);

            thread = new Thread(ThreadFlushProc);
            // A background thread does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Current log level
        /// </summary>
        public LogLevel Level
        {
            get { return currentLevel; } 
        }

        /// <summary>
        /// 로그에 대해 stop
        /// </summary>
        public void Stop()
        {
            // Clearing run and then signalling lets the thread finish its current pass, flushing
            // whatever is buffered, and then leave the loop.
            run = false;
            evtWrite.Set();
        }

        
        private void ThreadFlushProc(object state)
        {
            while (run)
            {
                evtWrite.WaitOne();

                string content = string.Empty;

                lock (localBuffer)
                {
                    content = localBuffer.ToString();
                    localBuffer.Length = 0;
                }

                try
                {
                    using (StreamWriter sw = new StreamWriter(this.fileName, true))
                    {
                        if (content.Length > 0)
                        {
                            sw.Write(content);
                        }
                    }
                }
                catch (IOException)
                {
                    lock (localBuffer)
                    {
                        // On an IOException the taken text is put back at the front, ahead of
                        // anything logged in the meantime, so line order is kept; it is written on
                        // the next signal.
                        localBuffer.Insert(0, content);
                    }
                }
            }
        }

        private void WriteLog(LogLevel level, string message)
        {
            if (level <= currentLevel)
            {
                lock (localBuffer)
                {
                    // Each line is the local time to the millisecond, the level name, the message,
                    // and a bare newline character.
                    localBuffer.AppendFormat("{0:yyyy-MM-dd HH:mm:ss.fff} ", DateTime.Now);
                    localBuffer.AppendFormat("{0} ", level);
                    localBuffer.AppendFormat("{0}", message);
                    localBuffer.AppendFormat("\n");
                }

                evtWrite.Set();
            }
        }

        /// <summary>
        /// Log a message in the specified level
        /// </summary>
        public void Log(LogLevel level, string message)
        {
            WriteLog(level, message);
        }

        /// <summary>
        /// Write a formatted string 
        /// </summary>
        public void Log(LogLevel level, string format, params object[] args)
        {
            WriteLog(level, string.Format(format, args));
        }

        /// <summary>
        /// Write an exception in the log
        /// </summary>
        public void Log(LogLevel level, Exception e)
        {
            WriteLog(level, e.ToString());
        }

        /// <summary>
        /// Log a message and the details of an exception
        /// </summary>
        public void Log(LogLevel level, string message, Exception e)
        {
            WriteLog(level, string.Format("{0} {1}", message, e.ToString()));
        }
    }
}
