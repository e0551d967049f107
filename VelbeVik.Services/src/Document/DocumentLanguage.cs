/*
 * Language choices for documents. LocalLanguage is 0, so it is also the default value of the enum.
 */
namespace VelbeVik.Services.Document
{
    public enum DocumentLanguage
    {
        LocalLanguage,
        English,
        Any,
        Portuguese,
        Spanish,
        SwissGerman,
        SwissFrench,
        SwissItalian,
        BackendLanguage,
        Chinese,
        ImperialUnites,
        PreferredOnly,
        /// <summary>
        /// All is an alias of Any (2). Default, Local, SelectedLanguage and UserLanguage are all
        /// aliases of LocalLanguage (0).
        /// </summary>
        All = Any,
        Default = LocalLanguage,
        Local = LocalLanguage,
        SelectedLanguage = LocalLanguage,
        UserLanguage = LocalLanguage
    }
}
