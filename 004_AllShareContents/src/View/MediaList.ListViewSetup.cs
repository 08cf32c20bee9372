/*
 * Builds the column layouts and column-header context menus for the contents list, one builder per
 * list kind, and applies a chosen layout to the list control along with its sort state.
 * ResetListView picks a builder from the current list type and hands the result to SetListView.
 * SetListView then syncs the list-mode toggle, thumbnail slider and depth toggle, and restores
 * sorting through one of three paths depending on list type and text mode. Every builder follows
 * the same order: it configures the view, creates its columns through AddGridViewColumn, adds
 * them, and then attaches a header menu made by AddMenuItem. Each menu entry's Tag matches the
 * binding path of a column.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AllShare;
using AllShare.Media;
using AllShareCore;
using AllShareCore.Models;
using Common.Resources;
using UI.Controls;

namespace AllShareContents.View
{
    partial class MediaList
    {
        #region Public Methods

        /// <summary>
        /// Builds the layout for the in-device list. It has six columns, including a type column, a
        /// created-date column and a duration column. Because IsTextMode is false, SetListView
        /// restores this view's sort through the sort menu rather than a column header.
        /// </summary>
        public ContentsListView InitGridViewOfDeviceList()
        {
            // Every view starts sorted by "Title" in ascending order. SetListView uses
            // SortedHeaderBindingPath and SortDirection to find the column to sort by and the
            // direction to restore.
            var lv = new ContentsListView
            {
                ID = "Default",
                ImageSize = 124,
                GroupedHeader = EGroupHeader.All,
                IsTextMode = false,
                IsFirstDepth = true,
                Type = EContentsListType.InDeviceList,
                SortMediaType = MediaType.UNKNOWN,
                SortedHeaderBindingPath = "Title",
                SortDirection = ListSortDirection.Ascending
            };

            // The selection column is the only one here with a header template and no header text.
            // It passes 25 for all three size arguments, while the data columns pass two figures.
            GridViewColumn selectionColumn = AddGridViewColumn(Resources["ui_headerTemplateCheck"] as DataTemplate, CellTemplateType.Selected, null, "Selection", 25, 25, 25);
            GridViewColumn thumbnailColumn = AddGridViewColumn(null, CellTemplateType.FileType, Res.ASH_Content_Type, "MediaElementType", 42, 42);
            GridViewColumn titleColumn = AddGridViewColumn(null, CellTemplateType.Title, Res.ASH_Meta_Title, "Title", 300, 80, "MediaTitle");
            GridViewColumn timeColumn = AddGridViewColumn(null, CellTemplateType.CreatedDate, Res.ASH_Meta_DateCreated, "CreatedDate", 87, 50);
            GridViewColumn durationColumn = AddGridViewColumn(null, CellTemplateType.Duration, Res.ASH_Meta_Time, "DurationString", 87, 50);
            GridViewColumn sizeColumn = AddGridViewColumn(null, CellTemplateType.FileSize, Res.ASH_Meta_FileSize, "FileSize", 87, 50);

            // The order of these Add calls sets the left-to-right column order shown to the user.
            lv.Columns.Add(selectionColumn);
            lv.Columns.Add(thumbnailColumn);
            lv.Columns.Add(titleColumn);
            lv.Columns.Add(timeColumn);
            lv.Columns.Add(durationColumn);
            lv.Columns.Add(sizeColumn);

            // The header menu starts with two command entries (reset and auto-width), then a
            // separator, then one checkable entry per column. Entries are checked when their
            // column was added above.
            var defaultHeaderMenu = new ContextMenu();
            // Command entries are not checkable. Their Tag ("Reset", "AutoWidth") identifies the
            // action rather than a column binding path.
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_Initalization, null, false, menuItemReset_Click, false, "Reset", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_AutoSizeColumn, null, false, menuItemAutoWidth_Click, false, "AutoWidth", true, "First"));
            defaultHeaderMenu.Items.Add(new Separator());
            // A column entry passes the same binding path string as its AddGridViewColumn call,
            // here "MediaElementType", so the Tag can be matched back to a column.
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_Type, null, true, menuItem_Click, true, "MediaElementType", true, "First"));
            // The Title entry is checked, has no click handler and is disabled, so the menu never
            // offers a way to hide the title column.
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Title, null, true, null, true, "Title", false, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_DateCreated, null, true, menuItem_Click, true, "CreatedDate", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Time, null, true, menuItem_Click, true, "DurationString", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileSize, null, true, menuItem_Click, true, "FileSize", true, "First"));
            // The menu is assigned only after every entry has been added.
            lv.ColumnHeaderContextMenu = defaultHeaderMenu;

            return lv;
        }

        /// <summary>
        /// Builds the playlist layout. The play type decides the extra column, the sort key and
        /// whether a delete column is shown. For example, OftenPlayed yields selection, type,
        /// title, duration, size, PlayCount, location, sorted by PlayCount descending. UserAdded
        /// yields the base columns plus location and delete, sorted by Title ascending.
        /// </summary>
        public ContentsListView InitGridViewOfInPlayList(EPlayListType currentPlayType)
        {
            // IsTextMode is true here. SetListView therefore restores this view's sort through
            // SetColumnSort on the saved header column rather than through the sort menu.
            var lv = new ContentsListView
            {
                ID = "Default",
                ImageSize = 124,
                GroupedHeader = EGroupHeader.All,
                IsTextMode = true,
                IsFirstDepth = true,
                Type = EContentsListType.InPlayList,
                SortMediaType = MediaType.UNKNOWN,
                SortedHeaderBindingPath = "Title",
                SortDirection = ListSortDirection.Ascending
            };

            GridViewColumn selectionColumn = AddGridViewColumn(Resources["ui_headerTemplateCheck"] as DataTemplate, CellTemplateType.Selected, null, "Selection", 25, 25, 25);
            GridViewColumn thumbnailColumn = AddGridViewColumn(null, CellTemplateType.FileType, Res.ASH_Content_Type, "MediaElementType", 42, 42);
            GridViewColumn titleColumn = AddGridViewColumn(null, CellTemplateType.Title, Res.ASH_Meta_Title, "Title", 300, 80, "MediaTitle");
            GridViewColumn durationColumn = AddGridViewColumn(null, CellTemplateType.Duration, Res.ASH_Meta_Time, "DurationString", 87, 50);
            GridViewColumn sizeColumn = AddGridViewColumn(null, CellTemplateType.FileSize, Res.ASH_Meta_FileSize, "FileSize", 87, 50);
            GridViewColumn locationColumn = AddGridViewColumn(null, CellTemplateType.CommonCenter, Res.ASH_Meta_FileLocation, "FileLocation", 87, 50);
            // The delete column is created for every play type, but it is added to Columns only in
            // the UserAdded branch below. Its binding path is an empty string.
            GridViewColumn exitColumn = AddGridViewColumn(Resources["ui_headerTemplateDeleteFromList"] as DataTemplate, CellTemplateType.Delete, Res.ASH_Common_Delete, "", 25, 25, 25);

            // Only the shared columns are added at this point. The play-type columns are added
            // next, so they sit between size and location.
            lv.Columns.Add(selectionColumn);
            lv.Columns.Add(thumbnailColumn);
            lv.Columns.Add(titleColumn);
            lv.Columns.Add(durationColumn);
            lv.Columns.Add(sizeColumn);

            var defaultHeaderMenu = new ContextMenu();
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_Initalization, null, false, menuItemReset_Click, false, "Reset", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_AutoSizeColumn, null, false, menuItemAutoWidth_Click, false, "AutoWidth", true, "First"));
            defaultHeaderMenu.Items.Add(new Separator());
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_Type, null, true, menuItem_Click, true, "MediaElementType", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Title, null, true, null, true, "Title", false, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Time, null, true, menuItem_Click, true, "DurationString", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileSize, null, true, menuItem_Click, true, "FileSize", true, "First"));

            // OftenPlayed overrides the initializer's Title/Ascending sort with
            // PlayCount/Descending. It adds the matching column before location, and a matching
            // checked menu entry.
            if (currentPlayType == EPlayListType.OftenPlayed)
            {
                lv.SortedHeaderBindingPath = "PlayCount";
                lv.SortDirection = ListSortDirection.Descending;
                var frequentlyPlayCountColumn = AddGridViewColumn(null, CellTemplateType.CommonRight, Res.ASH_Meta_PlaybackCounts, "PlayCount", 87, 50);
                lv.Columns.Add(frequentlyPlayCountColumn);
                defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_PlaybackCounts, null, true, menuItem_Click, true, "PlayCount", true, "First"));
            }
            else if (currentPlayType == EPlayListType.RecentlyPlayed)
            {
                // RecentlyPlayed sorts newest first by LastPlayedDate and adds that column and its
                // menu entry in the same position that OftenPlayed uses for PlayCount.
                lv.SortDirection = ListSortDirection.Descending;
                lv.SortedHeaderBindingPath = "LastPlayedDate";
                GridViewColumn recentlyPlayColumn = AddGridViewColumn(null, CellTemplateType.CommonCenter, Res.ASH_Meta_DateLastPlayed, "LastPlayedDate", 87, 50);
                lv.Columns.Add(recentlyPlayColumn);
                defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_DateLastPlayed, null, true, menuItem_Click, true, "LastPlayedDate", true, "First"));
            }

            // Location is added after any play-type column, so it stays to the right of PlayCount
            // or LastPlayedDate.
            lv.Columns.Add(locationColumn);
            // UserAdded keeps the Title sort key. The direction stays Ascending from the
            // initializer, because only the two branches above change it.
            if (currentPlayType == EPlayListType.UserAdded)
            {
                lv.SortedHeaderBindingPath = "Title";
                lv.Columns.Add(exitColumn);
            }

            // The location menu entry is added last, so it follows any play-type entry, matching
            // the column order.
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileLocation, null, true, menuItem_Click, true, "FileLocation", true, "First"));
            lv.ColumnHeaderContextMenu = defaultHeaderMenu;

            return lv;
        }

        /// <summary>
        /// Builds the audio layout with no type column. Only five columns are added; the other
        /// metadata entries are offered unchecked in the menu. The IsFirstDepth parameter changes
        /// only the menu tags. The view's own IsFirstDepth property is set to true in the
        /// initializer either way.
        /// </summary>
        public ContentsListView InitGridViewOfAudio(bool IsFirstDepth)
        {
            // Text mode is on, so SetListView skips setting the thumbnail slider for this view.
            var lv = new ContentsListView
            {
                ID = "Default",
                ImageSize = 124,
                GroupedHeader = EGroupHeader.All,
                IsTextMode = true,
                IsFirstDepth = true,
                Type = EContentsListType.MainAudio,
                SortMediaType = MediaType.UNKNOWN,
                SortedHeaderBindingPath = "Title",
                SortDirection = ListSortDirection.Ascending
            };

            // No type column is created for audio, so the menu below has no type entry either.
            GridViewColumn selectionColumn = AddGridViewColumn(Resources["ui_headerTemplateCheck"] as DataTemplate, CellTemplateType.Selected, null, "Selection", 25, 25, 25);
            GridViewColumn titleColumn = AddGridViewColumn(null, CellTemplateType.Title, Res.ASH_Meta_Title, "Title", 300, 80, "MediaTitle");
            GridViewColumn durationColumn = AddGridViewColumn(null, CellTemplateType.Duration, Res.ASH_Meta_Time, "DurationString", 87, 50);
            GridViewColumn sizeColumn = AddGridViewColumn(null, CellTemplateType.FileSize, Res.ASH_Meta_FileSize, "FileSize", 87, 50);
            GridViewColumn locationColumn = AddGridViewColumn(null, CellTemplateType.CommonCenter, Res.ASH_Meta_FileLocation, "FileLocation", 87, 50);

            lv.Columns.Add(selectionColumn);
            lv.Columns.Add(titleColumn);
            lv.Columns.Add(durationColumn);
            lv.Columns.Add(sizeColumn);
            lv.Columns.Add(locationColumn);

            var defaultHeaderMenu = new ContextMenu();
            // When IsFirstDepth is false, the reset and auto-width entries are tagged "Detail"
            // instead of "Reset"/"AutoWidth". Every entry's depth tag also becomes "Detail"
            // instead of "First".
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_Initalization, null, false, menuItemReset_Click, false, IsFirstDepth ? "Reset" : "Detail", true, IsFirstDepth ? "First" : "Detail"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_AutoSizeColumn, null, false, menuItemAutoWidth_Click, false, IsFirstDepth ? "AutoWidth" : "Detail", true, IsFirstDepth ? "First" : "Detail"));
            defaultHeaderMenu.Items.Add(new Separator());
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Title, null, true, null, true, "Title", false, IsFirstDepth ? "First" : "Detail"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Time, null, true, menuItem_Click, true, "DurationString", true, IsFirstDepth ? "First" : "Detail"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileSize, null, true, menuItem_Click, true, "FileSize", true, IsFirstDepth ? "First" : "Detail"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileLocation, null, true, menuItem_Click, true, "FileLocation", true, IsFirstDepth ? "First" : "Detail"));
            // From here down, entries pass isChecked false. Album, Artist, Genre, PlayCount,
            // LastPlayedDate and Format have no column in the list yet, but their menu entries are
            // enabled and have menuItem_Click attached.
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Album, null, true, menuItem_Click, false, "Album", true, IsFirstDepth ? "First" : "Detail"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Artist, null, true, menuItem_Click, false, "Artist", true, IsFirstDepth ? "First" : "Detail"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Genre, null, true, menuItem_Click, false, "Genre", true, IsFirstDepth ? "First" : "Detail"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_PlaybackCounts, null, true, menuItem_Click, false, "PlayCount", true, IsFirstDepth ? "First" : "Detail"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_DateLastPlayed, null, true, menuItem_Click, false, "LastPlayedDate", true, IsFirstDepth ? "First" : "Detail"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileFormat, null, true, menuItem_Click, false, "Format", true, IsFirstDepth ? "First" : "Detail"));
            lv.ColumnHeaderContextMenu = defaultHeaderMenu;

            return lv;
        }

        /// <summary>
        /// Builds the photo layout: no duration or type column, thumbnail mode, and unchecked
        /// Format and Resolution entries offered in the menu.
        /// </summary>
        public ContentsListView InitGridViewOfPhoto()
        {
            // IsTextMode false means SetListView sets the thumbnail slider to ImageSize, 124, when
            // this view is applied.
            var lv = new ContentsListView
            {
                ID = "Default",
                ImageSize = 124,
                GroupedHeader = EGroupHeader.All,
                IsTextMode = false,
                IsFirstDepth = true,
                Type = EContentsListType.MainPhoto,
                SortMediaType = MediaType.UNKNOWN,
                SortedHeaderBindingPath = "Title",
                SortDirection = ListSortDirection.Ascending
            };

            // Photos get a created-date column in place of the duration column used by audio and
            // video.
            GridViewColumn selectionColumn = AddGridViewColumn(Resources["ui_headerTemplateCheck"] as DataTemplate, CellTemplateType.Selected, null, "Selection", 25, 25, 25);
            GridViewColumn titleColumn = AddGridViewColumn(null, CellTemplateType.Title, Res.ASH_Meta_Title, "Title", 300, 80, "MediaTitle");
            GridViewColumn timeColumn = AddGridViewColumn(null, CellTemplateType.CreatedDate, Res.ASH_Meta_DateCreated, "CreatedDate", 87, 50);
            GridViewColumn sizeColumn = AddGridViewColumn(null, CellTemplateType.FileSize, Res.ASH_Meta_FileSize, "FileSize", 87, 50);
            GridViewColumn locationColumn = AddGridViewColumn(null, CellTemplateType.CommonCenter, Res.ASH_Meta_FileLocation, "FileLocation", 87, 50);

            lv.Columns.Add(selectionColumn);
            lv.Columns.Add(titleColumn);
            lv.Columns.Add(timeColumn);
            lv.Columns.Add(sizeColumn);
            lv.Columns.Add(locationColumn);

            var defaultHeaderMenu = new ContextMenu();
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_Initalization, null, false, menuItemReset_Click, false, "Reset", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_AutoSizeColumn, null, false, menuItemAutoWidth_Click, false, "AutoWidth", true, "First"));
            defaultHeaderMenu.Items.Add(new Separator());
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Title, null, true, null, true, "Title", false, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_DateCreated, null, true, menuItem_Click, true, "CreatedDate", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileSize, null, true, menuItem_Click, true, "FileSize", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileLocation, null, true, menuItem_Click, true, "FileLocation", true, "First"));
            // Format and Resolution are enabled but unchecked, matching the absence of those
            // columns above.
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileFormat, null, true, menuItem_Click, false, "Format", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Resolution, null, true, menuItem_Click, false, "Resolution", true, "First"));
            lv.ColumnHeaderContextMenu = defaultHeaderMenu;

            return lv;
        }

        /// <summary>
        /// Builds the video layout. It has five added columns, plus seven unchecked menu entries
        /// ranging from created date to codec.
        /// </summary>
        public ContentsListView InitGridViewOfVideo()
        {
            // Video uses thumbnail mode like photo, so ImageSize drives the slider when this view
            // is applied.
            var lv = new ContentsListView
            {
                ID = "Default",
                ImageSize = 124,
                GroupedHeader = EGroupHeader.All,
                IsTextMode = false,
                IsFirstDepth = true,
                Type = EContentsListType.MainVideo,
                SortMediaType = MediaType.UNKNOWN,
                SortedHeaderBindingPath = "Title",
                SortDirection = ListSortDirection.Ascending
            };

            GridViewColumn selectionColumn = AddGridViewColumn(Resources["ui_headerTemplateCheck"] as DataTemplate, CellTemplateType.Selected, null, "Selection", 25, 25, 25);
            GridViewColumn titleColumn = AddGridViewColumn(null, CellTemplateType.Title, Res.ASH_Meta_Title, "Title", 300, 80, "MediaTitle");
            GridViewColumn durationColumn = AddGridViewColumn(null, CellTemplateType.Duration, Res.ASH_Meta_Time, "DurationString", 87, 50);
            GridViewColumn sizeColumn = AddGridViewColumn(null, CellTemplateType.FileSize, Res.ASH_Meta_FileSize, "FileSize", 87, 50);
            GridViewColumn locationColumn = AddGridViewColumn(null, CellTemplateType.CommonCenter, Res.ASH_Meta_FileLocation, "FileLocation", 87, 50);

            lv.Columns.Add(selectionColumn);
            lv.Columns.Add(titleColumn);
            lv.Columns.Add(durationColumn);
            lv.Columns.Add(sizeColumn);
            lv.Columns.Add(locationColumn);

            var defaultHeaderMenu = new ContextMenu();
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_Initalization, null, false, menuItemReset_Click, false, "Reset", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Content_AutoSizeColumn, null, false, menuItemAutoWidth_Click, false, "AutoWidth", true, "First"));
            defaultHeaderMenu.Items.Add(new Separator());
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Title, null, true, null, true, "Title", false, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Time, null, true, menuItem_Click, true, "DurationString", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileSize, null, true, menuItem_Click, true, "FileSize", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileLocation, null, true, menuItem_Click, true, "FileLocation", true, "First"));
            // CreatedDate is a column in the photo and device layouts, but for video it is only an
            // unchecked menu entry.
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_DateCreated, null, true, menuItem_Click, false, "CreatedDate", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_PlaybackCounts, null, true, menuItem_Click, false, "PlayCount", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_DateLastPlayed, null, true, menuItem_Click, false, "LastPlayedDate", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_FileFormat, null, true, menuItem_Click, false, "Format", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_Resolution, null, true, menuItem_Click, false, "Resolution", true, "First"));
            defaultHeaderMenu.Items.Add(AddMenuItem(Res.ASH_Meta_VideoCodec, null, true, menuItem_Click, false, "Codec", true, "First"));
            lv.ColumnHeaderContextMenu = defaultHeaderMenu;

            return lv;
        }

        /// <summary>
        /// Creates one header-menu entry and wires clickEvent only when it is not null. A null
        /// handler leaves the entry with no click behaviour, as with the Title entries.
        /// </summary>
        public MenuItem AddMenuItem(string header, DataTemplate headerTemplate, bool isCheckable, RoutedEventHandler clickEvent, bool isChecked, string tag, bool isEnabled, string DepthTag)
        {
            var menuItem = new MenuItem();
            menuItem.Header = header;
            // The depth tag ("First" or "Detail") is stored in HeaderStringFormat, so each entry
            // carries two strings: this and Tag.
            menuItem.HeaderStringFormat = DepthTag;
            // The handler is attached with +=, so calling this on a fresh MenuItem gives exactly
            // one subscription.
            if (clickEvent != null) menuItem.Click += clickEvent;
            menuItem.HeaderTemplate = headerTemplate;
            menuItem.IsCheckable = isCheckable;
            menuItem.IsChecked = isChecked;
            menuItem.IsEnabled = isEnabled;
            // For column entries the Tag equals the column's binding path, for example "FileSize".
            // For command entries it names the command, for example "Reset".
            menuItem.Tag = tag;
            return menuItem;
        }

        /// <summary>
        /// Rebuilds the list layout from scratch for the given type, discarding any column changes
        /// made on the previous view. currentPlayType matters only for InPlayList.
        /// </summary>
        public void ResetListView(EContentsListType currentType, EPlayListType currentPlayType)
        {
            // Each list type is paired with its builder. MainPhoto is built by InitGridViewOfPhoto
            // and MainVideo by InitGridViewOfVideo, matching the Type each builder assigns. Unlisted
            // types leave the current view in place.
            switch (currentType)
            {
                case EContentsListType.MainVideo:
                    SetListView(InitGridViewOfVideo());
                    break;
                case EContentsListType.MainPhoto:
                    SetListView(InitGridViewOfPhoto());
                    break;
                case EContentsListType.MainAudio:
                    SetListView(InitGridViewOfAudio(true));
                    break;
                case EContentsListType.InDeviceList:
                case EContentsListType.InMyPCShareShareFolder:
                    SetListView(InitGridViewOfDeviceList());
                    break;
                case EContentsListType.InPlayList:
                    SetListView(InitGridViewOfInPlayList(currentPlayType));
                    break;
            }

            // The view is read back from the control rather than from a builder result. This also
            // covers unlisted types, where the switch left the existing view in place. If the view
            // is not a GridView, no handler is attached.
            var gv = ui_lvContentsList.View as GridView;
            if (gv == null) return;

            // Removing before adding keeps exactly one Columns_CollectionChanged subscription,
            // even when the same view is still in place after repeated resets.
            gv.Columns.CollectionChanged -= Columns_CollectionChanged;
            gv.Columns.CollectionChanged += Columns_CollectionChanged;
        }

        /// <summary>
        /// Applies a built view to the list control and syncs the toolbar state and sort. It
        /// returns true on success, and false if any step throws. ResetListView does not read the
        /// result.
        /// </summary>
        private bool SetListView(ContentsListView currentListView)
        {
            try
            {
                // The view is assigned first because the toggles and sort calls below act on the
                // list that is now showing.
                ui_lvContentsList.View = currentListView;
                ui_toggleButtonCurrentListMode.IsChecked = currentListView.IsTextMode;
                // The slider is updated only in thumbnail mode. In text mode it keeps its previous
                // value.
                if (!currentListView.IsTextMode) ui_sliderThumbnailSize.Value = currentListView.ImageSize;

                ui_toggleButtonCurrentDepth1.IsChecked = currentListView.IsFirstDepth;

                // Sort state is restored only for first-depth views. Every builder in this file
                // sets IsFirstDepth to true.
                if (currentListView.IsFirstDepth)
                {
                    // Every builder here sets a non-empty path, such as "Title", "PlayCount" or
                    // "LastPlayedDate". So this branch is reached only by a view with no saved
                    // path, and then only InPlayList resets the sort menu to "None".
                    if (string.IsNullOrEmpty(currentListView.SortedHeaderBindingPath))
                    {
                        if (currentListView.Type == EContentsListType.InPlayList)
                        {
                            ui_ctrlSortMenu.SortColumn =  "None";
                        }
                    }
                    else
                    {
                        // Looks up the column whose binding path matches the saved sort path. The
                        // result is passed to SetColumnSort or SetSavedSort below.
                        GridViewColumn savedSortHeader = GetSortColumn(currentListView.Columns, currentListView.SortedHeaderBindingPath);

                        // Device-list and playlist views choose a sort path by list mode; every
                        // other type goes straight to SetSavedSort.
                        if (currentListView.Type == EContentsListType.InDeviceList ||
                            currentListView.Type == EContentsListType.InPlayList)
                        {
                            // IsChecked is a nullable bool, so "!= true" treats both false and
                            // null as thumbnail mode. For the builders here, that means the device
                            // list (IsTextMode false) goes this way and the playlist (true) goes
                            // to SetColumnSort.
                            if(ui_toggleButtonCurrentListMode.IsChecked != true)
                            {
                                // Direction is compared as text, for example "Descending" for
                                // ListSortDirection.Descending. When both column and direction
                                // already match, the sort is reapplied by calling the sort-changed
                                // handler directly.
                                if (ui_ctrlSortMenu.SortColumn == currentListView.SortedHeaderBindingPath &&
                                    ui_ctrlSortMenu.SortDescription == currentListView.SortDirection.ToString())
                                    ui_ctrlSortMenu_SortChanged(this, null);
                                else
                                {
                                    // The media-type sort is set before the column and direction
                                    // are written to the sort menu.
                                    SortMediaType = currentListView.SortMediaType;
                                    SetMediaTypeSort();
                                    SetMediaTypeSort();
                                    // The sort menu stores its column and direction as strings.
                                    // The direction comes from the enum's ToString, for example
                                    // "Ascending".
                                    ui_ctrlSortMenu.SortColumn = currentListView.SortedHeaderBindingPath;
                                    ui_ctrlSortMenu.SortDescription = currentListView.SortDirection.ToString();
                                }
                            }
                            else
                            {
                                // In text mode the sort is applied to the matched header column,
                                // together with the saved direction and media type.
                                SetColumnSort(currentListView.SortedHeaderBindingPath, currentListView.SortDirection,
                                              savedSortHeader, currentListView.SortMediaType);
                            }
                        }
                        else
                        {
                            // Main audio, photo and video views, and any other first-depth type,
                            // restore their sort through the saved header column.
                            SetSavedSort(savedSortHeader, currentListView.SortedHeaderBindingPath,
                                         currentListView.SortDirection, currentListView.SortMediaType);
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Any exception from the steps above is swallowed and reported only as false. The
                // view assigned before the failure stays in place.
                return false;
            }
        }

        #endregion
    }
}
