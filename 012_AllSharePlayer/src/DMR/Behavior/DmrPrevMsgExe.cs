/*
 * Handles a DMR previous-track message by doing nothing and always returning 0.
 */
namespace AllSharePlayer.DMR.Behavior
{
    public class DmrPrevMsgExe : IDmrMsgExe
    {
        int IDmrMsgExe.Execute()
        {
            return 0;
        }
    }
}
