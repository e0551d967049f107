/*
 * Holds brace-delimited placeholder tokens, such as "{country}" and "{version}", for use in URL
 * strings. Because each is const, its value is compiled into every caller, so changing one
 * requires rebuilding those callers.
 */
namespace VelbeVik.Services.Utilities.Url
{
    public static class UrlPatterns
    {
        public const string COUNTRY_PLACEHOLDER = "{country}";
        public const string LANGUAGE_PLACEHOLDER = "{language}";
        public const string VERSION_PLACEHOLDER = "{version}";
        public const string SNAPSHOT_VERSION_PLACEHOLDER = "{snapshotVersion}";
        public const string LABELS_VERSION_PLACEHOLDER = "{labelsVersion}";
        public const string BUSINESS_STREAM = "{businessStream}";
    }
}
