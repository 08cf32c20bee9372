/*
 * Declares the callback signatures through which browse, search, command, transfer, device
 * discovery and renderer state results are handed back to callers. Each takes the finished result
 * object, or for transfers the media, a percentage and an identifier, so a handler can match a
 * reply to its request without shared state.
 */
using System.ComponentModel;
using System.Net;
using AllShare.SMP.Net;

namespace AllShare.SMP
{
    public delegate void BrowseComplete(BrowseResponse result);
    public delegate void SearchComplete(BrowseResponse result);
    public delegate void CommadResponseReceived(CommandResponseInfo response);
    internal delegate void CreateObjectResponseReceived(CreateObjectResponse response);
    public delegate void CurrentTransportActionReceived(string UDN, string result);
    public delegate void DeviceDescribed(SubscribeInfo info);

    public delegate void DownloadComplete(string mediaURI, string destFilePath, AsyncCompletedEventArgs e);
    public delegate void DownloadProgressChanged(string mediaURI, int percentage, string destFilePath);
    /// <summary>
    /// Completion details come in System.Net's UploadDataCompletedEventArgs, so errors and
    /// cancellation travel in that object rather than as separate parameters.
    /// </summary>
    public delegate void UploadComplete(UploadMedia media, int UID, UploadDataCompletedEventArgs e);
    public delegate void UploadProgressChanged(UploadMedia media, int percentage, int UID);

    public delegate void MediaRendererAdded(IDMR renderer);
    public delegate void MediaRendererRemoved(IDMR renderer);
    public delegate void MediaServerAdded(IDMS server);
    public delegate void MediaServerRemoved(IDMS server);

    public delegate void MuteStateReceived(MuteInfo info);
    public delegate void PositionInfoReceived(PositionInfo info);
    public delegate void ProtocolInfoReceived(ProtocolInfo info);
    public delegate void SystemUpdateIDReceived(string deviceUDN, string id, bool isSuccess);
    public delegate void TransportInfoReceived(TransportInfo info);
    public delegate void VolumeReceived(VolumeInfo info);
}
