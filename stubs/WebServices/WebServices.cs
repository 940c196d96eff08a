// Stand-in for the web services that the app's repositories call (api.bizlisting.example,
// api.directory.example, api.cityevents.example and forex.cbm.gov.mm), which cannot be reached
// here. The app reaches it through http_proxy; it routes on the Host header and the path, and
// computes every answer from the request and from data.json beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Logging;

namespace WebServices
{
    /// <summary>
    /// Build loads data.json into a shared static object. Every request then goes through Answer,
    /// which splits the raw path into unescaped segments. Route picks a branch by the lowercased
    /// host and the segment count, and the helpers filter, order and page the JSON arrays, cloning
    /// each item so that the loaded data is not altered. A null from Route becomes a 404, and
    /// anything else is written as JSON with relaxed escaping. The listing counter is static and
    /// only grows, so ids keep rising across requests for the life of the process.
    /// </summary>
    public static class Server
    {
        static JsonObject data;
        static int listingCount;

        public static void Main(string[] args)
        {
            Build(args.Length > 0 ? args[0] : "127.0.0.1:5080").Run();
        }

        /// <summary>
        /// The service on the given address ("127.0.0.1:0" takes a free port), not yet started.
        /// </summary>
        public static WebApplication Build(string address)
        {
            data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://" + address);
            var app = builder.Build();
            app.Run(Answer);
            return app;
        }

        static async Task Answer(HttpContext context)
        {
            var request = context.Request;
            // Split before unescaping, so that an escaped slash stays inside its segment.
            string target = new Uri(new Uri("http://" + request.Host), context.Features.Get<IHttpRequestFeature>().RawTarget).AbsolutePath;
            string[] path = target.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            JsonNode answer = Route(request.Host.Host.ToLowerInvariant(), path, request.Query);
            if (answer == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(answer.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        static JsonNode Route(string host, string[] path, IQueryCollection query)
        {
            bool api = path.Length > 1 && path[0] == "api";
            bool keyed = api && path[1].StartsWith("keyID=");
            string[] rest = keyed ? path.Skip(2).ToArray() : new string[0];
            switch (host)
            {
                case "api.bizlisting.example":
                    if (api && path.Length == 2 && path[1] == "search")
                    {
                        // GetSearchResultAsync sends query, category_unique_id and page (from 0, of 20).
                        string page = query.ContainsKey("skipCount") ? null : (string)query["page"];
                        return Array(Search((string)query["bizname"] ?? query["query"], (string)query["CatID"] ?? query["category_unique_id"], query["TspID"], query["RegionID"],
                            page == null ? query["skipCount"] : (Number(page) * 20).ToString(), page == null ? query["takeCount"] : "20").Select(ApiShape));
                    }
                    if (api && path.Length == 2 && path[1] == "Township")
                        return Array(Townships(query["Name"], query["regionID"]));
                    if (keyed && rest.Length == 6)
                        return Array(Search(rest[2], rest[0], rest[1], "", rest[4], rest[5]).Select(FlatShape));
                    if (keyed && rest.Length >= 3 && rest.Length <= 4 && rest[0] == "news")
                        return Array(News(rest.Length == 4 ? rest[1] : "").Skip(Number(rest[rest.Length - 2])).Take(Number(rest[rest.Length - 1])));
                    if (keyed && rest.Length == 2 && rest[0] == "items")
                        return Array(News("").Where(n => (string)n["item_id"] == rest[1]));
                    if (keyed && rest.Length == 4)
                        return new JsonObject { ["id"] = ++listingCount };
                    return null;
                case "api.directory.example":
                    if (api && path.Length == 2 && path[1] == "Categories")
                        return Array(Items("categories").Where(c => Contains((string)c["cat_name"], query["CatName"])));
                    if (keyed && rest.Length == 1 && rest[0] == "version")
                        return new JsonObject { ["Version"] = (string)data["version"] };
                    return null;
                case "api.cityevents.example":
                    if (path.Length == 2)
                        return Array(Items("events").Where(e => (string)e["Name"] == path[0] && (string)e["Date"] == path[1]));
                    return null;
                case "forex.cbm.gov.mm":
                    return api && path.Length == 2 && path[1] == "latest" ? data["forex"].DeepClone() : null;
            }
            return null;
        }

        /// <summary>
        /// Businesses by name (English or Myanmar, any case; quotes arrive doubled), category,
        /// township and region, an empty or blank value filtering nothing; by Points descending
        /// then Name, all of them unless a count is given.
        /// </summary>
        static IEnumerable<JsonObject> Search(string name, string catID, string tspID, string regionID, string skip, string take)
        {
            name = (name ?? "").Trim().Replace("''", "'");
            return Items("businesses")
                .Where(b => Contains((string)b["Name"], name) || Contains((string)b["Name_Myanmar"], name))
                .Where(b => Blank(catID) || b["CatIDs"].AsArray().Any(c => Same((string)c, catID)))
                .Where(b => Blank(tspID) || Same((string)b["Township_ID"], tspID))
                .Where(b => Blank(regionID) || Same((string)TownshipOf(b)["Division_ID"], regionID))
                .OrderByDescending(b => (decimal)b["Points"]).ThenBy(b => (string)b["Name"], StringComparer.Ordinal)
                .Skip(Number(skip)).Take(take == null ? int.MaxValue : Number(take));
        }

        /// <summary>
        /// A business as BusinessApiDTO: its township, region and categories filled in by name.
        /// </summary>
        static JsonObject ApiShape(JsonObject business)
        {
            var b = (JsonObject)business.DeepClone();
            var township = TownshipOf(business);
            var region = Items("regions").First(r => (string)r["Division_ID"] == (string)township["Division_ID"]);
            var categories = b["CatIDs"].AsArray().Select(id => Items("categories").First(c => (string)c["cat_guid"] == (string)id)).ToList();
            b["Township"] = (string)township["Name"];
            b["TownshipMyanmar"] = (string)township["Name_Myanmar"];
            b["State"] = (string)region["Name"];
            b["StateMyanmar"] = (string)region["Name_Myanmar"];
            b["CatName"] = (string)categories[0]["cat_name"];
            b["CatNameMyanmar"] = (string)categories[0]["cat_name_mm"];
            b["CatNameMyanmar3"] = (string)categories[0]["cat_name_mm3"];
            b["CatNames"] = string.Join(", ", categories.Select(c => (string)c["cat_name"]));
            b["OtherBusinessCategories"] = categories.Count > 1
                ? new JsonArray(categories.Select(c => (JsonNode)new JsonObject { ["Text"] = (string)c["cat_name"], ["Value"] = (string)c["cat_guid"] }).ToArray())
                : null;
            return b;
        }

        /// <summary>
        /// A business as BusinessesDTO: each list kept as the text of its first address, or as
        /// JSON text.
        /// </summary>
        static JsonObject FlatShape(JsonObject business)
        {
            var b = ApiShape(business);
            b["Township"] = (string)b["Township"] + ", " + (string)b["State"];
            foreach (var (field, member) in new[] { ("Website", "URL"), ("Logo", "src"), ("SocialProfile", "URL") })
                b[field] = b[field] is JsonArray list ? (string)list.FirstOrDefault()?[member] : null;
            foreach (var field in new[] { "Specialization", "GoogleMap", "WorkingHour", "VideoLink", "Photos" })
                b[field] = b[field]?.ToJsonString();
            return b;
        }

        static IEnumerable<JsonObject> Townships(string name, string regionID)
        {
            return Items("townships").Where(t => Contains((string)t["Name"], name) && (Blank(regionID) || Same((string)t["Division_ID"], regionID)));
        }

        /// <summary>
        /// News of one category, or of all when catID is empty, newest first.
        /// </summary>
        static IEnumerable<JsonObject> News(string catID)
        {
            return Items("news").Where(n => catID == "" || (string)n["cat_id"] == catID).OrderByDescending(n => (string)n["created"], StringComparer.Ordinal);
        }

        static JsonObject TownshipOf(JsonObject business)
        {
            return Items("townships").First(t => (string)t["Township_ID"] == (string)business["Township_ID"]);
        }

        static IEnumerable<JsonObject> Items(string name)
        {
            return data[name].AsArray().Select(n => n.AsObject());
        }

        static JsonArray Array(IEnumerable<JsonObject> items)
        {
            return new JsonArray(items.Select(i => i.DeepClone()).ToArray());
        }

        static bool Contains(string text, string part)
        {
            return string.IsNullOrEmpty(part) || (text ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        static bool Same(string a, string b)
        {
            return string.Equals(a, b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        static bool Blank(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        static int Number(string value)
        {
            return int.TryParse(value, out int n) ? n : 0;
        }
    }
}
