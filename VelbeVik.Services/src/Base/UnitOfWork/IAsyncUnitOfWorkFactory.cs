/*
 * Creates units of work, with a separate variant for an update copy.
 */
namespace VelbeVik.Services.Base.UnitOfWork
{
    public interface IAsyncUnitOfWorkFactory
    {
        IAsyncUnitOfWork Create();

        IAsyncUnitOfWork CreateForUpdateCopy();
    }
}
