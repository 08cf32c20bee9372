/*
 * Player states numbered 0 to 5, with Stopped as 0 and therefore the default; casting a number
 * outside this range gives an unnamed value.
 */
namespace QUADATO
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("6B62607B-7675-4BFF-B108-57516DC9CA67")]
    public enum ePlayerState
    {
        ePlayerState_MediaFinished = 5,
        ePlayerState_FBScan = 4,
        ePlayerState_FFScan = 3,
        ePlayerState_Running = 2,
        ePlayerState_Paused = 1,
        ePlayerState_Stopped = 0
    }
}
