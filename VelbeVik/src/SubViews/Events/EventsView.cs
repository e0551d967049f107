/*
 * Page that lists upcoming events in a button stack, with a country picker that feeds the filter
 * on EventsViewModel. When a view model is bound, the page fills the picker and the stack and
 * subscribes to the model's filter, details-finished and cleanup events. The model's CleanedUp
 * event removes those subscriptions again. ReloadControls swaps the picker and the stack for a
 * placeholder whenever a filter leaves no events, and swaps them back when events return. Size and
 * safe-area changes recompute the stack margin only when the width or the safe area actually
 * changed.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Events
{
	public class EventsView : BindableContextBase<EventsViewModel>
	{
		private CustomConnectPicker _countryPicker;
		private ButtonStack<EventButton> _eventsContainer;
		private ColumnLayout _optionsContainer;
		/// <summary>
		/// The previous safe area and width let OnSizeAllocated skip work. _previousWidth starts at
		/// -1 so the first allocation always differs by at least 1.
		/// </summary>
		private SafeArea _lastSafeArea = null;
		private double _previousWidth = -1.0;
		private PlaceholderControl _placeholder = null;
		/// <summary>
		/// Starts false to match AddContent, which adds the options and events containers rather
		/// than the placeholder.
		/// </summary>
		private bool _noResults = false;
		public override System.Collections.Generic.IEnumerable<string> Path => new[]
		{
			"Events_Overview_Title".Localize(),
		};

		protected override void AddContent()
		{
			AutomationId = "EventsView";

			BackgroundColor = Colors.BackgroundColor();

			var upTitleBar = new ProductTitleBar(true)
			{
				Title = "Filter_Events_Title".Localize(),
			    TopSpacing = () => AppConstants.ContentMargin / 2.0 //must add some space like other ProductsViews
			};

			ScrollerStackBase.Children.Add(upTitleBar);

			_countryPicker = new CustomConnectPicker()
			{
				HintText = "Search_Condition_Country".Localize(),
				AutomationId = "Picker_CountryEventsView"
			};
			_countryPicker.OnSelectedIndexChanged += CountryPickerOnOnSelectedIndexChanged;

			_optionsContainer = new ColumnLayout()
            {
                BackgroundColor = Colors.BackgroundColor(),
                VerticalItemSpacing = () => AppConstants.StandardSpace * 3.0,
                HorizontalItemSpacing = () => AppConstants.StandardSpace * 3.0,
                MarginFunc = () => new Thickness(AppConstants.ContentMargin),
                ColumnCount = 2
            };
			
			_optionsContainer.Children.Add(_countryPicker);
			ScrollerStackBase.Children.Add(_optionsContainer);
			
			_eventsContainer = new ButtonStack<EventButton>
			{
				AutomationId = "EventsStack",
				Margin = new Thickness(0.0, 2 * AppConstants.StandardSpace, 0, AppConstants.StandardSpace),				SelectedCommand = new DelegateCommand<EventViewItem>(item =>
					{
						// Taps are ignored while the picker is busy. Otherwise the picker is
						// disabled until the view model raises OpenDetailsFinished after
						// navigation.
						if (_countryPicker.IsBusy)
						{
							return;
						}
						_countryPicker.IsEnabled = false;
						item?.ShowEventCommand.Execute(item.Item);
						return;
					}
				)
			};

			// Limits the stack to between 1 and 2 columns, depending on what the ButtonStack does
			// with these bounds.
			_eventsContainer.LimitMaxColumns(1, 2);
			ScrollerStackBase.Children.Add(_eventsContainer);
			// This call replaces the Margin set in the initializer with the safe-area based
			// margin.
			UpdateStack(_eventsContainer);
		}

		private void CountryPickerOnOnSelectedIndexChanged(object sender, EventArgs eventArgs)
		{
			if (sender is SimplePicker sp
				&& BindingContext is EventsViewModel context)
			{
				// The picker items are the keys of AvailableCountries, which are localized country
				// names, not codes.
				context.TargetCountry = (string) sp.SelectedItem;
			}
		}

		private Thickness ComputeButtonStackMargin()
		{
			double margin = AppConstants.ContentMargin;
			// Top is zero. Left, right and bottom add the safe-area inset to the content margin,
			// e.g. ContentMargin 16 with a left inset of 44 gives 60.
			return new Thickness(margin + SafeArea.Left, 0, margin + SafeArea.Right, margin + SafeArea.Bottom);
		}

		private void UpdateStack<T>(ButtonStack<T> buttonsStack) where T : Controls.Dashboard.BaseStackButton, new()
		{
			buttonsStack.FixedButtonHeight = AppConstants.ButtonSize * 2;
			buttonsStack.Margin = ComputeButtonStackMargin();
			ScrollerStackBase.MakeDirty();
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// Returns early when the width moved by less than 1 and the safe area compares equal,
			// so repeated allocations don't dirty the scroller.
			if (Math.Abs(_previousWidth - width) < 1.0 && AppConstants.Compare(_lastSafeArea, SafeArea))
			{
				return;
			}

			// Size can be allocated before AddContent has created the stack.
			if (_eventsContainer == null) {
				return ;
			}

			UpdateStack(_eventsContainer);
			_previousWidth = width;
			_lastSafeArea = SafeArea;
		}

		protected override void OnBindingContextChanged()
		{
			if (BindingContext is EventsViewModel context)
			{
				_eventsContainer.BindingContext = context.Events;
				// An empty event list switches to the placeholder, while a non-empty one keeps or
				// restores the normal controls.
				ReloadControls(!context.Events.Any());

				var availableCountries = context.AvailableCountries.Select(e => e.Key).ToList();
				_countryPicker.ItemsSource = availableCountries;
				// FindIndex returns -1 when UserCountry is null or not among the keys, so no item
				// is selected in that case.
				_countryPicker.SelectedIndex = availableCountries.FindIndex(a => a == context.UserCountry);

				context.FiltersChanged += OnFiltersChanged;
				context.OpenDetailsFinished += OnOpenDetailsFinished;
				context.CleanedUp += OnCleanedUp;
			}
		}

		private void OnOpenDetailsFinished(object sender, EventArgs eventArgs)
		{
			_countryPicker.IsEnabled = true ;
		}

		private void OnFiltersChanged(object sender, EventArgs e)
		{
			if (sender is EventsViewModel eventsViewModel)
			{
				_eventsContainer.BindingContext = eventsViewModel.Events;
				ReloadControls(!eventsViewModel.Events.Any());
			}
		}

		private async void ReloadControls(bool noResults)
        {
            // Children are swapped only when the empty state flips. The delayed relayout below
            // still runs on every call.
            if (noResults != _noResults)
			{
				_noResults = noResults;

				if (_noResults)
				{
					// AddChild and RemoveChild check membership first, so these calls are harmless
					// when the child is already absent.
					RemoveChild(_optionsContainer);
					RemoveChild(_eventsContainer);
					_placeholder = new PlaceholderControl
					{
						BackgroundColor = Color.Transparent,
						Text = "Events_NoResults".Localize()
					};
					AddChild(_placeholder);
				}
				else
				{
					RemoveChild(_placeholder);
					_placeholder = null;
					// The options and events containers are appended again after whatever else the
					// scroller holds, with options first.
					AddChild(_optionsContainer);
					AddChild(_eventsContainer);
				}
			}
			/* Very hacky workaround for problem with the container being unable to set size. Still need to
			 * figure out what's happening exactly, so instead there's a small delay, which could fix it,
			 * otherwise needs more responsibility for size management.
			 */
			await Task.Delay(100);
			// The scroller is marked dirty before forcing layout on it and on the page, so its
			// size is recomputed rather than reused.
			ScrollerStackBase.MakeDirty();
			ScrollerStackBase.ForceLayout();
			ForceLayout();
        }

		private void RemoveChild(View child)
		{
			if (ScrollerStackBase.Children.Contains(child))
			{
				ScrollerStackBase.Children.Remove(child);
			}
		}
		
		private void AddChild(View child)
		{
			if (!ScrollerStackBase.Children.Contains(child))
			{
				ScrollerStackBase.Children.Add(child);
			}
		}

		private void OnCleanedUp(object sender, EventArgs e)
		{
			if (BindingContext is EventsViewModel eventsViewModel)
			{
				eventsViewModel.OpenDetailsFinished -= OnOpenDetailsFinished;
				eventsViewModel.FiltersChanged -= OnFiltersChanged;
				eventsViewModel.CleanedUp -= OnCleanedUp;
			}

			// Unsubscribes even when the binding context is no longer an EventsViewModel.
			_countryPicker.OnSelectedIndexChanged -= CountryPickerOnOnSelectedIndexChanged;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			base.LayoutChildren(x, y, width, height);

			if (_noResults)
			{
				// The placeholder only exists while _noResults is true, and it takes the full page
				// bounds.
				_placeholder?.Layout(GetBounds(0, 0, width, height));
			}
		}
	}
}
