/*
 * Holds three zero-filled buffers: a 16-byte IP, an 18-byte MAC and a 32-byte device name.
 */
namespace AllShareDmsVD.API
{
    public class ACL_NETWORK_INFO
    {
        byte[] ip = new byte[16];
        byte[] mac = new byte[18];
        byte[] dev_name = new byte[32];
    }
}
