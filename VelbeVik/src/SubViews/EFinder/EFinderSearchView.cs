/*
 * Puts an EFinderContainer in as the whole page content and hands it the search view model once
 * one is bound, so the container does the rendering.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Utilities;

namespace VelbeVik.SubViews.EFinder
{
    public class EFinderSearchView : SafeAreaViewBase<EFinderSearchViewModel>
    {
        private EFinderContainer _container;

        protected override void AddContent()
        {
            this.BackgroundColor = Colors.BackgroundColor();
            this._container = new EFinderContainer();
            this.Content = this._container;
        }

        protected override void OnBindingContextChanged()
        {
            // Other binding contexts are ignored and leave the container unbound.
            if (!(this.BindingContext is EFinderSearchViewModel model))
            {
                return;
            }

            this._container.BindingContext = model;
        }
    }
}
