using System.Collections.Generic;

namespace TelemetryInterfaces.SharedMemory.ACC
{
    /// <summary>
    /// ACC shared-memory enums (numbers as in the game's published shared-memory documentation,
    /// only the members the wrapper uses) and the per-car and per-track lookups.
    /// </summary>
    public static class ACC_Constants
    {
        public enum AC_STATUS
        {
            AC_LIVE = 2,
            AC_PAUSE = 3,
        }

        public enum AC_SESSION_TYPE
        {
            AC_UNKNOWN = -1,
            AC_PRACTICE = 0,
            AC_QUALIFY = 1,
            AC_RACE = 2,
            AC_HOTLAP = 3,
            AC_TIME_ATTACK = 4,
            AC_DRIFT = 5,
            AC_DRAG = 6,
            AC_HOTSTINT = 7,
            AC_HOTLAPSUPERPOLE = 8,
        }

        public enum AC_FLAG_TYPE
        {
            AC_NO_FLAG = 0,
            AC_BLUE_FLAG = 1,
            AC_YELLOW_FLAG = 2,
            AC_BLACK_FLAG = 3,
            AC_WHITE_FLAG = 4,
            AC_CHECKERED_FLAG = 5,
            AC_PENALTY_FLAG = 6,
            AC_GREEN_FLAG = 7,
        }

        /// <summary>
        /// The graphics page's penalty (ACC_PENALTY_TYPE): the disqualifications only.
        /// </summary>
        public enum PenaltyShortcut
        {
            Disqualified_Cutting = 5,
            Disqualified_PitSpeeding = 11,
            Disqualified_IgnoredMandatoryPit = 13,
            Disqualified_Trolling = 15,
            Disqualified_PitEntry = 16,
            Disqualified_PitExit = 17,
            Disqualified_WrongWay = 18,
            Disqualified_IgnoredDriverStint = 20,
            Disqualified_ExceededDriverStintLimit = 21,
        }

        /// <summary>
        /// Brake bias offset by car model ID. Empty in this build: every model uses offset 0.
        /// </summary>
        public static readonly Dictionary<string, float> CarBrakeBiasOffsets = new Dictionary<string, float>();

        /// <summary>
        /// Display name by car model ID. Empty in this build: names come from the ID.
        /// </summary>
        public static readonly Dictionary<string, string> CarNameMappings = new Dictionary<string, string>();

        /// <summary>
        /// Track length in metres by lower-case track ID. Empty in this build: tracks report the
        /// wrapper's 1000 m fallback.
        /// </summary>
        public static readonly Dictionary<string, decimal> TrackLengthMappings = new Dictionary<string, decimal>();
    }
}
