/*
 * Opens a unit of work for each query, reads webinars through a WebinarRepository, and derives the
 * filter option lists from a list of webinars.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.Webinars
{
    public class WebinarService : IWebinarService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public WebinarService(IUnitOfWorkFactory unitOfWorkFactory)
        {
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        public async Task<IEnumerable<Webinar>> GetAll()
        {

            using (var uow = _unitOfWorkFactory.Create())
            {
                // Awaiting inside the using keeps the unit of work open until the query finishes.
                return await new WebinarRepository(uow).GetAll();
            }
        }

        public IEnumerable<Webinar> GetAll(WebinarFilterDto filterDto)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new WebinarRepository(uow);
                return repo.GetAll(filterDto);
            }
        }

        /// <summary>
        /// The sequences are lazy LINQ queries over list and run each time they are enumerated.
        /// Values are distinct and sorted as strings, so dates sort as text. Segments drop blank
        /// values and sort ascending, languages sort descending, and null dates or languages are
        /// kept.
        /// </summary>
        public WebinarPresentation GetPresentation(IEnumerable<Webinar> list)
        {
            return new WebinarPresentation
            {
                Segments = list.Select(x => x.Segment).Distinct().Where(x => !string.IsNullOrWhiteSpace(x)).OrderBy(x=>x),
                Dates = list.Select(x => x.Date).Distinct().OrderBy(x=>x),
                Languages = list.Select(x => x.Language).Distinct().OrderByDescending(x=>x)
            };
        }
    }
}
