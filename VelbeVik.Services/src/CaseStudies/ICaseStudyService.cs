/*
 * Loads all case studies asynchronously, filters them with a CaseStudyFilterDto, and builds a
 * CaseStudyPresentation from a chosen list.
 */
namespace VelbeVik.Services.CaseStudies
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface ICaseStudyService
    {
        Task<IEnumerable<CaseStudyDto>> GetAll();

        /// <summary>
        /// This overload runs synchronously, unlike the parameterless GetAll, which returns a Task.
        /// </summary>
        IEnumerable<CaseStudyDto> GetAll(CaseStudyFilterDto filterDto);

        CaseStudyPresentation GetPresentation(IList<CaseStudyDto> caseStudyList);
    }
}
