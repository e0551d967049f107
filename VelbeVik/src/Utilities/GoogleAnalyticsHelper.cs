/*
 * Reads a named public property by reflection. A null object or unknown name gives an empty
 * string, and a non-string value gives null.
 */
namespace VelbeVik.Utilities
{
    public static class GoogleAnalyticsHelper
    {
        public static string GetPropertyValue(this object objectToCheck, string propertyName)
        {
            var propertyInfo = objectToCheck?.GetType().GetProperty(propertyName);

            if (propertyInfo == null)
            {
                return string.Empty;
            }

            return propertyInfo.GetValue(objectToCheck, null) as string;
        }
    }
}
