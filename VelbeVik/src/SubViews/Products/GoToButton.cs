/*
 * Draws a tile button with the title label at the left margin and the icon after the text,
 * separated by AppConstants.StandardSpace; in right-to-left mode the icon sits at x = 0 instead.
 * OnGoodLayout measures the label, stores the text size and control height, and places the label.
 * Draw then clears the background and paints the icon using the stored height. A layout pass must
 * therefore run before the first draw, or the icon is not centred vertically.
 */
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.FullTextSearch;
using SkiaSharp;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.SubViews.Products
{
    public partial class GoToButton : TileButton2
    {
        private Size _textSize;
        private double _controlHeight;

        public GoToButton()
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first, then applies the truncation and line-break
        /// settings to the title label.
        /// </summary>
        public GoToButton(Controls.Other.EllipsisMode titleEllipsisMode, LineBreakMode titleLineBreakMode) : this()
        {
            TitleLabel.Ellipsis = titleEllipsisMode;
            TitleLabel.LineBreakMode = titleLineBreakMode;
        }

        /// <summary>
        /// When true, OnGoodLayout positions the title label even on measure-only passes where
        /// shouldLayout is false.
        /// </summary>
        public bool IsRecycleElement { get; set; }

        protected override void OnHoverChanged(bool isHover)
        {
            if (Parent is FullTextSearchCellButton cell)
            {
                if (isHover)
                {
                    cell.PointerExited();
                }
                else
                {
                    cell.PointerEntered();
                }
            }

            base.OnHoverChanged(isHover);

            // The background color follows the new hover state after the base has handled the
            // change.
            BackgroundColor = isHover
                ? HoverColor
                : Color.Transparent;
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // With the NoHoverBackground style the canvas is not cleared at all. Otherwise pressed
            // wins over hovered, and both need the command to be enabled; a disabled or idle
            // button is cleared to transparent.
            if (Kind != TileButtonStyle.NoHoverBackground)
            {
                e.Surface.Canvas.Clear(IsCommandEnabled && IsPressed
                    ? Colors.SimplePressedColor().ToSKColor()
                    : IsCommandEnabled && IsHovered
                        ? Colors.SimpleHoverColor().ToSKColor()
                        : SKColors.Transparent);
            }

            if (Icon != null)
            {
                DrawIcon(e.Surface.Canvas);
            }
        }

        protected override void DrawIcon(SKCanvas canvas)
        {
            if (Width > 0 && Height > 0)
            {
                // The width available for text is Width minus the left margin, the gap and the
                // icon width. The result overwrites the size stored by OnGoodLayout.
                _textSize = TitleLabel.MeasureText(Width - Margin.Left - AppConstants.StandardSpace - (Icon?.ImageSize.Width ?? 0f), double.PositiveInfinity);

                double iconX = IsRightToLeft
                    ? 0
                    : Margin.Left + _textSize.Width + AppConstants.StandardSpace;

                // The y coordinate centres the icon within the stored control height; for example,
                // height 24 with a 16-high icon gives y = 4.
                Icon?.DrawIcon(canvas, true, new SKPoint((float)iconX, (float)(_controlHeight - Icon.ImageSize.Height) / 2), false, false, false);
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            _textSize = TitleLabel.MeasureText(width - Margin.Left - AppConstants.StandardSpace - (Icon?.ImageSize.Width ?? 0f), double.PositiveInfinity);

            // The height is the larger of the rounded-up text height and the icon height. For
            // example, text 17.3 rounds to 18 and an icon of 24 gives 24; the label is then offset
            // by (24 - 17.3) / 2 = 3.35.
            _controlHeight = Math.Max(Math.Ceiling(_textSize.Height), Icon?.ImageSize.Height ?? 0);

            if (shouldLayout || IsRecycleElement)
            {
                TitleLabel.Layout(GetBounds(Margin.Left, (_controlHeight - _textSize.Height) / 2, _textSize.Width, _textSize.Height));
            }

            // The desired size is text width + gap + icon width + horizontal margins, by control
            // height + vertical margins.
            return new Size(_textSize.Width + AppConstants.StandardSpace + (Icon?.ImageSize.Width ?? 0f) + Margin.HorizontalThickness, _controlHeight + Margin.VerticalThickness);
        }
    }
}
