/*
 * Contract producing summary text for the full and selected media lists.
 */
namespace AllShareCore.Util.MediaLisInfoProvider
{
    public interface IMediaListInfoProvider
    {
        string SetTotalMediaListInfo();

        string SetSelectedMediaListInfo();
    }
}
