/*
 * Backs the popup that sends the current player's selected items to another player. The
 * constructor lists every player that is not currently selected as a DeviceItem. The confirm
 * command makes the chosen device the selected player. It then clones each playable item selected
 * in the previous player's playlist and adds the clones to the new player. If the chosen item or
 * its UDN cannot be resolved, nothing changes.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Input;
using AllShareCore.Models;
using Common.Util;

namespace AllSharePlayer.PlayerViewModels.Popup
{
    public class SendSelectedContentsToPlayerPopupViewModel : ViewModelBase
    {
        private ObservableCollection<DeviceItem> dmsDevice = new ObservableCollection<DeviceItem>();

        /// <summary>
        /// Always reads true, and assignments are ignored.
        /// </summary>
        public bool IsCheckedMoveToSelectedPlayer
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public ObservableCollection<DeviceItem> DeviceList
        {
            get { return dmsDevice; }
        }

        public SendSelectedContentsToPlayerPopupViewModel()
        {
            PlayerListModel playerListM = PlayerMainModel.Instance.PlayerListM;
            // Built once at construction, so players added or reselected later do not appear in
            // this list.
            foreach (PlayerElementModel model in playerListM)
            {
                if (model.IsSelectedPlayer == false)
                {
                    DeviceList.Add(new DeviceItem(model.FriendlyName, model.DeviceUDN, model.DeviceIcon));
                }
            }
        }

        private RelayCommand cmd_Confirm;
        public ICommand CMD_Confirm
        {
            get
            {
                if (this.cmd_Confirm == null)
                    this.cmd_Confirm = new RelayCommand(param => COMMAND_Confirm(param));
                return this.cmd_Confirm;
            }
        }

        public void COMMAND_Confirm(object param)
        {
            // The command parameter must be a DeviceItem; anything else, including null, makes the
            // command do nothing.
            DeviceItem selectedItem = param as DeviceItem;
            if (selectedItem == null)
                return;

            // The previous player is captured before SetSelectedPlayer runs, so the items are
            // taken from the player that was selected when the popup opened.
            PlayerElementModel oldSelectedPlayer = PlayerMainModel.Instance.SelectedPlayer;
            PlayerElementModel newSelectedPlayer = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(selectedItem.UDN);

            if (newSelectedPlayer != null)
            {
                PlayerMainModel.Instance.PlayerListM.SetSelectedPlayer(newSelectedPlayer.DeviceUDN);
                ArrayList oldPlayerSelectedItems = oldSelectedPlayer.PlayList.SelectedItems;
                MediaElementListModel playItems = new MediaElementListModel();

                foreach (MediaElementModel item in oldPlayerSelectedItems)
                {
                    // Only items whose CanPlay is true are copied. Each is cloned, so the new
                    // player's list does not share instances with the old one.
                    if (item.CanPlay)
                        playItems.Add(item.Clone());
                }

                newSelectedPlayer.AddMediaList(playItems);
            }
        }
    }
}
