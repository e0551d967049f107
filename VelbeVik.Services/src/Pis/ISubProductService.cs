/*
 * Stores a SubProduct, either on its own or inside a caller-supplied IUnitOfWork, restores one
 * synchronously by id, and updates all of them. Each async call takes an optional
 * CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.Pis
{
    public interface ISubProductService
    {
        Task Store(SubProduct subProduct, CancellationToken ctx = default(CancellationToken));

        Task Store(IUnitOfWork uow, SubProduct subProduct, CancellationToken ctx = default(CancellationToken));

        SubProduct Restore(string id);

        Task UpdateAll(CancellationToken ctx = default(CancellationToken));
    }
}
