/*
 * Wraps one IDmrMsgExe given at construction and runs it through Execute. Any exception is passed
 * to DLNA.Win32.LogException, and 0 is returned in place of a result.
 */
using System;
using AllShare.Media;

namespace AllSharePlayer.DMR.Behavior
{
    public class DmrMessage
    {
        #region Private Variable

        private IDmrMsgExe MsgExecuter;
        #endregion

        #region Constructor

        /// <summary>
        /// A null executer is accepted here; Execute then throws a NullReferenceException, which is
        /// caught, logged and turned into 0.
        /// </summary>
        public DmrMessage(IDmrMsgExe executer)
        {
            MsgExecuter = executer;
        }

        #endregion

        #region Public Function

        public int Execute()
        {
            try
            {
                return MsgExecuter.Execute();
            }
            catch (Exception ex)
            {
                DLNA.Win32.LogException(" DmrMessage Execute 수행중 오류가 발생하였습니다.", ex.Message, ex.InnerException);
                // A failure yields 0, which is also what DmrHandMsgExe returns, so the result
                // alone does not show that a failure occurred.
                return 0;
            }
        }

        #endregion
    }
}
