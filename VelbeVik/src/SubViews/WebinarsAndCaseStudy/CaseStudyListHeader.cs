/*
 * Reuses the case-study row layout as the table header, so its columns line up with the data rows.
 * It shows localized column titles without underline on a distinct background; having no
 * CaseStudyViewItem context, its texts stay as set here.
 */
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    public class CaseStudyListHeader : CaseStudyCellButton
    {
        public CaseStudyListHeader()
        {
            BackgroundColor = Colors.BenefitsBackgroundColor();
            TitleLinkLabel.Text = $" {"CaseStudy_Title_Table".Localize()}";
            TitleLinkLabel.TextDecorations = TextDecorations.None;
            IndustryLabel.Text = "CaseStudy_Industry_Table".Localize();
            IsDigitalSolutionLabel.Text = "CaseStudy_DigitalSolution_Table".Localize();
            CountryLabel.Text = "CaseStudy_Country_Table".Localize();
        }
    }
}
