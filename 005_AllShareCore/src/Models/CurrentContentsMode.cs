/*
 * Holds a set of ready flags and the current group header for the contents view, and reports each
 * change through one event that carries the property name. Every setter stores its value and then
 * calls NotifyCurrentContentsModeChanged. No setter checks whether the value changed, so assigning
 * the same value again still raises the event. The four ready flags start as true. Subscribers
 * attach through CurrentContentsModeChanged, whose add and remove accessors are synchronized on
 * the instance.
 */
using System.Runtime.CompilerServices;
using AllShareCore.Models.Event;

namespace AllShareCore.Models
{
    public class CurrentContentsMode
    {
        private bool isChangeReady = true;

        public bool IsChangeReady
        {
            get { return this.isChangeReady; }

            set
            {
                this.isChangeReady = value;
                this.NotifyCurrentContentsModeChanged("IsChangeReady");
            }
        }

        private bool isReady = true;
        public bool IsReady
        {
            get { return this.isReady; }

            set
            {
                this.isReady = value;
                this.NotifyCurrentContentsModeChanged("IsReady");
            }
        }

        private bool isListReady = true;
        public bool IsListReady
        {
            get { return this.isListReady; }

            set
            {
                this.isListReady = value;
                this.NotifyCurrentContentsModeChanged("IsListReady");
            }
        }

        private bool isGroupReady = true;
        public bool IsGroupReady
        {
            get { return this.isGroupReady; }

            set
            {
                this.isGroupReady = value;
                this.NotifyCurrentContentsModeChanged("IsGroupReady");
            }
        }

        /// <summary>
        /// Write-only and stores nothing: assigning any value, null included, only raises the event
        /// with the name "CurrnetListID", so handlers can't read the assigned value back from this
        /// object.
        /// </summary>
        public string CurrnetListID
        {
            set
            {
                this.NotifyCurrentContentsModeChanged("CurrnetListID");
            }
        }

        private EGroupHeader currnetGroupHeader;

        public EGroupHeader CurrnetGroupHeader
        {
            get { return this.currnetGroupHeader; }

            set
            {
                this.currnetGroupHeader = value;
                this.NotifyCurrentContentsModeChanged("CurrnetGroupHeader");
            }
        }


        OnCurrentContentsModeChanged onCurrentContentsModeChanged;
        public event OnCurrentContentsModeChanged CurrentContentsModeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.onCurrentContentsModeChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.onCurrentContentsModeChanged -= value; }
        }

        /// <summary>
        /// Public, so callers can raise the event for a name of their choosing; with no subscribers
        /// it does nothing.
        /// </summary>
        public void NotifyCurrentContentsModeChanged(string propertyName)
        {
            if (this.onCurrentContentsModeChanged != null)
                this.onCurrentContentsModeChanged.Invoke(this, propertyName);
        }


    }
}
