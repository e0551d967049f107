/*
 * One import part that receives a source and a destination SQLite connection along with a logon
 * status.
 */
using SQLite;

namespace VelbeVik.Services.Update
{
    public interface IImportable
    {
        void Import(SQLiteConnection sourceDbConnection, SQLiteConnection destinationDbConnection, bool logonStatus);
    }
}
