using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanteTor.Tests.Service;
using Xunit;

namespace LanteTor.Tests.Host
{
    /// <summary>
    /// The app's exception traces: written in the host's folder, sent to the service once signed in.
    /// </summary>
    public class LogUploadTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public LogUploadTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task AHandledException_IsWrittenUnderTheHostsFolder_AndReachesTheServiceAfterSignIn()
        {
            using var host = new HostRun();
            // A damaged settings file: the app starts on new settings and logs the exception.
            Directory.CreateDirectory(host.Documents);
            File.WriteAllText(Path.Combine(host.Documents, "lantetor.settings"), "{ damaged");
            string strTraces = Path.Combine(host.Documents, "Logs", "ExceptionTrace");

            Task<string> run = Task.Run(() => host.Run(_standIn.Address, HostRun.SignIn));
            bool bWritten = false;
            while (!bWritten && !run.IsCompleted)
            {
                bWritten = Directory.Exists(strTraces) && Directory.GetFiles(strTraces, "*.trace").Length > 0;
                await Task.Delay(100);
            }
            string strScreen = await run;

            Assert.True(bWritten, strScreen);
            var trace = Assert.Single(await _standIn.Received(1));
            Assert.Equal("/api/v2/ExceptionTrace/Add", (string)trace["route"]);
            Assert.Equal(StandInFixture.User, (string)trace["user"]);
            Assert.Contains("Load Exception", (string)trace["body"]["ExceptionMessage"]);
            // Sent, so no longer kept on the phone.
            Assert.Empty(Directory.GetFiles(strTraces, "*.trace"));
        }
    }
}
