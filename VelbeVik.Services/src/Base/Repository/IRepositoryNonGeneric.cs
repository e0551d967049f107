/*
 * Repository subset without a type argument, for counting, bulk inserting and clearing.
 */
using System.Collections;
using System.Threading.Tasks;

namespace VelbeVik.Services.Base.Repository
{
    public partial interface IRepositoryNonGeneric
    {
        int Count();

        Task InsertAll(IEnumerable items);
        Task ClearTable();
    }
}
