/*
 * Full-text search. FindFullText takes the text, a load-internals switch and a BusinessStream,
 * plus pinyin and training switches that default to false; FindTrainings searches trainings from
 * the text alone.
 */
using DRAVEVIO.DRASALIN.Common.Enums;
using VelbeVik.Services.Training;

namespace VelbeVik.Services.Search
{
    using BusinessStream = DRAVEVIO.DRASALIN.Common.Enums.BusinessStream;

    public interface IFullTextSearchFacade
    {
        FullTextSearchResult FindFullText(string textToSearch, bool loadInternals, BusinessStream businessStream, bool pinyinLanguage = false, bool loadTrainings = false);

        FullTextSearchResultGroup FindTrainings(string textToSearch);
    }
}
