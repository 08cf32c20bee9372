using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Common.Util;
using AllShareCore.Models.Event;

namespace AllShareCore.Models.Setting
{
    /// <summary>
    /// One device that asked the local media server for access, with its allow state. It is kept in
    /// SettingPermissionModel.RemoteDeviceList, which is copied through binary serialization.
    /// </summary>
    [Serializable]
    public class RemoteDeviceModel
    {
        /// <summary>Keys (name + address) of the access prompts open now, shared by all devices.</summary>
        private static readonly List<string> popupList = new List<string>();

        private string friendlyName = string.Empty;
        private string ipAddr = string.Empty;
        private bool isAllow;

        [NonSerialized]
        public OnPropertyChanged PropertyChanged;

        public string MACAddr { get; set; }
        public string UserAgent { get; set; }
        public string DeviceUDN { get; set; }
        public bool IsNew { get; set; }

        /// <summary>The controller icon that device lists show for every remote device.</summary>
        public BitmapSource DeviceIcon
        {
            get { return new BitmapImage(new Uri(AllShareConfigurationData.DMCIconUri)); }
        }

        /// <summary>The allow state before the last change; the server is told only when they differ.</summary>
        public bool PrevIsAllow { get; private set; }

        public string FriendlyName
        {
            get { return friendlyName; }
            set
            {
                friendlyName = value;
                NotifyPropertyChanged("FriendlyName");
            }
        }

        public string IPAddr
        {
            get { return ipAddr; }
            set
            {
                ipAddr = value;
                NotifyPropertyChanged("IPAddr");
            }
        }

        public bool IsAllow
        {
            get { return isAllow; }
            set
            {
                PrevIsAllow = isAllow;
                isAllow = value;
                NotifyPropertyChanged("IsAllow");
            }
        }

        /// <summary>Returns false when a prompt with this key is already open.</summary>
        public bool CheckAndAddPopupList(string key)
        {
            lock (popupList)
            {
                if (popupList.Contains(key)) return false;
                popupList.Add(key);
                return true;
            }
        }

        public void RemovePopupUserAgent(string key)
        {
            lock (popupList)
            {
                popupList.Remove(key);
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }
    }
}
