/*
 * Tests the label service over a temporary SQLite table that holds one key in German and in
 * English, with the user's language faked as "de". The test loads the cache with ReloadCache
 * before any Translate call.
 */
using System.Threading.Tasks;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Label;
using VelbeVik.Services.Language;
using Xunit;

namespace VelbeVik.Tests.Services
{
    public class LanguageTranslationsServiceTests
    {
        // Localize gives the label of the user's language; a key without one gives the fallback,
        // else the key itself.
        [Fact]
        public async Task Translate_GivesTheUsersLanguage_ElseFallbackOrKey()
        {
            // TestDatabase.Create makes a new file with only the LocalizedLabel table, and Factory
            // hands the service units of work over that same file.
            using (var db = TestDatabase.Create(typeof(LocalizedLabel)))
            {
                db.InsertAll(new[]
                {
                    new LocalizedLabel { Key = "Menu_Home", Language = "de", Value = "Startseite" },
                    new LocalizedLabel { Key = "Menu_Home", Language = "en", Value = "Home" }
                });
                // The fake answers every call on IUserCurrentSettings with "de", so the English
                // row is not the one expected.
                var service = new LanguageTranslationsService(TestDatabase.Factory(db), Fake<IUserCurrentSettings>.Of((name, args) => "de"));

                await service.ReloadCache();

                Assert.Equal("Startseite", service.Translate("Menu_Home"));
                Assert.Equal("Menu_Missing", service.Translate("Menu_Missing"));
                Assert.Equal("Fallback", service.Translate("Menu_Missing", "Fallback"));
            }
        }
    }
}
