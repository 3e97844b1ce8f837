using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.Helpers;
using TelemetryInterfaces.F12023.Packets;

namespace TelemetryInterfaces.F12023
{
    /// <summary>
    /// The F1 23 reader. The game sends each packet as its own datagram to this port, in the
    /// 2023 UDP format; the header's packet id says which packet it is, and each packet decoded
    /// is written into the telemetry model. A new session id starts a new session (OnReset).
    /// </summary>
    public class DataManager : UDPInterfaceReaderBase
    {
        #region Packet layout

        /// <summary>
        /// The game's default UDP port.
        /// </summary>
        public const int _DEFAULT_PORT_ = 20777;

        /// <summary>
        /// Every per-car array holds 22 cars, used or not.
        /// </summary>
        public const int _NUM_CARS_ = 22;

        // Whole datagram sizes, header included (header 29 bytes).
        public const int _PACKET_SESSION_SIZE_ = 644;
        public const int _PACKET_LAPDATA_SIZE_ = 1131;
        public const int _PACKET_EVENT_SIZE_ = 45;
        public const int _PACKET_PARTICIPANTS_SIZE_ = 1306;
        public const int _PACKET_CARTELEMETRY_SIZE_ = 1352;
        public const int _PACKET_CARSTATUS_SIZE_ = 1239;
        public const int _PACKET_FINALCLASSIFICATION_SIZE_ = 1020;
        public const int _PACKET_LOBBYINFO_SIZE_ = 1218;
        public const int _PACKET_SESSIONHISTORY_SIZE_ = 1460;
        public const int _PACKET_TYRESETS_SIZE_ = 231;

        /// <summary>
        /// Motion (0), car setups (5), car damage (10) and motion ex (13) are not decoded: the
        /// model takes nothing from them.
        /// </summary>
        enum PacketIds : byte
        {
            Session = 1,
            LapData = 2,
            Event = 3,
            Participants = 4,
            CarTelemetry = 6,
            CarStatus = 7,
            FinalClassification = 8,
            LobbyInfo = 9,
            SessionHistory = 11,
            TyreSets = 12,
        }

        #endregion

        readonly F12023_PacketBase _header = new F12023_PacketBase();
        readonly F12023_Packet_Session _session = new F12023_Packet_Session();
        readonly F12023_Packet_LapData _lapData = new F12023_Packet_LapData();
        readonly F12023_Packet_Event _event = new F12023_Packet_Event();
        readonly F12023_Packet_Participants _participants = new F12023_Packet_Participants();
        readonly F12023_Packet_CarTelemetry _carTelemetry = new F12023_Packet_CarTelemetry();
        readonly F12023_Packet_CarStatus _carStatus = new F12023_Packet_CarStatus();
        readonly F12023_Packet_FinalClassification _finalClassification = new F12023_Packet_FinalClassification();
        readonly F12023_Packet_LobbyInfo _lobbyInfo = new F12023_Packet_LobbyInfo();
        readonly F12023_Packet_SessionHistory _sessionHistory = new F12023_Packet_SessionHistory();
        readonly F12023_Packet_TyreSets _tyreSets = new F12023_Packet_TyreSets();

        UInt64 _sessionUID;
        bool _bHasSession;
        bool _bIsLapBeingRepeated;

        public DataManager(int port, string defaultPlayerName, IInterfaceLicensing licensing, string gameIPAddress)
            : base(GameInterfaces.F1_2023, "Formula 1 2023", port, defaultPlayerName, licensing, gameIPAddress)
        {
        }

        /// <summary>
        /// True only for the update raised by a flashback event.
        /// </summary>
        protected override bool IsLapBeingRepeated => _bIsLapBeingRepeated;

        /// <summary>
        /// The names of the buttons whose bits are set, joined by " + "; no bits give "".
        /// </summary>
        public override string GetButtonName(long flags)
        {
            return Utils.GetF1ButtonName(flags);
        }

        /// <summary>
        /// Each packet is fully decoded (length, format, layout) before anything in the model
        /// changes, so a packet that throws leaves the model as it was.
        /// </summary>
        protected override bool ProcessDatagram(MemoryStream ms, IPEndPoint remote)
        {
            _bIsLapBeingRepeated = false;

            using (var r = new BinaryReader(ms))
            {
                _header.PopulateHeader(r);
                r.BaseStream.Position = 0;

                switch ((PacketIds)_header.PacketId)
                {
                    case PacketIds.Session:
                        _session.Populate(r);
                        StartSessionIfNew(_session);
                        _session.Update(_telemetry);
                        _bHasSession = true;
                        break;
                    case PacketIds.LapData:
                        _lapData.Populate(r);
                        StartSessionIfNew(_lapData);
                        _lapData.Update(_telemetry);
                        break;
                    case PacketIds.Event:
                        _event.Populate(r);
                        StartSessionIfNew(_event);
                        _event.Update(_telemetry);
                        _bIsLapBeingRepeated = _event.EventCode == F12023_Packet_Event._EVENT_FLASHBACK_;
                        break;
                    case PacketIds.Participants:
                        _participants.Populate(r);
                        StartSessionIfNew(_participants);
                        _participants.Update(_telemetry);
                        break;
                    case PacketIds.CarTelemetry:
                        _carTelemetry.Populate(r);
                        StartSessionIfNew(_carTelemetry);
                        _carTelemetry.Update(_telemetry);
                        break;
                    case PacketIds.CarStatus:
                        _carStatus.Populate(r);
                        StartSessionIfNew(_carStatus);
                        _carStatus.Update(_telemetry);
                        break;
                    case PacketIds.FinalClassification:
                        _finalClassification.Populate(r);
                        StartSessionIfNew(_finalClassification);
                        _finalClassification.Update(_telemetry);
                        break;
                    case PacketIds.SessionHistory:
                        _sessionHistory.Populate(r);
                        StartSessionIfNew(_sessionHistory);
                        _sessionHistory.Update(_telemetry);
                        break;
                    case PacketIds.LobbyInfo:
                        _lobbyInfo.Populate(r);
                        return false;
                    case PacketIds.TyreSets:
                        _tyreSets.Populate(r);
                        return false;
                    default:
                        return false;
                }
            }

            _telemetry.IsValidStateForSelvoVan = _bHasSession;
            return true;
        }

        /// <summary>
        /// A session id other than the last one seen ends that session: OnReset lets its
        /// listeners finish it with the model as it was, then the model drops the old session's
        /// cars and laps. The first session seen is not a reset.
        /// </summary>
        void StartSessionIfNew(F12023_PacketBase packet)
        {
            if (packet.SessionUID == _sessionUID)
            {
                return;
            }

            bool bHadSession = _sessionUID != 0;
            _sessionUID = packet.SessionUID;
            if (!bHadSession)
            {
                return;
            }

            RaiseReset();

            _telemetry.Drivers.Clear();
            Array.Clear(_telemetry.RaceOrder, 0, _telemetry.RaceOrder.Length);
            _bHasSession = false;
        }
    }
}
