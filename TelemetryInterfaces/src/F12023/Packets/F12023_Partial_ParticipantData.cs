namespace TelemetryInterfaces.F12023.Packets
{
    #region Using Directives

    using System.IO;

    #endregion

    public class F12023_Partial_ParticipantData
    {

        #region Constructors and Destructors

        #endregion

        #region Public Properties

        public bool AIControlled { get { return m_aiControlled > 0;  } }

        public string DriverName { get; private set; }

        public bool IsGenericPlayerName { get; private set; }

        public string CarName { get; private set; }

        /// <summary>
        /// Decimal text of the raw byte, e.g. 7 gives "7".
        /// </summary>
        public string CarRaceNumber { get { return m_raceNumber.ToString();  } }

        public bool IsParticipant { get; private set; }

        /// <summary>
        /// Reads one 58-byte entry in wire order: seven single bytes, a 48-byte name, then three
        /// more bytes. Every field must be read, used or not. Reordering or dropping a read shifts
        /// all later fields and the next entry.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_aiControlled = r.ReadByte();                   // Whether the vehicle is controlled by the AI (1 = AI, 0 = Human)
            m_driverId = r.ReadByte();                       // Driver id - see appendix (255 if network human)
            m_networkId = r.ReadByte();                      // Network id – unique identifier for network players
            m_teamId = r.ReadByte();                         // Team id - see appendix 
            m_myTeam = r.ReadByte();                         // My team flag – 1 = My Team, 0 = otherwise
            m_raceNumber = r.ReadByte();	                 // Race number of the car
            m_nationality = r.ReadByte();                    // Nationality of the driver
            m_name = r.ReadBytes(48);                        // Name of participant in UTF-8 format – null terminated
                                                             // Will be truncated with ... (U+2026) if too long
            m_yourTelemetry = r.ReadByte();                  // The player's UDP setting, 0 = restricted, 1 = public
            m_showOnlineNames = r.ReadByte();                // The player's show online names setting, 0 = off, 1 = on
            m_platform = r.ReadByte();                       // The player's platform, 1 = Steam, 3 = PlayStation, 4 = Xbox, 6 = Origin 255 = unknown

            _participantName = TelemetryInterfaces.Helpers.Utils.DecodeUTF8String(m_name);
            CarName = TelemetryInterfaces.F12023.Enums.F12023_Constants.GetTeamName(m_teamId);
            DriverName = TelemetryInterfaces.F12023.Enums.F12023_Constants.GetDriverName(m_driverId, m_networkId);
            IsGenericPlayerName = false;
            // A slot whose driver, team, nationality and network ids are all 255 is treated as
            // empty. Any one differing marks a real participant.
            IsParticipant = (m_driverId != 255 || m_teamId != 255 || m_nationality != 255 || m_networkId != 255);
            // Driver id 255 means a network human, so the name comes from the packet text rather
            // than the driver lookup.
            if(m_driverId == 255)
            {
                if(string.IsNullOrEmpty(_participantName))
                {
                    _participantName = "Player";
                }

                if(TelemetryInterfaces.Helpers.Utils.NameTranslatesToPlayer(_participantName))
                {
                    // Gives generic names a per-car suffix. For example, network id 0 gives
                    // "Player 1". The addition is in int, so id 255 yields 256 without wrapping.
                    _participantName = _participantName + " " + (m_networkId+1).ToString();
                    IsGenericPlayerName = true;
                }

                // With online names switched off, the name is still flagged generic even if the
                // decoded name was kept as is.
                if(m_showOnlineNames == 0)
                {
                    IsGenericPlayerName = true;
                }

                DriverName = _participantName;
            }
        }

        void DebugOutput(string message)
        {
        }
        #endregion

        #region Member Variables

        byte m_aiControlled;
        byte m_driverId;
        byte m_networkId;
        byte m_teamId;
        byte m_myTeam;
        byte m_raceNumber;
        byte m_nationality;
        byte[] m_name;
        byte m_yourTelemetry;
        byte m_showOnlineNames;
        byte m_platform;
        private string _participantName;
        #endregion
    }
}
