
/*
 * Implements the DMR zoom executor as a no-op that returns 0.
 */
namespace AllSharePlayer.DMR.Behavior
{
    public class DmrZoomMsgExe : IDmrMsgExe
    {
        int IDmrMsgExe.Execute()
        {
            return 0;
        }
    }
}
