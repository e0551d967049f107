/*
 * Immutable pair of a search filter type and its value, set once through the constructor.
 */
namespace VelbeVik.SubViews.DocumentationSection
{
    public class ExecuteSearchArgs
    {
        public ExecuteSearchArgs(SearchFilterType type, object value)
        {
            SearchFilterType = type;
            Value = value;
        }

        public SearchFilterType SearchFilterType { get; }
        public object Value { get; }
    }
}
