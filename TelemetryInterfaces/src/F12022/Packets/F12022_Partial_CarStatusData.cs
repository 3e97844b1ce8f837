using System;
using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12022.Enums;

using static TelemetryEngine.Telemetry.Session;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// One car's status block, 47 bytes read in wire order with no padding.
    /// </summary>
    public class F12022_Partial_CarStatusData
    {
        byte m_tractionControl;                   // 0 = off, 1 = medium, 2 = full
        byte m_antiLockBrakes;                    // 0 (off) - 1 (on)
        byte m_fuelMix;                           // Fuel mix - 0 = lean, 1 = standard, 2 = rich, 3 = max
        byte m_frontBrakeBias;                    // Front brake bias (percentage)
        byte m_pitLimiterStatus;                  // Pit limiter status - 0 = off, 1 = on
        float m_fuelInTank;                         // Current fuel mass
        float m_fuelCapacity;                       // Fuel capacity
        float m_fuelRemainingLaps;                  // Fuel remaining in terms of laps (value on MFD)
        ushort m_maxRPM;                           // Cars max RPM, point of rev limiter
        ushort m_idleRPM;                          // Cars idle RPM
        byte m_maxGears;                          // Maximum number of gears
        byte m_drsAllowed;                        // 0 = not allowed, 1 = allowed
        ushort m_drsActivationDistance;            // 0 = DRS not available, non-zero - DRS will be available in [X] metres
        byte m_actualTyreCompound;                // F1 Modern - 16 = C5, 17 = C4, 18 = C3, 19 = C2, 20 = C1
                                                  // 7 = inter, 8 = wet
                                                  // F1 Classic - 9 = dry, 10 = wet
                                                  // F2 – 11 = super soft, 12 = soft, 13 = medium, 14 = hard
                                                  // 15 = wet
        byte m_visualTyreCompound;                // F1 visual (can be different from actual compound)
                                                  // 16 = soft, 17 = medium, 18 = hard, 7 = inter, 8 = wet
                                                  // F1 Classic – same as above
                                                  // F2 ‘19, 15 = wet, 19 – super soft, 20 = soft, 21 = medium , 22 = hard
        byte m_tyresAgeLaps;                      // Age in laps of the current set of tyres
        /// <summary>
        /// Read as signed because -1 is a real value. Read as a byte, it would arrive as 255.
        /// </summary>
        sbyte m_vehicleFiaFlags;                   // -1 = invalid/unknown, 0 = none, 1 = green
                                                   // 2 = blue, 3 = yellow, 4 = red
        float m_ersStoreEnergy;                     // ERS energy store in Joules
        byte m_ersDeployMode;                     // ERS deployment mode, 0 = none, 1 = medium
                                                  // 2 = overtake, 3 = hotlap
        float m_ersHarvestedThisLapMGUK;            // ERS energy harvested this lap by MGU-K
        float m_ersHarvestedThisLapMGUH;            // ERS energy harvested this lap by MGU-H
        float m_ersDeployedThisLap;                 // ERS energy deployed this lap
        byte m_networkPaused;                     // Whether the car is paused in a network game


        // computed
        public bool TC => m_tractionControl > 0;
        public bool ABS => m_antiLockBrakes > 0;
        /// <summary>
        /// Only 0 to 3 map to named mixes. Any other raw value returns the enum's default.
        /// </summary>
        public TelemetryEngine.Telemetry.FuelMix FuelMix
        {
            get
            {
                switch (m_fuelMix)
                {
                    case 0:
                        return TelemetryEngine.Telemetry.FuelMix.Lean;
                    case 1:
                        return TelemetryEngine.Telemetry.FuelMix.Standard;
                    case 2:
                        return TelemetryEngine.Telemetry.FuelMix.Rich;
                    case 3:
                        return TelemetryEngine.Telemetry.FuelMix.Max;
                }
                return default(TelemetryEngine.Telemetry.FuelMix);
            }
        }
        public byte FrontBrakeBiasPct => m_frontBrakeBias;
        public bool PitLimiter => m_pitLimiterStatus > 0;

        /// <summary>
        /// The explicit float to decimal conversion throws OverflowException on NaN, infinity or
        /// out-of-range values.
        /// </summary>
        public decimal FuelLevelL => (decimal)m_fuelInTank;
        public decimal FuelCapacityL => (decimal)m_fuelCapacity;
        public decimal FuelRemainingLaps => (decimal)m_fuelRemainingLaps;

        public ushort MaxRPM => m_maxRPM;
        public byte NumGears => m_maxGears;

        public bool DRSAllowed => m_drsAllowed > 0;

        /// <summary>
        /// The value is divided by 40000 and rounded half up, so 2,000,000 J gives 50 and 1,980,000
        /// J gives 50 (49.5 + 0.5). A store of 4,000,000 J maps to 100.
        /// </summary>
        public int ERSBatteryPct => (int)(m_ersStoreEnergy / 40000.0f + 0.5f);
        public int ERSDeployMode => (int)m_ersDeployMode;

        /// <summary>
        /// Both are derived from the visual compound, not the actual one. They are resolved once
        /// per Populate.
        /// </summary>
        public string TyreCompoundName { get; private set; }
        public TyreSymbol TyreSymbol { get; private set; }

        /// <summary>
        /// -1 and any value outside 0 to 4 all report Flags.None.
        /// </summary>
        public Flags FlagShown
        {
            get
            {
                switch (m_vehicleFiaFlags)
                {
                    case 0:
                        return Flags.None;
                    case 1:
                        return Flags.Green;
                    case 2:
                        return Flags.Blue;
                    case 3:
                        return Flags.Yellow;
                    case 4:
                        return Flags.Red;
                }
                return Flags.None;
            }
        }

        /// <summary>
        /// The tyre lookups at the end depend on m_visualTyreCompound having just been read. They
        /// must stay after the field reads.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_tractionControl = r.ReadByte();
            m_antiLockBrakes = r.ReadByte();
            m_fuelMix = r.ReadByte();
            m_frontBrakeBias = r.ReadByte();
            m_pitLimiterStatus = r.ReadByte();
            m_fuelInTank = r.ReadSingle();
            m_fuelCapacity = r.ReadSingle();
            m_fuelRemainingLaps = r.ReadSingle();
            m_maxRPM = r.ReadUInt16();
            m_idleRPM = r.ReadUInt16();
            m_maxGears = r.ReadByte();
            m_drsAllowed = r.ReadByte();
            m_drsActivationDistance = r.ReadUInt16();
            m_actualTyreCompound = r.ReadByte();
            m_visualTyreCompound = r.ReadByte();
            m_tyresAgeLaps = r.ReadByte();
            m_vehicleFiaFlags = r.ReadSByte();
            m_ersStoreEnergy = r.ReadSingle();
            m_ersDeployMode = r.ReadByte();
            m_ersHarvestedThisLapMGUK = r.ReadSingle();
            m_ersHarvestedThisLapMGUH = r.ReadSingle();
            m_ersDeployedThisLap = r.ReadSingle();
            m_networkPaused = r.ReadByte();

            TyreCompoundName = F12022_Constants.GetTyreName(m_visualTyreCompound);
            TyreSymbol = F12022_Constants.GetTyreSymbol(m_visualTyreCompound);
        }

        void DebugOutput(string message)
        {
        }
    }
}
