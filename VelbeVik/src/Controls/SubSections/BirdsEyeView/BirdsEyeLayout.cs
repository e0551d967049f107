/*
 * Shows a grid of category tiles with a details panel that slides open beneath the grid when a
 * tile is tapped. Binding a BirdsEyeViewModel creates one SectionButton per category and records
 * which category each button stands for. Every layout pass arranges the visible buttons in rows
 * and gives each one a command. That command first runs the view model's SelectCategoryCommand,
 * then opens, switches or closes the panel. The panel's open state lives in the current-row and
 * current-button fields, and two flags block layout and further taps while a show or hide
 * animation runs. After each animation, and whenever the enclosing PositionScrollView changes
 * size, the layout is redone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.BirdsEye;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.SubSections.BirdsEyeView
{
    public class BirdsEyeLayout : EmptyTileButton
    {
        /// <summary>
        /// Duration in milliseconds of the open and close animations.
        /// </summary>
        private const int AnimLength = 350;

        private static readonly double SectionButtonHeight = AppConstants.BirdsEyeTileSize;
        /// <summary>
        /// Maps each tile to its category. It is used to select the category and to fill the
        /// details panel, and its first key serves as the reference tile for the panel height.
        /// </summary>
        private readonly Dictionary<Layout, BevCategory> _buttonToCategoryMap = new Dictionary<Layout, BevCategory>();
        /// <summary>
        /// The details panel. It stays a child at all times and is collapsed to 1 unit high while
        /// closed.
        /// </summary>
        private readonly BirdsEyeDetailsScroller _detailControlScroll;
        
        /// <summary>
        /// Recomputed on every layout pass; 3 is only the value before the first pass.
        /// </summary>
        private int _columnsCount = 3;
        private int _columnWidth;
        private BirdsEyeViewModel _context;
        private SectionButton _detailControlCurrentButton;
        /// <summary>
        /// Row index of the tile whose panel is open, or -1 when the panel is closed.
        /// </summary>
        private int _detailControlCurrentRow = -1;
        /// <summary>
        /// True while a LayoutTo animation of the panel runs, so that layout passes leave the
        /// panel's bounds to the animation.
        /// </summary>
        private bool _detailControlExpanding;
        /// <summary>
        /// Tiles placed by the last layout pass, in order; ShowDetailControl opens the panel under
        /// the last of them.
        /// </summary>
        private View[] _displayedChildren;
        /// <summary>
        /// Set for the whole show or hide sequence. Meanwhile layout returns the current size and
        /// taps are ignored.
        /// </summary>
        private bool _isAnimating;
        private bool _onParentLayoutEventSet;

        public BirdsEyeLayout()
        {
            BackgroundColor = Colors.BackgroundColor();
            _detailControlScroll = new BirdsEyeDetailsScroller();
            Children.Add(_detailControlScroll);
        }

        /// <summary>
        /// Recomputed on every layout pass, so a value set from outside is overwritten.
        /// </summary>
        public Thickness OuterMargin { get; set; }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Needs a grandparent once a parent is set; see SetupOnParentLayoutEvents.
            SetupOnParentLayoutEvents();
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is BirdsEyeViewModel context))
                return;

            _context = context;
            var categories = context.Categories;
            SetupButtons(categories);
        }

        /// <summary>
        /// _columnWidth is set here, so after binding the column count follows the tile width
        /// instead of the fixed width thresholds.
        /// </summary>
        private void SetupButtons(IEnumerable<BevCategory> categories)
        {
            _columnWidth = AppConstants.BirdsEyeTileSize;
            var counter = 0;

            foreach (var category in categories)
            {
                var button = new SectionButton{ Text = category.Title };

                if (category.CategoryContentItem != null)
                {
                    button.Icon = SvgImageProvider.GetImageProxyByKey(category.CategoryContentItem);

                    // One content key gets a fixed icon in place of the one looked up by key.
                    if (category.CategoryContentItem.Key == "9AAC500004Z")
                    {
                        button.Icon = SvgImageProvider.IndustryEV;
                    }
                }
                else
                {
                    // Categories without a content item get an icon chosen by their position; the
                    // 11th category and later get none.
                    switch (counter)
                    {
                        case 0: button.Icon = SvgImageProvider.Bev0IconSource;
                            break;
                        case 1: button.Icon = SvgImageProvider.Bev1IconSource;
                            break;
                        case 2: button.Icon = SvgImageProvider.Bev2IconSource;
                            break;
                        case 3: button.Icon = SvgImageProvider.Bev3IconSource;
                            break;
                        case 4: button.Icon = SvgImageProvider.Bev4IconSource;
                            break;
                        case 5: button.Icon = SvgImageProvider.Bev5IconSource;
                            break;
                        case 6: button.Icon = SvgImageProvider.Bev6IconSource;
                            break;
                        case 7: button.Icon = SvgImageProvider.Bev7IconSource;
                            break;
                        case 8: button.Icon = SvgImageProvider.Bev8IconSource;
                            break;
                        case 9: button.Icon = SvgImageProvider.Bev9IconSource;
                            break;
                    }
                }

                Children.Add(button);
                _buttonToCategoryMap[button] = category;

                counter++;
            }
        }

        /// <summary>
        /// Lays tiles out row by row at an even column width and stacks the panel below the last
        /// row. Each row is buffered and positioned only once it is full, so every tile in a row
        /// gets the row's height. The partial final row is positioned after the loop.
        /// </summary>
        protected override Size OnGoodLayout(double outerWidth, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // While animating, report the current size so that a layout pass does not move the
            // panel or the tiles mid-animation.
            if (_isAnimating)
                return new Size(Width, Height);

            if (double.IsInfinity(outerWidth))
                throw new Exception("width is infinity in BirdsEyeLayout control");

            OuterMargin = AppConstants.IsCompact ? new Thickness(0, 0, 0, 0) : new Thickness(AppConstants.ContentMargin, AppConstants.ContentMargin, AppConstants.ContentMargin, 0);
            double adaptedWidth = outerWidth - OuterMargin.HorizontalThickness;
            // Compact mode drops all margins. Otherwise ContentMargin is applied on the left, top
            // and right, but not at the bottom.
            CalculateColumnsCount(adaptedWidth);

            var newY = OuterMargin.Top;

            var childrenSize = CalculateEvenValue(adaptedWidth / _columnsCount);

            var column = 0;
            var row = 0;
            var sectionButtonsInRow = new Collection<Tuple<SectionButton, Rectangle>>();

            double maxHeight = 0;
            var newChildren = new List<View>();

            // With the panel closed and idle, park it as a 1-unit-high strip at the top of the
            // grid.
            if (_detailControlCurrentRow < 0 && !_detailControlExpanding)
                _detailControlScroll.Layout(GetBounds(OuterMargin.Left, newY, adaptedWidth, 1));

            bool firstRow = true;

            foreach (var baseChild in Children)
            {
                // Only visible SectionButtons take part in the grid; the panel and any other child
                // are skipped.
                if (baseChild is BirdsEyeDetailsScroller || baseChild is BirdsEyeDetailsSection || !baseChild.IsVisible)
                    continue;

                if (!(baseChild is SectionButton child))
                    continue;

                if (column == 0)
                    sectionButtonsInRow.Clear();

                // The measured height is only used for the buffered rectangle; the final bounds
                // use SectionButtonHeight through maxHeight.
                var size = child.GoodMeasure(childrenSize, SectionButtonHeight, MeasureConstraint.Width);
                SetChildSelected(child);

                var left = OuterMargin.Left + column * childrenSize;
                var right = OuterMargin.Left + (column + 1) * childrenSize;
                var rect = new Rectangle(left, newY, (int)(right - left), size.Height);

                sectionButtonsInRow.Add(new Tuple<SectionButton, Rectangle>(child, rect));

                if (SectionButtonHeight > maxHeight)
                    maxHeight = SectionButtonHeight;

                // Each button gets its command only once, so the row index captured here stays
                // with it in later passes.
                AddSectionButtonCommand(child, row);

                // Only the first column draws a left border and only the first row a top border,
                // because every tile draws its own right and bottom lines.
                child.HasLeftBorder = column == 0;
                child.HasUpperBorder = firstRow;

                column++;

                // A full row: tiles above the last row lose their shadow, the row is placed at
                // maxHeight, and the next row begins.
                if (column >= _columnsCount)
                {
                    foreach (var section in sectionButtonsInRow)
                    {
                        section.Item1.HasShadow = false;
                        var rectangle = GetBounds(section.Item2.X, newY, section.Item2.Width, maxHeight);
                        section.Item1.Layout(rectangle);
                        newChildren.Add(section.Item1);
                    }

                    newY += maxHeight;
                    firstRow = false;
                    maxHeight = 0;
                    column = 0;
                    row++;
                }
            }

            // sectionButtonsInRow still holds the bottom row here, full or partial, so only the
            // bottom tiles get a shadow.
            foreach (var section in sectionButtonsInRow)
                section.Item1.HasShadow = true;

            // Places a partial last row. After a full last row, column is back at 0 while the list
            // still holds that row, so it is not placed twice. For example, with 3 columns, 7
            // tiles leave column at 1 with a 1-item list, while 6 tiles leave column at 0 with a
            // 3-item list.
            if (sectionButtonsInRow.Count > 0 && sectionButtonsInRow.Count == column)
            {
                for (var counter = 0; counter < sectionButtonsInRow.Count; counter++)
                {
                    var section = sectionButtonsInRow[counter];

                    // If the open tile sits in this partial row, its row index is refreshed to
                    // this row.
                    if (_detailControlCurrentRow >= 0 && section.Item1 == _detailControlCurrentButton)
                        _detailControlCurrentRow = row;

                    if (counter == 0)
                        section.Item1.HasLeftBorder = true;

                    section.Item1.HasShadow = true;
                    var rectangle = GetBounds((int)section.Item2.X, newY, (int)section.Item2.Width, maxHeight);
                    section.Item1.Layout(rectangle);
                    newChildren.Add(section.Item1);
                }

                newY += maxHeight;
            }

            // An open panel is placed after the last row at the computed height, unless an
            // animation currently owns its bounds. Its height extends the returned size.
            if (_detailControlCurrentRow >= 0)
            {
                if (!_detailControlExpanding)
                    _detailControlScroll.Layout(GetBounds(0 + OuterMargin.Left, newY, adaptedWidth, CalculateDetailControlSize(adaptedWidth)));

                newY += _detailControlScroll.Height;

                foreach (var section in sectionButtonsInRow)
                {
                    section.Item1.HasShadow = true;
                }
            }

            newY += OuterMargin.Bottom;
            _displayedChildren = newChildren.ToArray();

            return new Size(outerWidth, newY);
        }

        /// <summary>
        /// Skips null buttons and buttons that already have a command. The command selects the
        /// category in the view model before the panel reacts.
        /// </summary>
        private void AddSectionButtonCommand(SectionButton sectionButtonChild, int rowNumber)
        {
            if (sectionButtonChild == null || sectionButtonChild.Command != null)
            {
                return;
            }

            var row = rowNumber;

            sectionButtonChild.Command = new DelegateCommand(async () =>
            {
                _context.SelectCategoryCommand.Execute(_buttonToCategoryMap[sectionButtonChild]);
                await OnCellButtonClicked(sectionButtonChild, row);
            });
        }

        private void SetChildSelected(SectionButton child)
        {
            child.IsSelected = child == _detailControlCurrentButton;
        }
        
        /// <summary>
        /// With a known tile width, the count is the width divided by the tile width, at least 1: a
        /// width of 1000 with a tile width of 300 gives 3. Without a tile width, fixed thresholds
        /// give 3 above 700, 2 above 400, and 1 otherwise.
        /// </summary>
        private void CalculateColumnsCount(double width)
        {
            if (_columnWidth != 0)
            {
                _columnsCount = Convert.ToInt32(Math.Truncate(width / _columnWidth));

                if (_columnsCount < 1)
                {
                    _columnsCount = 1;
                }
            }
            else
            {
                if (width > 700)
                {
                    _columnsCount = 3;
                }
                else if (width > 400)
                {
                    _columnsCount = 2;
                }
                else
                {
                    _columnsCount = 1;
                }
            }
        }
        
        /// <summary>
        /// There are four cases. A closed panel opens for this tile, and the open tile tapped again
        /// closes it. Any other tile, in the same row or another, closes the panel and reopens it
        /// with its own category. Hide clears the current row and tile, and Show sets them to the
        /// tapped tile again.
        /// </summary>
        private async Task OnCellButtonClicked(SectionButton clickedButton, int rowNumber)
        {
            if (_isAnimating)
                return;

            if (_detailControlCurrentRow < 0)
            {
                _detailControlScroll.DetailsSection.PrepareData(_buttonToCategoryMap[clickedButton]);
                await ShowDetailControl(clickedButton, rowNumber);
                // Refresh and ForceLayout after the animation so that the details content is laid
                // out at the panel's final size.
                _detailControlScroll.DetailsSection.Refresh();
                _detailControlScroll.DetailsSection.ForceLayout();
            }
            else if (_detailControlCurrentRow == rowNumber && clickedButton == _detailControlCurrentButton)
            {
                await HideDetailControl(clickedButton);
            }
            else if (_detailControlCurrentRow == rowNumber)
            {
                _detailControlCurrentButton.IsSelected = false;
                _detailControlCurrentRow = rowNumber;
                _detailControlCurrentButton = clickedButton;
                clickedButton.IsSelected = true;
                await HideDetailControl(clickedButton);
                _detailControlScroll.DetailsSection.PrepareData(_buttonToCategoryMap[clickedButton]);
                await ShowDetailControl(clickedButton, rowNumber);
                _detailControlScroll.DetailsSection.Refresh();
            }
            else
            {
                _detailControlCurrentButton.IsSelected = false;
                clickedButton.IsSelected = true;
                await HideDetailControl(clickedButton);
                _detailControlScroll.DetailsSection.PrepareData(_buttonToCategoryMap[clickedButton]);
                await ShowDetailControl(clickedButton, rowNumber);
                _detailControlScroll.DetailsSection.Refresh();
            }
        }

        /// <summary>
        /// Shrinks the panel to 1 unit high in place, then resets the open state and makes the
        /// parent re-layout so that the grid gives back the panel's height.
        /// </summary>
        private async Task HideDetailControl(SectionButton clickedButton)
        {
            _isAnimating = true;
            clickedButton.IsSelected = false;
            _detailControlExpanding = true;
            // The continuation clears the expanding flag when the animation task completes, and
            // the await then waits for that continuation.
            await ViewExtensions.LayoutTo(_detailControlScroll, GetBounds(_detailControlScroll.X, _detailControlScroll.Y, _detailControlScroll.Width, 1), AnimLength, Easing.CubicInOut).ContinueWith(t => _detailControlExpanding = false);
            _detailControlCurrentRow = -1;
            _detailControlCurrentButton = null;
            _isAnimating = false;

            if (Parent is BasicDynamicLayout parent)
            {
                parent.MakeDirty();
                parent.ForceLayout();
            }
        }

        private double GetContainerHeight()
        {
            // Height of the grandparent, the same view that SetupOnParentLayoutEvents treats as a
            // PositionScrollView.
            return ((View)Parent.Parent).Height;
        }

        /// <summary>
        /// Android uses the panel content's own height. Other platforms fill the container minus
        /// one tile and a third of a tile, so a 900-high container with 150-high tiles gives 700.
        /// The result is never below 50. At least one tile is needed, because First throws on an
        /// empty map.
        /// </summary>
        private double CalculateDetailControlSize(double width)
        {
            var button = _buttonToCategoryMap.Keys.First();
            var wholeHeight = GetContainerHeight();

            return Math.Max(50, Device.RuntimePlatform == Device.Android ? _detailControlScroll.ContentHeight(width) : wholeHeight - button.Height - button.Height / 3.0);
        }

        /// <summary>
        /// Selects the tapped tile, then animates the panel to full height directly below the last
        /// placed tile, or at y 0 when no tile was placed. The parent re-layout afterwards lets the
        /// grid account for the open panel.
        /// </summary>
        private async Task ShowDetailControl(SectionButton clickedButton, int rowNumber)
        {
            _isAnimating = true;

            var panelHeight = CalculateDetailControlSize(Width);

            if (_detailControlCurrentButton != null)
            {
                _detailControlCurrentButton.IsSelected = false;
            }

            _detailControlCurrentRow = rowNumber;
            _detailControlCurrentButton = clickedButton;
            clickedButton.IsSelected = true;

            var lastChild = _displayedChildren.LastOrDefault();
            var rect = GetBounds(OuterMargin.Left, lastChild != null ? lastChild.Y + lastChild.Height : 0, Width - OuterMargin.HorizontalThickness, panelHeight);
            _detailControlExpanding = true;
            await LayoutHelper.LayoutTo(_detailControlScroll, rect, AnimLength, Easing.CubicInOut).ContinueWith(t => { _detailControlExpanding = false; });

            _isAnimating = false;
            if (Parent is BasicDynamicLayout parent)
            {
                parent.MakeDirty();
                parent.ForceLayout();
            }
        }

        /// <summary>
        /// Subscribes at most once to size changes of the grandparent, which must be a
        /// PositionScrollView; the cast throws otherwise.
        /// </summary>
        private void SetupOnParentLayoutEvents()
        {
            try
            {
                if (!_onParentLayoutEventSet)
                {
                    ((PositionScrollView)Parent.Parent).SizeChanged += OnParentSizeChanged;
                    _onParentLayoutEventSet = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Re-lays out after a container resize, which can change the column count and the panel
        /// height; nothing happens once the control is detached.
        /// </summary>
        private void OnParentSizeChanged(object sender, EventArgs arg)
        {
            if (Parent?.Parent != null)
            {
                MakeDirty();
                this.InvalidateLayout();
                ForceLayout();
            }
        }
    }

}
