/*
 * Event data that carries the media element whose playlist entry changed, exposed through a
 * read-only property.
 */
using System;

namespace AllShareCore.Models.Event
{
    public class PlayListItemValueChangedEventArgs : EventArgs
    {
        public PlayListItemValueChangedEventArgs(AllShareCore.Models.MediaElementModel changedMediaElement)
        {
            this.changedMediaElement = changedMediaElement;
        }

        public AllShareCore.Models.MediaElementModel changedMediaElement { get; private set; }
    }
}
