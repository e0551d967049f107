/*
 * A tile for an event list entry. It shows a date range, a multi-line title and an industry
 * subtitle stacked from the top. An optional RegisterButton sits at the right, centred vertically.
 * The texts and automation IDs are filled from an EventViewItem binding context. The layout
 * measures all parts against the same inset width, then stacks the labels, and returns the floored
 * stacked height.
 */
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Events;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Dashboard;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities.Image;
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    public class EventButton : BaseStackButton
    {
        protected ExtendedLabel DateLabel;
        protected ExtendedLabel IndustryLabel;

        protected TileButton2 RegisterButton;

        /// <summary>
        /// The labels are added to Children here. TitleLabel is inherited and only restyled.
        /// </summary>
        public EventButton()
        {
            IndustryLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSTileSubtitle,
                LineBreakMode = LineBreakMode.WordWrap
            };
            Children.Add(IndustryLabel);

            DateLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSTileSubtitle,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Children.Add(DateLabel);

            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            TitleLabel.Ellipsis = EllipsisMode.MultiLineEllipsis;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
        }

        protected override void OnBindingContextChanged()
        {
            // Any other binding context leaves the labels untouched.
            if (!(BindingContext is EventViewItem item))
            {
                return;
            }

            AutomationId = item.ElementId;

            TitleLabel.Text = item.Text;
            // Spaces are stripped for the automation ID, so the title text "Spring Fair" yields
            // "Label_Title_SpringFair".
            TitleLabel.AutomationId = "Label_Title_" + item.Text.Replace(" ", "");
            DateLabel.Text = PrepareDateText(item.StartDate, item.EndDate);
            DateLabel.AutomationId = "Label_Date_" + item.Text.Replace(" ", "");
            IndustryLabel.Text = item.Item.Industry;
        }

        /// <summary>
        /// DateTime.MinValue counts as a missing date. Both dates give "start - end", one date
        /// gives that date alone, and neither gives null.
        /// </summary>
        protected string PrepareDateText(DateTime startDate, DateTime endDate)
        {
            if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
            {
                return DateToString(startDate) + " - " + DateToString(endDate);
            }

            if (startDate != DateTime.MinValue)
            {
                return DateToString(startDate);
            }

            return endDate != DateTime.MinValue ? DateToString(endDate) : null;
        }

        private string DateToString(DateTime date)
        {
            return date.SafeToString("dd.MM.yyyy");
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The inset used on every side is three standard spaces. If StandardSpace were 4, the
            // inset would be 12, and a 300-wide tile would measure its labels at 276.
            var standardSpace = AppConstants.StandardSpace * 3;

            // The current Width is preferred once the tile has a size. The passed width is used
            // before the first layout.
            var xWidth = Width > 0 ? Width : width;

            double localY = standardSpace;

            // When RegisterButton is null, this request is null, and the button is neither
            // measured nor placed.
            var registerButtonSizeRequest = RegisterButton?.GoodMeasure(xWidth - 2 * standardSpace, height, MeasureConstraint.WidthAndHeightUpTo);

            var dateSizeRequest = DateLabel.MeasureText(xWidth - 2 * standardSpace, height);
            // The title gets less height than the other labels, reduced by one and a half insets.
            var titleSizeRequest = TitleLabel.MeasureText(xWidth - 2 * standardSpace, height - standardSpace * 1.5);
            var industrySizeRequest = IndustryLabel?.MeasureText(xWidth - 2 * standardSpace, height);

            if (shouldLayout)
            {
                DateLabel.Layout(GetBounds(standardSpace, localY, dateSizeRequest.Width, dateSizeRequest.Height));
            }
            localY += dateSizeRequest.Height;

            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(standardSpace, localY, titleSizeRequest.Width, titleSizeRequest.Height));
            }
            localY += titleSizeRequest.Height;

            // The industry height counts toward the returned size in both measure and layout passes.
            if (industrySizeRequest.HasValue && shouldLayout)
            {
                IndustryLabel.Layout(GetBounds(standardSpace, localY, industrySizeRequest.Value.Width, industrySizeRequest.Value.Height));
            }
            localY += industrySizeRequest?.Height ?? 0;

            if (registerButtonSizeRequest.HasValue && shouldLayout)
            {
                // The button is right-aligned one StandardSpace from the edge and centred on the
                // passed height. It does not add to localY, so it does not grow the tile.
                RegisterButton.Layout(GetBounds(width - registerButtonSizeRequest.Value.Width - AppConstants.StandardSpace, height / 2 - registerButtonSizeRequest.Value.Height / 2, registerButtonSizeRequest.Value.Width, registerButtonSizeRequest.Value.Height));
            }

            localY += standardSpace;

            // The height is rounded down to a whole unit after the bottom inset is added.
            localY = Math.Floor(localY);
            return new Size(width, localY);
        }
    }
}
