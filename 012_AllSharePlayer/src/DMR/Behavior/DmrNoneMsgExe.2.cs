/*
 * A message handler whose Execute does nothing and always reports success by returning zero.
 */
using System.Windows;

using Util = Common.Util;
using DLNA = AllShareDLNADmrStack.DMR.DeviceData;

using AllShare.Media.Player;
using Definition = AllSharePlayer.DMR.Behavior.DmrEnumDefinition;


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
