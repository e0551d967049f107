/*
 * Draws one numbered list entry: a filled circle painted on the canvas, a number label centred
 * over it and the entry text to its right. The circle diameter comes from the compact and
 * Chinese-language settings; layout uses that size unscaled, while Draw scales it to surface
 * pixels. Title and Number call MakeDirty after each change.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace VelbeVik.Controls.SubSections
{
    public class ProductBenefitItem : TileButtonBase2
    {
        private readonly ExtendedLabel _benefitLabel;
        private readonly ExtendedLabel _numberLabel;

        private static int CompactCircleSize
        {
            get
            {
                if (AppConstants.InChineseLanguage)
                {
                    return 18;
                }

                return 16;
            }
        }

        private static int CircleSize
        {
            get
            {
                if (AppConstants.InChineseLanguage)
                {
                    return 23;
                }

                return 19;
            }
        }

        public ProductBenefitItem()
        {
            ClearAllViews();

            _benefitLabel = new ExtendedLabel
            {
                IsSelectable = true,
                HorizontalTextAlignment = TextAlignment.Start,
                FontStyle = FontStyleProvider.FSStandard,
                Ellipsis = EllipsisMode.MultiLineClip
            };
            
            _numberLabel = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.SelectedBaseTextColor(),
                FontStyle = FontStyleProvider.FSStandardSingleLine,
            };

            Children.Add(_benefitLabel);
            Children.Add(_numberLabel);
        }

        protected override bool IsDrawable => true;

        public string Title
        {
            get => _benefitLabel.Text;
            set
            {
                // Tabs become single spaces; a null title stays null.
                _benefitLabel.Text = value?.Replace("\t", " ");
                MakeDirty();
            }
        }

        public string Number
        {
            get => _numberLabel.Text;
            set
            {
                _numberLabel.Text = value;
                MakeDirty();
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // Nothing is drawn before the control has a size.
            if (Width > 0 && Height > 0)
            {
                float circleSize = ScaleDimension(AppConstants.IsCompact ? CompactCircleSize : CircleSize);
                float radius = circleSize / 2;
                // The circle hugs the left edge, or the right edge in right-to-left layouts, with
                // its top at the surface top.
                float xPos = IsRightToLeft ? e.Info.Width - radius : radius;

                using var paint = Colors.BaseTextColor().ToSKColor().ToPaint();

                paint.IsAntialias = true;

                e.Surface.Canvas.DrawCircle(new SKPoint(xPos, radius), radius, paint);
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool performLayout, MeasureConstraint measureConstraint)
        {
            var numberMeasure = _numberLabel.MeasureText(width);

            int circleSize = AppConstants.IsCompact ? CompactCircleSize : CircleSize;

            float space = AppConstants.StandardSpace;
            double x = circleSize + space;
            var labelMeasure = _benefitLabel.MeasureText(width - x);

            // Top of both labels: the number is centred vertically in the circle, then moved down
            // by 1. With circle 19 and number height 15 this is 1 + 2 = 3.
            double y = 1 + (circleSize - numberMeasure.Height) / 2;

            // With blank entry text nothing is laid out, and the height is only this offset plus
            // StandardSpace.
            if (!string.IsNullOrWhiteSpace(_benefitLabel.Text))
            {
                // Centres the number horizontally in the circle; the switch then nudges the digits
                // 1 to 5 by fixed amounts, and any other text keeps the plain centre.
                double numberX = (circleSize - numberMeasure.Width) / 2;

                switch (_numberLabel.Text)
                {
                    case "2":
                        numberX -= 1;
                        break;
                    case "1":
                        numberX += 0.5;
                        break;
                    case "4":
                    case "5":
                    case "3":
                        numberX -= 1.5;
                        break;
                }

                _benefitLabel.Layout(GetBounds(x, y, labelMeasure.Width, labelMeasure.Height));
                _numberLabel.Layout(GetBounds(numberX, y, numberMeasure.Width, numberMeasure.Height));

                // The row's height follows the entry text rather than the circle, so the result is
                // the text bottom plus StandardSpace.
                y += labelMeasure.Height;
            }

            return new Size(width, y + AppConstants.StandardSpace);
        }
    }
}
