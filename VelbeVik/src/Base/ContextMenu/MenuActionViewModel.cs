/*
 * Base view model for context menus over items of type TItem. It ties each menu action to a
 * command, a can-execute check that returns false by default, and an operation that throws unless
 * a derived class overrides it. When a command runs, it passes through SingleItemAction or
 * MultipleItemAction. These use IsPerformingAction under ContextMenuLock so that only one action
 * runs at a time. They raise ActionStarted and ActionFinished with the operation's method name and
 * clear the selection. ShowMoreContextMenuAction builds a pop-out menu from the actions returned
 * by SelectMenuActions whose checks pass. CreateDocumentsManagerParameter maps portfolio contents
 * to document ids for the documents manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.DocumentsManager;
using Xamarin.Forms;

namespace VelbeVik.Base.ContextMenu
{
    /// <summary>
    /// TItem must be a reference type. Derived classes switch an action on by overriding its
    /// CanExecute method to return true and overriding its operation.
    /// </summary>
    public abstract class MenuActionViewModel<TItem> : ContextMenuViewModel<TItem>, IContextMenuViewModel
        where TItem : class
    {
        /// <summary>
        /// Assigned once, as the constructor's last step.
        /// </summary>
        protected readonly MenuActionSelector ActionSelector;

        /// <summary>
        /// The string argument is the name of the method given to the action wrapper, for example
        /// "Remove" or "AddToPortfolio". ActionFinished carries the same name.
        /// </summary>
        public event EventHandler<string> ActionStarted;   
        public event EventHandler<string> ActionFinished;
        
        public DelegateCommand AddCommand { get; }
        public DelegateCommand RemoveCommand { get; }
        public DelegateCommand EditCommand { get; }
        public DelegateCommand SendEmailCommand { get; }
        public DelegateCommand ShareCommand { get; }
        public DelegateCommand OpenInExternalCommand { get; }
        public DelegateCommand RenameCommand { get; }
        public DelegateCommand DownloadCommand { get; }
        public DelegateCommand CopyCommand { get; }        
        public DelegateCommand OpenProductBrowserCommand { get; }
        public DelegateCommand OpenProductPageCommand { get; }
        public DelegateCommand CopyDocumentUrlCommand { get; }
        /// <summary>
        /// Unlike the other commands, this one has a setter. The constructor binds it to
        /// ShowContextMenu, with no can-execute check.
        /// </summary>
        public DelegateCommand GetActionsAndShowMenuCommand { get; set; }

        /// <summary>
        /// A new list is built on every access, so each CanExecute value is read at that moment and
        /// not cached. The list covers twelve actions.
        /// </summary>
        private IEnumerable<MenuActionItem> MenuCommands =>
            new List<MenuActionItem>
            {
                new MenuActionItem(MenuAction.AddToPortfolio, AddCommand, AddCanExecute()),
                new MenuActionItem(MenuAction.Remove, RemoveCommand, RemoveCanExecute()),
                new MenuActionItem(MenuAction.Edit, EditCommand, EditCanExecute()),
                new MenuActionItem(MenuAction.SendEmail, SendEmailCommand, SendEmailCanExecute()),
                new MenuActionItem(MenuAction.Share, ShareCommand, ShareCanExecute()),
                new MenuActionItem(MenuAction.OpenInExternalApp, OpenInExternalCommand, OpenInExternalCanExecute()),
                new MenuActionItem(MenuAction.Rename, RenameCommand, RenameCanExecute()),
                new MenuActionItem(MenuAction.Download, DownloadCommand, DownloadCanExecute()),
                new MenuActionItem(MenuAction.Copy, CopyCommand, CopyCanExecute()),                
                new MenuActionItem(MenuAction.OpenProductBrowser, OpenProductBrowserCommand, OpenProductBrowserCanExecute()), 
                new MenuActionItem(MenuAction.OpenProductPage, OpenProductPageCommand, OpenProductPageCanExecute()),
                new MenuActionItem(MenuAction.CopyDocumentUrl, CopyDocumentUrlCommand, CopyDocumentUrlCanExecute())
            };

        /// <summary>
        /// Each command wraps its Action method in an async lambda and reuses the same CanExecute
        /// method as its check.
        /// </summary>
        protected MenuActionViewModel()
        {
            AddCommand = new DelegateCommand(async () => await AddAction(), AddCanExecute);
            RemoveCommand = new DelegateCommand(async () => await RemoveAction(), RemoveCanExecute);
            EditCommand = new DelegateCommand(async () => await EditAction(), EditCanExecute);
            SendEmailCommand = new DelegateCommand(async () => await SendEmailAction(), SendEmailCanExecute);
            ShareCommand = new DelegateCommand(async () => await ShareAction(), ShareCanExecute);
            OpenInExternalCommand = new DelegateCommand(async () => await OpenInExternalAction(), OpenInExternalCanExecute);
            RenameCommand = new DelegateCommand(async () => await RenameAction(), RenameCanExecute);
            DownloadCommand = new DelegateCommand(async () => await DownloadAction(), DownloadCanExecute);
            CopyCommand = new DelegateCommand(async () => await CopyAction(), CopyCanExecute);
            OpenProductBrowserCommand = new DelegateCommand(async () => await OpenProductBrowserAction(), OpenProductBrowserCanExecute);
            OpenProductPageCommand = new DelegateCommand(async () => await OpenProductPageAction(), OpenProductPageCanExecute);
            CopyDocumentUrlCommand = new DelegateCommand(async () => await CopyDocumentUrlAction(), CopyDocumentUrlCanExecute);

            GetActionsAndShowMenuCommand = new DelegateCommand(ShowContextMenu);
            ShowMoreContextMenuCommand = new DelegateCommand<VisualElement>(ShowMoreContextMenuAction);

            ActionSelector = new MenuActionSelector();
        }

        /// <summary>
        /// Add, Remove, SendEmail, Download and Copy go through MultipleItemAction and receive
        /// every selected item. Edit, OpenInExternal, Rename, Share, OpenProductBrowser,
        /// OpenProductPage and CopyDocumentUrl go through SingleItemAction and receive only
        /// SelectedViewItem.
        /// </summary>
        protected virtual async Task AddAction() => await MultipleItemAction(AddToPortfolio);
        protected virtual bool AddCanExecute() => false;
        /// <summary>
        /// If a command reaches this default without an override, it throws
        /// NotImplementedException. CreateMenuItemsSet leaves out actions whose CanExecute is
        /// false, so those never appear in the pop-out.
        /// </summary>
        protected virtual Task AddToPortfolio(IEnumerable<TItem> items) => throw new NotImplementedException("To use this method override it in deriving class");

        protected virtual async Task RemoveAction() => await MultipleItemAction(Remove);
        protected virtual bool RemoveCanExecute() => false;
        protected virtual Task Remove(IEnumerable<TItem> items) => throw new NotImplementedException("To use this method override it in deriving class");

        protected virtual async Task EditAction() => await SingleItemAction(Edit);
        protected virtual bool EditCanExecute() => false;
        protected virtual Task Edit(TItem items) => throw new NotImplementedException("To use this method override it in deriving class");

        protected virtual async Task SendEmailAction() => await MultipleItemAction(SendEmail);
        protected virtual bool SendEmailCanExecute() => false;
        protected virtual Task SendEmail(IEnumerable<TItem> items) => throw new NotImplementedException("To use this method override it in deriving class");

        protected virtual async Task OpenInExternalAction() => await SingleItemAction(OpenInExternal);
        protected virtual bool OpenInExternalCanExecute() => false;
        protected virtual Task OpenInExternal(TItem items) => throw new NotImplementedException("To use this method override it in deriving class");

        protected virtual async Task RenameAction() => await SingleItemAction(Rename);
        protected virtual bool RenameCanExecute() => false;
        protected virtual Task Rename(TItem items) => throw new NotImplementedException("To use this method override it in deriving class");

        protected virtual async Task DownloadAction() => await MultipleItemAction(Download);
        protected virtual bool DownloadCanExecute() => false;
        protected virtual Task Download(IEnumerable<TItem> items) => throw new NotImplementedException("To use this method override it in deriving class");

        protected virtual async Task CopyAction() => await MultipleItemAction(Copy);
        protected virtual bool CopyCanExecute() => false;
        protected virtual Task Copy(IEnumerable<TItem> items) => throw new NotImplementedException("To use this method override it in deriving class");

        protected virtual async Task ShareAction() => await SingleItemAction(Share);
        protected virtual bool ShareCanExecute() => false;
        protected virtual Task Share(TItem items) => throw new NotImplementedException("To use this method override it in deriving class");

        protected virtual async Task OpenProductBrowserAction() => await SingleItemAction(OpenProductBrowser);
        protected virtual bool OpenProductBrowserCanExecute() => false;
        protected virtual Task OpenProductBrowser(TItem items) => throw new NotImplementedException("To use this method override it in deriving class");
        
        protected virtual async Task OpenProductPageAction() => await SingleItemAction(OpenProductPage);
        protected virtual bool OpenProductPageCanExecute() => false;
        protected virtual Task OpenProductPage(TItem items) => throw new NotImplementedException("To use this method override it in deriving class");
        
        protected virtual async Task CopyDocumentUrlAction() => await SingleItemAction(CopyDocumentUrl);
        protected virtual bool CopyDocumentUrlCanExecute() => false;
        protected virtual Task CopyDocumentUrl(TItem items) => throw new NotImplementedException("To use this method override it in deriving class");

        /// <summary>
        /// The pop-out gets the filtered menu items and is shown anchored to the element the user
        /// tapped.
        /// </summary>
        private void ShowMoreContextMenuAction(VisualElement visualElement)
        {
            var windowItems = new Controls.PopoutMenu.ShowMorePopOutContext()
            {
                MenuItems = CreateMenuItemsSet()
            };

            PopupManager.DisplayShowMoreContextMenu(windowItems, visualElement);

        }

        /// <summary>
        /// Evaluation is deferred, so the query runs each time MenuItems is enumerated. Items keep
        /// the order of SelectMenuActions. First rebuilds MenuCommands for every selected action,
        /// and it throws InvalidOperationException if SelectMenuActions yields an action that is
        /// not among the twelve. The display name comes from a localization key such as
        /// "ActionArea_Remove".
        /// </summary>
        private IEnumerable<Services.Utilities.Messaging.ShowMoreContextMenuItem> CreateMenuItemsSet()
        {
            return SelectMenuActions()
                .Select(selectedMenuAction => MenuCommands.First(menuCommand => menuCommand.MenuAction == selectedMenuAction))
                .Where(menuActionItem => menuActionItem.CanExecute && menuActionItem.Command != null)
                .Select(menuActionItem => new Services.Utilities.Messaging.ShowMoreContextMenuItem()
                {
                    Name = $"ActionArea_{menuActionItem.MenuAction}".Localize(),
                    Command = menuActionItem.Command
                });
        }

        /// <summary>
        /// Returns without raising any event if nothing is selected or another action is already
        /// running.
        /// </summary>
        private async Task SingleItemAction(Func<TItem, Task> action)
        {           
            if (SelectedViewItem?.Item == null) return;

            // Checking and setting the flag inside the lock makes them one step, so two quick taps
            // cannot both start an action.
            lock (ContextMenuLock)
            {
                if (IsPerformingAction) return;
                IsPerformingAction = true;
            }

            try
            {
                ActionStarted?.Invoke(this, action.Method.Name);
                // Only the item in SelectedViewItem is passed on, even if more items are selected.
                var selectedItem = SelectedViewItem.Item;
                await action(selectedItem);
                
            }
            finally
            {
                // The finally block resets the flag, raises ActionFinished and clears the
                // selection even when the operation throws. The exception still propagates to the
                // command's lambda.
                lock (ContextMenuLock)
                {
                    IsPerformingAction = false;
                }
                ActionFinished?.Invoke(this, action.Method.Name);
                UnselectAllItems();
            }
        }

        private async Task MultipleItemAction(Func<IEnumerable<TItem>, Task> action)
        {
            // Same guard pattern as SingleItemAction: nothing is raised if no item is selected or
            // an action is already running.
            if (!IsAnySelected) return;
            List<TItem> selectedItems;

            lock (ContextMenuLock)
            {
                if (IsPerformingAction) return;
                IsPerformingAction = true;
            }

            try
            {                
                ActionStarted?.Invoke(this, action.Method.Name);
                
                // ToList fixes the list before UnselectAllItems runs below, so the operation gets
                // the items that were selected when the action began.
                selectedItems = SelectedViewItems
                    .Select(x => x.Item)
                    .ToList();

                // The selection is kept only for SendEmail with exactly one item. For example,
                // with one item selected and SendEmail, "SendEmail" equals
                // MenuAction.SendEmail.ToString(), so nothing is unselected. With two items, or
                // with one item and Remove, the selection is cleared. Unlike SingleItemAction, the
                // clearing happens before the operation runs and is not repeated in finally.
                if (!(selectedItems.Count == 1 && action.Method.Name == MenuAction.SendEmail.ToString()))
                {
                    UnselectAllItems();
                }

                await action(selectedItems);
            }
            finally
            {
                // The flag is reset and ActionFinished is raised even if the operation throws.
                lock (ContextMenuLock)
                {
                    IsPerformingAction = false;
                }
                
                ActionFinished?.Invoke(this, action.Method.Name);
            }            
        }

        /// <summary>
        /// Ids are added in input order without removing duplicates. Contents with no matching
        /// DocumentItem are skipped, so an empty or unmatched input gives an empty
        /// PreselectedDocumentIds list.
        /// </summary>
        protected DocumentsManagerParameter CreateDocumentsManagerParameter(IEnumerable<PortfolioContentBO> selectedItems)
        {
            var documentsIds = new List<int>();
            foreach (var portfolioContentBo in selectedItems)
            {
                DocumentItem documentItem;

                // Each lookup opens its own unit of work, and the using block disposes it before
                // the next item.
                using (var unitOfWork = UnitOfWorkFactory.Create())
                {
                    var documentItemRepository = new DocumentItemRepository(unitOfWork);
                    // The item is found by the pair of ContentKey and DravevioDocumentPartId.
                    documentItem = documentItemRepository.Get(portfolioContentBo.ContentKey, portfolioContentBo.DravevioDocumentPartId);
                }

                if (documentItem != null)
                {
                    documentsIds.Add(documentItem.DocumentId);
                }
            }

            return new DocumentsManagerParameter()
            {
                PreselectedDocumentIds = documentsIds
            };
        }
    }
}
