/*
 * Hosts a sticky header, a side list that starts hidden and a swappable content view inside one
 * absolute layout, and keeps them positioned as the user navigates and scrolls. Navigation enters
 * through SetContentView. It either replaces the content through UpdateContentView or rebinds the
 * same view through UpdateCurrentView, and it counts levels in _levelCounter so
 * ShouldExitStickyHeader can decide whether back leaves the page. A transparent CustomBoxView
 * buffer, kept as the first child of the content's scroll stack, reserves room under the expanded
 * header, and its LayoutHeight decides where the content is placed. ShowModal and CloseModal stack
 * a second view over the content, and LayoutChildren replays the last scroll offset after every
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.StickyHeader;
using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.Base.StickyHeaderBase
{
	public abstract partial class StickyHeaderBase<T> : BindableContextBaseCustom<T>, IStickyHeaderContainer where T : StickyHeaderViewModelBase
	{
		public const int SubSectionHeight = 44;
        /// <summary>
        /// Widths below this count as a phone layout: GetSelectedSectionWidth then uses the
        /// selected header control's width, and LayoutChildren flips its side-list test.
        /// </summary>
        public const double MinimumTabletWidth = 1000;
        
		private readonly bool _isRightToLeft;
		private readonly bool _windowsPlatform;
        private readonly INavigationViewFactory _navigationViewFactory;
        private readonly INavigator _navigator;
        /// <summary>
        /// Duration passed to the LayoutTo calls in RunBackNavigationAnimations.
        /// </summary>
        private const uint _rollAnimLength = 400;

        /// <summary>
        /// Hides the base Context with the derived view model type, which is read for the
        /// navigation level, key and root name.
        /// </summary>
        protected new T Context { get; private set; }
        
		#region "Protected members"

		/// <summary>
		/// Created in Prefill and added after the side list, so it draws above the side list and
		/// the content.
		/// </summary>
		protected StickyHeader Header;

		/// <summary>
		/// Child 0 holds the content view, which UpdateContentView replaces in place by index; a
		/// modal goes in at index 1.
		/// </summary>
		protected SimpleAbsolute MainLayout;
		
		/// <summary>
		/// Scroller and ScrollerStack are replaced only when new content implements
		/// IStickyHeaderContent.
		/// </summary>
		protected ScrollView Scroller;
		
		protected BasicDynamicLayout ScrollerStack;
		
		protected StickyHeaderSideList SideList;

		#endregion
        /// <summary>
        /// -1 means not measured yet; the first LayoutChildren pass measures it, and later passes
        /// rescale it by the header's current collapse ratio.
        /// </summary>
        private double _heightOfHeader = -1;
		/// <summary>
		/// While true, the buffer height in LayoutChildren leaves out SubSectionsHeight.
		/// </summary>
		private bool _isSubSectionsHidden = true;
		/// <summary>
		/// Set for the length of RunBackNavigationAnimations; SetContentView polls it and _busyRoll
		/// every 10 ms before a back navigation proceeds.
		/// </summary>
		private bool _busy;
		private bool _busyRoll;
		private bool _canExecute = true;
		private CustomBoxView _buffer;
		
		/// <summary>
		/// Its token is passed to the header, side list, subsection and content LayoutTo animations
		/// when navigating back.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;
		
		private ContentView _content;
		
		/// <summary>
		/// X of the side list. It starts at -SideListWidth, off screen, so the content X
		/// (SideListWidth plus this) is 0 while hidden and 300 while shown.
		/// </summary>
		private double _currentSideListPosition;

		/// <summary>
		/// True while ShowModal inserts a view. LayoutChildren clears it when the height changes by
		/// more than 1, or on iOS when the scroll offset does not match the header.
		/// </summary>
		private bool _forcedLayout;

		private bool _forceLayoutChildren;
		
		/// <summary>
		/// While true, LayoutChildren returns at once.
		/// </summary>
		private bool _isScrolling;
		
		/// <summary>
		/// Offset that CloseModal and LayoutChildren replay into ScrollerOnScrolled to restore the
		/// header state.
		/// </summary>
		private double _lastScrollYPosition;
		
		private StickyHeaderControl _lastSelectedHeader;
		
		private SubSectionStickyHeaderControl _lastSelectedSubSection;

		private StickyHeaderViewModelBase.Section _lastSideListItemSelected;

		private int _lastSenderIndex;
		
		private ContentView _modalView;
		
		private bool _refreshViewAfterRotation;
		
		/// <summary>
		/// Set by the scroller's LayoutChanged handler and by LayoutChildren; CloseModal clears it
		/// while it replays the scroll.
		/// </summary>
		private bool _scrollOnLayoutChange;
		private bool _secondSectionSelected;
		/// <summary>
		/// Set by UpdateContentView and consumed once by the next LayoutChildren pass in which the
		/// scroller has a height above zero.
		/// </summary>
		private bool _forceScrollAfterNavigation;
		public int SideListWidth = 300;
		/// <summary>
		/// Starts true and is cleared on each step deeper into the page.
		/// </summary>
		private bool _shouldExitStickyHeader = true;
		
		private NavigationElement _selectedProduct;


		/// <summary>
		/// Raised by one per deeper navigation and lowered by one per back navigation; zero means
		/// back leaves the page.
		/// </summary>
		private int _levelCounter = 0;


		/// <summary>
		/// Inserts a placeholder at index 0 of MainLayout, beneath the side list and header, so
		/// UpdateContentView can later swap it by index.
		/// </summary>
		protected StickyHeaderBase()
		{
			_content = new ContentView();
			MainLayout.Children.Insert(0, _content);
			_navigationViewFactory = Resolver.Resolve<INavigationViewFactory>();
			_navigator = Resolver.Resolve<INavigator>();
			_windowsPlatform = Device.RuntimePlatform == Device.UWP;
			_isRightToLeft = AppConstants.IsRightToLeft;
		}

		public override IEnumerable<string> Path => new[] {"StickyHeader"};

		/// <summary>
		/// Rebinds the current content when the new view model has the same type as the old one,
		/// rather than building a new view. Otherwise, when both a parameter and an element are
		/// given, it builds a view through the factory and routes it through SetContentView as
		/// forward navigation.
		/// </summary>
		public async Task UpdateCurrentView(object viewModel, NavigationTypeKey navigationTypeKey, object navigationParameter = null, NavigationElement navigationElement = null)
		{
			// I save the previous currentNavigationLevel to be able to compare it afterwards with the global variable
			var currentNavigationLevel = CurrentNavigationLevel;
			// Compares enum ordinals: for example, going from Second to Third counts as one step
			// deeper and raises _levelCounter.
			if ((int) currentNavigationLevel < (int) Context.CurrentNavigationLevel)
			{
				_levelCounter++;
				_shouldExitStickyHeader = false;
			}

			CurrentNavigationLevel = Context.CurrentNavigationLevel;
			if (_content != null)
			{
				var viewModelType = _content.BindingContext.GetType();
				if (viewModelType == viewModel.GetType())
				{
					_content.BindingContext = viewModel;
					if (_content is IStickyHeaderContent contentView)
					{
						// A first child that is a CustomBoxView becomes the buffer, and an empty
						// stack clears it; if another kind of view comes first, the previous
						// reference stays.
						if (contentView.ScrollerStack.Children.Any())
						{
							if (contentView.ScrollerStack.Children.FirstOrDefault() is CustomBoxView view)
							{
								_buffer = view;
							}
						}
						else
						{
							_buffer = null;
						}
						contentView.RefreshView();
						ScrollerStack?.MakeDirty();
						ScrollerStack?.ForceLayout();
						// Resets the remembered offset and jumps to the top without animation, so
						// the refreshed data starts unscrolled.
						_lastScrollYPosition = 0;
						Scroller.ScrollToAsync(0, 0, false).Wait(10);
					}
				}
				else if (navigationParameter != null && navigationElement != null)
				{
					var view = await _navigationViewFactory.GenerateViewWithDataFor(navigationTypeKey, navigationParameter);
					await SetContentView(view, false);
				}
			}

			RefreshView = false;
		}
		
		public NavigationTypeKey CurrentNavigationKey => Context.CurrentNavigationKey;
		public NavigationLevel CurrentNavigationLevel { get; private set; }

		/// <summary>
		///     CurrentView can be contentView or modalView. When modalView is null returns contentView
		/// </summary>
		public ContentView CurrentView => _modalView ?? _content;

		public bool IsShowingModal => _modalView != null;
		public string RootName => Context.GetRootElementName();
		
		/// <summary>
		/// With setOnlyContentViewModel set, only the context menu view model is switched.
		/// Otherwise the view goes in at index 1 and is laid out from the header's bottom to the
		/// page bottom, for example Height 800 with the header bottom at 120 gives 680. The
		/// previous modal is removed only after the new one is in place.
		/// </summary>
		public async Task ShowModal(ContentView content, bool setOnlyContentViewModel = false)
		{
			SetContentViewModel(content);
			if (setOnlyContentViewModel)
			{
				return;
			}

			_forcedLayout = true;
			MainLayout.Children.Insert(1, content);
			var headerOffset = Header.Bounds.Bottom;
			content.Layout(GetBounds(_content.X, headerOffset, _content.Width, Height - headerOffset));
			// On UWP, yields once before the old modal is removed.
			if (_windowsPlatform) await Task.Delay(1);
			if (_modalView != null)
			{
				MainLayout.Children.Remove(_modalView);
			}

			_modalView = content;
			_forcedLayout = false;
			// _forcedLayout was released just before this, so this full pass lays out the content
			// and the new modal.
			LayoutChildren(0, 0, Width, Height);
		}

		/// <summary>
		/// Does nothing without a modal; otherwise it also clears the context menu view model at
		/// the end.
		/// </summary>
		public void CloseModal()
		{
			if (_modalView == null)
			{
				return;
			}

			MainLayout.Children.Remove(_modalView);
			_modalView = null;
			_scrollOnLayoutChange = false;
			if (Scroller != null)
			{
				// Clamps to the largest reachable offset: content 2000, scroller 700 and a
				// remembered 1500 give 1300.
				var currentScrollY = _lastScrollYPosition > Scroller.ContentSize.Height - Scroller.Height
					? Scroller.ContentSize.Height - Scroller.Height
					: _lastScrollYPosition;
				
				ScrollerOnScrolled(null, new ScrolledEventArgs(0, currentScrollY));
			}
			
			_scrollOnLayoutChange = true;
			SetContentViewModel(null);  
		}

		public bool RefreshView { get; private set; }
		
		/// <summary>
		/// Unhooks the old scroller first so its Scrolled and LayoutChanged events stop driving the
		/// header once the new content takes over.
		/// </summary>
		public void UpdateContentView(ContentView contentView)
		{
			if (Scroller != null)
			{
				Scroller.Scrolled -= ScrollerOnScrolled;
				Scroller.LayoutChanged -= ScrollerOnLayoutChanged;
			}

			if (contentView is IStickyHeaderContent stickyHeaderContent)
			{
				Scroller = stickyHeaderContent.Scroller;
				ScrollerStack = stickyHeaderContent.ScrollerStack;
				Scroller.Scrolled += ScrollerOnScrolled;
				Scroller.LayoutChanged += ScrollerOnLayoutChanged;
				Scroller.ScrollToAsync(0, 0, false);
				if (Scroller is PositionScrollView scroller)
				{
					scroller.HideScrollBar = true;
				}
			}

			// Set new view into UI
			MainLayout.Children[0] = contentView;
			_content = contentView;
			
			if (ScrollerStack != null)
			{
				if (ScrollerStack.Children.FirstOrDefault() is CustomBoxView==false)
				{
					// Reserves the header's collapsible range plus the subsection row: max 200,
					// min 80 and subsections 44 give 164. On UWP it is 0 when the view model
					// forces subsections hidden.
					_buffer = new CustomBoxView
					{
						BackgroundColor = Color.Transparent,
						LayoutHeight = (Context.ForceHideSubsections() && Xamarin.Forms.Device.RuntimePlatform == Device.UWP ? 0 : Header.ControlMaxHeight - Header.ControlMinHeight + Header.SubSectionsHeight)
					};
                    ScrollerStack.Children.Insert(0, _buffer); 
				}
			}
			else
			{
				_buffer = null;
			}
			// Keeps the content behind the side list and the header.
			MainLayout.LowerChild(contentView);
			if (_content != null)
			{
				// Below Root, the requested LayoutHeight is used; at Root, the measured Height is
				// used; without a buffer it is 0.
				var currentBufferHeight = _buffer != null ? Context.CurrentNavigationLevel != NavigationLevel.Root ? _buffer.LayoutHeight : _buffer.Height : 0;
				var additionalEmptySpaceFromSubSectionsHeight = Context.CurrentNavigationLevel == NavigationLevel.Root ? -_heightOfHeader : Header.SubSectionsHeight;

				if (_buffer != null && Context.CurrentNavigationLevel == NavigationLevel.Root)
				{
					_buffer.LayoutHeight = Header.ControlMaxHeight - Header.ControlMinHeight;
				}
				
				// Below Root, with max 200, subsections 44 and buffer 164, Y is 200+44-164 = 80,
				// the header's minimum height. At Root the header height is subtracted instead, so
				// the content can start above the page top.
				_content.Layout(
					GetBounds(SideListWidth + _currentSideListPosition, Header.ControlMaxHeight + additionalEmptySpaceFromSubSectionsHeight - currentBufferHeight,
						Width - (SideListWidth + _currentSideListPosition), Height - (_heightOfHeader + additionalEmptySpaceFromSubSectionsHeight - currentBufferHeight)));
				
				
				//Sometimes needs to force scroller to its max height when navigating to other view
				//When Side list is shown (theres no 4th level) scoller layouts quicker then side list -> buffer;
				//In this situation if scroller layouts scroller height will be 0 and wont scroll to need position
				//LayoutChildren will be called to resolve this
				if (_currentSideListPosition > -1 /*side list width or mobile*/)
				{
					_forceScrollAfterNavigation = true;
				}
			}
		}

		/// <summary>
		/// With no modal showing, it returns true while the flag is still set or the counter is
		/// zero. It returns true whenever multiselection is on, even with a modal open.
		/// </summary>
		public bool ShouldExitStickyHeader()
		{
			if (_shouldExitStickyHeader && !IsShowingModal || _levelCounter == 0 && !IsShowingModal)
			{
				return true;
			}
			if (MultiSelectionEnabled())
			{
				return true;
			}
			return false;
		}

		public bool MultiSelectionEnabled() => Context.MultiselectionEnabled;

		/// <summary>
		/// Back navigation waits until no animation is running. DocumentsDetailsView is always
		/// shown as a modal, and the same instance is rebound instead of replaced.
		/// </summary>
		public async Task SetContentView(ContentView content, bool navigatingBack = false)
		{
			while ((_busy || _busyRoll) && navigatingBack)
			{
				await Task.Delay(10);
			}

			if (content.GetType() == typeof(VelbeVik.SubViews.Documents.DocumentsDetailsView))
			{
				await ShowModal(content, false);
				return;
			}

			if (content != _content)
			{
				// Going back from the Third level keeps the current content and lets the
				// animations restore the layout.
				if (!(CurrentNavigationLevel == NavigationLevel.Third && navigatingBack))
				{
					// With the side list hidden, the new content starts at the top.
					if (_currentSideListPosition < 0)
					{
						_lastScrollYPosition = 0;
					}

					UpdateContentView(content);
				}
			}
			else
			{
				await UpdateCurrentView(content.BindingContext, CurrentNavigationKey);
			}

			// Back steps the view model first, so the animations read the old
			// CurrentNavigationLevel, which is synced only afterwards.
			if (navigatingBack)
			{
				Context.GoBack();
				await RunBackNavigationAnimations();
				_levelCounter--;
				ScrollerStack?.MakeDirty();
				CurrentNavigationLevel = Context.CurrentNavigationLevel;
				return;
			}

			// Counts a step deeper, or a move at the same level when there is no second navigation
			// level.
			if ((int) CurrentNavigationLevel < (int) Context.CurrentNavigationLevel ||
			    CurrentNavigationLevel == Context.CurrentNavigationLevel && NoSecondNavigationLevel)
			{
				_levelCounter++;
				_shouldExitStickyHeader = false;
			}

			CurrentNavigationLevel = Context.CurrentNavigationLevel;
		}

		public bool NoSecondNavigationLevel { get; private set; }
		
		/// <summary>
		/// Stack height minus the buffer plus the header height: stack 1500, buffer 164 and header
		/// 200 give 1536. On iOS a negative result makes the stack measure and lay out again, but
		/// the value computed before that is what is returned.
		/// </summary>
		private double GetCurrentScrollerStackHeight()
		{
			double scrollerStackHeight = 0;
			double headerOffsetHeight = 0;
			if (ScrollerStack != null)
			{
				scrollerStackHeight = ScrollerStack.Height;
			}

			if (_buffer != null)
			{
				headerOffsetHeight = _buffer.LayoutHeight;
			}

			var currentScrollerStackHeight = scrollerStackHeight - (headerOffsetHeight) + _heightOfHeader;
			
			if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
			{
				if (currentScrollerStackHeight < 0 && ScrollerStack != null)
				{
					var request = ScrollerStack.Measure(Width, double.PositiveInfinity).Request;
					ScrollerStack.Layout(new Rectangle(ScrollerStack.X, ScrollerStack.Y, Width, request.Height));
				}
			}
			return currentScrollerStackHeight;
		}

		/// <summary>
		/// On a phone with a selected header, it returns that control's width, plus the left safe
		/// area when the control is narrower than its bounds; otherwise it returns SideListWidth.
		/// </summary>
		private int GetSelectedSectionWidth()
		{
			if (Width < MinimumTabletWidth && _lastSelectedHeader != null)
			{
				return (int) (_lastSelectedHeader.ControlSize.Width < _lastSelectedHeader.Width
					? _lastSelectedHeader.ControlSize.Width + Header.SafeArea.Left
					: _lastSelectedHeader.ControlSize.Width);
			}

			return SideListWidth;
		}

		/// <summary>
		/// Builds the layout tree once. The side list is added before the header so the header
		/// draws over it, and section clicks are sent to the main thread.
		/// </summary>
		protected sealed override void Prefill()
		{
			base.Prefill();
			_lastScrollYPosition = 0;

			MainLayout = new SimpleAbsolute {BackgroundColor = Color.Transparent};
			Content = MainLayout;

			Header = new StickyHeader();
			Header.VerticalScroll += HeaderOnScroll;
			Header.SectionClicked += async (sender, args) =>
			{
				Device.BeginInvokeOnMainThread(async () => await SectionClicked(sender));
			};
			SideList = new StickyHeaderSideList(ListViewCachingStrategy.RecycleElement) {IsVisible = false};
			
				_currentSideListPosition = -SideListWidth;
			SideList.SideListItemSelected += SideListOnSideListItemSelected;
			MainLayout.Children.Add(SideList);

			MainLayout.Children.Add(Header);

			MainLayout.BatchBegin();
		}

		/// <summary>
		/// Clears the navigator's busy flag around SetContextMenuViewModel and restores it
		/// afterwards; null content passes a null view model.
		/// </summary>
		private void SetContentViewModel(ContentView content)
		{
			if (BindingContext is StickyHeaderViewModelBase viewModel)
			{
				var isBusyStatus = _navigator.IsBusy;
				if (isBusyStatus)
				{
					_navigator.SetIsBusy(false);
				}

				viewModel.SetContextMenuViewModel(content?.BindingContext as ViewModelBase);
				if (isBusyStatus)
				{
					_navigator.SetIsBusy(true);
				}
			}
		}

		private void ScrollerOnLayoutChanged(object sender, EventArgs eventArgs)
		{
			_scrollOnLayoutChange = true;
		}

		/// <summary>
		/// Guarded by _busy against re-entry. At the Fourth level with the side list shown
		/// (position within 1 of 0), it deselects the side-list subsections, expands the header to
		/// its full height and animates the subsections, header, side list and content together.
		/// With the list hidden, it animates back a section or a level.
		/// </summary>
		private async Task RunBackNavigationAnimations()
		{
			if (_busy)
			{
				return;
			}

			_busy = true;

			CancelLayoutTo();

			Header.ForceSingleSection = false;

			if (CurrentNavigationLevel == NavigationLevel.Fourth)
			{
				if (Math.Abs(_currentSideListPosition) < 1)
				{
					foreach (StickyHeaderViewModelBase.Section section in SideList.SubSection)
					{
						section.Selected = false;
					}

					foreach (StickyHeaderViewModelBase.Section section in SideList.SubSection)
					{
						section.Selected = false;
					}

					_heightOfHeader = Header.ControlMaxHeight;

					var allAnimations = Header.SelectedSubSections.Select(subSectionStickyHeaderControl =>
						subSectionStickyHeaderControl.LayoutTo(
							new Rectangle(subSectionStickyHeaderControl.X, 0, subSectionStickyHeaderControl.Width,
								_heightOfHeader),
							_rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token)).Cast<Task>()
						.ToList();

					var currentBufferHeight = 0.0;

					if (_buffer != null)
					{
						currentBufferHeight = _buffer.LayoutHeight;
					}

					allAnimations.Add(Header.LayoutTo(GetBounds(0, 0, Width, Header.ControlMaxHeight),
						_rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));
					
					allAnimations.Add(SideList.LayoutTo(GetBounds(_currentSideListPosition, Header.ControlMaxHeight,
						SideListWidth, Height - Header.ControlOneRowMaxHeight), _rollAnimLength, Easing.CubicInOut,
						_cancellationTokenSource.Token));
					
					// Places the content under the expanded header: max 200, subsections 44 and
					// buffer 164 give Y 80.
					allAnimations.Add(_content.LayoutTo(GetBounds(SideListWidth + _currentSideListPosition,
						Header.ControlMaxHeight + Header.SubSectionsHeight - currentBufferHeight,
						Width - (SideListWidth + _currentSideListPosition),
						Height - (Header.ControlMaxHeight + Header.SubSectionsHeight - currentBufferHeight)),
						_rollAnimLength, Easing.CubicInOut, _cancellationTokenSource.Token));

					await Task.WhenAll(allAnimations);

					Header.LastSubSectionsHeight = 0;
				}
				else
				{
					if (Header.SelectedSubSections.Count > 0)
					{
						var subSection = Header.SelectedSubSections.FirstOrDefault();
						if (subSection != null)
						{
							if (subSection.Section.SubSections.Count == 0)
							{
								await AnimateNewSection(_lastSelectedHeader, false, true);
							}
							else
							{
								await AnimateNavigationLevelDown(subSection);
							}
						}
					}

					if (Header.SubSections.Any())
					{
						foreach (var subSection in Header.SubSections)
						{
							subSection.Selected = false;
						}
					}
				}

				_selectedProduct = null;
			}

			if (CurrentNavigationLevel == NavigationLevel.Second)
				await AnimateNewSection(_lastSelectedHeader, RootName == "myServicesRoot", true);

			if (CurrentNavigationLevel == NavigationLevel.Third)
				await AnimateNewSection(_lastSelectedHeader, true, true);

			_busy = false;
		}

		/// <summary>
		/// Skipped while back animations run (unless _forceLayoutChildren is set) or while
		/// scrolling.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			if (_busy && !_forceLayoutChildren || _isScrolling)
			{
				return;
			}

			if (_heightOfHeader < 0)
			{
				_heightOfHeader = Header.MeasureSection(width);
				SideList.Layout(GetBounds(_currentSideListPosition, _heightOfHeader, SideListWidth,
					Height - _heightOfHeader));
			}

			if (Math.Abs(MainLayout.Height - height) > 1)
			{
				_forcedLayout = false;
			}

			var scrollYOffsetNeeded = Header.ControlMaxHeight - _heightOfHeader;
			var isIos = Xamarin.Forms.Device.RuntimePlatform == Device.iOS;
			if (isIos)
			{
				if (Scroller.ScrollY != scrollYOffsetNeeded)
				{
					_forcedLayout = false;
				}
			}
			
			MainLayout.Layout(new Rectangle(0, 0, width, height));

			// The side list is laid out when the layout is not forced, in right-to-left mode, when
			// it is hidden at tablet width, or when it is shown or nearly shown on a phone.
			if (!_forcedLayout || _isRightToLeft || (width > MinimumTabletWidth ? _currentSideListPosition < 0 : _currentSideListPosition > -5))
			{
				LayoutSideList(width);
			}
			
			//Recalculate _heightOfHeader, because Banner might appear/disappear if the stickyheader view is not in portrait and the client navigates
			var headerScale = _heightOfHeader / Header.ControlMaxHeight;
			// Keeps the collapse ratio: 100 of max 200 is 0.5, so a new measure of 240 gives 120.
			_heightOfHeader = headerScale * Header.MeasureSection(width);

			ScrollerOnScrolled(null, new ScrolledEventArgs(0, _lastScrollYPosition));

			// For example, header 200, subsections 44, max 200 and LastSubSectionsHeight 0 give
			// 44.
			var lastSubSectionsHeight =
				_heightOfHeader + Header.SubSectionsHeight - Header.ControlMaxHeight -
				Header.LastSubSectionsHeight * Header.SubSectionsHeight;

			var minimumHeightOfScroller = Header.ControlMinHeight;

			var layoutOfContent = new Rectangle(_currentSideListPosition + SideListWidth, minimumHeightOfScroller,
				width - (SideListWidth + _currentSideListPosition),
				height - minimumHeightOfScroller);

			_buffer = ScrollerStack?.Children.FirstOrDefault(child => child is CustomBoxView) as CustomBoxView;

			if (_buffer != null)
			{
				var additionalEmptyHeight = _isSubSectionsHidden ? 0 : Header.SubSectionsHeight;
				// Only a mismatch of more than 2 points makes the buffer resize and the stack
				// re-layout.
				if (Math.Abs(_buffer.LayoutHeight -
				             (Header.ControlMaxHeight - Header.ControlMinHeight +
				              additionalEmptyHeight)) > 2)
				{
					// Outside Android, content that fits with the buffer drops it: stack 500 + 120
					// + 44 = 664 is at most Height 800, so the buffer becomes 0 and nothing
					// scrolls.
					if (ScrollerStack.Height > 0 && ScrollerStack.Height + Header.ControlMaxHeight - Header.ControlMinHeight + additionalEmptyHeight <= Height && Xamarin.Forms.Device.RuntimePlatform != Device.Android )
					{
						_buffer.LayoutHeight = 0;
					}
					else
					{
						_buffer.LayoutHeight = Header.ControlMaxHeight - Header.ControlMinHeight +
						                       additionalEmptyHeight;
					}

					ScrollerStack?.MakeDirty();
					ScrollerStack?.Layout(new Rectangle(0, 0, _content.Width, Height));
				}

				// Buffer 164 with subsections 44 gives 200-120 = 80.
				layoutOfContent.Y = Header.ControlMaxHeight - (_buffer.LayoutHeight - additionalEmptyHeight);
			}
			else
			{
				layoutOfContent.Y = lastSubSectionsHeight;
			}

			if (_buffer?.Height == _buffer?.LayoutHeight || CurrentNavigationLevel == NavigationLevel.Root)
			{
				_scrollOnLayoutChange = true;
			}
			// One-shot scroll after navigation; it waits until the scroller has a real height.
			var needScrollView = _forceScrollAfterNavigation && Scroller.Height > 0;
			if (needScrollView)
			{
				_forceScrollAfterNavigation = false;
			}

			var isIosDevice = Xamarin.Forms.Device.RuntimePlatform == Device.iOS;
			// Off iOS the scroll happens before the content is laid out; on iOS it happens after,
			// at the end of this method.
			if (!isIosDevice && needScrollView)
			{
				_lastScrollYPosition = Header.ControlMaxHeight - _heightOfHeader;
					Scroller.ScrollToAsync(0, Header.ControlMaxHeight - _heightOfHeader, false);
			}
			
			if (Scroller.Y != _lastScrollYPosition && !_windowsPlatform)
			{
				Scroller.ScrollToAsync(0, _lastScrollYPosition, false);
			}

			// The content is laid out to the page bottom, and a modal from the header's bottom to
			// the page bottom.
			if (!_forcedLayout || layoutOfContent != _content.Bounds)
			{
				_content?.Layout(GetBounds(layoutOfContent.X, layoutOfContent.Y, layoutOfContent.Width,
					height - layoutOfContent.Y));
				_modalView?.Layout(GetBounds(layoutOfContent.X, (int) layoutOfContent.Y, layoutOfContent.Width,
					Height - (int) Header.Bounds.Bottom));
			}

			if (needScrollView && isIosDevice)
			{
				_lastScrollYPosition = Header.ControlMaxHeight - _heightOfHeader;
				Scroller.ScrollToAsync(0, Header.ControlMaxHeight - _heightOfHeader, false);
			}
		}
	}
}
