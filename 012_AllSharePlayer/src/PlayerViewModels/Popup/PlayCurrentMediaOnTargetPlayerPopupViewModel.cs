/*
 * Backs a popup for picking another player for the current media. The constructor copies every
 * player in the shared player list except the selected one into DeviceList. The confirm command
 * then stores the chosen entry in TargetPlayer, where code holding this view model can read it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using AllShareCore.Models;
using Common.Util;

namespace AllSharePlayer.PlayerViewModels.Popup
{
    public class PlayCurrentMediaOnTargetPlayerPopupViewModel : ViewModelBase
    {
		private ObservableCollection<DeviceItem> dmsDevice = new ObservableCollection<DeviceItem>();
        private MediaElementModel CurrentMedia;

        public ObservableCollection<DeviceItem> DeviceList
        {
            get
            {
                return dmsDevice;
            }
        }

        /// <summary>
        /// Public field with no change notification; it stays null until confirm runs with a
        /// DeviceItem parameter.
        /// </summary>
        public DeviceItem TargetPlayer;

        //DLNA-3, Whether moving media to selected player or not
        public bool IsCheckedMoveToSelectedPlayer
        {
            // Always reports true, and the setter discards assigned values, so a bound checkbox
            // cannot change it.
            get
            {
                return true;
            }
            set
            {
            }
        }

        //--------------------------------------------------
        // Constructor
        //--------------------------------------------------
        public PlayCurrentMediaOnTargetPlayerPopupViewModel(MediaElementModel media)
        {
            // 1. Currently playmediaitem Set
            this.CurrentMedia = media;
            // 2. DMR list Setting.
            PlayerListModel dmrPlayerList = PlayerMainModel.Instance.PlayerListM;
            // The list is filled only once, here, so players later added to or removed from
            // PlayerListM are not shown. For example, three players with one selected give two
            // entries.
            foreach (PlayerElementModel dmrModel in dmrPlayerList)
            {
                if (!dmrModel.IsSelectedPlayer)
                {
                    DeviceList.Add(new DeviceItem(dmrModel.FriendlyName, dmrModel.DeviceUDN, dmrModel.DeviceIcon));
                }
            }
        }

        RelayCommand cmd_Confirm;
        public ICommand CMD_Confirm
        {
            get
            {
                return cmd_Confirm ?? (cmd_Confirm = new RelayCommand(
                    param =>
                    {
                        COMMAND_Confirm(param);
                    }));
            }
        }

        public void COMMAND_Confirm(object param)
        {
            // The as cast yields null for a null or non-DeviceItem parameter, which clears any
            // earlier choice.
            TargetPlayer = param as DeviceItem;
        }
    }
}
