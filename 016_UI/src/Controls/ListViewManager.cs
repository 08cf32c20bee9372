/*
 * Handles column-header sorting for a GridView ListView in two independent ways. ListViewSort sets
 * or toggles a single SortDescription on the list's default collection view. It also swaps header
 * templates so the sorted column shows an arrow and the previously sorted column's template is
 * cleared. SortingHeaderTemplate leaves the view alone: it only tracks a direction and header
 * templates, returns the direction for the caller to apply, and treats the Preference and
 * MediaType columns specially. Each path keeps its own last-header and direction fields, so
 * neither sees what the other did.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using UI.ViewUtil;

namespace UI.Controls
{
    public class ListViewManager
    {

        private ListView _listView;
        private string _sortColumnName;
        /// <summary>
        /// Captured once in the constructor, so ItemsSource must already be set. If no
        /// ListCollectionView is obtained, this stays null and Sort only updates header templates.
        /// </summary>
        private ListCollectionView _dataView = null;
        private GridViewColumnHeader _lastHeaderClicked = null;

        private DataTemplate _headerTemplateArrowUp;
        private DataTemplate _headerTemplateArrowDown;
        private DataTemplate _headerTemplateArrowUpPreference;
        private DataTemplate _headerTemplateArrowDownPreference;
        /// <summary>
        /// The Preference column's own header template, captured the first time that column is
        /// handled so it can be restored when another column is clicked.
        /// </summary>
        private DataTemplate _headerTemplatePreference = null;

        /// <summary>
        /// The direction that DefaultSoting reapplies; Sort overwrites it on every call.
        /// </summary>
        private ListSortDirection _lastSortDirection = ListSortDirection.Descending;

        //header click interaction
        private GridViewColumnHeader _lastClickedHeader = null;
        /// <summary>
        /// A single direction shared by all columns in SortingHeaderTemplate; it flips on each
        /// click, whichever column is clicked.
        /// </summary>
        private ListSortDirection _dircction = ListSortDirection.Descending;



        public ListViewManager(ListView lv, string sortColumnName, DataTemplate headerTemplateArrowUp, DataTemplate headerTemplateArrowDown)
        {
            _listView = lv;
            _sortColumnName = sortColumnName;
            _headerTemplateArrowUp = headerTemplateArrowUp;
            _headerTemplateArrowDown = headerTemplateArrowDown;

            _dataView = CollectionViewSource.GetDefaultView(_listView.ItemsSource) as ListCollectionView;
        }

        public ListViewManager(ListView lv, string sortColumnName, DataTemplate headerTemplateArrowUp, DataTemplate headerTemplateArrowDown, DataTemplate headerTemplateArrowUpPreference, DataTemplate headerTemplateArrowDownPreference)
            : this(lv, sortColumnName, headerTemplateArrowUp, headerTemplateArrowDown)
        {

            _headerTemplateArrowUpPreference = headerTemplateArrowUpPreference;
            _headerTemplateArrowDownPreference = headerTemplateArrowDownPreference;
        }

        private void header_Click(object sender, RoutedEventArgs e)
        {
            if (sender is GridViewColumnHeader)
            {
                ListViewSort(sender as GridViewColumnHeader);
            }
        }
        /// <summary>
        /// The sort property comes from the header's Tag, not its content, and the padding header
        /// to the right of the last column is ignored. If the current primary sort is already on
        /// that property, its direction flips; otherwise it becomes ascending. For example, with
        /// Name ascending, clicking Name gives descending, and then clicking Size gives ascending.
        /// </summary>
        public void ListViewSort(GridViewColumnHeader headerClicked)
        {
            ListSortDirection direction = ListSortDirection.Ascending;
            if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                string header = headerClicked.Tag as string;
                if (header != null && _dataView != null)
                {
                    if (_dataView.SortDescriptions.Count > 0)
                    {
                        SortDescription sortDec = _dataView.SortDescriptions[0];
                        if (sortDec.PropertyName == header)
                        {
                            if (_dataView.SortDescriptions[0].Direction == ListSortDirection.Ascending)
                            {
                                direction = ListSortDirection.Descending;
                            }
                            else
                            {
                                direction = ListSortDirection.Ascending;
                            }
                        }
                    }
                    Sort(headerClicked, direction, header);
                }
            }
        }
        /// <summary>
        /// Looks the header up by element name, because Sort stores headerClicked.Name in
        /// _sortColumnName, then reapplies the last direction. The sort property still comes from
        /// Tag.
        /// </summary>
        private void DefaultSoting()
        {
            GridViewColumnHeader header = Helper.FindChild(_listView, _sortColumnName) as GridViewColumnHeader;
            if (header != null)
            {
                Sort(header, _lastSortDirection, header.Tag.ToString());
            }
        }
        private void Sort(GridViewColumnHeader headerClicked, ListSortDirection direction, string header)
        {
            if (_dataView != null)
            {
                // Clearing first leaves exactly one sort key, and Refresh re-applies it to the
                // view.
                _dataView.SortDescriptions.Clear();
                _dataView.SortDescriptions.Add(new SortDescription(header, direction));
                _dataView.Refresh();
            }
            if (direction == ListSortDirection.Ascending)
            {
                headerClicked.Column.HeaderTemplate = _headerTemplateArrowUp;
            }
            else
            {
                headerClicked.Column.HeaderTemplate = _headerTemplateArrowDown;
            }

            // Only a different previous header loses its arrow; clicking the same column again
            // keeps the template just assigned.
            if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
            {
                _lastHeaderClicked.Column.HeaderTemplate = null;
            }
            _lastHeaderClicked = headerClicked;
            _sortColumnName = headerClicked.Name;
            _lastSortDirection = direction;
        }

        /// <summary>
        /// Does not sort; the caller applies the returned direction. The previously clicked header
        /// is reset first: Preference gets its captured template back and any other column gets
        /// null. Because the direction is shared, starting from Descending, clicking A gives
        /// Ascending with the up arrow, and then clicking B gives Descending with the down arrow.
        /// MediaType is recorded as the last header but returns the direction unchanged with no
        /// arrow. Preference toggles the direction but keeps its own template.
        /// </summary>
        public ListSortDirection SortingHeaderTemplate(GridViewColumnHeader header)
        {
            string headerClicked = header.Tag.ToString();

            if (headerClicked == "Preference" && _headerTemplatePreference == null)
            {
                _headerTemplatePreference = header.Column.HeaderTemplate;
            }

            if (_lastClickedHeader != null)
            {
                if (_lastClickedHeader.Tag.ToString() == "Preference")
                {
                    _lastClickedHeader.Column.HeaderTemplate = _headerTemplatePreference;
                }
                else
                {
                    _lastClickedHeader.Column.HeaderTemplate = null;
                }
            }

            _lastClickedHeader = header;

            if (headerClicked == "MediaType")
            {
                return _dircction;
            }
            
            if (header.Column != null)
            {
                if (_dircction == ListSortDirection.Descending)
                {
                    _dircction = ListSortDirection.Ascending;
                    if (headerClicked != "Preference")
                    {
                        header.Column.HeaderTemplate = _headerTemplateArrowUp;
                    }
                }
                else
                {
                    _dircction = ListSortDirection.Descending;
                    if (headerClicked != "Preference")
                    {
                        header.Column.HeaderTemplate = _headerTemplateArrowDown;
                    }
                }
            }

            return _dircction;
        }

        /// <summary>
        /// Sets the direction from description instead of toggling it. Only the exact text
        /// "Descending" yields Descending; any other value, null included, yields Ascending.
        /// Resetting the previous header and the special columns behave as in the other overload.
        /// </summary>
        public ListSortDirection SortingHeaderTemplate(GridViewColumnHeader header, string description)
        {
            string headerClicked = header.Tag.ToString();

            if (headerClicked == "Preference" && _headerTemplatePreference == null)
            {
                _headerTemplatePreference = header.Column.HeaderTemplate;
            }

            if (_lastClickedHeader != null)
            {
                if (_lastClickedHeader.Tag.ToString() == "Preference")
                {
                    _lastClickedHeader.Column.HeaderTemplate = _headerTemplatePreference;
                }
                else
                {
                    _lastClickedHeader.Column.HeaderTemplate = null;
                }
            }

            _lastClickedHeader = header;

            if (headerClicked == "MediaType")
            {
                return _dircction;
            }

            if (header.Column != null)
            {
                if (description == "Descending")
                {
                    _dircction = ListSortDirection.Descending;
                    if (headerClicked != "Preference")
                    {
                        header.Column.HeaderTemplate = _headerTemplateArrowUp;
                    }
                }
                else
                {
                    _dircction = ListSortDirection.Ascending;
                    if (headerClicked != "Preference")
                    {
                        header.Column.HeaderTemplate = _headerTemplateArrowDown;
                    }
                }
            }

            return _dircction;
        }
    }
}
