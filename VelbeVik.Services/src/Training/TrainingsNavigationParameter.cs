/*
 * Immutable pair of search text and document language, set once in the constructor and carried
 * together as one value.
 */
using VelbeVik.Services.Document;

namespace VelbeVik.Services.Training
{
    public class TrainingsNavigationParameter
    {
        public TrainingsNavigationParameter(string textToSearch, DocumentLanguage documentLanguage)
        {
            SearchText = textToSearch;
            DocumentLanguage = documentLanguage;
        }

        public string SearchText { get; }

        public DocumentLanguage DocumentLanguage { get; }
    }
}
