/*
 * Page for the documents manager, holding a list of grouped file items, an empty-state placeholder
 * and a full-screen spinner in one absolute layout. When its binding context becomes a
 * DocumentsManagerViewModel, it fills the list from the view model's Groups. It also subscribes to
 * the cleanup, group-change and action start/finish events. The view model's ViewDetaching event
 * unhooks those handlers and empties the list. Only the Remove action shows or hides the spinner.
 * Layout shows the list while there are groups, and shows the placeholder only once a finished
 * load has left none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.DocumentsManager;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentsManager
{
    public class DocumentsManagerView : BindableContextBaseCustom<DocumentsManagerViewModel>
    {
        private DocumentsManagerViewModel _context;
        
        private PositionListView _itemsList;

        private Controls.ControlsBase.SimpleAbsolute _mainLayout;

        private PortfolioEmptyPlaceholder _placeholder;

        private Controls.Other.PlaceholderWithSpinnerControl _spinnerPlaceholder;

        public override IEnumerable<String> Path => new List<String> { "Settings_DocumentManager_Title".Localize() };
        private Boolean _loaded;

        protected override void Prefill()
        {
            AutomationId = "DocumentsManagerView";
            _mainLayout = new Controls.ControlsBase.SimpleAbsolute { BackgroundColor = Colors.BackgroundColor() };

            _itemsList = new PositionListView
                         {
                             SeparatorVisibility = SeparatorVisibility.None,
                             SeparatorColor      = Color.Transparent,
                             HasUnevenRows       = true,
                             ItemTemplate        = new DocumentsManagerCellDataTemplateSelector(),
                             BackgroundColor     = Colors.BackgroundColor()
            };
            _mainLayout.Children.Add(_itemsList);

            _placeholder = new PortfolioEmptyPlaceholder
                           {
                               Text = "Documents_Manager_Empty".Localize(),
                               IsVisible = false
                           };
            _mainLayout.Children.Add(_placeholder);

            _spinnerPlaceholder = new Controls.Other.PlaceholderWithSpinnerControl {IsVisible = false};
            _mainLayout.Children.Add(_spinnerPlaceholder);

            Content             = _mainLayout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context type ends processing here.
            _context = BindingContext as DocumentsManagerViewModel;

            if (_context == null)
                return;

            UpdateSource();

            // Detaching before attaching keeps each handler from being added twice when the same
            // view model is bound again.
            DetachEvents();
            AttachEvents();
            _context.ViewDetaching += OnViewDetaching;
        }

        private void OnViewDetaching(Object sender, EventArgs e)
        {

            _context.ViewDetaching -= OnViewDetaching;
            this.DetachEvents();
            // An empty list replaces ItemsSource, so the list no longer shows the view model's
            // groups after detaching.
            this._itemsList.ItemsSource = new List<ContextMenuViewItem<IDocumentsManagerFileItem>>();
        }

        private void GroupsChanged(object sender, System.EventArgs e)
        {
            this.UpdateSource();
        }


        private void Cleanup(object sender, System.EventArgs e)
        {
            // Cleanup removes only the four events handled by DetachEvents, and it does nothing
            // when there is no view model.
            if (_context == null)
                return;

            this.DetachEvents();
        }

        void DetachEvents()
        {
            this._context.CleanupEvent -= this.Cleanup;
            this._context.GroupsChanged -= this.GroupsChanged;
            this._context.ActionStarted -= this.ActionStarted;
            this._context.ActionFinished  -= this.ActionFinished;
        }

        void AttachEvents() 
        {
            this._context.CleanupEvent += this.Cleanup;
            this._context.GroupsChanged += this.GroupsChanged;
            this._context.ActionStarted += this.ActionStarted;
            this._context.ActionFinished  += this.ActionFinished;
        }

        private void ActionFinished(object sender, string e)
        {
            // Actions arrive as names, and only one matching MenuAction.Remove's name affects the
            // spinner.
            if (e.Equals(MenuAction.Remove.ToString()))
            {
                // The change is posted to the main thread, where visibility and layout are
                // updated.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _spinnerPlaceholder.IsVisible = false;
                    ForceLayout();
                });
            }
      
        }

        private void ActionStarted(object sender, string e)
        {
            if (e.Equals(MenuAction.Remove.ToString()))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _spinnerPlaceholder.IsVisible = true;
                    ForceLayout();
                });
            }
        }

        private void UpdateSource()
        {
            // Work runs on the main thread and does nothing until the view model reports
            // LoadingFinished. A later GroupsChanged event calls this method again.
            Device.BeginInvokeOnMainThread(() =>
                {
                    if (_context.LoadingFinished)
                    {
                        try
                        {
                            _itemsList.BeginRefresh();
                            // ItemsSource is set to the view model's Groups collection itself.
                            _itemsList.ItemsSource = _context.Groups;
                        }
                        catch (Exception)
                        {
                            
                        }
                        finally
                        {
                            // Because this runs in finally, the refresh always ends and _loaded is
                            // set even if the assignment throws, which lets the empty placeholder
                            // appear.
                            _itemsList.EndRefresh();
                            _loaded = true; 
                            ForceLayout();
                        }

                    }
                });
        }

        protected override void LayoutChildren(Double x, Double y, Double width, Double height)
        {
            _mainLayout.Layout(new Rectangle(x, y, width, height));

            // A hidden spinner gets a zero-size rectangle, and a visible one covers the whole
            // page.
            _spinnerPlaceholder.Layout(_spinnerPlaceholder.IsVisible ? new Rectangle(x, y, width, height) : new Rectangle(0,0,0,0));

            Double placeholderDelta = 0;
            // While groups exist, the placeholder shrinks to zero size and the list fills the page
            // minus the bottom safe-area inset. Before the first finished load, neither branch
            // changes the layout.
            if (_context.Groups != null && _context.Groups.Any())
            {
                _placeholder.IsVisible = false;
                _placeholder.Layout(GetBounds(0, placeholderDelta, 0, 0));
                _itemsList.Layout(GetBounds(0, placeholderDelta, width, height - SafeArea.Bottom));
            }
            else if (_loaded)
            {
                _placeholder.IsVisible = true;
                _placeholder.Layout(GetBounds(0, placeholderDelta, width, height));
            }

        }
    }
}
