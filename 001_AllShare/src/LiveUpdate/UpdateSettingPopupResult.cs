/*
 * Popup result codes: OK and Cancel use bits 0 and 1, while the delay choices are flags from 8 to
 * 256, so they never overlap.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using AllShare.XML;
using AllShareCore.Models;

using AllShareSetting;


namespace AllShare.LiveUpdate
{
    public enum UpdateSettingPopupResult
    {
        OK = 1,
        Cancel = 2,
        DelayNone = (1 << 3),
        Delay1Day = (1 << 4),
        Delay3Day = (1 << 5),
        Delay7Day = (1 << 6),
        Delay15Day = (1 << 7),
        DelayMonth = (1 << 8),
    }
}
