/*
 * A zoom message handler whose Execute does nothing and always returns zero, the value the stop
 * handler uses for success.
 */
using System.Windows;

using Util = Common.Util;
using DLNA = AllShareDLNADmrStack.DMR.DeviceData;

using AllShare.Media.Player;
using Definition = AllSharePlayer.DMR.Behavior.DmrEnumDefinition;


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
