/*
 * Manages locally stored documents described by LocalDocumentBO. It covers listing, lookup by Guid
 * or by the DRAVEVIO id pair, creating, updating, renaming and deleting documents, and cleaning up
 * temporary files. It also keeps a cache of int document ids built from a DocumentUpdates object.
 * LocalDocumentsChanged passes a pair of strings to subscribers.
 */
namespace VelbeVik.Services.Document
{
    using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface ILocalDocumentService
    {
        /// <summary>
        /// A read-only list of int ids. The two cache methods below take a whole DocumentUpdates
        /// object and a single updated id.
        /// </summary>
        IReadOnlyList<int> DocumentsUpdateCache { get; }
  
        IReadOnlyList<LocalDocumentBO> DocumentUpdates(bool useBackupDb = false);

        IEnumerable<LocalDocumentBO> Documents();

        IEnumerable<LocalDocumentBO> LocalDocuments();

        LocalDocumentBO GetDocumentByGuid(Guid guid);

        LocalDocumentBO GetDocument(string dravevioDocumentId, string dravevioDocumentPartId);

        bool IsOfflineAvailable(string dravevioDocumentId, string dravevioDocumentPartId);


        Task DeleteDocument(LocalDocumentBO dto);

        Task DeleteFromLocalAndFromDownloadedPortfolio(IList<LocalDocumentBO> items, IList<PortfolioContent> downloaded);

        Task CreateDocument(LocalDocumentBO dto);
        Task UpdateDocument(LocalDocumentBO dto);

        /// <summary>
        /// Returns a bool result, while the other write methods return a plain Task.
        /// </summary>
        Task<bool> RenameDocument(Guid documentGid, string name);

        Task CleanupTemporaryFiles();

        string EncodeDravevioDocumentName(string dravevioDocumentName);

        string DecodeDravevioDocumentName(string dravevioDocumentName);

        Task CleanupDocumentsWithoutMetadata(bool inBackup = false);

        void CreateDocumentsUpdatesCache(DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates.DocumentUpdates changedDocuments);

        void UpdateDocumentsUpdatesCache(int updatedDocumentId);

        Task MakeDocumentPersistent(string dravevioDocumentId, string dravevioDocumentPartId);

        string GetFilename(LocalDocumentBO document);

        event EventHandler<Tuple<string, string>> LocalDocumentsChanged;
    }
}
