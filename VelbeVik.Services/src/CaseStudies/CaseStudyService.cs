/*
 * Reads case studies through a fresh unit of work on each call, maps them to transfer objects, and
 * derives the distinct filter options shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Services.CaseStudies
{
    public class CaseStudyService : ICaseStudyService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public CaseStudyService(IUnitOfWorkFactory unitOfWorkFactory)
        {
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        public CaseStudyPresentation GetPresentation(IList<CaseStudyDto> caseStudyList)
        {
            // Countries and industries sort ascending and years sort descending as strings, so
            // "2021" comes before "2019". Distinct keeps one null, which sorts first.
            var countries = caseStudyList.Select(x => x.Country).Distinct().OrderBy(x => x);
            var industries = caseStudyList.Select(x => x.Industry).Distinct().OrderBy(x => x);
            var years = caseStudyList.Select(x => x.Year).Distinct().OrderByDescending(x => x);

            return new CaseStudyPresentation(MoveNotAvailableIndustryToFirstPosition(industries.ToList()),
                years,
                countries
            );
        }

        public async Task<IEnumerable<CaseStudyDto>> GetAll()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var returnList = await new CaseStudyRepository(uow).GetAll();
                return returnList.Select(x =>x.Map<CaseStudyDto>());
            }
        }

        /// <summary>
        /// Select is lazy, so mapping runs when the caller enumerates, after the unit is disposed;
        /// by then the rows are already in memory.
        /// </summary>
        public IEnumerable<CaseStudyDto> GetAll(CaseStudyFilterDto filterDto)
        {
            using(var uow = _unitOfWorkFactory.Create())
            {
                var repository = new CaseStudyRepository(uow);
                var returnList = repository.GetAll(filterDto);
                return returnList.Select(x => x.Map<CaseStudyDto>());
            }
        }

        /// <summary>
        /// Moves the first "N/A" to the front and keeps the rest in order, changing the list in
        /// place: ["Energy", "N/A", "Retail"] becomes ["N/A", "Energy", "Retail"].
        /// </summary>
        private static IEnumerable<string> MoveNotAvailableIndustryToFirstPosition(List<string> list)
        {
            var notAvailableListItem = list.FirstOrDefault(item => item == "N/A");
            if (notAvailableListItem == null)
            {
                return list;
            }
            list.Remove(notAvailableListItem);
            list.Insert(0,notAvailableListItem);
            return list;
        }
    }
}
