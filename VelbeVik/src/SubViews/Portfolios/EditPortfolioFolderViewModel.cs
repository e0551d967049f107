/*
 * Drives a screen that either renames an existing portfolio folder or creates a new one, using one
 * view model for both cases. Navigation passes an EditFolderViewParameter to OnNavigatedTo, whose
 * FolderGuid decides the mode and, when set, preloads the stored name. SaveChangesCommand then
 * checks the entered name, asks the portfolio service to edit or create, and navigates back. The
 * soft keyboard mode is switched to resize on arrival and back to adjust when the view disappears.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.SubViews.FolderFileManagement;
using VelbeVik.Utilities;
using System;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Base.EntryValidation;

namespace VelbeVik.SubViews.Portfolios
{
    /// <summary>
    /// Navigation argument: an empty FolderGuid means a new folder is created under
    /// ParentFolderGuid in PortfolioGuid; any other value names the folder to rename.
    /// </summary>
    public class EditFolderViewParameter
    {
        public Guid FolderGuid { get; set; }
        public Guid PortfolioGuid { get; set; }
        public Guid ParentFolderGuid { get; set; }
    }

    /// <summary>
    /// Declares no members of its own, so it behaves exactly as RenameFolderFileView.
    /// </summary>
    public class EditPortfolioFolderView : RenameFolderFileView
    {
    }

    public class EditPortfolioFolderViewModel : ViewModelBase, INavigable, IRenameFolderFileViewModel
    {
        private readonly INavigator _navigator;
        private readonly IPortfolioService _portfolioService;
        private readonly IPopupManager _popupManager;
        private readonly IWindowSoftInputModeChanger _windowSoftInputModeChanger;
        private EditFolderViewParameter _contextData;
        /// <summary>
        /// Set in OnNavigatedTo from FolderGuid; chooses between edit and create in
        /// SaveChangesAction.
        /// </summary>
        private bool _folderExists;
        /// <summary>
        /// True while a save runs; the save command's can-execute predicate returns false while it
        /// is set.
        /// </summary>
        private bool _isSaving;

        /// <summary>
        /// Shown for a new folder; replaced by the stored name when an existing folder is opened.
        /// </summary>
        public string Name { get; set; } = "PortfolioFolder_DefaultName".Localize();

        public EditPortfolioFolderViewModel()
        {
            _portfolioService = Resolver.Resolve<IPortfolioService>();
            _navigator = Resolver.Resolve<INavigator>();
            _popupManager = Resolver.Resolve<IPopupManager>();
            _windowSoftInputModeChanger = Resolver.Resolve<IWindowSoftInputModeChanger>();

            SaveChangesCommand = new DelegateCommand<string>(SaveChangesAction, name => !_isSaving);
            NavigateBackCommand = new DelegateCommand(NavigateBackAction);
            // Rejects null, empty and whitespace-only titles, the same test SaveChangesAction
            // applies before saving.
            StringValidationRule = new StringValidationRule("Folder_EmptyTitleError".Localize(), s => new ValidationResult() { IsValid = !string.IsNullOrWhiteSpace(s) });
        }

        public DelegateCommand SaveChangesCommand { get; }
        public DelegateCommand NavigateBackCommand { get; }

        private async void SaveChangesAction(string newName)
        {
            _isSaving = true;
            // A blank name shows an alert and stays on the screen instead of saving or navigating.
            if (string.IsNullOrWhiteSpace(newName))
            {
                await DisplayPopupEmptyFolderTitle();
                _isSaving = false;
                return;
            }
            if (_folderExists)
            {
                await _portfolioService.EditFolderAsync(_contextData.FolderGuid, newName);
            }
            else
            {
                await _portfolioService.CreateFolderAsync(newName, _contextData.ParentFolderGuid, _contextData.PortfolioGuid);
            }
            _isSaving = false;
            await _navigator.NavigateBack();
        }

        private async void NavigateBackAction()
        {
            await _navigator.NavigateBack();
        }

        public Task OnNavigatedTo(object parameter)
        {
            var contextdata = parameter as EditFolderViewParameter;
            if (contextdata == null)
            {
                // Any other parameter type leaves the context unset and reports false.
                return Task.FromResult(false);
            }

            _contextData = contextdata;
            _folderExists = _contextData.FolderGuid != Guid.Empty;
            if (_folderExists)
            {
                var folder = _portfolioService.GetFolder(_contextData.FolderGuid);
                Name = folder.Name;
            }

            // Paired with ChangeToAdjust in OnViewDisappearing, which restores the keyboard mode
            // on leaving.
            _windowSoftInputModeChanger.ChangeToResize();

            return Task.FromResult(true);
        }

        public IValidationRule<string> StringValidationRule { get; set; }

        private async Task DisplayPopupEmptyFolderTitle()
        {
            await _popupManager.DisplayAlert("MessageBox_EditPortfolioFolder_Title".Localize(),
                "MessageBox_EditPortfolioFolder_Description".Localize(), "MessageBox_OK".Localize());
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            _windowSoftInputModeChanger.ChangeToAdjust();
        }
    }
}
