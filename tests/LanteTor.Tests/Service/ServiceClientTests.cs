/*
 * Exercises the SyreBex sync client against the in-process service that StandInFixture starts. It
 * covers sign-in with the right and wrong password, session and lap uploads arriving on their
 * routes under the signed-in user, and how each failed upload maps to a result code and retry
 * delay. Every test builds its own TokenHelper from the fixture, but the fixture's log of received
 * posts is shared by the whole class.
 */
using SyreBex.BindingModels;
using SyreBex.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace LanteTor.Tests.Service
{
    public class ServiceClientTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture _standIn;

        public ServiceClientTests(StandInFixture standIn) { _standIn = standIn; }

        [Theory]
        [InlineData(StandInFixture.Password, true)]
        [InlineData("wrong-password", false)]
        public async Task Login_GivesATokenOnlyForTheRightPassword(string password, bool bSignedIn)
        {
            var helper = _standIn.NewTokenHelper(password);

            // The three assertions move together: a refused login must return false, leave
            // AccessToken empty and set LastErrorMessage.
            Assert.Equal(bSignedIn, await helper.Login(TimeSpan.FromSeconds(10)));
            Assert.Equal(bSignedIn, !string.IsNullOrEmpty(helper.AccessToken));
            Assert.Equal(bSignedIn, helper.LastErrorMessage == null);
        }

        [Fact]
        public async Task SessionAndLap_ArePostedWithTheUsersToken()
        {
            var sync = new SyncInterface_Telemetry(_standIn.NewTokenHelper());
            Guid sessionID = Guid.NewGuid();

            Assert.Equal(SyncResultCode.Success, (await sync.Sync(new Telemetry_SessionBindingModel() { SessionGUID = sessionID })).ResultCode);
            Assert.Equal(SyncResultCode.Success, (await sync.Sync(new List<Analysis_LapBindingModel>() { new Analysis_LapBindingModel() { SessionGUID = sessionID, Lap = 3 } })).ResultCode);

            // The fixture's log holds posts from every test in the class, so only entries whose
            // text contains this test's fresh session GUID are kept.
            var received = (await _standIn.Received()).Where(e => e.ToString().Contains(sessionID.ToString())).ToList();
            // Checks order as well as routes: the session post must come before the lap post.
            Assert.Equal(new[] { "/api/v2/Telemetry/SaveSession", "/api/v2/Telemetry/SaveAnalysisLap" }, received.Select(e => (string)e["route"]));
            Assert.All(received, e => Assert.Equal(StandInFixture.User, (string)e["user"]));
        }

        /// <summary>
        /// Status 0 stands for no token at all (the login is refused).
        /// </summary>
        [Theory]
        [InlineData(400, SyncResultCode.ServerRejected, null)]
        [InlineData(401, SyncResultCode.Failed, 1)]
        [InlineData(500, SyncResultCode.Failed, 900)]
        [InlineData(503, SyncResultCode.Failed, 60)]
        [InlineData(0, SyncResultCode.Failed, 900)]
        public async Task FailedUpload_GivesItsRetryRule(int status, SyncResultCode code, int? retrySeconds)
        {
            // Status 0 arms no server failure; instead the helper signs in with the wrong
            // password, so there is no token.
            var helper = _standIn.NewTokenHelper(status == 0 ? "wrong-password" : StandInFixture.Password);
            // FailNext makes the service answer the next request with this status.
            if (status != 0) await _standIn.FailNext(status);

            SyncResult result = await new SyncInterface_Telemetry(helper).Sync(new Telemetry_SessionBindingModel());

            Assert.Equal(code, result.ResultCode);
            // The cast keeps a null RetryDelay as null. For example, 503 must give 60 and 400 must
            // give no delay at all.
            Assert.Equal(retrySeconds, (int?)result.RetryDelay?.TotalSeconds);
            // Only a 401 or a refused login clears the token. 400, 500 and 503 keep it.
            Assert.Equal(status == 0 || status == 401, helper.AccessToken == null);
        }
    }
}
