
/*
 * Implements the DMR message executor as a no-op that returns 0.
 */
namespace AllSharePlayer.DMR.Behavior
{
    public class DmrNoneMsgExe : IDmrMsgExe
    {
        int IDmrMsgExe.Execute()
        {
            return 0;
        }
    }
}
