/*
 * Static string, stream and JSON helpers used by the update code: text clean-up and tokenizing,
 * file names for partial downloads, GUID reformatting for portfolios, JSONH unpacking and
 * stream-to-array copying.
 */
using VelbeVik.Services.Portfolio;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelbeVik.Services.Utilities;
using Newtonsoft.Json;

namespace VelbeVik.Services.Update.Helpers
{
    public static class StringGuidStreamAndJsonHelper
    {
        static public string StripBreaks(string source)
        {
            // Null becomes an empty string. The first Replace removes the literal text
            // backslash-r-backslash-n-backslash-n rather than real line breaks, and the second
            // removes the character U+0082.
            if (source == null)
                return "";
            return source.Replace("\\r\\n\\n", "").Replace("\u0082", "");
        }
        /// <summary>
        ///     Tokenizes the content.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="fieldSeparator">The field separator.</param>
        /// <param name="wordSeparator">The word separator.</param>
        public static string TokenizeContent(string content, string fieldSeparator, string wordSeparator)
        {
            // Null, empty or whitespace-only input gives an empty string. Otherwise each character
            // is followed by fieldSeparator and each space becomes wordSeparator. For example, "ab
            // c" with "|" and "_" gives "|a|b|_|c|".
            if (string.IsNullOrWhiteSpace(content))
            {
                return string.Empty;
            }

            StringBuilder tokenizedContent = new StringBuilder(fieldSeparator);
            foreach (char character in content)
            {
                if (character == ' ')
                {
                    tokenizedContent.Append(wordSeparator).Append(fieldSeparator);
                    continue;
                }

                tokenizedContent.Append(character).Append(fieldSeparator);
            }

            return tokenizedContent.ToString();
        }

        /// <summary>
        ///     Strips the XML tags.
        /// </summary>
        /// <param name="content">The content.</param>
        public static string StripXmlTags(string content)
        {
            // The lazy pattern replaces each tag with a space, so "<b>Hi</b>" becomes " Hi ". A
            // null content makes Regex.Replace throw ArgumentNullException.
            return Regex.Replace(content, @"<.*?>", " ");
        }

        public static string GetPartialFileName(Uri url)
        {
            // AbsolutePath leaves out the host and query, so URLs that differ only in those
            // produce the same name.
            var fileName = url.AbsolutePath;
            fileName = fileName.Replace('/', '_');
            fileName = fileName.Replace('\\', '_');
            fileName = fileName.Replace('?', '_');
            fileName = fileName.Replace('&', '_');
            fileName = fileName.Replace(':', '_');
            fileName = fileName.Replace('%', '_');
            fileName = fileName.Replace('.', '_');

            return $"partial{fileName}";
        }

        public static IList<PredefinedPortfolio> RemoveDashesFromGuids(IList<PredefinedPortfolio> portfolios)
        {
            foreach (PredefinedPortfolio item in portfolios)
            {
                foreach (PredefinedPortfolioContent content in item.Items)
                {
                    if (content.ContentTypeId == (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.Folder)
                    {
                        // Only Folder entries have their Cid reformatted. The "N" format gives 32
                        // hex digits without dashes, and a non-GUID string makes Guid.Parse throw
                        // FormatException.
                        content.Cid = content.Cid != null ? Guid.Parse(content.Cid).ToString("N") : null;
                    }

                    // ParentGid is reformatted for every entry. The list is changed in place and
                    // the same instance is returned.
                    content.ParentGid = content.ParentGid != null ? Guid.Parse(content.ParentGid).ToString("N") : null;
                }
            }

            return portfolios;
        }

        public static List<T> UnpackPackedJson<T>(string packedJson) where  T : class, new()
        {
            // Packed JSON is parsed as a list of rows and expanded by JSONH.Unpack. The result is
            // serialized back to a JSON string so Json.NET can bind it to List<T>.
            var deserializedData = JSONH.Unpack(JsonConvert.DeserializeObject<List<List<object>>>(packedJson));
            packedJson = JsonConvert.SerializeObject(deserializedData);
            List<T> dataItems = JsonConvert.DeserializeObject<List<T>>(packedJson);
            return dataItems;
        }

        public static async Task<byte[]> StreamToArrayAsync(Stream s)
        {
            // A MemoryStream returns its full contents whatever its Position is. Other streams are
            // copied from their current position to the end.
            if(s is MemoryStream memStream)
            {
                return memStream.ToArray();
            }
            using (MemoryStream ms = new MemoryStream())
            {
                await s.CopyToAsync(ms);
                return ms.ToArray();
            }
        }
    }
}
