/*
 * Backs a popup that sends the current media selection to another player. The constructor
 * snapshots every player except the selected one into DeviceList. The confirm command, given one
 * of those items, makes that player the selected one and appends clones of the playable items
 * selected in the previous player's play list.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Common.Util;
using AllShareCore.Models;
using System.Collections;

namespace AllSharePlayer.PlayerViewModels.Popup
{
    public class SendSelectedContentsToPlayerPopupViewModel : ViewModelBase
    {
        private ObservableCollection<DeviceItem> dmsDevice = new ObservableCollection<DeviceItem>();

        public bool IsCheckedMoveToSelectedPlayer   { get { return true; } set {  } }

        public ObservableCollection<DeviceItem> DeviceList
        {
            get { return this.dmsDevice; }
        }

        public SendSelectedContentsToPlayerPopupViewModel()
        {
            // The list is filled once here and is not updated if players are added or removed
            // later.
            PlayerListModel listmodelTempTemp = PlayerMainModel.Instance.PlayerListM;

            foreach (PlayerElementModel temp in listmodelTempTemp)
            {
                if (temp.IsSelectedPlayer == false)
                {
                    DeviceList.Add(new DeviceItem(temp.FriendlyName, temp.DeviceUDN, temp.DeviceIcon));
                }
            }
        }

        #region Commands

        #region CMD_Confirm

        private RelayCommand cmd_Confirm = null;

        public ICommand CMD_Confirm
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (this.cmd_Confirm == null)
                    this.cmd_Confirm = new RelayCommand((param) => this.COMMAND_Confirm(param));
                return this.cmd_Confirm;
            }
        }

        public void COMMAND_Confirm(object param)
        {
            DeviceItem dItem = param as DeviceItem;

            if (dItem == null)
            {
                return;
            }

            // Captured before SetSelectedPlayer changes the selection below; after that call,
            // SelectedPlayer would be the target rather than the source of the items.
            PlayerElementModel selecteddItem = PlayerMainModel.Instance.SelectedPlayer;

            PlayerElementModel playerWindow = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(dItem.UDN);

            if (playerWindow != null)
            {
                PlayerMainModel.Instance.PlayerListM.SetSelectedPlayer(playerWindow.DeviceUDN);

                ArrayList tmpSelectedItems = selecteddItem.PlayList.SelectedItems;

                MediaElementListModel mediaList = new MediaElementListModel();

                // Items that cannot play are skipped. An empty selection still adds an empty list
                // to the target.
                foreach (MediaElementModel obj in tmpSelectedItems)
                {
                    if (obj.CanPlay)
                    {
                        MediaElementModel temp = obj.Clone();
                        mediaList.Add(temp);
                    }
                }

                playerWindow.AddMediaList(mediaList);
            }
        }
        #endregion

        #endregion
    }
}
