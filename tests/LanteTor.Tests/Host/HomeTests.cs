using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LanteTor.Tests.Service;
using Xunit;

namespace LanteTor.Tests.Host
{
    /// <summary>
    /// The home page after signing in.
    /// </summary>
    public class HomeTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public HomeTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task Home_ShowsNoLicenceStatisticsAndVersion_AndANewerVersionOfTheApp()
        {
            // Set before the host starts, so the update dialog appears right after sign-in.
            await _standIn.AnswerAppVersion(1, 1);
            using var host = new HostRun();
            string strScreen = host.Run(_standIn.Address, HostRun.SignIn.Concat(new[] { "wait 10 Update Available", "tap OK", "wait 10 0 km", "show" }).ToArray());

            // The dialog text is taken from the password step up to dismissing it.
            Assert.Contains("A new version of the app is available.", HostRun.After(strScreen, HostRun.SignIn[1], "tap OK"));
            string strHome = HostRun.After(strScreen, "show");
            Assert.Contains(HostRun.Page("MainPage"), strHome);
            // Without a licence: the no-licence grid, not the licence, user and storage rows.
            Assert.Contains("No active license", strHome);
            Assert.Contains("Button \"Explore License Options\"", strHome);
            Assert.DoesNotContain("gridLicensed", strHome);
            // \s+ lets each value sit on the line after its label.
            Assert.Matches(new Regex("Label \"Races\"\\s+Label \"0\""), strHome);
            Assert.Matches(new Regex("Label \"Distance covered\"\\s+Label \"0 km\""), strHome);
            Assert.Contains("Label #lblVersion \"1.0.0\"", strHome);
        }
    }
}
