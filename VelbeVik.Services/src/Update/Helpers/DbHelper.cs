/*
 * Writes entity lists into database tables through a unit of work, either replacing a table's
 * contents (clear, then insert) or adding rows to it. The non-generic variants build a
 * Repository<T> for a runtime Type by reflection and cast it to IRepositoryNonGeneric, so itemType
 * must be a type Repository<> can be closed over. All variants except the NormalDb one use the
 * unit of work from CreateForUpdateCopy. The clearing variants still clear the table when the list
 * is null, which leaves it empty.
 */
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Utilities;
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace VelbeVik.Services.Update.Helpers
{
    public static class DbHelper
    {
        public static async Task SaveToClearedDatabaseTableNonGenericAsync(ICollection dbEntities, Type itemType, IUserCurrentSettings userCurrentSettings, IUnitOfWorkFactory unitOfWorkFactory)
        {
            // Only when the user's language matches zh is each readable and writable string
            // property of every entity rewritten through StripBreaks. This changes the caller's
            // objects in place before they are inserted.
            if (dbEntities != null && LocalizationUtil.CompareToString(Languages.zh, userCurrentSettings.Language))
            {
                var props = itemType.GetRuntimeProperties()
                    .Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite);

                foreach (var propInfo in props)
                {
                    foreach (var item in dbEntities)
                    {
                        var str = propInfo.GetValue(item) as string;
                        // Null and empty values are skipped, so they keep their value; StripBreaks
                        // would otherwise turn null into an empty string.
                        if (string.IsNullOrEmpty(str))
                            continue;
                        propInfo.SetValue(item, StringGuidStreamAndJsonHelper.StripBreaks(str));
                    }
                }
            }

            using (var uow = unitOfWorkFactory.CreateForUpdateCopy())
            {
                // MakeGenericType closes Repository<> over itemType, and the unit of work is
                // passed as its constructor argument.
                var repo = (IRepositoryNonGeneric)Activator.CreateInstance(typeof(Repository<>).MakeGenericType(itemType), uow);
                // The clear runs before the null check, so passing null still wipes the table.
                await repo.ClearTable();
                if (dbEntities != null)
                {
                    await repo.InsertAll(dbEntities);
                }
            }
        }

        public static async Task SaveToDatabaseTableNonGenericAsync(IEnumerable dbEntities, Type itemType, IUnitOfWorkFactory unitOfWorkFactory)
        {
            using (var uow = unitOfWorkFactory.CreateForUpdateCopy())
            {
                var repo = (IRepositoryNonGeneric)Activator.CreateInstance(typeof(Repository<>).MakeGenericType(itemType), uow);
                // There is no ClearTable here, so the rows are added to what the table already
                // holds.
                await repo.InsertAll(dbEntities);
            }
        }

        public static async Task SaveToClearedDatabaseTableAsync<T>(System.Collections.Generic.List<T> dbEntities, IUnitOfWorkFactory unitOfWorkFactory) where T : class, new()
        {
            using (IUnitOfWork uow = unitOfWorkFactory.CreateForUpdateCopy())
            {
                var repo = new Repository<T>(uow);
                await repo.ClearTable();
                if (dbEntities != null)
                {
                    await repo.InsertAll(dbEntities);
                }
            }
        }

        public static async Task SaveToClearedDatabaseTableNormalDbAsync<T>(System.Collections.Generic.List<T> dbEntities, IUnitOfWorkFactory unitOfWorkFactory) where T : class, new()
        {
            // Uses Create() rather than CreateForUpdateCopy(), so this replaces the table in the
            // database the factory's Create() opens.
            using (IUnitOfWork uow = unitOfWorkFactory.Create())
            {
                var repo = new Repository<T>(uow);
                await repo.ClearTable();
                if (dbEntities != null)
                {
                    await repo.InsertAll(dbEntities);
                }
            }
        }
    }
}
