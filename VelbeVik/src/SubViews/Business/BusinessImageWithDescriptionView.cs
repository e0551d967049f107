/*
 * Shows a titled set of image-with-description items, either one per row when DrawVertically is
 * set or two per row in half-width columns. Binding a BusinessImageWithDescriptionItem sets the
 * base TitleLabel text, removes the previous item views and creates one for each model that has a
 * title or a description. Layout puts the title at the top and the items below it, separated by
 * ContentMargin gaps.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessImageWithDescriptionView : TileButtonBase2
    {
        private readonly IList<BusinessImageWithDescriptionSingleItemView> _businessImageWithDescriptionSingleItemViews;

        public BusinessImageWithDescriptionView()
        {
            _businessImageWithDescriptionSingleItemViews = new List<BusinessImageWithDescriptionSingleItemView>();
            // TitleLabel comes from the base class; only its font is set here.
            TitleLabel.FontStyle = FontStyleProvider.FSOurBusinessElementTitle;
        }

        protected override bool IsDrawable
        {
            get { return false; }
        }

        public bool DrawVertically { get; set; }

        protected override void OnBindingContextChanged()
        {
            // Any other context leaves the title and the items unchanged.
            if (BindingContext is BusinessImageWithDescriptionItem businessItem)
            {
                TitleLabel.Text = businessItem.Title;
                foreach (var oldView in _businessImageWithDescriptionSingleItemViews)
                {
                    Children.Remove(oldView);
                }
                _businessImageWithDescriptionSingleItemViews.Clear();
                foreach (var item in businessItem.Items)
                {
                    // Skips a model only when both its title and its description are null or
                    // empty. An image alone does not make an item.
                    if (string.IsNullOrEmpty(item.Title) && string.IsNullOrEmpty(item.Description)) continue;
                    var singleItemView = new BusinessImageWithDescriptionSingleItemView
                    {
                        ImagePath = item.ImagePath,
                        Title = item.Title,
                        Description = item.Description
                    };
                    // The single-item views' DrawVertically is never set here, so they always lay
                    // out side by side.
                    _businessImageWithDescriptionSingleItemViews.Add(singleItemView);
                    Children.Add(singleItemView);
                }
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double yTop = 0;
            double xLeft = 0;
            var titleMeasure = TitleLabel.MeasureText(width, height);
            TitleLabel.Layout(GetBounds(0, 0, titleMeasure.Width, titleMeasure.Height));
            // Items start one content margin below the title.
            yTop += titleMeasure.Height + AppConstants.ContentMargin;
            double rowHeight = 0;
            foreach (var item in _businessImageWithDescriptionSingleItemViews)
            {
                if (DrawVertically)
                {
                    var measure = item.GoodMeasure(width, height, MeasureConstraint.Width);
                    item.Layout(GetBounds(0, yTop, measure.Width, measure.Height));
                    // Each item is laid out at full width and the next one starts one margin below
                    // it.
                    yTop += measure.Height + AppConstants.ContentMargin;
                }
                else
                {
                    // Example: width 600 and margin 20 give 280-wide columns. The right column
                    // starts at 300, so the columns are 20 apart.
                    var colLenght = width / 2 - AppConstants.ContentMargin;
                    var measure = item.GoodMeasure(colLenght, height, MeasureConstraint.Width);
                    item.Layout(GetBounds(xLeft, yTop, measure.Width, measure.Height));
                    // A row ends when this item is the last one or when it sat in the right column
                    // (xLeft not 0, compared with a small tolerance for doubles). The row then
                    // advances by the taller of this item and its left neighbor. Example with
                    // three items: item 0 goes left; item 1 goes right and closes the row; item 2,
                    // the last, closes a row of its own on the left.
                    if (_businessImageWithDescriptionSingleItemViews.IndexOf(item) ==
                        _businessImageWithDescriptionSingleItemViews.Count - 1 || Math.Abs(xLeft) > 0.01)
                    {
                        xLeft = 0;
                        yTop += Math.Max(measure.Height, rowHeight) + AppConstants.ContentMargin;
                        rowHeight = 0;
                    }
                    else
                    {
                        // A left-column item only records its height; the row advances when its
                        // right neighbor or the end of the list closes it.
                        rowHeight = Math.Max(measure.Height, rowHeight);
                        xLeft += width / 2;
                    }
                }
            }

            // The height includes one ContentMargin after the last row or item.
            return new Size(width, yTop);
        }
    }
}
