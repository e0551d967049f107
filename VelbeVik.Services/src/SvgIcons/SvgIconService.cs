/*
 * Opens a unit of work for each lookup, builds an icon repository on it and returns the SVG file
 * text for the given Cid.
 */
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.SvgIcons
{
    public class SvgIconService : ISvgIconService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public SvgIconService(IUnitOfWorkFactory unitOfWorkFactory)
        {
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        public string GetSvgFile(string cid)
        {
            // The unit of work is disposed when the method returns, after the query result has
            // been read.
            using (var uow = _unitOfWorkFactory.Create())
            {
                var svgIconRepo = new SvgIconRepository(uow);
                return  svgIconRepo.GetSvgFile(cid);
            }
        }
    }
}
