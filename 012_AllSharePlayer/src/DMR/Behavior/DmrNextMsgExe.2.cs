/*
 * Message executor whose Execute does no work and always returns 0.
 */
namespace AllSharePlayer.DMR.Behavior
{
    public class DmrNextMsgExe : IDmrMsgExe
    {
        #region IDmrMsgExe Members

        int IDmrMsgExe.Execute()
        {
            return 0;
        }

        #endregion
    }
}
