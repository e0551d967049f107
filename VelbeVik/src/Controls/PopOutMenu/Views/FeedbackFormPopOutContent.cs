/*
 * Feedback form pop-out. It has a close icon at the top right, a title, a label, a multi-line
 * Editor, and a bottom row with a close button at left and a send button at right. It binds to a
 * FeedbackFormContext, whose type ReportContentFormContext also has. Both close controls run
 * CloseCommand. Send wraps FormFilledCommand in a new DelegateCommand that passes ContactFormData
 * built from the editor text. The editor's text changes make send re-check
 * ContactFormData.Validate for its can-execute state.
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
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;

namespace VelbeVik.Controls.PopOutMenu.Views
{
	public class FeedbackFormPopOutContent : TileButtonBase2
	{
		private readonly GoToButton _closeButton;
		private readonly ExtendedLabel _detailsEditorTitle;
		private readonly Editor _detailsEditor;
		private readonly TileButton2 _sendButton;
		private readonly IconButton _closeIcon;
		/// <summary>
		/// Fraction of the offered width and height returned from a measure-only pass; set to 0.9
		/// in the constructor.
		/// </summary>
		private readonly double _screenCoveragePercent;
		private readonly Size _closeIconSize;

		public FeedbackFormPopOutContent()
		{
			TitleLabel.Text = "FeedbackForm_Popup_Title".LocalizePerBusinessStream();
			TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
			TitleLabel.Justify = true;
			TitleLabel.FontStyle = FontStyleProvider.FSStandardBoldSingleLine;
			_closeButton = new GoToButton
			{
				Icon = SvgImageProvider.CloseRedButtonIconSource,
				Text = "CONTACTINFORMATION_POPUP_CLOSE".Localize()
			};

			var closeIconSource = SvgImageProvider.CloseButtonIconSource;
			_closeIcon = new IconButton
			{
				Icon = closeIconSource
			};

			_closeIconSize = new Size(closeIconSource.ImageSize.Width, closeIconSource.ImageSize.Height);

			_detailsEditorTitle = new ExtendedLabel
			{
				Text = "FEEDBACKFORM_POPUP_DETAILS".Localize(),
				TextColor = Colors.GrayTextColor(),
				FontStyle = FontStyleProvider.FSAllCaps
			};

			_detailsEditor = new Editor
			{
				BackgroundColor = Colors.ControlsBackgroundColor(),
				TextColor = Colors.BaseTextColor()
			};
			// Adds a platform effect resolved by its registered name to the editor.
			_detailsEditor.Effects.Add(Effect.Resolve("DRAVEVIO.BorderEffect"));

			_sendButton = new TileButton2
			{
				Text = "ContactInformation_Popup_Send".Localize(),
				Kind = TileButton2.TileButtonStyle.Engage
			};

			Children.Add(_closeButton);
			Children.Add(_detailsEditorTitle);
			Children.Add(_detailsEditor);
			Children.Add(_sendButton);
			Children.Add(_closeIcon);
			_screenCoveragePercent = 0.9;
		}

		protected override bool IsDrawable => true;

		/// <summary>
		/// Write-only setters for derived classes. They are null-checked because they may run
		/// before the fields are assigned.
		/// </summary>
		protected string Title
		{
			set { if (TitleLabel != null) TitleLabel.Text = value; }
		}

		protected string SubTitle
		{
			set { if (_detailsEditorTitle != null) _detailsEditorTitle.Text = value; }
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (!(BindingContext is FeedbackFormContext context))
			{
				return;
			}

			_closeButton.Command = context.CloseCommand;
			_closeIcon.Command = context.CloseCommand;
			// The command is read once here. A later change to the context's FormFilledCommand is
			// not picked up until the binding context is set again.
			var sendCommand = context.FormFilledCommand;
			_sendButton.Command = new DelegateCommand(() =>
				{
					var feedBack = GetFormData();
					sendCommand.Execute(feedBack);
				},
				() => GetFormData().Validate());

			// Each FeedbackFormContext assignment adds this handler again. Each added handler
			// calls ChangeCanExecute on every text change.
			_detailsEditor.TextChanged += OnTextChanged;
		}

		private void OnTextChanged(object sender, TextChangedEventArgs args)
		{
			_sendButton.Command?.ChangeCanExecute();
		}

		private ContactFormData GetFormData()
		{
			// Summary and Details both take the same editor text, since the form has a single
			// input.
			return new ContactFormData
			{
				Summary = _detailsEditor.Text,
				Details = _detailsEditor.Text
			};
		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
		{
			// A measure-only pass asks for 90% of the offered size and positions nothing.
			if (!shouldLayout)
			{
				return new Size(width * _screenCoveragePercent, height * _screenCoveragePercent);
			}

			var margin = AppConstants.ContentMargin;
			var y = margin;
			var requestedWidth = width - (margin * 2);

			_closeIcon.Layout(GetBounds(new Point(width - _closeIconSize.Width - margin, y),
				_closeIconSize));

			y += _closeIconSize.Height + AppConstants.StandardSpace;

			var titleSize = TitleLabel.MeasureText(requestedWidth, height);
			TitleLabel.Layout(new Rectangle(new Point((width - titleSize.Width) / 2, y),
				titleSize));

			y += titleSize.Height + AppConstants.ContentMargin;

			var detailsEditorTitleSize = _detailsEditorTitle.MeasureText(requestedWidth, height);
			_detailsEditorTitle.Layout(GetBounds(new Point(margin, y), detailsEditorTitleSize));

			y += AppConstants.StandardSpace + detailsEditorTitleSize.Height;

			// Reserves a band for the button row; the editor fills the space between the label and
			// this band. With height 600, y at 150, StandardSpace 8, PushButtonHeight 44 and
			// margin 16, the band is 76 and the editor is 374 tall. A small enough height makes
			// remainingHeight negative.
			var buttonsHeight = AppConstants.StandardSpace * 2 + AppConstants.PushButtonHeight + margin;
			var remainingHeight = height - y - buttonsHeight;
			_detailsEditor.Layout(new Rectangle(margin, y, requestedWidth, remainingHeight));

			y += remainingHeight + AppConstants.StandardSpace;

			// Each button is measured up to half the inner width and PushButtonHeight, then
			// centred vertically in the band.
			Size closeRequest = _closeButton.GoodMeasure(requestedWidth / 2, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);
			Size sendRequest = _sendButton.GoodMeasure(requestedWidth / 2, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);
			_closeButton.Layout(GetBounds(new Point(margin, y + (buttonsHeight - closeRequest.Height) / 2), closeRequest));
			_sendButton.Layout(GetBounds(new Point(width - margin - sendRequest.Width, y + (buttonsHeight - sendRequest.Height) / 2), sendRequest));

			y += buttonsHeight;

			// y here equals height+StandardSpace, because the editor's following gap is added on
			// top of the reserved band.
			return new Size(width, y);
		}
	}
}
