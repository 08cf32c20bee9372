/*
 * Contract for a source that reports whether it is supported, loads contents, and delivers the
 * loaded list through an event.
 */
using AllShareCore.Models;

namespace AllShareCore.Util.DMSContentsProvider
{
    public delegate void ContentsListLoaded(object sender, MediaElementListModel contentsList);

    internal interface IDMSContentsProvider
    {
        event ContentsListLoaded OnContentsListLoaded;

        bool IsSupport();

        void LoadContents();
    }
}
