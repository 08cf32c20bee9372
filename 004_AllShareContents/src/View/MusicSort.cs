/*
 * Orders MediaElementViewModel items by album, artist or genre for non-generic sorts that take an
 * IComparer. The field to compare is fixed when the comparer is built. The direction for each
 * field comes from a static flag read on every call, so one setting affects all instances. Items
 * with an empty or null value in the chosen field always sort after those with a value, whatever
 * the direction.
 */
using AllShareContents.ViewModel.ContentsListViewModels;
using System;
using System.Collections;
using System.Collections.Generic;

namespace AllShareContents.View
{
    public class MusicSort : IComparer
    {
        #region PrivateVariable

        private SORT_TYPE type;
        /// <summary>
        /// False by default, which makes album order descending; true gives ascending order by
        /// String.CompareTo.
        /// </summary>
        public static bool IsAlbumDirection = false;
        public static bool IsArtistDirection = false;
        public static bool IsGenreDirection = false;

        #endregion

        #region PrivateFunction

        public MusicSort(SORT_TYPE type)
        {
            this.type = type;
        }

        public int Compare(object x, object y)
        {
            // Both arguments must be MediaElementViewModel; any other type throws
            // InvalidCastException, and a null item throws when its field is read.
            MediaElementViewModel mX = (MediaElementViewModel)x;
            MediaElementViewModel mY = (MediaElementViewModel)y;            

            switch (this.type)
            { 
                case SORT_TYPE.ALBUM:

                    if (String.IsNullOrEmpty(mX.Album) && String.IsNullOrEmpty(mY.Album))
                    {
                        return 0;
                    }
                    else if (String.IsNullOrEmpty(mX.Album))
                    {
                        // A non-empty y compared to an empty or null x is positive, so the empty x
                        // sorts after y; for example "Rock".CompareTo(null) is 1.
                        return mY.Album.CompareTo(mX.Album);
                    }
                    else if (String.IsNullOrEmpty(mY.Album))
                    {
                        // The mirror case: x.CompareTo(y) is positive and is negated, so non-empty
                        // x sorts before empty y.
                        return -1 * mX.Album.CompareTo(mY.Album);
                    }
                    else
                    {
                        int result = mX.Album.CompareTo(mY.Album);

                        // Example: "Abbey" versus "Blue" gives a negative result, kept when the
                        // flag is true and negated to positive when false, putting "Blue" first.
                        if (IsAlbumDirection)
                        {
                            return result;
                        }

                        return -1 * result;
                    }

                // Same rules as the album case, with IsArtistDirection choosing the order; the
                // genre case below follows the same pattern with IsGenreDirection.
                case SORT_TYPE.ARTIST:

                    if (String.IsNullOrEmpty(mX.Artist) && String.IsNullOrEmpty(mY.Artist))
                    {
                        return 0;
                    }
                    else if (String.IsNullOrEmpty(mX.Artist))
                    {
                        return mY.Artist.CompareTo(mX.Artist);
                    }
                    else if (String.IsNullOrEmpty(mY.Artist))
                    {
                        return -1 * mX.Artist.CompareTo(mY.Artist);
                    }
                    else
                    {
                        int result = mX.Artist.CompareTo(mY.Artist);

                        if (IsArtistDirection)
                        {
                            return result;
                        }

                        return -1 * result;
                    }

                case SORT_TYPE.GENRE:

                    if (String.IsNullOrEmpty(mX.Genre) && String.IsNullOrEmpty(mY.Genre))
                    {
                        return 0;
                    }
                    else if (String.IsNullOrEmpty(mX.Genre))
                    {
                        return mY.Genre.CompareTo(mX.Genre);
                    }
                    else if (String.IsNullOrEmpty(mY.Genre))
                    {
                        return -1 * mX.Genre.CompareTo(mY.Genre);
                    }
                    else
                    {
                        int result = mX.Genre.CompareTo(mY.Genre);

                        if (IsGenreDirection)
                        {
                            return result;
                        }

                        return -1 * result;
                    }
                // Any other sort type reports every pair as equal, leaving the order to the
                // sorting routine.
                default:
                    return 0;
            }
        }

        #endregion
    }
}
