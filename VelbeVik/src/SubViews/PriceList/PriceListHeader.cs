/*
 * Builds a fixed header row that titles seven price list columns with localized captions and draws
 * one-unit borders around and between them. The constructor creates the labels, then a 15-column,
 * 3-row Grid, adds everything to the tile's children and finally calls ConstructWideGrid to place
 * each label and border into its grid cell. Odd columns hold the captions and even columns the
 * vertical borders, while rows 0 and 2 carry the horizontal borders. On small screens the header
 * hides itself and measures as zero size; otherwise it lays the grid out across the full width at
 * RowHeight.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.PriceList
{
    public class PriceListHeader : TileButtonBase2
    {
        /// <summary>
        /// Caption labels, created once in the constructor; ConstructWideGrid gives each one the
        /// odd grid column matching its width value.
        /// </summary>
        protected readonly ExtendedLabel ProductCode;
        protected readonly ExtendedLabel Description;
        protected readonly ExtendedLabel ProductGroup;
        protected readonly ExtendedLabel ProductType;
        protected readonly ExtendedLabel ProductRange;
        protected readonly ExtendedLabel Price;
        protected readonly ExtendedLabel DiscountCode;

        /// <summary>
        /// Height of the caption row. It is used both for the middle grid row and for the height
        /// OnGoodLayout lays out and returns, so changing it changes both.
        /// </summary>
        private readonly int RowHeight;
        /// <summary>
        /// Star weights for the caption columns. They add up to 15+15+15+15+20+8+12 = 100, so each
        /// acts as a percentage of the width left over after the eight one-unit border columns. For
        /// example, at 800 wide, 792 remains, so Price gets 8% (63.36) and ProductType gets 20%
        /// (158.4).
        /// </summary>
        protected readonly int ProductCodeWidthPercentage;
        protected readonly int DescriptionWidthPercentage;
        protected readonly int ProductGroupWidthPercentage;
        protected readonly int ProductRangeWidthPercentage;
        protected readonly int ProductTypeWidthPercentage;
        protected readonly int PriceWidthPercentage;
        protected readonly int DiscountCodeWidthPercentage;

        /// <summary>
        /// Grid that holds every caption and border; OnGoodLayout sizes it as a whole.
        /// </summary>
        private Grid _wideGrid;

        /// <summary>
        /// The field values have to be set before the Grid is built, because its row and column
        /// definitions read RowHeight and the width percentages.
        /// </summary>
        public PriceListHeader()
        {
            RowHeight = 50;
            ProductCodeWidthPercentage = 15;
            DescriptionWidthPercentage = 15;
            ProductGroupWidthPercentage = 15;
            ProductRangeWidthPercentage = 15;
            ProductTypeWidthPercentage = 20;
            PriceWidthPercentage = 8;
            DiscountCodeWidthPercentage = 12;

            BackgroundColor = Colors.BenefitsBackgroundColor();
            ProductCode = new ExtendedLabel
            {
                TextDecorations = TextDecorations.None,
                Text = "ProductCode".Localize(),
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Description = new ExtendedLabel
            {
                Text = "Description".Localize(),
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.None
            };
            ProductGroup = new ExtendedLabel
            {
                Text = "ProductGroup".Localize(),
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            ProductType = new ExtendedLabel
            {
                Text = "ProductType".Localize(),
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            ProductRange = new ExtendedLabel
            {
                Text = "ProductRange".Localize(),
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Price = new ExtendedLabel
            {
                Text = "Price".Localize(),
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            DiscountCode = new ExtendedLabel
            {
                Text = "DiscountCode".Localize(),
                FontStyle = FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };


            // Column layout is border, caption, border and so on, giving 15 columns, so caption i
            // sits at column 2i+1. Rows are a one-unit top border, the caption row and a one-unit
            // bottom border, for a total height of RowHeight + 2.
            _wideGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition {Height = 1},
                    new RowDefinition {Height = RowHeight},
                    new RowDefinition {Height = 1}
                },
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(ProductCodeWidthPercentage, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(DescriptionWidthPercentage, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(ProductGroupWidthPercentage, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(ProductRangeWidthPercentage, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(ProductTypeWidthPercentage, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(PriceWidthPercentage, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(DiscountCodeWidthPercentage, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Absolute)}
                },
            };

            // The labels are added to this tile and are then also placed inside _wideGrid by
            // ConstructWideGrid, which runs after these additions.
            Children.Add(ProductCode);
            Children.Add(Description);
            Children.Add(ProductGroup);
            Children.Add(ProductType);
            Children.Add(ProductRange);
            Children.Add(Price);
            Children.Add(DiscountCode);
            Children.Add(_wideGrid);

            // This call has to come after _wideGrid and all the labels exist, because it inserts
            // the labels into the grid's cells.
            ConstructWideGrid();
        }

        /// <summary>
        /// Places each caption at its odd column in row 1 and a border BoxView at every even column
        /// in row 1. It then adds full-width spans in rows 0 and 2, so the captions end up framed
        /// on all four sides.
        /// </summary>
        private void ConstructWideGrid()
        {
            var wideGridChildren = _wideGrid.Children;

            // The overload with four arguments is (left, right, top, bottom), and the right and
            // bottom values are exclusive. So 0, 15, 0, 1 spans all 15 columns of row 0 as the top
            // border.
            wideGridChildren.Add(new BoxView { Color = Colors.BorderColor() }, 0, 15, 0, 1);
            wideGridChildren.Add(new BoxView { Color = Colors.BorderColor(), VerticalOptions = LayoutOptions.FillAndExpand }, 0, 1); //1st left border
            // The overload with two arguments is (column, row). Column 1 is the first caption
            // cell, between the border columns 0 and 2.
            wideGridChildren.Add(ProductCode, 1, 1);
            wideGridChildren.Add(new BoxView { Color = Colors.BorderColor() }, 2, 1); //left border for DescriptionLabel

            wideGridChildren.Add(Description, 3, 1);
            wideGridChildren.Add(new BoxView { Color = Colors.BorderColor() }, 4, 1); //left border for ProductGroupLabel

            wideGridChildren.Add(ProductGroup, 5, 1);
            wideGridChildren.Add(new BoxView { Color = Colors.BorderColor() }, 6, 1); //left border for ProductRangeLabel

            // ProductRange goes in column 7 and ProductType in column 9, which matches the order
            // of their width definitions. If the caption order changes, the ColumnDefinitions
            // order has to change with it.
            wideGridChildren.Add(ProductRange, 7, 1);
            wideGridChildren.Add(new BoxView { Color = Colors.BorderColor() }, 8, 1); //left border for ProductTypeLabel

            wideGridChildren.Add(ProductType, 9, 1);
            wideGridChildren.Add(new BoxView { Color = Colors.BorderColor() }, 10, 1); //left border for PriceLabel
            wideGridChildren.Add(Price, 11, 1);
            wideGridChildren.Add(new BoxView { Color = Colors.BorderColor() }, 12, 1); //left border for DiscountLabel

            wideGridChildren.Add(DiscountCode, 13, 1);
            wideGridChildren.Add(new BoxView { Color = Colors.BorderColor() }, 14, 1);//last right border after DiscountCodeLabel

            // Same span as the top border, but in row 2, so it closes the frame beneath every
            // column.
            wideGridChildren.Add(new BoxView { Color = Colors.BorderColor() }, 0, 15, 2, 3); //bottom border fo the whole line

        }

        /// <summary>
        /// Visibility is updated after every size allocation, so the header shows or hides
        /// according to the current AppConstants.IsSmallScreen value.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            
            if (AppConstants.IsSmallScreen)
            {
                IsVisible = false;
                return;
            }          
            else
            {
                IsVisible = true;
            }            
        }

        /// <summary>
        /// Lays out the grid as a single band starting at the origin and reports the size the
        /// header uses.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var currentY = 0.0d;
            var currentX = 0.0d;

            // On small screens the header takes no space, which matches the hidden state set in
            // OnSizeAllocated.
            if (AppConstants.IsSmallScreen)
            {
                return Size.Zero;
            }

            // The grid gets the full available width and RowHeight as its height, at the current
            // offsets.
            _wideGrid.Layout(GetBounds(currentX, currentY, width, RowHeight));

            currentY += RowHeight;

            // The reported height is just the one row. For example, a width of 800 gives Size(800,
            // 50).
            return new Size(width, currentY);
        }

        protected override bool IsDrawable => true;
    }
}
