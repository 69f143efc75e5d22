// Stand-in for the maker's mod-search service (api.servermanager.example), which passes mod
// searches on to the game's mod site: search and look-up by id over the small catalogue of made-up
// mods in mods.json. The token the program sends is not checked.
using System.Collections.Specialized;
using System.Text.Json;

namespace StandIns
{
    public class ModSearchStandIn
    {
        private const string ModPath = "/curseforge-api/mods/";

        private readonly List<JsonElement> mods;

        public ModSearchStandIn(StandInServer server)
        {
            mods = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "mods.json"))).RootElement.EnumerateArray().ToList();
            server.Route("GET", ModPath + "search", (request, _) => Search(request.QueryString));
            server.RoutePrefix("GET", ModPath, (request, _) => ById(request.Url.AbsolutePath.Substring(ModPath.Length)));
        }

        private Reply Search(NameValueCollection query)
        {
            IEnumerable<JsonElement> found = mods;
            if (int.TryParse(query["gameId"], out int gameId))
                found = found.Where(m => m.GetProperty("gameId").GetInt32() == gameId);
            string filter = query["searchFilter"];
            if (!string.IsNullOrEmpty(filter))
                found = found.Where(m => m.GetProperty("name").GetString().Contains(filter, StringComparison.OrdinalIgnoreCase));

            // The mod site's sort fields: 3 last updated, 4 name, 6 total downloads, 11 released;
            // any other value sorts by popularity (rank 1 is the most popular).
            Func<JsonElement, object> sortKey = query["sortField"] switch
            {
                "3" => m => m.GetProperty("dateModified").GetString(),
                "4" => m => m.GetProperty("name").GetString(),
                "6" => m => m.GetProperty("downloadCount").GetInt64(),
                "11" => m => m.GetProperty("dateReleased").GetString(),
                _ => m => -m.GetProperty("gamePopularityRank").GetInt32()
            };
            var matches = ("asc".Equals(query["sortOrder"], StringComparison.OrdinalIgnoreCase) ? found.OrderBy(sortKey) : found.OrderByDescending(sortKey)).ToList();

            int index = int.TryParse(query["index"], out int i) && i > 0 ? i : 0;
            int pageSize = int.TryParse(query["pageSize"], out int size) && size > 0 ? size : 50;
            var page = matches.Skip(index).Take(pageSize).ToList();
            return StandInServer.Json(200, new
            {
                data = page,
                pagination = new { index, pageSize, resultCount = page.Count, totalCount = matches.Count }
            });
        }

        private Reply ById(string id)
        {
            var mod = mods.FirstOrDefault(m => m.GetProperty("id").GetInt32().ToString() == id);
            return mod.ValueKind == JsonValueKind.Undefined ? StandInServer.Error(404, "Mod not found.") : StandInServer.Json(200, new { data = mod });
        }
    }
}
