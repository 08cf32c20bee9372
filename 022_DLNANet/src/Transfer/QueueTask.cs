using System.Collections.Generic;
using System.Linq;
using DLNA.Media;
namespace DLNA.Net.Transfer
{
    /// <summary>
    /// 传输资源
    /// </summary>
    public class TransferTask
    {
        public DlnaMedia SourceMedia { get; set; }
        public string Destination { get; set; }
        public string LocalFilePath { get; set; }
        public int UID { get; set; }
        public DLNA.Device device { get; set; }
        /// <summary>
        /// LocalFilePath defaults to an empty string rather than null, and device to null.
        /// </summary>
        public TransferTask(DlnaMedia source, string dest, int uid)
        {
            SourceMedia = source;
            Destination = dest;
            UID = uid;
            LocalFilePath = string.Empty;
            device = null;
        }
        public TransferTask(DlnaMedia source, string dest, string localFilePath, int uid)
        {
            SourceMedia = source;
            Destination = dest;
            UID = uid;
            LocalFilePath = localFilePath;
            device = null;
        }
        public TransferTask(DlnaMedia source, string dest, string localFilePath, int uid, Device device)
        {
            SourceMedia = source;
            Destination = dest;
            UID = uid;
            LocalFilePath = localFilePath;
            this.device = device;
        }
    }
    /// <summary>
    /// 传输任务队列
    /// </summary>
    public class TaskQueue<T> : List<T>
    {
        //
        // 摘要:
        //     Initializes a new instance of the System.Collections.Generic.List`1 class that
        //     is empty and has the default initial capacity.
        public TaskQueue() : base() { }
        //
        // 摘要:
        //     Gets the queue task
        //
        // 返回结果:
        //     Returns the object that removed from the System.Collections.Generic.Queue`1.
        public T Dequeue()
        {
            // Taking the first item and removing it under one lock keeps two threads from
            // dequeuing the same task.
            lock (LockObject)
            {
                // First() throws InvalidOperationException on an empty queue, so callers must
                // check Count first.
                var result = this.First();
                // Remove deletes the first equal item, which is the head itself, so duplicates
                // still leave in insertion order.
                base.Remove(result);

                return result;
            }
        }
        //
        // 摘要:
        //     Adds an object to the end of the System.Collections.Generic.Queue`1.
        //
        // 参数:
        //   item:
        //     The object to add to the System.Collections.Generic.Queue`1.
        public void Enqueue(T task)
        {
            lock (LockObject)
            {
                base.Add(task);
            }
        }
        //
        // 摘要:
        //     Adds an object to the end of the System.Collections.Generic.Queue`1.
        //
        // 参数:
        //   item:
        //     The object to add to the System.Collections.Generic.Queue`1.
        private new void Add(T task)
        {
            Enqueue(task);
        }
        //
        // 摘要:
        //     Removes the first occurrence of a specific object from the System.Collections.Generic.List`1.
        //
        // 参数:
        //   item:
        //     The object to remove from the System.Collections.Generic.List`1. The value can
        //     be null for reference types.
        //
        // 返回结果:
        //     true if item is successfully removed; otherwise, false. This method also returns
        //     false if item was not found in the System.Collections.Generic.List`1.
        private new bool Remove(T task)
        {
            lock (LockObject)
            {
                return base.Remove(task);
            }
        }
        /// <summary>
        /// A private lock object, so outside code locking on the list cannot deadlock with it.
        /// </summary>
        private object LockObject = new object();
    }
}
