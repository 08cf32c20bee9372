/*
 * Forwards folder scanning and network announcements to native functions. Scanning marshals the
 * folder path into unmanaged memory around the native call. The two announcements call one native
 * function and differ only in the code they pass.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;
using static AllShareDMSWrap.NativeMethods;

namespace AllShareDMSWrap
{
    public partial class ContentDirectoryManager
    {
        // Methods

        public unsafe void ScanSharingFolder(string shareFolder)
        {
            // The Unicode copy lives only for the FS_Run call and is released with GlobalFree
            // afterwards.
            char* shareFolderPtr = (char*)Marshal.StringToHGlobalUni(shareFolder).ToPointer();
            FS_Run(shareFolderPtr);
            GlobalFree(shareFolderPtr);
        }

        public bool StopScan()
        {
            // Returns true only when FS_Cancel returns 0.
            return FS_Cancel() == 0;
        }

        public unsafe void SendAlive()
        {
            ContentDirectoryPresenter_sendAlive(ContentDirectoryPresenter_getItemRepository(), 0x66, 0, 0);
        }

        public unsafe void SendByeBye()
        {
            ContentDirectoryPresenter_sendAlive(ContentDirectoryPresenter_getItemRepository(), 0x65, 0, 0);
        }
    }
}
