/*
 * User profile access: save, read and clear the profile. It also stores a distributor flag, a
 * no-downloaded pop-out flag and the automatic update type, and lists the selected industry and
 * relationship content keys. The setters and SaveProfile are awaitable, while every getter is
 * synchronous.
 */
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Utilities.Http;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.UserProfile
{
    public interface IUserProfileService
    {
        Task SaveProfile(DRAVEVIO.DRASALIN.CommunicationModel.Model.User.UserProfile profile, bool updateInProgress = false, string lastModifiedDateToSet = null);

        DRAVEVIO.DRASALIN.CommunicationModel.Model.User.UserProfile GetCurrentProfile();

        Task ClearLocalProfile();

        Task SetDistributorConfigKeyValue(bool value);

        bool GetDistributorKey();

        Task SetNoDownloadedPopOutKeyValue(bool value);

        bool GetNoDownloadedPopOutKey();

        IEnumerable<string> GetSelectedIndustryContentKeys();

        IEnumerable<string> GetSelectedRelationshipContentKeys();

        AutomaticUpdateType GetAutomaticUpdateType();

        Task SetAutomaticUpdateType(AutomaticUpdateType type);
    }
}
