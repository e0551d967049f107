// Stand-in for the company's server: the wire formats the app reads (zipped JSON, packed document rows, sign-in tokens).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend
{
    public static class Wire
    {
        public static byte[] Utf8(string s) => Encoding.UTF8.GetBytes(s);

        public static string Hash(byte[] data) => Convert.ToHexString(SHA1.HashData(data)).ToLowerInvariant();

        /// <summary>A zip archive with one entry, as the app's DecompressContentAsync reads (it opens Entries[0]).</summary>
        public static byte[] Zip(string entryName, byte[] content) => ZipMany(new[] { (entryName, content) });

        public static byte[] ZipMany((string Name, byte[] Content)[] entries)
        {
            using var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (var e in entries)
                {
                    Add(zip, e.Name, e.Content);
                }
            }
            return ms.ToArray();
        }

        // A fixed entry time keeps the same content's zip, and so its ETag, the same from request to request.
        private static void Add(ZipArchive zip, string name, byte[] content)
        {
            var entry = zip.CreateEntry(name);
            entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
            using var s = entry.Open();
            s.Write(content, 0, content.Length);
        }

        /// <summary>JSONH level 0: a header row of keys, then one row of values per item (the app's JSONH.Unpack).</summary>
        public static string Pack(JsonArray items)
        {
            var keys = items.Count == 0 ? new string[0] : items[0].AsObject().Select(p => p.Key).ToArray();
            var rows = new JsonArray(new JsonArray(keys.Select(k => (JsonNode)k).ToArray()));
            foreach (var item in items)
            {
                rows.Add(new JsonArray(keys.Select(k => item[k]?.DeepClone()).ToArray()));
            }
            return rows.ToJsonString();
        }

        /// <summary>
        /// The token that 002's AuthToken.Deserialize reads: base64 of "{json}:{signature}", the json holding InsertDate,
        /// ExpireDate, UserId and Claims (1 = e-mail, 2 = internal user).
        /// </summary>
        public static string IssueToken(User user, byte[] key, TimeSpan life)
        {
            var now = DateTime.UtcNow;
            var json = new JsonObject
            {
                ["InsertDate"] = now,
                ["ExpireDate"] = now + life,
                ["UserId"] = user.UserId,
                ["Claims"] = new JsonObject { ["1"] = user.Email, ["2"] = user.Internal.ToString() }
            }.ToJsonString();
            return Convert.ToBase64String(Utf8(json + ":" + Sign(json, key)));
        }

        /// <summary>The user id of a token this server signed and that has not expired, else null.</summary>
        public static int? ReadToken(string token, byte[] key)
        {
            try
            {
                var str = Encoding.UTF8.GetString(Convert.FromBase64String(token));
                var i = str.LastIndexOf(':');
                var json = str.Substring(0, i);
                if (str.Substring(i + 1) != Sign(json, key))
                {
                    return null;
                }
                var node = JsonNode.Parse(json);
                return node["ExpireDate"].GetValue<DateTime>() > DateTime.UtcNow ? node["UserId"].GetValue<int>() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Sign(string json, byte[] key) => Convert.ToBase64String(HMACSHA256.HashData(key, Utf8(json)));
    }
}
