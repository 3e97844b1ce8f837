/*
 * Reads one 8-byte weather forecast sample into private fields in packet order.
 */
using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_WeatherForecast
    {
        private byte m_sessionType;
        private byte m_timeOffset;
        private byte m_weather;
        /// <summary>
        /// Temperatures and their changes are signed bytes, so negative values such as -3 read
        /// correctly within the range -128 to 127.
        /// </summary>
        private sbyte m_trackTemperature;
        private sbyte m_trackTemperatureChange;
        private sbyte m_airTemperature;
        private sbyte m_airTemperatureChange;
        private byte m_rainPercentage;
        
        public void Populate(BinaryReader r)
        {
            m_sessionType = r.ReadByte();
            m_timeOffset = r.ReadByte();
            m_weather = r.ReadByte();
            m_trackTemperature = r.ReadSByte();
            m_trackTemperatureChange = r.ReadSByte();
            m_airTemperature = r.ReadSByte();
            m_airTemperatureChange = r.ReadSByte();
            m_rainPercentage = r.ReadByte();
        }
        
        private void DebugOutput(string message)
        {
        }
    }
}
