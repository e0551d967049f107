/*
 * Support form pop-out with a close icon, a title, a summary entry, a details editor and a row
 * holding close and send buttons. The binding context supplies the close command and a form-filled
 * command. Send builds ContactFormData from the current text and passes it on, and text changes in
 * either field re-query whether Send may run. The layout stacks everything from the top and gives
 * the details editor all the height left above the button row.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Settings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu.Views
{
    public class SupportFormPopOutContent : TileButtonBase2
    {
        private readonly GoToButton _closeButton;
        private readonly ExtendedLabel _summaryEntryTitle;
        private readonly Entry _summaryEntry;
        private readonly ExtendedLabel _detailsEditorTitle;
        private readonly Editor _detailsEditor;
        private readonly TileButton2 _sendButton;
        private readonly IconButton _closeIcon;

        /// <summary>
        /// Share of the offered width and height reported by a measure-only pass.
        /// </summary>
        private readonly double _screenCoveragePercent;
        private readonly Size _closeIconSize;

        public SupportFormPopOutContent()
        {
            TitleLabel.Text = "SupportForm_Popup_Title".Localize();
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            TitleLabel.Justify = true;
            TitleLabel.FontStyle = FontStyleProvider.FSStandardBold;

            _closeButton = new GoToButton { Icon = SvgImageProvider.ShowMoreIconSource, Text = "CONTACTINFORMATION_POPUP_CLOSE".Localize()};
            
            var closeIconSource = SvgImageProvider.CloseButtonIconSource;
            _closeIcon = new IconButton { Icon = closeIconSource};
            // The close icon is laid out at its source image's size.
            _closeIconSize = new Size(closeIconSource.ImageSize.Width, closeIconSource.ImageSize.Height);

            _summaryEntryTitle = new ExtendedLabel {Text = "SUPPORTFORM_POPUP_SUMMARY".Localize(), TextColor = Colors.GrayTextColor(), FontStyle = FontStyleProvider.FSAllCaps};
            _summaryEntry = new Entry {};
            _detailsEditorTitle = new ExtendedLabel { Text = "SUPPORTFORM_POPUP_DETAILS".Localize(), TextColor = Colors.GrayTextColor(), FontStyle = FontStyleProvider.FSAllCaps };
            _detailsEditor = new Editor {};
            // Gives the editor a border effect resolved by name.
            _detailsEditor.Effects.Add(Effect.Resolve("DRAVEVIO.BorderEffect"));
            _sendButton = new TileButton2 {Text = "ContactInformation_Popup_Send".Localize(), Kind = TileButton2.TileButtonStyle.Engage};

            Children.Add(_closeButton);
            Children.Add(_summaryEntryTitle);
            Children.Add(_summaryEntry);
            Children.Add(_detailsEditorTitle);
            Children.Add(_detailsEditor);
            Children.Add(_sendButton);
            Children.Add(_closeIcon);
            
            _screenCoveragePercent = .9;
        }

        protected override bool IsDrawable => true;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Without a SupportFormContext, nothing here is wired or changed.
            if (!(BindingContext is SupportFormContext context))
            {
                return;
            }

            _closeButton.Command = context.CloseCommand;
            _closeIcon.Command = context.CloseCommand;
            var sendCommand = context.FormFilledCommand;
            // Form data is read when Send is tapped, so the current text is sent; Send stays
            // disabled until summary and details are filled in.
            _sendButton.Command = new DelegateCommand(() =>
            {
                var data = GetFormData();
                sendCommand.Execute(data);
            },
            () => GetFormData().Validate());

            // Both fields raise the same handler, so Send's enabled state follows the text as it
            // is typed.
            _summaryEntry.TextChanged += OnTextChanged;
            _detailsEditor.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            // The null-conditional covers text changes that happen before a context has set the
            // command.
            _sendButton.Command?.ChangeCanExecute();
        }

        /// <summary>
        /// A new object is built on each call, so validation and sending both see the text as it is
        /// at that moment.
        /// </summary>
        private ContactFormData GetFormData()
        {
            return new ContactFormData
            {
                Summary = _summaryEntry.Text,
                Details = _detailsEditor.Text,
            };
        }

        /// <summary>
        /// A measure-only pass returns 90% of the offered size. The real pass lays out the children
        /// top to bottom within the width, less a margin on each side.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (!shouldLayout)
                return new Size(width*_screenCoveragePercent, height*_screenCoveragePercent);

            var margin = AppConstants.ContentMargin;
            
            var currentYPos = margin;
            var size = width - margin * 2;

            // The close icon sits in the top-right corner, inset by the margin.
            _closeIcon.Layout(GetBounds(new Point(width - _closeIconSize.Width - margin, currentYPos), _closeIconSize));

            currentYPos += _closeIconSize.Height + AppConstants.StandardSpace;
            var titleTextSize = TitleLabel.MeasureText(size, height);
            TitleLabel.Layout(new Rectangle(new Point((width - titleTextSize.Width) / 2, currentYPos), titleTextSize));
            
            currentYPos += titleTextSize.Height + AppConstants.ContentMargin;
            var summaryTextSize = _summaryEntryTitle.MeasureText(size, height);
            _summaryEntryTitle.Layout(GetBounds(new Point(margin, currentYPos), summaryTextSize));

            currentYPos += summaryTextSize.Height + AppConstants.StandardSpace;
            var entryHeight = _summaryEntry.Measure(size, height).Request.Height;
            _summaryEntry.Layout(new Rectangle(margin, currentYPos, size, entryHeight));

            currentYPos += entryHeight + AppConstants.StandardSpace;
            var detailsTextSize = _detailsEditorTitle.MeasureText(size, height);
            _detailsEditorTitle.Layout(GetBounds(new Point(margin, currentYPos), detailsTextSize));

            // The button row is reserved at the bottom: a StandardSpace above, the push-button
            // height, then a margin below.
            var buttonRowHeight = AppConstants.StandardSpace + AppConstants.PushButtonHeight + margin;
            currentYPos += AppConstants.StandardSpace + detailsTextSize.Height;
            // The editor takes all the height between its title and the button row, so the
            // returned height equals the given height. For example, a height of 600, a position of
            // 200 and a button row of 62 give the editor 338.
            var entryHeight2 = height - currentYPos - buttonRowHeight;
            _detailsEditor.Layout(new Rectangle(margin, currentYPos, size, entryHeight2));

            currentYPos += entryHeight2;
            
            // Each button may take up to half the inner width and the push-button height.
            var closeSize = _closeButton.GoodMeasure(size/2, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);
            var sendSize = _sendButton.GoodMeasure(size/2, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);
            
            // Close is left-aligned and Send right-aligned, and both are centered vertically
            // within the button row.
            _closeButton.Layout(GetBounds(new Point(margin,  currentYPos + (buttonRowHeight - closeSize.Height)/2), closeSize));
            _sendButton.Layout(GetBounds(new Point(width - margin - sendSize.Width, currentYPos + (buttonRowHeight - sendSize.Height)/2), sendSize));

            currentYPos += buttonRowHeight;

            return new Size(width, currentYPos);
        }
    }
}
