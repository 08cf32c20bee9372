/*
 * Delegate matching FullScreenChanged; it passes the full-screen value to managed handlers
 * unchanged.
 */
namespace QUADATO
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _IDSCDMPlayerEvents_FullScreenChangedEventHandler([In] uint ulFullScreen);
}
