/*
 * Browses the direct children of a DLNA object on a background thread and passes the result to the
 * subclass through OnBrowseCompleted, which runs on that worker thread, not on the caller's
 * thread.
 */
using System;
using System.Collections.Generic;
using DLNA;
using DLNA.Media;
using System.Threading;
using DLNA.Controller.Server;

namespace AllShareCore.Models
{
    public abstract class BrowsableBase
    {
        protected DMS Server;
        protected abstract void OnBrowseCompleted(Exception Error, List<DlnaMedia> list);

        public BrowsableBase(DMS server)
        {
            this.Server = server;
        }

        public void BrowseAsync(string objectID)
        {
            Thread th = new Thread(new ParameterizedThreadStart(BrowseElementThreadProc));
            th.IsBackground = true;
            th.Priority = ThreadPriority.AboveNormal;
            th.Start(objectID);
        }

        private void BrowseElementThreadProc(object param)
        {
            List<DlnaMedia> list = new List<DlnaMedia>();
            Exception ex = null;
            try
            {
                list = Server.Browse((string)param, BrowseFlag.BROWSE_DIRECT_CHILDREN, "*", string.Empty);
            }
            catch (Exception e)
            {
                ex = e;
            }
            finally
            {
                // Runs in finally, so each BrowseAsync call reports back exactly once: on failure
                // with the exception and the empty list created above, on success with a null
                // error.
                OnBrowseCompleted(ex, list);
            }
        } 
    }
}
