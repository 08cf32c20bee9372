using System;

namespace AllShareDmsVD.API
{
    /// <summary>
    /// Device list reply: a 32-bit count followed by raw entry bytes.
    /// </summary>
    public class dms_dev_list_msg_t
    {

        int dev_num; 

        /// <summary>
        /// Starts as an empty array; FromByte resizes it to hold the entry bytes.
        /// </summary>
        byte[] dev_list = {};

        private dms_dev_list_msg_t()
        {
        }

        /**
            *@name dev_list_t::set_dev_list
            *@brief	This function divides received packet to DEV_NUM and DEV_LIST. 
            *@param 	bytes is received packet
	
            *@return	true : success
            				false : failure
            */
        public bool FromByte(byte[] bytes)
        {
            try
            {
                dev_num = BitConverter.ToInt32(bytes, 0);
                dev_list = new byte[bytes.Length - 4];
                Buffer.BlockCopy(bytes, 4, dev_list, 0, bytes.Length - 4);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
    }
}
