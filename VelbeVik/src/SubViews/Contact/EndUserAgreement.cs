using VelbeVik.Utilities;

namespace VelbeVik.SubViews.Contact
{
    /// <summary>
    /// Legal section styled with title-size header, standard-size content and the disclaimer
    /// background.
    /// </summary>
    public class EndUserAgreement : LegalDisclaimerSection
    {
        public EndUserAgreement()
        {
            _header.FontSize2 = FontStyleProvider.FSTitle;
            _content.FontSize2 = FontStyleProvider.FSStandard;
            BackgroundColor = Colors.LegalDisclaimerBackgroundColor();
        }
    }
}
