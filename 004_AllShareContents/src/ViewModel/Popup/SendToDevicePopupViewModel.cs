using System.Collections.ObjectModel;
using System.Windows.Input;
using AllShareCore.Models;
using AllShareCore.Models.Transfer;
using Common.Util;

namespace AllShareContents.ViewModel.Popup
{
    /// <summary>
    /// Lists the media servers that accept uploads as DeviceItems and queues the selected contents
    /// as uploads to the chosen one.
    /// </summary>
    public class SendToDevicePopupViewModel : ViewModelBase
    {
        private ObservableCollection<DeviceItem> dmsDevice = new ObservableCollection<DeviceItem>();

        public ObservableCollection<DeviceItem> DeviceList
        {
            get { return this.dmsDevice; }
        }

        /// <summary>
        /// The device list is a snapshot taken at construction.
        /// </summary>
        public SendToDevicePopupViewModel()
        {
            foreach (DMSElementModel dms in ContentsMainModel.Instance.DMSList)
            {
                if (dms.IsUploadSupport)
                {
                    this.DeviceList.Add(new DeviceItem(dms.FriendlyName, dms.DeviceUDN, dms.DeviceIcon));
                }
            }
        }

        private RelayCommand cmd_Confirm;
        public ICommand CMD_Confirm
        {
            get { return cmd_Confirm ?? (cmd_Confirm = new RelayCommand(param => this.COMMAND_Confirm(param))); }
        }

        /// <summary>
        /// A param that is not a DeviceItem, or a UDN with no matching server, does nothing.
        /// </summary>
        public void COMMAND_Confirm(object param)
        {
            DeviceItem selectedDevice = param as DeviceItem;
            if (selectedDevice == null)
                return;

            DMSElementModel dmsModel = ContentsMainModel.Instance.GetDMSElementByUDN(selectedDevice.UDN);
            if (dmsModel == null)
                return;

            foreach (MediaElementModel mediaElement in ContentsMainModel.Instance.CurrentContentsList.SelectedItems)
            {
                ContentsMainModel.Instance.TransferList.AddTransferItem(new UploadElementModel(
                    mediaElement, ETransferType.FileTransfer, mediaElement.FileLocation, dmsModel.FriendlyName, dmsModel.DeviceUDN));
            }
        }
    }
}
