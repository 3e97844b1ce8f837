using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using SyreBex.Helpers;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace LanteTor.Tests.Service
{
    /// <summary>
    /// The service stand-in, started in-process on a free loopback port for one test class.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        public const string User = "driver@example.test", Password = "standin-password";
        private static readonly HttpClient _client = new HttpClient();
        private readonly WebApplication _app = ServiceStandIn.Program.Start(0);

        public string Address => _app.Urls.First();

        public TokenHelper NewTokenHelper(string password = Password) =>
            new TokenHelper(User, password, "device-1", "RSDASR", "1.0") { ServiceAddress = Address };

        /// <summary>
        /// Polls for up to 5 s until at least `count` posts have arrived.
        /// </summary>
        public async Task<JArray> Received(int count = 0)
        {
            JArray received;
            for (int i = 0; (received = JArray.Parse(await _client.GetStringAsync(Address + "/standin/received"))).Count < count && i < 50; i++)
                await Task.Delay(100);
            return received;
        }

        public Task FailNext(int status) => _client.PostAsync(Address + "/standin/fail-next/" + status, null);

        public Task AnswerAppVersion(int major, int minor) => _client.PostAsync(Address + $"/standin/app-version/{major}.{minor}", null);

        public void Dispose() => _app.DisposeAsync().AsTask().Wait();
    }
}
