using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12022.Enums;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// The session in progress: type, track, laps, time and weather (packet id 1).
    /// </summary>
    public class F12022_Packet_Session : F12022_PacketBase
    {
        byte m_weather;                     // 0 = clear, 1 = light cloud, 2 = overcast, 3 = light rain, 4 = heavy rain, 5 = storm
        sbyte m_trackTemperature;           // Track temp. in degrees celsius
        sbyte m_airTemperature;             // Air temp. in degrees celsius
        byte m_totalLaps;                   // Total number of laps in this race
        ushort m_trackLength;               // Track length in metres
        byte m_sessionType;                 // 0 = unknown, 1 = P1, 2 = P2, 3 = P3, 4 = Short P, 5 = Q1, 6 = Q2, 7 = Q3
                                            // 8 = Short Q, 9 = OSQ, 10 = R, 11 = R2, 12 = R3, 13 = Time Trial
        sbyte m_trackId;                    // -1 for unknown
        byte m_formula;                     // 0 = F1 Modern, 1 = F1 Classic, 2 = F2, 3 = F1 Generic, 4 = Beta, 5 = Supercars, 6 = Esports, 7 = F2 2021
        ushort m_sessionTimeLeft;           // Time left in session in seconds
        ushort m_sessionDuration;           // Session duration in seconds
        byte m_pitSpeedLimit;               // Pit speed limit in kilometres per hour
        byte m_gamePaused;                  // Whether the game is paused – network game only
        byte m_isSpectating;                // Whether the player is spectating
        byte m_spectatorCarIndex;           // Index of the car being spectated
        byte m_sliProNativeSupport;         // SLI Pro support, 0 = inactive, 1 = active
        byte m_numMarshalZones;             // Number of marshal zones to follow
        readonly F12022_Partial_MarshalZone[] m_marshalZones = new F12022_Partial_MarshalZone[21];
        byte m_safetyCarStatus;             // 0 = no safety car, 1 = full, 2 = virtual, 3 = formation lap
        byte m_networkGame;                 // 0 = offline, 1 = online
        byte m_numWeatherForecastSamples;   // Number of weather samples to follow
        readonly F12022_Partial_WeatherForecast[] m_weatherForecastSamples = new F12022_Partial_WeatherForecast[56];
        byte m_forecastAccuracy;            // 0 = Perfect, 1 = Approximate
        byte m_aiDifficulty;                // AI Difficulty rating – 0-110
        uint m_seasonLinkIdentifier;        // Identifier for season - persists across saves
        uint m_weekendLinkIdentifier;       // Identifier for weekend - persists across saves
        uint m_sessionLinkIdentifier;       // Identifier for session - persists across saves
        byte m_pitStopWindowIdealLap;       // Ideal lap to pit on for current strategy (player)
        byte m_pitStopWindowLatestLap;      // Latest lap to pit on for current strategy (player)
        byte m_pitStopRejoinPosition;       // Predicted position to rejoin at (player)
        /// <summary>
        /// Steering, braking, gearbox, pit, pit release, ERS and DRS assists, dynamic racing line
        /// and its type, game mode and ruleset: one byte each.
        /// </summary>
        readonly byte[] m_assistsAndMode = new byte[11];
        uint m_timeOfDay;                   // Local time of day - minutes since midnight
        byte m_sessionLength;               // 0 = None, 2 = Very Short, 3 = Short, 4 = Medium, 5 = Medium Long, 6 = Long, 7 = Full

        /// <summary>
        /// Practice, qualifying (incl. one-shot), race and time trial; anything else is Unknown.
        /// </summary>
        public SessionTypes SessionType
        {
            get
            {
                if (m_sessionType >= 1 && m_sessionType <= 4) return SessionTypes.Practice;
                if (m_sessionType >= 5 && m_sessionType <= 9) return SessionTypes.Qualify;
                if (m_sessionType >= 10 && m_sessionType <= 12) return SessionTypes.Race;
                if (m_sessionType == 13) return SessionTypes.TimeTrial;
                return SessionTypes.Unknown;
            }
        }

        public F12022_Packet_Session()
        {
            for (int i = 0; i < m_marshalZones.Length; i++)
            {
                m_marshalZones[i] = new F12022_Partial_MarshalZone();
            }

            for (int i = 0; i < m_weatherForecastSamples.Length; i++)
            {
                m_weatherForecastSamples[i] = new F12022_Partial_WeatherForecast();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_SESSION_SIZE_);
            PopulateHeader(r);

            m_weather = r.ReadByte();
            m_trackTemperature = r.ReadSByte();
            m_airTemperature = r.ReadSByte();
            m_totalLaps = r.ReadByte();
            m_trackLength = r.ReadUInt16();
            m_sessionType = r.ReadByte();
            m_trackId = r.ReadSByte();
            m_formula = r.ReadByte();
            m_sessionTimeLeft = r.ReadUInt16();
            m_sessionDuration = r.ReadUInt16();
            m_pitSpeedLimit = r.ReadByte();
            m_gamePaused = r.ReadByte();
            m_isSpectating = r.ReadByte();
            m_spectatorCarIndex = r.ReadByte();
            m_sliProNativeSupport = r.ReadByte();
            m_numMarshalZones = r.ReadByte();
            // All 21 zones are read whatever m_numMarshalZones says, so later fields keep their offset.
            for (int i = 0; i < m_marshalZones.Length; i++)
            {
                m_marshalZones[i].Populate(r);
            }
            m_safetyCarStatus = r.ReadByte();
            m_networkGame = r.ReadByte();
            m_numWeatherForecastSamples = r.ReadByte();
            for (int i = 0; i < m_weatherForecastSamples.Length; i++)
            {
                m_weatherForecastSamples[i].Populate(r);
            }
            m_forecastAccuracy = r.ReadByte();
            m_aiDifficulty = r.ReadByte();
            m_seasonLinkIdentifier = r.ReadUInt32();
            m_weekendLinkIdentifier = r.ReadUInt32();
            m_sessionLinkIdentifier = r.ReadUInt32();
            m_pitStopWindowIdealLap = r.ReadByte();
            m_pitStopWindowLatestLap = r.ReadByte();
            m_pitStopRejoinPosition = r.ReadByte();
            r.Read(m_assistsAndMode, 0, m_assistsAndMode.Length);
            m_timeOfDay = r.ReadUInt32();
            m_sessionLength = r.ReadByte();

            CheckPosition(r, _PACKET_SESSION_SIZE_);
        }

        /// <summary>
        /// Writes the session, the track and the game version. Races are lap based, all other
        /// sessions time based. Recording is valid once the session type is known.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            telemetry.GameVersion = GameVersion;
            telemetry.IsValidStateForSelvoVan = SessionType != SessionTypes.Unknown;

            telemetry.SessionInfo.SessionType = SessionType;
            telemetry.SessionInfo.GameState = m_gamePaused > 0 ? GameStates.Paused : GameStates.Driving;
            telemetry.SessionInfo.IsTimeBasedSession = SessionType != SessionTypes.Race;
            telemetry.SessionInfo.SessionNumLaps = m_totalLaps;
            telemetry.SessionInfo.SessionTimeRemaining = m_sessionTimeLeft;
            telemetry.SessionInfo.SessionDurationMins = m_sessionDuration / 60;
            telemetry.SessionInfo.AmbientTempC = m_airTemperature;
            telemetry.SessionInfo.TrackTempC = m_trackTemperature;
            telemetry.SessionInfo.PitLaneSpeedLimitKPH = m_pitSpeedLimit;
            telemetry.SessionInfo.IsSpectating = m_isSpectating > 0;
            telemetry.SessionInfo.IsMultiplayer = m_networkGame > 0;
            telemetry.SessionInfo.PitstopWindowIdealLap = m_pitStopWindowIdealLap;
            telemetry.SessionInfo.PitstopWindowLatestLap = m_pitStopWindowLatestLap;
            telemetry.SessionInfo.PitstopRejoinPosition = m_pitStopRejoinPosition;

            telemetry.Track.TrackName = F12022_Constants.GetTrackName(m_trackId);
            telemetry.Track.TrackLength = m_trackLength;
            telemetry.Track.NumSectors = 3;
            telemetry.Track.TrackMapReference = Helpers.Utils.ResolveTrackMapReference(GameInterfaces.F1_2022, telemetry.Track);
        }
    }
}
