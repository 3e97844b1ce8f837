using System;
using System.IO;
using System.Diagnostics;
using TelemetryEngine;
using SelroLix.Shared.Logging;
using SelroLix.Shared;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = CarTelemetry
    // PacketId    = 6
    // FrameRate   = 20 for F1, variable for dashboard
    //
    // 2023 has no new UDP for this packet
    //
    public class F12023_Partial_CarTelemetryData
    {
        /// <summary>
        /// Declared in the order Populate reads them; keep both in step.
        /// </summary>
        private UInt16 m_speed;
        private float m_throttle;
        private float m_steer;
        private float m_brake;
        private byte m_clutch;
        private sbyte m_gear;
        private UInt16 m_engineRPM;
        private byte m_drs;
        private byte m_revLightsPercent;
        private UInt16 m_revLightsBitValue;

        private UInt16 m_engineTemperature;
        /// <summary>
        /// Per-wheel arrays hold the wire order, which the getters read as RL, RR, FL, FR for
        /// indices 0 to 3.
        /// </summary>
        private UInt16[] m_brakesTemperature = new UInt16[4];
        private byte[] m_tyresSurfaceTemperature = new byte[4];
        private byte[] m_tyresInnerTemperature = new byte[4];
        private float[] m_tyresPressure = new float[4];
        private byte[] m_surfaceType = new byte[4];

        //
        // For interpretation
        //

        // Implement in XAML binding expressions with string formats
        //
        public UInt16 SpeedKPH { get { return m_speed; } }

        //
        public decimal ThrottlePct { get { return (Convert.ToDecimal(m_throttle) * 100.0M); } }

        //
        public decimal SteeringPct { get { return Convert.ToDecimal(m_steer) * 100.0M; } }

        //
        public decimal BrakePct { get { return (Convert.ToDecimal(m_brake) * 100.0M); } }

        //
        public decimal ClutchPct { get { return Convert.ToDecimal(m_clutch); } }

        // -1 Reverse, 0 Neutral, 1 to 8 Forward gears
        public sbyte Gear { get { return m_gear; } }

        //
        public UInt16 RPM { get { return m_engineRPM; } }

        //
        public bool DRS { get { return m_drs > 0; } }

        //
        public byte RevLightsPct { get { return m_revLightsPercent; } }

        // In binary bits
        public int RevLightBits { get { return m_revLightsBitValue; } }

        // Uses the [2] to provide the index semantics - FL etc
        //
        public UInt16 BrakeTempC_FL { get { return m_brakesTemperature[2]; } }
        public UInt16 BrakeTempC_FR { get { return m_brakesTemperature[3]; } }
        public UInt16 BrakeTempC_RL { get { return m_brakesTemperature[0]; } }
        public UInt16 BrakeTempC_RR { get { return m_brakesTemperature[1]; } }

        // Surface is outside tread
        // Inner is inboard temperature
        public UInt16 TyreTempSurfaceC_FL { get { return m_tyresSurfaceTemperature[2]; } }
        /// <summary>
        /// Tyre temperatures arrive as single bytes, so they range from 0 to 255 °C even though
        /// they are exposed as UInt16.
        /// </summary>
        public UInt16 TyreTempSurfaceC_FR { get { return m_tyresSurfaceTemperature[3]; } }
        public UInt16 TyreTempSurfaceC_RL { get { return m_tyresSurfaceTemperature[0]; } }
        public UInt16 TyreTempSurfaceC_RR { get { return m_tyresSurfaceTemperature[1]; } }
        public UInt16 TyreTempInnerC_FL { get { return m_tyresInnerTemperature[2]; } }
        public UInt16 TyreTempInnerC_FR { get { return m_tyresInnerTemperature[3]; } }
        public UInt16 TyreTempInnerC_RL { get { return m_tyresInnerTemperature[0]; } }
        public UInt16 TyreTempInnerC_RR { get { return m_tyresInnerTemperature[1]; } }

        //
        public UInt16 EngineTempC { get { return m_engineTemperature; } }

        // Psi
        public float TyrePressurePSI_FL { get { return m_tyresPressure[2]; } }
        public float TyrePressurePSI_FR { get { return m_tyresPressure[3]; } }
        public float TyrePressurePSI_RL { get { return m_tyresPressure[0]; } }
        public float TyrePressurePSI_RR { get { return m_tyresPressure[1]; } }

        /// <summary>
        /// Reads one car's telemetry record in wire order. Each loop must read exactly four entries
        /// so later fields keep their offsets.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            // Compiled out of release builds, where a short buffer instead raises
            // EndOfStreamException from the reads.
            Debug.Assert(PacketLengthEngine.HasEnough(PacketLengthEngine.F12023.CarTelemetry, r.BaseStream.Position, r.BaseStream.Length) == true);

            m_speed = r.ReadUInt16();									// uint16	speed	                            Speed of car in kilometres per hour
            // Range is 0.0 to 1.0. ThrottlePct scales by 100, so 0.456 reads as 45.6; BrakePct
            // does the same for brake.
            m_throttle = r.ReadSingle();    							// float	throttle	                        Amount of throttle applied (0.0 to 1.0)
            // Range is -1.0 to 1.0, so SteeringPct runs from -100 (full left) to 100 (full right).
            m_steer = r.ReadSingle();									// float	steer	                            Steering (-1.0 (full lock left) to 1.0 (full lock right))
            m_brake = r.ReadSingle();									// float	brake	                            Amount of brake applied (0.0 to 1.0)
            // Already 0 to 100, which is why ClutchPct does not scale it like throttle and brake.
            m_clutch = r.ReadByte();									// uint8	clutch	                            Amount of clutch applied (0 to 100)
            // Signed read keeps reverse as -1 instead of 255.
            m_gear = r.ReadSByte();									    // int8	gear	                            Gear selected (1-8, N=0, R=-1)
            m_engineRPM = r.ReadUInt16();								// uint16	engineRPM	                        Engine RPM
            m_drs = r.ReadByte();										// uint8	drs	                                0 = off, 1 = on
            m_revLightsPercent = r.ReadByte();							// uint8	revLightsPercent	                Rev lights indicator (percentage)
            // Only bits 0 to 14 are defined. RevLightBits widens the value to int unchanged.
            m_revLightsBitValue = r.ReadUInt16();						// uint16	revLightsBitValue	                Rev lights (bit 0 = leftmost LED, bit 14 = rightmost LED)

            // All four per-wheel loops use the same index order, and the FL/FR/RL/RR getters
            // depend on it.
            for (int i = 0; i < 4; i++)
            {
                m_brakesTemperature[i] = r.ReadUInt16();				// uint16	brakesTemperature[4]                Brakes temperature (celsius)
            }

            for (int i = 0; i < 4; i++)
            {
                m_tyresSurfaceTemperature[i] = r.ReadByte();			// uint8	tyresSurfaceTemperature[4]          Tyres surface temperature (celsius)
            }

            for (int i = 0; i < 4; i++)
            {
                m_tyresInnerTemperature[i] = r.ReadByte();				// uint8	tyresInnerTemperature[4]            Tyres inner temperature (celsius)
            }

            m_engineTemperature = r.ReadUInt16();						// uint16	engineTemperature	                Engine temperature (celsius)

            for (int i = 0; i < 4; i++)
            {
                m_tyresPressure[i] = r.ReadSingle();					// float	tyresPressure[4]                    Tyres pressure (PSI)
            }

            for (int i = 0; i < 4; i++)
            {
                // Last field of the record. HasNoMore below expects the reader to stop right after
                // it.
                m_surfaceType[i] = r.ReadByte();						// uint8	surfaceType[4]                      Driving surface, see appendices
            }

            Debug.Assert(PacketLengthEngine.HasNoMore(PacketLengthEngine.F12023.CarTelemetry, r.BaseStream.Position, r.BaseStream.Length) == true);
        }


        private void DebugOutput(String message)
        {
        }

    }
}
