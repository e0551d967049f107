/*
 * Shows a list of title and label text pairs. They are either stacked in one column or, when
 * DrawFromStandardScreenSize is set, placed side by side in equal-width columns with a thin line
 * drawn under the titles. Binding creates a pair of selectable labels for each entry and records
 * them in _views, which the layout walks in binding order. The layout pass also sets the line
 * position that Draw later paints.
 */
using System;
using System.Collections.Generic;

using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;

using SkiaSharp.Views.Forms;

using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessTextListWithTitleItemView : TileButtonBase2
    {
        private readonly IList<BusinessTitleWithLabelsModel> _views;
        /// <summary>
        /// The y position of the separating line. Only the column layout raises it, and it keeps
        /// the largest title height plus one standard space seen so far.
        /// </summary>
        private double _linePosition;

        public BusinessTextListWithTitleItemView()
        {
            _views = new List<BusinessTitleWithLabelsModel>();
        }

        protected override bool IsDrawable => true;

        /// <summary>
        /// Chooses the column layout with the separating line; when false, the pairs stack and no
        /// line is drawn.
        /// </summary>
        public bool DrawFromStandardScreenSize { get; set; }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext is BusinessTextListWithTitleItem businessTextListWithTitleItem)
            {
                // Each entry adds two labels as children and one pair record, so the pair count
                // equals the number of entries bound.
                foreach (var businessTextListWithTitleItemSingleItem in businessTextListWithTitleItem.Items)
                {
                    var titleLabel = new ExtendedLabel
                    {
                        IsSelectable = true,
                        FontStyle = FontStyleProvider.FSOurBusinessStandardSubtitleBold,
                        Text = businessTextListWithTitleItemSingleItem.Title
                    };

                    var labelsLabel = new ExtendedLabel
                    {
                        IsSelectable = true,
                        FontStyle = FontStyleProvider.FSOurBusinessStandardSubtitle,
                        Text = businessTextListWithTitleItemSingleItem.Labels
                    };

                    Children.Add(titleLabel);
                    Children.Add(labelsLabel);

                    _views.Add(new BusinessTitleWithLabelsModel { Title = titleLabel, Labels = labelsLabel });
                }
            }
        }

        public override void Draw(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            if (DrawFromStandardScreenSize)
            {
                // A rectangle one unit high across the full surface width at the stored line
                // position, in the base text color.
                e.Surface.Canvas.DrawRect(new SkiaSharp.SKRect(0, (float)_linePosition, e.Info.Width, (float)_linePosition + 1), Colors.BaseTextColor().ToSKColor().ToPaint());
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double totalHeight = 0;

            if (!DrawFromStandardScreenSize)
            {
                // Stacked mode: each title is measured at the full width with its label below it,
                // then one standard space is left before the next pair.
                foreach (var businessTitleWithLabelsModel in _views)
                {
                    var titleSize = businessTitleWithLabelsModel.Title.MeasureText(width, height);
                    businessTitleWithLabelsModel.Title.Layout(GetBounds(0, totalHeight, titleSize.Width, titleSize.Height));
                    // The label starts two spaces below the title's bottom, as in the columns.
                    totalHeight += titleSize.Height + AppConstants.StandardSpace * 2;

                    var labelSize = businessTitleWithLabelsModel.Labels.MeasureText(width, height);
                    businessTitleWithLabelsModel.Labels.Layout(GetBounds(0, totalHeight, labelSize.Width, labelSize.Height));
                    totalHeight += labelSize.Height + AppConstants.StandardSpace;
                }
            }
            else
            {
                double columnLoc = 0;
                double maxHeight = 0;

                for (var i = 0; i < _views.Count; i++)
                {
                    // Each entry gets an equal share of the width, so three entries in a 900-wide
                    // view give columns at x 0, 300 and 600, each 300 wide. With no entries the
                    // loop never runs and the height is zero.
                    var titleSize = _views[i].Title.MeasureText(width / _views.Count, height);
                    _views[i].Title.Layout(GetBounds(width / _views.Count * i, 0, titleSize.Width, titleSize.Height));

                    _linePosition = Math.Max(_linePosition, titleSize.Height + AppConstants.StandardSpace);

                    // Each label is placed below its own title, so a column with a taller title
                    // starts its label lower.
                    columnLoc = titleSize.Height + AppConstants.StandardSpace * 2;

                    var labelSize = _views[i].Labels.MeasureText(width / _views.Count, height);
                    _views[i].Labels.Layout(GetBounds(width / _views.Count * i, columnLoc, labelSize.Width, labelSize.Height));

                    maxHeight = Math.Max(columnLoc + labelSize.Height, maxHeight);
                }

                // The height is the lowest label bottom across all columns.
                totalHeight += maxHeight;
            }

            return new Size(width, totalHeight);
        }

        public class BusinessTitleWithLabelsModel
        {
            public ExtendedLabel Title { get; set; }

            public ExtendedLabel Labels { get; set; }
        }
    }
}
