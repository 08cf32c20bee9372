/*
 * Keeps the list of players, each identified by DeviceUDN, along with the index of the selected
 * one, and raises added, removed and refreshed events. Adding skips duplicates. Removing or
 * refreshing stops any player that is PLAYING, PAUSED or BUFFERING, and for players not flagged
 * IsPIN also disposes their controls and playlist media. RefreshPlayerList is throttled by a
 * one-shot three-second timer, asks for confirmation through a modal popup when a player is
 * active, then clears the whole list and resets the selection through PlayerMainModel. Selecting a
 * player marks it, records its index and hands it to PlayerMainModel.Instance.SelectedPlayer.
 */
using AllShare;
using AllShare.Media;
using AllShare.Media.Player;
using AllShareCore.Models.Event;
using Common;
using Common.Resources;
using Common.Util;
using System;
using System.Collections.ObjectModel;
using UI;
using UI.Dialogs;
using System.Timers;


namespace AllShareCore.Models
{
    /// <summary>
    /// Store player list
    /// </summary>
    public class PlayerListModel : Collection<PlayerElementModel> 
    {
        #region private variables
        /// <summary>
        /// Cleared by RefreshPlayerList and restored by ReadyTimer_Elapsed three seconds later, so
        /// refreshes within that window return at once.
        /// </summary>
        private bool IsRescanReady = true;
        /// <summary>
        /// Index in Items of the selected player. It is set by SetSelectedPlayer and reset to 0 on
        /// refresh.
        /// </summary>
        private int position = 0;
        #endregion

        #region public method
        public int CurrentPosition {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        #endregion

        #region public event method
        public event OnPlayerAdded PlayerAdded;
        public event OnPlayerRemoved PlayerRemoved;
        public event OnPlayerListRefreshed PlayerListRefreshed;
        #endregion  

        #region player list method
        /// <summary>
        /// Checks whether a player with the given UDN is in the collection.
        /// </summary>
        /// <param name="UDN">UDN of the player.</param>
        public bool IsExistPlayer(String UDN)
        {
            // Linear scan without taking the lock. Equals is called on each stored DeviceUDN.
            foreach (PlayerElementModel element in this)
                if (element.DeviceUDN.Equals(UDN))
                    return true;

            return false;
        }

        public void AddPlayerElement(PlayerElementModel player)
        {
            if (player == null)
            {
                throw new ArgumentNullException("player");
            }

            // Locks on the collection itself, and the other list methods do the same. A duplicate
            // UDN is skipped silently, with no return value and no PlayerAdded event.
            lock (this)
            {
                if (IsExistPlayer(player.DeviceUDN) == true)
                    return;

                Add(player);

                if (PlayerAdded != null)
                {
                    PlayerAdded(this, player);
                }
            }
        }

        public void RemovePlayerElement(PlayerElementModel player)
        {
            if (player == null)
            {
                throw new ArgumentNullException("player");
            }

            lock (this)
            {
                // Playback is stopped for PLAYING, PAUSED and BUFFERING. Other states are left as
                // they are.
                if (player.PlayControlValues.PlayState == PlayerState.PLAYING || player.PlayControlValues.PlayState == PlayerState.PAUSED || player.PlayControlValues.PlayState == PlayerState.BUFFERING)
                    player.PlayControlValues.Stop();

                // IsPIN players keep their controls and playlist; only their entry is removed from
                // this list.
                if (player.IsPIN == false)
                {
                    player.PlayControlValues.Dispose();

                    foreach (MediaElementModel media in player.PlayList)
                    {
                        media.Dispose();
                    }

                    player.PlayList.Clear();
                }

                // PlayerRemoved is raised even if the player was not in the collection.
                Remove(player);

                if (PlayerRemoved != null)
                {
                    PlayerRemoved(this, player);
                }
            }
        }

        private void ReadyTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            IsRescanReady = true;
        }

        public void RefreshPlayerList()
        {
            if(!IsRescanReady)
                return; 

            IsRescanReady = false;

            try
            {
                // One-shot timer (AutoReset false) that re-enables refreshes after 3000 ms. If
                // setting it up fails, the catch restores the flag.
                System.Timers.Timer wTimer = new System.Timers.Timer(3000);
                wTimer.Elapsed += new ElapsedEventHandler(ReadyTimer_Elapsed);
                wTimer.AutoReset = false;
                wTimer.Start();
            }
            catch(Exception ex)
            {
                AllShareLogger.OutputDebugString(ex.ToString());
                IsRescanReady = true;
            }
            

            try
            {
                bool isPlaying = false;

                // This first pass only checks whether any player is active, so the popup is not
                // shown while the lock is held.
                lock (this)
                {
                    foreach (PlayerElementModel player in Items)
                        if (player.PlayControlValues.PlayState == PlayerState.PLAYING || player.PlayControlValues.PlayState == PlayerState.PAUSED || player.PlayControlValues.PlayState == PlayerState.BUFFERING)
                        {
                            isPlaying = true;
                            break;
                        }
                }

                if (isPlaying == true)
                {
                    // popup
                    String msg = "";
                    msg = Res.ASH_Popup_CloseMessageForPlaying;

                    ModalWindowFrame popup = new ModalWindowFrame(UI.ViewUtil.POPUPTYPE.DEFAULT_POPUP, Res.ASH_Popup_CloseTitle, msg, UI.ViewUtil.POPUPOPTION.YESNO, new DefaultPopupContent());
                    popup.ShowDialog();
                    // Any answer other than Yes cancels the refresh. The throttle flag is already
                    // cleared, so another refresh waits until the timer fires.
                    if (popup.ReturnPopupResult != System.Windows.MessageBoxResult.Yes)
                        return;
                }

                lock (this)
                {
                    foreach (PlayerElementModel player in this)
                    {
                        // The local player is neither stopped nor disposed, but Items.Clear below
                        // still removes it from the list.
                        if (player.IsLocalPlayer == false)
                        {
                            if (player.PlayControlValues.PlayState == PlayerState.PLAYING || player.PlayControlValues.PlayState == PlayerState.PAUSED || player.PlayControlValues.PlayState == PlayerState.BUFFERING)
                                player.PlayControlValues.Stop();

                            if (player.IsPIN == false)
                            {
                                player.PlayControlValues.Dispose();

                                foreach (MediaElementModel media in player.PlayList)
                                {
                                    media.Dispose();
                                }

                                player.PlayList.Clear();
                            }
                        }
                    }

                    // Clears the underlying list directly, so PlayerRemoved is not raised for the
                    // cleared players; only PlayerListRefreshed fires.
                    Items.Clear();

                    CurrentPosition = 0;

                    // Selection is reset after the list is emptied so PlayerMainModel does not
                    // keep pointing at a removed player.
                    PlayerMainModel.Instance.InitSelectedPlayer();

                    if (PlayerListRefreshed != null)
                    {
                        PlayerListRefreshed(this);
                    }
                }
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.ToString());
            }
        }
        #endregion

        #region variable - player list
        internal void SetLocalPlayerAsSelectedPlayer()
        {

            // Uses the fixed UDN "udn:localplayer" for the local player.
            SetSelectedPlayer("udn:localplayer");
        }

        public void SetSelectedPlayerFromContentsScreen(String UDN)
        {

            // Switches the main view to the player page before selecting, when contents mode is
            // on.
            if (ContentsMainModel.Instance.IsContentsMode)
            {
                ContentsMainModel.Instance.IsContentsMode = false;
                UI.ViewUtil.Helper.ChangedVisibleControlFromMainView(UI.ViewUtil.PAGETYPE.PLAYER_MAIN_VIEW);
            }

            SetSelectedPlayer(UDN);
        }
        public void SetSelectedPlayer(String UDN)
        {
            // Re-selecting the current player is skipped only when the list holds more than one
            // item. With a single item it runs again and refreshes that player's playlist.
            if (PlayerMainModel.Instance.SelectedPlayer.DeviceUDN == UDN && Items.Count > 1)
                return;

            lock (this)
            {
                // Every player is deselected, then the one matching the UDN is selected. With no
                // match, all flags end up false and SelectedPlayer is unchanged. If several
                // players match, the last one sets CurrentPosition and SelectedPlayer.
                for (int i = 0; i < Items.Count; i++)
                {
                    PlayerElementModel element = Items[i];
                    element.IsSelectedPlayer = false;
                    // if true, selected player.
                    if (element.DeviceUDN.Equals(UDN) == true)
                    {
                        element.IsSelectedPlayer = true;

                        CurrentPosition = i;
                        element.RefreshPlayList(false);

                        PlayerMainModel.Instance.SelectedPlayer = element;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first player whose DeviceUDN equals the given UDN, or null. It reads Items
        /// without taking the lock.
        /// </summary>
        public PlayerElementModel GetPlayerElementByUDN(String UDN)
        {
            foreach (PlayerElementModel element in Items)
            {
                if (element.DeviceUDN.Equals(UDN))
                    return element;
            }

            return null;
        }
        #endregion

        #region Set PlayerList's all PlayTime by user-defined time
        /// <summary>
        /// Only VIDEO items get the new Duration; other media types keep theirs. Each player's
        /// playlist is changed in place without taking the lock.
        /// </summary>
        public void SetPlayTimeForAllPlayers(int PlayTime)
        {
            foreach (PlayerElementModel model in Items)
            {
                foreach (MediaElementModel contentsInfo in model.PlayList)
                {
                    if (contentsInfo.MediaElementType == MediaType.VIDEO)
                        contentsInfo.Duration = PlayTime;
                }
            }
        }
        #endregion
    }
}
