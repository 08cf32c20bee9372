/*
 * Holds a directory count read from the start of a reply buffer.
 */
using System;

namespace AllShareDmsVD.API
{
    public class dms_dir_list_msg_t
    {

        int dir_num;

        byte[] dir_list;

        public dms_dir_list_msg_t()
        {
        } 

        public dms_dir_list_msg_t(int dirNum)
        {
            dir_num = dirNum;
            dir_list = new byte[dir_num];
        } 

        public byte[] ToByte()
        {
            byte[] temp = new byte[16912];

            return temp;
        } 

        /// <summary>
        /// Returns false instead of throwing when bytes is null or shorter than four bytes, because
        /// BitConverter.ToInt32 throws then and the catch turns that into false.
        /// </summary>
        public bool FromByte(byte[] bytes)
        {
            try
            {
                // Reads the count as a 32-bit integer from the start of the reply.
                dir_num = BitConverter.ToInt32(bytes, 0);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
    }
}
