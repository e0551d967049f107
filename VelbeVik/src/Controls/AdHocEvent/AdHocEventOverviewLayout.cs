/*
 * Builds an event overview page section from a banner image, a title bar, a description label and
 * a calendar section with an add-to-calendar button. One routine, LayoutContent, both measures and
 * places the children, switched by shouldLayout, so GoodMeasure and LayoutChildren compute the
 * same geometry. Small screens stack all parts vertically; wider screens put the title and
 * description in a left column and the calendar section in a right column below the image, and the
 * taller column sets the height. CalendarInfoSection takes its command and visibility from an
 * AdHocEventOverviewViewModel binding context.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.AdHocEvent.ViewModels;
using VelbeVik.Base;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using static VelbeVik.Utilities.FontStyleProvider;


namespace VelbeVik.Controls.AdHocEvent
{
    /// <summary>
    /// The public string and date properties below only forward to the child views, so values set
    /// here are stored and read from those children.
    /// </summary>
    public class AdHocEventOverviewLayout : BasicDynamicLayout, IDynamicMeasure
    {
        private readonly ProductTitleBar _titleBar;
        private readonly ExtendedLabel _description;
        private readonly FocalImageButton _image;
        private readonly CalendarInfoSection _calendarInfo;

        public AdHocEventOverviewLayout()
        {
            BackgroundColor = Colors.BackgroundColor();
            _image = new FocalImageButton()
            {
                ScalingMode = ScalingModeKind.Fill,
            };
            Children.Add(_image);
            _titleBar = new ProductTitleBar(true)
            {
                BackgroundColor = Colors.BackgroundColor(),
                AutomationId = "AdHocEventTitleBar"
            };
            Children.Add(_titleBar);
            _description = new ExtendedLabel()
            {
                FontStyle = FSCarouselStandardText,
                BackgroundColor = Colors.BackgroundColor(),
                AutomationId = "AdHocEventDescriptionLabel"
            };
            Children.Add(_description);
            _calendarInfo = new CalendarInfoSection();
            Children.Add(_calendarInfo);
        }

        public string Title
        {
            get => _titleBar.Title;
            set => _titleBar.Title = value;
        }

        public string Subtitle
        {
            get => _titleBar.Subtitle;
            set => _titleBar.Subtitle = value;
        }

        public string Description
        {
            get => _description.Text;
            set => _description.Text = value;
        }

        public string ImagePath
        {
            get => _image.ImagePath;
            set => _image.ImagePath = value;
        }

        public string BannerText
        {
            get => _calendarInfo.Text;
            set => _calendarInfo.Text = value;
        }

        public DateTime EventDateTime
        {
            get => _calendarInfo.EventDateTime;
            set => _calendarInfo.EventDateTime = value;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // x and y are ignored: children are placed relative to this layout's own origin, with
            // the image at (0, 0).
            LayoutContent(width, height, true);
        }

        /// <summary>
        /// Returns the total height needed for the given width; with shouldLayout false it only
        /// measures, and GoodMeasure depends on that.
        /// </summary>
        private Size LayoutContent(double width, double height, bool shouldLayout)
        {
            var margin = AppConstants.ContentMargin;
            // The small-screen branch returns early; the unnamed block after it is the wide-screen
            // layout.
            if (AppConstants.IsSmallScreen)
            {
                double verticalOffset;

                //image
                var imageHeight = Math.Round(width / 5d);
                if (shouldLayout)
                    _image.Layout(new Rectangle(0, 0, width, imageHeight));
                verticalOffset = imageHeight + 0.5 * margin;

                //titlebar
                var titleBarSize = _titleBar.GoodMeasure(width - 2 * margin, double.PositiveInfinity);
                if (shouldLayout)
                    _titleBar.Layout(new Rectangle(margin, verticalOffset, titleBarSize.Width, titleBarSize.Height));
                verticalOffset += titleBarSize.Height + AppConstants.StandardSpace;


                //description
                var descriptionSize = _description.MeasureText(width - margin * 2, double.PositiveInfinity);
                if (shouldLayout)
                    _description.Layout(new Rectangle(margin, verticalOffset, descriptionSize.Width,
                        descriptionSize.Height));
                verticalOffset += descriptionSize.Height + margin;

                //add to calendar banner
                var calendarInfoSectionSize =
                    _calendarInfo.GoodMeasure(width - 2 * margin, double.PositiveInfinity,
                        MeasureConstraint.Width);
                if (shouldLayout)
                    _calendarInfo.Layout(new Rectangle((width - calendarInfoSectionSize.Width) / 2, verticalOffset,
                        calendarInfoSectionSize.Width, calendarInfoSectionSize.Height));
                verticalOffset += calendarInfoSectionSize.Height + margin;

                // The returned height includes a margin below the calendar section.
                return new Size(width, verticalOffset);
            }

            {
                //image
                var imageHeight = Math.Round(width / 4d);
                if (shouldLayout)
                    _image.Layout(new Rectangle(0, 0, width, imageHeight));

                //titlebar
                var headerAndDate = imageHeight;
                // The title bar takes 60 % of the full width and is placed at x = 0, not inset by
                // a margin like the other children.
                var titleBarSize = _titleBar.GoodMeasure(width * 0.6, height, MeasureConstraint.Width);
                // The calendar column gets 35 % of the width left after three margins (left, gap,
                // right); e.g. width 1000 and margin 20 give 940 × 0.35 = 329.
                var dateSize = _calendarInfo.GoodMeasure((width - 3.0 * margin) * 0.35, double.PositiveInfinity,
                    MeasureConstraint.Width);
                if (shouldLayout)
                {
                    _titleBar.Layout(new Rectangle(0, headerAndDate + margin, width * 0.6,
                        titleBarSize.Height));
                    // Right-aligned to one margin from the edge and placed one margin lower than
                    // the title bar.
                    _calendarInfo.Layout(new Rectangle(width - margin - dateSize.Width, headerAndDate + 2 * margin,
                        dateSize.Width, dateSize.Height));
                }

                // Bottom of the calendar column: image, two margins above the section, its height
                // and one margin below.
                var headerHeight = headerAndDate + 3 * margin + dateSize.Height;
                // headerAndDate now becomes the top of the description, 1.5 margins under the
                // title bar.
                headerAndDate += titleBarSize.Height + 1.5 * margin;

                //description
                var descriptionSize = _description.MeasureText((width - 3.0 * margin) * 0.65, double.PositiveInfinity);
                if (shouldLayout)
                    _description.Layout(new Rectangle(margin, headerAndDate, descriptionSize.Width,
                        descriptionSize.Height));
                headerAndDate += descriptionSize.Height + margin;
                // The taller column wins, so a long calendar section next to a short description
                // is not cut off.
                headerAndDate = Math.Max(headerAndDate, headerHeight);

                return new Size(width, headerAndDate);
            }
        }

        public Size GoodMeasure(double width, double height,
            MeasureConstraint measureConstraint = MeasureConstraint.Width)
        {
            // measureConstraint is ignored; measuring is always a layout pass with shouldLayout
            // false.
            return LayoutContent(width, height, false);
        }
    }

    #region BasicControls

    /// <summary>
    /// Card with a calendar icon, a title text next to it and a centred add-to-calendar button
    /// beneath.
    /// </summary>
    public class CalendarInfoSection : TileButtonBase2
    {
        private readonly TileButton2 _addToCalendarButton;
        private readonly IconButton _calendarImage;

        public CalendarInfoSection()
        {
            BackgroundColor = Colors.ControlsBackgroundColor();
            TitleLabel.FontStyle = FSSubTitle;
            _addToCalendarButton = new TileButton2()
            {
                Kind = TileButton2.TileButtonStyle.Engage,
                Ellipsis = EllipsisMode.MultiLineClip,
                TranslationKey = "AdHoc_AddToCalendar",
                FontStyle = FSHeader
            };
            _calendarImage = new IconButton()
            {
                BackgroundColor = Color.Transparent,
                Icon = SvgImageProvider.CarouselEventsImage0,
            };
            Children.Add(_calendarImage);
            Children.Add(_addToCalendarButton);
        }

        protected override bool IsDrawable => false;

        public DateTime EventDateTime { get; set; }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // Inner margin is two StandardSpace units.
            var margin = AppConstants.StandardSpace * 2;
            // The icon is laid out as a square using its width for both sides.
            var imageSize = _calendarImage.Icon.ImageSize.Width;

            double yOffset = margin;

            if (shouldLayout)
                _calendarImage.Layout(new Rectangle(margin, yOffset, imageSize,imageSize));

            // Text width leaves one margin at the left, half a margin between icon and text and
            // one at the right, so the text's right edge lands at width − margin.
            var textSize = TitleLabel.MeasureText(width - imageSize - 2.5 * margin, double.PositiveInfinity);
            var addToCalendarButtonSize =
                _addToCalendarButton.GoodMeasure(width - 2 * margin, double.PositiveInfinity, MeasureConstraint.Width);
            if (shouldLayout)
                TitleLabel.Layout(GetBounds(1.5 * margin + imageSize, yOffset + 0.5 * margin, textSize.Width, textSize.Height));
            // The row is as tall as the taller of icon and text, followed by a margin before the
            // button.
            yOffset += Math.Max(imageSize, textSize.Height) +
                           margin;
            if (shouldLayout)
                _addToCalendarButton.Layout(GetBounds((width - addToCalendarButtonSize.Width) / 2, yOffset,
                    addToCalendarButtonSize.Width, addToCalendarButtonSize.Height));

            // Total height: top margin, icon/text row, margin, button, bottom margin.
            return new Size(width,yOffset + addToCalendarButtonSize.Height + margin);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context leaves the button command and visibility as they were.
            if (BindingContext is AdHocEventOverviewViewModel vm)
            {
                _addToCalendarButton.Command = vm.AddToCalendarCommand;
                // The section is hidden when the view model has no start date.
                IsVisible = vm.EventStartDateTime != null;
            }
        }
    }

    #endregion
}
