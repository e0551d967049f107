/*
 * Wraps a repository around a unit of work, either passed in or created lazily from a factory on
 * first access, and disposes that unit of work when disposed.
 */
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.Base.Repository
{
    public class DisposableRepository<TEntity> : Repository<TEntity>, IDisposableRepository<TEntity> where TEntity : class, new()
    {
        protected readonly IUnitOfWorkFactory UnitOfWorkFactory;

        public DisposableRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public DisposableRepository(IUnitOfWorkFactory unitOfWorkFactory)
        {
            UnitOfWorkFactory = unitOfWorkFactory;
        }

        public override IUnitOfWork UnitOfWork
        {
            get
            {
                // The created unit of work is stored through the setter, so later reads reuse it
                // instead of calling the factory again.
                return base.UnitOfWork ?? (UnitOfWork = UnitOfWorkFactory.Create());
            }
            protected set { base.UnitOfWork = value; }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                UnitOfWork?.Dispose();
        }

        public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
    }
}
