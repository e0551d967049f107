/*
 * Static helpers with no shared state. They strip break sequences, split text into separated
 * characters, replace tags, turn a URL path into a file-name fragment, drop the dashes from GUID
 * strings in portfolios, unpack compact JSON, and read streams into byte arrays.
 */
namespace VelbeVik.Services.Update
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using VelbeVik.Services.Portfolio;
    using VelbeVik.Services.Utilities;
    using Newtonsoft.Json;

    public static class StringGuidStreamAndJsonHelper
    {
        public static string StripBreaks(string source)
        {
            // Null becomes an empty string.
            if (source == null)
                return "";

            // The verbatim string removes the literal text backslash-r-backslash-n-backslash-n,
            // not real line breaks; the second call removes the single character U+0082.
            return source.Replace(@"\r\n\n", "").Replace("\x82", "");
        }

        public static string TokenizeContent(string content, string fieldSeparator, string wordSeparator)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return string.Empty;
            }

            // The output starts with fieldSeparator and has one after every character, and each
            // space becomes wordSeparator, e.g. "ab c" with | and _ gives |a|b|_|c|.
            StringBuilder stringBuilder = new StringBuilder(fieldSeparator);
            foreach (var character in content)
            {
                if (" " == character.ToString())
                {
                    stringBuilder.Append(wordSeparator).Append(fieldSeparator);
                }
                else
                {
                    stringBuilder.Append(character).Append(fieldSeparator);
                }
            }

            return stringBuilder.ToString();
        }

        public static string StripXmlTags(string content)
        {
            // Each tag becomes a space, so words on either side stay apart; the non-greedy match
            // ends at the first >.
            return Regex.Replace(content, @"<.*?>", " ");
        }

        public static string GetPartialFileName(Uri url)
        {
            // Only the path is used, e.g. /docs/a.pdf gives partial_docs_a_pdf.
            string absolutePath = url.AbsolutePath;
            absolutePath = absolutePath.Replace('/', '_');
            absolutePath = absolutePath.Replace('\\', '_');
            absolutePath = absolutePath.Replace('?', '_');
            absolutePath = absolutePath.Replace('&', '_');
            absolutePath = absolutePath.Replace(':', '_');
            absolutePath = absolutePath.Replace('%', '_');
            absolutePath = absolutePath.Replace('.', '_');

            return "partial" + absolutePath;
        }

        public static IList<PredefinedPortfolio> RemoveDashesFromGuids(IList<PredefinedPortfolio> portfolios)
        {
            foreach (var portfolio in portfolios)
            {
                foreach (var content in portfolio.Items)
                {
                    // Cid is changed to dashless form only for content type id 258; Guid.Parse
                    // throws on an invalid value.
                    if (content.ContentTypeId == 258 && content.Cid != null)
                    {
                        content.Cid = Guid.Parse(content.Cid).ToString("N");
                    }

                    // ParentGid is changed to dashless form for every item, and null stays null.
                    content.ParentGid = content.ParentGid != null ? Guid.Parse(content.ParentGid).ToString("N") : null;
                }
            }

            // Items are changed in place, and the same list is returned.
            return portfolios;
        }

        public static List<T> UnpackPackedJson<T>(string packedJson) where T: class, new()
        {
            // The packed list of lists goes through JSONH.unpack, is serialized again, and is then
            // read back as List<T>.
            packedJson = JsonConvert.SerializeObject(JSONH.unpack(JsonConvert.DeserializeObject<List<List<object>>>(packedJson)));
            return JsonConvert.DeserializeObject<List<T>>(packedJson);
        }

        public static async Task<byte[]> StreamToArrayAsync(System.IO.Stream s)
        {
            // A MemoryStream is copied whole by ToArray regardless of its position; other streams
            // are copied from their current position.
            if (s is MemoryStream)
                return ((MemoryStream)s).ToArray();

            using (var ms = new MemoryStream())
            {
                await s.CopyToAsync(ms);
                return ms.ToArray();
            }
        }
    }
}
