/*
 * Enumerates event kinds, which take implicit values 0 to 18 in declaration order, so Message is
 * the default.
 */
namespace AllShareRemote.Message
{
    public enum E_EventType
    {
        /// <summary>
        /// Inserting or reordering members shifts the number of every later member.
        /// </summary>
        Message,
        ClientAccess,
        ScanProgressChanged,
        ScanStarted,
        ScanCompleted,
        ScanCanceled,
        AutoBackupStarted,
        AutoBackupCompleted,
        AutoBackupCompletedByOtherApp,
        AutoBackupCreateObject,
        AutoBackupHttpPost,
        WakeUpStarted,
        DownloadCompleted,
        DownloadStarted,
        HttpGetRequestReceived,
        HttpGetResponsed,
        UpnpActionReceived,
        UpnpActionResponsed,
        SystemOffStarted
    }
}
