/*
 * Holds the option lists offered for filtering case studies, as built by CaseStudyService.
 */
using System.Collections.Generic;

namespace VelbeVik.Services.CaseStudies
{
    public class CaseStudyPresentation
    {
        public CaseStudyPresentation(
            IEnumerable<string> industries,
            IEnumerable<string> years,
            IEnumerable<string> countries)
        {
            Industries = industries;
            Years = years;
            Countries = countries;
        }

        public IEnumerable<string> Industries { get; }
        public IEnumerable<string> Years { get; }
        public IEnumerable<string> Countries { get; }

        /// <summary>
        /// Builds a new list on each read. "All" matches no branch in CaseStudyRepository, so it
        /// applies no digital filter.
        /// </summary>
        public IEnumerable<string> IsDigitalSolutionItems => new List<string>{"All", "No", "Yes"};
    }
}
