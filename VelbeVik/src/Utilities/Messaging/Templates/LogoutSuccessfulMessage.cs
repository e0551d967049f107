/*
 * Popup message for a successful logout, whose title and body both come from the same localized
 * key, with a localized OK text.
 */
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Utilities.Messaging.Templates
{
    public class LogoutSuccessfulMessage : PopupMessage
    {
        public LogoutSuccessfulMessage()
            : base("Settings_Logout_Success".Localize(), "Settings_Logout_Success".Localize(),"Settings_Logout_Success_Ok".Localize())
        {
        }
    }
}
