/*
 * Builds a new reader for the chosen game, handing each reader the player name and licence. The
 * relay flag is tested before the game, so a relay request fails for every game. Games without a
 * case in the switch also fail, and both failures throw NotSupportedException.
 */
using System;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.ACUDP;
using TelemetryInterfaces.PCARS2;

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
                case GameInterfaces.F1_2022:
                    return new F12022.DataManager(defaultPlayerName, licensing, consoleIPAddress);
                case GameInterfaces.ASSETTO_CORSA_UDP:
                    return new ACUDP_InterfaceReader(gameInterface, "Assetto Corsa", defaultPlayerName, licensing, consoleIPAddress);
                // One reader type serves Project CARS 2, Project CARS 3 and AutoMobilista 2; only
                // the game and display name differ. All three get the same UDP port constant and
                // no console IP address.
                case GameInterfaces.PROJECT_CARS_2:
                    return new PCARS2_UDPInterfaceReader(gameInterface, "Project CARS 2", PCARS2_PacketConstants._UDP_PORT_, defaultPlayerName, licensing);
                case GameInterfaces.PROJECT_CARS_3:
                    return new PCARS2_UDPInterfaceReader(gameInterface, "Project CARS 3", PCARS2_PacketConstants._UDP_PORT_, defaultPlayerName, licensing);
                case GameInterfaces.AMS2:
                    return new PCARS2_UDPInterfaceReader(gameInterface, "AutoMobilista 2", PCARS2_PacketConstants._UDP_PORT_, defaultPlayerName, licensing);
                // Unlike the F1 22 reader, the F1 23 reader is given its port explicitly, here its
                // own default.
                case GameInterfaces.F1_2023:
                    return new F12023.DataManager(F12023.DataManager._DEFAULT_PORT_, defaultPlayerName, licensing, consoleIPAddress);
                // Any game without a case here throws, so supporting a new game means adding its
                // case.
                default:
                    throw new NotSupportedException($"No reader for {gameInterface}");
            }
        }
    }
}
