/*
 * Builds repositories by asking the injected resolver. One overload returns a named repository
 * type, the other the registered IDisposableRepository of an entity; in the first, TEntity only
 * constrains TRepo.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Services.Base.Repository
{
    public class RepositoryFactory : IRepositoryFactory
    {
        private readonly IResolver _resolver;

        public RepositoryFactory(IResolver resolver)
        {
            _resolver = resolver;
        }

        public TRepo Create<TRepo, TEntity>() where TEntity : class, new() where TRepo : class, IDisposable,IRepository<TEntity>
        {
            return _resolver.Resolve<TRepo>();
        }

        public IDisposableRepository<TEntity> Create<TEntity>() where TEntity : class, new()
        {
            return _resolver.Resolve<IDisposableRepository<TEntity>>();
        }
    }
}
