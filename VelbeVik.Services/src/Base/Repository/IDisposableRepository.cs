using System;

namespace VelbeVik.Services.Base.Repository
{
    /// <summary>
    /// A repository that owns its unit of work and disposes it with itself.
    /// </summary>
    public interface IDisposableRepository<T> : IRepository<T>, IDisposable where T : class
    {
    }
}
