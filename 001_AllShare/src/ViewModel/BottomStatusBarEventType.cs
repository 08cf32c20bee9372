/*
 * Kinds of event the bottom status bar distinguishes; None marks no event.
 */
namespace AllShare.ViewModel
{
    public enum BottomStatusBarEventType
    {
        None,
        OnDeviceAdded,
        OnDeviceRemoved,
        OnPlayItemsAdded,
        OnSelectionChanged,
        OnSelectedPlayerChanged,
        OnRemotePlayRequest,
        OnRefreshRequest
    }
}
