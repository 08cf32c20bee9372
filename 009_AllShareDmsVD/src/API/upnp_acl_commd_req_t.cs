/*
 * Builds the 78-byte request that carries an ACL command for one device: command, IP, MAC, device
 * name, timeout and receive port. Callers fill the address and name by writing into the arrays the
 * getters return, set the other values, then call ToByte.
 */
using System;
using System.Text;

namespace AllShareDmsVD.API
{
    public class upnp_acl_commd_req_t
    {
        public const int upnp_acl_commd_req_t_size = 4 + 16 + 18 + 32 + 4 + 4;
        /// <summary>
        /// Defaults to allowing the device (value 1) until setCommand is called.
        /// </summary>
        private upnp_acl_commd_t cmmd = upnp_acl_commd_t.UPNP_ACL_COMMD_ALW_CP;
        byte[] ip_addr = new byte[16];
        byte[] mac_addr = new byte[18];
        byte[] dev_name = new byte[32];
        int timeout;
        int selectRecvPort;

        public upnp_acl_commd_t getCommand()
        {
            return cmmd;
        }

        public void setCommand(upnp_acl_commd_t cmmd)
        {
            this.cmmd = cmmd;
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

        public int getTimeout()
        {
            return timeout;
        }

        public void setTimeout(int timeout)
        {
            this.timeout = timeout;
        }

        public int getSelectRecvPort()
        {
            return selectRecvPort;
        }

        public void setSelectRecvPort(int selectRecvPort)
        {
            this.selectRecvPort = selectRecvPort;
        }

        /// <summary>
        /// Fields land at fixed offsets 0, 4, 20, 38, 70 and 74, giving 4 + 16 + 18 + 32 + 4 + 4 =
        /// 78 bytes. The arrays are copied at their full fixed lengths, and bytes never written go
        /// out as zero.
        /// </summary>
        public byte[] ToByte()
        {
            byte[] temp = new byte[upnp_acl_commd_req_t_size];

            int index = 0;

            Buffer.BlockCopy(BitConverter.GetBytes((int)cmmd), 0, temp, index, 4); index += 4;
            Buffer.BlockCopy(ip_addr, 0, temp, index, 16); index += 16;
            Buffer.BlockCopy(mac_addr, 0, temp, index, 18); index += 18;
            Buffer.BlockCopy(dev_name, 0, temp, index, 32); index += 32;
            Buffer.BlockCopy(BitConverter.GetBytes(timeout), 0, temp, index, 4); index += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(selectRecvPort), 0, temp, index, 4);

            return temp;

        }

        public bool FromByte(byte[] bytes)
        {
            return true;
        }
    }

    /// <summary>
    /// Command values 0–3, sent as the first 4 bytes of the request.
    /// </summary>
    public enum upnp_acl_commd_t
    {
        UPNP_ACL_COMMD_SLT_CP = 0,
        UPNP_ACL_COMMD_ALW_CP = 1,
        UPNP_ACL_COMMD_DEN_CP = 2,
        UPNP_ACL_COMMD_REM_CP = 3
    };
}
