/*
 * Declares an empty internal class that has no members or behavior.
 */
using AllshareDmsVD;

namespace AllShareCore.Util
{
    class VdDmsEventHandler
    {
    }
}
