/*
 * Shows the bound view model's pages as square tiles in a vertically scrolling grid below a
 * progress header, and lets the user reorder them by dragging. Binding wires view-model events so
 * that progress and processing state drive the header, and the first page load builds the tiles.
 * LayoutChildren derives the column count and tile size and places tiles row by row. Scroll and
 * size changes then set each page's Attached flag by whether its tile overlaps the viewport.
 * Reordering keeps _list, ItemsSource and the layout's children in the same order and renumbers
 * selected pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Headers;
using VelbeVik.Controls.PdfEditor;
using VelbeVik.Services;
using VelbeVik.Services.Language;
using VelbeVik.Services.Pdf;
using VelbeVik.Services.TaskManager;
using VelbeVik.SubViews.Base;
using Xamarin.Forms;
using SkiaSharp;

namespace VelbeVik.SubViews.PdfEditor
{
    /// <summary>
    /// Pdf page selector.
    /// </summary>
    public class PdfPageSelector : BindableContextBaseCustom<PdfPageSelectorViewModel>
    {
        /// <summary>
        /// Minimum tile edge and margin per column; compact mode uses the smaller pair, as
        /// CalcColumns and LayoutChildren show.
        /// </summary>
        public const int MinimalTileSize = 150;
        public const int MinimalMargin = 50;
        public const int CompactModeMinimalTileSize = 120;
        public const int CompactModeMinimalMargin = 25;
        readonly double _previousHeight = -1;
        readonly double _previousWidth = -1;
        /// <summary>
        /// Set when a tile reports a drop on itself and cleared when a drag starts, so
        /// DragDropCompleted only acts on a target from the current drag.
        /// </summary>
        PdfPageTile _dropTarget;

        PdfSelectorHeader _header;
        /// <summary>
        /// Index i here, in ItemsSource and in _pagesLayout.Children must refer to the same page,
        /// because MoveTile moves by index in all three.
        /// </summary>
        List<PdfPageTile> _list;
        FullLayout _mainLayout;
        SimpleAbsolute _pagesLayout;
        PositionScrollView _scroller;
        int _tileSize;
        /// <summary>
        /// How many tiles fit in one screen height, capped at the child count; the attachment pass
        /// uses it before tiles have real positions.
        /// </summary>
        int _visibleTiles;

        public override IEnumerable<string> Path
        {
            get { return new[] { "EditDocument_Title".Localize() }; }
        }

        public IList<PdfPage> ItemsSource { get; private set; }

        protected override void OnBindingChanged(PdfPageSelectorViewModel context)
        {
            ItemsSource = context.Pages;

            // Progress is read when the posted action runs, so the header shows the latest value
            // rather than the value at the time of the event.
            context.ProgressChanged += (sender, args) => Device.BeginInvokeOnMainThread(() => _header.Progress = context.Progress);
            context.UpdateTileNumbers += (sender, args) => UpdateTileNumbers();
            context.ProcessingStateChanged += ProcessingStateChanged;
            context.PagesLoaded += PagesLoadedHandler;

            // Pages that already exist are built now; otherwise the tiles wait for PagesLoaded.
            if (context.Pages.Any())
            {
                ItemsSource = context.Pages;
                CreateItems();
            }
        }

        private void ProcessingStateChanged(object sender, bool isProcessing)
        {
            if (isProcessing)
            {
                _header.ResumeAnimation();
            }
            else
            {
                _header.StopAnimation();
            }
        }

        void PagesLoadedHandler(object sender, IList<PdfPage> pages)
        {
            ItemsSource = pages;
            CreateItems();

            // The handler unsubscribes itself, so only the first PagesLoaded from a view model
            // builds tiles.
            if (sender is PdfPageSelectorViewModel)
            {
                var viewModel = (PdfPageSelectorViewModel) sender;
                viewModel.PagesLoaded -= PagesLoadedHandler;
            }
        }

        /// <summary>
        /// The header sits above the scroller; _list must exist before CreateItems appends tiles to
        /// it.
        /// </summary>
        protected override void Prefill()
        {
            _list = new List<PdfPageTile>();
            _mainLayout = new FullLayout();
            _header = new PdfSelectorHeader();
            _mainLayout.Children.Add(_header);
            _scroller = BuildScroller();

            _mainLayout.Children.Add(_scroller);
            Content = _mainLayout;
        }

        PositionScrollView BuildScroller()
        {
            // An empty placeholder until BuildPagesLayout swaps in the populated layout.
            _pagesLayout = new SimpleAbsolute
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var scroller = new PositionScrollView
            {
                BackgroundColor = Colors.PdfPageSelectorBackgroundColor(),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = ScrollOrientation.Vertical,
                Content = _pagesLayout,
            };

            scroller.ScrollPositionChanged += ScrollerOnScrollPositionChanged;

            return scroller;
        }

        public void UpdatePos(Guid guid, int x, int y)
        {
            // An unknown guid is ignored.
            var tile = _list.FirstOrDefault(e => e.PageGuid == guid);
            if (tile != null)
            {
                UpdatePos(tile, x, y);
            }
        }

        public void UpdatePos(PdfPageTile tile, int x, int y)
        {
            // The drop point is turned into the tile it lands in front of; null means past the
            // last tile, so the tile goes to the end.
            var nextTile = FindTileAfterPosition(x, y);
            if (nextTile == null)
            {
                MoveTileToLastIndex(_list.FindIndex(t => t == tile));
                InvalidateLayout();
                return;
            }

            var idxTo = _list.FindIndex(t => t == nextTile);
            var idxFrom = _list.FindIndex(t => t == tile);
            // Moving forward, removing the tile first shifts later indices down by one. For
            // example, with A B C D and A dropped before D, idxTo drops from 3 to 2, and the
            // result is B C A D.
            if (idxFrom < idxTo)
            {
                idxTo--;
            }

            // A drop just before or just after itself leaves the order unchanged, so the tile is
            // only sent back to its slot.
            if (idxFrom == idxTo)
            {
                RestoreTileToBasePosition(tile);
            }
            else
            {
                MoveTileAndLayout(idxFrom, idxTo);
            }
        }

        private void MoveTileToLastIndex(int idxFrom)
        {
            MoveTileAndLayout(idxFrom, _list.IndexOf(_list.LastOrDefault()));
        }

        /// <summary>
        /// Numbers follow ItemsSource order, so they are refreshed after every move, before the
        /// grid is reflowed.
        /// </summary>
        private void MoveTileAndLayout(int idxFrom, int idxTo)
        {
            MoveTile(idxFrom, idxTo);
            UpdateTileNumbers();
            InvalidateLayout();
        }

        private void MoveTile(int idxFrom, int idxTo)
        {
            if (_pagesLayout == null)
            {
                return;
            }

            var movedTile = _list[idxFrom];
            _list.Remove(movedTile);
            _list.Insert(idxTo, movedTile);

            // ItemsSource is the list handed over by the view model, so this reorders that list as
            // well.
            var movedPage = ItemsSource[idxFrom];
            ItemsSource.Remove(movedPage);
            ItemsSource.Insert(idxTo, movedPage);

            // The child at idxFrom is assumed to be movedTile, since the parallel order is what
            // lets the tile itself be inserted.
            var movedChild = _pagesLayout.Children[idxFrom];
            _pagesLayout.Children.Remove(movedChild);
            _pagesLayout.Children.Insert(idxTo, movedTile);
        }

        private void RestoreTileToBasePosition(PdfPageTile tile)
        {
            var matches = _list.Where(gridTile => gridTile == tile);
            foreach (var gridTile in matches)
            {
                gridTile.RaiseRestorePosition();
            }
        }

        private PdfPageTile FindTileAfterPosition(int x, int y)
        {
            // The row is the set of tiles whose vertical span contains y. The drop goes before the
            // first of them whose horizontal midpoint lies right of x. With 200-wide tiles at x 0,
            // 200 and 400, x = 250 picks the tile at 200, whose midpoint is 300.
            var currentRowTiles = _list.Where(tile => y >= tile.Y && y < tile.Y + tile.Height).ToList();
            var retval = currentRowTiles.FirstOrDefault(tile => x < tile.X + tile.Width / 2.0);
            if (retval != null)
            {
                return retval;
            }

            return ContinueFindTileInNextRow(currentRowTiles.LastOrDefault(), x, y);
        }

        private PdfPageTile ContinueFindTileInNextRow(PdfPageTile lastTileInRow, int x, int y)
        {
            // Past the midpoint of the row's last tile, the drop goes before the next tile in
            // order, which starts the next row; after the very last tile it returns null, meaning
            // the end.
            if (lastTileInRow != null && x > lastTileInRow.X + lastTileInRow.Width / 2.0)
            {
                var idx = _list.IndexOf(lastTileInRow) + 1;
                if (idx >= _list.Count)
                {
                    return null;
                }

                return _list[idx];
            }

            // With no row hit, a point at or above the top puts the tile first, and anything else
            // puts it last.
            return y <= 0 ? _list.FirstOrDefault() : null;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Both bounds stay at -1, so this recomputes attachment whenever either size is above
            // -1.
            if (width > _previousWidth || height > _previousHeight)
            {
                ScrollerOnScrollPositionChanged(this, _scroller.ScrollPosition);
            }

            base.OnSizeAllocated(width, height);
        }

        private void ScrollerOnScrollPositionChanged(object sender, int scrollPosition)
        {
            var initialStart = true;
            if (_pagesLayout.Children.Count > 1)
            {
                // Before layout every child sits at X 0, so only the first _visibleTiles pages are
                // checked. Once the second tile sits right of X 0, all pages are. With fewer than
                // two children the first mode stays.
                initialStart = _pagesLayout.Children[1].X <= 0;
            }

            // Attachment is computed on the main thread, where the layout and pages are changed.
            Device.BeginInvokeOnMainThread(() => InitAndReuseTiles(scrollPosition, initialStart ? _visibleTiles : ItemsSource.Count));
        }

        private void InitAndReuseTiles(int scrollPosition, int count)
        {
            // A page is attached when its tile's span overlaps the viewport. For example, with
            // scroll 1000, height 800 and tile 200, a tile at y 850 is attached (1050 ≥ 1000) and
            // one at y 1900 is not (1900 > 1800).
            var scrollerBottomEdge = _scroller.Height + scrollPosition;
            for (var i = 0; i < count; i++)
            {
                var item = _pagesLayout.Children[i];
                var yPosition = item.Bounds.Y;
                var page = ItemsSource[i];
                if (ReferenceEquals(page, null))
                {
                    continue;
                }

                if (yPosition + _tileSize < scrollPosition ||
                    yPosition > scrollerBottomEdge)
                {
                    page.Attached = false;
                }
                else
                {
                    page.Attached = true;
                }
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Grid math uses the width inside the safe area; the full width is given back to the
            // main layout below.
            width -= SafeArea.HorizontalMargins;
            var minMargin = AppConstants.IsCompact ? CompactModeMinimalMargin : MinimalMargin;
            var columns = CalcColumns(width, minMargin);
            var rows = (int) Math.Ceiling((double) _pagesLayout.Children.Count / columns);
            // With width 1000 and non-compact mode there are 5 columns, and the tile is 200 - 50/5
            // = 190 (integer division). So the row takes 950, leaving one margin spare. With 12
            // tiles there are 3 rows, and the height request is 3·190 + 50 = 620.
            _tileSize = (int) (width / columns) - minMargin / columns;
            _visibleTiles = (int) Math.Min(columns * Math.Floor(height / _tileSize), _pagesLayout.Children.Count);
            var requestedHeight = rows * _tileSize + minMargin;
            _pagesLayout.HeightRequest = requestedHeight;

            LayoutTiles(rows, columns);

            _mainLayout.Layout(new Rectangle(x, y, width + SafeArea.HorizontalMargins, height));
        }

        private static int CalcColumns(double width, double minMargin)
        {
            var minTileSize = (AppConstants.IsCompact) ? CompactModeMinimalTileSize : MinimalTileSize;
            // Each column needs a minimum tile plus a margin, and there is at least one column
            // even when the width is too narrow.
            return Math.Max(1, (int) Math.Floor(width / (minTileSize + minMargin)));
        }

        private void LayoutTiles(int rows, int columns)
        {
            if (_pagesLayout.Children.Count <= 0)
            {
                return;
            }

            UpdateTilesLocation(rows, columns);
        }

        private void UpdateTilesLocation(int rows, int columns)
        {
            var count = _pagesLayout.Children.Count;

            double y = 0;
            for (int i = 0; i < rows; i++)
            {
                var x = SafeArea.Left;
                for (int j = 0; j < columns; j++)
                {
                    // Tiles are placed row-major and touch each other with no gap; the last row
                    // may be partial.
                    var pos = i * columns + j;
                    if (pos < count)
                    {
                        _pagesLayout.Children[pos].Layout(new Rectangle(x, y, _tileSize, _tileSize));
                    }

                    x += _tileSize;
                }

                y += _tileSize;
            }
        }

        public void CreateItems()
        {
            if (ItemsSource.Count == 0)
            {
                return;
            }

            BuildPagesLayout();
        }

        private void BuildPagesLayout()
        {
            // The tiles are built into a fresh layout and swapped in on the main thread. Until
            // then, _pagesLayout is still the previous layout.
            var tmpLayout = new SimpleAbsolute
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            foreach (var page in ItemsSource)
            {
                var tile = new PdfPageTile
                {
                    BindingContext = page,
                    MainView = this
                };

                tile.TileDragStarted += OnTileDragStarted;
                tile.TileDragCompleted += OnTileDragCompleted;
                tile.TileDropped += OnTileDropped;
                // Tiles are appended, so _list grows with every build.
                _list.Add(tile);
                tmpLayout.Children.Add(tile);
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                _pagesLayout = tmpLayout;
                _scroller.Content = _pagesLayout;
                ForceLayout();
                // Attachment is recomputed only after the forced layout has given the tiles real
                // positions.
                ScrollerOnScrollPositionChanged(this, _scroller.ScrollPosition);
            });
            UpdateTileNumbers();
        }

        void OnTileDragStarted(object sender, EventArgs e)
        {
            _dropTarget = null;
        }

        void OnTileDragCompleted(object sender, EventArgs e)
        {
            DragDropCompleted(sender as PdfPageTile);
        }

        void OnTileDropped(object sender, EventArgs e)
        {
            _dropTarget = sender as PdfPageTile;
        }

        void DragDropCompleted(PdfPageTile sourceTile)
        {
            if (ReferenceEquals(_dropTarget, null) || ReferenceEquals(sourceTile, null))
            {
                return;
            }

            var idxFrom = _list.IndexOf(sourceTile);
            var idxTo = _list.IndexOf(_dropTarget);
            if (idxFrom == -1 || idxTo == -1)
            {
                return;
            }

            // No index shift here, so the source takes the target's slot. For example, with A B C
            // D, dragging A onto C gives B C A D, and dragging D onto B gives A D B C.
            MoveTileAndLayout(idxFrom, idxTo);
        }

        /// <summary>
        /// Selected pages are numbered from 1 in list order and unselected pages get 0; selected,
        /// unselected, selected gives 1, 0, 2.
        /// </summary>
        public void UpdateTileNumbers()
        {
            var idx = 0;
            foreach (var page in ItemsSource)
            {
                if (page.Selected)
                {
                    page.PageNumberForDisplay = ++idx;
                }
                else
                {
                    page.PageNumberForDisplay = 0;
                }
            }
        }
    }
}
