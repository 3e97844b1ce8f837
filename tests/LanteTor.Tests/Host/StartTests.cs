/*
 * Starts the app once, signs in and checks from the captured screens that the splash, login and
 * home pages appeared in that order.
 */
using System.Linq;
using LanteTor.Tests.Service;
using Xunit;

namespace LanteTor.Tests.Host
{
    /// <summary>
    /// The app from MainActivity in the Android host, against the service stand-in.
    /// </summary>
    public class StartTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public StartTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public void Start_ShowsTheSplash_ThenTheLoginPage_AndSignInLeadsHome()
        {
            using var host = new HostRun();
            string strScreen = host.Run(_standIn.Address, HostRun.SignIn.Append("show").ToArray());

            int iSplash = strScreen.IndexOf(HostRun.Page("SplashScreenPage")), iLogin = strScreen.IndexOf(HostRun.Page("LoginPage")), iHome = strScreen.IndexOf(HostRun.Page("MainPage"));
            // IndexOf gives -1 for a page never shown, so a missing login or home page fails this
            // check just as a wrong order does.
            Assert.True(iSplash >= 0 && iSplash < iLogin && iLogin < iHome, strScreen);
            Assert.Contains("No active license", strScreen.Substring(iHome));
        }
    }
}
