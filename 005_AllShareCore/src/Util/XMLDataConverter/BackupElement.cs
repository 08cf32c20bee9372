/*
 * Holds one parsed backup item's title, upload device name, upload item ID and UPnP class as
 * strings.
 */
namespace AllShareCore.Util.XMLDataConverter
{
    public class BackupElement
    {
        #region Properties
        public string Title { get; set; }

        public string UploadDeviceName { get; set; }

        public string UploadItemID { get; set; }

        public string UpnpClass { get; set; }
       #endregion
    }
}
