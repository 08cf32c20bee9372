/*
 * Handles a stop message for the local player. A player that is already STOPPED counts as success.
 * Otherwise Stop is called, and when it succeeds the player leaves DMR mode. Execute returns 0 for
 * success and -1 when Stop fails.
 */
using System.Windows;

using Util = Common.Util;
using DLNA = AllShareDLNADmrStack.DMR.DeviceData;

using AllShare.Media.Player;
using AllShareCore.Models;
using Definition = AllSharePlayer.DMR.Behavior.DmrEnumDefinition;


namespace AllSharePlayer.DMR.Behavior
{
    public class DmrStopMsgExe : IDmrMsgExe
    {
        int IDmrMsgExe.Execute()
        {
            if (PlayerMainModel.Instance.LocalPlayerM.PlayControlValues.PlayState == AllShare.Media.Player.PlayerState.STOPPED)
                return 0;

            if (PlayerMainModel.Instance.LocalPlayerM.PlayControlValues.Stop())
            {
                PlayerMainModel.Instance.LocalPlayerM.PlayControlValues.IsDMRMode = false;
                return 0;
            }
            else
                return -1;
        }
    }
}
