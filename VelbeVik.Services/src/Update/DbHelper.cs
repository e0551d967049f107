/*
 * Rewrites whole database tables from lists of entities. Each call gets its own unit of work and a
 * write transaction that is committed at the end. The non-generic methods use reflection to build
 * a Repository<> for a type known only at run time. Three methods use the update-copy unit of
 * work; the last uses the normal one.
 */
namespace VelbeVik.Services.Update
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Base.UnitOfWork;
    using VelbeVik.Services.Interfaces;

    public static class DbHelper
    {
        public static async Task SaveToClearedDatabaseTableNonGenericAsync(IEnumerable dbEntities, Type itemType, IUserCurrentSettings userCurrentSettings, IUnitOfWorkFactory unitOfWorkFactory)
        {
            // For the zh language setting, every readable and writable string property of each
            // entity goes through StripBreaks before saving, changing the caller's objects in
            // place.
            if (userCurrentSettings.Language == "zh")
            {
                var stringTypePropsWithSetter = itemType.GetRuntimeProperties().Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite);

                foreach (var p in stringTypePropsWithSetter)
                {
                    foreach (var entiy in dbEntities)
                    {
                        var getter = p.GetValue(entiy) as string;
                        if (!string.IsNullOrEmpty(getter)) p.SetValue(entiy, StringGuidStreamAndJsonHelper.StripBreaks(getter));
                    }
                }
            }

            using (var uow = unitOfWorkFactory.CreateForUpdateCopy())
            {
                // Needs a Repository<T> constructor that takes the unit of work; otherwise
                // Activator.CreateInstance throws.
                var repo = (IRepositoryNonGeneric)Activator.CreateInstance(typeof(Repository<>).MakeGenericType(itemType), uow);

                await uow.EnterWriteTransaction();
                // Clearing first means the table ends up holding exactly the given entities; null
                // input leaves it empty.
                await repo.ClearTable();
                if(dbEntities!= null)
                    await repo.InsertAll(dbEntities);
                
                // An exception in any earlier step skips the commit, and the using block still
                // disposes the unit of work.
                uow.Commit();
            }
        }

        public static async Task SaveToDatabaseTableNonGenericAsync(IEnumerable dbEntities, Type itemType, IUnitOfWorkFactory unitOfWorkFactory)
        {
            using (var uow = unitOfWorkFactory.CreateForUpdateCopy())
            {
                var repo = (IRepositoryNonGeneric)Activator.CreateInstance(typeof(Repository<>).MakeGenericType(itemType), uow);

                await uow.EnterWriteTransaction();
                // Rows are added without clearing first, so existing rows remain.
                await repo.InsertAll(dbEntities);

                uow.Commit();
            }
        }

        public static async Task SaveToClearedDatabaseTableAsync<T>(System.Collections.Generic.List<T> dbEntities, IUnitOfWorkFactory unitOfWorkFactory) where T : class, new()
        {
            using (var uow = unitOfWorkFactory.CreateForUpdateCopy())
            {
                var repo = new Repository<T>(uow);

                await uow.EnterWriteTransaction();
                await repo.ClearTable();
                if (dbEntities != null)
                    await repo.InsertAll(dbEntities);

                uow.Commit();
            } 
        }

        public static async Task SaveToClearedDatabaseTableNormalDbAsync<T>(System.Collections.Generic.List<T> dbEntities, IUnitOfWorkFactory unitOfWorkFactory) where T : class, new()
        {
            // Uses Create instead of CreateForUpdateCopy, so it writes through the normal unit of
            // work.
            using (var uow = unitOfWorkFactory.Create())
            {
                var repo = new Repository<T>(uow);

                await uow.EnterWriteTransaction();
                await repo.ClearTable();
                if (dbEntities != null)
                    await repo.InsertAll(dbEntities);

                uow.Commit();
            }
        }
    }
}
