/*
 * Feedback popout with a title, one multi-line editor under a caption, a close button, a close
 * icon and a send button. The close button and the close icon both run the context's close
 * command. Each binding builds a new send command that can run only while the editor text forms a
 * ContactFormData that passes Validate, and every text change makes it ask again. Draw adds a red
 * marker above the title. Layout fills the given area from top to bottom, and the editor takes the
 * leftover height.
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
    public class FeedbackFormPopoutContent : TileButtonBase2
    {
        private readonly GoToButton _closeButton;
        private readonly ExtendedLabel _detailsEditorTitle;
        private readonly Editor _detailsEditor;
        private readonly TileButton2 _sendButton;
        private readonly IconButton _closeIcon;
        /// <summary>
        /// Fraction of the offered size that a measure-only pass reports.
        /// </summary>
        private readonly double _screenCoveragePercent;
        /// <summary>
        /// Natural size of the close icon image, used to place both the icon and the drawn marker.
        /// </summary>
        private readonly Size _closeIconSize;

        public FeedbackFormPopoutContent()
        {
            TitleLabel.Text = VelbeVik.Services.Language.LanguageExtensions.Localize("FeedbackForm_Popup_Title");
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            TitleLabel.Justify = true;
            TitleLabel.FontStyle = FontStyleProvider.FSStandardBoldSingleLine;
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
            
            _detailsEditorTitle = new ExtendedLabel
            {
                Text = LanguageExtensions.Localize("FEEDBACKFORM_POPUP_DETAILS"),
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
            
            Children.Add(_closeButton);
            Children.Add(_detailsEditorTitle);
            Children.Add(_detailsEditor);
            Children.Add(_sendButton);
            Children.Add(_closeIcon);
            _screenCoveragePercent = 0.9;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is FeedbackFormContext context)) return;
            _closeButton.Command = context.CloseCommand;
            _closeIcon.Command = context.CloseCommand;
            // The send action keeps the command present at binding time, so a later change to
            // FormFilledCommand on the same context is not seen.
            var sendCommand = context.FormFilledCommand;
            _sendButton.Command = new DelegateCommand(() => 
            {
                var data = GetFormData();
                sendCommand.Execute(data);
            }, () => GetFormData().Validate());
            _detailsEditor.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            _sendButton.Command?.ChangeCanExecute();
        }

        private ContactFormData GetFormData()
        {
            // Summary and Details both take the editor text, since this form has no separate
            // summary field.
            return new ContactFormData
            {
                Summary = _detailsEditor.Text,
                Details = _detailsEditor.Text
            };
        }

        public override void Draw(ICanvas canvas, NGraphics.Rect rect)
        {
            base.Draw(canvas, rect);
            // The marker is centred horizontally. Its bottom edge lines up with the bottom of the
            // close icon, which sits at ContentMargin plus the icon height. With margin 16, icon
            // 24 and box height 8, its top is at 32 before scaling.
            var markerX = (rect.Width - AppConstants.DravevioBoxSize.Width) / 2;
            var markerY = ScaleDimension(AppConstants.ContentMargin + _closeIconSize.Height - AppConstants.DravevioBoxSize.Height);
            var markerWidth = ScaleDimension(AppConstants.DravevioBoxSize.Width);
            var markerHeight = ScaleDimension(AppConstants.DravevioBoxSize.Height);
            canvas.FillRectangle(new NGraphics.Rect(markerX, markerY, markerWidth, markerHeight), AppConstants.ColorDravevioRed.ToNgColor());
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // A measure-only pass claims 90% of the offered size without measuring any child.
            // Children are placed only when shouldLayout is true.
            if (!shouldLayout) return new Size(width * _screenCoveragePercent, height * _screenCoveragePercent);
            var offsetX = AppConstants.ContentMargin;
            var offsetY = offsetX;
            var elementWidth = width - offsetX * 2;
            // The close icon sits at its natural size in the top-right corner, inside the margin.
            _closeIcon.Layout(GetBounds(new Point(width - _closeIconSize.Width - offsetX, offsetY), _closeIconSize));
            offsetY += _closeIconSize.Height + AppConstants.StandardSpace;

            var titleSize = TitleLabel.MeasureText(elementWidth, height);
            TitleLabel.Layout(new Rectangle(new Point((width - titleSize.Width) / 2, offsetY), titleSize));
            offsetY += titleSize.Height + AppConstants.ContentMargin;

            var detailsTitleSize = _detailsEditorTitle.MeasureText(elementWidth, height);
            _detailsEditorTitle.Layout(GetBounds(new Point(offsetX, offsetY), detailsTitleSize));
            offsetY += AppConstants.StandardSpace + detailsTitleSize.Height;

            // Height kept free under the editor: two StandardSpace, one push-button height and the
            // margin.
            var bottomRowHeight = AppConstants.StandardSpace * 2 + AppConstants.PushButtonHeight + offsetX;
            // The editor takes all the height left between its caption and that reserve.
            var editorHeight = height - offsetY - bottomRowHeight;
            
            _detailsEditor.Layout(new Rectangle(offsetX, offsetY, elementWidth, editorHeight));
            offsetY += editorHeight + AppConstants.StandardSpace;

            // Each button may use at most half the inner width. Close aligns left and send aligns
            // right, and both are centred vertically in the bottom row.
            var closeSize = _closeButton.GoodMeasure(elementWidth / 2, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);
            var sendSize = _sendButton.GoodMeasure(elementWidth / 2, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);

            _closeButton.Layout(GetBounds(new Point(offsetX, offsetY + (bottomRowHeight - closeSize.Height) / 2), closeSize));
            _sendButton.Layout(GetBounds(new Point(width - offsetX - sendSize.Width, offsetY + (bottomRowHeight - sendSize.Height) / 2), sendSize));
            offsetY += bottomRowHeight;

            // Tracing the steps, the returned height is always the given height plus
            // StandardSpace, because the editor height cancels everything above it.
            return new Size(width, offsetY);
        }
    }
}
