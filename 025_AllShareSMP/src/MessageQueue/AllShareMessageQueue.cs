/*
 * Runs queued ISMPMessage objects one at a time on a single background thread. EnqueueMessage adds
 * a message under the lock and pulses the worker. The worker waits on the same lock while the
 * queue is empty, dequeues, then calls Execute outside the lock so producers are not blocked while
 * a message runs. Dispose clears Running, wakes the worker and aborts the thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections;

namespace AllShare.SMP.MessageQueue
{
    public class AllShareMessageQueue : IDisposable
    {
        private bool Running;
        private Thread MessageExeThread;
        /// <summary>
        /// Non-generic Queue; each item is cast back to ISMPMessage when dequeued.
        /// </summary>
        private Queue MessageQueue = new Queue();
        private object QueueLockObject = new object();

        public AllShareMessageQueue()
        {
            Running = true;
            MessageExeThread = new Thread(ExecuteCallbackRun) { IsBackground = true, Priority = ThreadPriority.Normal };
            MessageExeThread.Start();
        }

        public void Dispose()
        {
            Running = false;

            lock (QueueLockObject)
            {
                // Wakes the worker if it is blocked in Monitor.Wait so it can see Running is now
                // false.
                Monitor.Pulse(QueueLockObject);
            }

            try { MessageExeThread.Abort(); }
            catch { }
        }

        public void EnqueueMessage(ISMPMessage msg)
        {
            lock (QueueLockObject)
            {
                this.MessageQueue.Enqueue(msg);
                Monitor.Pulse(QueueLockObject);
            }
        }

        private void ExecuteCallbackRun()
        {
            try
            {
                ISMPMessage callback;

                while (Running)
                {
                    callback = null;
                    lock (QueueLockObject)
                    {
                        if (this.MessageQueue.Count <= 0)
                            Monitor.Wait(QueueLockObject);

                        callback = this.MessageQueue.Dequeue() as ISMPMessage;
                    }

                    // Running is checked again so a message dequeued after Dispose has started is
                    // dropped instead of executed.
                    if (callback != null && Running)
                    {
                        try { callback.Execute(); }
                        catch (Exception ex)
                        {
                            global::Common.Util.AllShareLogger.OutputDebugString(ex.ToString());
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // An exception from Execute is logged above and the loop goes on; other exceptions
                // end the worker thread.
                global::Common.Util.AllShareLogger.OutputDebugString(e.ToString());
            }
        }
    }
}
