using System.Collections.Generic;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Contact
{
    /// <summary>
    /// Expandable legal disclaimer: a head card with the disclaimer text and a button that opens
    /// the license details through ShowLicenseDetailsCommand. It has no further sections.
    /// </summary>
    public class LegalDisclaimerContent : BaseContactExpandableView
    {
        protected override void InitializeHeader()
        {
            // The command is read when the button is tapped, since the owner sets it after this
            // view is built.
            HeadSection = new LegalDisclaimerWithButtonSection
            {
                Header = LanguageExtensions.Localize("LegalDisclaimer_Title1", "Legal Disclaimer"),
                Content = LanguageExtensions.Localize("LegalDisclaimer_Content1", "The content of this application is provided for information only."),
                DetailButtonText = LanguageExtensions.Localize("LegalDisclaimer_LicenseDetails", "License details"),
                ShowLiceseDetailsCommand = new DelegateCommand(() => ShowLicenseDetailsCommand?.Execute(null)),
                DisplayTopBorer = true,
                DisplayBottomBorder = true
            };

            Children.Add(HeadSection);
        }

        protected override void InitializeHiddenSections()
        {
            HiddenSections = new List<LegalDisclaimerSection>();
        }
    }
}
