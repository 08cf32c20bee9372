namespace AllSharePlayer.View
{
    /// <summary>
    /// State of the device strip's left/right buttons, kept in each button's DataContext
    /// (DeviceThumbnailList.SelectAreaCheck, read by DeviceList).
    /// </summary>
    public enum MOVEMODE
    {
        NONE,
        NORMAL,
        MOVE,
        LEFT,
        RIGHT,
        Black
    }

    /// <summary>
    /// Size of a device entry that is not selected. With its 35-pixel side margins an entry takes
    /// 128 pixels, so the centred strip moves by 64 for each device added (DeviceList).
    /// </summary>
    public enum DeviceListItemSize
    {
        width = 58,
        height = 58
    }
}
