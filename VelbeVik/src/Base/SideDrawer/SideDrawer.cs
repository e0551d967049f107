/*
 * Shows a side panel over other content: a black background that fades to 15% opacity and a
 * content panel that slides in from the right edge. While closed the control is input-transparent,
 * and the panel rests past the right edge. OpenDrawer and CloseDrawer run the slide and the fade
 * together, set IsDrawerOpen before animating and raise events when they start and when they
 * finish. A tap on the background runs TapCommand, which toggles the panel and blocks further taps
 * and layout passes until the animation ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Base.SideDrawer
{
	public class SideDrawer<TContent> : SimpleAbsolute where TContent: SimpleAbsolute
	{
		/// <summary>
		/// Duration in milliseconds shared by the slide and the fade.
		/// </summary>
		private const int AnimationLength = 300;

		private readonly SimpleAbsolute _background;
		private readonly Easing _easingFunction = Easing.CubicInOut;
		private readonly object _lockObject = new object();

		/// <summary>
		/// Panel width without the safe-area inset, set in OnSizeAllocated; zero before the first
		/// size allocation.
		/// </summary>
		private int _defaultSideListWidth;
		private bool _layoutIsBusy;
		private SafeArea _safeArea = SafeArea.Empty;

		public SideDrawer(TContent drawerContent)
		{
			BackgroundColor = Color.Transparent;
			InputTransparent = true;

			// The command cannot execute while a tap-started animation is running.
			TapCommand = new DelegateCommand(TappedCallback, () => !_layoutIsBusy);

			_background = new SimpleAbsolute
			{
				BackgroundColor = Colors.Black,
				Opacity = 0,
				IsVisible = false,
				GestureRecognizers =
				{
					new TapGestureRecognizer
					{
						Command = TapCommand
					}
				}
			};

			Children.Add(_background);

			// Throws on null; the panel stays hidden until first opened.
			DrawerContent = drawerContent ?? throw new ArgumentNullException();
			DrawerContent.IsVisible = false;
			Children.Add(DrawerContent);
		}

		public TContent DrawerContent { get; }

		public DelegateCommand TapCommand { get; set; }

		public bool IsDrawerOpen { get; private set; }

		public event EventHandler DrawerOpened;
		public event EventHandler DrawerOpeningStarted;

		public event EventHandler DrawerClosed;
		public event EventHandler DrawerClosingStarted;

		public SafeArea SafeArea
		{
			get => _safeArea;
			set
			{
				// Invalidation is skipped when AppConstants.Compare reports the new value equal to
				// the current one.
				if (_safeArea != null && AppConstants.Compare(_safeArea, value))
					return;
				_safeArea = value;
				this.InvalidateLayout();
			}
		}

		private async void TappedCallback()
		{
			if (_layoutIsBusy)
				return;

			lock (_lockObject)
			{
				_layoutIsBusy = true;
			}
			if(IsDrawerOpen)
			{
				// Input is blocked before closing and enabled before opening, so the background
				// can take taps while it fades in.
				InputTransparent = true;
				await CloseDrawer();
			}
			else
			{
				InputTransparent = false;
				await OpenDrawer();
			}
			lock (_lockObject)
			{
				_layoutIsBusy = false;
			}
		}

		public async Task OpenDrawer(CancellationToken ct = default)
		{
			// Opening an already open drawer returns without raising any event.
			if (IsDrawerOpen)
				return;
			DrawerOpeningStarted?.Invoke(this, EventArgs.Empty);
			// The flag is set before animating, so a layout pass during the animation targets the
			// open position.
			IsDrawerOpen = true;
			InputTransparent = false;
			DrawerContent.IsVisible = true;
			_background.IsVisible = true;

			Task layoutDrawerTask = LayoutHelper.LayoutTo(DrawerContent
				, new Rectangle(Width - _defaultSideListWidth - SafeArea.Left, 0, _defaultSideListWidth + SafeArea.Left, Height)
				, AnimationLength
				, _easingFunction
				, ct
				);

			Task fadeInTask = _background.FadeTo(0.15, AnimationLength, _easingFunction);

			await Task.WhenAll(layoutDrawerTask, fadeInTask);

			DrawerOpened?.Invoke(this, EventArgs.Empty);
		}

		public async Task CloseDrawer(CancellationToken ct = default)
		{
			if (!IsDrawerOpen)
				return;
			DrawerClosingStarted?.Invoke(this, EventArgs.Empty);
			IsDrawerOpen = false;
			InputTransparent = true;

			Task layoutDrawerTask = LayoutHelper.LayoutTo(DrawerContent
				, new Rectangle(Width + AppConstants.ShadowSize, 0, _defaultSideListWidth + SafeArea.Left, Height)
				, AnimationLength
				, _easingFunction
				, ct
				);

			Task fadeInTask = _background.FadeTo(0, AnimationLength, _easingFunction);

			await Task.WhenAll(layoutDrawerTask, fadeInTask);

			// Both layers are hidden only after the animations finish, so the slide-out stays
			// visible.
			_background.IsVisible = false;
			DrawerContent.IsVisible = false;

			DrawerClosed?.Invoke(this, EventArgs.Empty);
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// Skipped during a tap-started toggle so that layout passes do not move the panel away
			// from its animated position.
			if (_layoutIsBusy)
				return;

			_background.Layout(new Rectangle(0, 0, width, height));
			// The safe area is passed on before layout so the panel can pad its own content.
			DrawerContent.SafeArea = SafeArea;
			DrawerContent.Layout(IsDrawerOpen
									 ? new Rectangle(width - _defaultSideListWidth - SafeArea.Left, 0, _defaultSideListWidth + SafeArea.Left, height)
									 : new Rectangle(width + AppConstants.ShadowSize, 0, _defaultSideListWidth + SafeArea.Left, height)
								 );
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			// The panel takes 70% of the width, capped at 400: width 500 gives 350, width 800
			// gives 560 capped to 400.
			var standardListWidth = (int)Math.Round(0.7 * width);
			_defaultSideListWidth = standardListWidth > 400 ? 400 : standardListWidth;
			base.OnSizeAllocated(width, height);
		}
	}
}
