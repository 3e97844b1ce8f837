using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace LanteTor.Tests.Host
{
    /// <summary>
    /// The start as a person makes it: the Android host (stubs/AndroidHost) runs the app in its own
    /// process against the service stand-in, with typed commands; what the screen printed comes back.
    /// </summary>
    public sealed class HostRun : IDisposable
    {
        /// <summary>
        /// The host's data folder (HOME and PNGs); a second run with the same folder is the app's
        /// next start on the same phone.
        /// </summary>
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "lantetor-host-" + Guid.NewGuid().ToString("N"));

        public string Documents => Path.Combine(DataFolder, "home", "Documents");

        /// <summary>
        /// Runs the host until its commands end; the splash is waited out first (no video plays
        /// here), up to the login page.
        /// </summary>
        public string Run(string serviceAddress, params string[] commands)
        {
            string strHost = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "LanteTor.Tests"), Path.Combine("stubs", "AndroidHost")), "AndroidHost.dll");
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(strHost);
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(DataFolder);
            start.Environment["LANTETOR_SERVICE_ADDRESS"] = serviceAddress;
            start.Environment["LANTETOR_NETWORK_PROBE_ADDRESS"] = "127.0.0.1";
            using (var host = Process.Start(start))
            {
                var error = host.StandardError.ReadToEndAsync();
                foreach (var strCommand in new[] { "wait 60 LoginPage" }.Concat(commands).Append("quit"))
                    host.StandardInput.WriteLine(strCommand);
                host.StandardInput.Close();
                string strOutput = host.StandardOutput.ReadToEnd();
                if (!host.WaitForExit(120000))
                    host.Kill(true);
                return strOutput + error.Result;
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        }

        /// <summary>
        /// Signs in with the stand-in's account; the home page follows.
        /// </summary>
        public static readonly string[] SignIn =
        {
            "type valueEmail " + Service.StandInFixture.User, "type valuePassword " + Service.StandInFixture.Password, "wait 15 MainPage",
        };

        /// <summary>
        /// How the screen print starts when page is the page in view.
        /// </summary>
        public static string Page(string strPage) => "-- page\n" + strPage + "\n";

        /// <summary>
        /// What the host printed after the command (its "> " line), up to the next command given
        /// as until; the whole rest when until is null or not found.
        /// </summary>
        public static string After(string strScreen, string strCommand, string strUntil = null)
        {
            int iStart = strScreen.IndexOf("> " + strCommand + "\n", StringComparison.Ordinal);
            Assert.True(iStart >= 0, $"no command \"{strCommand}\" in:\n{strScreen}");
            string strRest = strScreen.Substring(iStart + strCommand.Length + 3);
            int iEnd = strUntil == null ? -1 : strRest.IndexOf("> " + strUntil + "\n", StringComparison.Ordinal);
            return iEnd < 0 ? strRest : strRest.Substring(0, iEnd);
        }
    }
}
