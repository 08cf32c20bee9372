/*
 * Declares the delegate signatures for the wrapper's notifications: backup, download, upload,
 * scan, client access, HTTP and UPnP traffic, shutdown and wake-up. Delegates that report a client
 * all share the same (ip, userAgent, macAddr) shape. The backup and download start and finish
 * delegates pass an UploadGroup.
 */
namespace AllShareDMSWrap
{
    public delegate void AutoBackupCompletedEventHandler(UploadGroup arg);
    /// <summary>
    /// Every argument except the port is passed as a string, including size and date, so
    /// subscribers must parse them themselves.
    /// </summary>
    public delegate void AutoBackupCreateObjectEventHandler(string ip, int port, string filePath, string size, string title, string date, string upnpClass, string uploadItemID, string uploadDeviceType, string uploadDeviceName);
    /// <summary>
    /// The parameter order here is (status, filePath, contentLength), unlike the upload delegates
    /// below, which take contentLength before filePath.
    /// </summary>
    public delegate void AutoBackupHttpPostEventHandler(int status, string filePath, int contentLength);
    public delegate void AutoBackupStartedEventHandler(UploadGroup arg);
    public delegate void ClientAccessEventHandler(string ip, string userAgent, string macAddr);
    public delegate void ClientIPChangedEventHandler(string ip, string userAgent, string macAddr);
    public delegate void ClientUserAgentChangedEventHandler(string ip, string userAgent, string macAddr);
    public delegate void DownloadCompletedEventHandler(UploadGroup arg);
    public delegate void DownloadStartedEventhandler(UploadGroup arg);
    public delegate void HttpGetRequestReceivedEventHandler();
    public delegate void HttpGetResponsedEventHandler();
    public delegate void ScanCanceledEventHandler(string path);
    public delegate void ScanCompletedEventHandler(string s);
    public delegate void ScanProgressChangedEventHandler();
    public delegate void ScanStartedEventHandler(string s);
    public delegate void SystemOffStartedEventHandler(int count);
    /// <summary>
    /// The three upload delegates share one signature, so a single handler method can be attached
    /// to any of them.
    /// </summary>
    public delegate void UploadCompletedChangedEventHandler(int contentLength, string filePath);
    public delegate void UploadProgressChangedEventHandler(int contentLength, string filePath);
    public delegate void UploadStartedChangedEventHandler(int contentLength, string filePath);
    public delegate void UpnpActionReceivedEventHandler(string ip, string userAgent, string macAddr);
    public delegate void UpnpActionResponsedEventHandler();
    public delegate void WakeUpStartedEventHandler(string systemTime, string wakeUpTime);
}
