using System;
using System.IO;
using System.Text;

using static TelemetryInterfaces.F12023.DataManager;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = Event
    // PacketId    = 3
    // FrameRate   = When the event occurs
    //
    /// <summary>
    /// One event: a four-letter code, then a 12-byte union read by the payload for that code.
    /// Populate decodes a whole packet, and Update applies the events the model holds.
    /// </summary>
    public class F12023_Packet_Event : F12023_PacketBase
    {
        /// <summary>
        /// The union's size: its largest member, the speed trap, is 12 bytes.
        /// </summary>
        public const int _EVENT_DETAILS_SIZE_ = 12;

        public const string _EVENT_FLASHBACK_ = "FLBK";
        public const string _EVENT_BUTTONS_ = "BUTN";

        F12023_Partial_Event_FastestLap m_fastestLap = new F12023_Partial_Event_FastestLap();
        F12023_Partial_Event_Retirement m_retirement = new F12023_Partial_Event_Retirement();
        F12023_Partial_Event_TeamMateInPits m_teamMateInPits = new F12023_Partial_Event_TeamMateInPits();
        F12023_Partial_Event_RaceWinner m_raceWinner = new F12023_Partial_Event_RaceWinner();
        F12023_Partial_Event_Penalty m_penalty = new F12023_Partial_Event_Penalty();
        F12023_Partial_Event_SpeedTrap m_speedTrap = new F12023_Partial_Event_SpeedTrap();
        F12023_Partial_Event_StartLights m_startLights = new F12023_Partial_Event_StartLights();
        F12023_Partial_Event_DriveThroughServed m_driveThroughServed = new F12023_Partial_Event_DriveThroughServed();
        F12023_Partial_Event_StopGoServed m_stopGoServed = new F12023_Partial_Event_StopGoServed();
        F12023_Partial_Event_Flashback m_flashback = new F12023_Partial_Event_Flashback();
        F12023_Partial_Event_Buttons m_buttons = new F12023_Partial_Event_Buttons();
        F12023_Partial_Event_Overtake m_overtake = new F12023_Partial_Event_Overtake();
        F12023_Partial_Event_Empty m_empty = new F12023_Partial_Event_Empty();

        /// <summary>
        /// e.g. "BUTN"; the event codes are listed at F12023_Partial_Event_Overtake.
        /// </summary>
        public string EventCode { get; private set; } = string.Empty;

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_EVENT_SIZE_, nameof(F12023_Packet_Event));

            PopulateHeader(r);

            EventCode = Encoding.ASCII.GetString(r.ReadBytes(4));

            // Codes with no payload (session start and end, DRS, chequered flag, lights out, red
            // flag) and unknown codes skip the union.
            switch (EventCode)
            {
                case "FTLP": m_fastestLap.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case "RTMT": m_retirement.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case "TMPT": m_teamMateInPits.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case "RCWN": m_raceWinner.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case "PENA": m_penalty.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case "SPTP": m_speedTrap.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case "STLG": m_startLights.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case "DTSV": m_driveThroughServed.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case "SGSV": m_stopGoServed.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case _EVENT_FLASHBACK_: m_flashback.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case _EVENT_BUTTONS_: m_buttons.Populate(r, _EVENT_DETAILS_SIZE_); break;
                case "OVTK": m_overtake.Populate(r, _EVENT_DETAILS_SIZE_); break;
                default: m_empty.Populate(r, _EVENT_DETAILS_SIZE_); break;
            }

            CheckPosition(r, _PACKET_EVENT_SIZE_, nameof(F12023_Packet_Event));
        }

        /// <summary>
        /// Buttons set the held-button bits. The other events leave the model alone; the data
        /// manager handles the flashback (the lap being driven is repeated).
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            if (EventCode == _EVENT_BUTTONS_)
            {
                telemetry.ControllerButtonFlags = m_buttons.ButtonStatus;
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
