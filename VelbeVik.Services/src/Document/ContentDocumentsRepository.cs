/*
 * A repository over ContentDocumentsMap rows, adding nothing to the base Repository.
 */
namespace VelbeVik.Services.Document
{
    using Base.Repository;
    using Base.UnitOfWork;

    public class ContentDocumentsRepository : Repository<ContentDocumentsMap>
    {
        public ContentDocumentsRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
