/*
 * Declares an internal class that has only an empty public constructor.
 */
namespace AllShare.LiveUpdate
{
    using Common.Resources;
    using Common.Util;

    internal class LiveUpdateData
    {
        public LiveUpdateData()
        {
        }
    }
}
