/*
 * Plain field holders for the three ACC pages, with no methods, no constructors and no layout
 * attributes. The static import lets the enum fields name AC_STATUS, AC_SESSION_TYPE and
 * AC_FLAG_TYPE without the ACC_Constants prefix. Every array and string field is a reference that
 * stays null in a default instance until something assigns it.
 */
using static TelemetryInterfaces.SharedMemory.ACC.ACC_Constants;

namespace TelemetryInterfaces.SharedMemory.ACC
{
    // ACC's shared-memory pages (acpmf_physics, acpmf_graphics, acpmf_static), holding only the
    // members ACC_Packet_SharedMemory reads, with the published types. Nothing in this build maps
    // the pages: ACC reaches the phone through the PC relay (RSTX), which is not in the tree.

    public struct StructVector3
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>
    /// No array length is fixed here, so a consumer must check the length before indexing.
    /// </summary>
    public struct SPageFilePhysics
    {
        public float gas;
        public float brake;
        public float fuel;
        public int gear;
        public int rpms;
        public float steerAngle;
        public float speedKmh;
        public float[] accG;
        public float[] wheelSlip;
        public float[] wheelsPressure;
        /// <summary>
        /// Published as tyreCoreTemperature.
        /// </summary>
        public float[] tyreCoreTemp;
        public float tc;
        public float heading;
        public float[] carDamage;
        /// <summary>
        /// Int flags, here and in isAIControlled, as in the published page: zero is off.
        /// </summary>
        public int pitLimiterOn;
        public float abs;
        public float airTemp;
        public float roadTemp;
        public float[] brakeTemp;
        public float clutch;
        public float[] tyreTempI;
        public float[] tyreTempM;
        public float[] tyreTempO;
        public int isAIControlled;
        public float brakeBias;
        public float waterTemp;
        public float[] padLife;
    }

    public struct SPageFileGraphic
    {
        /// <summary>
        /// Only two statuses are named, but C# still lets any other int from the page sit here as
        /// an unnamed value, so a switch on it needs a default branch.
        /// </summary>
        public AC_STATUS status;
        public AC_SESSION_TYPE session;
        public int completedLaps;
        public int position;
        public int iCurrentTime;
        public int iLastTime;
        public int iBestTime;
        public float sessionTimeLeft;
        public float distanceTraveled;
        public int isInPit;
        public int currentSectorIndex;
        public int lastSectorTime;
        public int numberOfLaps;
        public string tyreCompound;
        public float normalizedCarPosition;
        public int activeCars;
        public StructVector3[] carCoordinates;
        public int[] carID;
        public int playerCarID;
        public AC_FLAG_TYPE flag;
        /// <summary>
        /// Kept as a plain int so every penalty value fits; values equal to a PenaltyShortcut
        /// member are disqualifications.
        /// </summary>
        public int penalty;
        public int isInPitLane;
        public int iDeltaLapTime;
        public int iSplit;
        public int isValidLap;
    }

    public struct SPageFileStatic
    {
        public string acVersion;
        public int numCars;
        public string carModel;
        public string track;
        public string playerName;
        public string playerSurname;
        public string playerNick;
        public int sectorCount;
        public int maxRpm;
        public float maxFuel;
        public float aidStability;
        public int isOnline;
    }
}
