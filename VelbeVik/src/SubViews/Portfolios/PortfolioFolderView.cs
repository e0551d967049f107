/*
 * Shows the contents of one portfolio folder as a drag-and-drop list above a bottom button, inside
 * a PortfolioFooterContainer. AddContent builds the layout once. Each binding-context change then
 * reads the folder view model, wires its commands onto the button and the list, and refreshes the
 * items. Dragging follows the view model's editing flag, and after any selection change it is also
 * turned off while something is selected. The view model's refresh event reassigns the list's
 * items source.
 */
using System.Collections.Generic;
using VelbeVik.Controls.Headers;
using VelbeVik.Services.Language;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioFolderView : SortableView<PortfolioFolderViewModel>
    {
        private PortfolioFooterContainer _mainLayout;
        private string _folderTitle;
        private Controls.DragAndDropListView _listView;
        private PortfolioFolderViewModel _context;
        private PortfolioBottomButton _bottomButton;

        /// <summary>
        /// The navigation path is the single folder name, which stays null until a view model has
        /// been bound.
        /// </summary>
        public override IEnumerable<string> Path => new[] { _folderTitle };

        protected override void AddContent()
        {
            base.AddContent();

            _mainLayout = new PortfolioFooterContainer();
            Content = _mainLayout;

            // Drag-drop starts enabled here but is reset from the view model's IsEditingEnabled on
            // binding.
            _listView = new Controls.DragAndDropListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Colors.BackgroundColor(),
                HasUnevenRows = true,
                Header = new DummyHeader(),
                Footer = new DummyHeader(),
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.Default,
                DragDropEnabled = true
            };

            _mainLayout.Children.Add(_listView);

            _bottomButton = new PortfolioBottomButton();
            _mainLayout.BottomButton = _bottomButton;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _context = BindingContext as PortfolioFolderViewModel;

            if (_context == null)
            {
                return;
            }

            _folderTitle = _context.Folder.Name;

            // Predefined folders get no bottom button; other folders route the button's three
            // actions to the view model's commands.
            if (_context.Folder.IsPredefined)
            {
                _bottomButton.IsVisible = false;
            }
            else
            {
                _bottomButton.SwitchToPresentationModeCommand = _context.RunSalesModeCommand;
                _bottomButton.AddSubFolderCommand = _context.CreateFolderCommand;
                _bottomButton.PasteCommand = _context.PasteCommand;
            }

            _listView.ItemTemplate = new DataTemplate(() => new PortfolioDocumentContextDraggableCell());
            _listView.DragDropEnabled = _context.IsEditingEnabled;
            _listView.ReorderItemsCommand = _context.MoveContentCommand;

            // Unsubscribing first keeps a repeated binding of the same view model from attaching
            // the handler twice.
            _context.SelectionChanged -= OnAnyItemSelectedChanged;
            _context.SelectionChanged += OnAnyItemSelectedChanged;

            // The list was already added in AddContent, so it is added here only when it is not
            // already in the layout.
            if (!_mainLayout.Children.Contains(_listView))
                _mainLayout.Children.Add(_listView);

            _context.OnRefresh += (a, b) => { RefreshContents(); };
            RefreshContents();
        }

        private void OnAnyItemSelectedChanged(object sender, System.EventArgs e)
        {
            if (_context == null)
            {
                return;
            }

            // Example: with editing on and one item selected this gives false, so rows can't be
            // dragged while a selection exists.
            _listView.DragDropEnabled = _context.IsEditingEnabled && !_context.IsAnySelected;
        }

        private void RefreshContents()
        {
            // Reassigning ItemsSource makes the list pick up the view model's current Items, and
            // ForceLayout then re-lays out the view.
            _listView.ItemsSource = _context.Items;
            ForceLayout();
        }
    }
}
