/*
 * Holds the browse state for one media server: the server objects, a browse counter, a request id,
 * start and end times, and a queue of items whose thumbnails still need fetching. The constructor
 * calls Initialize before it assigns dmsObject, so the object-list clearing in Initialize is
 * skipped at construction and only runs on later calls.
 */
using System;
using System.Collections.Generic;
using AllShare.SMP;
using System.Collections;
using Database.Object;

namespace ContentsAggregation.Data
{
    public class TargetDevice : System.IDisposable
    {
        public DMSDevice dmsObject = null;
        public DMS dms = null;        
        public int browseCount = 0;        
        public int requestID = 0;        
        public bool IsAddToLibrary = false;
        public bool IsAllShareDMS = false;        
        /// <summary>
        /// This queue is not generic, so DequeueThumbnailItem casts each entry to ItemObject, and
        /// an entry of any other type comes back as null.
        /// </summary>
        public Queue ThumbnailDownloadQueue = new Queue();
        public DateTime StartTime = DateTime.Now;
        public DateTime EndTime = DateTime.Now;

        public TargetDevice(DMSDevice dmsObj, DMS dms)
        {
            this.Initialize();
            this.dms = dms;
            this.dmsObject = dmsObj;
        }

        public void Dispose()
        {
            ThumbnailDownloadQueue.Clear();
        }

        public void Initialize()
        {
            IsAddToLibrary = false;
            browseCount = 1;

            ThumbnailDownloadQueue.Clear();

            if (dmsObject != null)
            {
                lock (dmsObject.ObjectList)
                {
                    dmsObject.ObjectList.Clear();
                }
            }
        }

        public void EnqueueThumbnailItem(ItemObject ObjectItem)
        {
            this.ThumbnailDownloadQueue.Enqueue(ObjectItem);
        }

        /// <summary>
        /// Queue.Dequeue throws InvalidOperationException when the queue is empty, so callers check
        /// Count first.
        /// </summary>
        public ItemObject DequeueThumbnailItem()
        {
            return this.ThumbnailDownloadQueue.Dequeue() as ItemObject;
        }
    }
}
