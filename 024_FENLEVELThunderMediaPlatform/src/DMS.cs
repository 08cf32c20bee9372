/*
 * Pairs a device's friendly name with its UDN, and shows as that name through ToString.
 */
namespace FENLEVEL.Thunder.MediaPlatform
{
    /// <summary>
    /// 用于搜索接口返回,
    /// </summary>
    public struct DMS
    {
        public string FriendlyName;
        public string DeviceUDN;

        public override string ToString()
        {
            return FriendlyName;
        }
    }

}
