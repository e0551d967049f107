/*
 * A draggable thumbnail tile for one PDF page that also accepts drops. It binds to a PdfPage and
 * shows the page image, its display number in a small badge and a selection overlay, and a click
 * or tap flips the page's selection. Binding subscribes four handlers to the page after removing
 * them from the previous page. Attach and detach events load or clear the thumbnail through Init
 * and Cleanup on the main thread, and selection repaints happen only once the tile is initialized.
 * Drag callbacks outline a hovered tile in red and are passed on through the TileDragStarted,
 * TileDragCompleted and TileDropped events.
 */
using System;

using VelbeVik.Base.DragDrop;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Pdf;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.PdfEditor;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;

using Xamarin.Forms;

namespace VelbeVik.Controls.PdfEditor
{
	public class PdfPageTile : DragDropButton
	{
		/// <summary>
		/// Border colour restored after a drop-target highlight is removed.
		/// </summary>
		private readonly Color _defaultFrameColor;

		/// <summary>
		/// Serialises the thumbnail source assignments made by Init and by the image path handler.
		/// </summary>
		private readonly object _imagePathLock;

		/// <summary>
		/// Fixed size of the page-number badge drawn in the image's bottom-right corner.
		/// </summary>
		private readonly Size _numberPatSize;

		private NoRoundFrame _contentFrame;

		/// <summary>
		/// Set while this tile is being dragged, so it rejects itself as a drop target.
		/// </summary>
		private bool _isDragged;

		/// <summary>
		/// The page handlers are kept in fields so the exact delegates can be unsubscribed when the
		/// binding changes.
		/// </summary>
		private EventHandler<bool> _pageAttachedChanged;

		private EventHandler<string> _pageImagePathChanged;

		private EventHandler<bool> _pageSelectedChanged;

		private EventHandler<int> _pageNumberForDisplayChanged;

		public PdfPageTile()
		{
			_defaultFrameColor = Colors.GrayWhisper;
			_imagePathLock = new object();

			_numberPatSize = new Size(22, 16.26);

			CanDrag = true;
			AllowDrop = true;

			Clicked += OnClicked;

			BuildLayout();

			BackgroundColor = Color.Transparent;
		}

		public bool Initialized { get; private set; }

		/// <summary>
		/// MainView must be set before the first click, because the tile numbers are refreshed
		/// after every click, even when no page is bound.
		/// </summary>
		private void OnClicked(object sender, EventArgs e)
		{
			if (PdfPage != null)
			{
				PdfPage.Selected = !PdfPage.Selected;
			}

			MainView.UpdateTileNumbers();
		}

		public PdfPageSelector MainView { get; set; }

		public event EventHandler RestorePosition;


		public event EventHandler TileDragStarted;

		public event EventHandler TileDragCompleted;

		public event EventHandler TileDropped;

		public Image ThumbnailImage { get; private set; }

		public NewImage SelectionOverlayImage { get; private set; }

		public bool Selected { get; set; }

		public PdfPage PdfPage { get; private set; }

		public Guid PageGuid { get; set; }

		/// <summary>
		/// Drops the first child the base added, then adds frame, thumbnail, number badge and
		/// overlay in that order, so each later child sits above the earlier ones.
		/// </summary>
		private void BuildLayout()
		{
			Children.RemoveAt(0);

			_contentFrame = new NoRoundFrame
			{
				BackgroundColor = Colors.ControlsBackgroundColor(),
				BorderColor = _defaultFrameColor,
				HasShadow = false,
				InputTransparent = true
			};
			Children.Add(_contentFrame);

			ThumbnailImage = new Image
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 100,
				HeightRequest = 100,
				BackgroundColor = Color.White,
				IsVisible = true,
				InputTransparent = true
			};
			Children.Add(ThumbnailImage);

			TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
			TitleLabel.VerticalTextAlignment = TextAlignment.Center;
			TitleLabel.LineBreakMode = LineBreakMode.NoWrap;
			TitleLabel.TextColor = Colors.BaseTextColor();
			TitleLabel.BackgroundColor = Colors.ButtonSelectedHoverBackgroundColor();
			TitleLabel.FontStyle = FontStyleProvider.FSIcon;
			Children.Add(TitleLabel);

			SelectionOverlayImage = new NewImage
			{
				BackgroundColor = Color.Transparent,
				Icon = SvgImageProvider.UnselectedImageSource,
				InputTransparent = true
			};
			Children.Add(SelectionOverlayImage);
		}

		/// <summary>
		/// The tile is always square: it reports width x width whatever height it is offered.
		/// </summary>
		protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
		{
			if (shouldLayout)
			{
				Layout(width, height);
			}

			return new Size(width, width);
		}

		private void Layout(double width, double height)
		{
			var contentFrameMargin = AppConstants.IsCompact ? 25 : 50;

			var margin = AppConstants.StandardSpace / 4;

			// The image is inset by 25 on compact screens and by 50 otherwise, with that inset
			// taken off the size on both sides. For a 200-wide tile that is not compact, this gives a
			// 100 x 100 box starting at (50, 50).
			Rectangle imageControlFrame = (contentFrameMargin, contentFrameMargin).GetBounds(width - contentFrameMargin * 2, height - contentFrameMargin * 2);

			// The badge sits inside the image's bottom-right corner, a quarter StandardSpace in
			// from both edges.
			TitleLabel.Layout((imageControlFrame.Right - _numberPatSize.Width - margin, imageControlFrame.Bottom - _numberPatSize.Height - margin)
				.GetBounds(_numberPatSize.Width, _numberPatSize.Height));

			// The frame reaches that same quarter StandardSpace beyond the image on every side,
			// forming a border around it.
			_contentFrame?.Layout((imageControlFrame.Left - margin, imageControlFrame.Top - margin).GetBounds(imageControlFrame.Width + margin * 2, imageControlFrame.Height + margin * 2));
			ThumbnailImage?.Layout(imageControlFrame);

			SelectionOverlayImage?.Layout(imageControlFrame);
		}

		/// <summary>
		/// Clears the thumbnail while the page is detached. It does nothing if Init has not run,
		/// and a later Init loads the image again.
		/// </summary>
		private void Cleanup()
		{
			if (!Initialized)
			{
				return;
			}

			Initialized = false;

			ThumbnailImage.Source = null;
		}

		private void Init()
		{
			// It returns early only when the tile is already initialized and has an image, so a
			// re-attach without a loaded image tries the load again.
			if (Initialized && ThumbnailImage.Source != null)
			{
				return;
			}

			Initialized = true;

			if (PdfPage != null && !string.IsNullOrEmpty(PdfPage.ImagePath))
			{
				lock (_imagePathLock)
				{
					ThumbnailImage.Source = ConnectUtils.CreateImageSource(PdfPage.ImagePath);
				}
			}

			if (PdfPage != null)
			{
				TitleLabel.Text = PdfPage.PageNumberForDisplay.ToString();
			}

			// Selection is repainted here because binding skips the repaint while the tile is not
			// initialized.
			UpdateTileAfterSelection();
		}

		/// <summary>
		/// Does the same work as OnClicked, for tap gestures wired up elsewhere, and likewise needs
		/// MainView.
		/// </summary>
		public void TapGestureOnTapped(object sender, EventArgs eventArgs)
		{
			if (PdfPage != null)
			{
				PdfPage.Selected = !PdfPage.Selected;
			}

			MainView.UpdateTileNumbers();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Unsubscribing from the old page first keeps a reused tile from reacting to a page it
			// no longer shows.
			if (PdfPage != null)
			{
				PdfPage.AttachedChanged -= _pageAttachedChanged;
				PdfPage.ImagePathChanged -= _pageImagePathChanged;
				PdfPage.SelectedChanged -= _pageSelectedChanged;
				PdfPage.PageNumberForDisplayChanged -= _pageNumberForDisplayChanged;
			}

			PdfPage = BindingContext as PdfPage;

			if (PdfPage != null)
			{
				TitleLabel.Text = PdfPage.PageNumberForDisplay.ToString();
				PageGuid = PdfPage.Gid;
				Selected = PdfPage.Selected;
				if (Initialized)
				{
					UpdateTileAfterSelection();
				}

				// These handlers are kept so that the next binding change removes them from this
				// page, and only the bound page updates the tile.
				PdfPage.AttachedChanged += _pageAttachedChanged = (sender, attached) =>
				{
					// Init and Cleanup both touch the image control, so they are posted to the
					// main thread.
					if (attached)
                        Device.BeginInvokeOnMainThread(Init);
					else
                        Device.BeginInvokeOnMainThread(Cleanup);
				};


				PdfPage.ImagePathChanged += _pageImagePathChanged = (sender, imagePath) =>
				{
					// Paths that arrive before the tile is initialized are ignored, since Init
					// reads the page's current path when it runs.
					if (Initialized && !string.IsNullOrEmpty(imagePath))
					{
                        Device.BeginInvokeOnMainThread(() =>
						{
							lock (_imagePathLock)
							{
								ThumbnailImage.Source = ConnectUtils.CreateImageSource(imagePath);
							}
						});
					}
				};

				PdfPage.SelectedChanged += _pageSelectedChanged = (sender, selected) =>
				{
					Selected = selected;
					if (Initialized)
					{
						UpdateTileAfterSelection();
					}
				};

				PdfPage.PageNumberForDisplayChanged += _pageNumberForDisplayChanged = (sender, pageNumberForDisplay) =>
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						TitleLabel.Text = pageNumberForDisplay.ToString();
					});
				};
			}
		}

		/// <summary>
		/// The repaint is posted to the main thread. When selected, the tile shows a dark red badge
		/// and the selected overlay icon, and both states set the frame border only on iOS.
		/// </summary>
		public void UpdateTileAfterSelection()
		{
			try
			{
                Device.BeginInvokeOnMainThread(() =>
				{
					if (Selected)
					{
						TitleLabel.BackgroundColor = Colors.DarkRed;
						TitleLabel.TextColor = Colors.BaseTextColor();

						if (SelectionOverlayImage != null)
						{
							SelectionOverlayImage.Icon = SvgImageProvider.SelectedImageSource;
						}

						if (Device.RuntimePlatform == Device.iOS && _contentFrame != null)
						{
							_contentFrame.BorderColor = Colors.DarkRed;
						}
					}
					else
					{
						TitleLabel.BackgroundColor = Colors.ButtonSelectedHoverBackgroundColor();
						TitleLabel.TextColor = Colors.BaseTextColor();

						if (SelectionOverlayImage != null)
						{
							SelectionOverlayImage.Icon = SvgImageProvider.UnselectedImageSource;
						}

						if (Device.RuntimePlatform == Device.iOS && _contentFrame != null)
						{
							_contentFrame.BorderColor = Colors.GrayWhisper;
						}
					}
				});
			}
			catch (Exception)
			{
			}
		}

		public void RaiseRestorePosition() { RestorePosition?.Invoke(this, null); }

		public override void OnDragStarting()
		{
			base.OnDragStarting();
			_isDragged = true;

			TileDragStarted?.Invoke(this, EventArgs.Empty);
		}

		public override void OnDropCompleted()
		{
			base.OnDropCompleted();
			_isDragged = false;

			TileDragCompleted?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// A tile can't become a drop target for its own drag, so only other tiles get the red
		/// highlight.
		/// </summary>
		public override void OnDragEnter(DragContext context)
		{
			context.CanDrop = !_isDragged;

			if (context.CanDrop)
			{
				MarkDropTarget();
			}
		}

		public override void OnDragLeave(DragContext context)
		{
			UnMarkDropTarget();
		}

		/// <summary>
		/// Clears the highlight before raising TileDropped, so listeners see the tile in its normal
		/// state.
		/// </summary>
		public override void OnDrop()
		{
			UnMarkDropTarget();

			TileDropped?.Invoke(this, EventArgs.Empty);
		}

		private void MarkDropTarget()
		{
			_contentFrame.BorderColor = Colors.Red;
		}

		private void UnMarkDropTarget()
		{
			_contentFrame.BorderColor = _defaultFrameColor;
		}
	}
}
