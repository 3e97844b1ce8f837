/*
 * Checks logging in two ways. A LogWriter with a file logger writes a message into a fresh
 * temporary folder only when the message's severity reaches the logger's Warning level.
 * LogFactory, once initialised with a token helper from StandInFixture, posts a logged exception
 * to the ExceptionTrace route under the fixture's user.
 */
using LanteTor.Tests.Service;
using SelroLix.Shared.Logging;
using SyreBex.AppLogging;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace LanteTor.Tests.Logging
{
    /// <summary>
    /// The only test class that initialises LogFactory, which may be done once per process.
    /// </summary>
    public class LoggingTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture _standIn;

        public LoggingTests(StandInFixture standIn) { _standIn = standIn; }

        /// <summary>
        /// A new GUID-named folder per call keeps each test's log files apart from every other run.
        /// </summary>
        private static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lantetor-tests", Guid.NewGuid().ToString("N"))).FullName;

        [Theory]
        [InlineData(LogSeverity.Warning, true)]
        [InlineData(LogSeverity.Normal, false)]
        public void FileTarget_KeepsMessagesFromItsLevelUp(LogSeverity severity, bool bLogged)
        {
            string strFolder = NewFolder();
            // The using block ends before the folder is read, so the writer is disposed first.
            using (var writer = new LogWriter())
            {
                writer.AddLogger_File(LogSeverity.Warning, LogSeverity.Debug, strFolder, "app.log");
                writer.WriteToLog(severity, LogCategory.General, "", "Test", "", "", "fuel low");
            }

            // Searches every file in the folder, whatever name the logger gave it.
            Assert.Equal(bLogged, Directory.GetFiles(strFolder).Any(f => File.ReadAllText(f).Contains("fuel low")));
        }

        [Fact]
        public async Task Exception_IsPostedAsATraceWithTheToken()
        {
            LogFactory.Initialise("LanteTor.Tests", "device-1", NewFolder(), _standIn.NewTokenHelper());

            LogFactory.CreateLogger(LogCategory.Telemetry, "Test").AddExceptionLog("reader failed", new InvalidOperationException("socket closed"));

            var trace = Assert.Single(await _standIn.Received(1));
            Assert.Equal("/api/v2/ExceptionTrace/Add", (string)trace["route"]);
            Assert.Equal(StandInFixture.User, (string)trace["user"]);
            Assert.Contains("socket closed", (string)trace["body"]["ExceptionStackTrace"]);
        }
    }
}
