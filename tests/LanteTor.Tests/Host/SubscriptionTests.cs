using System.Linq;
using LanteTor.Tests.Service;
using Xunit;

namespace LanteTor.Tests.Host
{
    /// <summary>
    /// The subscription page against a service that offers no products and a store that answers
    /// unpaid.
    /// </summary>
    public class SubscriptionTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public SubscriptionTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public void SubscriptionPage_WithNoProducts_ReportsIt_AndTheAppStaysUnlicensed()
        {
            using var host = new HostRun();
            string strScreen = host.Run(_standIn.Address, HostRun.SignIn.Concat(new[]
            {
                "tap Explore License Options", "wait 10 Licensing Error", "tap OK", "wait 10 MainPage", "wait 10 0 km", "show",
            }).ToArray());

            string strPage = HostRun.After(strScreen, "tap Explore License Options", "tap OK");
            Assert.Contains(HostRun.Page("SubscriptionPurchasePage"), strPage);
            Assert.Contains("The licence information could not be downloaded.", strPage);
            string strHome = HostRun.After(strScreen, "show");
            Assert.Contains(HostRun.Page("MainPage"), strHome);
            Assert.Contains("No active license", strHome);
        }
    }
}
