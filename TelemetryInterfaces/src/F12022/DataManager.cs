using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.Helpers;
using TelemetryInterfaces.F12022.Packets;

namespace TelemetryInterfaces.F12022
{
    /// <summary>
    /// The F1 22 reader: receives the game's UDP packets (format 2022), decodes each by its packet
    /// id and writes it into the telemetry model.
    /// </summary>
    public class DataManager : UDPInterfaceReaderBase
    {
        #region Packet format

        /// <summary>
        /// The game's default UDP port.
        /// </summary>
        public const int _DEFAULT_PORT_ = 20777;

        public const ushort _PACKET_FORMAT_ = 2022;
        public const int _MAX_CARS_ = 22;
        public const int _PACKET_HEADER_SIZE_ = 24;
        /// <summary>
        /// The largest event payload (speed trap) is 12 bytes.
        /// </summary>
        public const int _EVENT_UNION_SIZE_ = 12;

        public const int _PACKET_MOTION_SIZE_ = 1464;
        public const int _PACKET_SESSION_SIZE_ = 632;
        public const int _PACKET_LAPDATA_SIZE_ = 972;
        public const int _PACKET_EVENT_SIZE_ = _PACKET_HEADER_SIZE_ + 4 + _EVENT_UNION_SIZE_;
        public const int _PACKET_PARTICIPANTS_SIZE_ = 1257;
        public const int _PACKET_CARSETUPS_SIZE_ = 1102;
        public const int _PACKET_CARTELEMETRY_SIZE_ = 1347;
        public const int _PACKET_CARSTATUS_SIZE_ = 1058;
        public const int _PACKET_FINALCLASSIFICATION_SIZE_ = 1015;
        public const int _PACKET_LOBBYINFO_SIZE_ = 1191;
        public const int _PACKET_CARDAMAGE_SIZE_ = 948;
        public const int _PACKET_SESSIONHISTORY_SIZE_ = 1155;

        /// <summary>
        /// Where m_packetId sits in the header: after the format (2 bytes) and three version bytes.
        /// </summary>
        const int _PACKET_ID_OFFSET_ = 5;

        const byte _PACKET_ID_MOTION_ = 0;
        const byte _PACKET_ID_SESSION_ = 1;
        const byte _PACKET_ID_LAPDATA_ = 2;
        const byte _PACKET_ID_EVENT_ = 3;
        const byte _PACKET_ID_PARTICIPANTS_ = 4;
        const byte _PACKET_ID_CARSETUPS_ = 5;
        const byte _PACKET_ID_CARTELEMETRY_ = 6;
        const byte _PACKET_ID_CARSTATUS_ = 7;
        const byte _PACKET_ID_FINALCLASSIFICATION_ = 8;
        const byte _PACKET_ID_LOBBYINFO_ = 9;
        const byte _PACKET_ID_CARDAMAGE_ = 10;
        const byte _PACKET_ID_SESSIONHISTORY_ = 11;

        #endregion

        readonly F12022_Packet_Motion _motion = new F12022_Packet_Motion();
        readonly F12022_Packet_Session _session = new F12022_Packet_Session();
        readonly F12022_Packet_LapData _lapData = new F12022_Packet_LapData();
        readonly F12022_Packet_Event _event = new F12022_Packet_Event();
        readonly F12022_Packet_Participants _participants = new F12022_Packet_Participants();
        readonly F12022_Packet_CarSetups _carSetups = new F12022_Packet_CarSetups();
        readonly F12022_Packet_CarTelemetry _carTelemetry = new F12022_Packet_CarTelemetry();
        readonly F12022_Packet_CarStatus _carStatus = new F12022_Packet_CarStatus();
        readonly F12022_Packet_FinalClassification _finalClassification = new F12022_Packet_FinalClassification();
        readonly F12022_Packet_LobbyInfo _lobbyInfo = new F12022_Packet_LobbyInfo();
        readonly F12022_Packet_CarDamage _carDamage = new F12022_Packet_CarDamage();
        readonly F12022_Packet_SessionHistory _sessionHistory = new F12022_Packet_SessionHistory();

        ulong _sessionUID;
        bool _bIsLapBeingRepeated;

        public DataManager(string defaultPlayerName, IInterfaceLicensing licensing, string gameIPAddress, int port = _DEFAULT_PORT_)
            : base(GameInterfaces.F1_2022, "Formula 1 2022", port, defaultPlayerName, licensing, gameIPAddress)
        {
            // Every car's data is sent, so results can list the opponents; motion and lap data give
            // every car's position and lap distance.
            _telemetry.HasOpponentResults = true;
            _telemetry.GameCapabilities = GameCapabilities.PlayerLocation | GameCapabilities.LapDistance;
        }

        /// <summary>
        /// True only for the update raised by a flashback event.
        /// </summary>
        protected override bool IsLapBeingRepeated => _bIsLapBeingRepeated;

        /// <summary>
        /// The names of the buttons set in flags, joined with " + ".
        /// </summary>
        public override string GetButtonName(long flags)
        {
            return Utils.GetF1ButtonName(flags);
        }

        /// <summary>
        /// Reads the packet id from the header, lets that packet decode the whole datagram (which
        /// checks its length and format), and only then writes it into the model. Lobby packets
        /// and events other than buttons and flashback apply no frame.
        /// </summary>
        protected override bool ProcessDatagram(MemoryStream ms, IPEndPoint remote)
        {
            _bIsLapBeingRepeated = false;

            var r = new BinaryReader(ms);
            ms.Position = _PACKET_ID_OFFSET_;
            byte packetId = r.ReadByte();
            ms.Position = 0;

            switch (packetId)
            {
                case _PACKET_ID_MOTION_:
                    _motion.Populate(r);
                    CheckSession(_motion);
                    _motion.Update(_telemetry);
                    return true;
                case _PACKET_ID_SESSION_:
                    _session.Populate(r);
                    CheckSession(_session);
                    _session.Update(_telemetry);
                    return true;
                case _PACKET_ID_LAPDATA_:
                    _lapData.Populate(r);
                    CheckSession(_lapData);
                    _lapData.Update(_telemetry);
                    return true;
                case _PACKET_ID_EVENT_:
                    _event.Populate(r);
                    CheckSession(_event);
                    _bIsLapBeingRepeated = _event.EventCode == F12022_Packet_Event._EVENT_FLASHBACK_;
                    return _event.Update(_telemetry);
                case _PACKET_ID_PARTICIPANTS_:
                    _participants.Populate(r);
                    CheckSession(_participants);
                    _participants.Update(_telemetry, DefaultPlayerName);
                    return true;
                case _PACKET_ID_CARSETUPS_:
                    _carSetups.Populate(r);
                    CheckSession(_carSetups);
                    _carSetups.Update(_telemetry);
                    return true;
                case _PACKET_ID_CARTELEMETRY_:
                    _carTelemetry.Populate(r);
                    CheckSession(_carTelemetry);
                    _carTelemetry.Update(_telemetry);
                    return true;
                case _PACKET_ID_CARSTATUS_:
                    _carStatus.Populate(r);
                    CheckSession(_carStatus);
                    _carStatus.Update(_telemetry);
                    return true;
                case _PACKET_ID_FINALCLASSIFICATION_:
                    _finalClassification.Populate(r);
                    CheckSession(_finalClassification);
                    _finalClassification.Update(_telemetry);
                    return true;
                case _PACKET_ID_LOBBYINFO_:
                    _lobbyInfo.Populate(r);
                    CheckSession(_lobbyInfo);
                    return false;
                case _PACKET_ID_CARDAMAGE_:
                    _carDamage.Populate(r);
                    CheckSession(_carDamage);
                    _carDamage.Update(_telemetry);
                    return true;
                case _PACKET_ID_SESSIONHISTORY_:
                    _sessionHistory.Populate(r);
                    CheckSession(_sessionHistory);
                    _sessionHistory.Update(_telemetry);
                    return true;
                default:
                    throw new InvalidDataException($"DataManager: Unknown packet id {packetId}");
            }
        }

        /// <summary>
        /// A packet of another session ends the current one: handlers are told first, while the
        /// model still holds the old session's drivers, and then those drivers are dropped.
        /// </summary>
        void CheckSession(F12022_PacketBase packet)
        {
            if (packet.SessionUID == _sessionUID)
            {
                return;
            }

            if (_sessionUID != 0)
            {
                RaiseReset();
                _telemetry.Drivers.Clear();
                Array.Clear(_telemetry.RaceOrder, 0, _telemetry.RaceOrder.Length);
            }
            _sessionUID = packet.SessionUID;
        }
    }
}
