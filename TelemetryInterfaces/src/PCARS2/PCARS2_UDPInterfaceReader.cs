using System.Collections.Generic;
using System.IO;
using System.Net;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.PCARS2.Packets;

namespace TelemetryInterfaces.PCARS2
{
    /// <summary>
    /// The PCARS2 UDP format (Project CARS 2 and 3, AutoMobilista 2), which the game broadcasts
    /// unasked. Each datagram is dispatched on the packet type in its header. This build decodes
    /// the race definition, timings, time stats and the vehicle and class names that timings look
    /// up; the other packet types are ignored.
    /// </summary>
    public class PCARS2_UDPInterfaceReader : UDPInterfaceReaderBase
    {
        readonly PCARS2_PacketBase _header = new PCARS2_PacketBase();
        readonly PCARS2_Packet_sRaceData _raceData = new PCARS2_Packet_sRaceData();
        readonly PCARS2_Packet_sTimingsData _timings = new PCARS2_Packet_sTimingsData();
        readonly PCARS2_Packet_sTimeStatsData _timeStats = new PCARS2_Packet_sTimeStatsData();
        readonly PCARS2_Packet_sParticipantVehicleNamesData _vehicleNames = new PCARS2_Packet_sParticipantVehicleNamesData();
        readonly PCARS2_Packet_sVehicleClassNamesData _classNames = new PCARS2_Packet_sVehicleClassNamesData();
        readonly Dictionary<ushort, PCARS2_sVehicleInfo> _vehicleInfo = new Dictionary<ushort, PCARS2_sVehicleInfo>();
        readonly Dictionary<uint, string> _classInfo = new Dictionary<uint, string>();

        public PCARS2_UDPInterfaceReader(GameInterfaces gameInterface, string gameName, int port, string defaultPlayerName, IInterfaceLicensing licensing)
            : base(gameInterface, gameName, port, defaultPlayerName, licensing, null)
        {
        }

        /// <summary>
        /// Name packets only fill the lookups, so they apply no frame.
        /// </summary>
        protected override bool ProcessDatagram(MemoryStream ms, IPEndPoint remote)
        {
            var r = new BinaryReader(ms);
            _header.PopulateHeader(r);
            ms.Position = 0;

            switch (_header.PacketType)
            {
                case PCARS2_PacketConstants._PACKET_TYPE_RACE_DEFINITION_:
                    _raceData.Populate(r);
                    _raceData.Update(_telemetry, GameInterface);
                    return true;
                case PCARS2_PacketConstants._PACKET_TYPE_TIMINGS_:
                    _timings.Populate(r);
                    _timings.UpdateTelemetry(_telemetry, _vehicleInfo, _classInfo);
                    _telemetry.UpdateRaceStatistics();
                    return true;
                case PCARS2_PacketConstants._PACKET_TYPE_TIME_STATS_:
                    _timeStats.Populate(r);
                    _timeStats.UpdateTelemetry(_telemetry);
                    return true;
                case PCARS2_PacketConstants._PACKET_TYPE_PARTICIPANT_VEHICLE_NAMES_:
                    if (ms.Length == PCARS2_PacketBase._PACKET_VEHICLE_CLASS_NAMES_DATA_SIZE_)
                    {
                        _classNames.Populate(r);
                        _classNames.UpdateLookup(_classInfo);
                    }
                    else
                    {
                        _vehicleNames.Populate(r);
                        _vehicleNames.UpdateLookup(_vehicleInfo);
                    }
                    return false;
            }
            return false;
        }
    }
}
