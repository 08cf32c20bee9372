/*
 * Writes log lines to a file on a background thread. EnqueueMessage queues a line only while
 * Logger.DebugMode is true, then starts a writer thread if none is running. The writer drains the
 * queue, opening the file in append or create mode and closing it again around every single
 * message, and it exits once the queue is empty. Logger reaches this class as a registered ILogger
 * observer through AddLogMessage and AddLogException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Collections;
using AllShareRemote.Util;

namespace AllShareRemote.Util
{
    public class FileLogger : ILogger
    {


        private string mFileName;
        public string FileName
        {
            get { return mFileName; }
        }

        private StreamWriter mLogFile;

        Thread MessageExeThread;
        /// <summary>
        /// The synchronized wrapper makes each Enqueue and Dequeue call thread-safe. The lock in
        /// EnqueueMessage also keeps each enqueue together with the check that a writer thread is
        /// running.
        /// </summary>
        Queue MessageQueue = Queue.Synchronized(new Queue());

        public FileLogger(string fileName)
        {
            mFileName = fileName;
        }

        /// <summary>
        /// Open logs for write
        /// </summary>
        public void Open()
        {
            // Each Open replaces mLogFile, so Close must follow before the next Open. Close throws
            // NullReferenceException if Open was never called.
            if (!File.Exists(mFileName))
            {
                mLogFile = new StreamWriter(FileName);
            }
            else
            {
                mLogFile = File.AppendText(FileName);
            }
        }

        /// <summary>
        /// close log
        /// </summary>
        public void Close()
        {
            mLogFile.Close();
        }

        /// <summary>
        /// write message logs to file
        /// </summary>
        /// <param name="logMessage"></param>
        public void ProcessLogMessage(string logMessage)
        {
            mLogFile.WriteLine(logMessage);
        }

        /// <summary>
        /// enqueueu for multithreading
        /// </summary>
        /// <param name="msg"></param>
        public void EnqueueMessage(string msg)
        {
            if (Logger.DebugMode == true)
            {
                lock (MessageQueue)
                {
                    MessageQueue.Enqueue(msg);
                    StartMessageExecution();
                }
            }
        }

        /// <summary>
        /// message queue excute
        /// </summary>
        private void StartMessageExecution()
        {
            // A new thread starts only when none exists or the last one has finished. While a
            // writer is alive, a new message is left for it to pick up.
            if (MessageExeThread == null || !MessageExeThread.IsAlive)
            {
                MessageExeThread = null;
                MessageExeThread = new Thread(ProcessMessage);
                MessageExeThread.IsBackground = true;
                MessageExeThread.Priority = ThreadPriority.AboveNormal;
                MessageExeThread.IsBackground = true;
                MessageExeThread.Start();
            }
        }

        /// <summary>
        /// deququeue and write
        /// </summary>
        private void ProcessMessage()
        {
            try
            {
                // Opening and closing around each message pushes every line to disk before the
                // next one, at the cost of one file open per line.
                while (MessageQueue.Count > 0)
                {
                    Open();
                    string message = (string)MessageQueue.Dequeue();
                    if (message != null)
                        ProcessLogMessage(message);

                    Close();
                }
            }
            catch (Exception ex)
            {
                // Failures go to the debugger output, not to the file, and end this thread; the
                // next enqueue starts a fresh one.
                Logger.LogException("Log Handler Error. ", ex.Message, ex.InnerException);
            }
        }
    }
}
