/*
 * Reads one query value from a URI by plain text search and URL-decodes it.
 */
using System;
using System.Net;

namespace VelbeVik.Services.Utilities.Url
{
    public static class UriDecoder
    {
        public static string GetQueryParameterValue(this Uri uri, string parameterName)
        {
            // The search runs over the whole absolute URI, so the first ordinal match of the name
            // anywhere in that text is used.
            string query = uri.AbsoluteUri;
            int parameterLength = parameterName.Length + 1;
            int parameterStarPos = query.IndexOf(parameterName, StringComparison.Ordinal);
            if (parameterStarPos == -1)
            {
                return null;
            }
            parameterStarPos = parameterStarPos + parameterLength;
            var parameterTmp = query.Substring(parameterStarPos, query.Length - parameterStarPos);
            // With no later '&', IndexOf gives -1, so the difference below is -1 and the value
            // runs to the end. For "?id=5&x=1" and "id", the start lands after "id=", '&' is at
            // offset 1, and the result is "5".
            int parameterEndPos = parameterStarPos + parameterTmp.IndexOf("&", StringComparison.Ordinal);
            if (parameterEndPos - parameterStarPos == -1)
            {
                parameterEndPos = query.Length;
            }

            return WebUtility.UrlDecode(query.Substring(parameterStarPos, parameterEndPos - parameterStarPos));
        }
    }
}
