/*
 * Declares an empty class that has no members or behavior.
 */
using System.Windows;
using Common.Util;

namespace AllShareCore
{
    public class AllShareTempStringResources
    {
    }
}
