/*
 * Two IDmrMsgExe implementations whose explicitly implemented Execute does no work and returns 0.
 */
namespace AllSharePlayer.DMR.Behavior
{
    public class DmrMessageMsgExe : IDmrMsgExe
    {
        int IDmrMsgExe.Execute()
        {
            return 0;
        }
    }

    public class DmrHandMsgExe : IDmrMsgExe
    {
        int IDmrMsgExe.Execute()
        {
            return 0;
        }
    }
}
