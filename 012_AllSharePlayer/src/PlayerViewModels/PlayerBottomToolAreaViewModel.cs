/*
 * Exposes flags for the player's bottom toolbar: whether the selected player's playlist has
 * selected items, whether that player is connected, and settable availability and send-to-device
 * flags. The constructor binds to the model's selected player and subscribes to playlist selection
 * changes. When the selected player changes, the handler recomputes the selection flag from the
 * new playlist, moves the playlist and connection-status subscriptions from the old player to the
 * new one, and raises IsConnectedPlayer. OnDispose removes the model subscription and the playlist
 * subscription on PlayerMainModel.Instance.SelectedPlayer.
 */
using AllShareCore.Models;
using Common.Util;

namespace AllSharePlayer.PlayerViewModels
{
    public class PlayerBottomToolAreaViewModel : ViewModelBase
    {
        PlayerMainViewModel mainVM;
        PlayerElementModel _playerElementM;
        #region properties
        private bool existSelectedContents;
        public bool ExistSelectedContents
        {
            get
            {
                return existSelectedContents;
            }
            set
            {
                // Equal values return early so bindings are not notified of non-changes.
                if (existSelectedContents == value)
                    return;
                existSelectedContents = value;
                OnPropertyChanged("ExistSelectedContents");
            }
        }
        private bool isAvailablePlayer;
        public bool IsAvailablePlayer
        {
            get
            {
                return isAvailablePlayer;
            }
            set
            {
                if (isAvailablePlayer == value)
                    return;
                isAvailablePlayer = value;
                OnPropertyChanged("IsAvailablePlayer");
            }
        }

        private bool sendToDeviceIsEnabled;
        public bool SendToDeviceIsEnabled
        {
            get { return sendToDeviceIsEnabled; }
            // Unlike the other setters, this one raises PropertyChanged on every assignment, even
            // when the value is unchanged.
            set
            {
                sendToDeviceIsEnabled = value;
                OnPropertyChanged("SendToDeviceIsEnabled");
            }
        }
        /// <summary>
        /// Has no backing field, so changes are announced only by OnSelectedPlayerChanged and by
        /// forwarded PlayerConnectionStatusChanged events.
        /// </summary>
        public bool IsConnectedPlayer
        {
            get
            {
                return _playerElementM.IsConnectedPlayer;
            }
        }
        #endregion

        public PlayerBottomToolAreaViewModel(PlayerMainViewModel vm) 
        {
            mainVM = vm;
            PlayerMainModel model = vm.getModel();
            _playerElementM = model.SelectedPlayer;
            model.SelectedPlayerChangedInit += OnSelectedPlayerChanged;
            PlayerMainModel.Instance.SelectedPlayer.PlayList.OnSelectionChanged += OnSelectionChanged;
        }

        protected override void OnDispose()
        {
            mainVM.getModel().SelectedPlayerChangedInit -= OnSelectedPlayerChanged;
            PlayerMainModel.Instance.SelectedPlayer.PlayList.OnSelectionChanged -= OnSelectionChanged;
        }

        private void OnSelectedPlayerChanged(object sender, PlayerElementModel selectedPlayer)
        {
            // A null selection leaves the current player and its subscriptions in place.
            if (selectedPlayer == null)
                return;
            // Uses the new playlist passed in directly, so the flag reflects the new player before
            // the swap below.
            OnSelectionChanged(selectedPlayer.PlayList);
            // Handlers are detached from the old player before the field is replaced, so its later
            // events no longer update this view model.
            _playerElementM.PlayList.OnSelectionChanged -= OnSelectionChanged;
            _playerElementM.PlayerConnectionStatusChanged -= OnPropertyChanged;
            _playerElementM = selectedPlayer;
            selectedPlayer.PlayList.OnSelectionChanged += OnSelectionChanged;
            _playerElementM.PlayerConnectionStatusChanged += OnPropertyChanged;
            OnPropertyChanged("IsConnectedPlayer");
        }

        /// <summary>
        /// Matches the (sender, propertyName) shape of PlayerConnectionStatusChanged so it can be
        /// wired directly, forwarding only the property name.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        private void OnSelectionChanged(object sender)
        {
            // Expects the sender to be the playlist raising the event.
            MediaElementListModel list = sender as MediaElementListModel;
            // Three selected items give true, none give false; the setter suppresses repeats.
            if (list.SelectedItems.Count > 0)
            {
                ExistSelectedContents = true;
            }
            else
            {
                ExistSelectedContents = false;
            }
        }

    }
}
