/*
 * Converts a command message to and from a flat buffer. The buffer holds four 4-byte integers in
 * host byte order at offsets 0, 4, 8 and 12 (client kind, command, error code, length), then the
 * 16896-byte data area.
 */
using System;
using System.Text;

namespace AllShareDmsVD.API
{
    public class dms_msg_t {

        /// <summary>
        /// 16 + 16896 = 16912 bytes; ToByte always returns this length.
        /// </summary>
        public const int dms_msg_t_size = 4 + 4 + 4 + 4 + DMSAPI.DMS_MSG_DATA_MAX_SIZE;

        public upnp_app_t appt;

        public Int32 cmmd;

        public Int32 errc;

        public Int32 leng;

        public byte[] data = new byte[DMSAPI.DMS_MSG_DATA_MAX_SIZE];

        public byte[] ToByte()
        {
            byte[] temp = new byte[dms_msg_t_size];
            int index = 0;

            Buffer.BlockCopy(BitConverter.GetBytes((int)appt), 0, temp, index, 4); index += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(cmmd), 0, temp, index, 4); index += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(errc), 0, temp, index, 4); index += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(leng), 0, temp, index, 4); index += 4;
            // With leng 4, only the first four data bytes are copied and the rest stay zero; any
            // other leng copies the whole data array.
            if (leng != 4) Buffer.BlockCopy(data, 0, temp, index, DMSAPI.DMS_MSG_DATA_MAX_SIZE);
            else Buffer.BlockCopy(data, 0, temp, index, leng);
            return temp;
        }

        public bool FromByte(byte[] bytes)
        {

            try
            {
                int index = 0;
                appt = (upnp_app_t)BitConverter.ToInt32(bytes, index); index += 4;

                cmmd = BitConverter.ToInt32(bytes, index); index += 4;
                errc = BitConverter.ToInt32(bytes, index); index += 4;
                leng = BitConverter.ToInt32(bytes, index); index += 4;

                // Needs at least 16912 bytes. A shorter buffer makes BlockCopy throw and FromByte
                // return false, after the header fields were already overwritten.
                Buffer.BlockCopy(bytes, index, data, 0, DMSAPI.DMS_MSG_DATA_MAX_SIZE);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
    }
}
