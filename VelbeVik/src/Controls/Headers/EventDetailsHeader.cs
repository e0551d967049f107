/*
 * Builds an event details header from an EventDetailsViewModel: a title, location, description,
 * contact and website block, and a features block with start and end dates over a background box.
 * The constructor creates the labels once. OnBindingContextChanged fills their text and attaches
 * the website tap command. OnGoodLayout picks a single-column layout on compact or small screens
 * and a two-column layout otherwise. Both helpers reset and advance the shared _position field,
 * and OnGoodLayout then truncates it into the returned height, so each helper must leave _position
 * at the bottom of the content it counts.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Events;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Point = Xamarin.Forms.Point;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.Headers;

public class EventDetailsHeader : TileButton2
{
    /// <summary>
    /// Running vertical offset written by SmallScreenLayout and LargeScreenLayout and read by
    /// OnGoodLayout; each helper starts it at ContentMargin and adds every placed label's height
    /// and spacing.
    /// </summary>
    private double _position;

    public EventDetailsHeader()
    {
        BackgroundColor = Colors.BackgroundColor();

        // The title label comes from TileButton2; it is restyled here to wrap at the start edge
        // and end with an ellipsis over several lines.
        TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
        TitleLabel.LineBreakMode = LineBreakMode.WordWrap;

        TitleLabel.FontStyle = FontStyleProvider.FSHeader;
        TitleLabel.Ellipsis = Other.EllipsisMode.MultiLineEllipsis;

        // Description and location start empty and get their text only in OnBindingContextChanged.
        DescriptionLabel = new ExtendedLabel
        {
            Text = string.Empty,
            HorizontalTextAlignment = TextAlignment.Start,
            TextColor = Colors.BaseTextColor(),
            LineBreakMode = LineBreakMode.WordWrap,
            Justify = true,
            FontStyle = FontStyleProvider.FSStandard,
        };
        Children.Add(DescriptionLabel);

        LocationLabel = new ExtendedLabel
        {
            Text = string.Empty,
            HorizontalTextAlignment = TextAlignment.Start,
            TextColor = Colors.BaseTextColor(),
            LineBreakMode = LineBreakMode.WordWrap,
            Justify = true,
            FontStyle = FontStyleProvider.FSBusinessCircleItemTitle
        };
        Children.Add(LocationLabel);

        // Contact and website headings are fixed localized text; only WebsiteLabel below receives
        // bound data.
        ContactInformationLabel = new ExtendedLabel
        {
            Text = "EventPage_ContactInformationLabel".Localize(),
            HorizontalTextAlignment = TextAlignment.Start,
            TextColor = Colors.BaseTextColor(),
            LineBreakMode = LineBreakMode.WordWrap,
            Justify = true,
            FontStyle = FontStyleProvider.FSTileTitle
        };
        Children.Add(ContactInformationLabel);

        WebsiteTitleLabel = new ExtendedLabel
        {
            Text = "EventPage_WebsiteLabel".Localize(),
            HorizontalTextAlignment = TextAlignment.Start,
            TextColor = Colors.BaseTextColor(),
            LineBreakMode = LineBreakMode.WordWrap,
            Justify = true,
            FontStyle = FontStyleProvider.FSStandard
        };
        Children.Add(WebsiteTitleLabel);

        // WebsiteLabel uses the hypertext color and is not justified, because it shows the
        // organizer URL that the tap recognizer opens.
        WebsiteLabel = new ExtendedLabel
        {
            Text = string.Empty,
            HorizontalTextAlignment = TextAlignment.Start,
            TextColor = Colors.HypertextColor(),
            LineBreakMode = LineBreakMode.WordWrap,
            FontStyle = FontStyleProvider.FSStandard
        };
        Children.Add(WebsiteLabel);

        // The box is added before the features and date labels, so it comes earlier in Children
        // than the text placed over it.
        RightPaneBox = new BoxView {BackgroundColor = Colors.BackgroundColor()};
        Children.Add(RightPaneBox);

        FeaturesLabel = new ExtendedLabel
        {
            Text = "EventPage_FeaturesLabel".Localize(),
            HorizontalTextAlignment = TextAlignment.Start,
            FontStyle = FontStyleProvider.FSTileTitle
        };
        Children.Add(FeaturesLabel);

        // The date labels first show only their localized prefix and ": "; binding later replaces
        // this with the prefix plus the date.
        StartDateLabel = new ExtendedLabel
        {
            Text = "EventPage_StartDateLabel".Localize() + ": ",
            HorizontalTextAlignment = TextAlignment.Start,
            FontStyle = FontStyleProvider.FSStandard
        };
        Children.Add(StartDateLabel);

        EndDateLabel = new ExtendedLabel
        {
            Text = "EventPage_EndDateLabel".Localize() + ": ",
            HorizontalTextAlignment = TextAlignment.Start,
            FontStyle = FontStyleProvider.FSStandard
        };
        Children.Add(EndDateLabel);
    }

    /// <summary>
    /// Both branches lay out every child whatever shouldLayout says, and height is not read; the
    /// result is the full width and _position truncated, so 412.7 gives 412.
    /// </summary>
    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
        if (AppConstants.IsCompact || AppConstants.IsSmallScreen)
        {
            SmallScreenLayout(width);
        }
        else
        {
            LargeScreenLayout(width);
        }

        return new Size(width, System.Math.Truncate(_position));
    }

    /// <summary>
    /// Single column: each label spans width minus one margin per side and is stacked below the
    /// last, so a width of 360 with a 16 margin gives 328 for every label.
    /// </summary>
    private void SmallScreenLayout(double width)
    {
        _position = AppConstants.ContentMargin;

        var inputWidth = width - AppConstants.ContentMargin * 2;
        var size = TitleLabel.MeasureText(inputWidth, double.PositiveInfinity);

        TitleLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, inputWidth, size.Height));
        _position += size.Height;

        _position += AppConstants.ContentMargin / 2;

        size = LocationLabel.MeasureText(inputWidth, double.PositiveInfinity);
        LocationLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, inputWidth, size.Height));
        _position += size.Height;

        _position += AppConstants.ContentMargin / 2;

        size = DescriptionLabel.MeasureText(inputWidth, double.PositiveInfinity);
        DescriptionLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, inputWidth, size.Height));
        _position += size.Height;

        _position += AppConstants.ContentMargin;

        // The contact label's height is added to _position and a ContentMargin follows it,
        // so the website title starts one margin below the contact label's bottom.
        size = ContactInformationLabel.MeasureText(inputWidth, double.PositiveInfinity);
        ContactInformationLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, inputWidth, size.Height));
        _position += size.Height;

        _position += AppConstants.ContentMargin;

        size = WebsiteTitleLabel.MeasureText(inputWidth, double.PositiveInfinity);
        WebsiteTitleLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, inputWidth, size.Height));
        _position += size.Height;

        size = WebsiteLabel.MeasureText(inputWidth, double.PositiveInfinity);
        WebsiteLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, inputWidth, size.Height));
        _position += WebsiteLabel.Height;

        _position += AppConstants.ContentMargin;

        // Remembers where the features block begins so the background box can span from here to
        // the final offset.
        var rightPaneStart = _position;

        size = FeaturesLabel.MeasureText(inputWidth, double.PositiveInfinity);
        FeaturesLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, inputWidth, size.Height));
        _position += FeaturesLabel.Height;

        _position += AppConstants.ContentMargin / 2;

        size = StartDateLabel.MeasureText(inputWidth, double.PositiveInfinity);
        // Date labels take their measured text width rather than inputWidth, so they are only as
        // wide as their text.
        StartDateLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, size.Width, size.Height));
        _position += StartDateLabel.Height;

        _position += AppConstants.ContentMargin / 2;

        size = EndDateLabel.MeasureText(inputWidth, double.PositiveInfinity);
        EndDateLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, size.Width, size.Height));
        _position += size.Height;

        _position += AppConstants.ContentMargin;

        // The box runs the full width from x 0 and covers the features label, both dates and the
        // closing margin.
        RightPaneBox.Layout(GetBounds(0, rightPaneStart, width, _position - rightPaneStart));
    }

    /// <summary>
    /// Two columns split at width / 2, each one width / 2 minus two margins wide; for width 1000
    /// and margin 20 that is 460, with the right column starting at x 520. The left column is
    /// tracked in _position and the right one in rightPanelPosition.
    /// </summary>
    private void LargeScreenLayout(double width)
    {
        _position = AppConstants.ContentMargin;

        // In this layout the box fills the right half from the top as a square of side width / 2,
        // whatever the height of the content.
        RightPaneBox.Layout(GetBounds(width / 2, 0, width / 2, width / 2));

        var size = TitleLabel.MeasureText(width / 2 - AppConstants.ContentMargin * 2, double.PositiveInfinity);
        TitleLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, width / 2 - AppConstants.ContentMargin * 2, size.Height));

        size = FeaturesLabel.MeasureText(width / 2 - AppConstants.ContentMargin * 2, double.PositiveInfinity);
        FeaturesLabel.Layout(GetBounds(width / 2 + AppConstants.ContentMargin, _position, width / 2 - AppConstants.ContentMargin * 2, size.Height));

        // The right column starts at the same top as the title, and the dates go below the
        // features label with half a margin between.
        var rightPanelPosition = _position + FeaturesLabel.Height;
        rightPanelPosition += AppConstants.ContentMargin / 2;

        // TitleLabel.Height is the height the Layout call above just gave it.
        _position += TitleLabel.Height;
        _position += AppConstants.ContentMargin / 2;

        var locationSize = LocationLabel.MeasureText(width / 2 - AppConstants.ContentMargin * 2, double.PositiveInfinity);
        LocationLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, width / 2 - AppConstants.ContentMargin * 2, locationSize.Height));


        size = StartDateLabel.MeasureText(width / 2 - AppConstants.ContentMargin * 2, double.PositiveInfinity);
        StartDateLabel.Layout(GetBounds(width / 2 + AppConstants.ContentMargin, rightPanelPosition, size.Width, size.Height));
        rightPanelPosition += StartDateLabel.Height;
        rightPanelPosition += AppConstants.ContentMargin / 2;

        size = EndDateLabel.MeasureText(width / 2 - AppConstants.ContentMargin * 2, double.PositiveInfinity);
        EndDateLabel.Layout(GetBounds(width / 2 + AppConstants.ContentMargin, rightPanelPosition, size.Width, size.Height));

        // Only the left column advances _position, so the returned height follows the left column
        // alone.
        _position += locationSize.Height;

        _position += AppConstants.ContentMargin / 2;

        size = DescriptionLabel.MeasureText(width / 2 - AppConstants.ContentMargin * 2, double.PositiveInfinity);
        DescriptionLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, width / 2 - AppConstants.ContentMargin * 2, size.Height));
        _position += size.Height;

        _position += AppConstants.ContentMargin / 2;

        size = ContactInformationLabel.MeasureText(width / 2 - AppConstants.ContentMargin * 2, double.PositiveInfinity);
        ContactInformationLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, width / 2 - AppConstants.ContentMargin * 2, size.Height));
        _position += size.Height;

        _position += AppConstants.ContentMargin;

        size = WebsiteTitleLabel.MeasureText(width / 2 - AppConstants.ContentMargin * 2, double.PositiveInfinity);
        WebsiteTitleLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, width / 2 - AppConstants.ContentMargin * 2, size.Height));
        _position += WebsiteTitleLabel.Height;

        size = WebsiteLabel.MeasureText(width / 2 - AppConstants.ContentMargin * 2, double.PositiveInfinity);
        WebsiteLabel.Layout(GetBounds(AppConstants.ContentMargin, _position, width/2 - AppConstants.ContentMargin * 2, size.Height));
        // This layout adds no trailing margin after the website label, unlike the single-column
        // one.
        _position += size.Height;
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Any other binding context leaves the labels as they were.
        if (!(BindingContext is EventDetailsViewModel ctx))
            return;

        TitleLabel.Text = ctx.Item.Name;

        LocationLabel.Text = ctx.Location;
        DescriptionLabel.Text = ctx.Item.Details;
        WebsiteLabel.Text = ctx.Item.OrganizerUrl;
        // Earlier tap recognizers are removed before a new one is added on each binding change,
        // so only the current command is attached.
        WebsiteLabel.GestureRecognizers.Clear();
        // The tap passes OrganizerUrl as the parameter of BrowseCommand.
        WebsiteLabel.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = ctx.BrowseCommand,
            CommandParameter = ctx.Item.OrganizerUrl
        });


        // The dates follow the same localized prefix set in the constructor; each binding
        // replaces the whole text.
        StartDateLabel.Text = "EventPage_StartDateLabel".Localize() + ": " + ctx.StartDate;
        EndDateLabel.Text = "EventPage_EndDateLabel".Localize() + ": " + ctx.EndDate;
    }

    /// <summary>
    /// These protected fields are set only in the constructor and are visible to subclasses.
    /// </summary>
    protected ExtendedLabel DescriptionLabel;
    protected ExtendedLabel LocationLabel;
    protected ExtendedLabel EndDateLabel;
    protected ExtendedLabel FeaturesLabel;
    protected BoxView RightPaneBox;
    protected ExtendedLabel StartDateLabel;
    protected ExtendedLabel ContactInformationLabel;
    protected ExtendedLabel WebsiteTitleLabel;
    protected ExtendedLabel WebsiteLabel;
}
