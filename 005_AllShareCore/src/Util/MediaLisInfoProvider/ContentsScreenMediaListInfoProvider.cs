/*
 * Supplies the base provider's selected and total media-list info strings for
 * ContentsMainModel.Instance.CurrentContentsList, read afresh on each call.
 */
namespace AllShareCore.Util.MediaLisInfoProvider
{
    using AllShareCore.Models;

    public class ContentsScreenMediaListInfoProvider : CurrentMediaInfoProvider
    {
        /// <summary>
        /// Uses the total-info format on a list the caller passes in instead of the current
        /// contents list.
        /// </summary>
        public string GetSearchedMediaListInfo(AllShareCore.Models.MediaElementListModel allItems)
        {
            return base.SetTotalMediaListInfo(allItems);
        }

        public override string SetSelectedMediaListInfo()
        {
            AllShareCore.Models.MediaElementListModel currentContentsList = ContentsMainModel.Instance.CurrentContentsList;
            return base.SetSelectedMediaListInfo(currentContentsList);
        }

        public override string SetTotalMediaListInfo()
        {
            AllShareCore.Models.MediaElementListModel currentContentsList = ContentsMainModel.Instance.CurrentContentsList;
            return base.SetTotalMediaListInfo(currentContentsList);
        }
    }
}
