/*
 * Reads one 66-byte device record: the IP at offset 0, the MAC at 16 and the device name at 34.
 */
using System;

namespace AllShareDmsVD.API
{
    class upnp_acl_entry_t
    {

        public const int upnp_acl_entry_t_size = 16 + 18 + 32;

        byte[] ip_addr = new byte[16];

        byte[] mac_addr = new byte[18];

        byte[] dev_name = new byte[32];

        /// <summary>
        /// A buffer under 66 bytes makes BlockCopy throw, and the method returns false.
        /// </summary>
        public bool FromByte(byte[] bytes)
        {
            try
            {
                int index = 0;
                Buffer.BlockCopy(bytes, index, ip_addr, 0, 16); index += 16;
                Buffer.BlockCopy(bytes, index, mac_addr, 0, 18); index += 18;
                Buffer.BlockCopy(bytes, index, dev_name, 0, 32);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        public byte[] getIpAddr()
        {
            return ip_addr;
        }

        public byte[] getMacAddr()
        {
            return mac_addr;
        }

        public byte[] getDevName()
        {
            // Returns a fresh 31-byte copy that drops the 32nd byte, matching
            // Upnp.UPNP_ACL_DEV_NAME_STR_LEN. The other getters return the live arrays.
            byte[] new_dev_name = new byte[31];
            Buffer.BlockCopy(dev_name, 0, new_dev_name, 0, 31);
            return new_dev_name;
        }
    }
}
