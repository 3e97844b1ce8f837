// Stand-in for the maker's web service (the API the SyreBex helpers call), on 127.0.0.1 only.
// Sign-in: POST /token (OAuth-style password grant) for the accounts in accounts.json beside it;
// uploads: POST /api/v2/Telemetry/SaveSession, /api/v2/Telemetry/SaveAnalysisLap and
// /api/v2/ExceptionTrace/Add, each with a Bearer token, kept in memory.
// For tests: GET /standin/received lists what was posted; POST /standin/fail-next/{status} makes
// the next upload answer with that status.
// It is a licence server too, and it never grants a licence.
// Start: dotnet run --project stubs/ServiceStandIn -- <port>
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;

namespace ServiceStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0])).WaitForShutdown();
        }

        /// <summary>
        /// Starts the service on 127.0.0.1 and the given port (0 picks a free one); the address it
        /// listens on is in Urls.
        /// </summary>
        public static WebApplication Start(int port)
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();

            Account[] accounts = JsonSerializer.Deserialize<Account[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "accounts.json")));
            ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
            ConcurrentQueue<Received> received = new ConcurrentQueue<Received>();
            int iFailNext = 0;

            app.MapPost("/token", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                Account account = accounts.FirstOrDefault(e => e.UserName == form["username"] && e.Password == form["password"]);
                if (form["grant_type"] != "password" || account == null)
                    return Results.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, statusCode: 400);

                string strToken = Guid.NewGuid().ToString("N");
                tokens[strToken] = account.UserName;
                return Results.Json(new { access_token = strToken, token_type = "bearer", expires_in = 86400 });
            });

            foreach (string strRoute in new[] { "/api/v2/Telemetry/SaveSession", "/api/v2/Telemetry/SaveAnalysisLap", "/api/v2/ExceptionTrace/Add" })
            {
                app.MapPost(strRoute, (HttpRequest request, JsonElement body) =>
                {
                    int iStatus = Interlocked.Exchange(ref iFailNext, 0);
                    if (iStatus != 0) return Results.StatusCode(iStatus);

                    string strAuth = request.Headers.Authorization.ToString();
                    if (!strAuth.StartsWith("Bearer ") || !tokens.TryGetValue(strAuth.Substring(7), out string strUser))
                        return Results.Unauthorized();

                    received.Enqueue(new Received(strRoute, strUser, body));
                    return Results.Ok();
                });
            }

            app.MapGet("/standin/received", () => Results.Json(received.ToArray()));
            app.MapPost("/standin/fail-next/{status:int}", (int status) => { iFailNext = status; return Results.Ok(); });

            app.Start();
            return app;
        }

        private class Account
        {
            public string UserName { get; set; }
            public string Password { get; set; }
        }

        private record Received(string Route, string User, JsonElement Body);
    }
}
