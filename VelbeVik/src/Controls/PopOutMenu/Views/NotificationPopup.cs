/*
 * Builds a notification popup from a bound NotificationPopOutContext: a centered title, the
 * message split into plain and tappable link labels, an optional titled link, one label per
 * product, and an OK button. Binding creates the labels and collects every label except the title
 * in _contentLabels in creation order. The layout pass then stacks the title, those labels and the
 * button from top to bottom in that order. GetControlPositions reads the laid-out label bounds
 * back for keyboard handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu.Views
{
    public class NotificationPopup : PopOutMenuBase, IKeyboardAware
    {
        /// <summary>
        /// Holds each message, link and product label in creation order, which is the top-to-bottom
        /// order the layout pass uses; the title and OK button are kept outside it.
        /// </summary>
        private readonly List<ExtendedLabel> _contentLabels;
        private TileButton2 _okButton;

        public NotificationPopup()
        {
            BackgroundColor = Colors.ControlsBackgroundColor();
            _contentLabels = new List<ExtendedLabel>();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The context may be missing; the null-conditional reads below then leave the title
            // empty and skip the message, link and product sections.
            var bindingContext = BindingContext as NotificationPopOutContext;

            TitleLabel = new ExtendedLabel
            {
                Text = bindingContext?.Title,
                TextColor = Colors.BaseTextColor(),
                FontStyle = FontStyleProvider.FSHeader,
            };

            Children.Add(TitleLabel);

            // Each newline-separated line is handled on its own, so plain text is never merged
            // across lines.
            var lines = bindingContext?.Message.Split(new[] {'\n'});

            if (lines != null)
            {
                foreach (var line in lines)
                {
                    // An empty separator array splits on whitespace, and RemoveEmptyEntries drops
                    // the gaps that repeated spaces leave.
                    var words = line.Split(new char[] {},StringSplitOptions.RemoveEmptyEntries);

                    var stringBuilder = new StringBuilder();

                    if (words != null)
                    {
                        foreach (var word in words)
                        {
                            // A word counts as a link only if it is an absolute URI whose scheme
                            // starts with http. The text buffered before it is flushed first as a
                            // plain label, which is empty if the link opens the line. A line of
                            // words A, a link, B yields the labels " A", the link and " B".
                            if (Uri.IsWellFormedUriString(word.Trim(),UriKind.Absolute) && new Uri(word.Trim()).Scheme.StartsWith("http"))
                            {
                                var contentLabel = new ExtendedLabel { Text = stringBuilder.ToString(), TextColor = Colors.BaseTextColor(), FontStyle = FontStyleProvider.FSCarouselStandardText };
                                _contentLabels.Add(contentLabel);
                                Children.Add(contentLabel);
                                
                                var hyperLabel = new ExtendedLabel { Text = word.Trim(), TextColor = Colors.HypertextColor(), TextDecorations = TextDecorations.Underline, FontStyle = FontStyleProvider.FSCarouselStandardText };
                                // A tap passes the trimmed link text to the context's
                                // OpenLinkCommand.
                                hyperLabel.GestureRecognizers.Add(new TapGestureRecognizer{Command = bindingContext.OpenLinkCommand, CommandParameter = word.Trim()});
                                _contentLabels.Add(hyperLabel);
                                Children.Add(hyperLabel);

                                stringBuilder.Clear();
                            }
                            else
                            {
                                // Each plain word is prefixed with a space, so buffered text
                                // always starts with one leading space.
                                stringBuilder.Append(" " + word);
                            }
                        }
                    }

                    // Words after the last link become a trailing plain label; a line with no
                    // words adds no label.
                    if (stringBuilder.Length > 0)
                    {
                        var hyperLabel = new ExtendedLabel { Text = stringBuilder.ToString(), TextColor = Colors.BaseTextColor(), FontStyle = FontStyleProvider.FSCarouselStandardText };
                        _contentLabels.Add(hyperLabel);
                        Children.Add(hyperLabel);
                    }
                }
            }

            // The extra link label appears only when both the title and the link are non-blank and
            // the link is a well-formed absolute URI; a tap sends UrlLink, not the title, to
            // OpenLinkCommand.
            if (string.IsNullOrWhiteSpace(bindingContext?.UrlTitle) == false)
            {
                if (string.IsNullOrWhiteSpace(bindingContext?.UrlLink) == false)
                {
                    if (Uri.IsWellFormedUriString(bindingContext?.UrlLink, UriKind.Absolute))
                    {
                        var openUrlLabel = new ExtendedLabel { Text = bindingContext?.UrlTitle, TextColor = Colors.HypertextColor(), TextDecorations = TextDecorations.Underline, FontStyle = FontStyleProvider.FSCarouselStandardText };
                        openUrlLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = bindingContext.OpenLinkCommand, CommandParameter = bindingContext.UrlLink });
                        _contentLabels.Add(openUrlLabel);
                        Children.Add(openUrlLabel);
                    }
                }
            }

            // Each product gets its own underlined label, and a tap sends the product object
            // itself to OpenProductCommand.
            if (bindingContext?.Products != null && bindingContext.Products.Any())
            {
                foreach (var product in bindingContext.Products)
                {
                    var openProductLabel = new ExtendedLabel { Text = product.Name, TextColor = Colors.HypertextColor(), TextDecorations = TextDecorations.Underline, FontStyle = FontStyleProvider.FSCarouselStandardText };
                    openProductLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = bindingContext.OpenProductCommand, CommandParameter = product});
                    _contentLabels.Add(openProductLabel);
                    Children.Add(openProductLabel);
                }
            }

            // OK closes through the resolved popup manager, not through a command on the binding
            // context.
            _okButton = new TileButton2 {
                Kind = TileButton2.TileButtonStyle.Engage,
                WrapText = false,
                Text = "OK",
                HorizontalTextAlignment = TextAlignment.Center,
                Command = new DelegateCommand(() =>
                {
                    Resolver.Resolve<IPopupManager>().CloseNotification();
                })};

            Children.Add(_okButton);
        }
        
        /// <summary>
        /// Stacks the title, each content label and the OK button, each centered horizontally, and
        /// returns the full width with the total height used.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double margin = AppConstants.ContentMargin;

            var currentYPos = margin;
            // Text wraps within this width: 60% of the width on UWP and the full width elsewhere,
            // less two margins. With a width of 400 and a margin of 10, that is 220 on UWP and 380
            // elsewhere.
            var size = Device.RuntimePlatform == "UWP" ? width * 0.6 - (margin * 2) : width - (margin * 2);

            var titleTextSize = TitleLabel.MeasureText(size, height);
            TitleLabel.Layout(new Rectangle(new Point((width - titleTextSize.Width) / 2, currentYPos), titleTextSize));

            currentYPos += titleTextSize.Height + AppConstants.ContentMargin;

            foreach (var contentLabel in _contentLabels)
            {
                var contentTextSize = contentLabel.MeasureText(size, height);
                contentLabel.Layout(new Rectangle(new Point((width - contentTextSize.Width) / 2, currentYPos), contentTextSize));
                // StandardSpace separates the labels, while ContentMargin surrounds the title
                // block and the button.
                currentYPos += contentTextSize.Height + AppConstants.StandardSpace;
            }

            currentYPos += AppConstants.ContentMargin;

            var textSize = TitleLabel.MeasureText(size, height);
            var buttonWidth = Math.Max(textSize.Width, Math.Max(textSize.Width, AppConstants.MinimumButtonWidth));
            _okButton.Layout(new Rectangle(new Point((width - buttonWidth) / 2, currentYPos), new Size(buttonWidth, AppConstants.ButtonSize)));

            currentYPos += AppConstants.ButtonSize + AppConstants.ContentMargin;

            return new Size(width, currentYPos);
        }
        
        /// <summary>
        /// Returns the bottom edge of every enabled content label, in this popup's coordinates.
        /// </summary>
        public IEnumerable<double> GetControlPositions()
        {
            return _contentLabels.Where(entry => entry.IsEnabled).Select(entry => entry.Y + entry.Height).ToList();
        }
    }
}
