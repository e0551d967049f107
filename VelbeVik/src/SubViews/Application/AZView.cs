/*
 * Shows the A-to-Z screen. The view builds an AZLayout as its content, forwards an AZViewModel
 * binding context to it, and reports a localized title as its navigation path.
 */
using System.Collections.Generic;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.AZView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Application
{
    public class AZView : SafeAreaViewBase<AZViewModel>
    {
        private AZLayout _layout;

        public AZView()
        {
            BackgroundColor = Colors.BackgroundColor();
        }

        protected override void AddContent()
        {
            base.AddContent();
            _layout = new AZLayout();
            Content = _layout;
        }

        public override IEnumerable<string> Path => new[] { "AToZ_Title".Localize() };

        /// <summary>
        /// Only an AZViewModel context is passed on; any other type leaves the layout's previous
        /// context in place.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            AZViewModel vm = BindingContext as AZViewModel;
            if (vm != null)
            {
                _layout.BindingContext = vm;
            }
        }

        public NavigationTypeKey ViewNavigationTypeKey => NavigationTypeKey.AToZ;
    }
}
