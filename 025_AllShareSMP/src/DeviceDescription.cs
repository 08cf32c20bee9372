using System.Xml.Serialization;

namespace AllShare.SMP
{
    /// <summary>
    /// Struct of device version
    /// </summary>
    public struct XmlVersion
    {
        public int Major;
        public int Minor;
    }

    /// <summary>
    /// Struct of device icon info
    /// </summary>
    public struct Icon
    {
        public string MimeType;
        public int Width;
        public int Height;
        public int Depth;
        public string URL;
    }

    /// <summary>
    /// Device description of device info
    /// </summary>
    public class DeviceDescription
    {
        public XmlVersion SpecVersion
        {
            get;
            set;
        }

        public MediaDeviceInfo Device
        {
            get;
            set;
        }

        public DeviceDescription(XmlVersion version, MediaDeviceInfo device)
        {
            SpecVersion = version;
            Device = device;
        }
    }
}
