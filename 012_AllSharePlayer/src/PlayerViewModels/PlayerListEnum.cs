/*
 * Walks an ObservableCollection of player view models by index. It adds a backward step and
 * wrap-around peeks at the neighbouring entries. Position can also be set directly, and Current
 * returns null while the position is negative.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AllSharePlayer.PlayerViewModels
{
    public class PlayerListEnum : IEnumerator
    {
        private ObservableCollection<PlayerElementViewModel> playerList;
        // Enumerators are positioned before the first element
        // until the first MoveNext() call.
        private int position = -1;

        public PlayerListEnum(ObservableCollection<PlayerElementViewModel> list)
        {
            playerList = list;
        }

        public bool MoveNext()
        {
            // Running past the end puts the position back to -1, so the next MoveNext starts again
            // at index 0 instead of staying past the end.
            position++;
            if (position < playerList.Count)
                return true;

            position = -1;
            return false;
        }

        public bool MovePrev()
        {
            // At the first element of a non-empty list, the position stays at 0 and the call still
            // reports true.
            if (position == 0 && playerList.Count >= 1)
                return true;

            position--;
            // From -1, the position drops to -2 and false is returned; further calls keep
            // decreasing it.
            return (position >= 0);
        }

        public void Reset()
        {
            position = -1;
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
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
                    // A negative position yields null rather than an exception.
                    if (position >= 0)
                        return playerList[position];
                    else
                        return null;
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Peeks without moving. In a 3-item list, position 0 gives index 2 and position 2 gives
        /// index 1. An empty list gives null.
        /// </summary>
        public PlayerElementViewModel GetPrev()
        {
            int result = position - 1;

            if (playerList.Count == 0)
                return null;

            if (result < 0)
                return playerList[playerList.Count - 1];

            return playerList[result];
        }

        /// <summary>
        /// Peeks without moving, wrapping to the start. In a 3-item list, position 2 gives index 0
        /// and position -1 gives index 0. An empty list gives null.
        /// </summary>
        public PlayerElementViewModel GetNext()
        {
            int result = position + 1;

            if (playerList.Count == 0)
                return null;

            if (result >= playerList.Count)
                return playerList[0];
            return playerList[result];
        }
    }
}
