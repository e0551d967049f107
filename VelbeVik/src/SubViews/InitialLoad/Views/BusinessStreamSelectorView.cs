/*
 * Places a BusinessStreamSelectorLayout inside a PositionScrollView on the standard background,
 * and hands the binding context to the layout only when it is a
 * BusinessStreamSelectorPageViewModel.
 */
using VelbeVik.Controls;
using VelbeVik.Utilities;
using VelbeVik.Base.GenericView;

namespace VelbeVik.SubViews.InitialLoad.Views
{
    public class BusinessStreamSelectorView : ContentView
    {
        private readonly BusinessStreamSelectorLayout _layout;

        public BusinessStreamSelectorView()
        {
            BackgroundColor = Colors.BackgroundColor();
            _layout = new BusinessStreamSelectorLayout();

            var positionScrollView = new PositionScrollView()
            {
                Content = _layout
            };

            Content = positionScrollView;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The context is passed to the layout only for the view model that the layout binds.
            if (BindingContext is ViewModels.BusinessStreamSelectorPageViewModel viewModel)
            {
                _layout.BindingContext = viewModel;
            }
        }
    }
}
