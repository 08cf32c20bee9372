/*
 * Implements IDmrMsgExe with an Execute that does no work and returns 0.
 */
namespace AllSharePlayer.DMR.Behavior
{
    public class DmrHandMsgExe : IDmrMsgExe
    {
        #region Implements IDmrMsgExe Members

        int IDmrMsgExe.Execute()
        {
            return 0;
        }

        #endregion

    }
}
