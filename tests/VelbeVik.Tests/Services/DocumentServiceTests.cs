/*
 * Tests check the document and local document services against a fresh SQLite file from
 * TestDatabase, and stand in for every other collaborator with Fake handlers or null. GetDocuments
 * is run twice over one service, and a captured flag changes what the authentication fake answers
 * between the runs. The two LocalDocumentService tests set up the mappings before calling the
 * service. The delete test polls the table, because the removal of portfolio entries finishes
 * after the awaited call returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.Download.AsyncManager;
using VelbeVik.Services.Utilities.Url;
using Xunit;

namespace VelbeVik.Tests.Services
{
    public class DocumentServiceTests
    {
        // The documents of a content item in the user's language, as the industry and product
        // screens list them: an internal document only for an internal user.
        [Fact]
        public void GetDocuments_FindsTheStoredDocumentsOfTheContent_InternalOnesOnlyForInternalUsers()
        {
            // Create gives each test its own temporary file holding only the listed tables, and
            // the using block disposes the connection at the end.
            using (var db = TestDatabase.Create(typeof(DocumentItem), typeof(ContentDocumentsMap)))
            {
                // All three documents are mapped to content P1. Only "Public" is both English and
                // public, and "German" is the one in another language.
                db.InsertAll(new object[]
                {
                    new DocumentItem { DocumentId = 1, DravevioDocumentId = "D1", Title = "Public", Language = "en" },
                    new DocumentItem { DocumentId = 2, DravevioDocumentId = "D2", Title = "Internal", Language = "en", IsInternal = true },
                    new DocumentItem { DocumentId = 3, DravevioDocumentId = "D3", Title = "German", Language = "de" },
                    new ContentDocumentsMap { ContentKey = "P1", DocumentId = 1 },
                    new ContentDocumentsMap { ContentKey = "P1", DocumentId = 2 },
                    new ContentDocumentsMap { ContentKey = "P1", DocumentId = 3 }
                });
                bool internalUser = false;
                // The handler reads internalUser each time it is called, so setting the flag later
                // changes every answer without building a new service.
                var authentication = Fake<IAuthenticationManager>.Of((name, args) => internalUser);
                // The download manager fake answers every call with null.
                var service = new DocumentService(TestDatabase.Factory(db), null, null, authentication, null, null,
                    Fake<IWaitableDocumentDownloadManager>.Of((name, args) => null), null);

                // "Internal" drops out for a non-internal user, and "German" drops out for the
                // "en" language.
                Assert.Equal(new[] { "Public" }, service.GetDocuments("P1", "en").Select(d => d.Title));
                internalUser = true;
                // OrderBy makes the check independent of the order the service returns the
                // documents in, and "Internal" sorts before "Public".
                Assert.Equal(new[] { "Internal", "Public" }, service.GetDocuments("P1", "en").Select(d => d.Title).OrderBy(t => t));
            }
        }

        // A document stored before anything has read the local documents (on a start, or right
        // after a cleanup) is stored.
        [Fact]
        public async Task CreateDocument_StoresTheDocument_BeforeTheLocalDocumentsAreRead()
        {
            using (var db = TestDatabase.Create(typeof(LocalDocument), typeof(DocumentItem)))
            {
                VelbeVik.Services.Utilities.MappingBootstrapper.InitializeMappings();
                // Every call to the storage fake gets an empty list, so the service sees no
                // document files.
                var storage = Fake<IDocumentStorageService>.Of((name, args) => new List<DocumentFile>());
                var service = new LocalDocumentService(storage, null, null, TestDatabase.Factory(db), null, null, null, null);

                await service.CreateDocument(new LocalDocumentBO { DravevioDocumentId = "D1", DravevioDocumentPartId = "1", Name = "Brochure" });

                // Single also fails if the call stored more than one row.
                Assert.Equal("Brochure", db.Table<LocalDocument>().Single().Name);
            }
        }

        // A deleted document leaves the downloaded portfolio; other documents with the same part id
        // stay in it.
        [Fact]
        public async Task DeleteFromLocalAndFromDownloadedPortfolio_RemovesOnlyTheDocumentsEntries()
        {
            using (var db = TestDatabase.Create(typeof(LocalDocument), typeof(VelbeVik.Services.Portfolio.PortfolioContent)))
            {
                VelbeVik.Services.Utilities.MappingBootstrapper.InitializeMappings();
                // Both entries share part id "1" and differ only by content key, so a removal
                // matched on the part id alone would take both of them.
                db.InsertAll(new[] { "DOC-102", "DOC-101" }.Select(key => new VelbeVik.Services.Portfolio.PortfolioContent { ContentKey = key, DravevioDocumentPartId = "1" }));
                // The rows are read back so that the model objects passed as the downloaded
                // portfolio carry the Ids under which the rows were stored.
                var downloaded = db.Table<VelbeVik.Services.Portfolio.PortfolioContent>().ToList().Select(c => new DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent
                    { Id = c.Id, ContentKey = c.ContentKey, DravevioDocumentPartId = c.DravevioDocumentPartId }).ToList();
                var storage = Fake<IDocumentStorageService>.Of((name, args) => new List<DocumentFile>());
                // Every call to these fakes succeeds: the URL fake always returns "RemoveDoc" and
                // the download fake a completed true.
                var service = new LocalDocumentService(storage, null, null, TestDatabase.Factory(db), null, Fake<IUrlGenerator>.Of((name, args) => "RemoveDoc"),
                    Fake<IDownloadService>.Of((name, args) => Task.FromResult(true)), null);

                await service.DeleteFromLocalAndFromDownloadedPortfolio(new List<LocalDocumentBO> { new LocalDocumentBO { DravevioDocumentId = "DOC-101", DravevioDocumentPartId = "1" } }, downloaded);

                // the background removal takes the entries in order, so it is done once DOC-101's is gone
                Assert.True(SpinWait.SpinUntil(() => db.Table<VelbeVik.Services.Portfolio.PortfolioContent>().Count(c => c.ContentKey == "DOC-101") == 0, 30000));
                // The only row left is DOC-102, which shows that the entry sharing the part id
                // survived.
                Assert.Equal(new[] { "DOC-102" }, db.Table<VelbeVik.Services.Portfolio.PortfolioContent>().ToList().Select(c => c.ContentKey));
            }
        }
    }
}
