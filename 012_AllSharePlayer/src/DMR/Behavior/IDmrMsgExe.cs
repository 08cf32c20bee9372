/*
 * Declares the single-method contract for running a DMR message handler and returning an integer
 * result.
 */
namespace AllSharePlayer.DMR.Behavior
{
    public interface IDmrMsgExe
    {
        int Execute();
    }
}
