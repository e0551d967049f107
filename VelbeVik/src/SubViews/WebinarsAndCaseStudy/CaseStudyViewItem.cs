/*
 * Pairs one case-study record with the command that opens its link.
 */
using VelbeVik.Services.CaseStudies;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    public class CaseStudyViewItem
    {
        public CaseStudyDto Item { get; set; }
        public DelegateCommand ShowCommand { get; set; }
    }
}
