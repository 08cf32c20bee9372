/*
 * Pauses the local player's playback for a DMR message, returning 0 when the pause call succeeds
 * and -1 otherwise.
 */
using AllShareCore.Models;
using AllShare.Media.Player;

namespace AllSharePlayer.DMR.Behavior
{
    public class DmrPauseMsgExe : IDmrMsgExe
    {
        int IDmrMsgExe.Execute()
        {
            if (!PlayerMainModel.Instance.LocalPlayerM.PlayControlValues.Pause())
                return -1;
            else
                return 0;
        }
    }
}
