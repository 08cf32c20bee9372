/*
 * Applies a remote volume request to the controller chosen by the mini-player flag, scaling the
 * requested percentage to the controller's 0–1 range.
 */
using AllShare.DLNADmrStack;

namespace AllSharePlayer.DMR.Behavior
{
    public class DmrVolumeMsgExe : IDmrMsgExe
    {
        dmr_rparam_t param;

        public DmrVolumeMsgExe(dmr_rparam_t data)
        {
            param = data;
        }

        #region IDmrMsgExe member
        int IDmrMsgExe.Execute()
        {
            AllShareCore.Models.PlayerControllerModel pcm = null;
            if (Common.Util.RegistryManager.IsMiniPlayerMode)
            {
                pcm = AllShareCore.Models.PlayerMainModel.Instance.LocalPlayerM.PlayControlValues;
            }
            else
            {
                pcm = AllShareCore.Models.PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            if (pcm == null)
                return -1;

            // Refused until a play request has set IsDMRMode.
            if (!pcm.IsDMRMode)
                return -1;

            // Values above 100 clamp to 1, others are divided by 100: 45 gives 0.45, 250 gives 1.
            double vol = param.val.us > 100 ? 1 : param.val.us < 0 ? 0 : (param.val.us / 100d);
            if (pcm.SetVolume(vol))
                return 0;
            return -1;
        }
        #endregion
    }
}
