using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// Looks up translated strings in the current LanguageCode.
    /// </summary>
    public interface ILanguageTranslationsService
    {
        /// <summary>
        /// The fallBack value is optional and defaults to null.
        /// </summary>
        string Translate(string key, string fallBack = null);

        string TranslatePlural(string key, int n);

        /// <summary>
        /// Takes any number of counts for keys that contain several plural forms.
        /// </summary>
        string TranslatePlural2(string key, params int[] numbers);

        /// <summary>
        /// With no unit of work passed, the parameter defaults to null.
        /// </summary>
        Task ReloadCache(IUnitOfWork uow = null);

        string LanguageCode { get; }
    }
}
