using System;
using System.IO;
using System.Diagnostics;
using TelemetryEngine;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12023.Enums;
using SelroLix.Shared.Logging;
using SelroLix.Shared;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = CarStatus
    // PacketId    = 7
    // FrameRate   = Once per second
    //
    // In deck [Notes]
    //
    public class F12023_Partial_CarStatusData
    {
        /// <summary>
        /// Fields are declared in the order Populate reads them, which is the wire order of one
        /// car's status record. A field added or moved here must be read at the same point there.
        /// </summary>
        private byte m_tractionControl;
        private byte m_antiLockBrakes;
        private byte m_fuelMix;
        private byte m_frontBrakeBias;
        private byte m_pitLimiterStatus;
        private float m_fuelInTank;                 // In kg
        private float m_fuelCapacity;
        private float m_fuelRemainingLaps;
        private UInt16 m_maxRPM;
        private UInt16 m_idleRPM;
        private byte m_maxGears;
        private byte m_drsAllowed;
        private UInt16 m_drsActivationDistance;      // In metres
        private byte m_actualTyreCompound;
        private byte m_visualTyreCompound;
        private byte m_tyresAgeLaps;
        private sbyte m_vehicleFiaFlags;             // -1 = invalid/unknown, 0 = none, 1 = green, 2 = blue, 3 = yellow, 4 = red
        private float m_enginePowerICE;
        private float m_enginePowerMGUK;
        private float m_ersStoreEnergy;
        private byte m_ersDeployMode;
        private float m_ersHarvestedThisLapMGUK;
        private float m_ersHarvestedThisLapMGUH;
        private float m_ersDeployedThisLap;            // In Joules
        private byte m_networkPaused;

        //
        // For interpretation
        //

        public bool TC { get { return m_tractionControl > 0; } }

        public bool ABS { get { return m_antiLockBrakes > 0; } }


        /// <summary>
        /// Wire values 0 to 3 map to named mixes. Any other byte yields FuelMix.Unknown rather than
        /// an out-of-range enum.
        /// </summary>
        public FuelMix FuelMix
        {
            get
            {
                switch (m_fuelMix)
                {
                    case 0: return FuelMix.Lean;
                    case 1: return FuelMix.Standard;
                    case 2: return FuelMix.Rich;
                    case 3: return FuelMix.Max;
                    default: return FuelMix.Unknown;
                }
            }
        }

        /// <summary>
        /// Raw percentage byte as sent, with no scaling.
        /// </summary>
        public byte FrontBrakeBiasPct { get { return m_frontBrakeBias; } }

        public bool PitLimiter { get { return m_pitLimiterStatus > 0; } }

        /// <summary>
        /// These three getters pass the values through with no unit change. Convert.ToDecimal keeps
        /// about 7 significant digits of the float and throws OverflowException on NaN or infinity.
        /// </summary>
        public decimal FuelLevelL { get { return Convert.ToDecimal(m_fuelInTank); } }
        public decimal FuelCapacityL { get { return Convert.ToDecimal(m_fuelCapacity); } }
        public decimal FuelRemainingLaps { get { return Convert.ToDecimal(m_fuelRemainingLaps); } }
        public UInt16 MaxRPM { get { return m_maxRPM; } }
        public byte NumGears { get { return m_maxGears; } }
        public bool DRSAllowed { get { return m_drsAllowed > 0; } }

        // 4 megajoules
        public int ERSBatteryPct { get {  return (int)((m_ersStoreEnergy / 40000.0f) + 0.5f); } }

        /// <summary>
        /// Raw mode byte, 0 to 3 per the wire description in Populate.
        /// </summary>
        public int ERSDeployMode { get { return m_ersDeployMode; } }

        // Decodes to a tyre compound name
        public string TyreCompoundName { get; private set; }

        // Used in the image lookup
        public TyreSymbol TyreSymbol { get; private set; }

        /// <summary>
        /// Only 1 to 4 map to a flag. -1 (unknown), 0 (none) and any other value all give
        /// KeepRacing.
        /// </summary>
        public Flags FlagShown
        {
            get
            {
                // getChequered, getGreen, getYellow, getRed, getBlue, getClear, getPenalty, getBlack
                switch (m_vehicleFiaFlags)
                {
                    case 1: return Flags.Green;
                    case 2: return Flags.Blue;
                    case 3: return Flags.Yellow;
                    case 4: return Flags.Red;
                    default: return Flags.KeepRacing;
                }
            }
        }

        /// <summary>
        /// Reads one car's record from the current position. BinaryReader reads little-endian, and
        /// every field must be consumed in order so the next car's record starts at the right
        /// offset.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            // Debug.Assert is compiled out of release builds. There, a short buffer shows up as
            // EndOfStreamException from the reads instead.
            Debug.Assert(PacketLengthEngine.HasEnough(PacketLengthEngine.F12023.CarStatus, r.BaseStream.Position, r.BaseStream.Length) == true);

            m_tractionControl = r.ReadByte();		    // uint8	tractionControl	                0 (off) - 2 (high)
            m_antiLockBrakes = r.ReadByte();            // uint8	antiLockBrakes	                0 (off) - 1 (on)
            m_fuelMix = r.ReadByte();                   // uint8	fuelMix	                        Fuel mix - 0 = lean, 1 = standard, 2 = rich, 3 = max
            m_frontBrakeBias = r.ReadByte();            // uint8	frontBrakeBias	                Front brake bias (percentage)
            m_pitLimiterStatus = r.ReadByte();          // uint8	pitLimiterStatus	            Pit limiter status - 0 = off, 1 = on
            m_fuelInTank = r.ReadSingle();              // float	fuelInTank	                    Current fuel mass
            m_fuelCapacity = r.ReadSingle();            // float	fuelCapacity	                Fuel capacity
            m_fuelRemainingLaps = r.ReadSingle();       // float	fuelRemainingLaps	            Fuel remaining in terms of laps (value on MFD)
            m_maxRPM = r.ReadUInt16();                  // uint16	maxRPM	                        Cars max RPM, point of rev limiter
            m_idleRPM = r.ReadUInt16();                 // uint16	idleRPM	                        Cars idle RPM
            m_maxGears = r.ReadByte();                  // uint8	maxGears	                    Maximum number of gears
            m_drsAllowed = r.ReadByte();                // uint8	drsAllowed	                    0 = not allowed, 1 = allowed
            m_drsActivationDistance = r.ReadUInt16();   // uint16	drsActivationDistance	        0 = DRS not available, non-zero - DRS will be available in [X] metres
            m_actualTyreCompound = r.ReadByte();        // uint8	actualTyreCompound	            F1 Modern - 16 = C5, 17 = C4, 18 = C3, 19 = C2, 20 = C1
            m_visualTyreCompound = r.ReadByte();        // uint8	visualTyreCompound	            F1 Modern - 16 = soft, 17 = medium, 18 = hard, 7 = inter, 8 = wet
            m_tyresAgeLaps = r.ReadByte();              // uint8	tyresAgeLaps	                Age in laps of the current set of tyres
            // Signed read, so -1 (unknown) stays -1 rather than becoming 255.
            m_vehicleFiaFlags = r.ReadSByte();          // int8	vehicleFiaFlags	                -1 = invalid/unknown, 0 = none, 1 = green, 2 = blue, 3 = yellow, 4 = red

            m_enginePowerICE = r.ReadSingle();          // float	enginePowerICE	                Engine power output of ICE (W)
            m_enginePowerMGUK = r.ReadSingle();         // float	enginePowerMGUK	                Engine power output of MGU-K (W)
            m_ersStoreEnergy = r.ReadSingle();          // float	ersStoreEnergy	                ERS energy store in Joules
            m_ersDeployMode = r.ReadByte();             // uint8	ersDeployMode	                ERS deployment mode, 0 = none, 1 = medium, 2 = hotlap, 3 = overtake
            m_ersHarvestedThisLapMGUK = r.ReadSingle(); // float	ersHarvestedThisLapMGUK	        ERS energy harvested this lap by MGU-K
            m_ersHarvestedThisLapMGUH = r.ReadSingle(); // float	ersHarvestedThisLapMGUH	        ERS energy harvested this lap by MGU-H
            m_ersDeployedThisLap = r.ReadSingle();      // float	ersDeployedThisLap	            ERS energy deployed this lap

            m_networkPaused = r.ReadByte();             // uint8	networkPaused	                Whether the car is paused in a network game

            // Name and symbol come from the visual compound, not the actual one. They are cached
            // here so the getters do no lookup, and TyreCompoundName is null until the first
            // Populate.
            TyreCompoundName = F12023_Constants.GetTyreName(m_visualTyreCompound);
            TyreSymbol = F12023_Constants.GetTyreSymbol(m_visualTyreCompound);

            // Checks that the reader stopped exactly at the record end. A failure means the reads
            // above no longer match the record layout.
            Debug.Assert(PacketLengthEngine.HasNoMore(PacketLengthEngine.F12023.CarStatus, r.BaseStream.Position, r.BaseStream.Length) == true);
        }

        private void DebugOutput(String message)
        {
        }
    }
}
