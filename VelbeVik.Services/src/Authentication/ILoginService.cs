/*
 * Work after login: saving a login result, syncing user data with an optional portfolio sync, and
 * building a LoginResult from a Uri.
 */
using VelbeVik.Services.Download;
using VelbeVik.Services.Update.Model;
using System;
using System.Threading.Tasks;

namespace VelbeVik.Services.Authentication
{
    public interface ILoginService
    {
        bool IsSyncingUserData { get; set; }

        bool WasUserLoggedInDuringTheCurrentSession { get; }

        Task SaveAndSyncUserData(LoginResult loginResult, bool isPortfolioSyncRequired);

        /// <summary>
        /// Progress comes in two parts paired in a Tuple: download bytes and update job progress.
        /// </summary>
        Task BeginPortfolioUpdateAsync(
            Tuple<Progress<DownloadBytesProgress>, Progress<UpdateJobProgress>> progress);

        LoginResult CreateLoginResult(Uri uri);
    }
}
