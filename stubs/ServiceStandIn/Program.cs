// Stand-in for the maker's web service (the API the SyreBex helpers call), on 127.0.0.1 only.
// Sign-in: POST /token (OAuth-style password grant) for the accounts in accounts.json beside it;
// uploads: POST /api/v2/Telemetry/SaveSession, /api/v2/Telemetry/SaveAnalysisLap and
// /api/v2/ExceptionTrace/Add, each with a Bearer token, kept in memory.
// Dashboards (DashboardHelper; replies in the ApiResponse envelope): GET /api/v2/Dashboard/GetHeaders,
// GetAll, Get?dataType=&dataID=; POST /api/v2/Dashboard/Update, Delete; each user's own, in memory.
// Account (UserAccountHelper): POST /api/v2/Account/UpdateDevice, UpdateUserSettings, DeleteAccount;
// GET /api/v2/Account/GetDevices, GetAccount, GetStatistics (counted from the uploads received).
// Licensing: GET /api/v2/Licensing/GetActiveLicenses, GetLicenseHistory (always empty),
// GetLicenseInfoForPurchasing (the licences for sale in licences-for-sale.json beside it);
// POST /api/v2/Licensing/ActivateTrial and UpdateLicenses (always refused, 403).
// GET /api/v2/AppVersion/GetVersion (AppVersionHelper): the version the app signed in with, never
// newer unless a test sets one (below).
// Every /api route refuses a missing or unknown token with 401.
// For tests: GET /standin/received lists what was posted; POST /standin/fail-next/{status} makes
// the next upload answer with that status; POST /standin/app-version/{major}.{minor} makes
// GetVersion answer that version from then on.
// It is a licence server too, and it never grants a licence: the account's licence carries no rights.
// Start: dotnet run --project stubs/ServiceStandIn -- <port>
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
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
            string strAppVersion = null;

            // Replies name their members as the client's models declare them.
            JsonSerializerOptions asDeclared = new JsonSerializerOptions();
            ConcurrentDictionary<string, string> appVersions = new ConcurrentDictionary<string, string>();
            ConcurrentDictionary<string, bool> deleted = new ConcurrentDictionary<string, bool>();
            ConcurrentDictionary<string, ConcurrentDictionary<(int, Guid), UserData>> userData = new ConcurrentDictionary<string, ConcurrentDictionary<(int, Guid), UserData>>();
            ConcurrentDictionary<string, ConcurrentDictionary<string, Device>> devices = new ConcurrentDictionary<string, ConcurrentDictionary<string, Device>>();
            ConcurrentDictionary<string, JsonElement> settings = new ConcurrentDictionary<string, JsonElement>();
            JsonElement defaultSettings = JsonSerializer.SerializeToElement(new { uom_Fuel = 0, uom_Pressure = 0, uom_Speed = 0, uom_Temperature = 0 });

            string TokenOf(HttpRequest request)
            {
                string strAuth = request.Headers.Authorization.ToString();
                return strAuth.StartsWith("Bearer ") ? strAuth.Substring(7) : null;
            }

            // The user the request's token was given to; null for a missing or unknown token.
            string SignedIn(HttpRequest request)
            {
                string strToken = TokenOf(request);
                return strToken != null && tokens.TryGetValue(strToken, out string strUser) ? strUser : null;
            }

            IResult Envelope(object responseData, string strError = null) =>
                Results.Json(new { Result = strError == null ? 0 : 1, ErrorMessage = strError, ResponseData = responseData }, asDeclared);

            app.MapPost("/token", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                Account account = accounts.FirstOrDefault(e => e.UserName == form["username"] && e.Password == form["password"]);
                if (form["grant_type"] != "password" || account == null || deleted.ContainsKey(account.UserName))
                    return Results.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, statusCode: 400);

                string strToken = Guid.NewGuid().ToString("N");
                tokens[strToken] = account.UserName;
                appVersions[strToken] = form["app_version"];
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

            MapDashboards(app, SignedIn, Envelope, userData);

            app.MapPost("/api/v2/Account/UpdateDevice", (HttpRequest request, Device device) =>
            {
                string strUser = SignedIn(request);
                if (strUser == null) return Results.Unauthorized();
                if (String.IsNullOrEmpty(device?.DeviceID)) return Results.Text("DeviceID is required.", statusCode: 400);

                device.LastLoginDateTimeUTC = DateTimeOffset.UtcNow;
                devices.GetOrAdd(strUser, e => new ConcurrentDictionary<string, Device>())[device.DeviceID] = device;
                return Results.Json(device, asDeclared);
            });

            app.MapGet("/api/v2/Account/GetDevices", (HttpRequest request) =>
            {
                string strUser = SignedIn(request);
                if (strUser == null) return Results.Unauthorized();
                return Results.Json(devices.GetOrAdd(strUser, e => new ConcurrentDictionary<string, Device>()).Values.OrderByDescending(e => e.LastLoginDateTimeUTC).ToList(), asDeclared);
            });

            app.MapPost("/api/v2/Account/UpdateUserSettings", (HttpRequest request, JsonElement body) =>
            {
                string strUser = SignedIn(request);
                if (strUser == null) return Results.Unauthorized();
                if (body.ValueKind != JsonValueKind.Object) return Results.Text("Settings are required.", statusCode: 400);

                settings[strUser] = body;
                return Results.Ok();
            });

            app.MapGet("/api/v2/Account/GetAccount", (HttpRequest request) =>
            {
                string strUser = SignedIn(request);
                if (strUser == null) return Results.Unauthorized();

                // The licence grants nothing: no games, no access flags, no expiry.
                return Results.Json(new
                {
                    Name = strUser,
                    Settings = settings.TryGetValue(strUser, out JsonElement userSettings) ? userSettings : defaultSettings,
                    License = new { LicenseName = "None", LicenseExpiresUTC = (DateTime?)null, AccessFlags = 0, RSDL = 0L, AnalysisUsagePct = 0 },
                    Rated_LanteTor = (bool?)null
                }, asDeclared);
            });

            app.MapGet("/api/v2/Account/GetStatistics", (HttpRequest request) =>
            {
                string strUser = SignedIn(request);
                if (strUser == null) return Results.Unauthorized();
                return Results.Json(Statistics(received.Where(e => e.User == strUser)), asDeclared);
            });

            app.MapPost("/api/v2/Account/DeleteAccount", (HttpRequest request, JsonElement body) =>
            {
                string strUser = SignedIn(request);
                if (strUser == null) return Results.Unauthorized();
                string strPassword = body.ValueKind == JsonValueKind.Object && body.TryGetProperty("Password", out JsonElement password) && password.ValueKind == JsonValueKind.String ? password.GetString() : null;
                if (strPassword != accounts.First(e => e.UserName == strUser).Password) return Results.Text("The password is incorrect.", statusCode: 400);

                // Gone for the rest of the run: no new sign-in, its tokens and data dropped.
                deleted[strUser] = true;
                foreach (string strToken in tokens.Where(e => e.Value == strUser).Select(e => e.Key).ToList())
                    tokens.TryRemove(strToken, out _);
                userData.TryRemove(strUser, out _);
                devices.TryRemove(strUser, out _);
                settings.TryRemove(strUser, out _);
                return Results.Ok();
            });

            foreach (string strRoute in new[] { "/api/v2/Licensing/GetActiveLicenses", "/api/v2/Licensing/GetLicenseHistory" })
            {
                app.MapGet(strRoute, (HttpRequest request) => SignedIn(request) == null ? Results.Unauthorized() : Results.Json(new object[0]));
            }
            // Offered for sale only: buying or a trial is still refused below.
            JsonElement licencesForSale = JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "licences-for-sale.json")));
            app.MapGet("/api/v2/Licensing/GetLicenseInfoForPurchasing", (HttpRequest request) => SignedIn(request) == null ? Results.Unauthorized() : Results.Json(licencesForSale));

            // A licence server stand-in always refuses, whatever the code, product or account.
            app.MapPost("/api/v2/Licensing/ActivateTrial", (HttpRequest request) =>
                SignedIn(request) == null ? Results.Unauthorized() : Results.Text("Trial activation is refused: this service grants no licences.", statusCode: 403));
            app.MapPost("/api/v2/Licensing/UpdateLicenses", (HttpRequest request) =>
                SignedIn(request) == null ? Results.Unauthorized() : Results.Text("Licence updates are refused: this service grants no licences.", statusCode: 403));

            app.MapGet("/api/v2/AppVersion/GetVersion", (HttpRequest request) =>
            {
                if (SignedIn(request) == null) return Results.Unauthorized();

                // The major and minor version the app signed in with (or a test's), revision 0.
                Match version = Regex.Match(strAppVersion ?? (appVersions.TryGetValue(TokenOf(request), out string strVersion) ? strVersion ?? "" : ""), @"^(\d+)(?:\.(\d+))?");
                return Results.Json(new
                {
                    MajorVersion = version.Success ? int.Parse(version.Groups[1].Value) : 0,
                    MinorVersion = version.Groups[2].Success ? int.Parse(version.Groups[2].Value) : 0,
                    Revision = 0,
                    Notes = (string)null,
                    DownloadLink = (string)null
                }, asDeclared);
            });

            app.MapGet("/standin/received", () => Results.Json(received.ToArray()));
            app.MapPost("/standin/fail-next/{status:int}", (int status) => { iFailNext = status; return Results.Ok(); });
            app.MapPost("/standin/app-version/{major:int}.{minor:int}", (int major, int minor) => { strAppVersion = major + "." + minor; return Results.Ok(); });

            app.Start();
            return app;
        }

        /// <summary>
        /// Each user's dashboards and pages, keyed by data type and ID.
        /// </summary>
        private static void MapDashboards(WebApplication app, Func<HttpRequest, string> signedIn, Func<object, string, IResult> envelope, ConcurrentDictionary<string, ConcurrentDictionary<(int, Guid), UserData>> userData)
        {
            ConcurrentDictionary<(int, Guid), UserData> Of(string strUser) => userData.GetOrAdd(strUser, e => new ConcurrentDictionary<(int, Guid), UserData>());

            app.MapGet("/api/v2/Dashboard/GetHeaders", (HttpRequest request) =>
            {
                string strUser = signedIn(request);
                return strUser == null ? Results.Unauthorized() : envelope(Of(strUser).Values.Select(e => e with { DataJson = null }).ToList(), null);
            });

            app.MapGet("/api/v2/Dashboard/GetAll", (HttpRequest request) =>
            {
                string strUser = signedIn(request);
                return strUser == null ? Results.Unauthorized() : envelope(Of(strUser).Values.ToList(), null);
            });

            app.MapGet("/api/v2/Dashboard/Get", (HttpRequest request, int dataType, Guid dataID) =>
            {
                string strUser = signedIn(request);
                if (strUser == null) return Results.Unauthorized();
                return Of(strUser).TryGetValue((dataType, dataID), out UserData item) ? envelope(item, null) : envelope(null, "No such item.");
            });

            app.MapPost("/api/v2/Dashboard/Update", (HttpRequest request, List<UserData> items) =>
            {
                string strUser = signedIn(request);
                if (strUser == null) return Results.Unauthorized();
                if (items == null || items.Any(e => e == null)) return Results.Text("A list of items is required.", statusCode: 400);

                foreach (UserData item in items)
                    Of(strUser)[(item.DataType, item.DataID)] = item;
                return envelope(null, null);
            });

            app.MapPost("/api/v2/Dashboard/Delete", (HttpRequest request, List<UserData> items) =>
            {
                string strUser = signedIn(request);
                if (strUser == null) return Results.Unauthorized();
                if (items == null || items.Any(e => e == null)) return Results.Text("A list of items is required.", statusCode: 400);

                foreach (UserData item in items)
                    Of(strUser).TryRemove((item.DataType, item.DataID), out _);
                return envelope(null, null);
            });
        }

        /// <summary>
        /// Totals from the user's uploads: each session once (its last copy), each lap once whether
        /// it came in a session's lap data or as an analysis lap; races are session type 5,
        /// qualifying 3; a pole is a race started first; distance is laps times the track length.
        /// </summary>
        private static object Statistics(IEnumerable<Received> received)
        {
            Dictionary<string, JsonElement> sessions = new Dictionary<string, JsonElement>();
            HashSet<(string, decimal)> laps = new HashSet<(string, decimal)>();

            foreach (Received item in received)
            {
                if (item.Route == "/api/v2/Telemetry/SaveSession" && item.Body.ValueKind == JsonValueKind.Object)
                {
                    string strSession = Text(item.Body, "sessionGUID");
                    sessions[strSession] = item.Body;
                    if (item.Body.TryGetProperty("lapData", out JsonElement lapData) && lapData.ValueKind == JsonValueKind.Array)
                        foreach (JsonElement lap in lapData.EnumerateArray())
                            laps.Add((strSession, Number(lap, "lap")));
                }
                else if (item.Route == "/api/v2/Telemetry/SaveAnalysisLap" && item.Body.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement lap in item.Body.EnumerateArray())
                        laps.Add((Text(lap, "SessionGUID"), Number(lap, "Lap")));
                }
            }

            List<JsonElement> races = sessions.Values.Where(e => Number(e, "sessionType") == 5).ToList();
            List<decimal> raceFinishes = races.Select(e => Number(e, "positionFinish")).Where(e => e > 0).ToList();
            List<decimal> qualifyingFinishes = sessions.Values.Where(e => Number(e, "sessionType") == 3).Select(e => Number(e, "positionFinish")).Where(e => e > 0).ToList();

            return new
            {
                PendingFriendRequests = 0,
                Races = races.Count,
                Poles = races.Count(e => Number(e, "positionStart") == 1),
                Wins = races.Count(e => Number(e, "positionFinish") == 1),
                Podiums = races.Count(e => Number(e, "positionFinish") >= 1 && Number(e, "positionFinish") <= 3),
                TotalLaps = laps.Count,
                TotalDistanceM = laps.Sum(e => sessions.TryGetValue(e.Item1, out JsonElement session) ? Number(session, "trackLen") : 0),
                AvgQualifyingPosition = qualifyingFinishes.Count == 0 ? 0 : Math.Round(qualifyingFinishes.Average(), 2),
                AvgRaceFinishPosition = raceFinishes.Count == 0 ? 0 : Math.Round(raceFinishes.Average(), 2)
            };
        }

        private static decimal Number(JsonElement element, string strName) =>
            element.ValueKind == JsonValueKind.Object && element.TryGetProperty(strName, out JsonElement value) && value.ValueKind == JsonValueKind.Number ? value.GetDecimal() : 0;

        private static string Text(JsonElement element, string strName) =>
            element.ValueKind == JsonValueKind.Object && element.TryGetProperty(strName, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : "";

        private class Account
        {
            public string UserName { get; set; }
            public string Password { get; set; }
        }

        private record Received(string Route, string User, JsonElement Body);

        /// <summary>
        /// One stored dashboard or page, as the app posts it; Delete reads only DataType and DataID.
        /// </summary>
        private record UserData(Guid DataID, int DataType, int DataVersion, string Description, string DataJson, DateTime LastUpdatedDateTimeUTC);

        /// <summary>
        /// A device as the app posts it, with the time of its last update.
        /// </summary>
        private class Device
        {
            public string DeviceID { get; set; }
            public string Description { get; set; }
            public string DisplayName { get; set; }
            public string OSName { get; set; }
            public string OSVersion { get; set; }
            public int DisplayWidth { get; set; }
            public int DisplayHeight { get; set; }
            public decimal DisplayDensity { get; set; }
            public string DeviceIdiom { get; set; }
            public DateTimeOffset LastLoginDateTimeUTC { get; set; }
        }
    }
}
