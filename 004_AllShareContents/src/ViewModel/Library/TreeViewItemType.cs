
/*
 * Tree item kinds starting at zero: DEVICE 0, FOLDER 1.
 */
namespace AllShareContents.ViewModel.Library
{
    public enum TreeViewItemType
    {
        DEVICE = 0,
        FOLDER
    }
}
