using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace UI.Controls
{
    /// <summary>Window caption button (minimize, close, full screen).</summary>
    public class ImageButton : Button
    {
    }

    /// <summary>Window caption toggle (maximize / restore).</summary>
    public class ImageToggleButton : ToggleButton
    {
    }

    /// <summary>Two-state player button: play/pause, mute/sound.</summary>
    public class PlayPauseButton : ToggleButton
    {
    }

    /// <summary>Shown over a list that has no items.</summary>
    public class NoContentAlertPanel : Control
    {
    }

    /// <summary>Shown when no device is connected.</summary>
    public class NoDeviceConnected : UserControl
    {
    }

    /// <summary>The scroll viewer of the content lists' templates.</summary>
    public class EventScrollViewer : ScrollViewer
    {
    }

    /// <summary>
    /// Container of MultiSelectListView. IsDragable records whether the press that may start a
    /// drag landed on an item that was already selected.
    /// </summary>
    public class MultiSelectListViewItem : ListViewItem
    {
        public bool IsDragable { get; set; }
    }

    /// <summary>Side on which a tab header casts its shadow.</summary>
    public enum ShadowDirectionEnum
    {
        None,
        Leftward,
        Rightward,
    }
}
