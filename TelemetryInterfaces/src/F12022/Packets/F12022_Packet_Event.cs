using System.IO;
using System.Text;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// A notable event of the session (packet id 3): a four-letter code and a payload read by the
    /// code's own decoder. Codes without a payload (SSTA, SEND, DRSE, DRSD, CHQF, LGOT) and
    /// unknown codes skip the union.
    /// </summary>
    public class F12022_Packet_Event : F12022_PacketBase
    {
        public const string _EVENT_FLASHBACK_ = "FLBK";
        public const string _EVENT_BUTTONS_ = "BUTN";

        readonly F12022_Partial_Event_FastestLap _fastestLap = new F12022_Partial_Event_FastestLap();
        readonly F12022_Partial_Event_Retirement _retirement = new F12022_Partial_Event_Retirement();
        readonly F12022_Partial_Event_TeamMateInPits _teamMateInPits = new F12022_Partial_Event_TeamMateInPits();
        readonly F12022_Partial_Event_RaceWinner _raceWinner = new F12022_Partial_Event_RaceWinner();
        readonly F12022_Partial_Event_Penalty _penalty = new F12022_Partial_Event_Penalty();
        readonly F12022_Partial_Event_SpeedTrap _speedTrap = new F12022_Partial_Event_SpeedTrap();
        readonly F12022_Partial_Event_StartLights _startLights = new F12022_Partial_Event_StartLights();
        readonly F12022_Partial_Event_DriveThroughServed _driveThroughServed = new F12022_Partial_Event_DriveThroughServed();
        readonly F12022_Partial_Event_StopGoServed _stopGoServed = new F12022_Partial_Event_StopGoServed();
        readonly F12022_Partial_Event_Flashback _flashback = new F12022_Partial_Event_Flashback();
        readonly F12022_Partial_Event_Buttons _buttons = new F12022_Partial_Event_Buttons();
        readonly F12022_Partial_Event_Empty _empty = new F12022_Partial_Event_Empty();

        public string EventCode { get; private set; }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_EVENT_SIZE_);
            PopulateHeader(r);

            EventCode = Encoding.ASCII.GetString(r.ReadBytes(4));
            switch (EventCode)
            {
                case "FTLP": _fastestLap.Populate(r, _EVENT_UNION_SIZE_); break;
                case "RTMT": _retirement.Populate(r, _EVENT_UNION_SIZE_); break;
                case "TMPT": _teamMateInPits.Populate(r, _EVENT_UNION_SIZE_); break;
                case "RCWN": _raceWinner.Populate(r, _EVENT_UNION_SIZE_); break;
                case "PENA": _penalty.Populate(r, _EVENT_UNION_SIZE_); break;
                case "SPTP": _speedTrap.Populate(r, _EVENT_UNION_SIZE_); break;
                case "STLG": _startLights.Populate(r, _EVENT_UNION_SIZE_); break;
                case "DTSV": _driveThroughServed.Populate(r, _EVENT_UNION_SIZE_); break;
                case "SGSV": _stopGoServed.Populate(r, _EVENT_UNION_SIZE_); break;
                case _EVENT_FLASHBACK_: _flashback.Populate(r, _EVENT_UNION_SIZE_); break;
                case _EVENT_BUTTONS_: _buttons.Populate(r, _EVENT_UNION_SIZE_); break;
                default: _empty.Populate(r, _EVENT_UNION_SIZE_); break;
            }

            CheckPosition(r, _PACKET_EVENT_SIZE_);
        }

        /// <summary>
        /// Writes the buttons held into the model. Returns true for the events a frame is raised
        /// for: buttons, and a flashback (the lap from there on is being repeated).
        /// </summary>
        public bool Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            switch (EventCode)
            {
                case _EVENT_BUTTONS_:
                    telemetry.ControllerButtonFlags = _buttons.ButtonStatus;
                    return true;
                case _EVENT_FLASHBACK_:
                    return true;
            }
            return false;
        }
    }
}
