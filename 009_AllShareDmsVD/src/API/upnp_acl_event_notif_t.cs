/*
 * Parses a 76-byte ACL event. It records which change happened (device added, IP changed or name
 * changed), an ACL type of 0 or 1, and the device's 16-byte IP, 18-byte MAC and 32-byte name.
 */
using System;

namespace AllShareDmsVD.API
{
    public enum upnp_acl_event_t
    {
        UPNP_ACL_EVENT_ADD_CP = 0,
        UPNP_ACL_EVENT_MOD_CP_IP_ADDR = 1,
        UPNP_ACL_EVENT_MOD_CP_DEV_NAME = 2
    };

    public enum upnp_acl_t
    {
        UPNP_ACL_P = 0,
        UPNP_ACL_D = 1
    };

    public class upnp_acl_event_notif_t
    {
        /// <summary>
        /// Equals DMSAPI.DMS_NOTF_DATA_SIZE. FromByte reads 4 + 4 + 16 + 18 + 32 = 74 of these
        /// bytes and ignores the last two.
        /// </summary>
        public const int upnp_acl_event_notif_t_size = 76;
        private upnp_acl_event_t event_type;
        private upnp_acl_t acl_type;

        byte[] ip_addr = new byte[16];
        byte[] mac_addr = new byte[18];
        byte[] dev_name = new byte[32];

        public upnp_acl_event_t EventType
        {
            get { return event_type; }
            set { event_type = value; }
        }

        public upnp_acl_t AclType
        {
            get { return acl_type; }
            set { acl_type = value; }
        }

        public byte[] getIpAddress()
        {
            return ip_addr;
        }

        public byte[] getMacAddress()
        {
            return mac_addr;
        }

        public byte[] getDeviceName()
        {
            return dev_name;
        }

        public bool FromByte(byte[] bytes)
        {
            // Fields are read at offsets 0, 4, 8, 24 and 42. Fewer than 74 bytes makes a read
            // throw, and FromByte returns false.
            try
            {
                int index = 0;
                // Enum casts keep any integer, so values outside the declared members pass through
                // unchecked.
                event_type = (upnp_acl_event_t)BitConverter.ToInt32(bytes, index); index += 4;
                acl_type = (upnp_acl_t)BitConverter.ToInt32(bytes, index); index += 4;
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
    }
}
