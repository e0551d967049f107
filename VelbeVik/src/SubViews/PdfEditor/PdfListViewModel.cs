/*
 * Lists the user's non-imported local documents as targets for a set of draft pages. The draft
 * pages and their source document's Gid arrive as a tuple on navigation. Adding a new PDF passes a
 * fresh PdfDraftItem on to the editor view. Picking a document makes it the draft's base and
 * offers to replace or append to it. Replacing stores a new document with the same name, built
 * from the draft pages alone, and then deletes the old one. Appending adds the pages to the
 * existing file if the total stays below 50. Both finish by going back two views and showing the
 * file.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Pdf;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.ViewModels.Interfaces;
using VelbeVik.Utilities.Messaging;
using VelbeVik.VmServices.Pdf;

namespace VelbeVik.SubViews.PdfEditor
{
    public class PdfListViewModel : ViewModelBase, INavigable, IBackable
    {
        private readonly INavigator _navigator;
        private readonly Services.Document.ILocalDocumentService _localDocumentService;
        private readonly IPopupManager _popupManager;
        private readonly IPdfProcessorService _pdfProcessorService;

        public PdfListViewModel()
        {
            _navigator = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<INavigator>();
            _localDocumentService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Services.Document.ILocalDocumentService>();
            _popupManager = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IPopupManager>();
            _pdfProcessorService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IPdfProcessorService>();

            // The selected document arrives as the command parameter; a null parameter is ignored
            // in SelectPdfAction.
            SelectPdfCommand = new DelegateCommand<LocalDocumentBO>(async arg => await SelectPdfAction(arg));
            AddNewPdfCommand = new DelegateCommand(AddNewPdfAction);
            Documents = new ObservableCollection<LocalDocumentBO>();
        }

        public Task OnNavigatedTo(object parameter)
        {
            // Only a tuple of pages and source Gid updates state and reloads. Any other parameter
            // keeps whatever was loaded before.
            if (parameter is Tuple<IList<PdfPage>, Guid> p)
            {
                Pages = p.Item1;
                SourceDocumentGid = p.Item2;
                
                ReloadDocuments();
            }

            return Task.FromResult(true);
        }

        public Task OnBackAsync()
        {
            // Reloading on back makes documents created or changed in later views appear.
            ReloadDocuments();
            return Task.FromResult(true);
        }

        private void ReloadDocuments()
        {
            Documents.Clear();
            // Imported documents are excluded, so only documents created in the app are offered.
            // ToList takes a snapshot before the collection is filled.
            foreach (var document in _localDocumentService.LocalDocuments().Where(x=>!x.ImportedDocument).ToList())
            {
                Documents.Add(document);
            }

            // PdfListView rebuilds its list only on this property-change notification, not on the
            // collection's own change events.
            RaisePropertyChanged(nameof(Documents));
        }

        public Guid SourceDocumentGid { get; private set; }
        
        public IList<PdfPage> Pages { get; private set; }

        public IList<LocalDocumentBO> Documents { get; }
        
        public DelegateCommand AddNewPdfCommand { get; }

        private void AddNewPdfAction()
        {
            _navigator.ShowView(NavigationTypeKey.PdfEditEditor, CreatePdfDraft());
        }
        
        /// <summary>
        /// Each draft shares the current Pages list and source Gid, and starts with no base
        /// document.
        /// </summary>
        private PdfDraftItem CreatePdfDraft()
        {
            return new PdfDraftItem
            {
                Pages = Pages, SourceDocumentGid = SourceDocumentGid
            };
        }

        public PdfDraftItem PdfDraft { get; private set; }

        public DelegateCommand SelectPdfCommand { get; }
        
        private async Task SelectPdfAction(LocalDocumentBO selectedDocument)
        {
            if (selectedDocument == null)
                return;

            PdfDraft = CreatePdfDraft();
            // The chosen document becomes the base. Its name is what the replace and append
            // handlers later look up.
            PdfDraft.BaseDocument = selectedDocument;

            await ShowPopupForOverwritingExistingFile();
        }

        private LocalDocumentBO CreateDocument(string name)
        {
            var guid = Guid.NewGuid();
            var document = new LocalDocumentBO
            {
                Name = name,
                IsCreatedByUser = true,
                Gid = guid
            };

            return document;
        }
        
        private async Task AddDocumentAndNavigateAsync(LocalDocumentBO document)
        {
            // Awaited so the document and its PDF exist before navigation shows it.
            await AddDocumentAsync(document);
            await _navigator.NavigateBack(2);
            await _navigator.ShowLocalFile(document.Gid);
        }

        private async Task AddDocumentAsync(LocalDocumentBO document)
        {
            var sourceDocument = _localDocumentService.GetDocumentByGuid(PdfDraft.SourceDocumentGid);
            // The record is stored before the page-limit check below, so it exists even when the
            // limit popup is shown.
            await _localDocumentService.CreateDocument(document);
            if (PdfDraft.BaseDocument == null)
            {
                _pdfProcessorService.CreateNewPdf(document, sourceDocument, PdfDraft.Pages);
            }
            else
            {
                // The limit check is the same as in appending: the base's page count plus the
                // draft's must be under 50, e.g. 40 + 9 passes and 40 + 10 does not.
                if (_pdfProcessorService.PageNumber(PdfDraft.BaseDocument.LocalPath) +
                    PdfDraft.Pages.Count < 50)
                {
                    _pdfProcessorService.CreateNewPdfBasedOnExisting(document, sourceDocument, PdfDraft.Pages,
                        PdfDraft.BaseDocument);
                }
                else
                {
                    await DisplayPopupPdfPageLimitAsync();
                    return;
                }
            }
            

            AddPagesToCurrentDocument(document.Gid);
        }

        private void AddPagesToCurrentDocument(Guid currentDocumentGuid)
        {
            // Pages without an image path are dropped and the rest are renumbered from 0 under the
            // new document's Gid. For example, paths A, empty, B become pages 0 and 1.
            var newPdfDraftPages = PdfDraft.Pages
                .Where(p => !string.IsNullOrWhiteSpace(p.ImagePath))
                .Select((p, index) => new PdfPage
                {
                    PageNumber = index,
                    Gid = Guid.NewGuid(),
                    DocumentGid = currentDocumentGuid,
                    ImagePath = p.ImagePath
                })
                .ToList();
        }

        private async Task DisplayPopupPdfPageLimitAsync()
        {
            await _popupManager.DisplayAlert(
                "MessageBox_PdfPageLimit_Title".Localize(),
                "MessageBox_PdfPageLimit_Description".Localize(),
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
            var cancelPopupButton = new PopupButton("MessageBox_Cancel_Button".Localize(), null);

            await _popupManager.DisplayActionSheet(
                "MessageBox_LocalPdfNameExists_Description".Localize(),
                cancelPopupButton,
                null,
                popupButtons);
        }
        
        private async Task OnOverridePopupButtonClick()
        {
            // The name is read before BaseDocument is cleared, because the new document reuses it.
            var name = PdfDraft.BaseDocument.Name;
            var docToDelete = _localDocumentService.LocalDocuments().FirstOrDefault(d => d.Name == name);
            if (docToDelete == null)
                return;

            // Clearing the base sends AddDocumentAsync down the branch that builds the PDF from
            // the draft pages alone, skipping the page-limit check.
            PdfDraft.BaseDocument = null;

            // The modal is closed before navigating, and the old document is deleted only after
            // the new one has been created and shown.
            await _navigator.CloseModal();
            await AddDocumentAndNavigateAsync(CreateDocument(name));

            await _localDocumentService.DeleteDocument(docToDelete);
        }
        
        private async Task OnAppendExistingFilePopupButtonClick()
        {
            // The document is found by the base document's name, so the first local document with
            // that name is the one appended to.
            var docToAppend = _localDocumentService.LocalDocuments().FirstOrDefault(d => d.Name == PdfDraft.BaseDocument.Name);
            if (docToAppend == null)
                return;

            var sourceDocument = _localDocumentService.GetDocumentByGuid(PdfDraft.SourceDocumentGid);

            if (_pdfProcessorService.PageNumber(docToAppend.LocalPath) + PdfDraft.Pages.Count < 50)
            {
                _pdfProcessorService.AppendExistingPdf(docToAppend, sourceDocument, PdfDraft.Pages);
            }
            else
            {
                await DisplayPopupPdfPageLimitAsync();
                return;
            }

            // Going back two views leaves this flow before the appended file is shown.
            await _navigator.NavigateBack(2);
            await _navigator.ShowLocalFile(docToAppend.Gid);
        }
        
        
    }
}
