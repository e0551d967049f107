/*
 * Renames a stored PDF document. OnNavigatedTo loads the document by Guid and copies its name into
 * Name. SaveChangesCommand then rejects blank names and names already used by any local document,
 * asks the document service to rename, and shows an alert if that fails. Once past those checks,
 * it always navigates back. The _isSaving flag feeds the command's can-execute check while a save
 * is in progress.
 */
using System;
using VelbeVik.Base.GenericViewModel;
using Autofac;
using Xamarin.Forms;
using VelbeVik.SubViews.FolderFileManagement;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.VmServices.Pdf;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.EntryValidation;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.SubViews.PdfEditor
{
	public class RenamePdfFileViewModel : ViewModelBase, INavigable, IRenameFolderFileViewModel
	{
		private readonly INavigator _navigator;
		private readonly ILocalDocumentService _localDocumentService;
		private readonly IPopupManager _popupManager;
		private LocalDocumentBO _document;

		/// <summary>
		/// Services come from the Resolver rather than constructor parameters, so this view model
		/// is created with no arguments.
		/// </summary>
		public RenamePdfFileViewModel()
		{
			_localDocumentService = Resolver.Resolve<ILocalDocumentService>();
			_navigator = Resolver.Resolve<INavigator>();
			_popupManager = Resolver.Resolve<IPopupManager>();

			SaveChangesCommand = new DelegateCommand<string>(async (name) => await SaveChangesAction(name), (name) => !_isSaving);
			NavigateBackCommand = new DelegateCommand(async () => await NavigateBackAction());

			// This rule rejects only null or empty text; whitespace-only names are caught later in
			// SaveChangesAction.
			StringValidationRule = new StringValidationRule(
				"PdfFile_EmptyNameError".Localize(),
				(s) => new ValidationResult {IsValid = !string.IsNullOrEmpty(s)});
		}

		public DelegateCommand SaveChangesCommand { get; }
		public DelegateCommand NavigateBackCommand { get; }

		private bool _isSaving;

		public string Name { get; set; }

		public IValidationRule<string> StringValidationRule { get; set; }

		public Task OnNavigatedTo(object parameter)
		{
			// A non-Guid parameter or an unknown document throws rather than completing, so Name
			// is only set from a real document.
			if (!(parameter is Guid))
			{
				throw new ArgumentException(nameof(parameter));
			}

			_document = _localDocumentService.GetDocumentByGuid((Guid)parameter);

			if (_document == null)
			{
				throw new InvalidOperationException("Document not found");
			}

			Name = _document.Name;
			return Task.FromResult(true);
		}

		private async Task SaveChangesAction(string newName)
		{
			// Set first so the can-execute check turns false; each early return clears it again
			// before leaving.
			_isSaving = true;
			if (string.IsNullOrWhiteSpace(newName))
			{
				await DisplayPopupEmptyName();
				_isSaving = false;
				return;
			}

			if (IsNameUsed(newName))
			{
				await DisplayPopupNameExists();
				_isSaving = false;
				return;
			}

			_document.Name = newName;

			bool result = await _localDocumentService.RenameDocument(_document.Gid, newName);
			// A false result only adds an alert; the flag is cleared and the view is left either
			// way.
			if (!result)
			{
				await DisplayPopupErrorWhileRenaming();
			}
			_isSaving = false;

			await NavigateBackAction();
		}

		private async Task NavigateBackAction()
		{
			// Closes the modal when the view is shown as one; otherwise goes back a page.
			if (_navigator.IsInModal)
			{
				await _navigator.CloseModal();
			}
			else
			{
				await _navigator.NavigateBack();
			}
		}

		/// <summary>
		/// Exact, case-sensitive comparison across all local documents, including the one being
		/// renamed, so saving its current name unchanged shows the name-exists alert.
		/// </summary>
		private bool IsNameUsed(string name)
		{
			var documents = _localDocumentService.Documents();
			return documents.Any(x => x.Name == name);
		}

		private async Task DisplayPopupEmptyName()
		{
			await _popupManager.DisplayAlert("MessageBox_Pdf_Title_Empty".Localize(),
				 "MessageBox_Pdf_Title_Empty_Description".Localize(),
				 "MessageBox_OK".Localize());
		}

		private async Task DisplayPopupNameExists()
		{
			await _popupManager.DisplayAlert("MessageBox_EditPortfolioFolder_Title".Localize(),
				 "MessageBox_EditPortfolioFolder_Description".Localize(),
				 "MessageBox_OK".Localize());
		}

		private async Task DisplayPopupErrorWhileRenaming()
		{
			await _popupManager.DisplayAlert("MessageBox_EditPortfolioFolder_Title".Localize(),
				 "MessageBox_PortfolioName_Error".Localize(),
				 "MessageBox_OK".Localize());
		}
	}
}
