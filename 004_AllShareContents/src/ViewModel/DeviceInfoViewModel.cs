/*
 * Keeps the detail record of the media server selected in the DMS list and exposes its fields for
 * binding. The constructor subscribes to the list's selection change, and each notice swaps in the
 * new detail and refreshes all five properties. Dispose unsubscribes.
 */
using AllShareCore.Models;
using Common.Util;

namespace AllShareContents.ViewModel
{
    /// <summary>
    /// Details of the media server selected in the device library, shown in the contents list's
    /// device information panel. It follows the DMS list's selection.
    /// </summary>
    public class DeviceInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until the first selection notice and after a null selection; every property then
        /// reads as null.
        /// </summary>
        private DeviceDetailInfoModel detail;

        public DeviceInfoViewModel()
        {
            // The singleton list's event keeps this view model reachable until OnDispose removes
            // the handler.
            ContentsMainModel.Instance.DMSList.SelectedDMSChanged += OnSelectedDMSChanged;
        }

        protected override void OnDispose()
        {
            ContentsMainModel.Instance.DMSList.SelectedDMSChanged -= OnSelectedDMSChanged;
        }

        public string IPAddress { get { return detail == null ? null : detail.IPAddress; } }
        public string Manufacturer { get { return detail == null ? null : detail.Manufacturer; } }
        public string ManufacturerWebsite { get { return detail == null ? null : detail.ManufacturerWebsite; } }
        public string ModelName { get { return detail == null ? null : detail.ModelName; } }
        public string ModelWebsite { get { return detail == null ? null : detail.ModelWebsite; } }

        private void OnSelectedDMSChanged(object sender, DMSElementModel dmsDevice)
        {
            detail = dmsDevice == null ? null : dmsDevice.DeviceDetail;
            // Raised even when the detail is unchanged, so bindings always re-read every field.
            OnPropertyChanged("IPAddress");
            OnPropertyChanged("Manufacturer");
            OnPropertyChanged("ManufacturerWebsite");
            OnPropertyChanged("ModelName");
            OnPropertyChanged("ModelWebsite");
        }
    }
}
