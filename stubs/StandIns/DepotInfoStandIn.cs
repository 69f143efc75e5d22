// Stand-in for the depot-info service (api.depot-info.example) that tells the latest build of the
// game's dedicated server (app 2430930, depot 2430931). The build id and manifest id come from
// depot.json beside the stand-in, read at each request, so the operator can change them to make
// the program see a new build.
using System.Text.Json;

namespace StandIns
{
    public class DepotInfoStandIn
    {
        private record Depot(string BuildId, string Gid);

        public DepotInfoStandIn(StandInServer server)
        {
            server.Route("GET", "/v1/info/2430930", (_, _) => Info());
        }

        private static Reply Info()
        {
            var depot = StandInServer.Read<Depot>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "depot.json")));
            return StandInServer.Json(200, new Dictionary<string, object>
            {
                ["status"] = "success",
                ["data"] = new Dictionary<string, object>
                {
                    ["2430930"] = new
                    {
                        appid = "2430930",
                        depots = new Dictionary<string, object>
                        {
                            ["branches"] = new { @public = new { buildid = depot.BuildId } },
                            ["2430931"] = new { manifests = new { @public = new { gid = depot.Gid } } }
                        }
                    }
                }
            });
        }
    }
}
