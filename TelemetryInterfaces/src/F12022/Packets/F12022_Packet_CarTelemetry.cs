/*
 * Reads speed, pedal inputs, gear, RPM, temperatures and tyre pressures of every car, plus three
 * trailing bytes, and copies the player's entry into the telemetry model. Populate checks the
 * packet size, reads the header that supplies PlayerCarIndex, fills each preallocated per-car
 * entry in order, and then reads the trailing bytes. Update must follow Populate. It writes only
 * the player's car, converting tyre pressures from psi to kPa on the way.
 */
using System.IO;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// Speed, inputs, gear, RPM and temperatures of every car (packet id 6).
    /// </summary>
    public class F12022_Packet_CarTelemetry : F12022_PacketBase
    {
        /// <summary>
        /// The factor converts psi to kPa, so 23 psi gives 158.6 kPa.
        /// </summary>
        const float _PSI_TO_KPA_ = 6.89476F;

        /// <summary>
        /// Allocated once in the constructor; each Populate overwrites the same entries in place.
        /// </summary>
        readonly F12022_Partial_CarTelemetryData[] m_carTelemetryData = new F12022_Partial_CarTelemetryData[_MAX_CARS_];
        byte m_mfdPanelIndex;                   // Index of MFD panel open - 255 = MFD closed
        byte m_mfdPanelIndexSecondaryPlayer;    // See above
        sbyte m_suggestedGear;                  // Suggested gear for the player (1-8), 0 if no gear suggested

        public F12022_Packet_CarTelemetry()
        {
            for (int i = 0; i < m_carTelemetryData.Length; i++)
            {
                m_carTelemetryData[i] = new F12022_Partial_CarTelemetryData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_CARTELEMETRY_SIZE_);
            PopulateHeader(r);

            for (int i = 0; i < m_carTelemetryData.Length; i++)
            {
                m_carTelemetryData[i].Populate(r);
            }
            // These bytes follow the car array. Update does not use the two panel indexes, but
            // reading them is what brings the stream to the suggested gear and to the final
            // position CheckPosition expects.
            m_mfdPanelIndex = r.ReadByte();
            m_mfdPanelIndexSecondaryPlayer = r.ReadByte();
            m_suggestedGear = r.ReadSByte();

            CheckPosition(r, _PACKET_CARTELEMETRY_SIZE_);
        }

        /// <summary>
        /// Writes the player's car. The tyre's inner (carcass) temperature is its temperature.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // An out-of-range player index leaves the model's car as it was.
            if (PlayerCarIndex >= m_carTelemetryData.Length)
            {
                return;
            }

            var data = m_carTelemetryData[PlayerCarIndex];
            var car = telemetry.Car;

            car.SpeedKPH = data.SpeedKPH;
            car.ThrottlePct = data.ThrottlePct;
            car.BrakePct = data.BrakePct;
            car.ClutchPct = data.ClutchPct;
            car.SteeringPct = data.SteeringPct;
            car.Gear = data.Gear;
            // Taken from the packet-level byte rather than from the car entry; its field comment
            // gives 0 as no suggestion.
            car.SuggestedGear = m_suggestedGear;
            car.RPM = data.RPM;
            car.DRS.IsEngaged = data.DRS;
            car.ShiftIndicatorPercentage = data.RevLightsPct;
            car.ShiftIndicatorLEDBitState = data.RevLightBits;

            car.FrontLeft.BrakeTempC = data.BrakeTempC_FL;
            car.FrontRight.BrakeTempC = data.BrakeTempC_FR;
            car.RearLeft.BrakeTempC = data.BrakeTempC_RL;
            car.RearRight.BrakeTempC = data.BrakeTempC_RR;

            car.FrontLeft.TyreSurfaceTempC = data.TyreTempSurfaceC_FL;
            car.FrontRight.TyreSurfaceTempC = data.TyreTempSurfaceC_FR;
            car.RearLeft.TyreSurfaceTempC = data.TyreTempSurfaceC_RL;
            car.RearRight.TyreSurfaceTempC = data.TyreTempSurfaceC_RR;

            // The chained assignment writes the carcass temperature to both TyreInnerTempC and
            // TyreTempC, so the two always match after Update.
            car.FrontLeft.TyreInnerTempC = car.FrontLeft.TyreTempC = data.TyreTempInnerC_FL;
            car.FrontRight.TyreInnerTempC = car.FrontRight.TyreTempC = data.TyreTempInnerC_FR;
            car.RearLeft.TyreInnerTempC = car.RearLeft.TyreTempC = data.TyreTempInnerC_RL;
            car.RearRight.TyreInnerTempC = car.RearRight.TyreTempC = data.TyreTempInnerC_RR;

            // The game sends psi; for example, 21.5 psi becomes about 148.24 kPa.
            car.FrontLeft.TyrePressureKPA = data.TyrePressurePSI_FL * _PSI_TO_KPA_;
            car.FrontRight.TyrePressureKPA = data.TyrePressurePSI_FR * _PSI_TO_KPA_;
            car.RearLeft.TyrePressureKPA = data.TyrePressurePSI_RL * _PSI_TO_KPA_;
            car.RearRight.TyrePressureKPA = data.TyrePressurePSI_RR * _PSI_TO_KPA_;
        }
    }
}
