/*
 * The methods pass shared-folder, scan-state and deny requests straight to native functions
 * imported from NativeMethods, without adding state of their own.
 */
using System.Collections;
using static AllShareDMSWrap.NativeMethods;

namespace AllShareDMSWrap
{
    public partial class ContentDirectoryManager
    {
        public void AddContentDirectory(string path)
        {
            FolderCDP_addFolder(path);
        }

        public void RemoveContentDirectory(string path)
        {
            FolderCDP_removeFolder(path);
        }

        public ArrayList GetContentDirectories()
        {
            // The native folder collection is copied into a new ArrayList, so the caller gets a
            // snapshot of the folders.
            return new ArrayList(FolderCDP_getFolders());
        }

        public bool IsOnScanning()
        {
            // The native function returns an int, and any nonzero value counts as running.
            return FS_IsRunning() != 0;
        }

        /// <summary>
        /// Queues every shared folder for a scan, one after another.
        /// </summary>
        public void ScanEntireSharingFolder()
        {
            // The folder list is read once, and ScanSharingFolder is called for each path in the
            // order the native call returns them.
            foreach (string folder in FolderCDP_getFolders())
            {
                ScanSharingFolder(folder);
            }
        }

        public void SendDeny(string macAddress)
        {
            ClientAccessManager_sendDeny(macAddress);
        }
    }
}
