/*
 * Lays out the items of a hosting ListView as a grid of equal-sized tiles that fill each row left
 * to right, creates item containers only for the rows in view, and does its own vertical
 * scrolling. Each measure pass refreshes the extent and viewport, turns the vertical offset into a
 * range of item indexes, realizes containers for that range through the item container generator
 * and removes the rest; arrange then places each realized child by its row and column. Scrolling
 * moves a TranslateTransform on the panel by the clamped offset and triggers a new measure.
 * Keyboard navigation works in two steps: the key handlers store a target index in
 * SelectedItemIndex, raise ChangedSelectItem and move the offset, and the next measure selects
 * that container once it exists. ChildWidth and ChildHeight are the shared tile size that the row,
 * column and extent calculations divide by, and measure may overwrite them from the children's
 * desired size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.Specialized;

namespace UI.Controls
{
    /// <summary>
    /// Because it implements IScrollInfo, a hosting ScrollViewer hands scrolling to this panel when
    /// its CanContentScroll is true, and the offset, extent and viewport kept here drive the scroll
    /// bars.
    /// </summary>
    public class VirtualizingTilePanel : VirtualizingPanel, IScrollInfo
    {
        #region 초기화

        public VirtualizingTilePanel()
            : base()
        {
            // The whole panel is shifted by this transform, so children are arranged at their
            // unscrolled grid positions and SetVerticalOffset only has to change the transform's
            // Y.
            RenderTransform = _trans;

            IsKeyDown = false;

            // Multiplier for scroll steps that do not move the selection: LineUp and LineDown
            // without a key press move 50 times it (100 pixels), and the mouse wheel moves 30
            // times it (60 pixels).
            TileSizeOffset = 2;
        }

        #endregion

        #region DependencyProperty

        /// <summary>
        /// Tile width in device-independent pixels, default 120; a change invalidates measure and
        /// arrange so the column count and extent are recomputed, and MeasureOverride also writes
        /// it from the realized children's desired width.
        /// </summary>
        public static readonly DependencyProperty ChildWidthProperty = DependencyProperty.RegisterAttached(
            "ChildWidth", typeof(double), typeof(VirtualizingTilePanel), new FrameworkPropertyMetadata(120.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        public double ChildWidth
        {
            get { return (double)GetValue(ChildWidthProperty); }
            set { SetValue(ChildWidthProperty, value); }
        }

        /// <summary>
        /// Tile height, default 120; row tops, visible rows and the extent height are all computed
        /// as multiples or ratios of it.
        /// </summary>
        public static readonly DependencyProperty ChildHeightProperty = DependencyProperty.RegisterAttached(
            "ChildHeight", typeof(double), typeof(VirtualizingTilePanel), new FrameworkPropertyMetadata(120.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        public double ChildHeight
        {
            get { return (double)GetValue(ChildHeightProperty); }
            set { SetValue(ChildHeightProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so its default is 0; once set above 0 it overrides the
        /// width taken from the children on each measure pass.
        /// </summary>
        public static readonly DependencyProperty TempChildWidthProperty = DependencyProperty.RegisterAttached(
            "TempChildWidth", typeof(double), typeof(VirtualizingTilePanel), null);
        public double TempChildWidth
        {
            get { return (double)GetValue(TempChildWidthProperty); }
            set { SetValue(TempChildWidthProperty, value); }
        }
        #endregion

        /// <summary>
        /// Set by OnKeyDown just before it calls a navigation method, so LineUp, LineDown, PageUp
        /// and PageDown move the selection instead of only scrolling; the navigation methods set it
        /// back to false at their end.
        /// </summary>
        private bool IsKeyDown;

        private int TileSizeOffset;

        /// <summary>
        /// Item index that the next MeasureOverride selects while ChangedSelectItem is true.
        /// </summary>
        private int SelectedItemIndex;

        /// <summary>
        /// Raised by the navigation methods; MeasureOverride applies SelectedItemIndex and then
        /// clears it whether or not the selection succeeded.
        /// </summary>
        private bool ChangedSelectItem;

        /// <summary>
        /// Set by a navigation method to tell OnKeyDown to mark the key as handled; OnKeyDown
        /// clears it again when it does so.
        /// </summary>
        private bool isCheckedChange;

        /// <summary>
        /// Derived in GetVisibleRange as the last visible row plus one and overwritten by
        /// ArrangeChild with each arranged child's row; LineDown and Right compare the target row
        /// with it to choose a new offset.
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// Owner list cached by the first measure that finds one, so its SelectionChanged handler
        /// is attached a single time.
        /// </summary>
        private ListView currentListView;

        /// <summary>
        /// Column count used by the last GetVisibleRange, -1 before the first measure;
        /// ArrangeOverride remeasures when its own count differs.
        /// </summary>
        private int _childrenPerRow = -1;

        private readonly TranslateTransform _trans = new TranslateTransform();

        /// <summary>
        /// Set by the hosting ScrollViewer through ScrollOwner; UpdateScrollInfo and
        /// SetVerticalOffset check it for null before asking it to refresh.
        /// </summary>
        private ScrollViewer _owner;

        /// <summary>
        /// _extent is the full grid size, _viewport the last available size and _offset the scroll
        /// position, of which only Y is ever written.
        /// </summary>
        private Size _extent = new Size(0, 0);
        private Size _viewport = new Size(0, 0);
        private Point _offset;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Every branch raises IsKeyDown first so the called method moves the selection rather
            // than only scrolling.
            if (e.Key == Key.Down)
            {
                IsKeyDown = true;
                this.LineDown();
                if (isCheckedChange)
                {
                    isCheckedChange = false;
                    e.Handled = true;
                }
                return;
            }
            else if (e.Key == Key.Up)
            {
                IsKeyDown = true;
                this.LineUp();
                if (isCheckedChange)
                {
                    isCheckedChange = false;
                    e.Handled = true;
                }
                return;
            }
            else if (e.Key == Key.Home)
            {
                // Home, End and Left never mark the key as handled.
                IsKeyDown = true;
                this.Home();
                return;
            }
            else if (e.Key == Key.End)
            {
                IsKeyDown = true;
                this.End();
                return;
            }
            else if (e.Key == Key.Right)
            {
                IsKeyDown = true;
                // Right, PageUp and PageDown clear the flag before the call, so only a value set
                // during this call marks the key handled.
                isCheckedChange = false;
                this.Right();
                if (isCheckedChange)
                {
                    isCheckedChange = false;
                    e.Handled = true;
                }
                return;
            }
            else if (e.Key == Key.Left)
            {
                IsKeyDown = true;
                this.Left();
                return;
            }
            else if (e.Key == Key.PageUp || e.Key == Key.Prior)
            {
                IsKeyDown = true;
                isCheckedChange = false;
                this.PageUp();
                if (isCheckedChange)
                {
                    isCheckedChange = false;
                    e.Handled = true;
                }
                return;
            }
            else if (e.Key == Key.PageDown || e.Key == Key.Next)
            {
                IsKeyDown = true;
                isCheckedChange = false;
                this.PageDown();
                if (isCheckedChange)
                {
                    isCheckedChange = false;
                    e.Handled = true;
                }
            }


        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (currentListView == null)
            {
                currentListView = ItemsControl.GetItemsOwner(this) as ListView;
                if (currentListView != null)
                {
                    currentListView.SelectionChanged += new SelectionChangedEventHandler(currentListView_SelectionChanged);
                }
            }
            // Extent and viewport must be current before GetVisibleRange, which reads _extent,
            // _viewport and _offset.
            UpdateScrollInfo(availableSize);

            int firstVisibleItemIndex, lastVisibleItemIndex;
            // 화면에 표시할 아이템의 범위를 얻어옵니다.
            GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);

            UIElementCollection children = InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            // UI가 파라미터에 의해서 지정된 아이템에 대해서 뽑아낼 수 있는 포지션을 반환
            GeneratorPosition startPos = generator.GeneratorPositionFromIndex(firstVisibleItemIndex);
            // An Offset of 0 means the first visible item already has a container at child Index;
            // otherwise the position lies Offset items past the realized child at Index, so new
            // containers go right after it. Example: children for items 0 to 5 and first visible
            // item 12 give position (5, 7) and an insert index of 6.
            int childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;

            int i;
            bool newlyRealized;
            UIElement child;
            ListView listView;
            ListViewItem listViewItem;
            // 첫 번째 아이템부터 UI를 생성하며 마지막 아이템을 그리기 전에 종료합니다.
            using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
            {
                // StartAt was opened with allowStartAtRealizedItem set, so the walk may begin on
                // an existing container, and GenerateNext then returns it with newlyRealized
                // false, skipping insertion and preparation.
                for (i = firstVisibleItemIndex; i <= lastVisibleItemIndex; ++i)
                {
                    child = generator.GenerateNext(out newlyRealized) as UIElement;
                    if (child != null)
                    {
                        if (newlyRealized)
                        {
                            // 포지션을 이용해서 UI를 insert
                            if (childIndex >= children.Count)
                            {
                                this.AddInternalChild(child);
                            }
                            else

                            {
                                // child 를 children Collection의 childIndex 위치에 UI 삽입
                                this.InsertInternalChild(childIndex, child);
                            }
                            // 제너레이터에게 child를 어떻게 표시해야 하는지(선택했는지, 포커스 있는지)에 대한 정보를 알려줍니다.
                            generator.PrepareItemContainer(child);
                        }

                        // Each child in range, new or reused, is measured at the current tile
                        // size.
                        child.Measure(GetChildSize());

                        // A positive desired width or height that differs from the tile size
                        // replaces it; both properties affect measure, so such a change schedules
                        // another layout pass at the new size.
                        if (child.DesiredSize.Width != ChildWidth)
                        {
                            if (child.DesiredSize.Width > 0)
                            {
                                ChildWidth = child.DesiredSize.Width;
                            }
                        }

                        if (child.DesiredSize.Height != ChildHeight)
                        {
                            if (child.DesiredSize.Height > 0)
                            {
                                ChildHeight = child.DesiredSize.Height;
                            }
                        }

                        // A positive TempChildWidth takes precedence over the width taken from the
                        // children.
                        if (this.TempChildWidth > 0)
                        {
                            ChildWidth = this.TempChildWidth;
                        }
                    }
                    // childIndex advances even when no container is returned, keeping it in step
                    // with the item index.
                    ++childIndex;
                }
            }

            // Containers outside the new range are removed only after the range has been realized.
            CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);

            // Applies the selection queued by a navigation method now that its container may
            // exist; ContainerFromIndex gives null for an unrealized item, and then nothing is
            // selected. Any exception is swallowed and the flag is cleared either way.
            if (ChangedSelectItem)
            {
                try
                {
                    listView = ItemsControl.GetItemsOwner(this) as ListView;
                    if (listView != null)
                    {
                        listView.SelectedItems.Clear();
                        listViewItem = listView.ItemContainerGenerator.ContainerFromIndex(SelectedItemIndex) as ListViewItem;
                        if (listViewItem != null)
                        {
                            listViewItem.IsSelected = true;
                        }
                    }
                }
                catch (Exception)
                {
                }

                ChangedSelectItem = false;
            }

            // The panel claims the whole available size; its scrollable size is reported through
            // the extent instead.
            return availableSize;
        }

        /// <summary>
        /// Acts on single-item selections whose container is realized and scrolls the least
        /// distance that brings the item's row into view. Example: 4 per row, ChildHeight 120,
        /// viewport 300 and offset 0 with index 9 give row 2, whose bottom at 360 passes 300, so
        /// the offset becomes 60.
        /// </summary>
        private void currentListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1 && currentListView.ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]) != null)
            {
                int index = currentListView.ItemContainerGenerator.IndexFromContainer(currentListView.ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]));
                int childrenPerRow = CalculateChildrenPerRow(_viewport);
                if (index / childrenPerRow == 0 && (this.VerticalOffset > 0))
                {
                    SetVerticalOffset(0);
                }
                else if ((index / childrenPerRow) * this.ChildHeight < VerticalOffset)
                {
                    // A row above the viewport is aligned with its top edge.
                    SetVerticalOffset((index / childrenPerRow) * ChildHeight);
                }
                else if (((index / childrenPerRow) + 1) * ChildHeight > (VerticalOffset + ViewportHeight))
                {
                    // A row below the viewport is aligned with its bottom edge.
                    SetVerticalOffset(((index / childrenPerRow) + 1) * ChildHeight - ViewportHeight);
                }
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = this.ItemContainerGenerator;
            // The viewport takes the final size here, which can differ from the size measure
            // received.
            this.UpdateScrollInfo(finalSize);
            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement child = this.Children[i];

                // arrange를 실행해서 child의 UI를 정렬합니다. ( GenerateChildren 했던 순서로)
                int itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                // Child i sits at generator position (i, 0), which maps back to its item index;
                // that index alone decides the grid cell.
                ArrangeChild(itemIndex, child, finalSize);
                // Earlier children get higher z-index values: child 0 gets the child count and the
                // last child gets 1.
                Panel.SetZIndex(child, this.Children.Count - i);

            }

            // Counted from finalSize here, while GetVisibleRange counted from the extent width, so
            // a difference means the realized range no longer matches the layout.
            int childrenPerRow = CalculateChildrenPerRow(finalSize);
            // If the number of children per row has changed (ie: because the user has resized the window),
            // then invalidate the measure of the panel to trigger a new measure/arrange pass.
            if (_childrenPerRow != childrenPerRow)
            {
                this.InvalidateMeasure();
            }

            // The selected container is refocused on every arrange while keyboard focus is within
            // the list, so keyboard input keeps going to it after scrolling regenerates tiles.
            int selectedIndex = (ItemsControl.GetItemsOwner(this) as System.Windows.Controls.Primitives.Selector).SelectedIndex;
            if (selectedIndex > -1)
            {
                ListViewItem tempItem = (ItemsControl.GetItemsOwner(this) as ListView).ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListViewItem;

                if (tempItem != null && ItemsControl.GetItemsOwner(this).IsKeyboardFocusWithin)
                {
                    tempItem.Focus();
                }
            }

            return finalSize;
        }

        private void CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            // Walks backward so removing child i leaves the positions of the children still to be
            // checked unchanged.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
                {
                    // remove --> GeneratorPosition helps with remove, i 위치의 UI element를 제거
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // For removed, replaced or moved items, the UI children at the change position are
            // dropped so the children collection matches the generator's realized items; this
            // override leaves the children untouched for other actions.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            int minDesiredGenerated;
            int maxDesiredGenerated;

            this.GetVisibleRange(out minDesiredGenerated, out maxDesiredGenerated);

            ItemsControl owner = ItemsControl.GetItemsOwner(this);

            // When the visible range reaches the last item after a size change, the scroll owner
            // is asked to scroll to the top.
            if (owner.Items.Count - 1 == maxDesiredGenerated)
            {
                this.ScrollOwner.ScrollToTop();
            }
        }

        
        /// <summary>
        /// Entry point for key events passed in from outside the panel. When the selected item has
        /// no container because it lies outside the realized range, a navigation key first moves
        /// the offset to the top of that item's row, then OnKeyDown runs. Example: index 14, 4 per
        /// row and ChildHeight 120 give row 3 and an offset of 360.
        /// </summary>
        internal void KeyDownEvent(KeyEventArgs e)
        {
            int selectedIndex = (ItemsControl.GetItemsOwner(this) as System.Windows.Controls.Primitives.Selector).SelectedIndex;

            if (selectedIndex >= 0 && (ItemsControl.GetItemsOwner(this) as ListView).ItemContainerGenerator.ContainerFromIndex(selectedIndex) == null)
            {
                if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down
                    || e.Key == Key.PageUp || e.Key == Key.PageDown || e.Key == Key.Home || e.Key == Key.End)
                {
                    int childrenPerRow = CalculateChildrenPerRow(_viewport);
                    SetVerticalOffset((selectedIndex / childrenPerRow) * ChildHeight);
                }
            }

            OnKeyDown(e);
        }

        void _owner_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Runs when the viewport bottom passes the extent, for instance after items are
            // removed; the extent height is passed on and SetVerticalOffset clamps it. Example:
            // extent 600, viewport 300, offset 400 give 700 > 600, so the offset becomes 600 - 300
            // = 300.
            if (e.ExtentHeight != 0 &&
                e.ExtentHeight < (e.ViewportHeight + e.VerticalOffset))
            {
                SetVerticalOffset(e.ExtentHeight);
            }
        }

        #region 화면 출력

        #region UpdateScrollInfo

        /// <summary>
        /// itemCount*childHeight / childWidth 
        /// </summary>
        /// <param name="availableSize"></param>
        /// <param name="itemCount"></param>
        /// <returns></returns>
        private Size CalculateExtent(Size availableSize, int itemCount)
        {
            int childrenPerRow = CalculateChildrenPerRow(availableSize);

            // Width is the columns times ChildWidth and height is whole rows times ChildHeight.
            // Example: 10 items, 3 per row and ChildHeight 120 give ceil(3.33) = 4 rows and a
            // height of 480.
            return new Size(childrenPerRow * ChildWidth, ChildHeight * Math.Ceiling((double)itemCount / childrenPerRow));
        }

        #endregion

        private void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            // The extent width is columns times ChildWidth, as UpdateScrollInfo set it, so
            // dividing it by ChildWidth recovers the column count.
            int childrenPerRow = CalculateChildrenPerRow(_extent);
            _childrenPerRow = childrenPerRow;
            // Whole rows touched by the viewport, scaled to item indexes. Example: offset 130,
            // viewport 300, ChildHeight 120 and 4 per row give first 1 * 4 = 4 and last ceil(430 /
            // 120) * 4 - 1 = 15, so Row becomes 4.
            firstVisibleItemIndex = (int)Math.Floor(_offset.Y / ChildHeight) * childrenPerRow;
            lastVisibleItemIndex = (int)Math.Ceiling((_offset.Y + _viewport.Height) / ChildHeight) * childrenPerRow - 1;

            // Row is computed before the last index is clamped, so it counts rows the viewport
            // reaches even past the items.
            Row = lastVisibleItemIndex / childrenPerRow + 1;

            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
            int itemCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;
            // With no items the last index becomes -1, so the measure loop runs zero times.
            if (lastVisibleItemIndex >= itemCount)
            {
                lastVisibleItemIndex = itemCount - 1;
            }
        }
        #region GetChildSize

        /// <summary>
        /// Provides the size of the child based on the  predefined width and height
        /// </summary>
        /// <returns></returns>
        private Size GetChildSize()
        {
            return new Size(ChildWidth, ChildHeight);
        }

        #endregion

        #region ArrangeChild

        /// <summary>
        /// place each item in its respective row and column
        /// </summary>
        private void ArrangeChild(int itemIndex, UIElement child, Size finalSize)
        {
            // Calculate where the child should go. 
            int childrenPerRow = CalculateChildrenPerRow(finalSize);
            // Row-major placement. Example: index 9 with 4 columns and 120-pixel tiles gives row
            // 2, column 1 and a rectangle at (120, 240).
            int row = itemIndex / childrenPerRow;
            int column = itemIndex % childrenPerRow;

            // Row ends up holding the row of the last child arranged.
            Row = row;
            // Position the child.
            child.Arrange(new Rect(column * ChildWidth, row * ChildHeight, ChildWidth, ChildHeight));
        }

        #endregion

        #region CalculateChildrenPerRow

        /// <summary>
        /// Calculate how many children can fit on a row based on the size given.
        /// </summary>
        private int CalculateChildrenPerRow(Size availableSize)
        {
            // Figure out how many children can fit on each row.
            int childrenPerRow;
            // An infinite width puts all current children in one row.
            if (availableSize.Width == Double.PositiveInfinity)
            {
                childrenPerRow = this.Children.Count;
            }
            else
            {
                // Example: width 500 and ChildWidth 120 give 4 columns; width 100 gives 0, which
                // is raised to 1.
                childrenPerRow = Math.Max(1, (int)Math.Floor(availableSize.Width / ChildWidth));
            }
            return childrenPerRow;
        }

        #endregion

        #region UpdateScrollInfo

        /// <summary>
        /// Call to update the scroll extent of the control
        /// </summary>
        private void UpdateScrollInfo(Size availableSize)
        {
            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
            int itemCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;
            Size extent = CalculateExtent(availableSize, itemCount);

            // The owner is asked to refresh only when the extent or the viewport actually changes.
            if (extent != _extent)
            {
                _extent = extent;
                if (_owner != null)
                {
                    _owner.InvalidateScrollInfo();
                }
            }

            if (availableSize != _viewport)
            {
                _viewport = availableSize;
                if (_owner != null)
                {
                    _owner.InvalidateScrollInfo();
                }
            }

        }

        #endregion
        #endregion

        #region IScrollInfo
        public ScrollViewer ScrollOwner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
                if (_owner != null)
                {
                    // Each non-null owner gets the ScrollChanged handler that pulls the offset
                    // back when the viewport passes the extent.
                    _owner.ScrollChanged += new ScrollChangedEventHandler(_owner_ScrollChanged);
                }
            }

        }
        public bool CanHorizontallyScroll { get; set; }
        public bool CanVerticallyScroll { get; set; }
        public double HorizontalOffset
        {
            get { return _offset.X; }
        }
        public double VerticalOffset
        {
            get { return _offset.Y; }
        }

        public double ExtentHeight
        {
            get { return _extent.Height; }
        }
        public double ExtentWidth
        {
            get { return _extent.Width; }
        }

        public double ViewportHeight
        {
            get { return _viewport.Height; }
        }
        public double ViewportWidth
        {
            get { return _viewport.Width; }
        }

        public void LineUp()
        {
            if (IsKeyDown)
            {
                try
                {
                    ListView lv = ItemsControl.GetItemsOwner(this) as ListView;
                    if (lv == null)
                    {
                        return;
                    }
                    int selectedItemIndex = lv.SelectedIndex;
                    int childrenPerRow = CalculateChildrenPerRow(_viewport);

                    // When the row above the selection starts strictly inside the viewport, the
                    // selection moves up one row without scrolling. Example: 4 per row,
                    // ChildHeight 120, offset 100, viewport 300 and index 9: row 1 starts at 120,
                    // inside 100 to 400, so item 5 is queued.
                    if ((selectedItemIndex / childrenPerRow - 1) * this.ChildHeight > VerticalOffset && (selectedItemIndex / childrenPerRow - 1) * this.ChildHeight < VerticalOffset + ViewportHeight)
                    {
                        SelectedItemIndex = selectedItemIndex - childrenPerRow;
                        // Setting the same offset still invalidates measure, and that measure
                        // applies the queued selection.
                        SetVerticalOffset(VerticalOffset);

                        isCheckedChange = true;
                        ChangedSelectItem = true;
                    }
                    else if (selectedItemIndex - childrenPerRow >= 0)
                    {
                        // Otherwise, when a row above exists, it is queued and scrolled to the top
                        // of the viewport.
                        ChangedSelectItem = true;
                        SelectedItemIndex = selectedItemIndex - childrenPerRow;
                        this.SetVerticalOffset(this.ChildHeight * ((selectedItemIndex / childrenPerRow) - 1));
                    }
                    else
                    {
                        (lv.ItemContainerGenerator.ContainerFromIndex(selectedItemIndex) as ListViewItem).IsSelected = true;
                        // On the first row the current container is reselected in place and the
                        // key is reported as handled.
                        isCheckedChange = true;
                    }
                }
                catch (Exception)
                {

                }
            }
            else
            {
                // Without a key press, as from a scroll bar arrow, the view scrolls up 100 pixels.
                SetVerticalOffset(VerticalOffset - 50 * TileSizeOffset);
            }
            IsKeyDown = false;
        }

        public void LineDown()
        {
            if (IsKeyDown)
            {
                try
                {
                    ListView lv = ItemsControl.GetItemsOwner(this) as ListView;
                    if (lv == null)
                    {
                        return;
                    }
                    int selectedItemIndex = lv.SelectedIndex;
                    int childrenPerRow = CalculateChildrenPerRow(_viewport);

                    int firstItemIndex;
                    int lastItemIndex;
                    // Called for its effect on Row, which the scroll choice below compares
                    // against.
                    this.GetVisibleRange(out firstItemIndex, out lastItemIndex);
                    ChangedSelectItem = true;
                    // The current index is queued first, so when there is no lower row the pending
                    // selection is the current item.
                    SelectedItemIndex = selectedItemIndex;
                    // True while a lower row exists. Example: 10 items with 3 per row gives (10 - 1)/3 =
                    // 3, so rows 0 to 2 can move down and row 3 cannot.
                    if ((lv.Items.Count - 1) / childrenPerRow > selectedItemIndex / childrenPerRow)
                    {

                        // A short last row has no tile directly below, so the last item is chosen.
                        // Example: 10 items, 3 per row, index 7: 7 + 3 = 10 is past 9, so item 9
                        // is queued.
                        if (lv.Items.Count - 1 < selectedItemIndex + childrenPerRow)
                        {
                            SelectedItemIndex = lv.Items.Count - 1;
                            isCheckedChange = true;
                            SetVerticalOffset(VerticalOffset);
                        }
                        else
                        {
                            SelectedItemIndex = selectedItemIndex + childrenPerRow;
                            SetVerticalOffset(VerticalOffset);
                        }
                        // Scrolls when the new row's bottom is not strictly inside the viewport.
                        // Example: ChildHeight 120, viewport 300, offset 0, 4 per row and 20 items
                        // give Row 3; moving from 8 to 12 lands in row 3, so the offset becomes
                        // 120 * 4 - 300 = 180 and row 3's bottom meets the viewport's bottom.
                        if (!(((SelectedItemIndex / childrenPerRow) + 1) * this.ChildHeight > VerticalOffset && ((SelectedItemIndex / childrenPerRow) + 1) * this.ChildHeight < VerticalOffset + ViewportHeight))
                        {
                            if (SelectedItemIndex / childrenPerRow >= this.Row)
                            {

                                SetVerticalOffset(ChildHeight * (this.Row + 1) - ViewportHeight);
                                isCheckedChange = true;
                            }
                            else if (this.Row * this.ChildHeight - this.VerticalOffset > ViewportHeight)
                            {
                                // Otherwise, when the top of row Row lies more than a viewport
                                // below the offset, the offset is set so the bottom of row Row - 1
                                // meets the viewport's bottom.
                                SetVerticalOffset(ChildHeight * Row - ViewportHeight);
                                isCheckedChange = true;
                            }
                        }
                    }
                    else
                    {
                        // On the last row the selection stays and the key is reported as handled.
                        isCheckedChange = true;
                    }
                }
                catch (Exception)
                {

                }
            }
            else
            {
                // Without a key press, the view scrolls down 100 pixels.
                SetVerticalOffset(this.VerticalOffset + 50 * TileSizeOffset);
            }
            IsKeyDown = false;
        }

        private void Home()
        {
            if (IsKeyDown)
            {
                try
                {
                    ItemsControl ic = ItemsControl.GetItemsOwner(this);
                    int items = ic.Items.Count;
                    if (items > 0)
                    {
                        // Queues item 0 and scrolls to the top; the key is not marked handled.
                        ChangedSelectItem = true;
                        SelectedItemIndex = 0;
                        SetVerticalOffset(0);
                    }
                }
                catch
                { }
            }
            IsKeyDown = false;
        }

        private void End()
        {
            if (IsKeyDown)
            {
                try
                {
                    ItemsControl ic = ItemsControl.GetItemsOwner(this);
                    int items = ic.Items.Count;
                    if (items > 0)
                    {
                        ChangedSelectItem = true;
                        SelectedItemIndex = items - 1;
                        // ExtentHeight lies past the last valid offset, so SetVerticalOffset
                        // clamps it to the extent minus the viewport, the bottom of the grid.
                        SetVerticalOffset(ExtentHeight);
                    }
                }
                catch
                { }
            }
            IsKeyDown = false;
        }



        public void Right()
        {
            if (IsKeyDown)
            {
                try
                {
                    // Column count recovered from the extent width.
                    double itemCountPerRow = Math.Truncate(ExtentWidth / ChildWidth);
                    ListView lv = ItemsControl.GetItemsOwner(this) as ListView;
                    int index = (ItemsControl.GetItemsOwner(this) as System.Windows.Controls.Primitives.Selector).SelectedIndex;
                    bool result = false;
                    // On the last item nothing moves, and the key is reported as handled.
                    if (lv.Items.Count == index + 1)
                    {
                        isCheckedChange = true;
                        return;
                    }
                    else if (lv.Items.Count != index + 1)
                    {
                        // IEEERemainder gives 0 exactly when index + 1 is a multiple of the column
                        // count, meaning the selection sits in the last column and moving right
                        // wraps to the next row. Example: 4 columns and index 7 give 8, a multiple
                        // of 4, so item 8 starts the next row. With nothing selected, index -1
                        // gives 0, so the wrap path queues item 0.
                        result = ((Math.IEEERemainder(index + 1, itemCountPerRow) == 0) ? true : false);

                    }
                    if (result && lv.Items.Count > index + 1)
                    {

                        ChangedSelectItem = true;
                        SelectedItemIndex = index + 1;
                        int firstItemIndex, lastItemIndex;
                        GetVisibleRange(out firstItemIndex, out lastItemIndex);
                        int childrenPerRow = CalculateChildrenPerRow(_viewport);
                        // Keeps the offset while the new row's bottom is strictly inside the
                        // viewport; otherwise picks the offset by comparing the new row with Row,
                        // as LineDown does.
                        if (((SelectedItemIndex / childrenPerRow) + 1) * this.ChildHeight > VerticalOffset && ((SelectedItemIndex / childrenPerRow) + 1) * this.ChildHeight < VerticalOffset + ViewportHeight)
                        {
                            SetVerticalOffset(VerticalOffset);
                        }
                        else if (SelectedItemIndex / childrenPerRow >= this.Row)
                        {
                            SetVerticalOffset(ChildHeight * (this.Row + 1) - ViewportHeight);
                        }
                        else if (this.Row * this.ChildHeight - this.VerticalOffset > ViewportHeight)
                        {
                            SetVerticalOffset(ChildHeight * Row - ViewportHeight);
                        }
                        else
                        {
                            SetVerticalOffset(VerticalOffset);
                        }
                    }
                    else if (!result && lv.Items.Count > index + 1)
                    {
                        // Within a row the next item is queued and measure is forced without
                        // scrolling.
                        ChangedSelectItem = true;
                        SelectedItemIndex = index + 1;
                        SetVerticalOffset(VerticalOffset);
                    }
                }
                catch (Exception)
                {
                }
            }
            IsKeyDown = false;
        }

        public void Left()
        {
            if (IsKeyDown)
            {

                try
                {
                    double itemCountPerRow = Math.Truncate(ExtentWidth / ChildWidth);
                    ListView lv = ItemsControl.GetItemsOwner(this) as ListView;
                    int index = (ItemsControl.GetItemsOwner(this) as System.Windows.Controls.Primitives.Selector).SelectedIndex;
                    bool result = false;
                    // Item 0 never takes the wrap path.
                    if (lv.SelectedIndex == 0)
                    {
                        result = false;
                    }
                    else
                    {
                        // A multiple of the column count means the selection is in the first
                        // column, so moving left wraps to the end of the previous row. Example: 4
                        // columns and index 8 give remainder 0, so item 7 is queued.
                        result = ((Math.IEEERemainder(index, itemCountPerRow) == 0) ? true : false);
                    }

                    if (result && lv.Items.Count > index)
                    {
                        ChangedSelectItem = true;
                        SelectedItemIndex = index - 1;
                        int firstItemIndex, lastItemIndex;
                        GetVisibleRange(out firstItemIndex, out lastItemIndex);
                        int childrenPerRow = CalculateChildrenPerRow(_viewport);
                        // When the current row's top is at or above the offset, or the previous
                        // row starts above it while the current row starts below it, the previous
                        // row is scrolled to the top; otherwise only measure is forced.
                        if (ChildHeight * (index / childrenPerRow) <= VerticalOffset || ChildHeight * (SelectedItemIndex / childrenPerRow) < VerticalOffset && ChildHeight * (index / childrenPerRow) > VerticalOffset)
                        {
                            SetVerticalOffset(ChildHeight * (SelectedItemIndex / childrenPerRow));
                        }
                        else
                        {
                            SetVerticalOffset(VerticalOffset);
                        }
                    }
                    else if (!result && index - 1 >= 0)
                    {
                        // Within a row the previous item is queued without scrolling; Left never
                        // marks the key as handled.
                        ChangedSelectItem = true;
                        SelectedItemIndex = index - 1;
                        SetVerticalOffset(VerticalOffset);
                    }
                }
                catch (Exception)
                {
                }
            }
            IsKeyDown = false;
        }
        public void PageUp()
        {
            if (IsKeyDown)
            {
                try
                {
                    ListView lv = ItemsControl.GetItemsOwner(this) as ListView;
                    int selectedItemIndex = (ItemsControl.GetItemsOwner(this) as System.Windows.Controls.Primitives.Selector).SelectedIndex;
                    int childrenPerRow = CalculateChildrenPerRow(_viewport);
                    int firstItemIndex, lastItemIndex;
                    GetVisibleRange(out firstItemIndex, out lastItemIndex);
                    ChangedSelectItem = true;
                    // childrenForRow holds the selected item's row index, not a count.
                    int childrenForRow = selectedItemIndex / childrenPerRow;

                    int pageCount;
                    // pageCount is the number of rows a page jump moves: every whole row when the
                    // viewport height is below or less than half a pixel above the nearest
                    // multiple of ChildHeight, else one fewer. Example with ChildHeight 120: 360
                    // gives remainder 0 and 3 rows; 350 gives -10 and 2 rows; 260 gives 20 and 1
                    // row.
                    if (Math.IEEERemainder(this.ViewportHeight, this.ChildHeight) < 0.5)
                    {
                        pageCount = Convert.ToInt32(Math.Truncate(this.ViewportHeight / ChildHeight));
                    }
                    else
                    {
                        pageCount = Convert.ToInt32(Math.Truncate(this.ViewportHeight / ChildHeight)) - 1;
                    }
                    // A viewport under two tiles tall moves one row up and scrolls that row to the
                    // top.
                    if (childrenForRow > 0 && (ViewportHeight - (ChildHeight * 2)) < 0)
                    {
                        SelectedItemIndex = selectedItemIndex - childrenPerRow;
                        SetVerticalOffset(ChildHeight * (SelectedItemIndex / childrenPerRow));
                    }
                    else if ((lv.ItemContainerGenerator.ContainerFromIndex(selectedItemIndex) != null) && VerticalOffset > 0 &&
                             (VerticalOffset / ChildHeight + 1) <= childrenForRow && ((VerticalOffset + ViewportHeight) / ChildHeight) > childrenForRow)
                    {
                        // Reached while the selection is realized below the viewport's first row:
                        // it jumps to the topmost fully visible row without scrolling. A
                        // whole-tile offset makes that row offset / ChildHeight; otherwise the
                        // partly hidden row is skipped. Example: offset 130 and ChildHeight 120
                        // give row 2.
                        if (Math.IEEERemainder(VerticalOffset, ChildHeight) == 0.0)
                        {
                            SelectedItemIndex = selectedItemIndex - childrenPerRow * (childrenForRow - Convert.ToInt32(Math.Truncate(VerticalOffset / ChildHeight)));
                        }
                        else
                        {
                            SelectedItemIndex = selectedItemIndex - childrenPerRow * (childrenForRow - (Convert.ToInt32(Math.Truncate(VerticalOffset / ChildHeight)) + 1));
                        }
                        SetVerticalOffset(VerticalOffset);
                    }
                    else if (childrenForRow > 0 && selectedItemIndex - childrenPerRow * pageCount >= 0)
                    {
                        // A full page fits above, so the selection moves pageCount rows up and the
                        // new row goes to the top.
                        SelectedItemIndex = selectedItemIndex - childrenPerRow * (pageCount);
                        SetVerticalOffset(ChildHeight * (childrenForRow - pageCount));
                    }
                    else if (childrenForRow > 0 && ((selectedItemIndex - (childrenPerRow * pageCount)) < 0))
                    {
                        // The page would go above item 0, so the loop below ends at index %
                        // childrenPerRow, the same column in the first row.
                        int tempIndex = selectedItemIndex - childrenPerRow;
                        // Steps up one row at a time while the index stays non-negative. Example: from
                        // 10 with 4 per row, it selects 6 and then 2.
                        while (tempIndex >= 0)
                        {
                            if (tempIndex < 0)
                            {
                                break;
                            }
                            SelectedItemIndex = tempIndex;
                            tempIndex = tempIndex - childrenPerRow;
                        }
                        // childrenForRow - pageCount is negative on this path because the page
                        // would pass item 0, so SetVerticalOffset turns it into 0.
                        SetVerticalOffset(ChildHeight * (childrenForRow - pageCount));
                    }
                    else
                    {
                        // On the first row, item 0 is queued and the view returns to the top.
                        SelectedItemIndex = 0;
                        SetVerticalOffset(0);
                        isCheckedChange = true;
                    }

                    // Each keyboard path that throws nothing reports the key as handled.
                    isCheckedChange = true;
                }
                catch
                { }
            }
            else
            {
                // Without a key press, the view scrolls up by one viewport height.
                this.SetVerticalOffset(this.VerticalOffset - this._viewport.Height);
            }
            IsKeyDown = false;
        }
        public void PageDown()
        {
            if (IsKeyDown)
            {
                try
                {
                    ListView lv = ItemsControl.GetItemsOwner(this) as ListView;
                    int selectedItemIndex = (ItemsControl.GetItemsOwner(this) as System.Windows.Controls.Primitives.Selector).SelectedIndex;
                    int childrenPerRow = CalculateChildrenPerRow(_viewport);
                    int firstItemIndex, lastItemIndex;
                    GetVisibleRange(out firstItemIndex, out lastItemIndex);
                    ChangedSelectItem = true;
                    int childrenForRow = selectedItemIndex / childrenPerRow;

                    int pageCount;
                    if (Math.IEEERemainder(this.ViewportHeight, this.ChildHeight) < 0.5)
                    {
                        pageCount = Convert.ToInt32(Math.Truncate(this.ViewportHeight / ChildHeight));
                    }
                    else
                    {
                        pageCount = Convert.ToInt32(Math.Truncate(this.ViewportHeight / ChildHeight)) - 1;
                    }
                    if (ViewportHeight < ChildHeight)
                    {
                        // A viewport shorter than one tile moves one row down and aligns that
                        // row's bottom with the viewport's bottom.
                        SelectedItemIndex = selectedItemIndex + childrenPerRow;
                        SetVerticalOffset((ChildHeight) * (SelectedItemIndex / childrenPerRow + 1) - ViewportHeight);
                    }
                    else if (childrenForRow < lv.Items.Count / childrenPerRow && (ViewportHeight - (ChildHeight * 2)) < 0)
                    {
                        // Under two tiles tall, one row down with the old row scrolled to the top,
                        // since ChildHeight times the new row minus ChildHeight is the old row's
                        // top.
                        SelectedItemIndex = selectedItemIndex + childrenPerRow;
                        SetVerticalOffset(ChildHeight * (SelectedItemIndex / childrenPerRow) - ChildHeight);
                    }
                    else if (((VerticalOffset / ChildHeight) == 0 && childrenForRow == 0) || (VerticalOffset / ChildHeight) < childrenForRow)
                    {
                        // Reached when the view is at the top with the selection in row 0, or the
                        // selection lies below the first visible row; if it is at least two rows
                        // above the viewport's bottom row, it jumps to the last fully visible row
                        // without scrolling. Example: offset 0, viewport 360, ChildHeight 120 and
                        // row 0: 3 - 2 >= 0, so row 3 - 1 = 2 is queued.
                        if ((VerticalOffset + ViewportHeight) / ChildHeight - 2 >= childrenForRow)
                        {
                            SelectedItemIndex = selectedItemIndex +
                                childrenPerRow * (Convert.ToInt32(Math.Truncate((VerticalOffset + ViewportHeight) / ChildHeight) - 1) - childrenForRow);
                            SetVerticalOffset(VerticalOffset);
                        }
                        else if (lv.Items.Count - 1 < selectedItemIndex + (childrenPerRow * pageCount))
                        {
                            // A page past the last item selects it and scrolls to the end, clamped
                            // by SetVerticalOffset.
                            SelectedItemIndex = lv.Items.Count - 1;
                            SetVerticalOffset(ExtentHeight);
                        }
                        else if (childrenForRow == lv.Items.Count / childrenPerRow)
                        {
                            // The selection's row equals Count / childrenPerRow only on a partial
                            // last row, and then the last item is chosen.
                            SelectedItemIndex = lv.Items.Count - 1;
                            SetVerticalOffset(VerticalOffset);
                        }
                        else
                        {
                            // Otherwise the selection moves pageCount rows down and the new row's
                            // bottom is aligned with the viewport's bottom.
                            SelectedItemIndex = selectedItemIndex + childrenPerRow * (pageCount);
                            SetVerticalOffset(ChildHeight * (childrenForRow + pageCount + 1) - ViewportHeight);
                        }
                    }
                    else
                    {
                        // The same three cases apply when the selection is at or above the
                        // viewport's first row.
                        if (lv.Items.Count - 1 < selectedItemIndex + (childrenPerRow * pageCount))
                        {
                            SelectedItemIndex = lv.Items.Count - 1;
                            SetVerticalOffset(ExtentHeight);
                        }
                        else if (childrenForRow == lv.Items.Count / childrenPerRow)
                        {
                            SelectedItemIndex = lv.Items.Count - 1;
                            SetVerticalOffset(VerticalOffset);
                        }
                        else
                        {
                            SelectedItemIndex = selectedItemIndex + childrenPerRow * (pageCount);
                            SetVerticalOffset(ChildHeight * (childrenForRow + pageCount + 1) - ViewportHeight);
                        }
                    }

                    // Final clamp, so no branch can queue an index past the last item.
                    if (SelectedItemIndex > lv.Items.Count - 1)
                    {
                        SelectedItemIndex = lv.Items.Count - 1;
                    }

                    isCheckedChange = true;
                }
                catch (Exception)
                { }
            }
            else
            {
                // Without a key press, the view scrolls down by one viewport height.
                SetVerticalOffset(VerticalOffset + _viewport.Height);
            }
            IsKeyDown = false;
        }

        public void MouseWheelUp()
        {
            // Each wheel step moves 60 pixels; SetVerticalOffset keeps the result inside the
            // extent.
            SetVerticalOffset(VerticalOffset - 30 * TileSizeOffset);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + 30 * TileSizeOffset);
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return new Rect();
        }

        public void MouseWheelLeft() { }

        public void LineLeft() { }

        public void LineRight() { }

        public void MouseWheelRight() { }

        public void PageLeft() { }

        public void PageRight() { }

        /// <summary>
        /// Horizontal requests are ignored; rows wrap to the available width instead, so _offset.X
        /// stays 0.
        /// </summary>
        public void SetHorizontalOffset(double offset) { }

        public void SetVerticalOffset(double offset)
        {
            // A negative request, or any request while the content fits in the viewport, gives 0;
            // a request past the end is cut to the extent minus the viewport. Example: extent 480
            // and viewport 300 turn 400 into 180 and -20 into 0.
            if (offset < 0 || _viewport.Height >= _extent.Height)
            {
                offset = 0;
            }
            else
            {
                if (offset + _viewport.Height >= _extent.Height)
                {
                    offset = _extent.Height - _viewport.Height;
                }
            }
            _offset.Y = offset;
            if (_owner != null)
            {
                _owner.InvalidateScrollInfo();
            }
            // The transform moves the content up by the offset, and the measure that follows
            // realizes the rows now in view and applies any queued selection.
            _trans.Y = -offset;
            // Force us to realign our children
            InvalidateMeasure();
        }

        #endregion

    }
}
