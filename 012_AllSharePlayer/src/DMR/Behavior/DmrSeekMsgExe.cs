using AllShare;
using AllShareCore.Models;

namespace AllSharePlayer.DMR.Behavior
{
    /// <summary>
    /// Handles a remote controller's seek request by turning the requested position into a fraction
    /// of the playing controller's duration.
    /// </summary>
    public class DmrSeekMsgExe : IDmrMsgExe
    {
        private AllShare.DLNADmrStack.dmr_avts_param_t uridata;

        #region Constructor
        public DmrSeekMsgExe(AllShare.DLNADmrStack.dmr_avts_param_t data)
        {
            uridata = data;
        }
        #endregion

        int IDmrMsgExe.Execute()
        {
            // The seek goes to the controller that play and stop use for the mini-player setting.
            PlayerControllerModel pcm = null;
            if (Common.Util.RegistryManager.IsMiniPlayerMode)
            {
                pcm = PlayerMainModel.Instance.LocalPlayerM.PlayControlValues;
            }
            else
            {
                pcm = PlayerMainModel.Instance.MiniPlayerControllerM;
            }

            double duration = pcm.Duration;
            // Integer division drops the remainder. For example, a target of 90500 becomes 90 and
            // a target of 999 becomes 0.
            int seekTime = uridata.target / 1000;

            // With Duration 180 and a seekTime of 90, progress is 0.5.
            var progress = (double)seekTime / duration;

            // Check to range
            if (progress >= 1)
            {
                progress = 1;
            }

            bool ret = pcm.Seek(progress);

            // Returns 0 when Seek reports success and -1 otherwise.
            if (ret == true)
                return 0;
            else
                return -1;
        }
    }
}
