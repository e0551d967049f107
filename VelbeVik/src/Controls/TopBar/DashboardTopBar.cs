/*
 * Builds and draws the dashboard's top bar: a back button on the left, icon buttons on the right,
 * a tab selector, a container of dynamic items, a search header and a context menu container that
 * slides in from above. Binding a TopBarViewModel wires the button commands and visibility flags,
 * and the view model's events push search text, refreshes and context menu swaps into the bar.
 * OnGoodLayout places every child according to two pieces of state, ContextMenuVisible and
 * SearchHeader.IsVisible. ShowMenu and HideMenu share one cancellation token source, so a newer
 * menu request cancels the running slide animation. Cleanup removes the view model and search
 * header subscriptions made here.
 */
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Headers;
using VelbeVik.Controls.TopBar.TopBarDynamicItem;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using VelbeVik.VmServices.Search;
using Autofac;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelbeVik.Controls.TopBar
{
	/// <summary>
	/// Paints its own background on a canvas (IsDrawable is true) and reports height changes
	/// through IResizable by forwarding OnResize to the search header.
	/// </summary>
	public class DashboardTopBar : TileButtonBase2, IResizable
	{
		/// <summary>
		/// Duration in milliseconds of both menu slide animations, passed to LayoutTo.
		/// </summary>
		public const uint MenuAnimationLength = 250;

		private readonly IconButton _backButton;
		/// <summary>
		/// Stores handlers for the two custom events by name string, so the names used in add,
		/// remove and InvokeHandlers must match exactly.
		/// </summary>
		private readonly ConnectWeakEventManager _eventManager = new ConnectWeakEventManager();
		private readonly FullTextSearchEventsHolder _fullTextSearchEvents;
		private readonly RedDotIconButton _hamburgerButton;
		private readonly TopBarItemsContainer _itemsContainer;
		/// <summary>
		/// Holds only the back button, laid out left to right starting at x = 0.
		/// </summary>
		private readonly IEnumerable<IconButton> _leftAlignedButtons;
		private readonly TopBarContextMenuContainer _menuContextContainer;
		/// <summary>
		/// Order matters: these are laid out from the right edge inward, so the hamburger ends up
		/// rightmost, then search, shortcut and call.
		/// </summary>
		private readonly IEnumerable<IconButton> _rightAlignedButtons;
		private readonly IconButton _searchButton;
		private readonly IconButton _pardotShortCutButton;
		private readonly IconButton _indiaCallButton;
		private readonly IUserCurrentSettings _userCurrentSettings;
		public readonly OptionsSelector<NavigationTypeKey> Selector;
		/// <summary>
		/// Replaced at the start of every ShowMenu or HideMenu after cancelling the previous one,
		/// so a newer request stops a slide that is still running.
		/// </summary>
		private CancellationTokenSource _contextMenuTokenSource;
		private bool _searchMode;

		public DashboardTopBar()
		{
			// Children are added in order below, so later children are drawn over earlier ones and
			// the menu container, added last, covers the rest.
			ClearAllViews();
			_userCurrentSettings = Resolver.Resolve<IUserCurrentSettings>();
			BackgroundColor = Color.Transparent;
			IsClippedToBounds = true;

			_fullTextSearchEvents = Resolver.Resolve<FullTextSearchEventsHolder>();

			// A RedDotIconButton so that UpdateContent can show an update marker on it.
			_hamburgerButton = new RedDotIconButton
			{
				Icon = SvgImageProvider.HamburgerIconSource,
				BackgroundColor = Color.Transparent,
				AutomationId = "TopBar_HamburgerButton"
			};
			Children.Add(_hamburgerButton);

			_searchButton = new IconButton
			{
				Icon = SvgImageProvider.SearchIconSource,
				BackgroundColor = Color.Transparent,
				AutomationId = "TopBar_SearchButton"
			};
			Children.Add(_searchButton);

			_pardotShortCutButton = new IconButton
			{
				Icon = SvgImageProvider.PardotShortcutIcon,
				BackgroundColor = Color.Transparent,
				AutomationId = "TopBar_PardotShortCutButton"
			};
			Children.Add(_pardotShortCutButton);

			_indiaCallButton = new IconButton
			{
				Icon = SvgImageProvider.CallImage,
				BackgroundColor = Color.Transparent,
				AutomationId = "TopBar_InidaCallButton"
			};
			Children.Add(_indiaCallButton);

			_backButton = new IconButton
			{
				Icon = SvgImageProvider.BackButtonIconSource,
				BackgroundColor = Color.Transparent,
				AutomationId = "TopBar_BackButton"
			};
			Children.Add(_backButton);

			_leftAlignedButtons = new List<IconButton>
			{
				_backButton
			};

			_rightAlignedButtons = new List<IconButton>
			{
				_hamburgerButton,
				_searchButton,
				_pardotShortCutButton,
				_indiaCallButton
			};

			// Stays hidden until SearchMode turns on; its events are forwarded to the shared
			// full-text search events holder.
			SearchHeader = new SearchHeader
			{
				IsVisible = false
			};
			SearchHeader.TextChanged += OnTextChanged;
			SearchHeader.GoBackEvent += OnBackEvent;
			SearchHeader.AdvancedFiltersChanged += OnAdvancedFiltersChanged;
			SearchHeader.ControlButtonClicked += OnSearchHeaderButtonClicked;
			Children.Add(SearchHeader);

			Selector = new OptionsSelector<NavigationTypeKey>
			{
				BackgroundColor = Color.Transparent,
				ButtonColor = Color.Transparent,
				ButtonColor2 = Color.Transparent,
				ButtonTextColor = Colors.BaseTextColor(),
				MarkerColor = Colors.MarkerColor(),
				Mode = OptionsSelectorMode.Smart
			};

			// The tab set is chosen once, at construction. With a birds-eye root that has sub
			// items and the offering tab enabled, three tabs appear and My Product is the default;
			// with that root but no offering tab, Quick Access and A to Z appear; otherwise My
			// Product and A to Z appear. The default is chosen by its localized title, so it must
			// match a key added just before.
			if (ShowBirdsEyeView() && _userCurrentSettings.IsOfferingTabVisible)
			{
				Selector.AddOptions(new Dictionary<string, NavigationTypeKey>
				{
					{ LanguageExtensions.Localize("MyProduct_Title"), NavigationTypeKey.OfferingTab },
					{ LanguageExtensions.Localize("QuickAccess_Title"), NavigationTypeKey.QuickAccessTab },
					{ LanguageExtensions.Localize("AToZ_Title"), NavigationTypeKey.AToZTab }
				});
				Selector.SetDefaultSelection(LanguageExtensions.Localize("MyProduct_Title"));
			}
			else if (ShowBirdsEyeView() && !_userCurrentSettings.IsOfferingTabVisible)
			{
				Selector.AddOptions(new Dictionary<string, NavigationTypeKey>
				{
					{ LanguageExtensions.Localize("QuickAccess_Title"), NavigationTypeKey.QuickAccessTab },
					{ LanguageExtensions.Localize("AToZ_Title"), NavigationTypeKey.AToZTab }
				});
				Selector.SetDefaultSelection(LanguageExtensions.Localize("QuickAccess_Title"));
			}
			else
			{
				Selector.AddOptions(new Dictionary<string, NavigationTypeKey>
				{
					{ LanguageExtensions.Localize("MyProduct_Title"), NavigationTypeKey.OfferingTab },
					{ LanguageExtensions.Localize("AToZ_Title"), NavigationTypeKey.AToZTab }
				});
				Selector.SetDefaultSelection(LanguageExtensions.Localize("MyProduct_Title"));
			}


			Children.Add(Selector);

			_itemsContainer = new TopBarItemsContainer();
			Children.Add(_itemsContainer);

			_menuContextContainer = new TopBarContextMenuContainer
			{
				BackgroundColor = Colors.TopBarsBackgroundColor()
			};
			Children.Add(_menuContextContainer);
			// While false, layout parks the menu container one button height above the top edge,
			// where clipping hides it.
			ContextMenuVisible = false;

		}

		protected override bool IsDrawable => true;

		public SearchHeader SearchHeader { get; }

		/// <summary>
		/// Acts only on a real change: it hides or restores all bar buttons and the items
		/// container, shows or hides the search header, and focuses its text box when entering
		/// search mode.
		/// </summary>
		public bool SearchMode
		{
			get { return _searchMode; }
			set
			{
				if (_searchMode != value)
				{
					_searchMode = value;
					HideAllTopBarButtons(_searchMode);
					SearchHeader.IsVisible = _searchMode;
					if (_searchMode)
					{
						SearchHeader.FocusTextBox();
					}
				}
			}
		}
		public bool IsSelectorExtended { get; set; }


		/// <summary>
		/// A handler is attached both directly to the search header and to the event manager, and
		/// removal drops it from the manager by its target object.
		/// </summary>
		public event EventHandler<ResizeRequest> OnResize
		{
			add
			{
				SearchHeader.OnResize += value;
				_eventManager.WeakSubscribe(value, "OnResize");
			}
			remove
			{
				SearchHeader.OnResize -= value;
				_eventManager.Unsubscribe(value.Target, "OnResize");
			}
		}

		public event EventHandler ContextMenuSelectionChanged
		{
			add { _eventManager.WeakSubscribe(value, "ContextMenuSelectionChanged"); }
			remove { _eventManager.Unsubscribe(value.Target, "ContextMenuSelectionChanged"); }
		}

		private void OnTextChanged(object sender, TextChangedEventArgs args)
		{
			_fullTextSearchEvents.OnTextChanged(sender, args);
		}

		/// <summary>
		/// Clears the text and refreshes the language picker before passing the back action on to
		/// the shared search events.
		/// </summary>
		private void OnBackEvent(object sender, EventArgs args)
		{
			SearchHeader.SetText(string.Empty);
			SearchHeader.RefreshLanguagePicker();
			_fullTextSearchEvents.OnGoBack(sender, args);
		}

		private void OnAdvancedFiltersChanged(object sender, AdvancedFilters args)
		{
			_fullTextSearchEvents.OnAdvancedSearch(sender, args);
		}

		/// <summary>
		/// Any context that is not a TopBarViewModel returns early and leaves the earlier wiring in
		/// place. Only ContextMenuViewModelChanged is removed before it is added, so binding the
		/// same view model again cannot attach that handler twice.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (!(BindingContext is TopBarViewModel viewModel))
			{
				return;
			}

			viewModel.ContentChanged += UpdateContent;

			_backButton.Command = viewModel.GoBackCommand;
			_hamburgerButton.Command = viewModel.ShowHamburgerCommand;
			_searchButton.IsVisible = !viewModel.HideGeneralSearch;
			_searchButton.Command = viewModel.ShowSearchViewCommand;
			_pardotShortCutButton.Command = viewModel.ShowPardotViewCommand;
			// The shortcut is shown only when LoadCampaignUrl returns true.
			_pardotShortCutButton.IsVisible = viewModel.LoadCampaignUrl();
			_indiaCallButton.Command = viewModel.ShowDialNumberPopupCommand;
			_indiaCallButton.IsVisible = viewModel.GetCanDial();
			viewModel.SetSearchText += OnSetSearchText;
			viewModel.OnRefreshSearchResults += RefreshSearchResults;
			viewModel.ClearSearchText += ContextOnClearSearchText;

			_menuContextContainer.GoBackCommand = viewModel.GoBackMenuCommand;

			viewModel.ContextMenuViewModelChanged -= OnContextMenuViewModelChanged;
			viewModel.ContextMenuViewModelChanged += OnContextMenuViewModelChanged;
		}

		private void OnSetSearchText(object sender, string e)
		{
			SearchHeader.SetText(e);
		}

		private void ContextOnClearSearchText(object sender, EventArgs eventArgs)
		{
			SearchHeader.RefreshLanguagePicker();
			SearchHeader.SetText(string.Empty);
		}

		private void RefreshSearchResults(object sender, EventArgs eventArgs)
		{
			SearchHeader.Refresh();
		}

		/// <summary>
		/// The changes are posted to the UI thread because they touch view properties. The search
		/// button can only be hidden here, never shown again, and the red dot and re-layout run
		/// only while the hamburger is visible.
		/// </summary>
		private void UpdateContent(object sender, EventArgs eventArgs)
		{
			var bindingContext = BindingContext;

			if (!(bindingContext is TopBarViewModel topBarViewModel))
				return;

			Device.BeginInvokeOnMainThread(() =>
			{
				if (_searchButton.IsVisible)
				{
					if (topBarViewModel.HideGeneralSearch)
					{
						_searchButton.IsVisible = false;
					}
				}

				if (_hamburgerButton.IsVisible)
				{
					_hamburgerButton.IsRedDotVisible = topBarViewModel.UpdateAvailable;
					_hamburgerButton.Invalidate();

					MakeDirty();
					ForceLayout();
				}
			});
		}

		/// <summary>
		/// Clears the canvas every time and paints only when visible with a positive size. The bar
		/// colour fills all but the bottom strip, whose height is the scaled shadow size, and that
		/// strip gets a vertical gradient from the shadow colour to transparent. For example, a 200
		/// pixel tall surface with a 10 pixel shadow is filled from 0 to 190 and shaded from 190 to
		/// 200.
		/// </summary>
		public override void Draw(object sender, SKPaintSurfaceEventArgs e)
		{
			e.Surface.Canvas.Clear();

			if (IsVisible && Width > 0 && Height > 0)
			{
				// Configuring the dropShadow
				var size = ScaleDimension(AppConstants.ShadowSize);
				var color = Colors.DropShadowStartColor();

				SKPaint brush = new SKPaint
				{
					Shader = SKShader.CreateLinearGradient(new SKPoint(0, e.Info.Rect.Bottom - size), new SKPoint(0, e.Info.Rect.Bottom), new SKColor[] { color, SKColors.Transparent }, null, SKShaderTileMode.Clamp),
					IsAntialias = true
				};

				// Draw the drop shadow
				e.Surface.Canvas.DrawRect(new SKRect(e.Info.Rect.Left, e.Info.Rect.Top, e.Info.Rect.Right, e.Info.Rect.Bottom - size), Colors.ColorTopBarBackground().ToSKColor().ToPaint());
				e.Surface.Canvas.DrawRect(new SKRect(e.Info.Rect.Left, e.Info.Rect.Bottom - size, e.Info.Rect.Right, e.Info.Rect.Bottom), brush);
			}
		}

		/// <summary>
		/// While true, OnGoodLayout leaves the selector alone so a running selector animation is
		/// not overridden.
		/// </summary>
		public bool IsAnimationRunning { get; set; }

		/// <summary>
		/// Returns the full width and a height of the menu height (when the menu is shown), one
		/// button height, or the search header height, plus the shadow. The menu container is laid
		/// out on every pass: at y = 0 when shown, otherwise one button height above the top.
		/// </summary>
		protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
		{
			double totalHeight;

			if (ContextMenuVisible)
			{
				_menuContextContainer.Layout(GetBounds(0, 0, width, AppConstants.ButtonSize));
				totalHeight = _menuContextContainer.Height;
			}
			else
			{
				_menuContextContainer.Layout(GetBounds(0, -AppConstants.ButtonSize, width, AppConstants.ButtonSize));
				totalHeight = AppConstants.ButtonSize;
			}

			if (shouldLayout && !SearchHeader.IsVisible)
			{
				//hide the buttons when the top bar is expanded
				if (height > AppConstants.ButtonSize + AppConstants.ShadowSize)
				{
					HideAllTopBarButtons(true);
				}

				LayoutButtons(_leftAlignedButtons, 0, true, (offset, buttonWidth) => offset + buttonWidth);
				// The returned offset is the x of the leftmost visible right-aligned button. With
				// width 400, a 48 button size and only the hamburger and search visible, they land
				// at 352 and 304 and 304 is returned.
				var rightAlignedOffset = LayoutButtons(_rightAlignedButtons, width, false, (offset, buttonWidth) => offset - buttonWidth);

				var itemsContainerSize = _itemsContainer.GoodMeasure(width, double.PositiveInfinity, measureConstraint);
				// The items container ends where the right-aligned buttons begin and is centred
				// vertically in the area above the shadow; with no width it gets an empty
				// rectangle above the right edge.
				var xStart = rightAlignedOffset - itemsContainerSize.Width;
				_itemsContainer.Layout(itemsContainerSize.Width > 0 ? GetBounds(xStart, (Height - AppConstants.ShadowSize - itemsContainerSize.Height) / 2, itemsContainerSize.Width, itemsContainerSize.Height) : new Rectangle(width, -itemsContainerSize.Height, 0, 0));

				if (!IsAnimationRunning)
				{
					// In right-to-left layout the room for the selector is counted from the other
					// side, as width minus the offset.
					var rightMargin = IsRightToLeft ? width - rightAlignedOffset : rightAlignedOffset;
					var selectorMeasuredSize = Selector.Measure(rightMargin,
						height).Request;
					// The selector sits at y = -ButtonSize, so a translation of ButtonSize brings
					// it into view and 0 keeps it clipped above. It stays shown only if it was
					// already shown and IsSelectorExtended is still true.
					Selector.TranslationY = Selector.TranslationY > 0 && IsSelectorExtended
						? AppConstants.ButtonSize
						: 0;
					int rightSideButtonsCount = _rightAlignedButtons.Count(b => b.IsVisible);
					int leftSideButtonsCount = _leftAlignedButtons.Count(b => b.IsVisible);
					//Button should NOT overlap the Topbar's buttons
					selectorMeasuredSize.Width = selectorMeasuredSize.Width > width - (rightSideButtonsCount + leftSideButtonsCount) * AppConstants.ButtonSize
						? width - (rightSideButtonsCount + leftSideButtonsCount) * AppConstants.ButtonSize
						: selectorMeasuredSize.Width;
					// Starts one button width from the left, leaving the back button's slot free.
					Selector.Layout(GetBounds(AppConstants.ButtonSize, -AppConstants.ButtonSize, selectorMeasuredSize.Width, AppConstants.ButtonSize));

				}
			}

			if (SearchHeader.IsVisible)
			{
				// When the buttons have been hidden, as SearchMode does, LayoutButtons gives each
				// of them an empty rectangle at the right edge and the search header gets the full
				// width.
				LayoutButtons(_leftAlignedButtons, -AppConstants.ButtonSize, true, (offset, buttonWidth) => 0);
				LayoutButtons(_rightAlignedButtons, width + AppConstants.ButtonSize, false, (offset, buttonWidth) => 0);
				var searchHeaderSize = SearchHeader.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
				SearchHeader.Layout(GetBounds(0, 0, width, searchHeaderSize.Height));
				totalHeight = searchHeaderSize.Height;
			}

			return new Size(width, totalHeight + AppConstants.ShadowSize);
		}

		/// <summary>
		/// Uses SearchMode rather than the menu state, so the result is one button height plus
		/// shadow unless search mode is on.
		/// </summary>
		public double MeasureHeight(double width)
		{
			var measuredHeight = SearchMode ? SearchHeader.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width).Height : AppConstants.ButtonSize;
			return measuredHeight + AppConstants.ShadowSize;
		}

		/// <summary>
		/// Places the visible buttons as fixed squares, each one step further along as
		/// calculateOffsetFunc gives, and returns the x of the last one placed. For right-to-left
		/// placement the start is shifted first so the first button sits inside the edge. Hidden
		/// buttons collapse to empty rectangles at the right edge and take no slot.
		/// </summary>
		private double LayoutButtons(IEnumerable<View> buttons, double startingOffset, bool leftToRight, Func<double, double, double> calculateOffsetFunc)
		{
			var buttonList = buttons.ToList();
			var size = new Size(AppConstants.ButtonSize, AppConstants.ButtonSize);
			var xOffset = leftToRight ? startingOffset : calculateOffsetFunc(startingOffset, size.Width);
			var isFirst = true;

			for (var i = 0; i < buttonList.Count; i++)
			{
				var button = buttonList.ElementAt(i);

				if (button.IsVisible)
				{
					if (isFirst)
					{
						button.Layout(GetBounds(xOffset, (Height - AppConstants.ShadowSize - size.Height) / 2, size.Width, size.Height));
						isFirst = false;
					}
					else
					{
						xOffset = calculateOffsetFunc(xOffset, size.Width);
						button.Layout(GetBounds(xOffset, (Height - AppConstants.ShadowSize - size.Height) / 2, size.Width, size.Height));
					}
				}
				else
				{
					// if the button is invisible, don't give it space in the layout
					button.Layout(GetBounds(Width, 0, 0, 0));
				}
			}

			return xOffset;
		}

		/// <summary>
		/// Also nulls the commands on the current context menu view model, so its show, hide and
		/// refresh commands stop pointing at this bar.
		/// </summary>
		public void Cleanup()
		{
			if (BindingContext is TopBarViewModel viewModel)
			{
				viewModel.ContentChanged -= UpdateContent;
				viewModel.ClearSearchText -= ContextOnClearSearchText;
				viewModel.ContextMenuViewModelChanged -= OnContextMenuViewModelChanged;
				viewModel.SetSearchText -= OnSetSearchText;
				viewModel.OnRefreshSearchResults -= RefreshSearchResults;

				if (viewModel.ContextMenuViewModel != null)
				{
					CleanUpMenuViewModel(viewModel.ContextMenuViewModel);
				}
			}

			SearchHeader.Cleanup();
			SearchHeader.TextChanged -= OnTextChanged;
			SearchHeader.GoBackEvent -= OnBackEvent;
		}

		/// <summary>
		/// Sets every bar button at once; when showing, it hides again the search, shortcut and
		/// call buttons that the view model turns off. The items container follows the same flag.
		/// </summary>
		private void HideAllTopBarButtons(bool hide)
		{
			foreach (var button in _leftAlignedButtons)
			{
				button.IsVisible = !hide;
			}
			foreach (var button in _rightAlignedButtons)
			{
				button.IsVisible = !hide;
			}

			//unhide the buttons (when topbar is not in searchmode)
			if (!hide)
			{
				if (BindingContext is TopBarViewModel topBarViewModel)
				{
					//keep the visibility of the button that was hidden manually
					if (topBarViewModel.HideGeneralSearch)
					{
						_searchButton.IsVisible = false;
					}

					//hide the shortcut button when it's not enabled
					if (!topBarViewModel.IsPardotShortcutVisible)
					{
						_pardotShortCutButton.IsVisible = false;
					}

					//hide the dialpad button when it's not enabled
					if (!topBarViewModel.GetCanDial())
					{
						_indiaCallButton.IsVisible = false;
					}
				}
			}

			_itemsContainer.IsVisible = !hide;
		}

		#region Keyboard

		/// <summary>
		/// Puts focus back in the search box after a key press, but only in search mode.
		/// </summary>
		public void KeyPressed()
		{
			if (_searchMode)
			{
				SearchHeader.FocusTextBox();
			}
		}

		#endregion

		/// <summary>
		/// Disable and Enable keep no count: any call to EnableTopBarButtons turns every control
		/// back on, whatever turned it off.
		/// </summary>
		private void DisableTopBarButtons()
		{
			_hamburgerButton.IsEnabled = false;
			_backButton.IsEnabled = false;
			_searchButton.IsEnabled = false;
			_itemsContainer.IsEnabled = false;
			_pardotShortCutButton.IsEnabled = false;
			_indiaCallButton.IsEnabled = false;
			Selector.IsEnabled = false;
		}

		private void EnableTopBarButtons()
		{
			_hamburgerButton.IsEnabled = true;
			_backButton.IsEnabled = true;
			_searchButton.IsEnabled = true;
			_itemsContainer.IsEnabled = true;
			_pardotShortCutButton.IsEnabled = true;
			_indiaCallButton.IsEnabled = true;
			Selector.IsEnabled = true;
		}

		/// <summary>
		/// True only when the birds-eye root section resolves to an item with at least one sub
		/// item; a missing item or a null list gives false.
		/// </summary>
		private bool ShowBirdsEyeView()
		{
			var navigationElementService = Resolver.Resolve<INavigationElementService>();
			var sectionId = _userCurrentSettings.BirdsEyeNavigationRootSectionId;

			var item = navigationElementService.GetForContentKey(sectionId, true, false);

			return (item?.SubItems?.Count ?? 0) > 0;
		}

		/// <summary>
		/// Returns the running tasks without awaiting them, so the caller decides when to wait. The
		/// selector slides to ButtonSize (shown) or 0 over 500 ms, and the marker is moved only
		/// when showing and the selected tab differs.
		/// </summary>
		public List<Task> AnimateSelector(bool newSelectorStatus, NavigationTypeKey navigatorCurrentView,
			CancellationToken cancellationToken)
		{
			List<Task> animationTaskList = new List<Task> { Selector.TranslateTo(0, newSelectorStatus ? AppConstants.ButtonSize : 0, 500, Easing.CubicInOut, cancellationToken) };

			if (newSelectorStatus && navigatorCurrentView != Selector.SelectedOption)
			{
				animationTaskList.Add(Selector.UpdateSelectionMarker(navigatorCurrentView, cancellationToken));
			}

			return animationTaskList;
		}

		#region Context Menu

		/// <summary>
		/// Detaches the old menu view model and re-enables the buttons, then points the new one's
		/// commands at this bar. The -= before each += keeps handlers single when the same view
		/// model returns. HideMenu runs after every swap, so a visible menu always closes.
		/// </summary>
		private async void OnContextMenuViewModelChanged(object sender, ContextMenuViewModelChangedArgs e)
		{
			if (e.OldViewModel != null)
			{
				CleanUpMenuViewModel(e.OldViewModel);
				EnableTopBarButtons();
			}

			if (e.NewViewModel != null)
			{
				_menuContextContainer.ContextMenuViewModel = e.NewViewModel;
				e.NewViewModel.ShowMenuCommand = new DelegateCommand<IEnumerable<MenuAction>>(async actions => await ShowMenu(actions));
				e.NewViewModel.RefreshMenuCommand = new DelegateCommand<IEnumerable<MenuAction>>(actions => RefreshMenu(actions));
				// Passes false so closing the menu from a command does not pull focus into the
				// search box.
				e.NewViewModel.HideMenuCommand = new DelegateCommand(async actions => await HideMenu(false));
				e.NewViewModel.SelectionChanged -= OnContextMenuSelectionChanged;
				e.NewViewModel.SelectionChanged += OnContextMenuSelectionChanged;
				e.NewViewModel.ActionStarted -= OnContextMenuActionStarted;
				e.NewViewModel.ActionStarted += OnContextMenuActionStarted;
				e.NewViewModel.ActionFinished -= OnContextMenuActionFinished;
				e.NewViewModel.ActionFinished += OnContextMenuActionFinished;
			}

			await HideMenu(true);
		}

		private void CleanUpMenuViewModel(IContextMenuViewModel viewModel)
		{
			viewModel.ShowMenuCommand = null;
			viewModel.HideMenuCommand = null;
			viewModel.RefreshMenuCommand = null;
			viewModel.SelectionChanged -= OnContextMenuSelectionChanged;
			viewModel.ActionStarted -= OnContextMenuActionStarted;
			viewModel.ActionFinished -= OnContextMenuActionFinished;
		}

		/// <summary>
		/// Set before each slide starts, so a layout pass during the animation already targets the
		/// new state.
		/// </summary>
		private bool ContextMenuVisible { get; set; }

		/// <summary>
		/// Copies the selection count into the menu container, then raises
		/// ContextMenuSelectionChanged with this bar as sender.
		/// </summary>
		private void OnContextMenuSelectionChanged(object sender, EventArgs e)
		{
			if (!(BindingContext is TopBarViewModel viewModel) || viewModel.ContextMenuViewModel == null)
				return;

			_menuContextContainer.SelectedCount = viewModel.ContextMenuViewModel.SelectedItemsCount;
			_eventManager.InvokeHandlers("ContextMenuSelectionChanged", this);
		}

		private void OnContextMenuActionStarted(object sender, string e)
		{
			DisableTopBarButtons();
		}

		private void OnContextMenuActionFinished(object sender, string e)
		{
			EnableTopBarButtons();
		}

		private async Task ShowMenu(IEnumerable<MenuAction> actions)
		{
			// Returns early when the navigator is busy or when no TopBarViewModel is bound, since
			// the null case falls back to true.
			if ((BindingContext as TopBarViewModel)?.IsNavigatorBusy ?? true)
			{
				return;
			}

			// Cancelled before the visibility check, so a show issued during a hide slide cancels
			// it; the hide has already cleared ContextMenuVisible, so the full show path runs.
			_contextMenuTokenSource?.Cancel();
			_contextMenuTokenSource = new CancellationTokenSource();

			// An already visible menu only gets its action list replaced, with no animation.
			if (ContextMenuVisible)
			{
				RefreshMenu(actions);
				return;
			}

			DisableTopBarButtons();

			if (!SearchMode)
			{
				HideAllTopBarButtons(true);
			}

			_menuContextContainer.SelectActions(actions);
			ContextMenuVisible = true;
			await AnimateShowMenu(_contextMenuTokenSource.Token);

			EnableTopBarButtons();
			_contextMenuTokenSource = null;
			Selector.Refresh();
			MakeDirty();
			ForceLayout();
		}

		private void RefreshMenu(IEnumerable<MenuAction> actions)
		{
			if (!ContextMenuVisible)
			{
				return;
			}

			_menuContextContainer.SelectActions(actions);
		}

		/// <summary>
		/// Replaces the token source even when no menu is shown, which still cancels a running show
		/// slide.
		/// </summary>
		private async Task HideMenu(bool focusText)
		{
			_contextMenuTokenSource?.Cancel();
			_contextMenuTokenSource = new CancellationTokenSource();

			if (!ContextMenuVisible)
			{
				return;
			}

			DisableTopBarButtons();

			// In search mode the buttons stay hidden, and the text box is refocused only when
			// focusText is true.
			if (SearchMode)
			{
				if (focusText)
				{
					SearchHeader.FocusTextBox();
				}
			}
			else
			{
				HideAllTopBarButtons(false);
			}

			ContextMenuVisible = false;
			await AnimateHideMenu(_contextMenuTokenSource.Token);
			EnableTopBarButtons();
			_contextMenuTokenSource = null;
			Selector.Refresh();
			MakeDirty();
			ForceLayout();
		}

		private void OnSearchHeaderButtonClicked(object sender, EventArgs e)
		{
			ContextMenuUnselectAll();
		}

		/// <summary>
		/// Clearing the selection is handed to the view model's menu go-back action.
		/// </summary>
		private void ContextMenuUnselectAll()
		{
			if (!(BindingContext is TopBarViewModel viewModel))
				return;

			viewModel.MenuGoBackAction();
		}

		/// <summary>
		/// Measures the menu at the bar's width and slides it down to y = 0.
		/// </summary>
		private async Task AnimateShowMenu(CancellationToken ct)
		{
			var newSize = _menuContextContainer.GoodMeasure(this.Width, double.PositiveInfinity, MeasureConstraint.Width);
			await _menuContextContainer.LayoutTo(GetBounds(0, 0, newSize.Width, newSize.Height), DashboardTopBar.MenuAnimationLength, Easing.CubicInOut, ct);
		}

		private async Task AnimateHideMenu(CancellationToken ct)
		{
			// make sure the menu is visible; lets use the menu container full size and move it above the visible area 
			var newSize = _menuContextContainer.GoodMeasure(this.Width, double.PositiveInfinity, MeasureConstraint.Width);
			// Moves the menu to minus its own measured height so it ends fully above the clipped
			// area.
			await _menuContextContainer.LayoutTo(GetBounds(0, -newSize.Height, newSize.Width, newSize.Height), DashboardTopBar.MenuAnimationLength, Easing.CubicInOut, ct);
		}

		#endregion

		#region Topbar Dynamic Items

		/// <summary>
		/// Only marks the bar dirty; the new item gets its position on the next layout pass.
		/// </summary>
		public void AddTopBarItem(TopBarItem item)
		{
			_itemsContainer.AddItem(item);
			MakeDirty();
		}

		public void ClearTopBarItems()
		{
			_itemsContainer.Clear();
		}

		/// <summary>
		/// Keeps the container's right edge fixed while its width changes: old X 200 and width 80
		/// (right edge 280) with a new width of 120 give X = 160.
		/// </summary>
		public void RefreshTopBarItems()
		{
			var oldBounds = _itemsContainer.Bounds;
			var newSize = _itemsContainer.RefreshAndGetSize();
			_itemsContainer.Layout(new Rectangle(oldBounds.X + oldBounds.Width - newSize.Width, oldBounds.Y, newSize.Width, newSize.Height));
		}
		#endregion
	}
}
