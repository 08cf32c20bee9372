/*
 * Lists the known players as DeviceItem entries and sends media to the one the user picks. The
 * constructor copies the players in PlayerMainModel.Instance.PlayerListM into DeviceList once, so
 * the list shows the players present at creation time. Both confirm commands look the chosen
 * device up again by UDN, may make it the selected player, clone each playable item into a new
 * list, add that list to the player and load its thumbnails. CMD_Confirm takes the selected items
 * of the current contents list; CMD_ConfirmFromLibrary takes every item of that list.
 */
using System;
using System.Collections.ObjectModel;
using AllShareCore.Models;
using Common.Util;
using System.Windows.Input;
using AllShare.Media.Player;


namespace AllShareContents.ViewModel.Popup
{
    public class SendContentsToPlayerPopupViewModel : ViewModelBase
    {
        private ObservableCollection<DeviceItem> dmsDevice = new ObservableCollection<DeviceItem>();

        public ObservableCollection<DeviceItem> DeviceList
        {
            get { return this.dmsDevice; }
        }

        public Boolean IsCheckedMoveToSelectedPlayer
        {
            // Reads and writes go straight to RegistryManager, so every instance shares the value,
            // and the setter notifies even when the value is unchanged.
            get { return RegistryManager.IsCheckedMoveToSelectedPlayer; }
            set
            {
                RegistryManager.IsCheckedMoveToSelectedPlayer = value;
                OnPropertyChanged("IsCheckedMoveToSelectedPlayer");
            }
        }


        public SendContentsToPlayerPopupViewModel()
        {
            PlayerListModel playerList = PlayerMainModel.Instance.PlayerListM;
            foreach (var player in playerList)
            {
                // Only the name, UDN and icon of each player are copied into its DeviceItem.
                this.DeviceList.Add(new DeviceItem(player.FriendlyName, player.DeviceUDN, player.DeviceIcon));
            }
        }


        #region Contents Command

        private RelayCommand cmd_Confirm;
        public ICommand CMD_Confirm
        {
            get
            {
                // The command is created on first access, and the same instance is returned
                // afterwards.
                if (cmd_Confirm == null)
                {
                    cmd_Confirm = new RelayCommand(param =>
                    {
                        this.COMMAND_Confirm(param);
                    });
                }
                return cmd_Confirm;
            }
        }

        public void COMMAND_Confirm(object param)
        {
            // A parameter that is not a DeviceItem, or a UDN no longer in the player list, ends
            // the command with no change.
            DeviceItem selectedDevice = param as DeviceItem;
            if (selectedDevice == null)
            {
                return;
            }

            PlayerElementModel playerElementM = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(selectedDevice.UDN);
            if (playerElementM == null)
            {
                return;
            }

            // 1. 선택된 Player로 이동시킨다.
            if (IsCheckedMoveToSelectedPlayer || playerElementM.IsLocalPlayer)
            {
                // The local player is switched to whether or not the checkbox is set; other
                // players only when it is set.
                PlayerMainModel.Instance.PlayerListM.SetSelectedPlayerFromContentsScreen(playerElementM.DeviceUDN);// MediaElementModel->PlayerElementModel
            }

            // MediaElementModel 리스트 Clone(DLNA가 가능한 것만 필터링)
            MediaElementListModel selectedMediaList = new MediaElementListModel();
            // Only items with CanPlay set are cloned. If none qualify, an empty list is still
            // added to the player and passed to thumbnail loading.
            foreach (MediaElementModel media in ContentsMainModel.Instance.CurrentContentsList.SelectedItems)
            {
                if (media.CanPlay == true)
                {
                    MediaElementModel clone = media.Clone();
                    selectedMediaList.Add(clone);
                }
            }

            // 2. 선택된 Player의 List에 추가한다.
           playerElementM.AddMediaList(selectedMediaList);
           ContentsMainModel.Instance.LoadThumbnailsFromMainLibrary(selectedMediaList);
 
            // 3. 이미 재생 중이었다면 멈추고 보낸 첫 항목을 재생시켜준다.
            if (playerElementM.PlayControlValues.PlayState != PlayerState.STOPPED)       // 선택된 Player가 STOP 이 아닌 상태이면
            {
                // A player that is not stopped is stopped and restarted on the first sent item. A
                // stopped player keeps the new items without playing, and an empty list leaves a
                // running player as it was.
                if (selectedMediaList.Count > 0)                        // 보낼 List의 갯수가 1이상이면
                {
                    MediaElementModel firstMedia = selectedMediaList[0];
                    playerElementM.PlayControlValues.Stop();
                    playerElementM.PlayControlValues.Play(firstMedia);
                }
            }
        }

        private RelayCommand cmd_ConfirmFromLibrary;
        public ICommand CMD_ConfirmFromLibrary
        {
            get
            {
                if (cmd_ConfirmFromLibrary == null)
                {
                    cmd_ConfirmFromLibrary = new RelayCommand(param =>
                    {
                        this.COMMAND_ConfirmFromLibrary(param);
                    });
                }
                return cmd_ConfirmFromLibrary;
            }
        }

        public void COMMAND_ConfirmFromLibrary(object param)
        {
            // Unlike COMMAND_Confirm, this switches players only when the checkbox is set, even
            // for the local player, and never restarts playback.
            DeviceItem selectedDevice = param as DeviceItem;
            if (selectedDevice == null)
            {
                return;
            }

            PlayerElementModel playerElementM = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(selectedDevice.UDN);
            if (playerElementM == null)
            {
                return;
            }

            // 1. 선택된 Player로 이동시킨다.
            if (IsCheckedMoveToSelectedPlayer)
            {
                PlayerMainModel.Instance.PlayerListM.SetSelectedPlayerFromContentsScreen(playerElementM.DeviceUDN);// MediaElementModel->PlayerElementModel
            }

            // MediaElementModel 리스트 Clone(DLNA가 가능한 것만 필터링)
            MediaElementListModel selectedMediaList = new MediaElementListModel();
            // Iterates the whole current contents list, not just its selection.
            foreach (MediaElementModel media in ContentsMainModel.Instance.CurrentContentsList)
            {
                if (media.CanPlay == true)
                {
                    MediaElementModel clone = media.Clone();
                    selectedMediaList.Add(clone);
                }
            }

            // 2. 선택된 Player의 List에 추가한다.
            playerElementM.AddMediaList(selectedMediaList);
            ContentsMainModel.Instance.LoadThumbnailsFromMainLibrary(selectedMediaList);
        }
        #endregion
    }
}
