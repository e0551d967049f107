/*
 * Lets the user name a PDF built from draft pages, then stores it and opens it. OnNavigatedTo
 * takes a PdfDraftItem and proposes a free default name. Without a draft it goes back. Saving
 * checks the name first. If another local document already has that name, an action sheet offers
 * to replace that document or to append the pages to it. Replacing creates the new document before
 * deleting the old one. Appending and building on a base PDF both enforce a total below 50 pages.
 * Each success path goes back three views and then shows the resulting file.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Pdf;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities.Messaging;
using VelbeVik.VmServices.Pdf;

namespace VelbeVik.SubViews.PdfEditor
{
    public class EditPdfNameViewModel : ViewModelBase, INavigable
    {
        private readonly Services.Document.ILocalDocumentService _documentService;
        private readonly INavigator _navigator;
        private readonly IPdfProcessorService _pdfProcessorService;
        private readonly IPopupManager _popupManager;
        private string _documentName;
        
        public EditPdfNameViewModel()
        {
            // Services come from the shared resolver, so the view model has a parameterless
            // constructor.
            _documentService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Services.Document.ILocalDocumentService>();
            _navigator = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<INavigator>();
            _pdfProcessorService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IPdfProcessorService>();
            _popupManager = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IPopupManager>();

            SaveCommand = new DelegateCommand(SaveActionAsync);
        }

        public Task OnNavigatedTo(object parameter)
        {
            // Any other parameter leaves no draft to work on, so the view is left at once.
            if (parameter is PdfDraftItem p)
            {
                PdfDraft = p;
                DocumentName = GetDefaultDocumentName();
                return Task.CompletedTask;
            }

            return _navigator.NavigateBack();
        }
        
        private async Task OnOverridePopupButtonClick()
        {
            // The match is by name only; if that document has gone in the meantime, the click does
            // nothing.
            var docToDelete = _documentService.LocalDocuments().FirstOrDefault(d => d.Name == DocumentName);
            if (docToDelete == null)
                return;

            // The new document is created first, and the old one is deleted only when creation
            // reported success. A page-limit rejection therefore leaves the existing file
            // untouched.
            if (!await AddDocumentAndNavigateAsync(CreateDocument()))
                return;

            await _documentService.DeleteDocument(docToDelete);
        }
        
        private async Task OnAppendExistingFilePopupButtonClick()
        {
            var docToAppend = _documentService.LocalDocuments().FirstOrDefault(d => d.Name == DocumentName);
            if (docToAppend == null)
                return;

            var sourceDocument = _documentService.GetDocumentByGuid(PdfDraft.SourceDocumentGid);

            // The sum must stay below 50. For example, 45 existing pages plus 4 draft pages (49)
            // are appended, but 45 plus 5 (50) only show the limit popup.
            if (_pdfProcessorService.PageNumber(docToAppend.LocalPath) + PdfDraft.Pages.Count < 50)
            {
                _pdfProcessorService.AppendExistingPdf(docToAppend, sourceDocument, PdfDraft.Pages);
            }
            else
            {
                await DisplayPopupPdfPageLimitAsync();
                return;
            }

            // Going back three views leaves the editor flow before the appended file is shown.
            await _navigator.NavigateBack(3);
            await _navigator.ShowLocalFile(docToAppend.Gid);
        }

        public DelegateCommand SaveCommand { get; }

        /// <summary>
        /// The empty-name check runs before any document is built, so whitespace-only names never
        /// reach the store.
        /// </summary>
        private async void SaveActionAsync()
        {
            if (string.IsNullOrWhiteSpace(DocumentName))
            {
                await ShowPopupDocumentNameCannotBeEmpty();
                return;
            }

            var document = CreateDocument();
            // Any local document with the same name opens the replace-or-append choice instead of
            // saving. The document just built has a fresh Gid, so it cannot match itself here.
            if (_documentService.LocalDocuments().Any(d => d.Name == DocumentName && d.Gid != document.Gid))
            {   
                await ShowPopupForOverwritingExistingFile();
                return;
            }

            await AddDocumentAndNavigateAsync(document);
        }

        private async Task ShowPopupDocumentNameCannotBeEmpty()
        {
            await _popupManager.DisplayAlert(
                "MessageBox_Pdf_Title_Empty".Localize(),
                "MessageBox_Pdf_Title_Empty_Description".Localize(), 
                "MessageBox_OK".Localize());
        }
        
        private async Task ShowPopupForOverwritingExistingFile()
        {
            var onPdfOverridePopup = new PopupButton(
                "MessageBox_OverrideExistingFile_Button".Localize(),
                OnOverridePopupButtonClick
            );

            var onPdfMergePopup = new PopupButton(
                "MessageBox_AppendExistingFile_Button".Localize(),
                OnAppendExistingFilePopupButtonClick
            );

            var popupButtons = new IPopupButton[] { onPdfOverridePopup, onPdfMergePopup };
            // The cancel button has no handler, so choosing it simply closes the sheet.
            var cancelPopupButton = new PopupButton("MessageBox_Cancel_Button".Localize(), null);

            await _popupManager.DisplayActionSheet(
                "MessageBox_LocalPdfNameExists_Description".Localize(),
                cancelPopupButton,
                null,
                popupButtons);
        }
        
        /// <summary>
        /// AddDocumentAsync is awaited: navigation starts only after the document and PDF have
        /// been created, and is skipped when nothing was created.
        /// </summary>
        private async Task<bool> AddDocumentAndNavigateAsync(LocalDocumentBO document)
        {
            if (!await AddDocumentAsync(document))
                return false;
            await _navigator.NavigateBack(3);
            await _navigator.ShowLocalFile(document.Gid);
            return true;
        }

        private async Task<bool> AddDocumentAsync(LocalDocumentBO document)
        {
            // With no base document, the record and a PDF from the draft pages are created without
            // any page-limit check.
            var sourceDocument = _documentService.GetDocumentByGuid(PdfDraft.SourceDocumentGid);
            if (PdfDraft.BaseDocument == null)
            {
                await _documentService.CreateDocument(document);
                _pdfProcessorService.CreateNewPdf(document, sourceDocument, PdfDraft.Pages);
            }
            else
            {
                // Same 50-page limit as appending; when it is exceeded no document record is
                // stored and no PDF content is created.
                if (_pdfProcessorService.PageNumber(PdfDraft.BaseDocument.LocalPath) +
                    PdfDraft.Pages.Count < 50)
                {
                    await _documentService.CreateDocument(document);
                    _pdfProcessorService.CreateNewPdfBasedOnExisting(document, sourceDocument, PdfDraft.Pages,
                        PdfDraft.BaseDocument);
                }
                else
                {
                    await DisplayPopupPdfPageLimitAsync();
                    return false;
                }
            }
            return true;
        }

        private async Task DisplayPopupPdfPageLimitAsync()
        {
            await _popupManager.DisplayAlert(
                "MessageBox_PdfPageLimit_Title".Localize(),
                "MessageBox_PdfPageLimit_Description".Localize(),
                "MessageBox_OK".Localize());
        }

        private LocalDocumentBO CreateDocument()
        {
            // Every call gets a new Guid, so each call yields a distinct document record.
            var guid = Guid.NewGuid();
            return new LocalDocumentBO
            {
                Name = DocumentName,
                IsCreatedByUser = true,
                Gid = guid
            };
        }

        public PdfDraftItem PdfDraft { get; private set; }
        
        public string DocumentName
        {
            get => _documentName;
            set => Set(ref _documentName, value);
        }
        
        public string GetDefaultDocumentName()
        {
            // Takes the localized base name and scans existing names for it, alone or followed by
            // a number in parentheses.
            var defaultName = "Local_PDF_Default_Title".Localize();
            var existingNames = _documentService.LocalDocuments()
                .Where(x => x.Name.StartsWith(defaultName))
                .Select(x => x.Name).ToList();
            int maxIndex = 0;

            // Only names of the exact form base(digits) count. Names that merely start with the
            // base, such as base plus other text, are ignored.
            var regex = new Regex($"^{Regex.Escape(defaultName)}\\((\\d+)\\)$");
            foreach (var originalName in existingNames)
            {
                var match = regex.Match(originalName);
                if (match.Success)
                {
                    // If the digits do not parse, for example because they overflow int, index
                    // stays 0 and the name is ignored.
                    int.TryParse(match.Groups[1].Value, out var index);
                    if (index > maxIndex)
                        maxIndex = index;
                }
            }

            // With base name N: no N at all returns N; only N present gives maxIndex 0 and returns
            // N(1); N and N(2) present return N(3).
            if (maxIndex == 0 && existingNames.All(x => x != defaultName))
                return defaultName;

            return $"{defaultName}({maxIndex + 1})";
        }
    }
}
