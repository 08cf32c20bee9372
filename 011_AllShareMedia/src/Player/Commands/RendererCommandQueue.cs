/*
 * Enqueue adds a command and starts a worker thread if none is alive. The worker dequeues under
 * the same lock and executes each command outside it. A success goes to the Done callback, a
 * UPnPException goes to Failed, and any other exception is only written to the debug output.
 * ToErrorCode turns a failed command and its UPnP code into the player's ErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DLNA;

namespace AllShare.Media.Player.Commands
{
    /// <summary>
    /// Runs renderer commands one by one on a background worker, as PhotoSlidePlayer does, and
    /// reports each result or UPnP error to the player that queued it.
    /// </summary>
    internal class RendererCommandQueue
    {
        public delegate void CommandDone(ICommand command, DLNA.Action result);
        public delegate void CommandFailed(ICommand command, UPnPException error);

        /// <summary>
        /// All reads and writes of the queue and of the worker field happen under ThreadLock.
        /// </summary>
        private readonly Queue<ICommand> MessageQueue = new Queue<ICommand>();
        private readonly object ThreadLock = new object();
        private readonly string Name;
        private readonly CommandDone Done;
        private readonly CommandFailed Failed;
        private Thread MessageExeThread;

        public RendererCommandQueue(string name, CommandDone done, CommandFailed failed)
        {
            Name = name;
            Done = done;
            Failed = failed;
        }

        public int Count
        {
            get { lock (ThreadLock) return MessageQueue.Count; }
        }

        public void Enqueue(ICommand command)
        {
            lock (ThreadLock)
            {
                MessageQueue.Enqueue(command);
                // The worker exits once the queue is empty, so a later enqueue starts a new one.
                if (MessageExeThread == null || !MessageExeThread.IsAlive)
                {
                    MessageExeThread = new Thread(CommandExecuteThreadProc) { Name = Name, IsBackground = true };
                    MessageExeThread.Start();
                }
            }
        }

        public void Clear()
        {
            // Only waiting commands are dropped. A command already taken by the worker still runs
            // and is reported.
            lock (ThreadLock) MessageQueue.Clear();
        }

        private void CommandExecuteThreadProc()
        {
            while (true)
            {
                ICommand command;
                lock (ThreadLock)
                {
                    // The worker clears its field and ends under the same lock Enqueue takes. A
                    // command added at that moment either is seen here or makes Enqueue start a
                    // fresh worker, so none is left waiting.
                    if (MessageQueue.Count == 0)
                    {
                        MessageExeThread = null;
                        return;
                    }
                    command = MessageQueue.Dequeue();
                }

                try
                {
                    // Done runs on the worker thread, and a UPnPException thrown by Done itself
                    // also ends up in Failed.
                    Done(command, command.Execute());
                }
                catch (UPnPException e)
                {
                    Failed(command, e);
                }
                catch (Exception e)
                {
                    // Neither callback runs here, so the player hears nothing about this command,
                    // and the loop goes on to the next one.
                    Win32.OutputDebugString("[" + Name + "] " + command.Command + " : " + e.Message);
                }
            }
        }

        /// <summary>
        /// The player error for a failed command: SetAVTransportURI 401/801 access denied, 14 timeout;
        /// Play 705 invalid state; otherwise the command's own error.
        /// </summary>
        public static ErrorCode ToErrorCode(RendererCommand command, int code)
        {
            // For example, SetAVTransportURI with 801 gives DMR_SETAVT_ACCESS_DENIE and with 500
            // gives DMR_SETMEDIA_ERROR. Play with 705 gives INVALID_STATE. Any command not listed
            // gives UNKNOWN, whatever the code.
            switch (command)
            {
                case RendererCommand.SetAVTransportURI:
                    if (code == 401 || code == 801) return ErrorCode.DMR_SETAVT_ACCESS_DENIE;
                    if (code == 14) return ErrorCode.DMR_SETAVT_TIMEOUT;
                    return ErrorCode.DMR_SETMEDIA_ERROR;
                case RendererCommand.Play: return code == 705 ? ErrorCode.INVALID_STATE : ErrorCode.DMR_PLAY_ERROR;
                case RendererCommand.Pause: return ErrorCode.DMR_PAUSE_ERROR;
                case RendererCommand.Stop: return ErrorCode.DMR_STOP_ERROR;
                case RendererCommand.Seek: return ErrorCode.DMR_SEEK_ERROR;
                case RendererCommand.SetVolume:
                case RendererCommand.SetMute: return ErrorCode.DMR_SETVOLUME_ERROR;
                default: return ErrorCode.UNKNOWN;
            }
        }
    }
}
