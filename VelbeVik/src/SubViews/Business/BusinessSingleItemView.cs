/*
 * Builds and lays out a business page tile from a BusinessModel in one of two layouts: a single
 * column for small or compact screens, or two halves with the image on one side or above the
 * content for wider screens. Binding fills the fixed title, subtitle, description, grid and image
 * children. It also turns each section's items into views, keyed by the section's row, column,
 * span and flags. Layout first hides the fixed children that are not used, then chooses the small
 * or standard pass by the same screen test that OnSizeAllocated uses to swap the title bar and
 * subtitle label, and returns the height that pass used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Business;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Business.DataPreparation.Strategies;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;

using SkiaSharp.Views.Forms;

using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessSingleItemView : TileButtonBase2
    {
        private readonly ProductTitleBar _titleBar;
        private readonly BusinessGridElement _businessGridElement;
        private readonly ExtendedLabel _subtitleLabel;
        private readonly BusinessTextWithLineView _businessTextWithLineView;
        private readonly BusinessTextListWithTitleItemView _businessTextListWithTitleItemView;
        private readonly ImageWithOverlay _imageWithOverlay;

        /// <summary>
        /// Section views per layout slot. The key carries the row, column, column span,
        /// ignore-row-height flag and hide-on-mobile flag, which both layout passes read.
        /// </summary>
        private readonly Dictionary<AlignmentModel, IList<EmptyTileButton>> _sectionsViews;
        /// <summary>
        /// Set from the model's image alignment on binding. Left puts the image in the left half
        /// and the content in the right half. Top spreads the image across the full width above the
        /// content. Any other value puts the image in the right half.
        /// </summary>
        private bool _drawImageLeft;
        private bool _imageOnTop;

        public BusinessSingleItemView()
        {
            _titleBar = new ProductTitleBar(true) { SubtitleFontStyle = FontStyleProvider.FSPrice, MarginBetweenTitleAndSubtitle = AppConstants.StandardSpace * 2 };
            _subtitleLabel = new ExtendedLabel() { IsSelectable = true, FontStyle = FontStyleProvider.FSPrice, TextColor = Colors.BaseTextColor() };
            _businessTextListWithTitleItemView = new BusinessTextListWithTitleItemView();
            _businessTextWithLineView = new BusinessTextWithLineView();
            _businessGridElement = new BusinessGridElement();
            _imageWithOverlay = new ImageWithOverlay();
            _sectionsViews = new Dictionary<AlignmentModel, IList<EmptyTileButton>>();

            // The fixed children are added once here; section views are appended after them when a
            // model is bound.
            Children.Add(_titleBar);
            Children.Add(_businessGridElement);
            Children.Add(_subtitleLabel);
            Children.Add(_businessTextWithLineView);
            Children.Add(_businessTextListWithTitleItemView);
            Children.Add(_imageWithOverlay);
        }

        protected override bool IsDrawable => true;

        protected override void OnBindingContextChanged()
        {
            // A binding context that is not a BusinessModel changes no child.
            if (BindingContext is BusinessModel model)
            {
                _titleBar.Title = model.Title;
                _titleBar.Subtitle = model.Subtitle;
                _businessGridElement.BindingContext = model;
                _subtitleLabel.Text = model.Subtitle;
                _businessTextWithLineView.Title = model.AdditionalDescription;
                _drawImageLeft = model.ImageAlignment == ImageAlignment.Left;
                _imageOnTop = model.ImageAlignment == ImageAlignment.Top;
                _imageWithOverlay.BindingContext = model;

                // Without sections only the fixed children are filled, the dictionary stays empty,
                // and both layout passes skip their section loops.
                if (model.Sections == null)
                {
                    return;
                }

                foreach (var section in model.Sections)
                {
                    var currentViews = new List<EmptyTileButton>();
                    foreach (var businessItem in section.Items)
                    {
                        // Items with no matching view, and image-with-description items without a
                        // complete entry, yield null and are left out, so a section can map to an
                        // empty list.
                        var yourView = GetViewForItem(businessItem);
                        if (yourView != null)
                        {
                            Children.Add(yourView);
                            currentViews.Add(yourView);
                        }
                    }

                    // The views list keeps the items' order, which both layout passes use as the
                    // top-to-bottom order inside the section.
                    _sectionsViews.Add(new AlignmentModel(section.RowIndex, section.ColumnIndex, section.ColumnSpan, section.IgnoreColumnsHeightInRow, section.HideOnMobileDevices), currentViews);
                }
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The standalone text list child is always hidden here; text lists from sections
            // arrive as their own views built by GetViewForItem.
            _businessTextListWithTitleItemView.IsVisible = false;
            _businessTextListWithTitleItemView.Layout(GetBounds(0, 0, 0, 0));

            // A blank description is hidden and collapsed here; a non-blank one is placed by the
            // layout pass.
            if (string.IsNullOrWhiteSpace(_businessTextWithLineView.Title))
            {
                _businessTextWithLineView.IsVisible = false;
                _businessTextWithLineView.Layout(GetBounds(0, 0, 0, 0));
            }

            double childrenHeight;
            // The screen test matches the one in OnSizeAllocated, so the title element that is
            // visible is the one this pass positions.
            if (AppConstants.IsSmallScreen || AppConstants.IsCompact)
            {
                childrenHeight = DrawSmallView(height, width);
            }
            else
            {
                childrenHeight = DrawStandardView(height, width);
            }

            return new Size(width, childrenHeight);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (_titleBar != null && _subtitleLabel != null)
            {
                // Compact layouts show the plain subtitle label instead of the title bar, and
                // wider layouts do the reverse; each layout pass also lays out the hidden one at
                // zero size.
                if (AppConstants.IsSmallScreen || AppConstants.IsCompact)
                {
                    _titleBar.IsVisible = false;
                    _subtitleLabel.IsVisible = true;
                }
                else
                {
                    _titleBar.IsVisible = true;
                    _subtitleLabel.IsVisible = false;
                }
            }

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Maps each item type to a new view. The first matching case wins, and any type not listed
        /// returns null.
        /// </summary>
        private EmptyTileButton GetViewForItem(BusinessItem businessItem)
        {
            switch (businessItem)
            {
                case BusinessParagraphItem paragraphItem:
                    {
                        return new BusinessParagraphView
                        {
                            Title = paragraphItem.Title,
                            FontSize = paragraphItem.IsBold ? FontStyleProvider.FSOurBusinessStandardSubtitleBold : FontStyleProvider.FSOurBusinessStandardSubtitle,
                            LabelText = paragraphItem.Paragraph
                        };
                    }

                case BusinessTitleWithLineItem titleBarItem:
                    {
                        return new BusinessTitleWithLineView
                        {
                            Title = titleBarItem.Title,
                        };
                    }

                case BusinessImageWithTitleItem imageWithTitleItem:
                    {
                        return new BusinessImageWithTitleView
                        {
                            Title = imageWithTitleItem.Title,
                            Subitle = imageWithTitleItem.Subtitle,
                            ImagePath = imageWithTitleItem.ImagePath,
                        };
                    }

                case BusinessTitleItem titleItem:
                    {
                        // Title items reuse the product title bar, with a margin function that
                        // returns zero.
                        return new ProductTitleBar(true)
                        {
                            Title = titleItem.Title,
                            Subtitle = titleItem.Subtitle,
                            Margin = () => 0
                        };
                    }

                case BusinessImageWithDescriptionItem imageWithDescriptionItem:
                    {
                        // The view is built only when at least one entry has both a non-empty
                        // title and a non-empty description; otherwise null is returned and the
                        // item takes no space.
                        if (imageWithDescriptionItem.Items.Any(item => !string.IsNullOrEmpty(item.Title) && !string.IsNullOrEmpty(item.Description)))
                        {
                            return new BusinessImageWithDescriptionView
                            {
                                BindingContext = imageWithDescriptionItem
                            };
                        }

                        return null;
                    }

                case BusinessIconWithTextItem iconWithTextItem:
                    {
                        return new BusinessIconWithTextView
                        {
                            IconSource = iconWithTextItem.ImageProxy,
                            Label = iconWithTextItem.Title,
                        };
                    }

                case BusinessIconsGridItem gridItem:
                    {
                        // The grid view is bound to the item's list of text entries, not to the
                        // item itself.
                        return new BusinessGridElement
                        {
                            BindingContext = gridItem.BusinessGridTextItems
                        };
                    }

                case BusinessEllipseWithIconsItem ellipseWithIconsItem:
                    {
                        return new BusinessEllipseWithIconsView
                        {
                            BindingContext = ellipseWithIconsItem
                        };
                    }

                case BusinessEmptyItem emptyItem:
                    {
                        // Gives a fixed vertical gap of the item's requested height.
                        return new EmptyViewElementItemView
                        {
                            HeightRequest = emptyItem.HeightRequest
                        };
                    }

                case BusinessTextWithLineItem businessTextWithLineItem:
                    {
                        return new BusinessTextWithLineView
                        {
                            Title = businessTextWithLineItem.Title
                        };
                    }

                case BusinessTextListWithTitleItem businessTextListWithTitleItem:
                    {
                        return new BusinessTextListWithTitleItemView
                        {
                            BindingContext = businessTextListWithTitleItem
                        };
                    }
            }

            return null;
        }

        /// <summary>
        /// Only grid views and image-with-description views respond. True stacks them vertically
        /// for the small pass and false restores their horizontal form; other views are left as
        /// they are.
        /// </summary>
        private void SetCorrectDrawDirectionForView(View view, bool smallView)
        {
            switch (view)
            {
                case BusinessGridElement businessGridView:
                    {
                        businessGridView.DrawVertically = smallView;
                        break;
                    }

                case BusinessImageWithDescriptionView businessImageWithDescription:
                    {
                        businessImageWithDescription.DrawVertically = smallView;
                        break;
                    }
            }
        }

        /// <summary>
        /// Stacks the additional description and every visible section view in one column below the
        /// image and returns the total height used.
        /// </summary>
        private double DrawSmallView(double height, double width)
        {
            double childrenHeight;
            // Left inset for every stacked view: two standard spaces in from the left edge of the
            // safe area.
            var viewsPosition = AppConstants.StandardSpace * 2;

            _imageWithOverlay.SafeArea = SafeArea;
            // The image fills the full width at 1/2.5 of the screen height, so an 800-high screen
            // gives 320, and the content starts one content margin below it.
            _imageWithOverlay.Layout(GetBounds(0, 0, width, AppConstants.ScreenHeight / 2.5));
            childrenHeight = AppConstants.ScreenHeight / 2.5 + AppConstants.ContentMargin;

            // The available width is the tile width less three standard spaces and both safe-area
            // margins.
            var textSize = _subtitleLabel.MeasureText(width - AppConstants.StandardSpace * 3 - SafeArea.HorizontalMargins, height);
            _subtitleLabel.Layout(GetBounds(viewsPosition + SafeArea.Left, childrenHeight + AppConstants.StandardSpace * 2, textSize.Width, textSize.Height));

            // An empty subtitle measures close to zero height, so its extra margins are not added
            // and the description moves up.
            if (Math.Abs(textSize.Height) > 0.01)
            {
                childrenHeight += AppConstants.ContentMargin * 2 + textSize.Height;
            }

            // A non-blank additional description comes below the subtitle, as wide as the sections.
            if (!string.IsNullOrWhiteSpace(_businessTextWithLineView.Title))
            {
                var descriptionSize = _businessTextWithLineView.GoodMeasure(width - AppConstants.StandardSpace * 4 - SafeArea.HorizontalMargins, height, MeasureConstraint.Width);
                _businessTextWithLineView.Layout(GetBounds(viewsPosition + SafeArea.Left, childrenHeight, descriptionSize.Width, descriptionSize.Height));
                childrenHeight += descriptionSize.Height + AppConstants.ContentMargin / 2;
            }

            // Sections are walked column by column, in the order each column first appears in the
            // dictionary, and each column's sections are taken in row order. A multi-column wide
            // layout therefore becomes one stack.
            foreach (var group in _sectionsViews.GroupBy(s => s.Key.Column))
            {
                foreach (var kvp in group.OrderBy(s => s.Key.Row))
                {
                    foreach (var item in kvp.Value)
                    {
                        if (item != null)
                        {
                            // Sections flagged hide-on-mobile are hidden and collapsed here; the
                            // standard pass makes them visible again.
                            if (kvp.Key.HideOnMobileDevices)
                            {
                                item.IsVisible = false;
                                item.Layout(GetBounds(0, 0, 0, 0));
                            }
                            else
                            {
                                SetCorrectDrawDirectionForView(item, true);
                                // Each view is measured at the same width as the description,
                                // constrained on width, and the running height grows by the view's
                                // height plus half a content margin.
                                var itemSize = item.GoodMeasure(width - AppConstants.StandardSpace * 4 - SafeArea.HorizontalMargins, height, MeasureConstraint.Width);
                                item.Layout(GetBounds(viewsPosition + SafeArea.Left, childrenHeight, itemSize.Width, itemSize.Height));
                                childrenHeight += itemSize.Height + AppConstants.ContentMargin / 2;
                            }
                        }
                    }
                }
            }

            // A final content margin pads the bottom of the tile.
            childrenHeight += AppConstants.ContentMargin;

            // The title bar collapses here because the subtitle label stands in for it.
            _titleBar.Layout(GetBounds(0, 0, 0, 0));

            return childrenHeight;
        }

        /// <summary>
        /// Lays out the title, description and section rows in the half opposite the image, or
        /// across the full width below the image when it is on top. It then lays out the image and
        /// returns the height of the content.
        /// </summary>
        private double DrawStandardView(double height, double width)
        {
            // The plain subtitle label is not used in this layout and collapses to zero size.
            _subtitleLabel.Layout(GetBounds(0, 0, 0, 0));

            // Content starts at the middle when the image is on the left, and at the left edge
            // otherwise.
            var xView = _drawImageLeft ? width / 2 : 0;
            // With the image on top, content begins below it. The image on top is one third of the
            // screen height, the same height it is given when laid out last.
            var yView = (_imageOnTop ? AppConstants.ScreenHeight / 3 : 0) + AppConstants.ContentMargin * (_imageOnTop ? 0.5 : 1.5);
            // The lowest bottom reached so far in each column index, across all rows. Sections
            // with IgnoreColumnsHeightInRow start from this value instead of from the row top.
            var valuesPerRows = new Dictionary<int, double>();

            // With the image on top, this pass does not position the title bar.
            if (!_imageOnTop)
            {
                var titleSize = _titleBar.GoodMeasure(width / 2 - AppConstants.ContentMargin, height, MeasureConstraint.Width);
                _titleBar.Layout(new Rectangle(xView, yView, titleSize.Width, titleSize.Height));
                yView += titleSize.Height + AppConstants.ContentMargin;
            }

            // A non-blank additional description comes above the rows, as wide as a full row.
            if (!string.IsNullOrWhiteSpace(_businessTextWithLineView.Title))
            {
                var descriptionSize = _businessTextWithLineView.GoodMeasure((_imageOnTop ? width : width / 2) - AppConstants.ContentMargin * 2, height, MeasureConstraint.Width);
                _businessTextWithLineView.Layout(new Rectangle(xView + AppConstants.ContentMargin, yView, descriptionSize.Width, descriptionSize.Height));
                yView += descriptionSize.Height + AppConstants.ContentMargin;
            }

            // Sections that share a row index form one row, and each section in that row takes one
            // column slot.
            foreach (var group in _sectionsViews.GroupBy(s => s.Key.Row))
            {
                xView = (_drawImageLeft ? width / 2 : 0) + AppConstants.ContentMargin;
                var rowSpan = group.Count();
                // Slot width is the content area less two outer margins and one margin between
                // each pair of slots, split evenly. Example: width 1000, image at the side,
                // content margin 20, three sections: (500 - 40 - 40) / 3 = 140.
                var columnSpan = ((_imageOnTop ? width : (width / 2)) - AppConstants.ContentMargin * 2 - (AppConstants.ContentMargin * (rowSpan - 1))) / rowSpan;

                // Running y inside the current slot; each item of a section stacks below the one
                // before it.
                var tempYView = yView;

                // The lowest bottom reached in this row, which sets where the next row starts.
                var tempMaxViewsPosition = 0d;

                var isStackEmpty = true;

                foreach (var kvp in group)
                {
                    foreach (var item in kvp.Value)
                    {
                        if (item != null)
                        {
                            item.IsVisible = true;
                            SetCorrectDrawDirectionForView(item, false);
                            // When the flag is set and the column already has a recorded bottom
                            // from an earlier row, the item starts there. It sits under that
                            // column's last view instead of lining up with the row top.
                            if (kvp.Key.IgnoreColumnsHeightInRow && valuesPerRows.ContainsKey(kvp.Key.Column))
                            {
                                tempYView = valuesPerRows[kvp.Key.Column];
                            }

                            // A section spanning two slots is measured and laid out at twice the
                            // slot width. It is laid out at the full span width even when its
                            // measured width is smaller.
                            var itemSize = item.GoodMeasure(kvp.Key.ColumnSpan * columnSpan, height, MeasureConstraint.Width);
                            item.Layout(new Rectangle(xView, tempYView, kvp.Key.ColumnSpan * columnSpan, itemSize.Height));

                            // A view of zero size takes no space: it does not advance y, does not
                            // mark the row as used and does not move to the next slot.
                            if (itemSize != Size.Zero)
                            {
                                isStackEmpty = false;
                                tempYView += itemSize.Height + AppConstants.StandardSpace * 2;

                                tempMaxViewsPosition = Math.Max(tempMaxViewsPosition, tempYView);

                                if (valuesPerRows.ContainsKey(kvp.Key.Column))
                                {
                                    valuesPerRows[kvp.Key.Column] = tempYView;
                                }
                                else
                                {
                                    valuesPerRows.Add(kvp.Key.Column, tempYView);
                                }

                                // After a section's last item, y goes back to the row top and x
                                // moves past the span plus 0.7 of a content margin. Example: slot
                                // 140, span 1 and margin 20 give a step of 154.
                                if (kvp.Value.IndexOf(item) == kvp.Value.Count - 1)
                                {
                                    tempYView = yView;
                                    xView += (kvp.Key.ColumnSpan * columnSpan + AppConstants.ContentMargin * 0.7);
                                }
                            }
                        }
                    }
                }

                // The next row starts below this row's lowest view, with a content margin added
                // only if something in the row took space.
                yView = Math.Max(tempMaxViewsPosition, yView) + (isStackEmpty ? 0 : AppConstants.ContentMargin);
            }

            // An image at the side is at least the full screen height, or the content height if
            // that is taller, plus one standard space. An image on top keeps a third of the screen
            // height.
            var imageViewHeight = _imageOnTop ? AppConstants.ScreenHeight / 3 : (yView < AppConstants.ScreenHeight ? AppConstants.ScreenHeight : yView) + AppConstants.StandardSpace;
            // The image sits at x 0 when it is on the left or on top, and in the right half
            // otherwise; it spans the full width only when on top.
            _imageWithOverlay.Layout(new Rectangle(_drawImageLeft ? 0 : (_imageOnTop ? 0 : width / 2), 0, _imageOnTop ? width : width / 2, imageViewHeight));

            return yView;
        }
    }
}
