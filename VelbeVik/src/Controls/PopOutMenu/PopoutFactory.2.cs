/*
 * Builds a PopoutView for a popout context type. The view gets the caller's inflation strategy and
 * a menu chosen only from the generic type argument, never from a context instance. A list context
 * gets a button list and the what's-new context its own popout. The dial and the two form contexts
 * each get an OverlayPopoutHost set up with the matching content view.
 */
using VelbeVik.Controls.PopoutMenu.InflationStrategies;
using VelbeVik.Controls.PopoutMenu.Views;
using System;
using System.Reflection;

namespace VelbeVik.Controls.PopoutMenu
{
    public static class PopoutFactory
    {
        public static PopoutView CreatePopoutView<TContext>(IPopoutInflationStrategy inflationStrategy) where TContext : IPopoutContext
        {
            var popoutView = new PopoutView(inflationStrategy);
            var popoutMenu = CreateMenu<TContext>();
            popoutView.PopoutMenu = popoutMenu;
            return popoutView;
        }

        private static PopoutMenuBase CreateMenu<TContext>()
        {
            var contextType = typeof(TContext).GetTypeInfo();
            // Checks run top to bottom and the first match wins. Each check asks whether TContext
            // is the listed type or one of its bases. So TContext = IPopoutContext matches the
            // first check and yields a ButtonListPopout, while a subclass of a listed context
            // matches none and reaches the throw.
            if (contextType.IsAssignableFrom(typeof(ItemsListPopoutContext).GetTypeInfo()))
            {
                return new ButtonListPopout();
            }

            if (contextType.IsAssignableFrom(typeof(WhatsNewPopoutContext).GetTypeInfo()))
            {
                return new WhatsNewPopout();
            }
            
            if (contextType.IsAssignableFrom(typeof(DialNumberPopoutContext).GetTypeInfo()))
            {
                return new OverlayPopoutHost()
                    .WithContent<DialNumberPopoutContent>();
            }
            
            if (contextType.IsAssignableFrom(typeof(SupportFormContext).GetTypeInfo()))
            {
                return new OverlayPopoutHost()
                    .WithContent<SupportFormPopoutContent>();
            }
            
            if (contextType.IsAssignableFrom(typeof(FeedbackFormContext).GetTypeInfo()))
            {
                return new OverlayPopoutHost()
                    .WithContent<FeedbackFormPopoutContent>();
            }
            
            throw new InvalidOperationException("No PopupMenu declared for " + typeof(TContext).Name);
        }
    }
}
