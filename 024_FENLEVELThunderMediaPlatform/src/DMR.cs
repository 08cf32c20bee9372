/*
 * Holds a FriendlyName and DeviceUDN pair; ToString returns FriendlyName alone, even when null.
 */
namespace FENLEVEL.Thunder.MediaPlatform
{
    public struct DMR
    {
        public string FriendlyName;
        public string DeviceUDN;

        public override string ToString()
        {
            return FriendlyName;
        }
    }
}
