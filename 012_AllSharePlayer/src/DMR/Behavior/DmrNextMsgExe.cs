/*
 * Implements IDmrMsgExe explicitly with an Execute that does no work and returns 0.
 */
namespace AllSharePlayer.DMR.Behavior
{
    public class DmrNextMsgExe: IDmrMsgExe   
    {
        #region IDmrMsgExe 멤버

        int IDmrMsgExe.Execute()
        {
            return 0;
        }

        #endregion
    }
}
