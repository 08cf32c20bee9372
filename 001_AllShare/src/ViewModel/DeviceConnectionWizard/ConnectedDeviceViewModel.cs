/*
 * Wraps a RemoteDeviceModel for binding in the connection wizard. It exposes its name, address and
 * allow flag with empty or false fallbacks when there is no model, and it re-raises the model's
 * change notifications for just those three properties. The subscription made in the constructor
 * is removed in OnDispose.
 */
using System;
using AllShareCore.Models.Setting;
using Common.Util;

namespace AllShare.ViewModel.DeviceConnectionWizard
{
    public class ConnectedDeviceViewModel : ViewModelBase
    {
        private RemoteDeviceModel device;

        public RemoteDeviceModel GetModel()
        {
            return device;
        }

        public string FriendlyName
        {
            get
            {
                if (device == null)
                {
                    return string.Empty;
                }

                return device.FriendlyName; 
            }
        }

        public string IPAddr
        {
            get
            {
                if (device == null)
                {
                    return string.Empty;
                }

                return device.IPAddr;
            }
        }

        public bool IsAllow
        {
            get
            {
                if (device == null)
                {
                    return false;
                }

                return device.IsAllow;
            }
        }

        /// <summary>
        /// Subscribes right away, so device must be non-null here.
        /// </summary>
        public ConnectedDeviceViewModel(RemoteDeviceModel device)
        {
            this.device = device;
            device.PropertyChanged += new AllShareCore.Models.Event.OnPropertyChanged(OnPropertyChanged);
        }

        protected override void OnDispose()
        {
            this.device.PropertyChanged -= OnPropertyChanged;
        }

        /// <summary>
        /// Forwards only the three names that this wrapper exposes; any other name is dropped.
        /// propertyName must not be null.
        /// </summary>
        public void OnPropertyChanged(Object sender, string propertyName)
        {
            if (propertyName.Equals("FriendlyName") ||
               propertyName.Equals("IPAddr") ||
               propertyName.Equals("IsAllow"))
            {
                OnPropertyChanged(propertyName);
            }
        }
    }
}
