/*
 * Popup message for a missing connection, whose title, body and OK-button text come from localized
 * resource keys.
 */
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Utilities.Messaging.Templates
{
    public class NotOnlineMessage : PopupMessage
    {
        public NotOnlineMessage()
            : base("MessageBox_NotOnlineTitle".Localize(), "MessageBox_NotOnlineContent".Localize(),"MessageBox_NotOnlineOkButton".Localize())
        {
        }
    }
}
