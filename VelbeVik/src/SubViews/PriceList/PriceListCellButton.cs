/*
 * Renders one price-list row as a tappable cell that holds two copies of every product field. One
 * copy is laid out as a single bordered row of seven columns for wide screens. The other is
 * stacked in a compact three-column grid with an arrow button for small screens. The constructor
 * builds both label sets and both grids, adds them to the cell and fills only the grid for the
 * current screen size. OnBindingContextChanged copies a PriceListViewItem's fields into both label
 * sets and wires taps to the item's ShowCommand. OnGoodLayout watches AppConstants.IsSmallScreen,
 * swaps grids through SmalScreenChanged when it changes, and sizes only the active grid.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.PriceList
{
    /// <summary>
    /// A simple button with a context and a button inside ( the second one means a secondary action )
    /// </summary>
    public class PriceListCellButton : TileButtonBase2
    {
        // Constructors
        #region Constructors

        protected readonly ExtendedLabel ProductCode;
        /// <summary>
        /// The wide labels are placed in _wideGrid by ConstructWideGrid; their Small* counterparts
        /// below are placed in _smallGrid, so the two grids never share a label view.
        /// </summary>
        protected readonly ExtendedLabel Description;
        protected readonly ExtendedLabel ProductGroup;
        protected readonly ExtendedLabel ProductType;
        protected readonly ExtendedLabel ProductRange;
        protected readonly ExtendedLabel Price;
        protected readonly ExtendedLabel DiscountCode;
        /// <summary>
        /// Each Small* label mirrors one wide label and receives the same text in
        /// OnBindingContextChanged, so either layout shows current data after a screen-size switch.
        /// </summary>
        protected readonly ExtendedLabel SmallProductCode;
        protected readonly ExtendedLabel SmallDescription;
        protected readonly ExtendedLabel SmallProductGroup;
        protected readonly ExtendedLabel SmallProductType;
        protected readonly ExtendedLabel SmallProductRange;
        protected readonly ExtendedLabel SmallPrice;
        protected readonly ExtendedLabel SmallDiscountCode;

        /// <summary>
        /// Arrow button placed only in the small grid, spanning its four content rows; it runs the
        /// same ShowCommand, with the same parameter, as a tap on the whole cell.
        /// </summary>
        readonly IconButton _rightButton;
        /// <summary>
        /// Star weights for the seven wide-grid content columns; 15+15+15+15+20+8+12 = 100, so each
        /// acts as a percentage of the width left after the eight 1-unit separator columns.
        /// </summary>
        protected readonly int ProductCodeWidthPercentage;
        protected readonly int DescriptionWidthPercentage;
        protected readonly int ProductGroupWidthPercentage;
        protected readonly int ProductRangeWidthPercentage;
        protected readonly int ProductTypeWidthPercentage;
        protected readonly int PriceWidthPercentage;
        protected readonly int DiscountCodeWidthPercentage;


        /// <summary>
        /// Height of the wide grid's content row, and also the height OnGoodLayout reports for the
        /// whole cell in wide mode.
        /// </summary>
        readonly int RowHeight;

        // Grids
        Grid _smallGrid;
        /// <summary>
        /// Both grids are added to Children in the constructor; OnGoodLayout lays the inactive one
        /// out with all-zero bounds, and SmalScreenChanged also removes it from Children after a
        /// switch.
        /// </summary>
        Grid _wideGrid;
        /// <summary>
        /// Screen-size flag seen at construction or at the last layout pass; OnGoodLayout compares
        /// the current AppConstants.IsSmallScreen against it to detect a switch.
        /// </summary>
        bool _previousSmallScreen;

        /// <summary>
        /// Default constructor
        /// </summary>
        public PriceListCellButton()
        {
            // The weights must be assigned before _wideGrid is built, because its column
            // definitions read them.
            ProductCodeWidthPercentage = 15;
            DescriptionWidthPercentage = 15;
            ProductGroupWidthPercentage = 15;
            ProductRangeWidthPercentage = 15;
            ProductTypeWidthPercentage = 20;
            PriceWidthPercentage = 8;
            DiscountCodeWidthPercentage = 12;

            // Likewise read by _wideGrid's content row definition further down, so it has to be
            // set first.
            RowHeight = 50;
            // Seeded with the current value so the first layout pass does not treat construction
            // as a switch; the constructor already fills the matching grid.
            _previousSmallScreen = AppConstants.IsSmallScreen;
            
            // Runs before any of the labels, the button or the grids below exist.
            ClearAllViews();

            // ProductCode is the only wide label with an underline, and its text later becomes the
            // command parameter for both the cell tap and the arrow button.
            ProductCode = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                TextDecorations = TextDecorations.Underline,
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Description is the one wide label in bold; it still clips across multiple lines
            // within its 15-weight column.
            Description = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandardBold,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            ProductGroup = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };

            ProductType = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };

            ProductRange = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Price = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            DiscountCode = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // SMALL SCREEEN

            SmallProductCode = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                TextDecorations = TextDecorations.Underline,
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Unlike the other labels this one clips to a single line; in the small grid it shares
            // row 1 with the product code.
            SmallDescription = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandardBold,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.SingleLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            SmallProductGroup = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };

            SmallProductType = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };


            SmallProductRange = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            SmallPrice = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            SmallDiscountCode = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // Fixed 20 by 20 size with a transparent background, so only the arrow icon shows
            // inside its 20-weight column.
            _rightButton = new IconButton
            {
                Icon = SvgImageProvider.RightArrowIcon,
                BackgroundColor = Color.Transparent,
                HeightRequest = 20,
                WidthRequest = 20,
            };

            // Six rows: 1-unit rows at top and bottom frame four equal star rows separated by 10
            // units of spacing. Columns split 40:40:20, so on a 300-wide cell they come to 120,
            // 120 and 60, the last one holding the arrow.
            _smallGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 10,
                RowDefinitions =
                {
                    new RowDefinition {Height=1},
                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height=1}
                },
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(40, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(40, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(20, GridUnitType.Star)}
                    
                }
            };

            // Fifteen columns alternate 1-unit separators (even indexes 0 to 14) with the seven
            // weighted content columns (odd indexes 1 to 13, numbered in the comments below). Rows
            // are a 1-unit top border, the RowHeight content row and a 1-unit bottom border. On a
            // 408-wide cell the separators take 8 and the remaining 400 split by weight, so
            // ProductType gets 80 and Price 32.
            _wideGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition {Height=1},
                    new RowDefinition{Height = RowHeight},
                    new RowDefinition{Height=1}
                },
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Absolute)},
                    //1
                    new ColumnDefinition {Width = new GridLength(ProductCodeWidthPercentage, GridUnitType.Star)},
                    //2
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Absolute)},
                    //3
                    new ColumnDefinition {Width = new GridLength(DescriptionWidthPercentage, GridUnitType.Star)},
                    //4
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Absolute)},
                    //5
                    new ColumnDefinition {Width = new GridLength(ProductGroupWidthPercentage, GridUnitType.Star)},
                    //6
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Absolute)},
                    //7
                    new ColumnDefinition {Width = new GridLength(ProductRangeWidthPercentage, GridUnitType.Star)},
                    //8
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Absolute)},
                    //9
                    new ColumnDefinition {Width = new GridLength(ProductTypeWidthPercentage, GridUnitType.Star)},
                    //10
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Absolute)},
                    //11
                    new ColumnDefinition {Width = new GridLength(PriceWidthPercentage, GridUnitType.Star)},
                    //12
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Absolute)},
                    //13
                    new ColumnDefinition {Width = new GridLength(DiscountCodeWidthPercentage, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Absolute)},
                }
            };


            Children.Add(ProductCode);
            Children.Add(Description);
            Children.Add(ProductGroup);
            Children.Add(ProductType);
            Children.Add(ProductRange);
            Children.Add(Price);
            Children.Add(DiscountCode);
            Children.Add(SmallProductCode);
            Children.Add(SmallDescription);
            Children.Add(SmallProductGroup);
            Children.Add(SmallProductType);
            Children.Add(SmallProductRange);
            Children.Add(SmallPrice);
            Children.Add(SmallDiscountCode);

            // Both grids and the button join the cell regardless of screen size; which grid gets
            // filled and real bounds is decided below and in OnGoodLayout.
            Children.Add(_wideGrid);
            Children.Add(_smallGrid);
            Children.Add(_rightButton);

            // Only the grid for the current screen size is filled here; the other stays empty
            // until SmalScreenChanged constructs it after a switch.
            if (AppConstants.IsSmallScreen)
            {
                if (_smallGrid != null)
                {
                    ConstructSmallGrid();
                    return;
                }
            }
            else
            {
                if (_wideGrid != null)
                {
                    ConstructWideGrid();
                }
            }
        }

        #endregion Constructores

        /// <summary>
        /// Runs whenever the cell receives a new item, including when it is reused for another row;
        /// a context that is not a PriceListViewItem, including null, leaves the texts and commands
        /// as they were.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var context = BindingContext as PriceListViewItem;
            if (context == null)
                return;

            // The wide labels are filled from the item's fields.
            ProductCode.Text = context.Item.ProductId;
            Description.Text = context.Item.Description;
            ProductGroup.Text = context.Item.ProductGroup;
            ProductRange.Text = context.Item.ProductRange;
            ProductType.Text = context.Item.ProductType;
            Price.Text = context.Item.Price;
            DiscountCode.Text = context.Item.DiscountCode;

            // Both label sets get the same values, so whichever grid becomes active later already
            // shows the current item.
            SmallProductCode.Text = context.Item.ProductId;
            SmallDescription.Text = context.Item.Description;
            SmallProductGroup.Text = context.Item.ProductGroup;
            SmallProductRange.Text = context.Item.ProductRange;
            SmallProductType.Text = context.Item.ProductType;
            SmallPrice.Text = context.Item.Price;
            SmallDiscountCode.Text = context.Item.DiscountCode;

            // Clearing first keeps a rebound cell at one tap recognizer instead of adding another
            // on every binding.
            GestureRecognizers.Clear();
            // The parameter is ProductCode.Text, which was just set to Item.ProductId, so the text
            // assignments above must stay ahead of this line.
            GestureRecognizers.Add(new TapGestureRecognizer {Command = context.ShowCommand,
                CommandParameter = ProductCode.Text}); 
            // The arrow gives the same ShowCommand and product id as tapping anywhere else on the
            // cell.
            _rightButton.Command = context.ShowCommand;
            _rightButton.CommandParameter = ProductCode.Text;
        }

        /// <summary>
        /// Called from OnGoodLayout only after _previousSmallScreen has been updated; it reads
        /// AppConstants.IsSmallScreen itself to decide direction. It fills the newly active grid,
        /// then removes the other grid from Children and adds the active one if absent, and the
        /// Contains checks keep a grid from being added twice.
        /// </summary>
        void SmalScreenChanged(bool isSmallScreen)
        {
            if (AppConstants.IsSmallScreen)
            {
                if (_smallGrid != null)
                {
                    ConstructSmallGrid();
                }

                // The wide grid is detached so only the small layout remains a child of the cell.
                if (Children.Contains(_wideGrid))
                {
                    Children.Remove(_wideGrid);
                }

                if (!Children.Contains(_smallGrid))
                {
                    Children.Add(_smallGrid);
                }
            }
            else
            {
                if (_wideGrid != null)
                {
                    ConstructWideGrid();
                }

                // Mirror of the small-screen branch: detach the small grid, then make sure the
                // wide grid is a child.
                if (Children.Contains(_smallGrid))
                {
                    Children.Remove(_smallGrid);
                }

                if (!Children.Contains(_wideGrid))
                {
                    Children.Add(_wideGrid);
                }
            }
        }

        /// <summary>
        /// Uses Grid.Children.Add(view, left, top) for a single cell and Add(view, left, right,
        /// top, bottom) for spans, where right and bottom are exclusive. Row 0 gets a border line
        /// across all three columns; row 1 holds the description (column 0) and product code
        /// (column 1). Row 2 holds group and type, row 3 the range across columns 0 and 1, row 4
        /// price and discount. The arrow spans column 2 over rows 1 to 4, and the 1-unit row 5 is
        /// left empty.
        /// </summary>
        void ConstructSmallGrid()
        {
            _smallGrid.Children.Add(new BoxView { Color = Colors.BorderColor() }, 0, 3, 0, 1);
            _smallGrid.Children.Add(SmallProductCode, 1, 1 );
            _smallGrid.Children.Add(SmallDescription, 0, 1);
            _smallGrid.Children.Add(SmallProductGroup, 0, 2 );
            _smallGrid.Children.Add(SmallProductType, 1, 2 );
            _smallGrid.Children.Add(SmallProductRange, 0, 2, 3, 4);
            _smallGrid.Children.Add(SmallPrice, 0, 4 );
            _smallGrid.Children.Add(SmallDiscountCode, 1, 4 );
            _smallGrid.Children.Add(_rightButton, 2, 3, 1, 5);
        }

        /// <summary>
        /// Puts a border BoxView in every even column of the content row, plus full-width lines in
        /// rows 0 and 2 spanning columns 0 to 14 (right index 15 is exclusive). Each label goes
        /// into its odd column in the order code, description, group, range, type, price, discount,
        /// matching the weight order of the column definitions.
        /// </summary>
        void ConstructWideGrid()
        {
            _wideGrid.Children.Add(new BoxView {Color = Colors.BorderColor()}, 0, 15, 0, 1);
            // Left edge of the row; it fills the content row vertically so the border runs its
            // full height.
            _wideGrid.Children.Add(new BoxView {Color = Colors.BorderColor(), VerticalOptions = LayoutOptions.FillAndExpand}, 0, 1);
            _wideGrid.Children.Add(ProductCode, 1, 1);
            _wideGrid.Children.Add(new BoxView {Color = Colors.BorderColor()}, 2, 1);
            _wideGrid.Children.Add(Description, 3, 1);
            _wideGrid.Children.Add(new BoxView {Color = Colors.BorderColor()}, 4, 1);
            _wideGrid.Children.Add(ProductGroup, 5, 1);
            _wideGrid.Children.Add(new BoxView {Color = Colors.BorderColor()}, 6, 1);
            _wideGrid.Children.Add(ProductRange, 7, 1);
            _wideGrid.Children.Add(new BoxView {Color = Colors.BorderColor()}, 8, 1);
            _wideGrid.Children.Add(ProductType, 9, 1);
            _wideGrid.Children.Add(new BoxView {Color = Colors.BorderColor()}, 10 ,1);
            _wideGrid.Children.Add(Price, 11, 1);
            _wideGrid.Children.Add(new BoxView {Color = Colors.BorderColor()}, 12, 1);
            _wideGrid.Children.Add(DiscountCode, 13, 1);
            _wideGrid.Children.Add(new BoxView {Color = Colors.BorderColor()}, 14, 1);
            // Bottom border, in the last 1-unit row, across all fifteen columns.
            _wideGrid.Children.Add(new BoxView {Color = Colors.BorderColor()}, 0, 15, 2, 3);
        }

        protected override bool IsDrawable => true;
        /// <summary>
        /// Places the active grid at the origin and returns the cell size: the width is always the
        /// width passed in, and the height is the small grid's measured height or RowHeight.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var drawingHeight = 0d;
            var drawingWidth = 0d;
            var isSmallScreen = AppConstants.IsSmallScreen;

            // The stored flag is updated before SmalScreenChanged runs, so the grid swap happens
            // once per actual change rather than on every pass.
            if (isSmallScreen != _previousSmallScreen)
            {
                _previousSmallScreen = isSmallScreen;
                SmalScreenChanged(isSmallScreen);
            }

            if (isSmallScreen)
            {
                // Only the requested height of the measurement is used; the grid still receives
                // the full width passed in.
                var sizeSmallGrid = _smallGrid.Measure(width, height).Request;
                // The inactive wide grid is given all-zero bounds so it takes no visible space
                // while it may still be a child.
                _wideGrid.Layout(GetBounds(0, 0, 0, 0));
                _smallGrid.Layout(GetBounds(drawingWidth, drawingHeight, width, sizeSmallGrid.Height));
                drawingHeight += sizeSmallGrid.Height;
            }
            else
            {
                // Mirror of the small-screen case: the small grid collapses to zero bounds.
                _smallGrid.Layout(GetBounds(0, 0, 0, 0));
                // The wide grid is not measured; it always gets RowHeight, so a 50-unit row is
                // reported however long the label texts are.
                _wideGrid.Layout(GetBounds(drawingWidth, drawingHeight, width, RowHeight));
                drawingHeight += RowHeight;
            }
   

            // drawingHeight now holds either the measured small-grid height or RowHeight, added to
            // its starting value of 0.
            return new Size(width, drawingHeight);
        }
    }
}
