/*
 * Signs in, opens the licence offer and tries each way to a licence: the trial, restoring
 * purchases and launching a game. Each attempt must end in a refusal dialog. The assertions read
 * each dialog's text from the transcript slice between the step that opened it and the tap that
 * closed it.
 */
using System.Linq;
using LanteTor.Tests.Service;
using Xunit;

namespace LanteTor.Tests.Host
{
    /// <summary>
    /// The subscription page against a service that offers a licence but grants none and a store
    /// that answers unpaid.
    /// </summary>
    public class SubscriptionTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public SubscriptionTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public void SubscriptionPage_ShowsTheOffer_RefusesTheTrial_AndTheAppStaysUnlicensed()
        {
            using var host = new HostRun();
            // The first dialog appears while the offer page loads, so show can capture the offer
            // only after that dialog is closed. The last steps go back home and launch a game,
            // which the unlicensed app must refuse.
            string strScreen = host.Run(_standIn.Address, HostRun.SignIn.Concat(new[]
            {
                "tap Explore License Options", "wait 10 Licensing Error", "tap OK", "wait 2", "show",
                "tap Start 14 Day Trial", "wait 5 TrialTermsAndConditionsPage", "tap CheckBox", "tap START TRIAL", "wait 10 Licensing Error", "tap OK", "wait 1",
                "tap RESTORE PURCHASES", "wait 10 Restore Subscriptions", "tap OK", "wait 2",
                "tap btnBack", "wait 10 No Active Subscription", "tap \\uf359", "wait 10 MainPage", "tap LAUNCH", "wait 3", "tap Launch", "wait 5 Upgrade Required",
            }).ToArray());

            // The offer from the service; the store has no products, so no price and no purchase.
            string strLoaded = HostRun.After(strScreen, "tap Explore License Options", "tap OK");
            Assert.Contains(HostRun.Page("SubscriptionPurchasePage"), strLoaded);
            Assert.Contains("The products could not be downloaded.", strLoaded);
            string strOffer = HostRun.After(strScreen, "show", "tap Start 14 Day Trial");
            Assert.Contains("Label #lblHeader \"LanteTor Pro\"", strOffer);
            Assert.Contains("Label \"Session recording and upload\"", strOffer);
            // With no store price the monthly label shows dashes and both buy buttons are
            // disabled, even though the offer's name and features are shown.
            Assert.Contains("Label #lblPriceMonthly \"--\"", strOffer);
            Assert.Contains("Button #btnBuyMonthly \"Buy\" [disabled]", strOffer);
            Assert.Contains("Button #btnBuyYearly \"Buy\" [disabled]", strOffer);
            // The trial's terms, then the service's refusal; no purchase to restore.
            Assert.Contains("A free trial for 14 days.", HostRun.After(strScreen, "tap Start 14 Day Trial", "tap CheckBox"));
            // Only the start of the message is fixed; nothing after the colon is checked.
            Assert.Contains("The trial could not be activated: ", HostRun.After(strScreen, "tap START TRIAL", "tap OK"));
            Assert.Contains("No subscriptions were found.", HostRun.After(strScreen, "tap RESTORE PURCHASES", "tap OK"));
            Assert.Contains("Label \"No Active Subscription\"", HostRun.After(strScreen, "tap btnBack", "tap \\uf359"));
            Assert.Contains("Your licence does not include this game.", HostRun.After(strScreen, "tap Launch"));
        }
    }
}
