/*
 * Delegate matching PlayStateChanged; it forwards the new state as a raw unsigned integer.
 */
namespace QUADATO
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _IDSCDMPlayerEvents_PlayStateChangedEventHandler([In] uint ulNewState);
}
