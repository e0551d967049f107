/*
 * Shows four caption and value pairs: app version, content version, content last updated and last
 * update. Captions are localized at construction, and values are set later through the four string
 * properties. Layout measures all eight labels. If the widest caption and the widest value fit
 * side by side, each caption and its value share a row in two columns; otherwise all eight labels
 * stack in one column. Rows start at LabelMargin.Top, with LabelMargin.Bottom as the gap between
 * rows.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.Controls.SubSections
{
    public class SettingsUpdateInfoLabel : TileButtonBase2
    {
        private ExtendedLabel appVersionDescLabel;
        private ExtendedLabel appVersionTextLabel;
        private ExtendedLabel contentVersionDescLabel;
        private ExtendedLabel contentVersionTextLabel;
        private ExtendedLabel contentLastUpdatedDescLabel;
        private ExtendedLabel contentLastUpdatedTextLabel;
        private ExtendedLabel lastUpdateDescLabel;
        private ExtendedLabel lastUpdateTextLabel;

        /// <summary>
        /// Left and Top offset the content and Bottom separates rows. The horizontal total is taken
        /// off the width when labels are measured and added to each column's widest label.
        /// </summary>
        public Thickness LabelMargin { get; set; }

        protected override bool IsDrawable => false;

        /// <summary>
        /// The four value properties read and write the value labels' Text directly; each starts
        /// empty.
        /// </summary>
        public string AppVersionNumber
        {
            get { return appVersionTextLabel.Text; }
            set { appVersionTextLabel.Text = value; }
        }

        public string ContentVersionText
        {
            get { return contentVersionTextLabel.Text; }
            set { contentVersionTextLabel.Text = value; }
        }

        public string ContentLastUpdatedText
        {
            get { return contentLastUpdatedTextLabel.Text; }
            set { contentLastUpdatedTextLabel.Text = value; }
        }

        public string LastUpdateText
        {
            get { return lastUpdateTextLabel.Text; }
            set { lastUpdateTextLabel.Text = value; }
        }

        /// <summary>
        /// Captions get localized text now, and values stay empty until their properties are set.
        /// All eight labels are added in caption-then-value order.
        /// </summary>
        public SettingsUpdateInfoLabel()
        {
            appVersionDescLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Settings_AppVersion_Text".Localize()
            };
            Children.Add(appVersionDescLabel);

            appVersionTextLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(appVersionTextLabel);

            contentVersionDescLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Settings_ContentVersion_Text".Localize()
            };
            Children.Add(contentVersionDescLabel);

            contentVersionTextLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(contentVersionTextLabel);

            contentLastUpdatedDescLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Settings_ContentLastUpdated_Text".Localize()
            };
            Children.Add(contentLastUpdatedDescLabel);

            contentLastUpdatedTextLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(contentLastUpdatedTextLabel);

            lastUpdateDescLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Settings_LastUpdate_Text".Localize()
            };
            Children.Add(lastUpdateDescLabel);

            lastUpdateTextLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(lastUpdateTextLabel);
        }

        /// <summary>
        /// Written on every layout pass and read only within that same pass.
        /// </summary>
        private Size appVersionDescSize;
        private Size appVersionTextSize;
        private Size contentVersionDescSize;
        private Size contentVersionTextSize;
        private Size contentLastUpdatedDescSize;
        private Size contentLastUpdatedTextSize;
        private Size lastUpdateDescSize;
        private Size lastUpdateTextSize;
        /// <summary>
        /// Widest caption and widest value, each plus LabelMargin.HorizontalThickness; their sum
        /// decides between the two layouts.
        /// </summary>
        private double descLabelsMaxWidthWithMargin;
        private double textLabelsMaxWidthWithMargin;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Every label is measured against the width less the horizontal margins, with
            // unbounded height, so its measured height is not capped.
            appVersionDescSize = appVersionDescLabel.MeasureText(width - LabelMargin.HorizontalThickness, double.PositiveInfinity);
            appVersionTextSize = appVersionTextLabel.MeasureText(width - LabelMargin.HorizontalThickness, double.PositiveInfinity);
            contentVersionDescSize = contentVersionDescLabel.MeasureText(width - LabelMargin.HorizontalThickness, double.PositiveInfinity);
            contentVersionTextSize = contentVersionTextLabel.MeasureText(width - LabelMargin.HorizontalThickness, double.PositiveInfinity);
            contentLastUpdatedDescSize = contentLastUpdatedDescLabel.MeasureText(width - LabelMargin.HorizontalThickness, double.PositiveInfinity);
            contentLastUpdatedTextSize = contentLastUpdatedTextLabel.MeasureText(width - LabelMargin.HorizontalThickness, double.PositiveInfinity);
            lastUpdateDescSize = lastUpdateDescLabel.MeasureText(width - LabelMargin.HorizontalThickness, double.PositiveInfinity);
            lastUpdateTextSize = lastUpdateTextLabel.MeasureText(width - LabelMargin.HorizontalThickness, double.PositiveInfinity);

            descLabelsMaxWidthWithMargin = new double[] { appVersionDescSize.Width, contentVersionDescSize.Width, contentLastUpdatedDescSize.Width, lastUpdateDescSize.Width }.Max() + LabelMargin.HorizontalThickness;
            textLabelsMaxWidthWithMargin = new double[] { appVersionTextSize.Width, contentVersionTextSize.Width, contentLastUpdatedTextSize.Width, lastUpdateTextSize.Width }.Max() + LabelMargin.HorizontalThickness;

            // x stays at the left margin for the whole pass, so every caption shares that left
            // edge, and in the stacked layout so does every value.
            var y = LabelMargin.Top;
            var x = LabelMargin.Left;
            // The comparison is strict, so when the two columns would exactly fill the width the
            // stacked layout is used. Example: width 400, captions 140 and values 250 (margins
            // included) sum to 390, so two columns are used.
            if (descLabelsMaxWidthWithMargin + textLabelsMaxWidthWithMargin < width)
            {

                // The value column starts at half the width, unless the captions are wider than
                // that or the values need more room. At width 400 with captions 140, textX is 200; with captions 230, textX is
                // 230. The left margin is added on top of textX.
                var textX = Math.Max(descLabelsMaxWidthWithMargin, Math.Min(width / 2, width - textLabelsMaxWidthWithMargin));

                // With that example, textX is max(140, min(200, 150)) = 150: the values need more
                // than half the width, so their column starts earlier. Captions get all of textX
                // as their width, so the two columns meet without a gap.
                appVersionDescLabel.Layout(GetBounds(x, y, textX, appVersionDescSize.Height));
                // The value column's width makes it end exactly LabelMargin.Right from the right
                // edge: Left + textX + (width minus textX minus horizontal margins).
                appVersionTextLabel.Layout(GetBounds(x + textX, y, width - textX - LabelMargin.HorizontalThickness, appVersionTextSize.Height));
                // Row height is the taller label of the pair, so a taller caption or value pushes
                // the next row down.
                y += Math.Max(appVersionDescSize.Height, appVersionTextSize.Height) + LabelMargin.Bottom;

                contentVersionDescLabel.Layout(GetBounds(x, y, textX, contentVersionDescSize.Height));
                contentVersionTextLabel.Layout(GetBounds(x + textX, y, width - textX - LabelMargin.HorizontalThickness, contentVersionTextSize.Height));
                y += Math.Max(contentVersionDescSize.Height, contentVersionTextSize.Height) + LabelMargin.Bottom;

                contentLastUpdatedDescLabel.Layout(GetBounds(x, y, textX, contentLastUpdatedDescSize.Height));
                contentLastUpdatedTextLabel.Layout(GetBounds(x + textX, y, width - textX - LabelMargin.HorizontalThickness, contentLastUpdatedTextSize.Height));
                y += Math.Max(contentLastUpdatedDescSize.Height, contentLastUpdatedTextSize.Height) + LabelMargin.Bottom;

                lastUpdateDescLabel.Layout(GetBounds(x, y, textX, lastUpdateDescSize.Height));
                lastUpdateTextLabel.Layout(GetBounds(x + textX, y, width - textX - LabelMargin.HorizontalThickness, lastUpdateTextSize.Height));
                // The last row adds no Bottom gap.
                y += Math.Max(lastUpdateDescSize.Height, lastUpdateTextSize.Height);
            }
            else
            {
                // Stacked layout: each label gets its own row at the full width, with each caption
                // above its value.
                appVersionDescLabel.Layout(GetBounds(x, y, width, appVersionDescSize.Height));
                y += appVersionDescSize.Height + LabelMargin.Bottom;

                appVersionTextLabel.Layout(GetBounds(x, y, width, appVersionTextSize.Height));
                y += appVersionTextSize.Height + LabelMargin.Bottom;

                contentVersionDescLabel.Layout(GetBounds(x, y, width, contentVersionDescSize.Height));
                y += contentVersionDescSize.Height + LabelMargin.Bottom;

                contentVersionTextLabel.Layout(GetBounds(x, y, width, contentVersionTextSize.Height));
                y += contentVersionTextSize.Height + LabelMargin.Bottom;

                contentLastUpdatedDescLabel.Layout(GetBounds(x, y, width, contentLastUpdatedDescSize.Height));
                y += contentLastUpdatedDescSize.Height + LabelMargin.Bottom;

                contentLastUpdatedTextLabel.Layout(GetBounds(x, y, width, contentLastUpdatedTextSize.Height));
                y += contentLastUpdatedTextSize.Height + LabelMargin.Bottom;

                lastUpdateDescLabel.Layout(GetBounds(x, y, width, lastUpdateDescSize.Height));
                y += lastUpdateDescSize.Height + LabelMargin.Bottom;

                lastUpdateTextLabel.Layout(GetBounds(x, y, width, lastUpdateTextSize.Height));
                y += lastUpdateTextSize.Height;
            }

            // Height is truncated toward zero, so 123.7 becomes 123. The returned width is always
            // the offered width.
            return new Size(width, Math.Truncate(y));
        }
    }
}
