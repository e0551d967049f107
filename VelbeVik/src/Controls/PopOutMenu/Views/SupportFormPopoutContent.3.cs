/*
 * Support popout that collects a name, phone, email, summary and free-text details, each under its
 * own caption, with a title, close button, close icon and send button. Binding a
 * SupportFormContext points both close controls at the close command. It also builds a send
 * command that hands the collected ContactFormData to FormFilledCommand, and that command can run
 * only while Validate accepts the data. Draw adds a red marker above the title. Layout fills the
 * given area from top to bottom: the details editor takes the leftover height, and the buttons sit
 * in a reserved bottom row.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Settings;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using VelbeVik.Services.Language;
using NGraphics.Interfaces;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    public class SupportFormPopoutContent : TileButtonBase2
    {
        private readonly GoToButton _closeButton;

        /// <summary>
        /// Declared as ExtendedEntry but created as ExtendedRequiredEntry in the constructor; the
        /// phone, email and summary entries are built the same way.
        /// </summary>
        private readonly ExtendedEntry _nameEntry;
        private readonly ExtendedLabel _nameEntryTitle;

        private readonly ExtendedEntry _phoneEntry;
        private readonly ExtendedLabel _phoneEntryTitle;

        private readonly ExtendedEntry _emailEntry;
        private readonly ExtendedLabel _emailEntryTitle;

        private readonly ExtendedEntry _summaryEntry;
        private readonly ExtendedLabel _summaryEntryTitle;

        private readonly ExtendedLabel _detailsEditorTitle;
        private readonly Editor _detailsEditor;
        private readonly TileButton2 _sendButton;
        private readonly IconButton _closeIcon;
        /// <summary>
        /// Share of each offered dimension returned when only measuring.
        /// </summary>
        private readonly double _screenCoveragePercent;
        /// <summary>
        /// Natural size of the close icon image; both layout and Draw read it.
        /// </summary>
        private readonly Size _closeIconSize;

        public SupportFormPopoutContent()
        {
            TitleLabel.Text = VelbeVik.Services.Language.LanguageExtensions.Localize("SupportForm_Popup_Title");
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            TitleLabel.Justify = true;
            TitleLabel.FontStyle = FontStyleProvider.FSLargeText;

            BackgroundColor = AppConstants.ColorWhite;

            _closeButton = new GoToButton
            {
                Icon = SvgImageProvider.CloseRedButtonIconSource,
                Text = VelbeVik.Services.Language.LanguageExtensions.Localize("CONTACTINFORMATION_POPUP_CLOSE")
            };

            var icon = SvgImageProvider.CloseButtonIconSource;
            _closeIcon = new IconButton
            {
                Icon = icon
            };
            _closeIconSize = icon.ImageSize;

            // Each entry shows a localized hint as its placeholder and gets the named border
            // effect. The caption label is a separate child placed above it.
            _nameEntry = new ExtendedRequiredEntry
            {
                Placeholder = LanguageExtensions.Localize("SUPPORTFORM_POPUP_NAME")
            };
            _nameEntry.Effects.Add(Effect.Resolve("DRAVEVIO.BorderEffect"));
            _nameEntryTitle = new ExtendedLabel
            {
                Text = LanguageExtensions.Localize("SUPPORTFORM_POPUP_NAME_TITLE"),
            };


            _phoneEntry = new ExtendedRequiredEntry
            {
                Placeholder = LanguageExtensions.Localize("SUPPORTFORM_POPUP_PHONE")
            };

            _phoneEntry.Effects.Add(Effect.Resolve("DRAVEVIO.BorderEffect"));

            _phoneEntryTitle = new ExtendedLabel
            {
                Text = LanguageExtensions.Localize("SUPPORTFORM_POPUP_PHONE_TITLE")
            };

            _emailEntry = new ExtendedRequiredEntry
            {
                Placeholder = LanguageExtensions.Localize("SUPPORTFORM_POPUP_EMAIL")
            };
            _emailEntry.Effects.Add(Effect.Resolve("DRAVEVIO.BorderEffect"));

            _emailEntryTitle = new ExtendedLabel
            {
                Text = LanguageExtensions.Localize("SUPPORTFORM_POPUP_EMAIL_TITLE")
            };


            _summaryEntry = new ExtendedRequiredEntry
            {
                Placeholder = LanguageExtensions.Localize("SUPPORTFORM_POPUP_SUMMARY")
            };
            _summaryEntry.Effects.Add(Effect.Resolve("DRAVEVIO.BorderEffect"));

            _summaryEntryTitle = new ExtendedLabel
            {
                Text = LanguageExtensions.Localize("SUPPORTFORM_POPUP_SUMMARY_TITLE")
            };

            // Only the details caption sets a muted colour and the all-caps style; the other
            // captions set neither.
            _detailsEditorTitle = new ExtendedLabel
            {
                Text = LanguageExtensions.Localize("SUPPORTFORM_POPUP_DETAILS_TITLE"),
                TextColor = AppConstants.ShowMoreTextColor,
                FontStyle = FontStyleProvider.FSAllCaps
            };

            _detailsEditor = new Editor();
            _detailsEditor.Effects.Add(Effect.Resolve("DRAVEVIO.BorderEffect"));

            _sendButton = new TileButton2
            {
                Text = LanguageExtensions.Localize("ContactInformation_Popup_Send"),
                Kind = TileButton2.TileButtonStyle.Engage
            };

            // Layout places email above phone, whatever order the children are added in here.
            Children.Add(_closeButton);
            Children.Add(_closeIcon);

            Children.Add(_nameEntryTitle);
            Children.Add(_nameEntry);

            Children.Add(_phoneEntryTitle);
            Children.Add(_phoneEntry);

            Children.Add(_emailEntryTitle);
            Children.Add(_emailEntry);

            Children.Add(_summaryEntryTitle);
            Children.Add(_summaryEntry);

            Children.Add(_detailsEditorTitle);
            Children.Add(_detailsEditor);
            Children.Add(_sendButton);

            _screenCoveragePercent = 0.9;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context leaves the earlier wiring untouched.
            if (!(BindingContext is SupportFormContext context)) return;
            _closeButton.Command = context.CloseCommand;
            _closeIcon.Command = context.CloseCommand;
            // The captured command is the one present at binding time, so replacing
            // FormFilledCommand later does not affect the button.
            var sendCommand = context.FormFilledCommand;
            _sendButton.Command = new DelegateCommand(() =>
            {
                var data = GetFormData();
                sendCommand.Execute(data);
            }, () => GetFormData().Validate());
            // Every field is hooked to re-query can-execute here.
            _detailsEditor.TextChanged += OnTextChanged;
            _nameEntry.TextChanged += OnTextChanged;
            _phoneEntry.TextChanged += OnTextChanged;
            _emailEntry.TextChanged += OnTextChanged;
            _summaryEntry.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            _sendButton.Command?.ChangeCanExecute();
        }

        /// <summary>
        /// Snapshot of the current field texts; whether they are acceptable is left to
        /// ContactFormData.Validate.
        /// </summary>
        private ContactFormData GetFormData()
        {
            return new ContactFormData
            {
                Name = _nameEntry.Text,
                Email = _emailEntry.Text,
                Phone = _phoneEntry.Text,
                Summary = _summaryEntry.Text,
                Details = _detailsEditor.Text
            };
        }

        public override void Draw(ICanvas canvas, NGraphics.Rect rect)
        {
            base.Draw(canvas, rect);
            // The marker's bottom edge meets the bottom of the close icon at ContentMargin plus
            // the icon height. With margin 16, icon 24 and box height 8, its unscaled top is 32.
            var markerX = (rect.Width - AppConstants.DravevioBoxSize.Width) / 2;
            var markerY = ScaleDimension(AppConstants.ContentMargin + _closeIconSize.Height - AppConstants.DravevioBoxSize.Height);
            var markerWidth = ScaleDimension(AppConstants.DravevioBoxSize.Width);
            var markerHeight = ScaleDimension(AppConstants.DravevioBoxSize.Height);
            canvas.FillRectangle(new NGraphics.Rect(markerX, markerY, markerWidth, markerHeight), AppConstants.ColorDravevioRed.ToNgColor());

        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // A measure-only pass measures no child and asks for 90% of each offered dimension,
            // for example 360 by 540 out of 400 by 600.
            if (!shouldLayout) return new Size(width * _screenCoveragePercent, height * _screenCoveragePercent);
            var offsetX = AppConstants.ContentMargin;
            var offsetY = offsetX;
            // Inner width shared by the captions, entries and editor: the full width less
            // ContentMargin on each side.
            var elementWidth = width - offsetX * 2;
           
           // The close icon sits at its natural size in the top-right corner inside the margin,
           // and the title starts StandardSpace below it.
           _closeIcon.Layout(GetBounds(new Point(width - _closeIconSize.Width - offsetX, offsetY), _closeIconSize));

            offsetY += _closeIconSize.Height + AppConstants.StandardSpace;
            var titleSize = TitleLabel.MeasureText(elementWidth, height);

            // The title is centred horizontally at its measured width.
            TitleLabel.Layout(new Rectangle(new Point((width - titleSize.Width) / 2, offsetY), titleSize));
            offsetY += titleSize.Height + AppConstants.ContentMargin;

            // Space reserved under the editor: two StandardSpace, one push-button height and the
            // margin. It is computed before the fields so the editor can be sized against it.
            var bottomRowHeight = AppConstants.StandardSpace * 2 + AppConstants.PushButtonHeight + offsetX;

            // Each caption and field pair follows the same pattern: measure against the inner
            // width, place at the left margin at the measured size, then move down by that height
            // plus StandardSpace.
            var nameEntryTitleSize = this._nameEntryTitle.MeasureText(elementWidth, height);

            this._nameEntryTitle.Layout(GetBounds(new Point(AppConstants.ContentMargin, offsetY), nameEntryTitleSize));
            offsetY += AppConstants.StandardSpace + nameEntryTitleSize.Height;

            // Entries are laid out at their measured size, not stretched to the inner width.
            var nameEntrySize = this._nameEntry.MeasureText(elementWidth, height);

            this._nameEntry.Layout(GetBounds(new Point(AppConstants.ContentMargin, offsetY), nameEntrySize));
            offsetY += AppConstants.StandardSpace + nameEntrySize.Height;

            // Email is placed before phone on screen.
            var emailTitleSize = this._emailEntryTitle.MeasureText(elementWidth, height);

            this._emailEntryTitle.Layout(GetBounds(new Point(AppConstants.ContentMargin, offsetY), emailTitleSize));
            offsetY += AppConstants.StandardSpace + emailTitleSize.Height;


            var emailEntrySize = this._emailEntry.MeasureText(elementWidth, height);

            this._emailEntry.Layout(GetBounds(new Point(AppConstants.ContentMargin, offsetY), emailEntrySize));
            offsetY += AppConstants.StandardSpace + emailEntrySize.Height;

            var phoneTitleSize = this._phoneEntryTitle.MeasureText(elementWidth, height);

            this._phoneEntryTitle.Layout(GetBounds(new Point(AppConstants.ContentMargin, offsetY), phoneTitleSize));
            offsetY += AppConstants.StandardSpace + phoneTitleSize.Height;

            var phoneEntrySize = this._phoneEntry.MeasureText(elementWidth, height);

            this._phoneEntry.Layout(GetBounds(new Point(AppConstants.ContentMargin, offsetY), phoneEntrySize));
            offsetY += AppConstants.StandardSpace + phoneEntrySize.Height;


            var summaryTitleSize = this._summaryEntryTitle.MeasureText(elementWidth, height);

            this._summaryEntryTitle.Layout(GetBounds(new Point(AppConstants.ContentMargin, offsetY), summaryTitleSize));
            offsetY += AppConstants.StandardSpace + summaryTitleSize.Height;

            var summaryEntrySize = this._summaryEntry.MeasureText(elementWidth, height);

            this._summaryEntry.Layout(GetBounds(new Point(AppConstants.ContentMargin, offsetY), summaryEntrySize));
            offsetY += AppConstants.StandardSpace + summaryEntrySize.Height;

            var detailsTitleSize = _detailsEditorTitle.MeasureText(elementWidth, height);
            _detailsEditorTitle.Layout(GetBounds(new Point(offsetX, offsetY), detailsTitleSize));
            offsetY += AppConstants.StandardSpace + detailsTitleSize.Height;

            // The editor gets whatever height remains above the reserved row, so the more room the
            // title and fields take, the shorter the editor becomes.
            var editorHeight = height - offsetY - bottomRowHeight;

            _detailsEditor.Layout(new Rectangle(offsetX, offsetY, elementWidth, editorHeight));
            offsetY += editorHeight + AppConstants.StandardSpace;
           

            // Each button is limited to half the inner width. Close sits left and send sits right,
            // each centred vertically in the bottom row.
            var closeSize = _closeButton.GoodMeasure(elementWidth / 2, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);
            var sendSize = _sendButton.GoodMeasure(elementWidth / 2, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);

            _closeButton.Layout(GetBounds(new Point(offsetX, offsetY + (bottomRowHeight - closeSize.Height) / 2), closeSize));
            _sendButton.Layout(GetBounds(new Point(width - offsetX - sendSize.Width, offsetY + (bottomRowHeight - sendSize.Height) / 2), sendSize));
            offsetY += bottomRowHeight;

            // Tracing the steps, the returned height is the given height plus StandardSpace. The
            // editor height cancels every offset before it, and the gap plus the bottom row add
            // back StandardSpace.
            return new Size(width, offsetY);
        }
    }
}
