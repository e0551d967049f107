/*
 * Lists the documents that the document service reports as imported and lets the user copy them to
 * the clipboard as portfolio content, with sharing turned off. It plugs into the local documents
 * base view model, which calls UpdateDocuments, ShareCanExecute, CopyCanExecute and Copy. This
 * class rebuilds Items from the service and raises DocumentsChanged so the view refreshes. While
 * the view is shown, a DocumentListChanged message triggers the same rebuild. The subscription is
 * made on appearing and dropped on removal, so those two overrides must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Navigator;
using VelbeVik.Services.Clipboard;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Network;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.Utilities.Icons;

namespace VelbeVik.SubViews.MySelectionFolders
{
    public sealed class ImportedDocumentsViewModel : LocalDocumentsViewModelBase
    {
        private readonly IDocumentService _documentService;
        private readonly IClipboardService _clipboardService;


        public override string NoContentLabelText
        {
            get;
            protected set;
        } = "No_Imported_Documents_Label".Localize();

        public ImportedDocumentsViewModel(INavigator navigator, IIconProvider iconProvider, IMessenger messenger,
            ILocalDocumentService localDocumentService, IDocumentService documentService,
            IClipboardService clipboardService, IShareService shareService, IUrlGenerator urlGenerator,
            IMailComposer mailComposer) : base(navigator, iconProvider, messenger,
            localDocumentService, shareService, urlGenerator, mailComposer)
        {
            _documentService = documentService;
            _clipboardService = clipboardService;
        }

        protected override bool ShareCanExecute()
        {
            return false;
        }

        protected override void UpdateDocuments()
        {
            // OrderBy is applied after ToList, so Items holds a deferred sorted sequence over the
            // built list, and the SortOrder key is evaluated again each time Items is enumerated.
            Items = _documentService
                .GetAllImportedFiles()
                .Select(CreateViewItem)
                .ToList()
                .OrderBy(SortOrder);

            // Raised only after Items has been replaced, so listeners read the new list.
            RaiseDocumentsChanged();
        }

        protected override bool CopyCanExecute()
        {
            return true;
        }

        protected override Task Copy(IEnumerable<LocalDocumentBO> items)
        {
            _clipboardService.SetClipboardContent(ConvertToPortfolioContentBos(items));
            return Task.FromResult(0);
        }

        private IEnumerable<PortfolioContentBO> ConvertToPortfolioContentBos(IEnumerable<LocalDocumentBO> items)
        {
            // ToList gives the clipboard a fixed list of entries. Each entry is tagged as locally
            // saved content and carries the document's name, its Gid as an "N" formatted string
            // and its document part id.
            return items.Select(item =>
                new PortfolioContentBO
                (
                    null,
                    item.Name,
                    item.Gid.ToString("N"),
                    DRAVEVIO.DRASALIN.CommunicationModel.Enum.LinkedItemType.Def,
                    true,
                    false,
                    DRAVEVIO.DRASALIN.CommunicationModel.Enum.PortfolioKind.Unknown,
                    DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.LocalSaved,
                    false,
                    item.DravevioDocumentPartId
                )).ToList();
        }

        public override void OnViewAppearing()
        {
            Messenger.Subscribe(this, Services.Utilities.Messaging.MessageKeys.DocumentListChanged,
                (messenger => { UpdateDocuments(); }));
            base.OnViewAppearing();
        }


        public override void OnViewRemoved()
        {
            Messenger.Unsubscribe(this, Services.Utilities.Messaging.MessageKeys.DocumentListChanged);
            base.OnViewRemoved();
        }
    }
}
