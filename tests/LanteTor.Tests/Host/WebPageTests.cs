/*
 * Checks where each link leads. The login page's two links, the home page's analysis icon and the
 * terms link in settings each open the web view page at their own address. The support mail link
 * goes to the system launcher instead. Each web view is closed with the same icon tap, which
 * returns to the page it was opened from.
 */
using System.Linq;
using System.Text.RegularExpressions;
using LanteTor.Tests.Service;
using Xunit;

namespace LanteTor.Tests.Host
{
    /// <summary>
    /// Pages that open an address: the web view page and the launcher.
    /// </summary>
    public class WebPageTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public WebPageTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public void ForgotPasswordAndCreateAccount_OpenTheWebViewPageWithTheirAddresses()
        {
            using var host = new HostRun();
            string strScreen = host.Run(_standIn.Address,
                "tap I FORGOT MY PASSWORD", "wait 10 webView", "tap \\uf057", "wait 10 LoginPage",
                "tap CREATE ONE", "wait 10 webView", "tap \\uf057", "wait 10 LoginPage");

            string strForgot = HostRun.After(strScreen, "tap I FORGOT MY PASSWORD", "tap \\uf057");
            Assert.Contains(HostRun.Page("WebViewPage"), strForgot);
            Assert.Contains("WebView #webView <https://cloud.vendor.example/Account/ForgotPassword>", strForgot);
            Assert.Contains("WebView #webView <https://cloud.vendor.example/Account/Register>", HostRun.After(strScreen, "tap CREATE ONE", "tap \\uf057"));
            // Narrowing twice takes the text after the close that follows CREATE ONE, so the login
            // page found is the one reached from the second web view, not the first.
            Assert.Contains(HostRun.Page("LoginPage"), HostRun.After(HostRun.After(strScreen, "tap CREATE ONE"), "tap \\uf057"));
        }

        [Fact]
        public void AnalysePage_AndTheSettingsLinks_OpenTheirAddresses()
        {
            using var host = new HostRun();
            string strScreen = host.Run(_standIn.Address, HostRun.SignIn.Concat(new[]
            {
                "tap \\uf201", "wait 10 webView", "tap Close", "tap \\uf057", "wait 10 MainPage",
                "tap SETTINGS", "wait 10 MoreOptionsPage", "tap TERMS OF SERVICE", "wait 10 webView", "tap \\uf057", "wait 10 MoreOptionsPage",
                "tap support@helpdesk.example", "wait 1",
            }).ToArray());

            string strAnalyse = HostRun.After(strScreen, "tap \\uf201", "tap Close");
            Assert.Contains(HostRun.Page("AnalysePage"), strAnalyse);
            // The token in the analysis address is not a value the test knows in advance, so it is
            // matched by pattern: exactly 32 lowercase hex characters.
            Assert.Matches(new Regex("WebView #webView <https://analysis-portal\\.example/App/RedirectToSessionHistory\\?token=[0-9a-f]{32}>"), strAnalyse);
            Assert.Contains("WebView #webView <https://www.vendor.example/tos>", HostRun.After(strScreen, "tap TERMS OF SERVICE", "tap \\uf057"));
            // A mail link opens no web view; the host records it as a launcher call with a mailto
            // address.
            Assert.Contains("[launcher] open mailto:support@helpdesk.example", HostRun.After(strScreen, "tap support@helpdesk.example"));
        }
    }
}
