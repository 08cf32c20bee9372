/*
 * Serializable snapshot of automatic backup progress, handed out by GetAutobackupState. All
 * properties have private setters, so after the constructor sets empty strings, zeros and false,
 * state changes only through the three SetInfo overloads. The seven-argument overload describes a
 * whole task. The five-argument overload updates only busy state, peer address, count and the
 * system-off flag. The item overload records one uploaded item and advances CompletedIndex.
 */
namespace AllShareRemote.RemoteObjects
{
    [System.Serializable]
    public class AutobackupStateInfo
    {
        public bool IsBusy { get; private set; }
        public string IPAddress { get; private set; }
        public int Port { get; private set; }
        public string TaskElement { get; private set; }
        public int ContentCount { get; private set; }
        public bool SystemOff { get; private set; }
        /// <summary>
        /// The seven-argument SetInfo sets this to an explicit value, and each item SetInfo adds
        /// one. For example, SetInfo(..., completedIndex: 0) followed by three item updates leaves
        /// it at 3.
        /// </summary>
        public int CompletedIndex { get; private set; }

        public string FilePath { get; private set; }
        public string Size { get; private set; }
        public string Title { get; private set; }
        public string Date { get; private set; }
        public string UpnpClass { get; private set; }
        public string UploadItemID { get; private set; }
        public string UploadDeviceType { get; private set; }
        public string UploadDeviceName { get; private set; }



        public AutobackupStateInfo()
        {
            this.IsBusy = false;
            this.IPAddress = string.Empty;
            this.Port = 0;
            this.TaskElement = string.Empty;
            this.ContentCount = 0;
            this.SystemOff = false;
            this.CompletedIndex = 0;

            this.FilePath = string.Empty;
            this.Size = string.Empty;
            this.Title = string.Empty;
            this.Date = string.Empty;
            this.UpnpClass = string.Empty;
            this.UploadItemID = string.Empty;
            this.UploadDeviceType = string.Empty;
            this.UploadDeviceName = string.Empty;
        }

        public void SetInfo(bool isBusy, string ip, int port, string element, int contentCount, bool systemOff, int completedIndex )
        {
            this.IsBusy = isBusy;
            this.IPAddress = ip;
            this.Port = port;
            this.TaskElement = element;
            this.ContentCount = contentCount;
            this.SystemOff = systemOff;
            this.CompletedIndex = completedIndex;
        }

        /// <summary>
        /// TaskElement, CompletedIndex and every item field keep their previous values.
        /// </summary>
        public void SetInfo(bool isBusy, string ip, int port, int contentCount, bool systemOff)
        {
            this.IsBusy = isBusy;
            this.IPAddress = ip;
            this.Port = port;
            this.ContentCount = contentCount;
            this.SystemOff = systemOff;
        }

        /// <summary>
        /// TaskElement, ContentCount and SystemOff are left unchanged, and each call counts one
        /// more completed item.
        /// </summary>
        public void SetInfo(bool isBusy, string ip, int prot, string filePath, string size, string title, string date,
            string upnpClass, string uploadItemID, string uploadDeviceType, string uploadDevicename)
        {
            this.IsBusy = isBusy;
            this.IPAddress = ip;
            this.Port = prot;

            this.FilePath = filePath;
            this.Size = size;
            this.Title = title;
            this.Date = date;
            this.UpnpClass = upnpClass;
            this.UploadItemID = uploadItemID;
            this.UploadDeviceType = uploadDeviceType;
            this.UploadDeviceName = uploadDevicename;
            this.CompletedIndex += 1;
        }
    }
}
