/*
 * Feeds the base summary builders with the play list of the player selected at call time.
 */
using AllShareCore.Models;

namespace AllShareCore.Util.MediaLisInfoProvider
{
    public class PlayerScreenMediaListInfoProvider : CurrentMediaInfoProvider
    {
        #region Methods
        public override string SetTotalMediaListInfo()
        {
            // The selected player is looked up again on every call, so the summary follows a
            // player switch.
            MediaElementListModel allItems = PlayerMainModel.Instance.SelectedPlayer.PlayList;
            return base.SetTotalMediaListInfo(allItems);
        }

        // SelectedMediaListInfo is same at whatever Content is opened.
        public override string SetSelectedMediaListInfo()
        {
            MediaElementListModel allItems = PlayerMainModel.Instance.SelectedPlayer.PlayList;
            return base.SetSelectedMediaListInfo(allItems);
        }
        #endregion
    }
}
