/*
 * Declares six void delegate types: one takes an IP and user-agent string pair, and the other five
 * take a single string.
 */
namespace AllShareDmsUtil.Manager
{
    public delegate void ClientAccessEventHandler(string ip, string userAgent);

    public delegate void BackupStartedEventHandler(string s);

    public delegate void BackupProgressChangedEventHandler(string s);

    public delegate void BackupCompletedEventHandler(string s);

    public delegate void ScanStartedEventHandler(string s);

    public delegate void ScanCompletedEventHandler(string s);

}
