/*
 * Sort keys numbered from 1: ALBUM 1, ARTIST 2, GENRE 3.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AllShareContents.View
{
    public enum SORT_TYPE
    {
        ALBUM = 1,
        ARTIST,
        GENRE
    };
}
