using System;
using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12023.Enums;

using static TelemetryInterfaces.F12023.DataManager;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = Session
    // PacketId    = 1
    // FrameRate   = 2 / second
    //
    /// <summary>
    /// The session: type, time and laps, track, temperatures and the player's pit window.
    /// Populate decodes a whole packet, and Update copies it into the session and track.
    /// </summary>
    public class F12023_Packet_Session : F12023_PacketBase
    {
        byte m_weather;                         // 0 = clear, 1 = light cloud, 2 = overcast, 3 = light rain, 4 = heavy rain, 5 = storm
        sbyte m_trackTemperature;               // Track temp. in degrees celsius
        sbyte m_airTemperature;                 // Air temp. in degrees celsius
        byte m_totalLaps;                       // Total number of laps in this race
        UInt16 m_trackLength;                   // Track length in metres
        byte m_sessionType;                     // 0 = unknown, 1 = P1, 2 = P2, 3 = P3, 4 = Short P, 5 = Q1, 6 = Q2, 7 = Q3,
                                                // 8 = Short Q, 9 = OSQ, 10 = R, 11 = R2, 12 = R3, 13 = Time Trial
        sbyte m_trackId;                        // -1 for unknown
        byte m_formula;                         // 0 = F1 Modern, 1 = F1 Classic, 2 = F2, 3 = F1 Generic, ...
        UInt16 m_sessionTimeLeft;               // Time left in session in seconds
        UInt16 m_sessionDuration;               // Session duration in seconds
        byte m_pitSpeedLimit;                   // Pit speed limit in kilometres per hour
        byte m_gamePaused;                      // Whether the game is paused – network game only
        byte m_isSpectating;                    // Whether the player is spectating
        byte m_spectatorCarIndex;               // Index of the car being spectated
        byte m_sliProNativeSupport;             // SLI Pro support, 0 = inactive, 1 = active
        byte m_numMarshalZones;                 // Number of marshal zones to follow
        F12023_Partial_MarshalZone[] m_marshalZones = new F12023_Partial_MarshalZone[21];               // max 21
        byte m_safetyCarStatus;                 // 0 = no safety car, 1 = full, 2 = virtual, 3 = formation lap
        byte m_networkGame;                     // 0 = offline, 1 = online
        byte m_numWeatherForecastSamples;       // Number of weather samples to follow
        F12023_Partial_WeatherForecast[] m_weatherForecastSamples = new F12023_Partial_WeatherForecast[56]; // max 56
        byte m_forecastAccuracy;                // 0 = Perfect, 1 = Approximate
        byte m_aiDifficulty;                    // AI Difficulty rating – 0-110
        UInt32 m_seasonLinkIdentifier;          // Identifier for season - persists across saves
        UInt32 m_weekendLinkIdentifier;         // Identifier for weekend - persists across saves
        UInt32 m_sessionLinkIdentifier;         // Identifier for session - persists across saves
        byte m_pitStopWindowIdealLap;           // Ideal lap to pit on for current strategy (player)
        byte m_pitStopWindowLatestLap;          // Latest lap to pit on for current strategy (player)
        byte m_pitStopRejoinPosition;           // Predicted position to rejoin at (player)
        byte[] m_assists = new byte[11];        // steering, braking, gearbox, pit, pit release, ERS, DRS assists,
                                                // dynamic racing line and its type, game mode, ruleset
        UInt32 m_timeOfDay;                     // Local time of day - minutes since midnight
        byte m_sessionLength;                   // 0 = None, 2 = Very Short, 3 = Short, 4 = Medium, 5 = Medium Long, 6 = Long, 7 = Full
        byte[] m_units = new byte[4];           // speed and temperature units, lead and secondary player
        byte m_numSafetyCarPeriods;             // Number of safety cars called during session
        byte m_numVirtualSafetyCarPeriods;      // Number of virtual safety cars called
        byte m_numRedFlagPeriods;               // Number of red flags called during session

        /// <summary>
        /// Unknown (0) and any value above 13 give SessionTypes.Unknown.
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

        public bool IsSpectating { get { return m_isSpectating > 0; } }

        /// <summary>
        /// The slots are created once and refilled in place by every Populate.
        /// </summary>
        public F12023_Packet_Session()
        {
            for (int i = 0; i < m_marshalZones.Length; i++)
            {
                m_marshalZones[i] = new F12023_Partial_MarshalZone();
            }

            for (int i = 0; i < m_weatherForecastSamples.Length; i++)
            {
                m_weatherForecastSamples[i] = new F12023_Partial_WeatherForecast();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_SESSION_SIZE_, nameof(F12023_Packet_Session));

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

            // All slots are read, whatever the count says, so later fields keep their offsets.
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
            m_assists = r.ReadBytes(m_assists.Length);
            m_timeOfDay = r.ReadUInt32();
            m_sessionLength = r.ReadByte();
            m_units = r.ReadBytes(m_units.Length);
            m_numSafetyCarPeriods = r.ReadByte();
            m_numVirtualSafetyCarPeriods = r.ReadByte();
            m_numRedFlagPeriods = r.ReadByte();

            CheckPosition(r, _PACKET_SESSION_SIZE_, nameof(F12023_Packet_Session));
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            telemetry.GameVersion = GameVersion;

            telemetry.SessionInfo.SessionType = SessionType;
            telemetry.SessionInfo.GameState = m_gamePaused > 0 ? GameStates.Paused : GameStates.Driving;
            telemetry.SessionInfo.IsSpectating = IsSpectating;
            telemetry.SessionInfo.IsMultiplayer = m_networkGame > 0;
            telemetry.SessionInfo.SessionNumLaps = m_totalLaps;
            // Races run to a lap count; every other session to its clock.
            telemetry.SessionInfo.IsTimeBasedSession = SessionType != SessionTypes.Race;
            telemetry.SessionInfo.SessionTimeRemaining = m_sessionTimeLeft;
            telemetry.SessionInfo.SessionDurationMins = m_sessionDuration / 60;
            telemetry.SessionInfo.TrackTempC = m_trackTemperature;
            telemetry.SessionInfo.AmbientTempC = m_airTemperature;
            telemetry.SessionInfo.PitLaneSpeedLimitKPH = m_pitSpeedLimit;
            telemetry.SessionInfo.PitstopWindowIdealLap = m_pitStopWindowIdealLap;
            telemetry.SessionInfo.PitstopWindowLatestLap = m_pitStopWindowLatestLap;
            telemetry.SessionInfo.PitstopRejoinPosition = m_pitStopRejoinPosition;

            telemetry.Track.TrackName = F12023_Constants.GetTrackName(m_trackId);
            telemetry.Track.VariationName = string.Empty;
            telemetry.Track.TrackLength = m_trackLength;
            telemetry.Track.NumSectors = 3;
        }

        void DebugOutput(string message)
        {
        }
    }
}
