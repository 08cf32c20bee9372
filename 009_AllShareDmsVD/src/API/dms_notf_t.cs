/*
 * Parses a notification buffer and exposes the result through properties. The buffer holds three
 * 4-byte integers at offsets 0, 4 and 8 (notification, error code, length), then a 76-byte data
 * area at offset 12.
 */
using System;

namespace AllShareDmsVD.API
{
    public class dms_notf_t
    {

        /// <summary>
        /// 12 + 76 = 88 bytes, the least that FromByte accepts.
        /// </summary>
        public const int dms_notf_t_size = 4 + 4 + 4 + DMSAPI.DMS_NOTF_DATA_SIZE;

        int notf;

        int errc;

        int leng;

        byte[] data = new byte[DMSAPI.DMS_NOTF_DATA_SIZE];

        public int NOTF
        {
            get { return notf; }
            set { notf = value; }
        }
        public int ERRC
        {
            get { return errc; }
            set { errc = value; }
        }
        public int LENG
        {
            get { return leng; }
            set { leng = value; }
        }

        public byte[] DATA
        {
            get { return data; }
            set { data = value; }
        }

        public bool FromByte(byte[] bytes)
        {
            try
            {
                int index = 0;
                notf = BitConverter.ToInt32(bytes, index); index += 4;
                errc = BitConverter.ToInt32(bytes, index); index += 4;
                leng = BitConverter.ToInt32(bytes, index); index += 4;

                // Copies into whatever array DATA holds. If a smaller array was set through DATA,
                // this throws and returns false, and the fields before it keep their new values.
                Buffer.BlockCopy(bytes, index, data, 0, DMSAPI.DMS_NOTF_DATA_SIZE);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;

        }
    }
}
