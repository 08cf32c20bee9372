/*
 * Screen states; BottomStatusBarViewModel switches between Player and Contents on screen-mode
 * changes.
 */
using AllShare.Media;
using AllShareCore.Models.Event;
using Common.Resources;
using AllShareCore.Util;


namespace AllShare.ViewModel
{
    /// <summary>
    /// Screen 상태
    /// </summary>
    public enum EScreenMode
    {
        Player,
        Contents,
        AddPopup,
    }
}
