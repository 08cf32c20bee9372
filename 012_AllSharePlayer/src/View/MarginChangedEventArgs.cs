/*
 * Carries a Thickness margin as event data. The value is set once, when the object is constructed.
 */
using System;
using System.Windows;

namespace AllSharePlayer.View
{
    public class MarginChangedEventArgs : EventArgs
    {
        public MarginChangedEventArgs( Thickness _Margin )
        {
            this.margin = _Margin ;
        }

        public Thickness margin { get; private set; }
    }
}
