/*
 * A WPF GridView subclass that also carries the view state of one contents list: which list it
 * shows, display mode and depth, sort column and direction, grouping header, image size, selected
 * group, sort media type and scroll offset. These are plain auto-properties, so assigning them
 * raises no change notification from this class.
 */
using System;
using System.Windows.Controls;
using AllShareCore.Models;
using System.ComponentModel;
using AllShare.Media;

namespace AllShareCore
{
    public class ContentsListView : GridView
    {      
        //속성정의 - Type
        public EContentsListType Type { get; set; }

        //속성정의 - ID
        public string ID { get; set; }

        //속성정의 - IsTextMode
        public bool IsTextMode { get; set; }

        //속성정의 - IsFirstDepth
        public bool IsFirstDepth { get; set; }

        //속성정의 - SortedHeaderBindingPath
        public string SortedHeaderBindingPath { get; set; }

        //속성정의 - SortDirection
        public ListSortDirection SortDirection { get; set; }

        //속성정의 - GroupedHeader
        public EGroupHeader GroupedHeader { get; set; }

        //속성정의 - ImageSize
        public double ImageSize { get; set; }

        //속성정의 - SelectedGroup
        public object SelectedGroup { get; set; }

        //속성정의 - SortMediaType
        public MediaType SortMediaType { get; set; }
        
        //속성정의 - ScrollOffest
        public double ScrollOffest { get; set; }

        /// <summary>
        /// Set updates only the text-mode, depth and grouping values in one call. Sort, image size,
        /// selected group and scroll offset are left as they were, so a caller restoring a full
        /// view must assign those separately.
        /// </summary>
        public void Set(bool TextMode, bool FirstDepth, EGroupHeader Header)
        {
            this.IsTextMode = TextMode;
            this.IsFirstDepth = FirstDepth;
            this.GroupedHeader = Header;
        }
    }
}
