/*
 * Support request form shown in a popout. It has a title, a summary entry, a details editor that
 * takes the leftover height, and close and send buttons, with a close icon in the top-right
 * corner. When bound to a SupportFormContext, both close controls run its CloseCommand. The send
 * button packs the entry and editor texts into a ContactFormData for FormFilledCommand. Layout
 * stacks the parts from the content margin downward and reserves a fixed band at the bottom for
 * the buttons, while a measure pass asks for 90% of the offered size instead.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Settings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using NGraphics;
using NGraphics.Interfaces;
using Xamarin.Forms;
using ConnectUtils = VelbeVik.Utilities.ConnectUtils;
using FontStyleProvider = VelbeVik.Utilities.FontStyleProvider;
using Point = Xamarin.Forms.Point;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    public class SupportFormPopoutContent : TileButtonBase2
    {
        private readonly GoToButton _closeButton;
        private readonly ExtendedLabel _summaryEntryTitle;
        private readonly Entry _summaryEntry;
        private readonly ExtendedLabel _detailsEditorTitle;
        private readonly Editor _detailsEditor;
        private readonly TileButton2 _sendButton;
        private readonly IconButton _closeIcon;
        /// <summary>
        /// Fraction of the offered width and height requested when measuring: 0.9 of 400x800 is
        /// 360x720.
        /// </summary>
        private readonly double _screenCoveragePercent;
        /// <summary>
        /// The icon's own image size, used unscaled for the icon bounds and for the height of its
        /// row.
        /// </summary>
        private readonly Size _closeIconSize;

        public SupportFormPopoutContent()
        {
            TitleLabel.Text = "SupportForm_Popup_Title".Localize();
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            TitleLabel.Justify = true;
            TitleLabel.FontStyle = FontStyleProvider.FSStandardBold;
            BackgroundColor = AppConstants.ColorWhite;

            _closeButton = new GoToButton
            {
                Icon = SvgImageProvider.ShowMoreIconSource,
                Text = "CONTACTINFORMATION_POPUP_CLOSE".Localize()
            };

            var closeIconSource = SvgImageProvider.CloseButtonIconSource;
            _closeIcon = new IconButton { Icon = closeIconSource };
            _closeIconSize = closeIconSource.ImageSize;

            _summaryEntryTitle = new ExtendedLabel
            {
                Text = "SUPPORTFORM_POPUP_SUMMARY".Localize(),
                TextColor = AppConstants.ShowMoreTextColor,
                FontStyle = FontStyleProvider.FSAllCaps,
            };
            _summaryEntry = new Entry();
            _detailsEditorTitle = new ExtendedLabel
            {
                Text = "SUPPORTFORM_POPUP_DETAILS".Localize(),
                TextColor = AppConstants.ShowMoreTextColor,
                FontStyle = FontStyleProvider.FSAllCaps,
            };
            _detailsEditor = new Editor();
            // Resolves the effect registered under this name and attaches it to the editor once,
            // at construction.
            _detailsEditor.Effects.Add(Effect.Resolve("DRAVEVIO.BorderEffect"));

            _sendButton = new TileButton2
            {
                Text = "ContactInformation_Popup_Send".Localize(),
                Kind = TileButton2.TileButtonStyle.Engage
            };

            // Add order sets the z-order, so the close icon, added last, sits above the other
            // children.
            Children.Add(_closeButton);
            Children.Add(_summaryEntryTitle);
            Children.Add(_summaryEntry);
            Children.Add(_detailsEditorTitle);
            Children.Add(_detailsEditor);
            Children.Add(_sendButton);
            Children.Add(_closeIcon);

            _screenCoveragePercent = 0.9;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is SupportFormContext context))
            {
                return;
            }

            _closeButton.Command = context.CloseCommand;
            _closeIcon.Command = context.CloseCommand;

            var sendCommand = context.FormFilledCommand;
            // The context command is captured when the context is bound. The form data is read
            // only when send is pressed, so it holds the texts at that moment.
            _sendButton.Command = new DelegateCommand(() =>
            {
                var formData = GetFormData();
                sendCommand.Execute(formData);
            });
            // Each text change asks the send button's command to re-query CanExecute through
            // ChangeCanExecute.
            _summaryEntry.TextChanged += OnTextChanged;
            _detailsEditor.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            _sendButton.Command?.ChangeCanExecute();
        }

        private ContactFormData GetFormData()
        {
            return new ContactFormData
            {
                Summary = _summaryEntry.Text,
                Details = _detailsEditor.Text
            };
        }

        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);

            var x = (rect.Width - AppConstants.DravevioBoxSize.Width) / 2;
            // The y value is the close icon row's bottom (margin plus icon height) minus the box
            // height, so the box ends where that row ends.
            var y = ScaleDimension(AppConstants.ContentMargin + _closeIconSize.Height - AppConstants.DravevioBoxSize.Height);
            var width = ScaleDimension(AppConstants.DravevioBoxSize.Width);
            var height = ScaleDimension(AppConstants.DravevioBoxSize.Height);
            canvas.FillRectangle(new Rect(x, y, width, height), AppConstants.ColorDravevioRed.ToNgColor());
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (!shouldLayout)
            {
                // Measure pass: no children are placed, and the request is 90% of the offered
                // size.
                return new Size(width * _screenCoveragePercent, height * _screenCoveragePercent);
            }

            var margin = AppConstants.ContentMargin;
            var y = margin;

            // Content width between the left and right margins. Every row after the title starts
            // at x = margin.
            var realWidth = width - margin * 2;

            // Close icon
            _closeIcon.Layout(GetBounds(new Point(width - _closeIconSize.Width - margin, y), _closeIconSize));
            // The close icon sits at the top right, inset by the margin. Its height plus
            // StandardSpace gives the start of the title row.
            y += _closeIconSize.Height + AppConstants.StandardSpace;

            // Title
            var titleSize = TitleLabel.MeasureText(realWidth, height);
            // The title is centred horizontally by its measured width rather than stretched to
            // realWidth.
            TitleLabel.Layout(new Rectangle(
                new Point((width - titleSize.Width) / 2, y),
                titleSize));
            y += titleSize.Height + AppConstants.ContentMargin;

            // Summary Entry Title and Entry
            var summaryLabelSize = _summaryEntryTitle.MeasureText(realWidth, height);
            _summaryEntryTitle.Layout(GetBounds(new Point(margin, y), summaryLabelSize));
            y += summaryLabelSize.Height + AppConstants.StandardSpace;

            // The entry's height comes from its own request, and its width is forced to realWidth.
            var summaryHeight = _summaryEntry.Measure(realWidth, height).Request.Height;
            _summaryEntry.Layout(new Rectangle(
                margin,
                y,
                realWidth,
                summaryHeight));
            y += summaryHeight + AppConstants.StandardSpace;

            // Details Entry Title and Editor
            var detailsLabelSize = _detailsEditorTitle.MeasureText(realWidth, height);
            _detailsEditorTitle.Layout(GetBounds(new Point(margin, y), detailsLabelSize));

            // Band reserved at the bottom for the buttons: space above, button height, and margin
            // below. Example with StandardSpace 8, PushButtonHeight 44 and margin 16: the band is
            // 68, so an editor starting at y 300 in a 720-high form gets 352.
            var buttonHeight = AppConstants.StandardSpace + AppConstants.PushButtonHeight + margin;
            y += AppConstants.StandardSpace + detailsLabelSize.Height;
            var detailsHeight = height - y - buttonHeight;
            _detailsEditor.Layout(new Rectangle(
                margin,
                y,
                realWidth,
                detailsHeight));
            // After this, y equals height minus the band, so the returned height equals the
            // offered height.
            y += detailsHeight;

            // Buttons
            var buttonMaxWidth = realWidth / 2;

            // Each button may take up to half of realWidth and PushButtonHeight. They are centred
            // vertically in the band, with close on the left edge and send on the right.
            var cancelSize = _closeButton.GoodMeasure(buttonMaxWidth, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);
            var sendSize = _sendButton.GoodMeasure(buttonMaxWidth, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);

            _closeButton.Layout(GetBounds(new Point(margin, y + (buttonHeight - cancelSize.Height) / 2), cancelSize));
            _sendButton.Layout(GetBounds(new Point(width - margin - sendSize.Width, y + (buttonHeight - sendSize.Height) / 2), sendSize));

            y += buttonHeight;

            return new Size(width, y);
        }
    }
}
