/*
 * Import takes only a logon status, so the parts and the source database have to come in through
 * the two register calls.
 */
namespace VelbeVik.Services.Update
{
    public interface IImporter
    {
        void Import(bool logonStatus);

        void RegisterImportPart(IImportable part);

        void RegisterSourceDatabase(string dbPath);
    }
}
