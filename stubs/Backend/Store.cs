// Stand-in for the company's server: the content it reads from data/ at start, and what clients post, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
    public class User
    {
        public int UserId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public bool Internal { get; set; }
    }

    public class Store
    {
        public readonly string Dir;
        public readonly JsonObject Version;
        public readonly Dictionary<string, JsonArray> Tables = new Dictionary<string, JsonArray>(StringComparer.OrdinalIgnoreCase);
        public readonly JsonArray Documents, News, Images, SubProducts, AhEvents, EFinderParts;
        public readonly List<User> Users;
        public readonly byte[] TokenKey;

        // What clients post, answered from below; one lock guards all of it.
        public readonly object Lock = new object();
        public readonly Dictionary<string, List<JsonNode>> Posted = new Dictionary<string, List<JsonNode>>();
        public readonly Dictionary<string, JsonObject> AppInstances = new Dictionary<string, JsonObject>();
        public readonly Dictionary<int, List<JsonObject>> Portfolios = new Dictionary<int, List<JsonObject>>();
        public readonly Dictionary<string, HashSet<string>> TrainingRegistrations = new Dictionary<string, HashSet<string>>();

        public Store(string dir, string tokenKey)
        {
            Dir = dir;
            Version = Read("version.json").AsObject();
            foreach (var file in Directory.GetFiles(Path.Combine(dir, "tables"), "*.json"))
            {
                Tables[Path.GetFileNameWithoutExtension(file)] = JsonNode.Parse(File.ReadAllText(file)).AsArray();
            }
            // The product screens' branches of the navigation tree (navigation-products.json) join the navigation table.
            foreach (var row in Read("navigation-products.json").AsArray())
            {
                Tables["navigation2"].Add(row.DeepClone());
            }
            Documents = Read("documents.json").AsArray();
            foreach (var doc in Documents)
            {
                doc["S"] = new FileInfo(FilePath((string)doc["Ur"])).Length;
            }
            News = Read("news.json").AsArray();
            Images = Read("images.json").AsArray();
            SubProducts = Read("subproducts.json").AsArray();
            AhEvents = Read("ahevents.json").AsArray();
            EFinderParts = Read("efinder.json").AsArray();
            Users = JsonSerializer.Deserialize<List<User>>(File.ReadAllText(Path.Combine(dir, "users.json")));
            TokenKey = Wire.Utf8(tokenKey);
        }

        private JsonNode Read(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, name)));

        public string FilePath(string name) => Path.Combine(Dir, "files", Path.GetFileName(name));

        public byte[] TableBytes(string table) => Wire.Utf8(Tables[table].ToJsonString());

        public void Keep(string kind, JsonNode item)
        {
            lock (Lock)
            {
                if (!Posted.TryGetValue(kind, out var list))
                {
                    Posted[kind] = list = new List<JsonNode>();
                }
                list.Add(item);
            }
        }

        public JsonArray Kept(string kind)
        {
            lock (Lock)
            {
                return new JsonArray((Posted.TryGetValue(kind, out var list) ? list : new List<JsonNode>()).Select(n => n?.DeepClone()).ToArray());
            }
        }

        /// <summary>A known user must give the password in users.json; any other name signs in as a new external user.</summary>
        public User SignIn(string username, string password)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                return null;
            }
            lock (Lock)
            {
                var user = Users.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                {
                    user = new User { UserId = Users.Max(u => u.UserId) + 1, Username = username, FullName = username, Email = username.Contains('@') ? username : username + "@users.invalid" };
                    Users.Add(user);
                }
                else if (user.Password != password)
                {
                    return null;
                }
                return user;
            }
        }

        public User UserById(int? id)
        {
            lock (Lock)
            {
                return Users.FirstOrDefault(u => u.UserId == id);
            }
        }

        public JsonArray UserPortfolios(int userId)
        {
            lock (Lock)
            {
                return new JsonArray((Portfolios.TryGetValue(userId, out var list) ? list : new List<JsonObject>()).Select(p => p.DeepClone()).ToArray());
            }
        }

        /// <summary>The hash of a user's portfolios that version/compare reports, null when the user has none.</summary>
        public string PortfolioHash(int? userId)
        {
            if (userId == null)
            {
                return null;
            }
            var list = UserPortfolios(userId.Value);
            return list.Count == 0 ? null : Wire.Hash(Wire.Utf8(list.ToJsonString()));
        }
    }
}
