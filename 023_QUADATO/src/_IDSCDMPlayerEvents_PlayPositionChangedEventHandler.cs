/*
 * Delegate matching PlayPositionChanged; it carries the new play position as a 64-bit unsigned
 * value.
 */
namespace QUADATO
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _IDSCDMPlayerEvents_PlayPositionChangedEventHandler([In] ulong ullNewPlayPos);
}
