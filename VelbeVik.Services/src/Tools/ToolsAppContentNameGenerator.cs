/*
 * Builds a per-platform app content name by appending "_app", so "iOS" becomes "iOS_app".
 */
namespace VelbeVik.Services.Tools
{
    public static class ToolsAppContentNameGenerator
    {
        public const string AppTypeToolName = "app";

        public static string GetAppContentNameForOs(string operatingSystemName)
        {
            return $"{operatingSystemName}_{AppTypeToolName}";
        }
    }
}
