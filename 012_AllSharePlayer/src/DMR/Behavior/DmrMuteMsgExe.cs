/*
 * Handles a DMR mute message by returning 0 when the local player's Mute call reports success,
 * else -1.
 */
using AllShareCore.Models;

namespace AllSharePlayer.DMR.Behavior
{
    public class DmrMuteMsgExe : IDmrMsgExe
    {
        int IDmrMsgExe.Execute()
        {
            if (PlayerMainModel.Instance.LocalPlayerM.PlayControlValues.Mute())
                return 0;
            return -1;
        }
    }
}
