/*
 * Adapts a DMR AV transport parameter to the IDmrMsgExe contract; Execute returns 0.
 */
using AllShare;
using AllShareCore;


namespace AllSharePlayer.DMR.Behavior
{
    public class DmrSetPlayModeMsgExe : IDmrMsgExe
    {
        public DmrSetPlayModeMsgExe(AllShare.DLNADmrStack.dmr_avts_param_t data)
        {

        }

        int IDmrMsgExe.Execute()
        {
            return 0;
        }
    }
}
