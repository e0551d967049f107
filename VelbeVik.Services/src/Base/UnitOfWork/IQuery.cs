/*
 * Query given as separate statements, each an entry of the returned array.
 */
namespace VelbeVik.Services.Base.UnitOfWork
{
    public interface IQuery
    {
        string[] GetSingleQueries();
    }
}
