/*
 * Popout context for the no-downloaded-file notice. It holds the notice's texts and close command
 * and stores the user's choice through the user profile service.
 */
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Controls.PopoutMenu
{
    public class NoDownloadedFilePopOutContext : IPopOutContext
    {
        private readonly IUserProfileService _userProfileService;
        private readonly UserProfile _profile;

        public NoDownloadedFilePopOutContext(IUserProfileService userProfileService)
        {
            _userProfileService = userProfileService;
            // The profile is read once here and reused by every later save.
            _profile = userProfileService.GetCurrentProfile();
        }

        public string Title { get; set; }

        public string Body { get; set; }

        public string CheckBoxText { get; set; }

        public DelegateCommand CloseCommand { get; set; }

        public async Task SetNoDownloadedPopOutKey(bool isDisabled)
        {
            // The flag is set first, then the profile captured at construction is saved.
            await _userProfileService.SetNoDownloadedPopOutKeyValue(isDisabled);
            await _userProfileService.SaveProfile(_profile);
        }
    }
}
