/*
 * Hands out units of work, including a separate one for an update copy, and is switched on with
 * Enable and off with the awaited Disable.
 */
namespace VelbeVik.Services.Base.UnitOfWork
{
    using System.Threading.Tasks;

    public interface IUnitOfWorkFactory
    {
        IUnitOfWork Create();
        void Enable();
        Task Disable();
        IUnitOfWork CreateForUpdateCopy();
    }
}
