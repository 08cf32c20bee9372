/*
 * Numbers cell template kinds from 1, so Delete is 8 and CommonLeft, CommonCenter and CommonRight
 * continue at 9 to 11.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AllShareContents.View
{
    public enum CellTemplateType
    {
        // Grid
        FileType = 1,
        Title,
        Rating,
        Duration,
        CreatedDate,
        FileSize,
        Selected,
        Delete,

        // GridAfterBackup
        CommonLeft,
        CommonCenter,
        CommonRight,

    }
}
