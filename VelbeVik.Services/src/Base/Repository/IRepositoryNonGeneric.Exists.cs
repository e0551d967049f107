/*
 * Adds a primary-key existence check to the non-generic repository.
 */
namespace VelbeVik.Services.Base.Repository
{
    using System.Collections;
    using System.Collections.Generic;

    public partial interface IRepositoryNonGeneric
    {
        bool Exists(object primeryKeyValue);
    }
}
