/*
 * A collection of player elements. AddPlayerElement skips any player whose UDN is already present,
 * and RemovePlayerElement refuses to remove pinned players. Both take a lock on the collection
 * itself, but the two lookup methods iterate without locking.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace AllShareCore.Models
{
    public class PinPlayerListModel : Collection<PlayerElementModel>
    {
        public PinPlayerListModel()
        {
        }

        public bool IsExistPlayer(string UDN)
        {
            foreach (PlayerElementModel item in this)
            {
                // Matching uses string.Equals, which is ordinal and case-sensitive. A stored
                // player with a null DeviceUDN throws here instead of being skipped.
                if (item.DeviceUDN.Equals(UDN))
                    return true;
            }
            return false;
        }

        public void AddPlayerElement(PlayerElementModel player)
        {
            if (player == null)
            {
                throw new ArgumentNullException("player");
            }

            lock (this)
            {
                if (IsExistPlayer(player.DeviceUDN))
                    return;

                this.Add(player);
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
                // A pinned player is kept silently: the call returns without removing it and gives
                // no signal to the caller.
                if (player.IsPIN == true) //고정 화면표시기 제거 안됨
                {
                    return;
                }

                this.Remove(player);
            }
        }

        public PlayerElementModel GetPlayerElementByUDN(string UDN)
        {
            foreach (PlayerElementModel item in this.Items)
            {
                if (item.DeviceUDN.Equals(UDN))
                    return item;
            }
            return null;
        }
    }
}
