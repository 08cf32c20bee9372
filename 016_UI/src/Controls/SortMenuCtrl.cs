using System;
using System.Windows.Controls;

namespace UI.Controls
{
    /// <summary>
    /// Holds the sort column ("None" when unsorted) and the direction ("Ascending" or
    /// "Descending") of a list, and raises an event when either changes.
    /// </summary>
    public class SortMenuCtrl : Control
    {
        private string sortColumn = "None";
        private string sortDescription;

        public event EventHandler SortColumnChanged;
        public event EventHandler SortDescriptionChanged;

        public string SortColumn
        {
            get { return sortColumn; }
            set
            {
                if (sortColumn == value) return;
                sortColumn = value;
                if (SortColumnChanged != null) SortColumnChanged(this, EventArgs.Empty);
            }
        }

        public string SortDescription
        {
            get { return sortDescription; }
            set
            {
                if (sortDescription == value) return;
                sortDescription = value;
                if (SortDescriptionChanged != null) SortDescriptionChanged(this, EventArgs.Empty);
            }
        }
    }
}
