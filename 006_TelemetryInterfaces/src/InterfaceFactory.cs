using System;
using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces
{
    /// <summary>
    /// Creates the reader for a game.
    /// </summary>
    public static class InterfaceFactory
    {
        /// <summary>
        /// Throws NotSupportedException for a game that has no reader in this build, and for a
        /// reader through the PC relay (RSTX), whose transport is not part of this build.
        /// </summary>
        public static IInterfaceReader NewInterface(GameInterfaces gameInterface, InterfaceReaderOptions options, string defaultPlayerName,
            bool bCreateAsRSTXReader, IInterfaceLicensing licensing, string consoleIPAddress = null)
        {
            if (bCreateAsRSTXReader)
            {
                throw new NotSupportedException($"No relay (RSTX) reader for {gameInterface}");
            }

            switch (gameInterface)
            {
                case GameInterfaces.F1_2023:
                    return new F12023.DataManager(F12023.DataManager._DEFAULT_PORT_, defaultPlayerName, licensing, consoleIPAddress);
                default:
                    throw new NotSupportedException($"No reader for {gameInterface}");
            }
        }
    }
}
