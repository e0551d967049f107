/*
 * Routes the Android back button into the app's own navigation. SetUp builds one handler from
 * resolved services on first call and (re)subscribes it to FormsAppCompatActivity.BackPressed,
 * where every press is reported as handled. At the root a press shows a localized toast and
 * unsubscribes, so later presses are no longer intercepted here until an OnBackButtonPress message
 * or NotifyAppResumed runs ResetState. Elsewhere a press closes a popup, leaves sales mode or the
 * sold-to view, or navigates back.
 */
using VelbeVik.Navigator;
using VelbeVik.Pages;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.VmServices.Portfolio;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Android.App;
using Android.Widget;
using Plugin.CurrentActivity;
using Xamarin.Forms.Platform.Android;

namespace App1.IoCImplementations
{
	public static class SysNavgationManager
	{
		private static SysNavigationHandler _handler;

		public static void SetUp()
		{
			if (_handler == null)
			{
				var navigator = Resolver.Resolve<INavigator>();
				var presentationService = Resolver.Resolve<IPresentationService>();
				var messenger = Resolver.Resolve<IMessenger>();
				var currentNavigablePageHolder = Resolver.Resolve<ICurrentNavigablePageHolder>();
				_handler = new SysNavigationHandler(navigator, presentationService, messenger, currentNavigablePageHolder);
			}
			_handler.Subscribe();
		}

		public static void NotifyAppResumed()
		{
			_handler?.ResetState();
		}
	}

	public class SysNavigationHandler
	{
		private readonly INavigator _navigator;
		private readonly ICurrentNavigablePageHolder _currentNavigablePageHolder;
		private readonly IPresentationService _presentationService;
		private readonly IMessenger _messenger;
		private readonly Activity _context = CrossCurrentActivity.Current.Activity;

		public SysNavigationHandler(INavigator navigator, IPresentationService presentationService, IMessenger messenger, ICurrentNavigablePageHolder currentNavigablePageHolder)
		{
			_navigator = navigator;
			_presentationService = presentationService;
			_currentNavigablePageHolder = currentNavigablePageHolder;
			_messenger = messenger;
		}

		public void Subscribe()
		{
			// Removing before adding keeps a single subscription however often SetUp or ResetState
			// runs, so one press never starts OnBack twice.
			FormsAppCompatActivity.BackPressed -= FormsAppCompatActivityOnBackPressed;
			FormsAppCompatActivity.BackPressed += FormsAppCompatActivityOnBackPressed;
		}

		private bool FormsAppCompatActivityOnBackPressed(object sender, System.EventArgs eventArgs)
		{
			OnBack();
			// Returns true at once, before the async OnBack finishes, so the press counts as
			// handled whatever happens next.
			return true;
		}

		private async void OnBack()
		{
			try
			{
				// When the navigator reports the press already handled, the flag is cleared so
				// only that one press is skipped.
				if (_navigator.IsBackButtonPressHandled)
				{
					_navigator.IsBackButtonPressHandled = false;
					return;
				}
				
				// Mode and view are read before the dashboard command runs and the popup closes,
				// so the decision below reflects the state at the moment of the press.
				var isInSalesMode = _navigator.IsInSales;
				var isCurrentViewSoldTo = _navigator.CurrentView == NavigationTypeKey.SoldToDetailsView;
				if (_currentNavigablePageHolder.CurrentNavigablePage is DashboardPage dashboardPage)
				{
					(dashboardPage.BindingContext as DashboardPageViewModel)?.TopBarModel.GoBackMenuCommand?.Execute(null);
				}
				var closedPopup = await _currentNavigablePageHolder.CurrentNavigablePage.CloseCurrentPopup();
				// Only at the root, outside sales mode and the sold-to view, with no popup closed,
				// does a press count as an attempt to leave the app.
				if (_navigator.IsInRoot && !isInSalesMode && !isCurrentViewSoldTo && !closedPopup)
				{
					Toast.MakeText(_context, "BackButton_CloseInfo".Localize(), ToastLength.Short)
						.Show();
					_messenger.Subscribe(this, MessageKeys.OnBackButtonPress, messenger => ResetState());
					FormsAppCompatActivity.BackPressed -= FormsAppCompatActivityOnBackPressed;
				}
				else
				{
					// Sent even when the press only closed a popup.
					_messenger.Send(MessageKeys.OnSystemBackNavigation);
					if (closedPopup)
					{
						return;
					}
					if (isInSalesMode)
					{
						await _presentationService.GoLeft();
					}
					else if (isCurrentViewSoldTo)
					{
						await _navigator.ChangeApplicationMode(PresentationMode.Default);
					}
					else
					{
						await _navigator.NavigateBack();
					}
				}
			}
			catch
			{
				// ignored
			}
		}

		/// <summary>
		/// Drops the OnBackButtonPress subscription and restores the BackPressed hook, returning
		/// the handler to normal back handling.
		/// </summary>
		public void ResetState()
		{
			_messenger.Unsubscribe(this, MessageKeys.OnBackButtonPress);
			Subscribe();
		}
	}
}
