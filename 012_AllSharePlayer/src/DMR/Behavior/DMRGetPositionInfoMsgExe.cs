/*
 * Stores a native pointer given at construction and implements IDmrMsgExe with an Execute that
 * returns 0 without reading the pointer.
 */
using System;
using AllShareCore.Models;

namespace AllSharePlayer.DMR.Behavior
{
    public class DmrGetPositionInfoMsgExe : IDmrMsgExe
    {
        IntPtr data;
        public DmrGetPositionInfoMsgExe(ref IntPtr ptr)
        {
            data = ptr;
        }

        public int Execute()
        {
            return 0;
        }
    }
}
