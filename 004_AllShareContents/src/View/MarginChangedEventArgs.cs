/*
 * Event data that carries one Thickness margin, set in the constructor and read-only to handlers.
 */
using System;

namespace AllShareContents.View
{
    public class MarginChangedEventArgs : EventArgs
    {
        public System.Windows.Thickness margin
        {
            get;
            private set;
        }

        public MarginChangedEventArgs(System.Windows.Thickness _Margin)
        {
            this.margin = _Margin;
        }
    }
}
