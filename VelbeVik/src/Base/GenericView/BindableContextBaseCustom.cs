/*
 * Base view whose constructor runs a fixed build order of Prefill, AddContent and PostFill, and
 * only then subscribes to binding-context changes. On each such change, and whenever a
 * ViewModelBase context reports a change to Element, it casts the context to T and passes it to
 * OnBindingChanged.
 */
using System;
using System.ComponentModel;
using VelbeVik.Base.GenericViewModel;
using Xamarin.Forms;
namespace VelbeVik.Base.GenericView
{
    public abstract class BindableContextBaseCustom<T>
        : ContentBase
    {
        protected BindableContextBaseCustom()
        {
            BackgroundColor = Colors.BackgroundColor();
            // These virtual methods run from the constructor before any derived constructor body,
            // so overrides must not depend on anything that body sets.
            Prefill();
            AddContent();
            PostFill();
            BindingContextChanged += ApplicationElementDetailsView_BindingContextChanged;
        }

        protected virtual void Prefill()
        {
        }

        protected virtual void PostFill()
        {
        }

        protected virtual void ApplicationElementDetailsView_BindingContextChanged(object sender, EventArgs e)
        {
            var context = BindingContext as ViewModelBase;
            if (context != null)
            {
                context.PropertyChanged += IndustryElementDetailsView_PropertyChanged;
            }

            ChangeBinding();
        }

        private void IndustryElementDetailsView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IViewModelBase.Element))
            {
                ChangeBinding();
            }
        }

        protected virtual void AddContent()
        {
        }

        protected void ChangeBinding()
        {
            // A direct cast, so a non-null context that is not T throws InvalidCastException.
            var context = (T) BindingContext;
            OnBindingChanged(context);
        }

        protected virtual void OnBindingChanged(T context)
        {
        }

        /// <summary>
        /// Rounds to whole units and, in right-to-left mode, mirrors x across the view width. For
        /// example, at Width 300, x 10 and width 50 become x 240.
        /// </summary>
        protected Rectangle GetBounds(double x, double y, double width, double height)
        {
            if (!AppConstants.IsRightToLeft) return new Rectangle(Math.Round(x), Math.Round(y), Math.Round(width), Math.Round(height));

            return new Rectangle(Math.Round(Width - x - width), Math.Round(y), Math.Round(width), Math.Round(height));
        }
    }
}
