using System.Linq;
using LanteTor.Tests.Service;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace LanteTor.Tests.Host
{
    /// <summary>
    /// The account page, its licence history and deleting the account.
    /// </summary>
    public class AccountTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Shared with any other test in this class through IClassFixture.
        /// </summary>
        readonly StandInFixture _standIn;

        public AccountTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public void AccountPage_ShowsTheAccountWithNoActiveLicence_AndAnEmptyLicenceHistory()
        {
            using var host = new HostRun();
            // SignIn ends by waiting for the home page, so the account steps begin there.
            string strScreen = host.Run(_standIn.Address, HostRun.SignIn.Concat(new[]
            {
                "tap \\uf007", "wait 10 No Active Subscription", "tap View Purchase History", "wait 10 LicenseHistoryPage", "wait 3", "show", "back", "wait 10 AccountPage",
            }).ToArray());

            // The output between the first tap and View Purchase History, which is where the
            // account page was printed.
            string strAccount = HostRun.After(strScreen, "tap \\uf007", "tap View Purchase History");
            Assert.Contains(HostRun.Page("AccountPage"), strAccount);
            Assert.Contains("Label \"" + StandInFixture.User + "\"", strAccount);
            // The exact newline and six-space indent are part of the match, so the item's label
            // must follow directly on the next line.
            Assert.Contains("item 0: StackLayout\n      Label \"No Active Subscription\"", strAccount);
            Assert.DoesNotContain("item 1:", strAccount);
            // The only show is on the history page; slicing up to back keeps the account page that
            // follows out of it.
            string strHistory = HostRun.After(strScreen, "show", "back");
            Assert.Contains(HostRun.Page("LicenseHistoryPage"), strHistory);
            Assert.Contains("CollectionView #collectionViewPermanent", strHistory);
            Assert.DoesNotContain("item 0:", strHistory);
            Assert.DoesNotContain("Loading", strHistory);
            // After with no end returns everything after the first back.
            Assert.Contains(HostRun.Page("AccountPage"), HostRun.After(strScreen, "back"));
        }

        [Fact]
        public void DeleteAccount_RefusesAWrongPassword_ThenDeletesTheAccount_AndSignInIsRefused()
        {
            // Its own stand-in: the account is gone for the rest of the stand-in's run.
            WebApplication standIn = ServiceStandIn.Program.Start(0);
            try
            {
                using var host = new HostRun();
                // The last two SignIn commands type the email and password again, without its wait
                // for the home page, and the script then waits for the failure dialog instead.
                string strScreen = host.Run(standIn.Urls.First(), HostRun.SignIn.Concat(new[]
                {
                    "tap \\uf007", "wait 10 AccountPage", "tap DELETE ACCOUNT", "wait 10 DeleteAccountConfirmationPage",
                    "type Entry wrong-password", "tap CheckBox", "tap DELETE ACCOUNT", "wait 10 Account Error", "tap OK", "wait 1",
                    "tap DELETE ACCOUNT", "wait 10 DeleteAccountConfirmationPage",
                    "type Entry " + StandInFixture.Password, "tap CheckBox", "tap DELETE ACCOUNT", "wait 10 Account Deleted", "tap OK", "wait 10 LoginPage",
                }).Concat(HostRun.SignIn.Take(2)).Append("wait 10 Sign In Failed").ToArray());

                // The wrong-password slice ends where the correct password is typed.
                Assert.Contains("The password is incorrect.", HostRun.After(strScreen, "type Entry wrong-password", "type Entry " + StandInFixture.Password));
                // The search starts after the correct password, so it finds the second sign-in,
                // not the first.
                string strDeleted = HostRun.After(strScreen, "type Entry " + StandInFixture.Password, HostRun.SignIn[0]);
                Assert.Contains("Your account has been deleted.", strDeleted);
                Assert.Contains(HostRun.Page("LoginPage"), strDeleted);
                // IndexOf finds the first typing of the password, from the original sign-in, and
                // the slice runs to the end, so it includes the later refusal.
                Assert.Contains("The user name or password is incorrect.", HostRun.After(strScreen, HostRun.SignIn[1]));
            }
            finally
            {
                // Waited synchronously because the test method is not async.
                standIn.DisposeAsync().AsTask().Wait();
            }
        }
    }
}
