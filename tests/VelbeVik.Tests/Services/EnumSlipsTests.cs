using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Search;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Tests.FirstRun;
using Xunit;

namespace VelbeVik.Tests.Services
{
    public class EnumSlipsTests
    {
        // The first run (UpdateType.Initial) indexes every stored document, and for a user who is not signed in (business
        // stream "NotSet") the search that the search screen runs finds each public document of the backend.
        [Fact]
        public void FirstRun_IndexesEveryDocument_AndTheSearchFindsThePublicOnesForAUserNotSignedIn()
        {
            using var host = AppSession.Start();
            var (documents, indexed) = host.Wait(Task.Run(async () =>
            {
                using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                {
                    return (await new Repository<DocumentItem>(uow).GetAll(), await new Repository<DocumentFts>(uow).GetAll());
                }
            }));
            Assert.NotEmpty(documents);
            Assert.Equal(documents.Select(d => d.DocumentId).OrderBy(i => i), indexed.Select(f => f.SourceId).OrderBy(i => i));

            var publicDocuments = documents.Where(d => !d.IsInternal).ToList();
            Assert.NotEmpty(publicDocuments);
            foreach (var document in publicDocuments)
            {
                var result = host.Wait(new LocalSearchEngine().SearchAsync(document.Title, CancellationToken.None));
                Assert.Contains(result.Groups.SelectMany(g => g.Items), i => i.Document?.DocumentId == document.DocumentId);
            }
        }

        // A language is matched by its code ("en"), whichever of its names (en, En, EN, English) the code holds, and a
        // country that has no default language of its own gets English where it is offered.
        [Fact]
        public void LanguageCodes_AreTheValuesCode_NotTheNameThatToStringPicksAmongItsAliases()
        {
            Assert.True(Languages.English.CompareToString("en"));
            var service = new CountryLanguageService(null, Fake<IMessenger>.Of((name, args) => null));
            Assert.Equal("en", service.GetDefaultLanguageForCountry("FR", new[] { "fr", "en" }));
        }
    }
}
