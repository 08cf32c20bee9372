namespace QUADATO
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// .NET events of the player's dispatch event interface; the event provider attaches them to
    /// the control's connection point.
    /// </summary>
    [ComEventInterface(typeof(_IDSCDMPlayerEvents), typeof(_IDSCDMPlayerEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _IDSCDMPlayerEvents_Event
    {
        event _IDSCDMPlayerEvents_PlayStateChangedEventHandler PlayStateChanged;
        event _IDSCDMPlayerEvents_PlayPositionChangedEventHandler PlayPositionChanged;
        event _IDSCDMPlayerEvents_PlayErrorEventHandler PlayError;
        event _IDSCDMPlayerEvents_FullScreenChangedEventHandler FullScreenChanged;
    }
}
