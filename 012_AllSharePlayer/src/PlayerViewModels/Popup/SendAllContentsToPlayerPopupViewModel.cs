/*
 * Backs a popup that sends the selected player's playable items to another player. The constructor
 * fills DeviceList with every player in the player list except the currently selected one. The
 * confirm command takes the chosen DeviceItem, makes that player the selected one, and adds clones
 * of the source playlist's playable items to it.
 */
using System.Collections.ObjectModel;
using Common.Util;
using AllShareCore.Models;
using System.Windows.Input;

namespace AllSharePlayer.PlayerViewModels.Popup
{
    public class SendAllContentsToPlayerPopupViewModel : ViewModelBase
    {
        private RelayCommand cmd_Confirm;
        /// <summary>
        /// Always reads true and ignores writes, so a two-way binding cannot change it.
        /// </summary>
        public bool IsCheckedMoveToSelectedPlayer
        {
            get { return true; }
            set { }
        }

        private ObservableCollection<DeviceItem> dmsDevice = new ObservableCollection<DeviceItem>();
        public ObservableCollection<DeviceItem> DeviceList
        {
            get
            {
                return dmsDevice;
            }
        }

        public SendAllContentsToPlayerPopupViewModel()
        {
            PlayerListModel model = PlayerMainModel.Instance.PlayerListM;
            foreach (PlayerElementModel element in model)
            {
                if (!element.IsSelectedPlayer)
                    DeviceList.Add(new DeviceItem(element.FriendlyName, element.DeviceUDN, element.DeviceIcon));
            }
        }

        public ICommand CMD_Confirm
        {
            get
            {
                // Created on first access and reused afterwards.
                if (cmd_Confirm == null)
                    cmd_Confirm = new RelayCommand((param) => COMMAND_Confirm(param));
                return cmd_Confirm;
            }
        }

        public void COMMAND_Confirm(object param)
        {
            DeviceItem selectedDevice = param as DeviceItem;
            // A null or non-DeviceItem parameter does nothing.
            if (selectedDevice == null)
                return;
            // Read before SetSelectedPlayer runs, so the source is the player selected when the
            // popup was confirmed.
            PlayerElementModel sourcePlayer = PlayerMainModel.Instance.SelectedPlayer;
            PlayerElementModel destPlayer = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(selectedDevice.UDN);
            // An unknown UDN leaves selection and playlists untouched.
            if (destPlayer != null)
            {
                PlayerMainModel.Instance.PlayerListM.SetSelectedPlayer(destPlayer.DeviceUDN);
                MediaElementListModel sendList = new MediaElementListModel();
                foreach (MediaElementModel element in sourcePlayer.PlayList)
                {
                    // Only items with CanPlay are sent, and the list receives Clone() results
                    // instead of the source elements themselves.
                    if (element.CanPlay)
                        sendList.Add(element.Clone());
                }
                destPlayer.AddMediaList(sendList);
            }
        }
    }
}
