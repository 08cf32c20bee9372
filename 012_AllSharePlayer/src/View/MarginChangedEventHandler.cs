/*
 * Defines the delegate signature for handlers that take a sender and MarginChangedEventArgs.
 */
using System.Windows;
using System.Windows.Controls;


namespace AllSharePlayer.View
{
    public delegate void MarginChangedEventHandler(object sender, MarginChangedEventArgs args);
}
