using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using static System.Math;

namespace VelbeVik.SubViews.Events
{
    /// <summary>
    /// Provides a tappable cell that provides event details and triggerring the event flow when tapped.
    /// </summary>
    public class EventCellButton : TileButton2
    {
        private readonly ExtendedLabel _descriptionLabel;
        private readonly ExtendedLabel _dateLabel;

        private DateTime _startDate;
        private DateTime _endDate;
        
        public EventCellButton()
        {
            // This font size is overridden by FontStyle, which is set at the end of the
            // constructor.
            TitleLabel.FontSize = 19.0;
            TitleLabel.TextColor = AppConstants.ColorOrangeI1;

            _descriptionLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                TextColor = AppConstants.ColorGrey1,
                HorizontalTextAlignment = IsRightToLeft ? TextAlignment.End : TextAlignment.Start
            };

            TitleLabel.HorizontalTextAlignment = IsRightToLeft ? TextAlignment.End : TextAlignment.Start;
            
            Children.Add(_descriptionLabel);

            _dateLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                TextColor = AppConstants.ColorGrey3,
                HorizontalTextAlignment = IsRightToLeft ? TextAlignment.End : TextAlignment.Start
            };

            Children.Add(_dateLabel);

            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
        }

        private void UpdateDateText()
        {
            // Changing either date reformats the label using both dates.
            _dateLabel.Text = ConnectUtils.FormatDate(StartDate, EndDate);
        }

        /// <summary>
        /// Represents the start point of the event.
        /// </summary>
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value; 
                UpdateDateText();
            }
        }

        /// <summary>
        /// Represents the end point of the event.
        /// </summary>
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value; 
                UpdateDateText();
            }
        }

        /// <summary>
        /// Represents the description of the event.
        /// </summary>
        public string Description
        {
            get => _descriptionLabel.Text;
            set
            {
                _descriptionLabel.Text = value;
                ForceLayout();
            }
        }

        /// <summary>
        /// Calculates the required height of the cell based on the underlying content.
        /// </summary>
        /// <param name="width">The width available to the control.</param>
        /// <returns>Calculated height based upon the packed layout of the cell.</returns>
        public double CalculateHeight(double width)
        {
            // Must match the stack in OnGoodLayout: two content margins plus two gaps of 2 ×
            // StandardSpace each, which makes 4 × StandardSpace. Truncating drops fractional
            // pixels, as the layout does.
            return Truncate(_dateLabel.MeasureText(width - AppConstants.ContentMargin * 2, double.PositiveInfinity).Height + 
                   TitleLabel.MeasureText(width - AppConstants.ContentMargin * 2, double.PositiveInfinity).Height + 
                            _descriptionLabel.MeasureText(width - AppConstants.ContentMargin * 2, double.PositiveInfinity).Height +
                            4 * AppConstants.StandardSpace + 2 * AppConstants.ContentMargin);
        }

        protected override Size OnGoodLayout(double width, double height, bool performLayout,
            MeasureConstraint measureConstraint)
        {
            var newY = AppConstants.ContentMargin;

            //Lay out date label.
            var labelSize = _dateLabel.MeasureText(width - AppConstants.ContentMargin * 2, double.PositiveInfinity);
            // Children are laid out here on every pass, even when performLayout is false.
            _dateLabel.Layout(GetBounds(AppConstants.ContentMargin, newY, labelSize.Width, labelSize.Height));

            newY += labelSize.Height;

            newY += AppConstants.StandardSpace * 2;

            //Lay out title label.
            var titleLabelSize = TitleLabel.MeasureText(width - AppConstants.ContentMargin * 2, double.PositiveInfinity);
            TitleLabel.Layout(GetBounds(AppConstants.ContentMargin, newY, titleLabelSize.Width, titleLabelSize.Height));

            newY += titleLabelSize.Height;

            newY += AppConstants.StandardSpace * 2;

            //Lay out description label.
            var descriptionLabelSize = _descriptionLabel.MeasureText(width - AppConstants.ContentMargin * 2, double.PositiveInfinity);
            _descriptionLabel.Layout(GetBounds(AppConstants.ContentMargin, newY, descriptionLabelSize.Width, descriptionLabelSize.Height));

            newY += descriptionLabelSize.Height;

            newY += AppConstants.ContentMargin;

            // Truncated in the same way as CalculateHeight, so that both return the same height.
            return new Size(width, Truncate(newY));
        }
    }
}
