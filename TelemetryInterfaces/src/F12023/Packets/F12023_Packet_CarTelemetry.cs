using System;
using System.IO;
using TelemetryEngine.Telemetry;

using static TelemetryInterfaces.F12023.DataManager;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = CarTelemetry
    // PacketId    = 6
    // FrameRate   = Rate as specified in menus
    //
    /// <summary>
    /// Every car's speed, inputs, engine and tyre readings. Populate decodes a whole packet, and
    /// Update copies the player's car into the telemetry Car.
    /// </summary>
    public class F12023_Packet_CarTelemetry : F12023_PacketBase
    {
        /// <summary>
        /// psi to kPa, as the ACC reader converts.
        /// </summary>
        const float _KPA_PER_PSI_ = 6.89476F;

        F12023_Partial_CarTelemetryData[] m_carTelemetryData = new F12023_Partial_CarTelemetryData[_NUM_CARS_];
        byte m_mfdPanelIndex;                   // Index of MFD panel open - 255 = MFD closed
        byte m_mfdPanelIndexSecondaryPlayer;    // See above
        sbyte m_suggestedGear;                  // Suggested gear for the player (1-8), 0 if no gear suggested

        /// <summary>
        /// The slots are created once and refilled in place by every Populate.
        /// </summary>
        public F12023_Packet_CarTelemetry()
        {
            for (int i = 0; i < m_carTelemetryData.Length; i++)
            {
                m_carTelemetryData[i] = new F12023_Partial_CarTelemetryData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_CARTELEMETRY_SIZE_, nameof(F12023_Packet_CarTelemetry));

            PopulateHeader(r);

            for (int i = 0; i < m_carTelemetryData.Length; i++)
            {
                m_carTelemetryData[i].Populate(r);
            }

            m_mfdPanelIndex = r.ReadByte();
            m_mfdPanelIndexSecondaryPlayer = r.ReadByte();
            m_suggestedGear = r.ReadSByte();

            CheckPosition(r, _PACKET_CARTELEMETRY_SIZE_, nameof(F12023_Packet_CarTelemetry));
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            if (PlayerCarIndex >= m_carTelemetryData.Length)
            {
                return;     // 255 while spectating
            }

            var data = m_carTelemetryData[PlayerCarIndex];
            var car = telemetry.Car;

            car.SpeedKPH = data.SpeedKPH;
            car.ThrottlePct = data.ThrottlePct;
            car.BrakePct = data.BrakePct;
            car.ClutchPct = data.ClutchPct;
            car.SteeringPct = data.SteeringPct;
            car.Gear = data.Gear;
            car.SuggestedGear = m_suggestedGear;
            car.RPM = data.RPM;
            car.DRS.IsEngaged = data.DRS;
            car.ShiftIndicatorPercentage = data.RevLightsPct;
            car.ShiftIndicatorLEDBitState = data.RevLightBits;
            car.WaterTempC = data.EngineTempC;

            UpdateWheel(car.FrontLeft, data.BrakeTempC_FL, data.TyreTempSurfaceC_FL, data.TyreTempInnerC_FL, data.TyrePressurePSI_FL);
            UpdateWheel(car.FrontRight, data.BrakeTempC_FR, data.TyreTempSurfaceC_FR, data.TyreTempInnerC_FR, data.TyrePressurePSI_FR);
            UpdateWheel(car.RearLeft, data.BrakeTempC_RL, data.TyreTempSurfaceC_RL, data.TyreTempInnerC_RL, data.TyrePressurePSI_RL);
            UpdateWheel(car.RearRight, data.BrakeTempC_RR, data.TyreTempSurfaceC_RR, data.TyreTempInnerC_RR, data.TyrePressurePSI_RR);
        }

        /// <summary>
        /// The inner (carcass) temperature is the tyre's temperature.
        /// </summary>
        static void UpdateWheel(Wheel wheel, UInt16 brakeTempC, UInt16 surfaceTempC, UInt16 innerTempC, float pressurePSI)
        {
            wheel.BrakeTempC = brakeTempC;
            wheel.TyreSurfaceTempC = surfaceTempC;
            wheel.TyreInnerTempC = innerTempC;
            wheel.TyreTempC = innerTempC;
            wheel.TyrePressureKPA = (float)Math.Round(pressurePSI * _KPA_PER_PSI_, 1);
        }

        void DebugOutput(string message)
        {
        }
    }
}
