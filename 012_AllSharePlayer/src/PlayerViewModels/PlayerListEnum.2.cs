/*
 * A cyclic cursor over an ObservableCollection of player element view models that implements
 * IEnumerator. The position starts before the first item; MoveNext and MovePrev step and wrap at
 * either end, while GetNext and GetPrev peek at the neighbouring item with the same wrap-around
 * without moving. Position is publicly settable so callers can place the cursor on an index
 * directly.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace AllSharePlayer.PlayerViewModels
{
    public class PlayerListEnum : IEnumerator
    {
        private ObservableCollection<PlayerElementViewModel> playerList;
        /// <summary>
        /// -1 means before the first item, the same state Reset restores.
        /// </summary>
        int position = -1;
        public PlayerListEnum(ObservableCollection<PlayerElementViewModel> list)
        {
            this.playerList = list;
        }

        /// <summary>
        /// Returns true unless the list is empty: after the last index the position wraps to 0, so a
        /// foreach over this enumerator never ends on its own.
        /// </summary>
        public bool MoveNext()
        {
            position++;
            if (position < playerList.Count)
                return true;
            position = 0;
            return playerList.Count > 0;
        }

        /// <summary>
        /// With three items, position 0 becomes -1 and wraps to 2; it returns true even for an
        /// empty list, where position ends at -1.
        /// </summary>
        public bool MovePrev()
        {
            position--;
            if (position >= 0)
                return true;
            position = playerList.Count - 1;
            return true;
        }
        public void Reset()
        {
            position = -1;
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public int Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        public PlayerElementViewModel Current
        {
            get
            {
                try
                {
                    // Position must hold a valid index, so call MoveNext or set Position first.
                    return playerList[position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// With three items, position 0 or -1 gives a negative preIndex and returns the last item,
        /// index 2.
        /// </summary>
        public PlayerElementViewModel GetPrev()
        {
            int preIndex = position - 1;
            // The empty check precedes any indexer access, so an empty list yields null.
            if (playerList.Count == 0)
                return null;
            if (preIndex >= 0)
            {
                return playerList[preIndex];
            }
            else
            {
                return playerList[playerList.Count - 1];
            }
        }

        /// <summary>
        /// With three items, position 2 gives nextIndex 3 and wraps to item 0; position -1 also
        /// returns item 0.
        /// </summary>
        public PlayerElementViewModel GetNext()
        {
            int nextIndex = position + 1;
            if (playerList.Count == 0)
                return null;
            if (nextIndex < playerList.Count)
            {
                return playerList[nextIndex];
            }
            else
            {
                return playerList[0];
            }
        }
    }
}
