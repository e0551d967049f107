/*
 * Uploads the debug database file, or its backup, as raw bytes in an HTTP POST to the
 * error-tracking upload URL and reports success as a bool. The reader comes from the Xamarin
 * DependencyService and the HTTP client factory from Resolver, both fetched once in the
 * constructor. Each public method first checks that its file exists and returns false without any
 * request if it does not. Both paths share UploadFile, which posts to the URL set in the
 * constructor, ProductionUrl.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Utilities.Http;
using Xamarin.Forms;

namespace VelbeVik.Utilities.DebugDatabase
{
    public class DatabaseUploader
    {
        public const string StageUrl = "https://stage.errortracking.example/3/errorTracking/uploadFile";
        public const string ProductionUrl = "https://errortracking.example/3/errorTracking/uploadFile";
        readonly string _uploadUrl;
        readonly IDebugDatabaseReader _debugDatabaseReader;
        readonly IHttpClientFactory _clientFactory;

        public DatabaseUploader()
        {
            _uploadUrl = ProductionUrl;
            _debugDatabaseReader = DependencyService.Get<IDebugDatabaseReader>();
            _clientFactory = Resolver.Resolve<IHttpClientFactory>();
        }

        public async Task<bool> UploadDatabase()
        {
            // The && short-circuits, so the database is read and sent only when IsDatabaseExists
            // is true.
            return _debugDatabaseReader.IsDatabaseExists() && await UploadFile(_debugDatabaseReader.ReadDatabase());
        }

        public async Task<bool> UpdateBackupDatabase()
        {
            return _debugDatabaseReader.IsBackupDatabaseExists() && await UploadFile(_debugDatabaseReader.ReadBackupDatabase());
        }

        private async Task<bool> UploadFile(byte[] file)
        {
            // A fresh client and content are disposed after every upload. A non-success status
            // gives false, while a failure to send surfaces as an exception from PostAsync rather
            // than false.
            using (var client = _clientFactory.GetHttpClient())
            using (var content = new ByteArrayContent(file))
            {
                var response = await client.PostAsync(_uploadUrl, content);

                return response.IsSuccessStatusCode;
            }
        }
    }
}
