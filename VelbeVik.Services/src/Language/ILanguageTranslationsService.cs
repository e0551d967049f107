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
        /// Fills an already translated pattern with any number of counts, for texts that contain several plural forms.
        /// </summary>
        string FormatPlural(string pattern, params int[] numbers);

        /// <summary>
        /// With no unit of work passed, the parameter defaults to null.
        /// </summary>
        Task ReloadCache(IUnitOfWork uow = null);

        string LanguageCode { get; }
    }
}
