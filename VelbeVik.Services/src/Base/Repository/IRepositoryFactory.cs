/*
 * Creates repositories. The one-argument overload returns a disposable repository, which
 * AhEventService wraps in using blocks.
 */
namespace VelbeVik.Services.Base.Repository
{
    public interface IRepositoryFactory
    {
        TRepo Create<TRepo, TEntity>() where TRepo : class, System.IDisposable, IRepository<TEntity> where TEntity : class, new();

        IDisposableRepository<TEntity> Create<TEntity>() where TEntity : class, new();
    }
}
