/*
 * Wraps one library server element for binding. Most properties read straight through to the
 * wrapped element. The constructor subscribes to the element's PropertyChanged and
 * DeviceRefreshPropertyChanged events, and the name each reports is raised again on this view
 * model. OnDispose removes both subscriptions.
 */
using System.Windows.Media.Imaging;
using AllShareCore.Models;
using AllShareCore.Models.Event;
using Common.Util;

namespace AllShareContents.ViewModel.Popup.MainLibraryDMS
{
    public class MainLibraryDMSViewModel : ViewModelBase
    {
        private readonly MainLibraryDMSElement dmsDevice;
        public MainLibraryDMSElement GetModel { get { return dmsDevice; } }

        public bool IsMyDMS { get { return dmsDevice.IsMyDMS; } }
        public bool IsConnected { get { return dmsDevice.IsConnected; } }
        public string FriendlyName { get { return dmsDevice.FriendlyName; } }
        public string DeviceUDN { get { return dmsDevice.DeviceUDN; } }
        public string IPAddress { get { return dmsDevice.IPAddress; } }
        public BitmapSource DeviceIcon { get { return dmsDevice.DeviceIcon;} }
        public bool IsAddedToLibrary 
        {
            get { return dmsDevice.IsAddedToLibrary; }
            set
            {
                // Writes through to the element, then raises IsAddedToLibrary on this view model
                // directly.
                dmsDevice.IsAddedToLibrary = value;
                OnPropertyChanged("IsAddedToLibrary");
            }
        }

        public EDeviceRefreshStatus DeviceRefreshStatus { get { return dmsDevice.DeviceRefreshStatus; } }

        public long TotalCount { get { return dmsDevice.TotalCount; } }
        /// <summary>
        /// The setter writes to the element but raises nothing here; a binding refreshes only if
        /// the element reports the change.
        /// </summary>
        public long DownloadCount { get { return dmsDevice.DownloadCount; } set { dmsDevice.DownloadCount = value; } }

        public bool IsSearchSupport { get { return dmsDevice.IsSearchSupport; } }

        public MainLibraryDMSViewModel(MainLibraryDMSElement dmsDevice)
        {
            this.dmsDevice = dmsDevice;
            dmsDevice.PropertyChanged += OnPropertyChanged;
            dmsDevice.DeviceRefreshPropertyChanged += OnPropertyChanged;
        }

        protected override void OnDispose()
        {
            dmsDevice.PropertyChanged -= OnPropertyChanged;
            dmsDevice.DeviceRefreshPropertyChanged -= OnPropertyChanged;
        }

        /// <summary>
        /// Handles both element events. The sender is ignored and the property name is forwarded
        /// unchanged.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
