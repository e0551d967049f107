/*
 * Checks the client settings repository against a new SQLite file in the temp folder. The test
 * creates the table, wraps the async connection in a unit of work, writes one key twice and reads
 * it back as a number.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Utilities.DataAccess;
using Xunit;

namespace VelbeVik.Tests.Services
{
    public class ClientSettingsRepositoryTests
    {
        // The update jobs keep their versions (data version, document snapshot version, labels
        // version) as client settings: written with InsertOrReplace, read back by key.
        [Fact]
        public async Task InsertOrReplace_KeepsOneValuePerKey_AndGetFallsBackToDefault()
        {
            // A random file name gives each run an empty database, so the count of 1 after two
            // writes can only come from this test's own rows.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sqlite");
            var connection = new SQLiteAsyncConnection(path);
            try
            {
                await connection.CreateTableAsync<ClientSetting>();
                using (var uow = new UnitOfWork(connection, new DatabaseAccessProviderFactory()))
                {
                    var repository = new ClientSettingsRepository(uow);
                    // Nothing is stored yet, so Get returns the default passed in, -1.
                    Assert.Equal(-1, repository.Get(ClientSettingType.DocumentSnapshotVersion, -1));

                    await repository.InsertOrReplace(new ClientSetting(ClientSettingType.DocumentSnapshotVersion, "7"));
                    // The second write to the same key replaces the "7", so Get returns 8 from the
                    // stored "8" and Count stays at 1.
                    await repository.InsertOrReplace(new ClientSetting(ClientSettingType.DocumentSnapshotVersion, "8"));

                    Assert.Equal(8, repository.Get(ClientSettingType.DocumentSnapshotVersion, -1));
                    Assert.Equal(1, repository.Count());
                }
            }
            finally
            {
                // The connection is closed before the delete so that the file is no longer held
                // open by the database.
                await connection.CloseAsync();
                File.Delete(path);
            }
        }
    }
}
