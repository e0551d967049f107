/*
 * Builds the screen for a local documents view model: a list of context-menu cells over the
 * model's Items, and a placeholder text shown instead when there are no documents. AddContent
 * creates both controls. Setting the binding context hooks the model's DocumentsChanged event, and
 * UpdateContent, run on the main thread, swaps visibility and rebinds the list. UpdateContent uses
 * both controls, so AddContent must have run before a view model is bound.
 */
using VelbeVik.Base;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls;
using VelbeVik.Controls.Headers;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Portfolios;
using Xamarin.Forms;

namespace VelbeVik.SubViews.MySelectionFolders
{
    public class LocalDocumentsView : SortableView<LocalDocumentsViewModelBase>
    {
        private ListView _pdfList;
        
        private FullLayoutWithFooter _mainLayout;

        private PortfolioEmptyPlaceholder _noContentContainer;

        protected override void AddContent()
        {
            base.AddContent();
            _mainLayout = new FullLayoutWithFooter();
            Content = _mainLayout;

            _noContentContainer = new PortfolioEmptyPlaceholder();
            _mainLayout.Children.Add(_noContentContainer);

            _pdfList = BuildListView();

            // Inserting at index 0 places the list ahead of the placeholder, which was added
            // first.
            _mainLayout.Children.Insert(0, _pdfList);
        }

        public override System.Collections.Generic.IEnumerable<string> Path
        {
            get { return new[] { "Local_Pdfs_Label".Localize() }; }
        }
        
        protected virtual ListView BuildListView()
        {
            // Cells are recycled, so each ContextMenuCell must update itself fully from whatever
            // LocalDocumentBO it is rebound to.
            var list = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                Header = new DummyHeader(),
                Footer = new DummyHeader()
            };
            list.BackgroundColor = Colors.BackgroundColor();
            list.HasUnevenRows = true;
            list.VerticalOptions = LayoutOptions.FillAndExpand;
            list.HorizontalOptions = LayoutOptions.FillAndExpand;
            list.SeparatorColor = Color.Transparent;
            list.SeparatorVisibility = SeparatorVisibility.None;

            list.ItemTemplate = new DataTemplate(() => new ContextMenuCell<LocalDocumentBO>());

            return list;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModel = BindingContext as LocalDocumentsViewModelBase;
            
            if (viewModel == null) return;

            // The refresh is posted to the main thread because it changes control properties,
            // whichever thread raises DocumentsChanged.
            viewModel.DocumentsChanged += (a, b) => Device.BeginInvokeOnMainThread(UpdateContent);

            UpdateContent();
        }

        /// <summary>
        /// updates the view depending on the status of the viewmodel
        /// </summary>
        private void UpdateContent()
        {
            var vm = BindingContext as LocalDocumentsViewModelBase;

            if(vm == null)
                return;
            
            _noContentContainer.Text = vm.NoContentLabelText;

            // ItemsSource is set only on the non-empty branch, so while the model is empty the
            // hidden list keeps its previous items.
            if (vm.NoDocuments)
            {
                _pdfList.IsVisible = false;
                _noContentContainer.IsVisible = true;
            }
            else
            {
                _pdfList.IsVisible = true;
                _noContentContainer.IsVisible = false;
                _pdfList.ItemsSource = vm.Items;
            }
        }

        protected override void Prefill()
        {
            HeightRequest = 10;
        }
    }
}
