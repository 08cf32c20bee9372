/*
 * Extends ListView with rubber-band selection: pressing the left button on free panel space and
 * dragging draws a rectangle adorner over the items host and selects the items it covers.
 * PanelLoad finds the items host, either a VirtualizingStackPanel or a VirtualizingTilePanel,
 * attaches the adorner and wires the mouse handlers, and it is rerun when the container style,
 * items panel or size changes. The press handler records the start point and start index. Mouse
 * moves capture the mouse and call CalcMultiSelectionArea, and while captured a timer scrolls the
 * panel when the pointer leaves it. Releasing or losing capture hides the adorner and restores
 * Extended selection mode.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using UI.ViewUtil;
namespace UI.Controls
{
    public class MultiSelectListView : ListView
    {
        /// <summary>
        /// Stack-layout items host found by PanelLoad; null when no VirtualizingStackPanel is in
        /// the tree.
        /// </summary>
        private VirtualizingStackPanel panelS = null;
        /// <summary>
        /// Tile-layout items host found by PanelLoad; null when no VirtualizingTilePanel is in the
        /// tree.
        /// </summary>
        private VirtualizingTilePanel panelW = null;
        /// <summary>
        /// Rectangle shown during a drag; each PanelLoad(true) removes the previous one from its
        /// layer before building a new one.
        /// </summary>
        private TrackingSelectionAdorner dragAdorner = null;
        private ScrollContentPresenter scvPrsnt = null;
        /// <summary>
        /// Drag origin. For the tile panel it is the press point in panel coordinates; for the
        /// stack panel it adds HorizontalOffset and itemHeight times VerticalOffset, so it stays
        /// tied to the content while the panel scrolls.
        /// </summary>
        private Point absolutelyStartPointOfPanel;
        /// <summary>
        /// Set by a press that starts a drag and cleared by ClearSelectionArea; MouseMove and the
        /// auto-scroll timer act only while it is true.
        /// </summary>
        private bool bStartTrackingSelection = false;
        /// <summary>
        /// Size of the first realized item, read on each press and used to turn points into
        /// indices.
        /// </summary>
        private double itemHeight;
        private double itemWidth;
        /// <summary>
        /// For the tile panel these are 1-based, row-major indices; for the stack panel they are
        /// 0-based row indices. During a tile drag they only widen.
        /// </summary>
        private int startIndexOfSelection = -1;
        private int endIndexOfSelection = -1;
        /// <summary>
        /// Last stack row handled, so moves that stay on the same row skip the selection update.
        /// </summary>
        private int oldIndex = -1;
        /// <summary>
        /// Lowest and highest stack rows the pointer has reached in the drag; they bound the update
        /// loop so rows left behind can be deselected.
        /// </summary>
        private int minIndex = -1;
        private int maxIndex = -1;
        /// <summary>
        /// Created when the mouse is captured and stopped and dropped when capture ends.
        /// </summary>
        private DispatcherTimer _autoScrollTimer = null;

        /// <summary>
        /// Defaults to true, so rubber-band selection is on unless turned off.
        /// </summary>
        public static DependencyProperty IsMultiSelectionEnabledProperty =
            DependencyProperty.Register("IsMultiSelectionEnabled", typeof(bool), typeof(MultiSelectListView), new PropertyMetadata(true));

        public bool IsMultiSelectionEnabled
        {
            get { return (bool)GetValue(IsMultiSelectionEnabledProperty); }
            set
            {
                // Setting through this wrapper also unhooks the mouse handlers; a value set by
                // binding or style goes straight to SetValue and skips this step.
                SetValue(IsMultiSelectionEnabledProperty, value);
                // Handlers come back only through a later PanelLoad(true), which returns early
                // while the property is false.
                PanelLoad(false);
            }
        }

        public bool IsSelecting
        {
            // True from a press that starts a drag until the drag is cleared.
            get { return bStartTrackingSelection; }
        }

        public MultiSelectListView()
        {
            // PanelLoad searches the visual tree for the items host, which is built by the time
            // Loaded fires.
            this.Loaded += new RoutedEventHandler(ListViewLoaded);
        }

        protected override void OnItemContainerStyleChanged(Style oldItemContainerStyle, Style newItemContainerStyle)
        {
            // Handlers are dropped before the base update and rebuilt after it, so the panel
            // fields and adorner are looked up again in the changed tree.
            PanelLoad(false);
            base.OnItemContainerStyleChanged(oldItemContainerStyle, newItemContainerStyle);
            PanelLoad(true);
        }

        protected override void OnItemsPanelChanged(ItemsPanelTemplate oldItemsPanel, ItemsPanelTemplate newItemsPanel)
        {
            PanelLoad(false);
            base.OnItemsPanelChanged(oldItemsPanel, newItemsPanel);
            PanelLoad(true);
        }

        /// <summary>
        /// With bLoad false it only unhooks the three mouse handlers. With true, and
        /// multi-selection enabled, it drops the old adorner, finds the items host, rehooks the
        /// handlers and builds a new adorner on that host. Each handler is removed before it is
        /// added, so repeated loads never leave one attached twice.
        /// </summary>
        private void PanelLoad(bool bLoad)
        {
            if (bLoad)
            {
                if (!this.IsMultiSelectionEnabled)
                {
                    return;
                }

                // Cleared so a presenter from an earlier panel is not kept when no panel is found
                // below.
                this.scvPrsnt = null;

                if (this.dragAdorner != null)
                {
                    AdornerLayer oldLayer = VisualTreeHelper.GetParent(this.dragAdorner) as AdornerLayer;
                    if (oldLayer != null)
                    {
                        oldLayer.Remove(this.dragAdorner);
                    }
                    this.dragAdorner = null;
                }

                // Both lookups run, so if the tree holds both panel types both fields are set and
                // the stack branch below gets the adorner.
                this.panelS = ViewUtil.Helper.FindChild(this, typeof(VirtualizingStackPanel)) as VirtualizingStackPanel;
                this.panelW = ViewUtil.Helper.FindChild(this, typeof(VirtualizingTilePanel)) as VirtualizingTilePanel;
                this.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(ItemsPanel_PreviewMouseLeftButtonDown);
                this.MouseMove -= new MouseEventHandler(ItemsPanel_MouseMove);
                this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ItemsPanel_PreviewMouseLeftUp);
                this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ItemsPanel_PreviewMouseLeftButtonDown);
                this.MouseMove += new MouseEventHandler(ItemsPanel_MouseMove);
                this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(ItemsPanel_PreviewMouseLeftUp);

                AdornerLayer myAdornerLayer = null;
                if (this.panelS != null)
                {
                    // Standard mode creates and discards item containers instead of recycling
                    // them.
                    VirtualizingStackPanel.SetVirtualizationMode(this.panelS, VirtualizationMode.Standard);
                    myAdornerLayer = AdornerLayer.GetAdornerLayer(this.panelS);
                    // The fill and stroke brushes built here are the same pair used for the tile
                    // panel below.
                    this.dragAdorner = new TrackingSelectionAdorner(this.panelS, new SolidColorBrush(Color.FromArgb(33, 241, 212, 93)), new SolidColorBrush(Color.FromRgb(185, 176, 145)), 1.0);
                    // A transparent but non-null background makes the empty space between items
                    // hit-testable, so a press there reaches the handlers and can start a drag.
                    this.panelS.Background = new SolidColorBrush(Colors.Transparent);
                    this.panelS.IsItemsHost = true;

                    this.scvPrsnt = UI.ViewUtil.Helper.FindParent(this.panelS, typeof(ScrollContentPresenter)) as ScrollContentPresenter;
                    if (this.scvPrsnt != null) this.scvPrsnt.OnApplyTemplate();

                }
                else if (this.panelW != null)
                {
                    myAdornerLayer = AdornerLayer.GetAdornerLayer(this.panelW);
                    this.dragAdorner = new TrackingSelectionAdorner(this.panelW, new SolidColorBrush(Color.FromArgb(33, 241, 212, 93)), new SolidColorBrush(Color.FromRgb(185, 176, 145)), 1.0);
                    this.panelW.Background = new SolidColorBrush(Colors.Transparent);
                    this.panelW.IsItemsHost = true;
                    this.scvPrsnt = UI.ViewUtil.Helper.FindParent(this.panelW, typeof(ScrollContentPresenter)) as ScrollContentPresenter;
                    if (this.scvPrsnt != null)
                        this.scvPrsnt.OnApplyTemplate();
                }

                if (myAdornerLayer != null && this.dragAdorner != null)
                {
                    // The adorner starts hidden; the press handler shows it when a drag begins.
                    this.dragAdorner.Visibility = Visibility.Collapsed;
                    myAdornerLayer.Add(this.dragAdorner);
                }
            }
            else
            {
                this.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(ItemsPanel_PreviewMouseLeftButtonDown);
                this.MouseMove -= new MouseEventHandler(ItemsPanel_MouseMove);
                this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ItemsPanel_PreviewMouseLeftUp);
            }
        }

        /// <summary>
        /// A resize changes how many tiles fit in a row, so any drag in progress is ended and the
        /// panel and adorner are rebuilt after the base layout update.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            ClearSelectionArea();
            PanelLoad(false);
            base.OnRenderSizeChanged(sizeInfo);
            PanelLoad(true);
        }

        #region REFRESH
        private void ListViewLoaded(object sender, RoutedEventArgs e)
        {
            PanelLoad(true);
            // The Items view is watched for resets, so replacing the whole item set scrolls both
            // panels back to the top.
            ICollectionView cv = this.Items;

            if (cv != null)
            {
                cv.CollectionChanged += new NotifyCollectionChangedEventHandler(cv_CollectionChanged);
            }
        }


        private void cv_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Reset is handled; adds, removes and moves keep the current scroll position.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (this.panelS != null)
                {
                    this.panelS.SetVerticalOffset(0);
                }

                if (this.panelW != null)
                {
                    this.panelW.SetVerticalOffset(0);
                }
            }
        }
        #endregion

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (this.panelW != null)
            {
                // Keystrokes go to the tile panel's KeyDownEvent method before ListView's own key
                // handling runs.
                this.panelW.KeyDownEvent(e);
            }

            base.OnPreviewKeyDown(e);
        }

        private bool IsMultiSelect()
        {
            // True while either Ctrl key is held; used to toggle a single item instead of clearing
            // the selection.
            return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        private bool IsRangeSelect()
        {
            // True while either Shift key is held; with Ctrl it stops a press from clearing the
            // current selection.
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        /// <summary>
        /// Auto scrolling when the mouse is outside the media area.
        /// </summary>
        private void OnAutoScrollTimeout(object sender, EventArgs e)
        {
            // Runs on each timer tick while the mouse is captured and a drag is tracked. For the
            // tile panel the pointer's Y is compared with ActualHeight plus VerticalOffset and the
            // offset moves by 60 per tick. For the stack panel, a pointer past any edge of the
            // viewport scrolls that way. Every scroll is followed by CalcMultiSelectionArea, so
            // the selection follows the content now under the pointer.
            if (Mouse.LeftButton == MouseButtonState.Pressed && bStartTrackingSelection)
            {
                if (this.panelW != null)
                {
                    Point curPoint = Mouse.GetPosition(this.panelW);
                    if (curPoint.Y > (this.panelW.ActualHeight + this.panelW.VerticalOffset))
                    {
                        this.panelW.SetVerticalOffset(this.panelW.VerticalOffset + 60);
                        CalcMultiSelectionArea(curPoint);
                    }

                    if (curPoint.Y < (this.panelW.VerticalOffset))
                    {
                        this.panelW.SetVerticalOffset(this.panelW.VerticalOffset - 60);
                        CalcMultiSelectionArea(curPoint);
                    }
                }

                if (this.panelS != null)
                {
                    Point curPoint = Mouse.GetPosition(this.panelS);
                    if (curPoint.X > this.panelS.ActualWidth)
                    {
                        this.panelS.LineRight();
                        CalcMultiSelectionArea(curPoint);
                    }

                    if (curPoint.X < 0)
                    {
                        this.panelS.LineLeft();
                        CalcMultiSelectionArea(curPoint);
                    }

                    if (curPoint.Y > this.panelS.ActualHeight)
                    {
                        this.panelS.SetVerticalOffset(this.panelS.VerticalOffset + 10);
                        CalcMultiSelectionArea(curPoint);
                    }

                    if (curPoint.Y < 0)
                    {
                        this.panelS.SetVerticalOffset(this.panelS.VerticalOffset - 10);
                        CalcMultiSelectionArea(curPoint);
                    }

                    if (curPoint.Y > this.panelS.ActualHeight)
                    {
                        this.panelS.LineDown();
                        CalcMultiSelectionArea(curPoint);
                    }

                    if (curPoint.Y < 0)
                    {
                        this.panelS.LineUp();
                        CalcMultiSelectionArea(curPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Capture is taken by the first drag move, so this marks the span in which auto-scroll
        /// runs.
        /// </summary>
        protected override void OnIsMouseCapturedChanged(DependencyPropertyChangedEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                // The timer serves both the tile and the stack panel layouts. The null check keeps
                // repeated capture changes from starting a second timer.
                if (_autoScrollTimer == null)
                {
                    // Send is the highest dispatcher priority, so ticks are not queued behind
                    // layout and render work.
                    this._autoScrollTimer = new DispatcherTimer(DispatcherPriority.Send);
                    this._autoScrollTimer.Interval = TimeSpan.FromSeconds(0.2);
                    this._autoScrollTimer.Tick += new EventHandler(OnAutoScrollTimeout);
                    this._autoScrollTimer.Start();
                }
            }
            else
            {
                if (_autoScrollTimer != null)
                {
                    // The handler is detached and the timer dropped, so the next capture builds a
                    // fresh timer.
                    _autoScrollTimer.Stop();
                    _autoScrollTimer.Tick -= new EventHandler(OnAutoScrollTimeout);
                    _autoScrollTimer = null;
                }
            }

            base.OnIsMouseCapturedChanged(e);
        }

        /// <summary>
        /// Casts each selected item to DataRowView and compares it by reference with drv.
        /// </summary>
        private bool IsAlreadySelectedItem(DataRowView drv)
        {
            foreach (DataRowView row in this.SelectedItems)
            {
                if (row == drv)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Decides whether a press starts a drag selection. It returns early when the press lands
        /// on a button, rating or check box, on a scroll bar, outside the panel, or in an empty
        /// list. Otherwise it turns on tracking, shows the adorner, records the start point and
        /// index, and finds the container under the pointer.
        /// </summary>
        private void ItemsPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            bool bBreak = IsClickableItems(e.OriginalSource);
            if (bBreak)
            {
                return;
            }

            ItemsPresenter itemPresenter = ViewUtil.Helper.FindChild(this, typeof(ItemsPresenter)) as ItemsPresenter;
            if (itemPresenter == null)
            {
                return;
            }

            // A press on a scroll bar inside the list keeps its normal scrolling and does not
            // start a selection.
            ScrollBar scVBar = ViewUtil.Helper.FindByParentType(e.OriginalSource as DependencyObject, typeof(ScrollBar)) as ScrollBar;

            if (scVBar != null)
            {
                return;
            }

            // For the stack panel, only presses from (0,0) up to the ItemsPresenter's size, in
            // panel coordinates, go on.
            if (this.panelS != null)
            {
                if (e.GetPosition(this.panelS).X < 0)
                {
                    return;
                }

                if (e.GetPosition(this.panelS).Y < 0)
                {
                    return;
                }

                if (e.GetPosition(this.panelS).X >= itemPresenter.ActualWidth)
                {
                    return;
                }

                if (e.GetPosition(this.panelS).Y >= itemPresenter.ActualHeight)
                {
                    return;
                }
            }
            else if (this.panelW != null)
            {
                // For the tile panel the left, top and right edges are checked, against the
                // panel's own width.
                if (e.GetPosition(this.panelW).X < 0)
                {
                    return;
                }

                if (e.GetPosition(this.panelW).Y < 0)
                {
                    return;
                }

                if (e.GetPosition(this.panelW).X >= this.panelW.ActualWidth)
                {
                    return;
                }
            }
            else
            {
                return;
            }


            if (this.Items.Count <= 0)
            {
                return;
            }

            // Tracking and the adorner are turned on before the pressed item is known; a press on
            // an already selected item turns tracking off again below.
            this.bStartTrackingSelection = true;
            this.dragAdorner.Visibility = Visibility.Visible;

            if (this.panelS == null && this.panelW == null)
            {
                this.bStartTrackingSelection = false;
                return;
            }

            // Item size is read from the first realized child; with no children the previous
            // values stay. For tiles, the width comes from ChildWidth instead of a child's desired
            // size.
            if (this.panelS == null || this.panelS.Children.Count > 0)
            {
                if (this.panelW == null || this.panelW.Children.Count > 0)
                {
                    this.itemHeight = this.panelS != null ? this.panelS.Children[0].DesiredSize.Height : this.panelW.Children[0].DesiredSize.Height;
                    this.itemWidth = this.panelS != null ? this.panelS.Children[0].DesiredSize.Width : this.panelW.ChildWidth;
                }
            }

            MultiSelectListViewItem item = null;

            if (this.panelW != null)
            {
                // Example: a panel 500 wide with 100-wide, 80-high tiles has 5 columns; a press at
                // (250, 170) is column 3, row 3, so nIdx = 5*2+3 = 13, a 1-based index, which is
                // why the container lookup subtracts 1.
                int columnCount = this.itemWidth == 0 ? 0 : (int)(this.panelW.ActualWidth / this.itemWidth);
                int column = this.itemWidth == 0 ? 0 : (int)(e.GetPosition(this.panelW).X / this.itemWidth) + 1;
                int row = this.itemHeight == 0 ? 0 : (int)(e.GetPosition(this.panelW).Y / this.itemHeight) + 1;
                int nIdx = columnCount * (row - 1) + column;
                this.endIndexOfSelection = this.startIndexOfSelection = nIdx;
                this.absolutelyStartPointOfPanel.X = e.GetPosition(this.panelW).X;
                this.absolutelyStartPointOfPanel.Y = e.GetPosition(this.panelW).Y;
                // The column test rejects presses in the leftover strip right of the last full
                // column: at width 520 with 5 columns, a press at X 510 gives column 6.
                if (this.startIndexOfSelection > 0 && this.startIndexOfSelection <= this.Items.Count && column <= columnCount)
                {
                    item = this.ItemContainerGenerator.ContainerFromIndex(this.endIndexOfSelection - 1) as MultiSelectListViewItem;
                }
            }
            else
            {
                // The code treats VerticalOffset as a count of items, so adding itemHeight times
                // it turns viewport Y into content Y. Example: itemHeight 20, offset 5, press Y 47
                // gives (47+100)/20 = 7, the eighth row.
                this.minIndex = this.maxIndex = this.endIndexOfSelection = this.startIndexOfSelection = (int)((e.GetPosition(this.panelS).Y + this.itemHeight * this.panelS.VerticalOffset) / this.itemHeight);
                this.absolutelyStartPointOfPanel.X = e.GetPosition(this.panelS).X + this.panelS.HorizontalOffset;
                this.absolutelyStartPointOfPanel.Y = e.GetPosition(this.panelS).Y + this.itemHeight * this.panelS.VerticalOffset;
                if (this.startIndexOfSelection >= 0)
                {
                    item = this.ItemContainerGenerator.ContainerFromIndex(this.endIndexOfSelection) as MultiSelectListViewItem;
                }
            }


            if (item != null)
            {
                // The container is marked draggable only when it was already selected at press
                // time.
                item.IsDragable = item.IsSelected;
            }

            // Pressing a selected item ends tracking and keeps the selection, so the item can be
            // dragged. Pressing anything else without Ctrl or Shift clears the selection first.
            if (item != null && item.IsSelected)
            {
                bStartTrackingSelection = false;
            }
            else if (!IsMultiSelect() && !IsRangeSelect())
            {
                this.UnselectAll();
            }

            // With Ctrl, a press on an unselected tile selects it; a press on a selected one
            // recomputes the rectangle instead.
            if (item != null && IsMultiSelect() && this.panelW != null)
            {
                if (item.IsSelected)
                {
                    CalcMultiSelectionArea(Mouse.GetPosition(this.panelW));
                    return;
                }

                item.IsSelected = !item.IsSelected;
                return;
            }

            // The same Ctrl rule for the stack panel.
            if (item != null && IsMultiSelect() && this.panelS != null)
            {
                if (item.IsSelected)
                {
                    CalcMultiSelectionArea(Mouse.GetPosition(this.panelS));
                    return;
                }

                item.IsSelected = !item.IsSelected;
            }
        }


        /// <summary>
        /// Treats the press as meant for an interactive child when FindByParentType finds a Button,
        /// Rating, RatingCtrl or CheckBox for the source. A source that is not a DependencyObject
        /// also counts, so no drag starts from it.
        /// </summary>
        private static bool IsClickableItems(object obj)
        {
            DependencyObject dobj = obj as DependencyObject;
            if (dobj == null)
            {
                return true;
            }

            Button btn = ViewUtil.Helper.FindByParentType(dobj, typeof(Button)) as Button;
            Rating rating = ViewUtil.Helper.FindByParentType(dobj, typeof(Rating)) as Rating;
            RatingCtrl ratingCtrl = ViewUtil.Helper.FindByParentType(dobj, typeof(RatingCtrl)) as RatingCtrl;
            CheckBox cBox = ViewUtil.Helper.FindByParentType(dobj, typeof(CheckBox)) as CheckBox;

            if (btn != null || rating != null || ratingCtrl != null || cBox != null)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Updates the adorner and the selection for the pointer point current. The tile branch
        /// turns the rectangle into 1-based row and column ranges, widens the tracked index range,
        /// and walks it, adding items whose selection border overlaps the rectangle and removing
        /// those outside the ranges. The stack branch maps Y to a row and selects every row between
        /// it and the start row, deselecting rows reached earlier that now fall outside.
        /// </summary>
        private void CalcMultiSelectionArea(Point current)
        {

            int startIndex;

            if (this.panelW != null)
            {
                if (this.dragAdorner == null)
                {
                    return;
                }

                AdornerLayer layer = this.dragAdorner.Parent as AdornerLayer;
                if (layer == null)
                {
                    return;
                }

                // Corners are sorted and clamped at 0, so dragging up or left off the panel still
                // gives a rectangle in non-negative coordinates.
                double left = this.absolutelyStartPointOfPanel.X > current.X ? current.X : this.absolutelyStartPointOfPanel.X;
                double right = this.absolutelyStartPointOfPanel.X < current.X ? current.X : this.absolutelyStartPointOfPanel.X;
                double top = this.absolutelyStartPointOfPanel.Y > current.Y ? current.Y : this.absolutelyStartPointOfPanel.Y;
                double bottom = this.absolutelyStartPointOfPanel.Y < current.Y ? current.Y : this.absolutelyStartPointOfPanel.Y;

                left = left < 0 ? 0 : left;
                top = top < 0 ? 0 : top;
                right = right < 0 ? 0 : right;
                bottom = bottom < 0 ? 0 : bottom;

                // The adorner layer's height is raised to the rectangle's bottom when the layer is
                // shorter than that.
                if (layer.ActualHeight < bottom)
                {
                    layer.Height = bottom;
                }

                // The adorner is given the unclamped start and current points.
                this.dragAdorner.UpdateLocation(new Point(this.absolutelyStartPointOfPanel.X, this.absolutelyStartPointOfPanel.Y), current);

                // Example: 5 columns of 100x80 tiles and a rectangle from (120,30) to (340,200)
                // give columnStart 2, rowStart 1, startIdx 2, then columnEnd 4, rowEnd 3, endIdx
                // 14.
                int columnCount = this.itemWidth == 0 ? 0 : (int)(this.panelW.ActualWidth / this.itemWidth);
                int columnStart = this.itemWidth == 0 ? 0 : (int)(left / this.itemWidth) + 1;

                int rowStart = this.itemHeight == 0 ? 0 : (int)(top / this.itemHeight) + 1;
                int startIdx = columnCount * (rowStart - 1) + columnStart;
                // A rectangle that starts right of the last full column covers no tile.
                if (left > this.itemWidth * columnCount)
                {
                    return;
                }

                int columnEnd = this.itemWidth == 0 ? 0 : (int)(right / this.itemWidth) + 1;
                int rowEnd = this.itemHeight == 0 ? 0 : (int)(bottom / this.itemHeight) + 1;
                int endIdx = columnCount * (rowEnd - 1) + columnEnd;
                // Past the last column, the end becomes the last tile of rowEnd: rowEnd 3 with 5
                // columns gives 15.
                if (right > this.itemWidth * columnCount)
                {
                    endIdx = rowEnd * columnCount;
                }


                // The range only grows during a drag, so tiles passed over earlier stay in the
                // loop and are removed once the rectangle shrinks away from them.
                this.startIndexOfSelection = this.startIndexOfSelection > startIdx ? startIdx : this.startIndexOfSelection;
                this.endIndexOfSelection = this.endIndexOfSelection < endIdx ? endIdx : this.endIndexOfSelection;



                // A start of 0 or less means no valid tile, as when itemWidth or itemHeight was 0.
                if (this.startIndexOfSelection <= 0)
                {
                    return;
                }

                if (this.SelectedItems == null)
                {
                    return;
                }

                for (int nIdx = this.startIndexOfSelection; nIdx <= this.endIndexOfSelection; nIdx++)
                {
                    // Indices past the item count end the pass.
                    if (nIdx > this.Items.Count)
                    {
                        return;
                    }
                    // Turns the index back into a position: with 5 columns, index 10 is column 5,
                    // row 2, and index 11 is column 1, row 3.
                    int column = nIdx % columnCount == 0 ? columnCount : nIdx % columnCount;
                    int row = nIdx % columnCount == 0 ? nIdx / columnCount : (nIdx / columnCount) + 1;


                    MultiSelectListViewItem item = this.ItemContainerGenerator.ContainerFromIndex(nIdx - 1) as MultiSelectListViewItem;
                    try
                    {
                        // With something already selected, only items whose ObjectType is MEDIA or
                        // GROUP go on; with nothing selected, only DUMMY items are skipped. If
                        // reading the value throws, the catch lets the item go on.
                        if (this.SelectedItems.Count > 0)
                        {
                            string objectType = UI.ViewUtil.ReflectionHelper.GetPropertyValue(this.Items[nIdx - 1], "ObjectType").ToString();
                            if (objectType != null && objectType != "MEDIA" && objectType != "GROUP") continue;
                        }
                        else
                        {
                            string objectType = UI.ViewUtil.ReflectionHelper.GetPropertyValue(this.Items[nIdx - 1], "ObjectType").ToString();
                            if (objectType != null && objectType == "DUMMY") continue;
                        }
                    }
                    catch (Exception)
                    {
                    }


                    Border selectBorder = null;
                    Point itemPt = new Point();
                    bool bSelectRectangle = false;
                    // If the container has an element named ui_selectionBorder, its top-left
                    // relative to the panel is used for an exact overlap test; otherwise row and
                    // column membership alone decides.
                    selectBorder = ViewUtil.Helper.FindChild(item, "ui_selectionBorder") as Border;
                    if (selectBorder != null)
                    {
                        itemPt = AbsolutePosition(this.panelW, selectBorder);
                        bSelectRectangle = true;
                    }
                    if (column >= columnStart && column <= columnEnd && row >= rowStart && row <= rowEnd)
                    {
                        if (bSelectRectangle)
                        {
                            double leftExt = 0;
                            double rightExt = 0;
                            double topExt = 0;
                            double bottomExt = 0;
                            // The extents are rebuilt here from the unclamped points, unlike the
                            // clamped left, right, top and bottom above.
                            if (current.X < this.absolutelyStartPointOfPanel.X)
                            { leftExt = current.X; rightExt = this.absolutelyStartPointOfPanel.X; }
                            else { leftExt = this.absolutelyStartPointOfPanel.X; rightExt = current.X; }

                            if (current.Y < this.absolutelyStartPointOfPanel.Y)
                            { topExt = current.Y; bottomExt = this.absolutelyStartPointOfPanel.Y; }
                            else { topExt = this.absolutelyStartPointOfPanel.Y; bottomExt = current.Y; }

                            double itemHeight = 0;
                            double itemWidth = 0;
                            if (selectBorder != null)
                            {
                                itemHeight = selectBorder.ActualHeight;
                                itemWidth = selectBorder.ActualWidth;
                            }

                            double rightItem = itemPt.X + itemWidth;
                            double bottomItem = itemPt.Y + itemHeight;

                            // An item is added when any of its four corners is inside the
                            // rectangle, when the rectangle spans it horizontally while it spans
                            // the rectangle vertically, when it spans the rectangle horizontally
                            // and they overlap vertically, or when the pointer is on it.
                            if (Inisde(itemPt.X, itemPt.Y, leftExt, rightExt, bottomExt, topExt) ||
                                Inisde(rightItem, itemPt.Y, leftExt, rightExt, bottomExt, topExt) ||
                                Inisde(itemPt.X, bottomItem, leftExt, rightExt, bottomExt, topExt) ||
                                Inisde(rightItem, bottomItem, leftExt, rightExt, bottomExt, topExt)
                                )
                            {
                                this.SelectedItems.Add(this.Items[nIdx - 1]);
                            }
                            else if (leftExt <= itemPt.X && rightExt >= rightItem)
                            {
                                if (itemPt.Y <= topExt && bottomItem >= bottomExt)
                                {
                                    this.SelectedItems.Add(this.Items[nIdx - 1]);
                                }
                            }
                            else if (itemPt.X <= leftExt && rightItem >= rightExt)
                            {
                                if (topExt <= bottomItem && bottomExt >= itemPt.Y)
                                {
                                    this.SelectedItems.Add(this.Items[nIdx - 1]);
                                }
                            }
                            else if (Inisde(current.X, current.Y, itemPt.X, rightItem, bottomItem, itemPt.Y))
                            {
                                this.SelectedItems.Add(this.Items[nIdx - 1]);
                            }
                        }
                        else
                        {
                            this.SelectedItems.Add(this.Items[nIdx - 1]);
                        }
                    }
                    else
                    {
                        // Items outside the row and column ranges are removed; items inside the
                        // ranges whose border does not overlap are left as they were.
                        this.SelectedItems.Remove(this.Items[nIdx - 1]);
                    }
                }
                return;
            }

            if (this.panelS != null)
            {
                double y = current.Y;

                if (this.dragAdorner == null)
                {
                    return;
                }
                // Below the viewport a half-row margin is added, and above it y is clamped to 0.
                // Example: itemHeight 20, offset 5, y 250 under a 200-high panel gives (250 +
                // 20*5.5)/20 = 18.
                double offSetMargin = 0;
                // The start point is stored in content coordinates, so the scroll offsets are
                // subtracted again to place the adorner in viewport coordinates.
                this.dragAdorner.UpdateLocation(new Point(this.absolutelyStartPointOfPanel.X - this.panelS.HorizontalOffset, this.absolutelyStartPointOfPanel.Y - (this.itemHeight * this.panelS.VerticalOffset)), current);


                if (y > this.panelS.ActualHeight)
                {
                    offSetMargin = 0.5;
                }
                if (y < 0)
                {
                    y = 0;
                }

                startIndex = (int)((y + (this.itemHeight * (this.panelS.VerticalOffset + offSetMargin))) / this.itemHeight);



                // Moves that stay on one row leave the selection as it is; only the adorner moved
                // above.
                if (startIndex == this.oldIndex)
                {
                    return;
                }

                this.oldIndex = startIndex;

                this.minIndex = this.minIndex > startIndex ? startIndex : this.minIndex;
                this.maxIndex = this.maxIndex < startIndex ? startIndex : this.maxIndex;

                if (this.SelectedItems == null)
                {
                    return;
                }

                // The loop covers every row reached so far, clamped to valid indices, adding rows
                // between the start row and the current row and removing the others.
                for (int nIdx = Math.Max(0, this.minIndex); nIdx <= Math.Min(this.maxIndex, this.Items.Count - 1); nIdx++)
                {
                    if (Math.Min(startIndex, this.startIndexOfSelection) <= nIdx && Math.Max(startIndex, this.startIndexOfSelection) >= nIdx)
                    {
                        this.SelectedItems.Add(this.Items[nIdx]);
                    }
                    else
                    {
                        this.SelectedItems.Remove(this.Items[nIdx]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns element's top-left in MainWindow's coordinates, or (0,0) when element is null or
        /// TransformToVisual throws, which happens when the two share no visual ancestor.
        /// </summary>
        public static Point AbsolutePosition(FrameworkElement MainWindow, FrameworkElement element)
        {
            if (element != null)
            {
                GeneralTransform gf;
                try
                {
                    gf = element.TransformToVisual(MainWindow);
                    return gf.Transform(new Point(0, 0));
                }
                catch (Exception)
                {
                    return new Point(0, 0);
                }
            }
            else
            {
                return new Point(0, 0);
            }
    }

    
    /// <summary>
    /// Point-in-rectangle test with inclusive edges; bottom is the larger Y because Y grows
    /// downward.
    /// </summary>
    private bool Inisde(double x, double y, double left, double right, double bottom, double top)
    {
        if (x >= left && x <= right && y <= bottom && y >= top)
        {
            return true;
        }
        return false;
    }

        /// <summary>
        /// The first move with the button down while tracking takes mouse capture, which starts the
        /// auto-scroll timer, and switches to Multiple selection mode for the drag;
        /// ClearSelectionArea switches back to Extended.
        /// </summary>
        private void ItemsPanel_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.LeftButton == MouseButtonState.Pressed && bStartTrackingSelection)
            {
                this.CaptureMouse();
                this.SelectionMode = SelectionMode.Multiple;

                Point cur;
                if (this.panelS != null)
                {
                    cur = e.GetPosition(this.panelS);
                }
                else
                {
                    cur = e.GetPosition(this.panelW);
                }

                CalcMultiSelectionArea(cur);
            }
        }

        /// <summary>
        /// Ends a drag: tracking off, adorner hidden and collapsed to a zero-size rectangle, and
        /// Extended mode restored. Does nothing while multi-selection is disabled.
        /// </summary>
        private void ClearSelectionArea()
        {
            if (this.IsMultiSelectionEnabled)
            {
                bStartTrackingSelection = false;
                if (this.dragAdorner != null)
                {
                    this.dragAdorner.Visibility = Visibility.Collapsed;
                    this.dragAdorner.UpdateLocation(new Point(0, 0), new Point(0, 0));
                }
                this.SelectionMode = SelectionMode.Extended;
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // Ends the drag when capture is lost without the release handler running.
            ClearSelectionArea();
        }

        private void ItemsPanel_PreviewMouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            // Releasing capture also raises LostMouseCapture, which clears the area too; running
            // ClearSelectionArea twice leaves the same state.
            this.ReleaseMouseCapture();

            ClearSelectionArea();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // The press handler casts containers to MultiSelectListViewItem to read IsSelected and
            // set IsDragable; with any other container type those casts give null.
            return new MultiSelectListViewItem();
        }

        /// <summary>
        /// Adorner whose only visual child is one Polygon drawn as a rectangle between two points.
        /// The polygon is not hit-testable, so mouse input goes through to the panel below.
        /// </summary>
        public class TrackingSelectionAdorner : Adorner
        {
            private readonly Polygon selectionRect;

            public TrackingSelectionAdorner(UIElement adornedElement, Brush backgroundBrush, Brush borderBrush, double opacity)
                : base(adornedElement)
            {
                this.selectionRect = new Polygon();
                this.selectionRect.Stroke = borderBrush;
                this.selectionRect.Fill = backgroundBrush;
                this.selectionRect.Opacity = opacity;
                this.selectionRect.IsHitTestVisible = false;
            }

            public Polygon GetSelectionAdorner()
            {
                return this.selectionRect;
            }

            public void UpdateLocation(Point startPointOfPanel, Point currentPointOfPanel)
            {
                // Corners are added in order, start, (start.X, current.Y), current, (current.X,
                // start.Y), so the outline closes correctly whatever direction the drag takes; the
                // layer update then redraws the adorner.
                this.selectionRect.Points.Clear();
                this.selectionRect.Points.Add(startPointOfPanel);
                this.selectionRect.Points.Add(new Point(startPointOfPanel.X, currentPointOfPanel.Y));
                this.selectionRect.Points.Add(currentPointOfPanel);
                this.selectionRect.Points.Add(new Point(currentPointOfPanel.X, startPointOfPanel.Y));
                AdornerLayer parent = this.Parent as AdornerLayer;
                if (parent != null)
                {
                    parent.Update(this.AdornedElement);
                }
            }

            protected override Size MeasureOverride(Size constraint)
            {
                // The adorner's size is the polygon's desired size under the given constraint.
                selectionRect.Measure(constraint);
                return this.selectionRect.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                selectionRect.Arrange(new Rect(finalSize));
                return finalSize;
            }

            protected override Visual GetVisualChild(int index)
            {
                // index is ignored because VisualChildrenCount is fixed at 1.
                return selectionRect;
            }

            protected override int VisualChildrenCount
            {
                get
                {
                    return 1;
                }
            }
        }
    }
}
