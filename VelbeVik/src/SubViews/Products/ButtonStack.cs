/*
 * Lays out the elements of an enumerable BindingContext as a grid of TButton instances under an
 * optional title. Each layout pass picks a column count and button width from the available width.
 * It then measures every button once into a stack of heights that pops in button order, and pops
 * the next row's heights for each row so a row is as tall as its tallest button. Rows wrap when
 * another button would pass the right edge. The placeholder subclass adds either an empty-state
 * message with a painted frame or a show-more button below the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class ButtonStack<TButton> : TileButtonBase2 where TButton : BaseStackButton, new()
    {
        protected readonly List<TButton> Buttons;

        public double? MinimumColumnWidth { get; set; }
        public double? MaximumColumnWidth { get; set; }
        public double FixedColumnWidth { get; set; }
        public double? FixedButtonHeight { get; set; }
        public int? FixedNumberOfColumns { get; set; }
        protected int Columns;

        private int _smallDeviceMaxColumns;
        private int _maxColumns;

        public bool HideIfEmpty = false;

        private double _buttonWidth;
        private double _buttonHeight;
        private Stack<double> _buttonsHeightCache;
        private DelegateCommand _selectedCommand;

        public ButtonStack()
        {
            Buttons = new List<TButton>();
            FixedColumnWidth = 150;

            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            IsTranslationEnabled = false;
        }
        
        protected override bool IsDrawable => false;

        public void SetBottomMargin(double bottomMargin)
        {
            Margin = new Thickness(Margin.Left, Margin.Top, Margin.Right, bottomMargin);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double left = Margin.Left;
            double x = left;
            double y = Margin.Top;

            var isButtonsEmpty = Buttons == null || Buttons.Count == 0;

            if (HideIfEmpty && isButtonsEmpty)
            {
                return Size.Zero;
            }

            if (!string.IsNullOrWhiteSpace(TitleLabel.Text))
            {
                Size measuredSize = TitleLabel.MeasureText(width, height);
                TitleLabel.Layout(GetBounds(x, y, measuredSize.Width, measuredSize.Height));
                y += Math.Ceiling(measuredSize.Height) + AppConstants.StandardSpace;
            }

            if (isButtonsEmpty)
            {
                return new Size(width, y);
            }

            SetColumnProperties(width);

            // Width left over after all columns and both margins; it is added only to each row's
            // first-column button. Example: width 700, margins of 10 each and four buttons 165
            // wide leave 700 - 660 - 20 = 20, which is then passed through CalculateEvenValue.
            var buttnPadding = CalculateEvenValue(width - Columns*_buttonWidth - Margin.Left - Margin.Right);

            if (!FixedButtonHeight.HasValue)
            {
                // Each button is measured at the column width and the full available height, and
                // results equal to that height are dropped. The sequence is reversed because the
                // Stack constructor pushes in order, so Pop returns the first button's height
                // first.
                _buttonsHeightCache = new Stack<double>(Buttons.Select(button =>
                    {
                        var request = button.Measure(_buttonWidth, height);
                        return request.Request.Height;
                    })
                    .Where(m => m != height)
                    .Reverse());
            }

            SetButtonHeight(width);

            int row = 1;
            foreach (var button in Buttons)
            {
                // Keeps the modulo below from dividing by zero when the column count came out as
                // 0.
                if (Columns == 0)
                {
                    Columns++;
                }
                // Position is one-based: with 3 columns, positions 1, 4 and 7 are first in their
                // row (remainder 1) and 3, 6 and 9 are last (remainder 0).
                var buttonLocation = Buttons.IndexOf(button) + 1;
                bool isFirstColumn = Columns == 1 || (buttonLocation%Columns == 1);
                var buttonPadding = _buttonWidth;
                if (isFirstColumn)
                {
                    buttonPadding += buttnPadding;
                }
                // Right-to-left draws the right border on first-column buttons. Left-to-right
                // draws it on the last button of each row or on the final button, which also
                // widens by half of one scaled unit.
                if (IsRightToLeft)
                {
                    button.DisplayRightBorder = isFirstColumn;
                }
                else
                {
                    var isLastColInTheRow = buttonLocation % Columns == 0 || Buttons.Count == buttonLocation;
                    button.DisplayRightBorder = isLastColInTheRow;
                    if (isLastColInTheRow)
                    {
                        buttonPadding += EmptyTileButton.ScaleDimension(1) / 2f;
                    }
                }

                button.DisplayTopBorder = (row == 1);
                var buttonX = CalculateEvenValue(x);
                var buttonY = CalculateEvenValue(y);

                if (_buttonHeight == 0)
                {
                    _buttonHeight = 100;
                }

                button.Layout(GetBounds(buttonX, buttonY, buttonPadding, _buttonHeight));

                x = buttonX + buttonPadding;
                // Wraps when one more standard-width button would pass the full width, then loads
                // the next row's height. Example: with width 400 and 200-wide buttons, after the
                // first button x = 200 and 400 > 400 is false; after the second, x is at least 400
                // and a new row starts.
                if (_buttonWidth + x > width)
                {
                    x = left;
                    y = buttonY + _buttonHeight;
                    row ++;
                    SetButtonHeight(width);
                }
            }

            // A partly filled last row has not yet added its height to y. If the last button
            // wrapped, x is back at the left margin and nothing is added.
            if (Math.Abs(x - Margin.Left) > 0.00001)
            {
                y += _buttonHeight;
            }

            return new Size(width, y + Margin.Bottom);
        }
        
        /// <summary>
        /// Sets the current row height: the fixed height when one is given, otherwise the largest
        /// of the next cached heights, popping one per button width that fits within width minus
        /// the right margin. Example: width 450, no right margin, 200-wide buttons: 0 + 200 and 200
        /// + 200 are below 450 but 400 + 200 is not, so two heights are popped. An empty cache
        /// leaves the height at 0, which layout replaces with 100.
        /// </summary>
        private void SetButtonHeight(double width)
        {
            if (FixedButtonHeight.HasValue)
            {
                _buttonHeight = CalculateEvenValue(FixedButtonHeight.Value);
                return;
            }
            _buttonHeight = 0;
            var rowWidth = 0d;
            while (rowWidth + _buttonWidth < width - Margin.Right && _buttonsHeightCache.Any())
            {
                rowWidth += _buttonWidth;
                _buttonHeight = CalculateEvenValue(Math.Max(_buttonHeight, _buttonsHeightCache.Pop()));
            }
        }

        /// <summary>
        /// Derives Columns and _buttonWidth from the inner width. A fixed column count wins.
        /// Otherwise a minimum or maximum bound replaces the width only when the computed width
        /// breaks it, checking the minimum first, and the columns are then recounted.
        /// </summary>
        private void SetColumnProperties(double width)
        {
            var columnWidth = width;
            var totalWidth = columnWidth - Margin.HorizontalThickness;

            _buttonWidth = CalcButtonWidth(totalWidth);

            if (FixedNumberOfColumns != null)
            {
                Columns = FixedNumberOfColumns.Value;
                _buttonWidth = CalculateEvenValue(totalWidth / FixedNumberOfColumns.Value);
                FixedColumnWidth = _buttonWidth;
            }
            else if (MinimumColumnWidth != null || MaximumColumnWidth != null)
            {
                if (MinimumColumnWidth != null && MinimumColumnWidth > _buttonWidth)
                {
                    _buttonWidth = CalculateEvenValue(MinimumColumnWidth.Value);
                    FixedColumnWidth = _buttonWidth;
                    // Example: an inner width of 680 and a 200 minimum give floor(3.4) = 3
                    // columns, unless LimitMaxColumns values are set, which then decide the count.
                    CalculateAndSetColumnsNumber(totalWidth);
                }
                else if (MaximumColumnWidth != null && MaximumColumnWidth < _buttonWidth)
                {
                    _buttonWidth = CalculateEvenValue(MaximumColumnWidth.Value);
                    FixedColumnWidth = _buttonWidth;
                    CalculateAndSetColumnsNumber(totalWidth);
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            UpdateButtons();
        }

        public virtual void UpdateButtons()
        {
            if (!(BindingContext is System.Collections.IEnumerable))
            {
                return;
            }
            ReloadButtons();
        }

        /// <summary>
        /// Old buttons leave Children first, then one TButton per element is created and bound;
        /// when a command is set, each button gets its element as the parameter. Layout is then
        /// invalidated so the grid is recomputed.
        /// </summary>
        private void ReloadButtons()
        {
            var list = BindingContext as System.Collections.IEnumerable;

            Cleanup();

            foreach (var element in list)
            {
                var button = new TButton();

                if (_selectedCommand != null)
                {
                    ShortcutsButtonItem item = element as ShortcutsButtonItem;
                    // Only on the command path, shortcut items whose title is longer than 9
                    // characters switch to the FSMenuSubItem font style.
                    if (item != null && item.Title.Length > 9)
                    {
                        button.FontStyle = FontStyleProvider.FSMenuSubItem;
                    }
                    button.CommandParameter = element;
                    button.Command = _selectedCommand;
                }
                button.BindingContext = element;
                Buttons.Add(button);
                Children.Add(button);
            }
            MakeDirty();
            InvalidateLayout();
        }

        /// <summary>
        /// A non-null value is pushed to every existing button with its BindingContext as the
        /// parameter; null leaves the existing buttons' commands unchanged.
        /// </summary>
        public DelegateCommand SelectedCommand
        {
            get
            {
                return _selectedCommand;
            }
            set
            {
                _selectedCommand = value;
                if (_selectedCommand != null)
                {
                    foreach (var button in Buttons)
                    {
                        button.Command = _selectedCommand;
                        button.CommandParameter = button.BindingContext;
                    }
                }
            }
        }

        protected virtual void Cleanup()
        {
            foreach (var button in Buttons)
            {
                Children.Remove(button);
            }
            Buttons.Clear();
        }

        /// <summary>
        /// Takes effect only when both values are above zero. The column count then comes from
        /// these, chosen by AppConstants.IsSmallScreen, regardless of width or button count.
        /// </summary>
        public void LimitMaxColumns(int smallDevice, int normalDevice)
        {
            _smallDeviceMaxColumns = smallDevice;
            _maxColumns = normalDevice;
        }

        protected double CalcButtonWidth(double width)
        {
            CalculateAndSetColumnsNumber(width);
            return CalculateEvenValue(width / Columns);
        }

        protected void CalculateAndSetColumnsNumber(double width)
        {
            if (_smallDeviceMaxColumns > 0 && _maxColumns > 0)
            {
                Columns = AppConstants.IsSmallScreen ? _smallDeviceMaxColumns : _maxColumns;
            }
            else
            {
                // Example: width 680 and FixedColumnWidth 150 give floor(4.53) = 4; with only 2
                // buttons the count drops to 2.
                Columns = (int)Math.Floor(width / FixedColumnWidth);
                if (Columns > Buttons.Count)
                {
                    Columns = Buttons.Count;
                }
            }
        }
    }

    public class ButtonStackWithPlaceholder<TButton> : ButtonStack<TButton> where TButton : BaseStackButton, new()
    {
        private readonly MoreElementsInfoView _moreElementsInfoView;
        private readonly GoToButton _showMoreButton;
        /// <summary>
        /// Height above the empty-state frame; layout records it and Draw reads it.
        /// </summary>
        private double _borderTop;

        public ButtonStackWithPlaceholder()
        {
            _moreElementsInfoView = new MoreElementsInfoView
            {
                IsVisible = false,
                Label = "Dashboard_EmptyFavoritesProducts".Localize(),
                Kind = TileButton2.TileButtonStyle.None,
            };
            Children.Insert(1, _moreElementsInfoView);

            _showMoreButton = new GoToButton
            {
                Text = "Show_More".Localize(),
                TextColor = Colors.GrayTextColor(),
                Icon = SvgImageProvider.ShowMoreIconSource
            };
            Children.Add(_showMoreButton);
        }

        protected override bool IsDrawable => true;

        public DelegateCommand ShowMoreCommand
        {
            get
            {
                return _showMoreButton.Command;
            }
            set
            {
                if(value != null) 
                _showMoreButton.Command = value;
            }
        }

        /// <summary>
        /// Paints only when there are no buttons. After clearing, the area from the scaled
        /// _borderTop down is filled with the border colour, and the RectBorder(1) rect inside it
        /// with the background colour.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            e.Surface.Canvas.Clear();
            
            if (Buttons != null && Buttons.Count > 0)
            {
                return;
            }

            var skRect = new SKRect(0, EmptyTileButton.ScaleDimension(_borderTop), e.Info.Width, e.Info.Height);
            var borderSKRect = skRect.RectBorder(1);

            e.Surface.Canvas.DrawRect(skRect, Colors.BorderColor().ToSKColor().ToPaint());
            e.Surface.Canvas.DrawRect(borderSKRect, Colors.ControlsBackgroundColor().ToSKColor().ToPaint());
        }

        /// <summary>
        /// Adds below the grid either the empty-state message when there are no buttons, or the
        /// show-more button when it has a command, each followed by StandardSpace. If there are
        /// buttons but no command, the show-more button is laid out at zero size.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var desiredHeight = (base.OnGoodLayout(width, height, shouldLayout, measureConstraint)).Height;

            if (Buttons == null || Buttons.Count == 0)
            {
                _moreElementsInfoView.IsVisible = true;
                _borderTop = desiredHeight;
                var moreInfoSize = _moreElementsInfoView.Measure(width, double.PositiveInfinity).Request;
                if (shouldLayout)
                {
                    _moreElementsInfoView.Layout(GetBounds(0, desiredHeight, moreInfoSize.Width, moreInfoSize.Height));
                }

                desiredHeight += moreInfoSize.Height + AppConstants.StandardSpace;
            }
            else
            {
                _moreElementsInfoView.IsVisible = false;
                if (_showMoreButton.Command != null)
                {
                    var goToButtonSize = _showMoreButton.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
                    if (shouldLayout)
                    {
                        _showMoreButton.Layout(GetBounds(0, desiredHeight, goToButtonSize.Width, goToButtonSize.Height));
                    }

                    desiredHeight += goToButtonSize.Height + AppConstants.StandardSpace;
                }
                else if (shouldLayout)
                {
                    _showMoreButton.Layout(GetBounds(0, desiredHeight, 0, 0));
                }
            }

            return new Size(width, desiredHeight);
        }
    }
}
