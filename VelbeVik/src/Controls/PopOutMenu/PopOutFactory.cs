/*
 * Builds a PopOutView for a context type. The view is created with the caller's inflation
 * strategy, and its PopOutMenu is set from CreateMenu. CreateMenu picks a concrete menu by testing
 * the type argument against a fixed, ordered list of context types. Some contexts get their own
 * menu class; the rest get an OverlayPopOutHost that wraps a content view through WithContent. A
 * type with no branch throws InvalidOperationException, so each new context type needs its own
 * branch here.
 */
using System;
using System.Reflection;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.PopOutMenu.Views;
using VelbeVik.Controls.PopoutMenu;
using VelbeVik.Controls.PopoutMenu.Views;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.DocumentsBrowser.FiltersPopOuts;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu
{
	public static class PopOutFactory
	{
		/// <summary>
		/// Only this method carries the IPopOutContext constraint. CreateMenu is private and is
		/// reached only through here.
		/// </summary>
		public static PopOutView CreatePopOutView<TContext>(IPopOutInflationStrategy inflationStrategy)
			where TContext : IPopOutContext
		{
			var popOutView = new PopOutView(inflationStrategy);
			var popOutMenu = CreateMenu<TContext>();
			popOutView.PopOutMenu = popOutMenu;
			return popOutView;
		}

		private static PopOutMenuBase CreateMenu<TContext>()
		{
			// contextTypeInfo.IsAssignableFrom(X) is true when X is TContext or derives from or
			// implements it. So a TContext that is a base type or interface of a listed context
			// takes the first such branch, and order matters. For example,
			// ReportContentFormContext derives from FeedbackFormContext. FeedbackFormContext
			// matches at its own branch, but ReportContentFormContext fails that test and falls
			// through to its own branch further down.
			var contextTypeInfo = typeof(TContext).GetTypeInfo();
			if (contextTypeInfo.IsAssignableFrom(typeof(ItemsListPopOutContext).GetTypeInfo()))
			{
				return new ButtonListPopOut();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(WhatsNewPopOutContext).GetTypeInfo()))
			{
				return new WhatsNewPopOut();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(DialNumberPopOutContext).GetTypeInfo()))
			{
				var popOutHost = new OverlayPopOutHost();
				return popOutHost.WithContent<DialNumberPopOutContent>();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(SupportFormContext).GetTypeInfo()))
			{
				var popOutHost = new OverlayPopOutHost();
				return popOutHost.WithContent<SupportFormPopOutContent>();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(FeedbackFormContext).GetTypeInfo()))
			{
				var popOutHost = new OverlayPopOutHost();
				return popOutHost.WithContent<FeedbackFormPopOutContent>();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(NotificationPopOutContext).GetTypeInfo()))
			{
				var popOutHost = new OverlayPopOutHost();
				return popOutHost.WithContent<NotificationPopup>();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(ReportContentFormContext).GetTypeInfo()))
			{
				var popOutHost = new OverlayPopOutHost();
				return popOutHost.WithContent<ReportContentFormPopOutContent>();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(ShowMorePopOutContext).GetTypeInfo()))
			{
				return new ShowMorePopOut();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(NoDownloadedFilePopOutContext).GetTypeInfo()))
			{
				var popOutHost = new OverlayPopOutHost();
				return popOutHost.WithContent<NoDownloadedFilePopOut>();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(CategoryFilterContext).GetTypeInfo()))
			{
				var popOutHost = new OverlayPopOutHost();
				return popOutHost.WithContent<CategoryPopOutContent>();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(PickerFilterContext).GetTypeInfo()))
			{
				var popOutHost = new OverlayPopOutHost();
				return popOutHost.WithContent<PickerPopOutContent>();
			}

			if (contextTypeInfo.IsAssignableFrom(typeof(ConsentPopupContext).GetTypeInfo()))
			{
				// Thickness(horizontal, vertical) gives this host one ContentMargin at the sides
				// and two at top and bottom. It is the only host here given a margin.
				var popOutHost = new OverlayPopOutHost()
				{
					Margin = new Thickness(AppConstants.ContentMargin, AppConstants.ContentMargin * 2.0)
				};
				return popOutHost.WithContent<ConsentPopup>();
			}

			// Reached when no branch matched; the message names the unmatched type.
			throw new InvalidOperationException("No PopupMenu declared for " + typeof(TContext).Name);
		}
	}
}
