/*
 * Drives one phone through two app starts that share its documents folder. The first start tries
 * the login page with fields missing, then with a wrong password, then with the right one and
 * remember-me ticked. The second start must sign in without typing and then sign out. After each
 * start the settings file is read back to see what password is kept.
 */
using System.IO;
using System.Linq;
using LanteTor.Shared.Models;
using LanteTor.Tests.Service;
using Newtonsoft.Json;
using Xunit;

namespace LanteTor.Tests.Host
{
    /// <summary>
    /// Signing in on the login page, remembered credentials at the next start, and signing out.
    /// </summary>
    public class SignInTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public SignInTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// Reads the settings file the app wrote in the host's documents folder and returns the
        /// decrypted password, so it can be compared with the plain password the fixture signs in
        /// with.
        /// </summary>
        static string StoredPassword(HostRun host) =>
            JsonConvert.DeserializeObject<Settings>(File.ReadAllText(Path.Combine(host.Documents, "lantetor.settings"))).DecryptSelvoVanPassword();

        [Fact]
        public void SignIn_RefusesEmptyFieldsAndAWrongPassword_RemembersTheCredentials_ForTheNextStart_UntilSignOut()
        {
            using var host = new HostRun();
            string strFirst = host.Run(_standIn.Address,
                "tap btnLogin", "wait 5 Incomplete", "tap Close",
                "type valueEmail " + StandInFixture.User, "tap btnLogin", "wait 5 Incomplete", "tap Close",
                "type valuePassword wrong-password", "wait 10 Sign In Failed", "tap Close",
                "tap cbRememberMe", "type valuePassword " + StandInFixture.Password, "wait 15 MainPage");

            Assert.Contains("That is not a valid email address.", HostRun.After(strFirst, "tap btnLogin", "tap Close"));
            Assert.Contains("Enter your password.", HostRun.After(strFirst, "type valueEmail " + StandInFixture.User, "tap Close"));
            Assert.Contains("The user name or password is incorrect.", HostRun.After(strFirst, "type valuePassword wrong-password", "tap Close"));
            Assert.Contains(HostRun.Page("MainPage"), HostRun.After(strFirst, "type valuePassword " + StandInFixture.Password));
            // Remember-me was ticked, so after the first run the correct password must be in the
            // settings file.
            Assert.Equal(StandInFixture.Password, StoredPassword(host));

            // The next start on the same phone signs in by itself; signing out goes back to the
            // login page and forgets the password.
            string strNext = host.Run(_standIn.Address, "wait 15 MainPage", "tap \\uf2f5", "wait 10 LoginPage", "show");

            Assert.Contains(HostRun.Page("MainPage"), HostRun.After(strNext, "wait 15 MainPage", "tap \\uf2f5"));
            string strLogin = HostRun.After(strNext, "show");
            Assert.Contains(HostRun.Page("LoginPage"), strLogin);
            Assert.Contains("Entry #valuePassword (hint \"Password\")", strLogin);
            // After sign-out the stored password is cleared, matching the blank password entry the
            // login page shows above.
            Assert.Equal("", StoredPassword(host));
        }
    }
}
