/*
 * Names the RenderingControl state values, numbered upward from InstanceID as 0.
 */
namespace DLNA.SOAP
{
    public enum RenderingControlProperty
    {
        InstanceID = 0,
        VolumeDB,
        Volume,
        Mute,
        PresetNameList,
        Brightness,
        Contrast,
        Sharpness,
    }
}
