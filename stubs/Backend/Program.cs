// Stand-in for the company's server that the app talks to: answers the endpoints that 005's UrlGenerator builds, from
// the files under data/ (read at start) and from what clients post (kept in memory). Bound to 127.0.0.1; the port
// comes from the "Port" setting (default 5080: --Port 5090, environment Port=5090) or from --urls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Backend
{
    /// <summary>
    /// All routes share the one Store built in Main; the handlers that change its Portfolios,
    /// AppInstances or TrainingRegistrations do so under store.Lock.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Set in Main before any route is mapped, because Content and Posts read it while mapping
        /// and not only per request.
        /// </summary>
        static Store store;

        public static void Main(string[] args)
        {
            // Command-line arguments become configuration here, which is how --Port and --urls
            // reach the checks below.
            var builder = WebApplication.CreateBuilder(args);
            // Only when no urls are configured does the server bind to the loopback address.
            // Addresses given with --urls are used as they are.
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:" + (builder.Configuration["Port"] ?? "5080"));
            }
            // Warning keeps the per-request information logs of ASP.NET Core off the console.
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            // This must come before Content and Posts, which read the store at mapping time: the
            // news zips and the JiraConfiguration row. With no DataDir setting, the data folder
            // beside the built assembly is used.
            store = new Store(builder.Configuration["DataDir"] ?? Path.Combine(AppContext.BaseDirectory, "data"),
                builder.Configuration["TokenKey"] ?? "backend-stand-in");
            // Endpoint routing ranks templates by their literal segments and constraints, not by
            // the order of these calls. For example, partner/cities/{cc}/{cid} beats
            // partner/{cc}/{cid}/{city} for the literal "cities".
            Content(app);
            Documents(app);
            Accounts(app);
            Posts(app);
            Products(app);
            // Runs once Kestrel is listening, so app.Urls holds the addresses actually bound.
            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("Backend stand-in listening on " + string.Join(", ", app.Urls)));
            app.Run();
        }

        #region helpers

        /// <summary>
        /// A HEAD request reaches the same handler and gets the same headers, ETag included.
        /// </summary>
        static void Get(WebApplication app, string pattern, Delegate handler) => app.MapMethods(pattern, new[] { "GET", "HEAD" }, handler);

        /// <summary>
        /// The ETag is the quoted hash of the exact bytes sent, so the same content always gives
        /// the same ETag. Every request still gets the full body.
        /// </summary>
        static IResult Bytes(HttpContext ctx, byte[] data, string type)
        {
            ctx.Response.Headers.ETag = "\"" + Wire.Hash(data) + "\"";
            return Results.Bytes(data, type);
        }

        /// <summary>
        /// A null node is written as the JSON literal null with status 200. This is what
        /// platformversion/backend returns when Version has no BackendVersion.
        /// </summary>
        static IResult Json(HttpContext ctx, JsonNode node) => Bytes(ctx, Wire.Utf8(node?.ToJsonString() ?? "null"), "application/json");

        /// <summary>
        /// The JSON becomes the single entry data.json of a zip, so the ETag is the hash of the
        /// zip, not of the JSON.
        /// </summary>
        static IResult Zipped(HttpContext ctx, byte[] json) => Bytes(ctx, Wire.Zip("data.json", json), "application/zip");

        /// <summary>
        /// The redirect is built from the request's own scheme and host, so it points back to this
        /// server's files/ route under the address the client used, with the document's Ur as the
        /// file name.
        /// </summary>
        static IResult ToFile(HttpContext ctx, JsonNode doc) => Results.Redirect($"{ctx.Request.Scheme}://{ctx.Request.Host}/files/{(string)doc["Ur"]}");

        /// <summary>
        /// The country is the text before the first hyphen and the language everything after it:
        /// "ch-fr" gives ("ch", "fr"). With no hyphen, IndexOf gives -1, so "en" gives ("en",
        /// "en").
        /// </summary>
        static (string Country, string Language) CountryAndLanguage(string s) => (s.Split('-')[0], s.Substring(s.IndexOf('-') + 1));

        /// <summary>The user of the token in the Authorization header ("basic TOKEN"), null when absent or invalid.</summary>
        static User Caller(HttpRequest r)
        {
            var auth = r.Headers.Authorization.ToString();
            // The scheme word is not checked. Whatever follows the first space is read as the
            // token, and a header with no space is read whole as the token.
            return auth.Length == 0 ? null : store.UserById(Wire.ReadToken(auth.Substring(auth.IndexOf(' ') + 1), store.TokenKey));
        }

        /// <summary>The posted body as JSON: a form becomes an object of its fields; an empty body is null.</summary>
        static async Task<JsonNode> Body(HttpRequest r)
        {
            // Form fields, urlencoded or multipart, become string properties. A field sent several
            // times gives its values joined by commas, as StringValues.ToString does.
            if (r.HasFormContentType)
            {
                var form = await r.ReadFormAsync();
                var o = new JsonObject();
                foreach (var f in form)
                {
                    o[f.Key] = f.Value.ToString();
                }
                return o;
            }
            var text = await new StreamReader(r.Body).ReadToEndAsync();
            // A body that is not valid JSON makes JsonNode.Parse throw, so the request fails
            // rather than returning null.
            return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
        }

        /// <summary>
        /// Hyphens and case are ignored, so "AB-12" matches "ab12" and a Guid in "N" form matches
        /// its "D" form. A portfolio without a Gid matches a null gid.
        /// </summary>
        static bool SameGid(JsonNode portfolio, string gid) => string.Equals(((string)portfolio["Gid"])?.Replace("-", ""), gid?.Replace("-", ""), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Lets a handler accept a single object, an array of them, or nothing. An array gives its
        /// items, null gives none, and any other node is one item.
        /// </summary>
        static IEnumerable<JsonNode> Each(JsonNode node) => node is JsonArray a ? a : node == null ? new JsonNode[0] : new[] { node };

        #endregion

        /// <summary>Versions, the content tables, news and images: what the first-run and later updates download.</summary>
        static void Content(WebApplication app)
        {
            // Table templates of DatabaseInitializer.InsertDefaultTableSettings; countries and languages get "/true".
            foreach (var (pattern, table) in new[]
            {
                ("{v}/config3/{bs}", "config3"), ("{v}/navigation2/{cl}", "navigation2"), ("{v}/events/{ll}", "events"),
                ("manage/predefinedportfolio4/{cl}/{bs}", "predefinedportfolio4"), ("{v}/tools2/{cl}/{bs}", "tools2"),
                ("{v}/countries", "countries"), ("{v}/countries/true", "countries"), ("countries", "countries"),
                ("{v}/languages", "languages"), ("{v}/languages/true", "languages"), ("languages", "languages"),
                ("{v}/documents_mapping/{cl}", "documents_mapping"), ("{v}/industries_mapping", "industries_mapping"),
                ("{v}/iaservices_mapping", "iaservices_mapping"), ("{v}/relationships_mapping", "relationships_mapping"),
                ("{v}/productComments/{cl}", "productComments"), ("{v}/caseStudy/{cl}", "caseStudy"), ("{v}/webinar/{cl}", "webinar"),
                ("{v}/productPrices/{cl}", "productPrices"), ("{v}/dashboardUrlTile/{cl}/{bs}", "dashboardUrlTile"), ("{v}/svgIcon", "svgIcon")
            })
            {
                // The app's server and CDN lists (config3 ServerSourceList, CdnSourceList) name this server as it is reached.
                Get(app, pattern, (HttpContext ctx) => Bytes(ctx, table != "config3" ? store.TableBytes(table)
                    : Wire.Utf8(Encoding.UTF8.GetString(store.TableBytes(table)).Replace("{server}", $"{ctx.Request.Scheme}://{ctx.Request.Host}/")), "application/json"));
            }
            // These tables are sent zipped, as a data.json entry, instead of as plain JSON.
            foreach (var (pattern, table) in new[]
            {
                ("{v}/content5/{cl}", "content5"), ("{v}/trainings/{cl}", "trainings"), ("{v}/trainings/mapping/{cl}", "trainings_mapping"),
                ("partner/{v}/{cl}", "partner")
            })
            {
                // The lambda captures this iteration's table, since C# gives each foreach
                // iteration a fresh variable. Each route therefore serves its own table.
                Get(app, pattern, (HttpContext ctx) => Zipped(ctx, store.TableBytes(table)));
            }
            // Labels of the asked language; the English one for each key that it lacks.
            Get(app, "{v}/{lv}/labels2/{cl}", (HttpContext ctx, string cl) =>
            {
                // The language comes from the cl segment: "de-de" reads the "de" rows and the "en"
                // rows.
                var language = CountryAndLanguage(cl).Language;
                // Within each Key group, the asked language sorts first, so its row wins and
                // English fills in the gaps. Keys present only in other languages are dropped. The
                // clone keeps the stored table unchanged.
                var labels = store.Tables["labels2"].Where(l => (string)l["Language"] == language || (string)l["Language"] == "en")
                    .GroupBy(l => (string)l["Key"]).Select(g => g.OrderBy(l => (string)l["Language"] == language ? 0 : 1).First().DeepClone());
                // Every row is relabelled with the asked language, so an English fallback appears
                // to the client as a "de" label.
                return Json(ctx, new JsonArray(labels.Select(l => { l["Language"] = language; return l; }).ToArray()));
            });

            app.MapPost("version/compare", async (HttpContext ctx) =>
            {
                var q = await Body(ctx.Request);
                var v = store.Version;
                // The server's version number. A client whose clientVersion equals it is up to
                // date; a missing or different clientVersion counts as behind.
                int id = (int)v["Id"];
                // Null when the body has no userId. It is handed to PortfolioHash as it is.
                int? userId = (int?)q?["userId"];
                // A client behind the current version is told that every table changed (UrlSpecificJob matches each
                // fragment against its table URLs).
                var changes = (int?)q?["clientVersion"] == id ? new JsonArray()
                    : new JsonArray(store.Tables.Keys.Select(k => (JsonNode)("/" + k)).ToArray());
                // Nodes taken from store.Version, and the changes array used twice, are cloned,
                // because a System.Text.Json node can belong to only one parent and adding it to a
                // second one throws.
                return Json(ctx, new JsonObject
                {
                    ["Id"] = id, ["VersionTypeId"] = 1, ["Date"] = v["Date"]?.DeepClone(),
                    ["PortfolioHash"] = store.PortfolioHash(userId),
                    ["PredefinedPortfolioEtag"] = Wire.Hash(store.TableBytes("predefinedportfolio4")),
                    ["ClientVersionId"] = (int?)q?["clientVersion"], ["ChangesForClient"] = changes.DeepClone(), ["ChangesForClientUrls"] = changes,
                    ["DocumentSnapshotVersion"] = v["DocumentSnapshotVersion"]?.DeepClone(), ["LabelsVersion"] = v["LabelsVersion"]?.DeepClone(),
                    ["ContentLength"] = new JsonArray()
                });
            });
            Get(app, "platformversion/backend", (HttpContext ctx) => Json(ctx, store.Version["BackendVersion"]?.DeepClone()));
            // countryCode comes from the query string. E-finder counts as enabled for a country
            // exactly when some e-finder part carries that country code.
            Get(app, "efinder/EfinderConfig", (HttpContext ctx, string countryCode) => Json(ctx, new JsonObject
            {
                ["CountryCode"] = countryCode, ["IsEnabled"] = store.EFinderParts.Any(p => (string)p["CountryCode"] == countryCode)
            }));

            // News: the list the client compares with its own (ETag, size), then the package of zipped items.
            var news = store.News.Select(n => (Id: (string)n["NewsId"], Zip: Wire.Zip("news.json", Wire.Utf8(n.ToJsonString())))).ToList();
            // The full news objects, cloned from the store. The route's version and language
            // segments are ignored.
            Get(app, "{v}/{lc}/news2", (HttpContext ctx) => Json(ctx, store.News.DeepClone()));
            // ETag and size describe the same zips that rest/news2 sends, built once at mapping
            // time, so a client can tell which items it already holds. A non-numeric {v} gives
            // SubVersionId 0.
            Get(app, "rest/list/{v}/news2/{lc}/{bs}", (HttpContext ctx, string v) => Json(ctx, new JsonArray(news.Select(n => (JsonNode)new JsonObject
            {
                ["SubVersionId"] = int.TryParse(v, out var sv) ? sv : 0, ["NewsId"] = n.Id, ["ETag"] = Wire.Hash(n.Zip), ["CompressedNewsSize"] = n.Zip.Length
            }).ToArray())));
            // Every item's zip as a Base64 string, in the same order as the list route. The
            // route's segments are ignored.
            Get(app, "rest/news2/{v}/{cl}/{bs}", (HttpContext ctx) => Json(ctx, new JsonArray(news.Select(n => (JsonNode)Convert.ToBase64String(n.Zip)).ToArray())));

            // Images: the list (ImageUpdateData), one image, or all of them in one zip whose entries are named by ConnectImageId.
            byte[] Image(JsonNode i) => File.ReadAllBytes(store.FilePath((string)i["File"]));
            // Reads each image file from disk on every request, to hash it and give its size.
            IResult ImageList(HttpContext ctx, string v) => Json(ctx, new JsonArray(store.Images.Select(i => (Id: (string)i["ConnectImageId"], Data: Image(i))).Select(i => (JsonNode)new JsonObject
            {
                ["ConnectImageId"] = i.Id, ["ETag"] = Wire.Hash(i.Data), ["SubVersionId"] = int.TryParse(v, out var sv) ? sv : 0, ["ImageSize"] = i.Data.Length
            }).ToArray()));
            // The same handler serves the list with or without the trailing segment.
            Get(app, "rest/list/{v}/image/{lc}", ImageList);
            Get(app, "rest/list/{v}/image/{lc}/{q}", ImageList);
            // Looks up the image by id only, ignoring {sub} and {q}. It is always sent as
            // image/png, whatever the file's extension.
            Get(app, "rest/image/item/{sub}/{id}/{q}", (HttpContext ctx, string id) =>
            {
                var image = store.Images.FirstOrDefault(i => (string)i["ConnectImageId"] == id);
                return image == null ? Results.NotFound() : Bytes(ctx, Image(image), "image/png");
            });
            // Each zip entry is the image id plus its file's extension: an image with id "img7"
            // and file "logo.png" becomes "img7.png".
            Get(app, "{v}/offlinedata2/{cl}/{q}", (HttpContext ctx) => Bytes(ctx,
                Wire.ZipMany(store.Images.Select(i => ((string)i["ConnectImageId"] + Path.GetExtension((string)i["File"]), Image(i))).ToArray()), "application/zip"));

            Get(app, "{v}/ProductPricesFile/{cl}", (HttpContext ctx) =>
            {
                // Semicolon-separated with a header row. Each field is written through the node's
                // ToString, and a missing field leaves its column empty.
                var csv = new StringBuilder("ProductId;Description;ProductGroup;Price\n");
                foreach (var p in store.Tables["productPrices"])
                {
                    csv.Append($"{p["ProductId"]};{p["Description"]};{p["ProductGroup"]};{p["Price"]}\n");
                }
                return Bytes(ctx, Wire.Utf8(csv.ToString()), "text/csv");
            });
        }

        /// <summary>Document metadata (the snapshot and its changes) and the documents themselves, through the library address.</summary>
        static void Documents(WebApplication app)
        {
            // Read from Version on every request rather than once at mapping time.
            int Snapshot() => (int)store.Version["DocumentSnapshotVersion"];
            // The whole document list as one snapshot numbered by DocumentSnapshotVersion, with no
            // removals. The route's {snap} and {cl} are ignored.
            Get(app, "documents3/{snap}/{cl}", (HttpContext ctx) => Zipped(ctx, Wire.Utf8(new JsonObject
            {
                ["UId"] = Snapshot(), ["Data"] = Wire.Pack(store.Documents), ["RemovedDocuments"] = new JsonArray()
            }.ToJsonString())));
            // Reports the same snapshot number, so a client that holds the snapshot has nothing
            // more to fetch.
            Get(app, "document_nc_changes_get_params_for_cache/{ll}/{uid}", (HttpContext ctx) => Json(ctx, new JsonObject { ["CurrentUpdateIdForCache"] = Snapshot() }));
            // The snapshot is the only state of the documents here, so the changes after it are none: an empty entry.
            Get(app, "cached_document_changes/{n}/{cl}/{uid}", (HttpContext ctx) => Zipped(ctx, new byte[0]));

            // The documents whose revision on the server differs from the one the client holds.
            app.MapPost("document_updates", async (HttpContext ctx) =>
            {
                // The documents the client holds: one object, an array, or none when the body or
                // its Documents field is missing.
                var held = Each((await Body(ctx.Request))?["Documents"]).ToList();
                // Only documents the client already holds can be reported. For example, held
                // {DocumentId 101, Revision "3"} against stored DId 101 with ArId "4" is reported,
                // while Revision "4" is not. Documents the client lacks are never listed.
                var changed = store.Documents.Where(d => held.Any(h => (int)h["DocumentId"] == (int)d["DId"] && (string)h["Revision"] != (string)d["ArId"]));
                return Json(ctx, new JsonObject
                {
                    ["ChangedDocuments"] = new JsonArray(changed.Select(d => (JsonNode)new JsonObject
                    {
                        // The document id also serves as the content id. The store's nodes are
                        // cloned so the stored documents keep their parents.
                        ["DocumentContentId"] = d["DId"].DeepClone(), ["DocumentId"] = d["DId"].DeepClone(), ["ChangedDate"] = d["Cd"].DeepClone(),
                        ["Size"] = d["S"].DeepClone(), ["Revision"] = d["ArId"].DeepClone()
                    }).ToArray())
                });
            });

            // ParseQueryString drops a leading "?", so the raw request query can be passed in. The
            // part id narrows the match only when given, and with no DocumentID only a document
            // lacking AId can match.
            JsonNode Doc(string query)
            {
                var q = HttpUtility.ParseQueryString(query ?? "");
                return store.Documents.FirstOrDefault(d => (string)d["AId"] == q["DocumentID"] && (q["DocumentPartId"] == null || (string)d["AdpId"] == q["DocumentPartId"]));
            }
            // Library address: LaunchDirect redirects to the file, Thumbnail gives the document's picture, the PNG of data/files
            // named as its file (doc-101.pdf: doc-101.png); a document without one has none.
            Get(app, "library", (HttpContext ctx) =>
            {
                // QueryString.Value includes the leading "?", which Doc accepts.
                var doc = Doc(ctx.Request.QueryString.Value);
                if (doc == null)
                {
                    return Results.NotFound();
                }
                var picture = store.FilePath(Path.ChangeExtension((string)doc["Ur"], ".png"));
                // Any Action other than an exact "Thumbnail", including none at all, redirects to
                // the file.
                return ctx.Request.Query["Action"] != "Thumbnail" ? ToFile(ctx, doc)
                    : File.Exists(picture) ? Bytes(ctx, File.ReadAllBytes(picture), "image/png") : Results.NotFound();
            });
            // Signing: the unsigned library address comes in a header; internal documents need an internal user.
            Get(app, "documents/getSignedUrl", (HttpContext ctx) =>
            {
                // Only the part from the first "?" on is used, so the path of the unsigned address
                // does not matter. An address with no "?" finds no document.
                var unsigned = ctx.Request.Headers["UnsignedUrl"].ToString();
                var doc = Doc(unsigned.Contains('?') ? unsigned.Substring(unsigned.IndexOf('?')) : null);
                if (doc == null)
                {
                    return Results.NotFound();
                }
                // An internal document needs a caller whose user is marked Internal. Anonymous
                // callers and unknown tokens get 403 as well.
                if ((bool)doc["I"] && Caller(ctx.Request)?.Internal != true)
                {
                    return Results.StatusCode(403);
                }
                // The answer is the same redirect to files/{Ur} that the library address gives;
                // nothing is added to the URL.
                return ToFile(ctx, doc);
            });
            // {name} is one route segment, so it cannot contain a slash.
            Get(app, "files/{name}", (HttpContext ctx, string name) =>
            {
                var path = store.FilePath(name);
                if (!File.Exists(path))
                {
                    return Results.NotFound();
                }
                // Only a lower-case ".pdf" counts as PDF; every other file, including ".PDF", is
                // labelled image/png.
                var type = Path.GetExtension(path) == ".pdf" ? "application/pdf" : "image/png";
                ctx.Response.Headers.ContentDisposition = "attachment; filename=" + Path.GetFileName(path);
                return Bytes(ctx, File.ReadAllBytes(path), type);
            });
        }

        /// <summary>Sign-in (a plain stand-in: any name signs in; users.json names the known ones and their passwords) and the user's profile.</summary>
        static void Accounts(WebApplication app)
        {
            // Every token issued below, at login, refresh or browser sign-in, gets twelve hours of
            // life.
            var life = TimeSpan.FromHours(12);
            // Username and FullUsername both carry the user's full name.
            JsonObject Login(User u) => new JsonObject
            {
                ["Username"] = u.FullName, ["FullUsername"] = u.FullName, ["ClientAuthenticationToken"] = Wire.IssueToken(u, store.TokenKey, life), ["UserId"] = u.UserId
            };
            app.MapPost("login", async (HttpContext ctx) =>
            {
                var q = await Body(ctx.Request);
                // Username and password may come as JSON fields or form fields, since Body turns a
                // form into an object.
                var user = store.SignIn((string)q?["username"], (string)q?["password"]);
                // When SignIn returns null the answer is 401 with no body.
                return user == null ? Results.Unauthorized() : Json(ctx, Login(user));
            });
            // An invalid or missing token still gets 200, with Success false and a null token. A
            // valid one gets a new token with a fresh twelve hours.
            Get(app, "login/refresh_token", (HttpContext ctx) =>
            {
                var user = Caller(ctx.Request);
                return Json(ctx, new JsonObject
                {
                    ["Success"] = user != null, ["ClientAuthenticationToken"] = user == null ? null : Wire.IssueToken(user, store.TokenKey, life)
                });
            });
            // The browser sign-in: a form, then a redirect to the app's address with token, userid, username and email.
            IResult Form(string redirect) => Results.Content("<html><body><form method=\"post\" action=\"/login_sts/confirm\">"
                + $"<input type=\"hidden\" name=\"redirect\" value=\"{HttpUtility.HtmlAttributeEncode(redirect)}\"/>"
                + "<input name=\"username\"/><input name=\"password\" type=\"password\"/><button>Sign in</button></form></body></html>", "text/html");
            // The redirect, the app's scheme, comes as the last path segment and is carried in the
            // form's hidden field.
            Get(app, "login_sts/start/{rt}/{mv}/{redirect}", (string redirect) => Form(redirect));
            Get(app, "login_sts/start/{rt}/{mv}", () => Form(""));
            // The GET of the confirm address only answers "OK"; sign-in happens in the POST below.
            Get(app, "login_sts/confirm", () => Results.Text("OK"));
            app.MapPost("login_sts/confirm", async (HttpContext ctx) =>
            {
                var q = await Body(ctx.Request);
                var user = store.SignIn((string)q?["username"], (string)q?["password"]);
                if (user == null)
                {
                    // A failed sign-in shows the form again and keeps the redirect.
                    return Form((string)q?["redirect"] ?? "");
                }
                var r = (string)q?["redirect"];
                var target = (string.IsNullOrEmpty(r) ? "/login_sts/done" : r + "://login") + "?token=" + Uri.EscapeDataString(Wire.IssueToken(user, store.TokenKey, life))
                    + "&userid=" + user.UserId + "&username=" + Uri.EscapeDataString(user.FullName) + "&email=" + Uri.EscapeDataString(user.Email);
                return Results.Redirect(target);
            });
            Get(app, "login_sts/done", () => Results.Text("Signed in"));
            // The route's segments are ignored; the page only reports the sign-out.
            Get(app, "login_sts/logout/{rt}/{mv}/{redirect}", () => Results.Content("<html><body>Signed out</body></html>", "text/html"));

            // The app instance and profile: kept per user (signed in) or per device; the newer profile wins.
            app.MapPost("notifications/register", async (HttpContext ctx) =>
            {
                // A missing body becomes an empty object, so it is stored under the key "device:".
                var q = (await Body(ctx.Request))?.AsObject() ?? new JsonObject();
                // A profile with a UserId is kept per user: "user:7". Otherwise it is kept per
                // DeviceId, and an absent DeviceId adds nothing, giving "device:".
                var key = q["UserId"] != null ? "user:" + q["UserId"] : "device:" + q["DeviceId"];
                lock (store.Lock)
                {
                    // A missing or unreadable date is replaced by the current UTC time in sortable
                    // "s" form, both in the profile and in the comparison.
                    if (!DateTime.TryParse((string)q["UserProfileLastModifiedDate"], out var modified))
                    {
                        q["UserProfileLastModifiedDate"] = (modified = DateTime.UtcNow).ToString("s");
                    }
                    // The posted profile replaces the kept one when none is kept or when its date
                    // is the same or later. On a tie the posted one wins.
                    if (!store.AppInstances.TryGetValue(key, out var kept) || DateTime.Parse((string)kept["UserProfileLastModifiedDate"]) <= modified)
                    {
                        store.AppInstances[key] = kept = q;
                    }
                    else
                    {
                        // An older profile: only the device's own fields are taken.
                        foreach (var field in new[] { "DeviceId", "AppVersion", "CountryCode", "LanguageCode", "PushToken", "NotificationProvider", "AllowsNotifications", "ReceivesInternalNotifications" }.Where(q.ContainsKey))
                        {
                            // Only the device fields the post actually contains are copied, and
                            // the kept profile's date stays as it was.
                            kept[field] = q[field]?.DeepClone();
                        }
                    }
                    // The answer is the profile now kept, whether or not the post replaced it.
                    return Json(ctx, kept.DeepClone());
                }
            });
            // Looks only under the "user:" key, so profiles registered per device are not found
            // here.
            app.MapPost("notifications/getInfo", (HttpContext ctx) =>
            {
                var user = Caller(ctx.Request);
                if (user == null)
                {
                    return Results.Unauthorized();
                }
                lock (store.Lock)
                {
                    return Json(ctx, store.AppInstances.TryGetValue("user:" + user.UserId, out var kept) ? kept.DeepClone()
                        : new JsonObject { ["UserId"] = user.UserId, ["UserProfileLastModifiedDate"] = "2000-01-01T00:00:00" });
                }
            });
        }

        /// <summary>What clients send and the server only keeps: tickets, forms, error reports, statistics, stored documents.
        /// A GET on the same address lists what was kept.</summary>
        static void Posts(WebApplication app)
        {
            // Each of these addresses gets its own POST route and GET route over the same kept
            // list.
            foreach (var path in new[] { "tickets/feedback", "tickets/serviceDesk", "errorTracking/addErrors", "downloadStat/addstats", "notifications/storedDocuments" })
            {
                app.MapPost(path, async (HttpContext ctx) =>
                {
                    var body = await Body(ctx.Request);
                    // An array body is kept item by item, and an empty body keeps nothing.
                    foreach (var item in Each(body))
                    {
                        store.Keep(path, item?.DeepClone());
                    }
                    // Answers with how many items are now kept at this address.
                    return Json(ctx, store.Kept(path).Count);
                });
                app.MapGet(path, (HttpContext ctx) => Json(ctx, store.Kept(path)));
            }

            // The issue tracker that content reports go to (config3 JiraConfiguration: its address, user and token, which
            // the report's basic authorization carries): a created issue is kept and answered 201 with its key.
            var jira = JsonNode.Parse((string)store.Tables["config3"].First(c => (string)c["Key"] == "JiraConfiguration")["Value"]);
            // The {server} placeholder is replaced by a dummy base only so the URL parses; just
            // the path is used, e.g. "{server}issues/new" becomes "/issues/new". This runs at
            // startup, so config3 must have a JiraConfiguration row whose JiraUrl parses, or Main
            // fails before listening.
            string jiraPath = new Uri(((string)jira["JiraUrl"]).Replace("{server}", "http://localhost/")).AbsolutePath;
            app.MapPost(jiraPath, async (HttpContext ctx) =>
            {
                // The expected header is "Basic " plus Base64 of "username:token" from config3.
                // The comparison is exact and case-sensitive, so "basic" is refused.
                var expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(jira["JiraUsername"] + ":" + jira["JiraEncodedToken"]));
                if (ctx.Request.Headers.Authorization.ToString() != expected)
                {
                    return Results.Unauthorized();
                }
                // The whole body is kept as one report, arrays included, unlike the addresses
                // above.
                store.Keep(jiraPath, await Body(ctx.Request));
                // Keys count the reports kept: the first is "REP-1".
                var key = "REP-" + store.Kept(jiraPath).Count;
                // Results.Json is used here instead of the Json helper, so this answer carries no
                // ETag.
                return Results.Json(new { id = key, key }, statusCode: 201);
            });
            app.MapGet(jiraPath, (HttpContext ctx) => Json(ctx, store.Kept(jiraPath)));

            // Portfolios of the signed-in user, stored in the shape that the app reads back (PredefinedPortfolio).
            app.MapPost("manage/synchronizeportfolio/{cl}/upsert4/{bs}", async (HttpContext ctx, string cl) =>
            {
                var user = Caller(ctx.Request);
                if (user == null)
                {
                    return Results.Unauthorized();
                }
                // Country and language come from the route and go into every stored portfolio,
                // whatever the body says.
                var (country, language) = CountryAndLanguage(cl);
                var body = await Body(ctx.Request);
                lock (store.Lock)
                {
                    if (!store.Portfolios.TryGetValue(user.UserId, out var list))
                    {
                        store.Portfolios[user.UserId] = list = new List<JsonObject>();
                    }
                    foreach (var p in Each(body))
                    {
                        // Any portfolio with the same Gid is removed first, so a post replaces the
                        // portfolio and a post with IsDeleted true only removes it.
                        list.RemoveAll(k => SameGid(k, (string)p["Gid"]));
                        if (p["IsDeleted"]?.GetValue<bool>() == true)
                        {
                            continue;
                        }
                        // Fields are renamed into the shape read back: PortfolioItem becomes
                        // Items, CID becomes Cid, and Title becomes UrlName. AccessLevel is always
                        // 0.
                        list.Add(new JsonObject
                        {
                            ["Id"] = list.Count + 1, ["Name"] = p["Name"]?.DeepClone(), ["CountryCode"] = country, ["LanguageCode"] = language,
                            ["UserId"] = user.UserId, ["Gid"] = p["Gid"]?.DeepClone(), ["Headline"] = p["Headline"]?.DeepClone(),
                            ["VersionNumber"] = p["VersionNumber"]?.DeepClone(), ["AccessLevel"] = 0, ["CreateDate"] = p["CreateDate"]?.DeepClone(),
                            ["ModifyDate"] = p["ModifyDate"]?.DeepClone(),
                            ["Items"] = new JsonArray(Each(p["PortfolioItem"]).Select(i => (JsonNode)new JsonObject
                            {
                                // An item without CreateDate gets the current UTC time.
                                ["Cid"] = i["CID"]?.DeepClone(), ["ContentTypeId"] = i["ContentTypeId"]?.DeepClone(), ["SortOrder"] = i["SortOrder"]?.DeepClone(),
                                ["ParentGid"] = i["ParentGid"]?.DeepClone(), ["Url"] = i["Url"]?.DeepClone(), ["UrlName"] = i["Title"]?.DeepClone(),
                                ["DravevioDocumentPartId"] = i["DravevioDocumentPartId"]?.DeepClone(),
                                ["CreateDate"] = i["CreateDate"]?.DeepClone() ?? DateTime.UtcNow, ["ModifyDate"] = i["ModifyDate"]?.DeepClone()
                            }).ToArray())
                        });
                    }
                }
                // Returns all of the caller's portfolios after the change, not only the posted
                // ones.
                return Json(ctx, store.UserPortfolios(user.UserId));
            });
            app.MapGet("manage/synchronizeportfolio/{cl}/get/{bs}", (HttpContext ctx) =>
            {
                var user = Caller(ctx.Request);
                return user == null ? Results.Unauthorized() : Json(ctx, store.UserPortfolios(user.UserId));
            });
            // Without a signed-in caller, or a portfolio of theirs with that Gid, the answer is
            // false with status 200.
            IResult ChangeDoc(HttpContext ctx, string pid, string docId, string partId, bool add)
            {
                var user = Caller(ctx.Request);
                lock (store.Lock)
                {
                    var portfolio = user != null && store.Portfolios.TryGetValue(user.UserId, out var list)
                        ? list.FirstOrDefault(p => SameGid(p, pid)) : null;
                    if (portfolio == null)
                    {
                        return Json(ctx, false);
                    }
                    var items = portfolio["Items"].AsArray();
                    // Matching items are removed first, so an add never duplicates an item and a
                    // remove reports true only when something was there.
                    var existing = items.Where(i => (string)i["Cid"] == docId && (string)i["DravevioDocumentPartId"] == partId).ToList();
                    existing.ForEach(i => items.Remove(i));
                    if (add)
                    {
                        // An added item carries only Cid, part id and CreateDate.
                        items.Add(new JsonObject { ["Cid"] = docId, ["DravevioDocumentPartId"] = partId, ["CreateDate"] = DateTime.UtcNow });
                    }
                    return Json(ctx, add || existing.Count > 0);
                }
            }
            // The {cc}, {ll} and {bs} segments are ignored.
            app.MapPost("manage/synchronizeportfolio/AddDoc/{pid}/{docId}/{cc}/{ll}/{bs}/{partId}",
                (HttpContext ctx, string pid, string docId, string partId) => ChangeDoc(ctx, pid, docId, partId, true));
            app.MapPost("manage/synchronizeportfolio/RemoveDoc/{pid}/{docId}/{partId}",
                (HttpContext ctx, string pid, string docId, string partId) => ChangeDoc(ctx, pid, docId, partId, false));

            // Training registrations, per signed-in user (or anonymous).
            IResult Training(HttpContext ctx, string id, bool register)
            {
                // A training is known by either its ConnectTrainingId or its Id.
                if (!store.Tables["trainings"].Any(t => (string)t["ConnectTrainingId"] == id || (string)t["Id"] == id))
                {
                    return Json(ctx, new JsonObject { ["StatusCode"] = 0, ["Status"] = "UnknownTraining" });
                }
                // All callers without a valid token share the one "anonymous" set.
                var key = Caller(ctx.Request)?.UserId.ToString() ?? "anonymous";
                lock (store.Lock)
                {
                    if (!store.TrainingRegistrations.TryGetValue(key, out var set))
                    {
                        store.TrainingRegistrations[key] = set = new HashSet<string>();
                    }
                    // Registering always reports success, even when already registered, because of
                    // the "|| true". Deregistering succeeds only when the id was in the set.
                    var done = register ? set.Add(id) || true : set.Remove(id);
                    return Json(ctx, new JsonObject { ["StatusCode"] = done ? 1 : 0, ["Status"] = done ? (register ? "Registered" : "Deregistered") : "NotRegistered" });
                }
            }
            app.MapPost("trainings/register/{id}", (HttpContext ctx, string id) => Training(ctx, id, true));
            app.MapPost("trainings/deregister/{id}", (HttpContext ctx, string id) => Training(ctx, id, false));
            // The trainings that the caller (or anonymous) is registered to.
            app.MapGet("trainings/registrations", (HttpContext ctx) =>
            {
                // Unknown keys give an empty array rather than an error.
                var key = Caller(ctx.Request)?.UserId.ToString() ?? "anonymous";
                lock (store.Lock)
                {
                    return Json(ctx, new JsonArray((store.TrainingRegistrations.TryGetValue(key, out var set) ? set : new HashSet<string>()).Select(t => (JsonNode)t).ToArray()));
                }
            });
        }

        /// <summary>Online product data (sub-products, offers, partners, the event, e-finder), from data/.</summary>
        static void Products(WebApplication app)
        {
            // Turns a sub-product into a search item: DisplayName is sent as Description and
            // ParentCid as ProductFamilyName.
            JsonNode Info(JsonNode p) => new JsonObject
            {
                ["Id"] = p["Id"]?.DeepClone(), ["Description"] = p["DisplayName"]?.DeepClone(), ["ProductFamilyName"] = p["ParentCid"]?.DeepClone(), ["EAN"] = p["EAN"]?.DeepClone()
            };
            // A positive size pages: index 2 with size 10 gives items 21 to 30. A null or
            // non-positive size gives every item and ignores the index.
            IEnumerable<JsonNode> Page(IEnumerable<JsonNode> items, int? index, int? size) => size > 0 ? items.Skip(index.Value * size.Value).Take(size.Value) : items;
            IEnumerable<JsonNode> Of(string parentCid) => store.SubProducts.Where(p => (string)p["ParentCid"] == parentCid);
            // A keyword matches in a sub-product's id or name.
            bool Named(JsonNode p, string keyword) => ((string)p["Id"] + " " + (string)p["DisplayName"]).Contains(keyword ?? "", StringComparison.OrdinalIgnoreCase);
            // A sub-product's attributes: those of its groups, then its general info ones (as the app's SubProduct.Attributes).
            IEnumerable<JsonNode> Attribs(JsonNode p) => Each(p["AttributeGroups"]).SelectMany(g => Each(g["Attributes"])).Concat(Each(p["GeneralInfoAttributes"]));
            // AttributeInfo: each attribute code of the sub-products, with how many of them carry it.
            JsonArray AttribInfos(IEnumerable<JsonNode> items) => new JsonArray(items.SelectMany(p => Attribs(p).Select(a => (P: p, A: a))).GroupBy(x => (string)x.A["Code"])
                .Select(g => (JsonNode)new JsonObject { ["Code"] = g.Key, ["Description"] = g.First().A["Description"]?.DeepClone(), ["SubProductItemsCount"] = g.Select(x => x.P).Distinct().Count() }).ToArray());
            // The filter: keyword= (in the id or name, as the searcher) and attrib=code:value, where the values of one code
            // add to each other and the codes narrow.
            IResult Search(HttpContext ctx, string parentCid, int? pi, int? ps)
            {
                // With no keyword, Named compares with "" and every sub-product matches.
                var keyword = ctx.Request.Query["keyword"].FirstOrDefault();
                // Each attrib value splits at its first colon: "color:red" gives code "color" and
                // value "red", and later colons stay in the value.
                var attribs = ctx.Request.Query["attrib"].Select(a => (Code: a.Substring(0, a.IndexOf(':')), Value: a.Substring(a.IndexOf(':') + 1))).GroupBy(a => a.Code).ToList();
                // Example: attrib=color:red&attrib=color:blue&attrib=size:L keeps sub-products
                // with a red or blue color attribute that also have size L. Values are compared
                // exactly.
                var found = Of(parentCid).Where(p => Named(p, keyword)
                    && attribs.All(g => Attribs(p).Any(a => (string)a["Code"] == g.Key && Each(a["Values"]).Any(v => g.Any(f => f.Value == (string)v))))).ToList();
                // AvailableAttribs and the count cover every match, not only the page returned.
                return Json(ctx, new JsonObject
                {
                    ["SubProducts"] = new JsonArray(Page(found, pi, ps).Select(Info).ToArray()), ["AvailableAttribs"] = AttribInfos(found), ["SubProductItemsCount"] = found.Count
                });
            }
            Get(app, "subproduct/{cl}/search/{parentCid}", (HttpContext ctx, string parentCid) => Search(ctx, parentCid, null, null));
            // The int constraints let only numeric page segments reach this route.
            Get(app, "subproduct/{cl}/search/{parentCid}/{pi:int}/{ps:int}", (HttpContext ctx, string parentCid, int pi, int ps) => Search(ctx, parentCid, pi, ps));
            Get(app, "subproduct/{cl}/{id}", (HttpContext ctx, string id) =>
            {
                var p = store.SubProducts.FirstOrDefault(s => (string)s["Id"] == id);
                // Returns a clone of the full stored sub-product.
                return p == null ? Results.NotFound() : Json(ctx, p.DeepClone());
            });
            Get(app, "subproduct/{cl}/getprice/{id}", (HttpContext ctx, string id) =>
            {
                var p = store.SubProducts.FirstOrDefault(s => (string)s["Id"] == id);
                // An unknown id still gets 200, with null Price and Currency.
                return Json(ctx, new JsonObject { ["Price"] = p?["Price"]?.DeepClone(), ["Currency"] = p?["Currency"]?.DeepClone() });
            });
            // The values that a product's sub-products give one attribute.
            Get(app, "subproduct/{cl}/attribvalues/{parentCid}/{code}", (HttpContext ctx, string parentCid, string code) => Json(ctx, new JsonArray(Of(parentCid)
                .SelectMany(Attribs).Where(a => (string)a["Code"] == code).SelectMany(a => Each(a["Values"]).Select(v => (string)v)).Distinct().Select(v => (JsonNode)v).ToArray())));
            // Links (LinkInfo): the sub-products of a product, or a page of them.
            IResult Links(HttpContext ctx, string parentCid, int? pi, int? ps) => Json(ctx, new JsonArray(Page(Of(parentCid), pi, ps)
                .Select(p => (JsonNode)new JsonObject { ["Id"] = p["Id"]?.DeepClone(), ["DisplayName"] = p["DisplayName"]?.DeepClone(), ["ImageUrl"] = p["ImageUrl"]?.DeepClone() }).ToArray()));
            // Without page segments, Links lists every sub-product of the product.
            Get(app, "subproduct/{cl}/links/{parentCid}", (HttpContext ctx, string parentCid) => Links(ctx, parentCid, null, null));
            Get(app, "subproduct/{cl}/links/{parentCid}/{pi:int}/{ps:int}", (HttpContext ctx, string parentCid, int pi, int ps) => Links(ctx, parentCid, pi, ps));
            // keyword, pageIndex and pageSize come from the query string and are searched across
            // all sub-products, whatever their parent.
            Get(app, "searcher/{cl}/pis", (HttpContext ctx, string keyword, int? pageIndex, int? pageSize) =>
            {
                var found = store.SubProducts.Where(p => Named(p, keyword)).ToList();
                return Json(ctx, new JsonObject { ["Items"] = new JsonArray(Page(found, pageIndex, pageSize).Select(Info).ToArray()), ["Count"] = found.Count });
            });
            // Barcode lookup: by EAN or id, from the query (barcode=) or a posted object/form field "barcode".
            async Task<IResult> Barcode(HttpContext ctx)
            {
                // The query value wins. A POST without it reads "barcode" from the JSON or form
                // body, and a GET without it finds nothing.
                var code = ctx.Request.Query["barcode"].FirstOrDefault() ?? (ctx.Request.Method == "POST" ? (string)(await Body(ctx.Request))?["barcode"] : null);
                // A code matches either a sub-product's EAN or its Id.
                var p = store.SubProducts.FirstOrDefault(s => code != null && ((string)s["EAN"] == code || (string)s["Id"] == code));
                return p == null ? Results.NotFound() : Json(ctx, p.DeepClone());
            }
            // GET and POST both go to Barcode.
            app.MapMethods("services/barcode_subproduct", new[] { "GET", "POST" }, (Func<HttpContext, Task<IResult>>)Barcode);
            // True when any sub-product lists this country among its OfferCountries.
            Get(app, "subproductoffers/{cc}", (HttpContext ctx, string cc) => Json(ctx, store.SubProducts.Any(p => Each(p["OfferCountries"]).Any(c => (string)c == cc))));
            Get(app, "subproductoffers/{cc}/{id}", (HttpContext ctx, string cc, string id) =>
            {
                var p = store.SubProducts.FirstOrDefault(s => (string)s["Id"] == id && Each(s["OfferCountries"]).Any(c => (string)c == cc));
                // StoreCount is 1 or 0. LowestPrice is the product's Price, or 0 when the product
                // is not found or has no price.
                return Json(ctx, new JsonObject { ["StoreCount"] = p == null ? 0 : 1, ["LowestPrice"] = (double?)p?["Price"] ?? 0, ["CurrencyIsoCode"] = p?["Currency"]?.DeepClone() });
            });
            // The id is HTML-encoded before it goes into the page.
            Get(app, "services/configurator/{cl}/{id}", (string id) => Results.Content($"<html><body>Configurator: {HttpUtility.HtmlEncode(id)}</body></html>", "text/html"));

            // Partners of the partner table, by product, city or distance.
            IEnumerable<JsonNode> Partners(string cc, string cid) => store.Tables["partner"].Where(p => (string)p["CountryCode"] == cc && Each(p["ProductCids"]).Any(c => (string)c == cid));
            // The haversine formula: a is the haversine of the central angle, 2·asin(√a) is the
            // angle, and the constant scales it to the distance the km routes compare with.
            double Km(JsonNode p, double lat, double lon)
            {
                double Radians(double d) => d * Math.PI / 180;
                double plat = (double)p["Location"]["Latitude"], plon = (double)p["Location"]["Longitude"];
                var a = Math.Pow(Math.Sin(Radians(plat - lat) / 2), 2) + Math.Cos(Radians(lat)) * Math.Cos(Radians(plat)) * Math.Pow(Math.Sin(Radians(plon - lon) / 2), 2);
                return 12742 * Math.Asin(Math.Sqrt(a));
            }
            // Cloned so the answer does not take the store's nodes from their parents.
            JsonArray List(IEnumerable<JsonNode> items) => new JsonArray(items.Select(p => p.DeepClone()).ToArray());
            // Distinct is case-sensitive here, while the city route below matches a city name
            // ignoring case.
            Get(app, "partner/cities/{cc}/{cid}", (HttpContext ctx, string cc, string cid) =>
                Json(ctx, new JsonArray(Partners(cc, cid).Select(p => (string)p["City"]).Distinct().Select(c => (JsonNode)c).ToArray())));
            Get(app, "partner/{cc}/{cid}/{city}", (HttpContext ctx, string cc, string cid, string city) =>
                Json(ctx, List(Partners(cc, cid).Where(p => string.Equals((string)p["City"], city, StringComparison.OrdinalIgnoreCase)))));
            // Every partner of the product in the country, nearest first, with no limit.
            IResult Nearest(HttpContext ctx, string cc, string cid, double lat, double lon) => Json(ctx, List(Partners(cc, cid).OrderBy(p => Km(p, lat, lon))));
            // This route and partner/all share the same handler.
            Get(app, "partner/{cc}/{cid}/{lat:double}/{lon:double}", Nearest);
            // Only partners within km of the point, nearest first.
            Get(app, "partner/{cc}/{cid}/{lat:double}/{lon:double}/{km:double}", (HttpContext ctx, string cc, string cid, double lat, double lon, double km) =>
                Json(ctx, List(Partners(cc, cid).Where(p => Km(p, lat, lon) <= km).OrderBy(p => Km(p, lat, lon)))));
            Get(app, "partner/all/{cc}/{cid}/{lat:double}/{lon:double}", Nearest);

            // The event of the country: none, up to date (the client's timestamp), or the event to take.
            IResult AhEvent(HttpContext ctx, string cl, long? ts)
            {
                // Takes the first event whose Countries list holds the country part of cl.
                var e = store.AhEvents.FirstOrDefault(a => Each(a["Countries"]).Any(c => (string)c == CountryAndLanguage(cl).Country))?["Event"];
                // 0 means there is no event. 1 means the client's timestamp equals the event's,
                // e.g. 500 and 500. 2 covers every other case, including a request with no
                // timestamp.
                var status = e == null ? 0 : (long)e["TimeStamp"] == ts ? 1 : 2;
                // The event itself is sent only with status 2.
                return Json(ctx, new JsonObject { ["Status"] = status, ["AhEvent"] = status == 2 ? e.DeepClone() : null });
            }
            Get(app, "ahevent/{cl}", (HttpContext ctx, string cl) => AhEvent(ctx, cl, null));
            Get(app, "ahevent/{cl}/{ts:long}", (HttpContext ctx, string cl, long ts) => AhEvent(ctx, cl, ts));

            Get(app, "efinder/search", (HttpContext ctx) =>
            {
                var country = ctx.Request.Query["countryCode"].FirstOrDefault();
                // Each partnumbers value is a prefix matched ignoring case: "AB" finds "AB123" and
                // "ab9" in the asked country. No partnumbers at all gives zero searched parts.
                var searched = ctx.Request.Query["partnumbers"].Select(pn => (JsonNode)new JsonObject
                {
                    ["SearchedPartParam"] = pn, ["SearchedPart"] = pn,
                    ["Parts"] = List(store.EFinderParts.Where(p => (string)p["CountryCode"] == country && ((string)p["PartNum"]).StartsWith(pn, StringComparison.OrdinalIgnoreCase)))
                }).ToArray();
                return Json(ctx, new JsonObject { ["SearchedPartsCount"] = searched.Length, ["SearchedParts"] = new JsonArray(searched) });
            });
        }
    }
}
