/*
 * Full-screen states with explicit values 0 to 3; Normal is 0, so it is what an uninitialized
 * field holds.
 */
namespace QUADATO
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("69BD51F8-115F-467C-95FD-9E12C5BD06E7")]
    public enum eFullScreenMode
    {
        eFullScreenMode_GoingToFullScreen = 3,
        eFullScreenMode_GoingToNormal = 2,
        eFullScreenMode_FullScreen = 1,
        eFullScreenMode_Normal = 0
    }
}
