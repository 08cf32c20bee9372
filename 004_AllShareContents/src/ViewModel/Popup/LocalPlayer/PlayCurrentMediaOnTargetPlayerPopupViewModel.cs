/*
 * Backs a popup that moves the media playing in the local player popup to another player, with
 * every player in PlayerListM offered as a DeviceItem. COMMAND_Confirm checks the choice, pauses
 * and stops local playback, and starts PlayStart on a background thread. PlayStart leaves full
 * screen and posts the hand-off to the UI dispatcher. There a clone of the media is queued on the
 * target player, which is selected, stopped and told to play the clone.
 */
using System.Collections.ObjectModel;

using AllShareCore.Models;


using Common.Util;

namespace AllShareContents.ViewModel.Popup.LocalPlayer
{
    public class PlayCurrentMediaOnTargetPlayerPopupViewModel : ViewModelBase
    {
        #region Members

        private MediaElementModel CurrentMedia;
        public DeviceItem TargetPlayer;
        private ObservableCollection<DeviceItem> dmsDevice = new ObservableCollection<DeviceItem>();

        #endregion

        #region Interface Property

        public ObservableCollection<DeviceItem> DeviceList
        {
            get { return this.dmsDevice; }
        }

        /// <summary>
        /// Always reports true; values written by a binding are discarded.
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

        #endregion

        #region Constructor
        public PlayCurrentMediaOnTargetPlayerPopupViewModel(MediaElementModel media)
        {
            this.CurrentMedia = media;

            PlayerListModel _PlayerListM = PlayerMainModel.Instance.PlayerListM;

            foreach (PlayerElementModel player in _PlayerListM)
            {
                DeviceList.Add(new DeviceItem(player.FriendlyName, player.DeviceUDN, player.DeviceIcon));
            }
        }
        #endregion

        #region Command
        private RelayCommand cmd_Confirm;

        public System.Windows.Input.ICommand CMD_Confirm
        {
            get
            {
                return this.cmd_Confirm ?? (this.cmd_Confirm = new RelayCommand(param => this.COMMAND_Confirm(param)));
            }
        }

        /// <summary>
        /// Checks run in order. A null selection or no current media returns before anything
        /// changes, PLAYING media is then paused, and a UDN not found in PlayerListM returns after
        /// that pause.
        /// </summary>
        public void COMMAND_Confirm(object param)
        {
            this.TargetPlayer = param as DeviceItem;

            if (this.TargetPlayer == null)
            {
                return;
            }

            MediaElementModel elementM = ContentsMainViewModel.Instance.LocalPlayerPopupVM.CurrentMedia;

            if (elementM == null)
            {
                return;
            }

            // COMMAND_MiniPlayerPlayPause toggles, so it is called only while PLAYING, to end up
            // paused.
            if (ContentsMainViewModel.Instance.LocalPlayerPopupVM.PlayState == AllShare.Media.Player.PlayerState.PLAYING)
            {
                ContentsMainViewModel.Instance.LocalPlayerPopupVM.COMMAND_MiniPlayerPlayPause();
            }

            PlayerElementModel newSelectedPlayer = PlayerMainModel.Instance.PlayerListM.GetPlayerElementByUDN(this.TargetPlayer.UDN);

            if (newSelectedPlayer == null)
            {
                return;
            }

            ContentsMainViewModel.Instance.LocalPlayerPopupVM.COMMAND_MiniPlayerStop();
            // Marked as a background thread, so it does not keep the process alive on exit.
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(this.PlayStart)) { IsBackground = true };
            thread.Start(newSelectedPlayer);
        }

        void PlayStart(object arg)
        {
            var newSelectedPlayer = arg as PlayerElementModel;

            PlayerControllerModel player = ContentsMainViewModel.Instance.LocalPlayerPopupVM.GetModel;

            MediaElementModel media = ContentsMainViewModel.Instance.LocalPlayerPopupVM.CurrentMedia;

            if (media == null)
            {
                return;
            }

            // The try covers the full-screen change and the posting only; the posted delegate runs
            // later on the dispatcher, outside it.
            try
            {             
                if (player.FullScreen)
                {
                    player.FullScreen = false;
                }

                System.Windows.Threading.Dispatcher contents_dispatcher = System.Windows.Application.Current.Dispatcher;
                // The model updates run on the UI thread. The target receives its own clone of the
                // media, is made the selected player and is stopped before Play starts the clone.
                contents_dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)delegate()
                {
                    if (PlayerMainModel.Instance.SelectedPlayer.IsLocalPlayer)
                    {
                        PlayerMainModel.Instance.SelectedPlayer.PlayControlValues.SetPageMode(UI.ViewUtil.PAGETYPE.PLAYER_MAIN_VIEW, AllShare.Media.MediaType.UNKNOWN);
                    }

                    MediaElementModel newMedia = media.Clone();

                    newSelectedPlayer.AddMediaElement(newMedia);

                    PlayerMainModel.Instance.PlayerListM.SetSelectedPlayerFromContentsScreen(newSelectedPlayer.DeviceUDN);

                    newSelectedPlayer.PlayControlValues.StopWithoutSavingBookMark();

                    newSelectedPlayer.PlayControlValues.Play(newMedia);

                });
            }
            catch { }
        }
        #endregion
    }
}
