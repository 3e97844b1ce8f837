using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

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
        /// Runs the host until its commands end. They are typed once the splash has given way to the
        /// next page (no video plays here, so the splash waits out its own time limit).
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
                var output = new StringBuilder();
                host.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                host.BeginOutputReadLine();
                var error = host.StandardError.ReadToEndAsync();
                SpinWait.SpinUntil(() => { lock (output) return Regex.IsMatch(output.ToString(), @"-- page\r?\n(?!SplashScreenPage)\w"); }, TimeSpan.FromSeconds(120));
                foreach (var strCommand in commands.Append("quit"))
                    host.StandardInput.WriteLine(strCommand);
                host.StandardInput.Close();
                if (!host.WaitForExit(120000))
                    host.Kill(true);
                host.WaitForExit();
                lock (output) return output + error.Result;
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
            "type valueEmail " + Service.StandInFixture.User, "type valuePassword " + Service.StandInFixture.Password, "tap btnLogin", "wait 5",
        };
    }
}
