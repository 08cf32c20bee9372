/*
 * Display-ready snapshot of a device's identity and details. It is built from a media server
 * element, from a player element, or from only a friendly name as a placeholder. Each constructor
 * copies the values once, so later changes on the source element are not reflected here. DevType
 * records which of the three constructors was used.
 */
using AllShareCore;
using AllShareCore.Models;
using System.Windows.Media.Imaging;

namespace AllShareCore.Models
{
    public class DeviceDetailInfoModel
    {
        public DeviceDetailInfoModel(DMSElementModel dmsElement)
        {
            this.DeviceUDN = dmsElement.DeviceUDN;
            this.DeviceName = dmsElement.FriendlyName;
            // For a server the nickname comes from UserAgent, whereas the player constructor
            // reuses FriendlyName for it.
            this.DeviceNickName = dmsElement.UserAgent;
            this.DeviceIcon = dmsElement.DeviceIcon;
            this.DeviceType = dmsElement.DeviceType;
            this.ModelName = dmsElement.ModelName;
            this.ModelWebsite = dmsElement.ModelURL;
            this.Manufacturer = dmsElement.Manufacturer;
            this.ManufacturerWebsite = dmsElement.ManufacturerURL;
            this.IPAddress = dmsElement.IPAddress;
            DevType = EDeviceType.DMS;
        }

        public DeviceDetailInfoModel(PlayerElementModel dmrElement)
        {
            this.DeviceUDN = dmrElement.DeviceUDN;
            this.DeviceName = dmrElement.FriendlyName;
            this.DeviceNickName = dmrElement.FriendlyName;
            this.DeviceIcon = dmrElement.DeviceIcon;
            // For a player, the type, model and manufacturer details are read through its renderer
            // member, so a null renderer makes this constructor throw NullReferenceException.
            this.DeviceType = dmrElement.renderer.DeviceType;
            this.ModelName = dmrElement.renderer.ModelName;
            this.ModelWebsite = dmrElement.renderer.ModelURL;
            this.Manufacturer = dmrElement.renderer.Manufacturer;
            this.ManufacturerWebsite = dmrElement.renderer.ManufacturerURL;
            this.IPAddress = dmrElement.IPAddress;
            DevType = EDeviceType.DMR;
        }

        public DeviceDetailInfoModel(string FriendlyName)
        {
            this.DeviceUDN = string.Empty;
            this.DeviceName = FriendlyName;
            this.DeviceNickName = FriendlyName;
            this.DeviceIcon = null;
            this.DeviceType = "N/A";
            this.ModelName = "N/A";
            this.ModelWebsite = "N/A";
            this.Manufacturer = "N/A";
            this.ManufacturerWebsite = "N/A";
            this.IPAddress = "N/A";
            // Only the placeholder constructor sets the speaker, screen and resolution fields, to
            // empty strings. The server and player constructors leave them null, so display code
            // must handle both.
            SpeakerChannelCount = "";
            ScreenSize = "";
            Resolution = "";
            DevType = EDeviceType.DUMMY;
          
        }

        public string DeviceUDN { get; set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string DeviceNickName { get; set; }
        public BitmapSource DeviceIcon { get; set; }
        public string ModelName { get; set; }
        public string ModelWebsite { get; set; }
        public string Manufacturer { get; set; }
        public string ManufacturerWebsite { get; set; }
        public string SpeakerChannelCount { get; set; }
        public string ScreenSize { get; set; }
        public string Resolution { get; set; }
        public string IPAddress { get; set; }
        public EDeviceType DevType { get; set; }
    }
}
