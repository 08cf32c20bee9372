/*
 * Applies a volume request from the media renderer stack. DmrVolumeMsgExe maps the request's value
 * onto the local player's volume, and DmrMessage runs any executor and logs its exceptions.
 */
using AllShare.DLNADmrStack;
using AllShare.Media;
using AllShareCore.Models;

namespace AllSharePlayer.DMR.Behavior
{
    public class DmrVolumeMsgExe : IDmrMsgExe
    {
        dmr_rparam_t param;

        public DmrVolumeMsgExe(dmr_rparam_t data)
        {
            param = data;
        }

        int IDmrMsgExe.Execute()
        {
            // Values above 100 become 1 and others are divided by 100.0 to avoid integer division,
            // so 50 gives 0.5 and 250 gives 1.
            double volume = param.val.us > 100 ? 1 : param.val.us < 0 ? 0 : param.val.us / 100.0;

            // 로컬 Control의 Volume을 변경 

            if (PlayerMainModel.Instance.LocalPlayerM.PlayControlValues.SetVolume(volume)) return 0;
            return -1;
        }
    }


    public class DmrMessage
    {
        IDmrMsgExe MsgExecuter;

        public DmrMessage(IDmrMsgExe executer)
        {
            MsgExecuter = executer;
        }

        public int Execute()
        {
            try
            {
                // Returns 0 on success and -1 when the local control rejects the volume; a thrown
                // exception also yields 0.
                return MsgExecuter.Execute();
            }
            catch (System.Exception ex)
            {
                Win32.LogException(" DmrMessage Execute 수행중 오류가 발생하였습니다.", ex.Message, ex.InnerException);
                return 0;
            }
        }
    }
}
