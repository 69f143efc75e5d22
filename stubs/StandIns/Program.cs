// Stand-in entry point: serves every stand-in service on one address until stopped (Ctrl+C).
// dotnet run --project stubs/StandIns [-- http://localhost:5080/]
using StandIns;

string baseUrl = args.Length > 0 ? args[0] : "http://localhost:5080/";
using var server = new StandInServer(baseUrl);
server.Start();
Console.WriteLine($"Stand-ins listening on {server.BaseUrl}; Ctrl+C stops them.");
Thread.Sleep(Timeout.Infinite);
