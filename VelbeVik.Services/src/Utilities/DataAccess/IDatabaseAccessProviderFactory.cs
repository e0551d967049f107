/*
 * Returns the IAccessProvider for the update copy database.
 */
namespace VelbeVik.Services.Utilities.DataAccess
{
    public interface IDatabaseAccessProviderFactory
    {
        IAccessProvider ForUpdateCopy();
    }
}
