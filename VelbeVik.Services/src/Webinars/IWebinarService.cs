/*
 * Defines webinar access as an awaitable fetch of all webinars, a synchronous filtered fetch, and
 * the building of a presentation from a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.Webinars
{
    public interface IWebinarService
    {
        Task<IEnumerable<Webinar>> GetAll();

        IEnumerable<Webinar> GetAll(WebinarFilterDto filterDto);

        WebinarPresentation GetPresentation(IEnumerable<Webinar> list);
    }
}
