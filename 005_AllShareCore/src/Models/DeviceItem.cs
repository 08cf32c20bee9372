using System.Windows.Media.Imaging;

namespace AllShareCore.Models
{
    /// <summary>A player as the send-to and play-on popups list it: name, UDN and icon.</summary>
    public class DeviceItem
    {
        public DeviceItem(string name, string udn, BitmapSource icon)
        {
            Name = name;
            UDN = udn;
            DeviceIcon = icon;
        }

        public string Name { get; private set; }
        public string UDN { get; private set; }
        public BitmapSource DeviceIcon { get; private set; }
    }
}
