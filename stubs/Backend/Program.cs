// Stand-in for the AlriTra backend and the B2C sign-in service, for tests and local runs only.
// Start: dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080
using AlriTra.Stubs.Backend;

var url = args.SkipWhile(arg => arg != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5080";
var app = BackendStandIn.Build(url);
app.Run();
