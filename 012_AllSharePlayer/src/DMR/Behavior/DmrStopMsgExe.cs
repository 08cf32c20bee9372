/*
 * Carries out a DMR stop request on one player controller, chosen by the mini-player mode flag. It
 * returns -1 when no controller is available or Stop fails. It returns 0 when playback is already
 * stopped, or after a successful stop, which also clears IsDMRMode on that controller.
 */
using AllShare.Media.Player;
using AllShareCore.Models;
using Common.Util;

namespace AllSharePlayer.DMR.Behavior
{
    // Stop
    public class DmrStopMsgExe : IDmrMsgExe
    {
        int IDmrMsgExe.Execute()
        {
            AllShareLogger.OutputDebugString("DmrStopMsgExe execute() !!!");
            
            PlayerControllerModel playControlModel = null;

            if (RegistryManager.IsMiniPlayerMode)
            {
                playControlModel = PlayerMainModel.Instance.LocalPlayerM.PlayControlValues;
            }
            else
            {
                playControlModel = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            if (playControlModel == null)
                return -1;

            // An already stopped player counts as success, so Stop is not called a second time.
            if (playControlModel.PlayState == PlayerState.STOPPED)
                return 0;

            if (playControlModel.Stop())
            {
                playControlModel.IsDMRMode = false;
                return 0;
            }

            return -1;
        }
    }
}
