/*
 * Declares the handler signature for events reporting a margin change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AllShareContents.View
{
    public delegate void MarginChangedEventHandler(object sender, MarginChangedEventArgs args);
}
