/*
 * A legal disclaimer section that restyles the base section's header and content with title and
 * standard fonts and sets the disclaimer background color.
 */
using VelbeVik.Utilities;

namespace VelbeVik.SubViews.Contact
{
    public class EndUserAgreement : LegalDisclaimerSection
    {
        public EndUserAgreement()
        {
            _header.FontStyle = FontStyleProvider.FSTitle;
            _content.FontStyle = FontStyleProvider.FSStandard;
            BackgroundColor = Colors.LegalDisclaimerBackgroundColor();
        }
    }
}
