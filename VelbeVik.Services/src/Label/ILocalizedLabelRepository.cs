/*
 * Repository of LocalizedLabel records that adds lookup of one value by key, plus listing or
 * counting the labels of one language.
 */
using VelbeVik.Services.Base.Repository;
using System.Collections.Generic;

namespace VelbeVik.Services.Label
{
    public interface ILocalizedLabelRepository : IRepository<LocalizedLabel>
    {
        string GetValueByKey(string key);

        IEnumerable<LocalizedLabel> GetAllInLanguage(string language);

        int CountAllInLanguage(string language);
    }
}
