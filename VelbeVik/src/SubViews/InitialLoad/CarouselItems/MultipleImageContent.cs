/*
 * Carousel page that draws a fan of icons above a centered title and subtitle. Binding a
 * MultipleImageCarouselItem copies its texts and icon set, and the size hook picks a compact mode
 * for narrow phone landscape that switches the fonts and icon variants. The layout pass sets
 * _titleY and decides whether the icons fit, and Draw reads those fields, so painting depends on
 * an earlier layout. The middle icon is drawn above the title and the rest step outward in pairs,
 * each pair lower than the last except in phone landscape.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.SubViews.InitialLoad.CarouselItems
{
    public class MultipleImageContent : TileButtonBase2
    {
        private readonly ExtendedLabel _subtitleLabel;

        private IEnumerable<ScalableIcon> _icons;
        
        /// <summary>
        /// Top of the title label, set by layout and used by Draw to place the icons above it.
        /// </summary>
        private double _titleY;
        /// <summary>
        /// True in phone landscape narrower than 500 units; selects the smaller fonts and icon
        /// variants.
        /// </summary>
        private bool _compactLayout;
        /// <summary>
        /// Cleared by layout when title, subtitle and icons do not all fit in the height; Draw then
        /// paints nothing.
        /// </summary>
        private bool _areIconsVisible;

        public MultipleImageContent()
        {
            _areIconsVisible = true;

            BackgroundColor = Color.Transparent;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            _subtitleLabel = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Ellipsis = Controls.Other.EllipsisMode.MultiLineClip
            };

            UpdateFontSizes();

            Children.Add(_subtitleLabel);
        }

        protected override bool IsDrawable => true;

        protected override void OnSizeAllocated(double width, double height)
        {
            if (width > 0)
            {
                _compactLayout = IsSmallPhoneLandscape(width);
                UpdateFontSizes();
            }

            base.OnSizeAllocated(width, height);
        }

        private void UpdateFontSizes()
        {
            if (_compactLayout)
            {
                _subtitleLabel.FontStyle = FontStyleProvider.FSCarouselSmallText;
                TitleLabel.FontStyle = FontStyleProvider.FSTileTitle;
            }
            else
            {
                _subtitleLabel.FontStyle = FontStyleProvider.FSTileTitle;
                TitleLabel.FontStyle = FontStyleProvider.FSPresentationTitle;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is MultipleImageCarouselItem item)
            {
                TitleLabel.Text = item.Title;
                _subtitleLabel.Text = item.Subtitle;

                // Repaints the canvas only when an earlier icon set is being replaced; on a first
                // binding the dirty mark alone drives the update.
                var wasInvalidate = _icons != null;
                _icons = item.Images;

                if (wasInvalidate)
                    Invalidate();

                MakeDirty();
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            if (_icons == null || !_areIconsVisible) return;

            // ReSharper disable once InconsistentNaming
            float STANDARD_SPACE = AppConstants.StandardSpace;

            SKRectI rect = e.Info.Rect;
            SKCanvas canvas = e.Surface.Canvas;

            var icons = GetIcons();

            // With five icons, half is 2 and count is 2: index 2 is drawn in the center, then 1
            // and 3, then 0 and 4.
            int half = icons.Count / 2; // 0-based
            int count = icons.Count - half - 1; // The minus 1 is for the center icon

            float iconWidth = icons[half].ImageSize.Height; // We use height because this is a square

            float xPos = (float)(Width - iconWidth) / 2;

            // Compact mode puts the icons at the top edge and other phone landscape one
            // StandardSpace down; otherwise the middle icon ends ContentMargin plus StandardSpace
            // above the title, clamped at zero.
            float yPos = (float)(IsSmallPhoneLandscape(Width) ? 0 : IsPhoneLandscape() ? STANDARD_SPACE : Math.Max(_titleY - AppConstants.ContentMargin - iconWidth - STANDARD_SPACE, 0));

            icons[half].DrawIcon(canvas, true, new SKPoint(xPos, yPos));

            float availableWidth = rect.Width - (iconWidth * icons.Count);
            // Each step outward moves one icon width plus the smaller of ContentMargin and the
            // leftover canvas width shared among the gaps; for example, a 500-wide canvas with
            // five 60-wide icons leaves 200, or 50 per gap.
            float horizSpacing = (float)(iconWidth + Math.Min(availableWidth / (icons.Count - 1), AppConstants.ContentMargin));
            // Spreads ContentMargin over the pairs so the outermost pair sits a full ContentMargin
            // below the center icon, forming an arc; phone landscape keeps a single row.
            float vertSpacing = (float) (IsPhoneLandscape() ? 0 : (AppConstants.ContentMargin / count));

            for (int i = 1; i <= count; i++)
            {
                float xLeft = xPos - horizSpacing * i;
                float xRight = xPos + horizSpacing * i;

                float yDelta = IsPhoneLandscape() ? yPos : yPos + vertSpacing * i;

                icons[half - i].DrawIcon(canvas, true, new SKPoint(xLeft, yDelta));
                icons[half + i].DrawIcon(canvas, true, new SKPoint(xRight, yDelta));
            }
        }

        private IList<ImageProxy> GetIcons()
        {
            // Resolves each icon to its compact or regular image, matching the current mode.
            return _icons.Select(icon => icon.GetIcon(_compactLayout)).ToList();
        }

        private static bool IsSmallPhoneLandscape(double width)
        {
            return IsPhoneLandscape() && width < 500;
        }

        private static bool IsPhoneLandscape()
        {
            return !AppConstants.IsPortrait && Device.Idiom == TargetIdiom.Phone;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // ReSharper disable once InconsistentNaming
            float STANDARD_SPACE = AppConstants.StandardSpace;

            if (shouldLayout)
            {
                var icons = GetIcons();
                float iconHeight = icons.First().ImageSize.Height;

                Size checkTitleSize = TitleLabel.MeasureText(
                    width - 2 * AppConstants.ContentMargin,
                    height);

                if (_compactLayout)
                {
                    // In compact mode the title starts half an icon height plus three
                    // StandardSpace steps from the top.
                    _titleY = iconHeight / 2 + STANDARD_SPACE * 3;
                }
                else
                {
                    // Otherwise the icon and title are centered together vertically, with the
                    // title starting one StandardSpace below the icon.
                    _titleY = (height - (checkTitleSize.Height + iconHeight)) / 2 + iconHeight + STANDARD_SPACE;
                }

                float iconsAvgWidth = icons.Average(icon => icon.ImageSize.Width);

                double textAreaMaxWidth = 0;
                if (IsPhoneLandscape())
                {
                    textAreaMaxWidth = width - (AppConstants.ContentMargin * 2);
                }
                else
                {
                    // The subtitle width follows the title width widened by half the icons; for
                    // example, a 200-wide title with five icons averaging 60 gives 200 + 2 × 60 =
                    // 320, capped at the width inside the margins.
                    textAreaMaxWidth = Math.Min(width - 2 * AppConstants.ContentMargin, checkTitleSize.Width + Math.Floor(_icons.Count() / 2.0) * iconsAvgWidth);
                }

                Size checkSubtitleSize = _subtitleLabel.MeasureText(textAreaMaxWidth, double.PositiveInfinity);
                double minHeight = _titleY + checkTitleSize.Height + checkSubtitleSize.Height + AppConstants.StandardSpace;                            

                if (minHeight <= height)
                {
                    _areIconsVisible = true;
                }
                else
                {
                    _areIconsVisible = false;
                    // Without icons the text is recentered: the old title offset is dropped from
                    // the total, the title top becomes half of the spare height, and the total is
                    // rebuilt with that new offset.
                    minHeight -= _titleY;
                    _titleY = (height - minHeight) / 2;
                    minHeight += _titleY;
                }

                if (minHeight <= height &&
                    _titleY > 0)
                {
                    _subtitleLabel.IsVisible = true;
                    _subtitleLabel.Layout(GetBounds(
                        (width - checkSubtitleSize.Width) / 2,
                        _titleY + checkTitleSize.Height + (height - (minHeight - STANDARD_SPACE)) / 2,
                        checkSubtitleSize.Width,
                        checkSubtitleSize.Height));
                }
                else
                {
                    _subtitleLabel.IsVisible = false;
                    // When even the text alone does not fit, only the title is shown, four
                    // StandardSpace steps from the top.
                    _titleY = STANDARD_SPACE * 4;
                }

                TitleLabel.Layout(GetBounds(0, _titleY, width, checkTitleSize.Height));               
            }

            // Always reports the full size offered; a measure-only pass changes no state.
            return new Size(width, height);
        }
    }
}
